/*
 * Handles the Save, Cancel, Search, Clear and confirm-mode-change actions of the keyword and rule
 * management applet, along with helpers that rebuild the agency rule tree and open the Add Agency
 * Rule view. Each handler reads the selected tree node id from state (m_SVNodeId) and branches on
 * its prefix (rule, custom variable, derived keyword, BO keyword or agency keyword) to pick which
 * business object to fetch from CompList. Every step adds its outcome into one Result with +=, and
 * most later steps run only while that Result still reports success. Save clears the stored node
 * id, and Cancel clears the current mode, only when they succeed. Tree changes are queued as page
 * commands in a fixed order: reset, load, expand.
 */
namespace Welririx.Core.DataOutput
{
	using System;
	using System.Collections;
	using System.Data;
	using Welririx.Core.Business;
	using Welririx.Core.CXD;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;
	using Welririx.Core;



	/// <summary>
	/// ManageKeywordAndRuleApplet is a Child Juris applet that allows users to manage(add,view,modify and delete) keywords and rules.
	/// </summary>
	public partial class ManageKeywordAndRuleApplet : ChildVisualApplet
	{
		#region Public Method
		#region Save, Clear & Cancel
		/// <summary>
		/// Reload AgencyRule Tree
		/// </summary>
		/// <param name="p_dtMethod">
		/// pass method data table to reload AgencyRule tree
		/// </param>
		private Result ReloadAgencyRuleTree(DataTable p_dtMethod)
		{
			// One Result gathers every step's outcome. The three lists collect distinct values
			// from the method rows and drive which branches of the rebuilt tree get expanded.
			Result l_result = Result.Success;
			ArrayList l_alPFMethodCategory = new ArrayList();
			ArrayList l_alBOMethodCategory = new ArrayList();
			ArrayList l_alAgencyRuleMethodCategory = new ArrayList();
			string l_strMethodCategory;
			string l_strProductFam;
			string l_strBusinessObject;

			if (p_dtMethod.Rows.Count > 0)
			{
				foreach (DataRow l_drRow in p_dtMethod.Rows)
				{
					l_strMethodCategory = Welririx.Core.Converter.CastToString(l_drRow["gcMethodCategory"]);
					l_strProductFam = Welririx.Core.Converter.CastToString(l_drRow["gcProductFamily"]);
					l_strBusinessObject = Welririx.Core.Converter.CastToString(l_drRow["gcBusinessObject"]);

					// ArrayList.Contains keeps each product family only once. For example, three
					// rows that share one family add a single entry.
					if (!l_alPFMethodCategory.Contains(l_strProductFam))
					{
						l_alPFMethodCategory.Add(l_strProductFam);
					}

					// The key joins family and business object with the delimiter held in state.
					// Casting GetStateValue to char unboxes, so the stored value must be a boxed
					// char or the cast throws.
					if (!l_alBOMethodCategory.Contains(l_strProductFam + (char)this.GetStateValue(m_KEYWORDDelimiter) + l_strBusinessObject))
					{
						l_alBOMethodCategory.Add(l_strProductFam + (char)this.GetStateValue(m_KEYWORDDelimiter) + l_strBusinessObject);
					}

					if (!l_alAgencyRuleMethodCategory.Contains(l_strMethodCategory))
					{
						l_alAgencyRuleMethodCategory.Add(l_strMethodCategory);
					}
				}
			}

			if (l_result.IsSuccess)
			{
				// The tree is reset to its root before LoadTree repopulates it, so nodes from the
				// previous load do not stay behind.
				l_result += this.Page.AddCommand(new CmdResetNode(m_KEYWORDTree, "Root"));
				if (l_result.IsSuccess)
				{
					l_result += LoadTree();
				}

				if (l_result.IsSuccess)
				{
					// Expansion runs top-down: first the rule node, then the agency rule node,
					// then the product family prefixes, then the business object nodes.
					l_result += this.Page.AddCommand(new CmdTreeExpandNode(m_KEYWORDTree, m_RuleId));
				}

				if (l_result.IsSuccess)
				{
					if (l_result.IsSuccess)
					{
						l_result += this.Page.AddCommand(new CmdTreeExpandNode(m_KEYWORDTree, m_AgencyRuleId));
					}
					// Records dotted prefixes that are already loaded, so a prefix shared by
					// several families is loaded only once.
					ArrayList l_alExpandedNodes = new ArrayList();
					foreach (string l_strPFMethod in l_alPFMethodCategory)
					{
						// Builds cumulative dotted prefixes starting from the second segment. For
						// example, "A.B.C" splits to [A,B,C], so the loop loads "A.B" and then
						// "A.B.C". A lone "A" is never loaded, and a family with no dot runs zero
						// iterations.
						string[] l_strMethodItems = l_strPFMethod.Split('.');
						string l_strMethod = l_strMethodItems[0];

						for (int i = 1; i < l_strMethodItems.Length; i++)
						{
							l_strMethod = l_strMethod + "." + l_strMethodItems[i];
							if (!l_alExpandedNodes.Contains(l_strMethod))
							{
								l_alExpandedNodes.Add(l_strMethod);
								// The node id is the agency rule product-family prefix, then the
								// delimiter, then the dotted prefix.
								l_result += LoadExistingRuleBONodes(m_AgencyRulePFId + (char)this.GetStateValue(m_KEYWORDDelimiter) + l_strMethod, true);
								if (!l_result.IsSuccess)
								{
									// The first failure stops the inner loop, and the check that
									// follows also stops the outer loop.
									break;
								}
							}
						}

						if (!l_result.IsSuccess)
						{
							break;
						}
					}

					// One CXD reader is shared by every AddExistingRuleNodes call, and the using
					// block disposes it afterward.
					using (WelririxCXDReader l_myTreeCXD = new WelririxCXDReader())
					{
						if (l_result.IsSuccess)
						{
							foreach (string l_strBOMethod in l_alBOMethodCategory)
							{
								// This loop does not stop on failure, so the errors from each pair
								// accumulate in l_result.
								l_result += AddExistingRuleNodes(m_AgencyRuleBOId + (char)this.GetStateValue(m_KEYWORDDelimiter) + l_strBOMethod, true, l_myTreeCXD);
							}
						}
					}
				}
			}
			return l_result;
		}


		/// <summary>
		///  Display either the Add Agency Rule page or the no method left message.
		/// </summary>
		/// <param name="p_bDisplayMessage"> TRUE to display no method left message. FALSE to display Add Agency Rule page.</param>
		private Result DisplayAddAgencyRulePage(bool p_bDisplayMessage)
		{
			Result l_result = Result.Success;

			if (p_bDisplayMessage == false)
			{
				// The false case shows the import view in the right pane, then sets the Save,
				// Cancel and Search button states.
				l_result += SwapView(m_RIGHTPAGEUcc, PagePath + "/ImportKeywordAndRule.ascx");
				if (l_result.IsSuccess)
				{
					l_result += DisableNavigationButton(m_KEYWORDNavigationBar, m_SAVEButton, true);
					l_result += DisableNavigationButton(m_KEYWORDNavigationBar, m_CANCELButton, false);
					l_result += DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, false);
				}

				if (l_result.IsSuccess)
				{
					string l_strNodeDesc = Welririx.Core.Business.NullDefault.StringDefault;
					string l_strDisplayText = Welririx.Core.Business.NullDefault.StringDefault;
					string l_strNodeId = Welririx.Core.Business.NullDefault.StringDefault;

					bool l_bIsVisible = true;

					// The selected node id picks the heading text. StartsWith tests run in order
					// and the first match wins, so this order matters if one prefix begins
					// another. If none matches, both texts stay NullDefault.StringDefault.
					l_result += GetSelectedNodeId(m_KEYWORDTree, out l_strNodeId);
					if (l_strNodeId.StartsWith(m_AgencyRuleId))
					{
						l_strDisplayText = "All available Agency Rules.";
						l_strNodeDesc = "Agency Business Objects";
					}
					else if (l_strNodeId.StartsWith(m_AgencyRulePFId))
					{
						// The node id is split on the state delimiter. Segment 1 is the product
						// family, and for business object nodes segment 2 is the business object.
						// An id with fewer segments throws IndexOutOfRangeException.
						string l_strProductFam = l_strNodeId.Split((char)this.GetStateValue(m_KEYWORDDelimiter))[1];
						l_strDisplayText = "Available Agency Rules for Product Family " + l_strProductFam + ".";
						l_strNodeDesc = l_strProductFam;
					}
					else if (l_strNodeId.StartsWith(m_AgencyRuleBOId))
					{
						string l_strProductFam = l_strNodeId.Split((char)this.GetStateValue(m_KEYWORDDelimiter))[1];
						string l_strBusinessObject = l_strNodeId.Split((char)this.GetStateValue(m_KEYWORDDelimiter))[2];
						l_strDisplayText = "Available Rules for Agency Object " + l_strProductFam + "." + l_strBusinessObject + ".";
						l_strNodeDesc = l_strBusinessObject;
					}

					l_result += DisplayLabelText(l_strDisplayText, m_HEADINGLabel);

					if (l_result.IsSuccess)
					{
						l_result += DisplayLabelText("Create Rules", m_CREATEKEYWORDSLabel);
					}

					if (l_result.IsSuccess)
					{
						Tree l_tKeywordTree = FindControl(m_KEYWORDNEWTree) as Tree;
						if (l_tKeywordTree != null)
						{
							Hashtable l_htAddedNodesList = new Hashtable();
							// Adds the selected node as the single root-level node of the new-rule
							// tree. A fresh Hashtable is used each time, so no previously added
							// nodes are tracked.
							l_result += AddTreeNode(l_tKeywordTree.ClientID, l_strNodeId, l_strNodeDesc, "Root", true, l_htAddedNodesList, true, l_bIsVisible, "", false);
						}
						else
						{
							l_result += new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Error, "Unable to get Tree Control for creating keywords in DisplayAddBOKeywordPage(). ");
						}
					}
				}

				if (l_result.IsSuccess)
				{
					// Hides the error group box. A missing control becomes an error instead of
					// being ignored.
					GroupBox l_gb = FindControl(m_DISPLAYERRORGroupBox) as GroupBox;
					if (l_gb != null)
					{
						l_gb.Visible = false;
					}
					else
					{
						l_result += new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Error, "Unable to get gbDisplayErrors GroupBox control in DisplayAddBOKeywordPage.");
					}
				}

				if (l_result.IsSuccess)
				{
					// Stores add mode in m_SVOperationMode, the state value that the derived
					// keyword branch of OnClickSave reads.
					SaveStateValue(m_SVOperationMode, m_ADD);
				}
			}
			else
			{
				// The true case shows a blank view plus the NoMethodLeft message in place of the
				// add form.
				l_result += SwapView(m_RIGHTPAGEUcc, PagePath + "/ManageKeywordBlank.ascx");
				if (l_result.IsSuccess)
				{
					l_result += DisplayMessage("NoMethodLeft");
				}
			}

			return l_result;
		}

		/// <summary>
		/// This method is called when Save button is clicked.It saves the rule, custom variable, derived keyword, BO keyword or agency keyword of the selected node.
		/// </summary>
		public Result OnClickSave()
		{
			Result l_result = Result.Success;

			// The "as string" cast yields null for a missing or non-string value. In that case
			// nothing is saved, but the node id is still cleared at the end because the result
			// stays successful.
			string l_strNodeID = this.GetStateValue(m_SVNodeId) as string;
			if (l_strNodeID != null)
			{
				string l_strPageMode = Welririx.Core.Converter.CastToString(this.GetStateValue(m_SVCurrentMode));
				// One branch serves BO, agency and common rules alike, because all three edit the
				// same KeywordRule object from CompList.
				if (l_strNodeID.StartsWith(m_BORuleNodeId) || l_strNodeID.StartsWith(m_AgencyRuleNodeId) || l_strNodeID.StartsWith(m_CommonRuleNodeId))
				{
					IKeywordRule l_objRule = CompList.GetByID("KeywordRule") as IKeywordRule;
					string l_strOperationMode = Welririx.Core.Business.NullDefault.StringDefault;

					if (l_objRule != null)
					{
						// The parameter grid's DataSource is cast straight to DataView. Any other
						// source type throws InvalidCastException.
						GridState l_gsParameter = GetControlValueContaining(GetDecoratedName(m_PARAMETERGrid)) as GridState;
						if (l_gsParameter != null)
						{
							DataTable l_dtRuleParameter = ((DataView)l_gsParameter.DataSource).Table;

							if (l_result.IsSuccess)
							{
								// The rule path reads its add/modify mode from m_SVPageMode, not
								// from m_SVOperationMode, which the derived keyword path uses.
								l_result += GetStringStateValue(m_SVPageMode, ref l_strOperationMode);
							}

							if (l_result.IsSuccess)
							{
								// Parameters are cleared and then rebuilt from the grid rows, so
								// the grid is the whole source of truth for what is saved.
								l_result += l_objRule.RuleParameters.Clear();
							}

							if (l_result.IsSuccess)
							{
								// Order numbers count up from NullDefault.IntDefault, adding one
								// per grid row, so they follow the grid's row order.
								int i = Welririx.Core.Business.NullDefault.IntDefault;
								foreach (DataRow row in l_dtRuleParameter.Rows)
								{
									if (l_result.IsSuccess)
									{
										IRuleParameter l_objRuleParameter = NewComponent(m_RULEPARAMETERMoniker, base.CurrentUser) as IRuleParameter;
										if (l_objRuleParameter != null)
										{
											i++;
											if (l_strOperationMode.Equals(m_MODIFY))
											{
												// Only modify mode carries over the existing
												// parameter key. In add mode the key is left unset
												// on the new component.
												l_objRuleParameter.RuleParameterKey = Welririx.Core.Converter.CastToInt(row["gcRuleParametrKey"]);
											}
											l_objRuleParameter.DisplayName = Welririx.Core.Converter.CastToString(row["gcDisplayName"]);
											// Enum.Parse throws ArgumentException if the
											// gcDataType text is not a KeywordDataType name or
											// value.
											l_objRuleParameter.DataType = (KeywordDataType)Enum.Parse(typeof(KeywordDataType), Welririx.Core.Converter.CastToString(row["gcDataType"]));
											l_objRuleParameter.Comments = Welririx.Core.Converter.CastToString(row["gcRemarks"]);
											l_objRuleParameter.Order = i;

											l_result += l_objRule.RuleParameters.Add(l_objRuleParameter);
										}
										else
										{
											l_result += new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Error, "Unable to find grdParameter in SaveRuleAndRuleParameters().");
										}
									}
								}
							}
						}
						else
						{
							l_result += new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Error, "Unable to find RuleParameterGrid state in SaveRuleAndRuleParameters().");
						}
					}

					// If the mode is neither add nor modify, nothing is saved and the result stays
					// successful.
					if (l_objRule != null && l_result.IsSuccess)
					{
						//Check the Operation Mode.
						if (l_strOperationMode.Equals(m_ADD))
						{
							l_result += l_objRule.CreateRule();
						}
						else if (l_strOperationMode.Equals(m_MODIFY))
						{
							ArrayList l_alDeletedRuleParameterKeys = new ArrayList();
							// Keys of deleted parameters come from state. The list is empty when
							// none were recorded, and ModifyRule receives it alongside the rebuilt
							// parameters.
							object l_objParameterKeys = this.GetStateValue(m_SVarrDeletedRuleParameterKey);
							if (l_objParameterKeys != null)
							{
								l_alDeletedRuleParameterKeys = (ArrayList)l_objParameterKeys;
							}

							l_result += l_objRule.ModifyRule(l_alDeletedRuleParameterKeys);

							// This specific ModifyRule result code is not kept. The result is
							// replaced by whatever DisplayMessage returns, so the caller sees the
							// message outcome instead.
							if ((l_result.Code == 6928999L))
							{
								l_result += Result.Success;
								l_result = DisplayMessage("ALREADYEXISTRuleAndParameter");
							}
							else if (l_result.IsSuccess)
							{
								// After a successful modify, the page mode is cleared, the default
								// page is shown, and the node is reselected to refresh its
								// display.
								this.SaveStateValue(m_SVPageMode, Welririx.Core.Business.NullDefault.StringDefault);
								l_result += SetDefaultPage();
								if (l_result.IsSuccess)
								{
									l_result += OnClickExistingTreeNode();
								}
							}
						}
					}
					else
					{
						l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get objRule from CompList in OnClickSave.");
					}

				}
				else if (l_strNodeID.StartsWith(m_CustomVariablesNodeId))
				{
					// If ValidatePageControls returns false, nothing happens and the result stays
					// successful.
					if (this.ValidatePageControls())
					{
						// MODIFY CUSTOM VARIABLE
						AgencyVariables.IAgencyVariables l_objCustomVariable = CompList.GetByID(m_CUSTOMVARIABLE) as AgencyVariables.IAgencyVariables;
						if (l_objCustomVariable != null)
						{
							// A custom variable whose keyword is used as a derived keyword
							// parameter cannot be modified; the user gets a message instead.
							if (l_objCustomVariable.Keyword.UseAsDerivedKeywordParameter.Count > 0)
							{
								l_result += DisplayMessage("ModifyCustomVariableUsedByDKW");
							}
							else
							{
								l_result += this.ModifyCustomVariable();
							}
						}
						else
						{
							l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get objCustomVariable form CompList in OnClickSave.");
						}
					}
				}
				else
				{
					// The add-custom-variable and create-derived-keyword cases are chosen by the
					// current mode text from m_SVCurrentMode, not by the node prefix.
					if (l_strPageMode.Equals("Add Custom Variable"))
					{
						if (this.ValidatePageControls())
						{
							AgencyVariables.IAgencyVariables l_objCustomVariable = CompList.GetByID(m_CUSTOMVARIABLE) as AgencyVariables.IAgencyVariables;
							if (l_objCustomVariable != null)
							{
								// Any name containing a dot, such as "Rate.Base", is rejected with
								// a message and nothing is created.
								if (l_objCustomVariable.Name.IndexOf(".") >= 0)
								{
									l_result += DisplayMessage("InValidCustomVariableName");
								}
								else if (l_result.IsSuccess)
								{
									l_result += l_objCustomVariable.CreateAgencyVariable();
									if (l_result.IsSuccess)
									{
										l_result += SetDefaultPage();
									}
									if (l_result.IsSuccess)
									{
										l_result += ReloadCustomVariableTree();
									}
								}
							}
						}
					}
					else if (l_strPageMode.Equals("Create Derived Keyword") || l_strNodeID.StartsWith(m_DerivedKeywordNodeId))
					{
						if (this.ValidatePageControls())
						{
							// l_bIsSuccess is set by ValidateSave through its out parameter. If an
							// earlier step fails it keeps its initial true value, but the l_result
							// check below still blocks the save.
							bool l_bIsSuccess = true;
							DataTable l_dtDerivedRule = new DataTable();
							string l_strOperationMode = Welririx.Core.Business.NullDefault.StringDefault;
							IDerivedKeyword l_objDerivedKeyWord = CompList.GetByID(m_DERIVEDKEYWORD) as IDerivedKeyword;
							if (l_objDerivedKeyWord != null)
							{
								object l_objOperation = this.GetStateValue(m_SVOperationMode);
								if (l_objOperation != null)
								{
									l_strOperationMode = Welririx.Core.Converter.CastToString(l_objOperation);

									object l_objDerivedRule = this.GetStateValue(m_SVDTDerivedRule);
									if (l_objDerivedRule != null)
									{
										l_dtDerivedRule = (DataTable)l_objDerivedRule;
										// The derived rule table and its parameter table both come
										// from state. The parameter table is cast directly, so a
										// missing value passes null.
										l_result += GetDerivedKeywordRuleAndParameter(l_objDerivedKeyWord, l_dtDerivedRule, (DataTable)this.GetStateValue(m_SVDTDerivedRuleParameter));
									}
									else
									{
										l_result += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "m_SVDTDerivedRule State value is NULL in OnClickDerivedKeywordSave.");
									}

									if (l_result.IsSuccess)
									{
										l_result += ValidateSave(l_objDerivedKeyWord, l_dtDerivedRule, l_strOperationMode, out l_bIsSuccess);
									}
								}
								else
								{
									l_result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Derived Keyword Operation State Value is NULL in OnClickDerivedKeywordSave.");
								}
							}
							else
							{
								l_result += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "DerivedKeyword object is NULL in OnClickDerivedKeywordSave.");
							}

							if (l_result.IsSuccess)
							{
								if (l_bIsSuccess)
								{
									string l_strKeywordName = Welririx.Core.Converter.CastToString(this.GetControlValueContaining("ebDerivedKeywordName"));
									if (l_result.IsSuccess)
									{
										// When the for-import checkbox reads true, the keyword's
										// DataTypeMoniker is set to "1"; otherwise it is left as
										// it was.
										string l_strCategoryMoniker = Welririx.Core.Converter.CastToString(this.GetControlValueContaining(m_FORImportCheckBox));
										bool l_bForImport = Welririx.Core.Converter.StringToBoolean(l_strCategoryMoniker);
										if (l_bForImport)
										{
											l_objDerivedKeyWord.Keyword.DataTypeMoniker = "1";
										}

										l_objDerivedKeyWord.Keyword.DataType = (KeywordDataType)Enum.Parse(typeof(KeywordDataType), Welririx.Core.Converter.CastToString(this.GetControlValueContaining("ddDKDataType")));

										// After ReplaceSpaceWithUnderScore, the name gets a KW_
										// prefix unless it already has one in any letter case. For
										// example, "rate" becomes "KW_rate", while "kw_rate" is
										// kept as is.
										l_strKeywordName = ReplaceSpaceWithUnderScore(l_strKeywordName);
										if (!l_strKeywordName.ToUpper().StartsWith("KW_"))
										{
											l_strKeywordName = "KW_" + l_strKeywordName;
										}

										bool l_bCategoryUpdated = false;
										// CheckForDKCategory reports through l_bCategoryUpdated
										// whether the category changed. RefreshPage uses this
										// later.
										l_result += CheckForDKCategory(l_objDerivedKeyWord, l_objDerivedKeyWord.Category, ref l_bCategoryUpdated);

										string l_strOldCategory = Welririx.Core.Business.NullDefault.StringDefault;
										// A separate copy is loaded by key to read the stored
										// category before the save overwrites it. If that load
										// finds nothing, the old category stays the default
										// string.
										IDerivedKeyword l_objDerivedKeyWordLoad = ServerApplication.NewComponent(m_DERIVEDKEYWORDMoniker, base.CurrentUser) as IDerivedKeyword;
										l_objDerivedKeyWordLoad.DerivedKeywordKey = l_objDerivedKeyWord.DerivedKeywordKey;
										l_result += l_objDerivedKeyWordLoad.LoadByKey();
										if (l_objDerivedKeyWordLoad.IsLoaded)
										{
											l_strOldCategory = l_objDerivedKeyWordLoad.Category;
										}


										// After a successful save, the page is refreshed with the
										// new and old categories and the applet is marked clean.
										// One specific failure code is instead turned into success
										// plus an ExistsDerivedKeyword message.
										l_result += SaveDerivedKeyword(l_objDerivedKeyWord, l_strKeywordName, l_strOperationMode);
										if (l_result.IsSuccess)
										{
											// bRefreshPage - requires to pass OLD CATEGORY if it has changed.
											l_result += RefreshPage(l_objDerivedKeyWord.Category, l_strOperationMode, l_bCategoryUpdated, l_strOldCategory);
											this.IsClean = true;
										}
										else
										{
											if (l_result.Code == 6922998L)
											{
												l_result = Result.Success;
												l_result += DisplayMessage("ExistsDerivedKeyword", "Derived Keyword", null);
											}
										}

									}
								}
							}
						}
					}
					else if (l_strNodeID.StartsWith(m_BOKeywordNodeId))
					{
						// BO and agency keyword saves follow the same sequence: modify, then show
						// the default page, then reselect the node so its details reload.
						IBOKeyword l_objBOKeyword = CompList.GetByID(m_BOKEYWORD) as IBOKeyword;
						if (l_objBOKeyword != null)
						{
							l_result += l_objBOKeyword.ModifyBOKeyword();

							if (l_result.IsSuccess)
							{
								l_result += SetDefaultPage();
							}

							if (l_result.IsSuccess)
							{
								l_result += OnClickExistingTreeNode();
							}
						}
						else
						{
							l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get reference of BOKeyword object in OnClickSave.");
						}
					}
					else if (l_strNodeID.StartsWith(m_AgencyKeywordNodeId))
					{
						IAgencyKeyword l_objAgencyKeyword = CompList.GetByID(m_AGENCYKEYWORD) as IAgencyKeyword;
						if (l_objAgencyKeyword != null)
						{
							l_result += l_objAgencyKeyword.ModifyAgencyKeyword();

							if (l_result.IsSuccess)
							{
								l_result += SetDefaultPage();
							}

							if (l_result.IsSuccess)
							{
								l_result += OnClickExistingTreeNode();
							}
						}
						else
						{
							l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get reference of AgencyKeyword object in OnClickSave.");
						}
					}
				}
			}

			if (l_result.IsSuccess)
			{
				// The node id is cleared only on success, so a failed save keeps the selection and
				// the user can correct the form and save again.
				this.SaveStateValue(m_SVNodeId, Welririx.Core.Business.NullDefault.StringDefault);
			}

			return l_result;
		}

		/// <summary>
		/// This method is called when Cancel button is clicked.It reloads the object of the selected node and displays its details into the page.
		/// </summary>
		public Result OnClickCancel()
		{
			Result l_result = Result.Success;
			// If no node id is stored, the default string is used. Then no prefix matches and the
			// final else shows the default page.
			object l_objNodeID = this.GetStateValue(m_SVNodeId);
			string l_strNODEID = Welririx.Core.Business.NullDefault.StringDefault;
			if (l_objNodeID != null)
			{
				l_strNODEID = l_objNodeID.ToString();
			}

			if (l_result.IsSuccess)
			{
				if (l_strNODEID.StartsWith(m_CommonRuleNodeId) || l_strNODEID.StartsWith(m_BORuleNodeId) || l_strNODEID.StartsWith(m_AgencyRuleNodeId))
				{
					IKeywordRule l_ieRule = CompList.GetByID("KeywordRule") as IKeywordRule;
					if (l_ieRule != null)
					{
						// A key greater than 1 is treated as an existing rule and reloaded. Keys
						// of 1 or less go to the default page without a load.
						if (l_ieRule.RuleKey > 1)
						{
							l_result += l_ieRule.LoadByKey();
							if (l_result.IsSuccess)
							{
								l_result += DisplayRuleInformationPage(l_ieRule);

								if (l_result.IsSuccess)
								{
									this.SaveStateValue(m_SVOperationMode, Welririx.Core.Business.NullDefault.StringDefault);
								}
							}
							else
							{
								l_result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "Unable to load Rule object in OnClickCancel.");
							}
						}
						else
						{
							l_result += this.SetDefaultPage();
						}
					}
					else
					{
						l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get reference of Rule object from complist in OnClickCancel.");
					}
				}
				else
				{
					if (l_strNODEID.StartsWith(m_CustomVariablesNodeId))
					{
						AgencyVariables.IAgencyVariables l_objCustomVariable = CompList.GetByID(m_CUSTOMVARIABLE) as AgencyVariables.IAgencyVariables;
						if (l_objCustomVariable != null)
						{
							// The variable key is parsed from the second delimiter segment of the
							// node id before the variable is reloaded.
							l_objCustomVariable.VariableKey = Welririx.Core.Converter.CastToInt(l_strNODEID.Split((char)this.GetStateValue(m_KEYWORDDelimiter))[1]);

							l_result += l_objCustomVariable.LoadByKey();
							if (l_result.IsSuccess)
							{
								// The variable's keyword is loaded only after the variable itself
								// loads, because it depends on the variable's data.
								l_result += l_objCustomVariable.Keyword.LoadByKey();
							}

							// The details page is shown only when the load succeeded and the key
							// is above 1. Otherwise nothing is displayed and the operation mode is
							// left unchanged.
							if (l_result.IsSuccess && l_objCustomVariable.VariableKey > 1)
							{
								l_result += DisplayCustomVariableInformationPage(l_objCustomVariable);

								if (l_result.IsSuccess)
								{
									this.SaveStateValue(m_SVOperationMode, Welririx.Core.Business.NullDefault.StringDefault);
								}
							}
						}
						else
						{
							l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get reference of custom variable from CompList in OnClickCancel.");
						}
					}
					else if (l_strNODEID.StartsWith(m_DerivedKeywordNodeId))
					{
						IDerivedKeyword l_objDerivedKeyword = CompList.GetByID(m_DERIVEDKEYWORD) as IDerivedKeyword;
						if (l_objDerivedKeyword != null)
						{
							// Unlike the other branches, the derived keyword is reloaded before
							// its key is checked. The operation mode is cleared even when the key
							// is 1 or less.
							l_result += l_objDerivedKeyword.LoadByKey();
							if (l_result.IsSuccess)
							{
								if (l_result.IsSuccess && l_objDerivedKeyword.DerivedKeywordKey > 1)
								{
									l_result += DisplayDerivedKeywordInformationPage(l_objDerivedKeyword);
								}
							}

							if (l_result.IsSuccess)
							{
								this.SaveStateValue(m_SVOperationMode, Welririx.Core.Business.NullDefault.StringDefault);
							}
						}
						else
						{
							l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get reference of Derived Keyword object from CompList in OnClickCancel.");
						}
					}
					else if (l_strNODEID.StartsWith(m_BOKeywordNodeId))
					{
						IBOKeyword l_objBOKeyword = CompList.GetByID(m_BOKEYWORD) as IBOKeyword;
						if (l_objBOKeyword != null)
						{
							// Same pattern as rules: an existing key above 1 reloads and displays
							// the object, while a key of 1 or less falls back to the default page.
							if (l_objBOKeyword.BOKeywordKey > 1)
							{
								l_result += l_objBOKeyword.LoadByKey();

								if (l_result.IsSuccess)
								{
									l_result += DisplayBOKeywordInformationPage(l_objBOKeyword);

									if (l_result.IsSuccess)
									{
										this.SaveStateValue(m_SVOperationMode, Welririx.Core.Business.NullDefault.StringDefault);
									}
								}
								else
								{
									l_result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "Unable to load BOKeyword object in OnClickCancel.");
								}
							}
							else
							{
								l_result += this.SetDefaultPage();
							}
						}
						else
						{
							l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get reference of BOKeyword object from complist in OnClickCancel.");
						}
					}
					else if (l_strNODEID.StartsWith(m_AgencyKeywordNodeId))
					{
						IAgencyKeyword l_objAgencyKeyword = CompList.GetByID(m_AGENCYKEYWORD) as IAgencyKeyword;
						if (l_objAgencyKeyword != null)
						{
							if (l_objAgencyKeyword.AgencyKeywordKey > 1)
							{
								l_result += l_objAgencyKeyword.LoadByKey();

								if (l_result.IsSuccess)
								{
									l_result += DisplayAgencyKeywordInformationPage(l_objAgencyKeyword);

									if (l_result.IsSuccess)
									{
										this.SaveStateValue(m_SVOperationMode, Welririx.Core.Business.NullDefault.StringDefault);
									}
								}
								else
								{
									l_result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "Unable to load BOKeyword object in OnClickCancel.");
								}
							}
							else
							{
								l_result += this.SetDefaultPage();
							}
						}
						else
						{
							l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get reference of AgencyKeyword object from complist in OnClickCancel.");
						}
					}
					else
					{
						l_result += this.SetDefaultPage();
					}
				}

				if (l_result.IsSuccess)
				{
					// The current mode is cleared only when the cancel succeeded, so a failure
					// leaves the add, search or other mode in place.
					this.SaveStateValue(m_SVCurrentMode, Welririx.Core.Business.NullDefault.StringDefault);
				}
			}
			return l_result;
		}

		/// <summary>
		/// This is called when clicked on Search button.It activates the search panel for Keywords
		/// </summary>
		public Result OnClickKeywordSearch()
		{
			Result l_result = Result.Success;
			// The Search mode is stored before CheckForOperationModeChange runs. OnClickClear
			// later tests this same value.
			this.SaveStateValue(m_SVCurrentMode, "Search");

			l_result += CheckForOperationModeChange();
			return l_result;
		}

		/// <summary>
		/// This method is called when Clear button is clicked.It clears the Text fields and drop down list in display panel
		/// </summary>
		public Result OnClickClear()
		{
			Result l_result = Result.Success;

			// The search box is always emptied. The tree is rebuilt only when the current mode is
			// Search.
			l_result += SetControlValue(m_SEARCHKEYWORDEditBox, "");

			if (l_result.IsSuccess)
			{
				string l_strsvCurrentPageMode = Welririx.Core.Business.NullDefault.StringDefault;
				l_result += GetStringStateValue(m_SVCurrentMode, ref l_strsvCurrentPageMode);
				if (l_result.IsSuccess && l_strsvCurrentPageMode == "Search")
				{
					// Resetting to the root and reloading rebuilds the whole tree, replacing what
					// the search had shown.
					l_result += Page.AddCommand(new CmdResetNode(m_KEYWORDTree, "Root"));
					l_result += this.LoadTree();
				}
			}

			if (l_result.IsSuccess)
			{
				object l_objNodeID = this.GetStateValue(m_SVNodeId);
				if (l_objNodeID != null)
				{
					string l_strNodeID = l_objNodeID.ToString();
					// The node prefix decides which form fields to blank. Branches are tested in
					// order and the first match wins.
					if (l_strNodeID.StartsWith(m_BOKeywordNodeId))
					{
						l_result += SetControlValue(GetDecoratedName(m_HTMLComments), "");
					}
					else if (l_strNodeID.StartsWith(m_BORuleNodeId))
					{
						l_result += SetControlValue(GetDecoratedName(m_ID_RuleComments), "");
					}
					else
					{
						if (l_strNodeID.StartsWith(m_DerivedKeywordNodeId))
						{
							// Collects each distinct keyword name from the derived keyword's
							// rules, and fills l_dtKW through GetDerivedKeywordUsedAsParameter for
							// the first rule with each name.
							IDerivedKeyword l_objDKW = CompList.GetByID(m_DERIVEDKEYWORD) as IDerivedKeyword;

							DataTable l_dtKW = new DataTable();
							l_dtKW.Columns.Add(new DataColumn("gcname", typeof(string)));
							l_dtKW.Columns.Add(new DataColumn("gcUsage", typeof(string)));
							l_dtKW.Columns.Add(new DataColumn("gcDerivedKeywordKey", typeof(int)));

							System.Collections.ArrayList l_alKeywordName = new System.Collections.ArrayList();
							string l_strKeywordName;
                                                        foreach (IDerivedKeywordRule l_objDKWRule in l_objDKW.DerivedKeywordRules)
							{
								l_strKeywordName = l_objDKWRule.DerivedKeyword.Keyword.Name;
								if (!l_alKeywordName.Contains(l_strKeywordName))
								{
									l_alKeywordName.Add(l_strKeywordName);
									l_result += GetDerivedKeywordUsedAsParameter(l_objDKWRule, l_dtKW);
								}
							}

							// If any rows were found, only the base keyword and comments are
							// blanked and the name, category and data type are kept. With no rows,
							// every field resets.
							if (l_dtKW.Rows.Count > 0)
							{
								if (l_result.IsSuccess)
								{
									l_result += SetControlValue(GetDecoratedName("ebBaseKeyword"), "");
								}

								if (l_result.IsSuccess)
								{
									l_result += SetControlValue(GetDecoratedName("htmComments"), "");
								}
							}
							else
							{
								l_result += SetControlValue(GetDecoratedName("ebDerivedKeywordName"), "");
								if (l_result.IsSuccess)
								{
									l_result += SetControlValue(GetDecoratedName(m_EBCategory), "");
								}

								if (l_result.IsSuccess)
								{
									// The data type resets to VarChar instead of being left empty.
									l_result += SetControlValue(GetDecoratedName("ddDKDataType"), KeywordDataType.VarChar);
								}

								if (l_result.IsSuccess)
								{
									l_result += SetControlValue(GetDecoratedName("ebBaseKeyword"), "");
								}

								if (l_result.IsSuccess)
								{
									l_result += SetControlValue(GetDecoratedName("ebDKDataTypeMoniker"), "");
								}

								if (l_result.IsSuccess)
								{
									l_result += SetControlValue(GetDecoratedName("htmComments"), "");
								}
							}
						}
						else if (l_strNodeID.StartsWith(m_DerivedKeywordCategoryId) || l_strNodeID.StartsWith(m_DerivedKeywordId))
						{
							l_result += SetControlValue(GetDecoratedName("ebDerivedKeywordName"), "");
							if (l_result.IsSuccess)
							{
								l_result += SetControlValue(GetDecoratedName(m_EBCategory), "");
							}

							if (l_result.IsSuccess)
							{
								l_result += SetControlValue(GetDecoratedName("ddDKDataType"), KeywordDataType.VarChar);
							}

							if (l_result.IsSuccess)
							{
								l_result += SetControlValue(GetDecoratedName("ebBaseKeyword"), "");
							}

							if (l_result.IsSuccess)
							{
								l_result += SetControlValue(GetDecoratedName("ebDKDataTypeMoniker"), "");
							}

							if (l_result.IsSuccess)
							{
								l_result += SetControlValue(GetDecoratedName("htmComments"), "");
							}
						}
						else if (l_strNodeID.StartsWith(m_CustomVariablesNodeId))
						{
							AgencyVariables.IAgencyVariables l_objCV = CompList.GetByID(m_CUSTOMVARIABLE) as AgencyVariables.IAgencyVariables;
							if (l_objCV != null)
							{
								// The data type of a custom variable is reset only when its
								// keyword is not used as a derived keyword parameter, which
								// matches the rule OnClickSave enforces.
								if (l_objCV.Keyword.UseAsDerivedKeywordParameter.Count == 0)
								{
									l_result += SetControlValue(GetDecoratedName("ddDataType"), AgencyVariables.VariableType.UserValue);
								}

								if (l_result.IsSuccess)
								{
									l_result += SetControlValue(GetDecoratedName("ebValueAsString"), "");
								}

								if (l_result.IsSuccess)
								{
									l_result += SetControlValue(GetDecoratedName("ebComments"), "");
								}
							}
						}
						else if (l_strNodeID.StartsWith(m_CustomVariableId))
						{
							// For a new custom variable the name field is blanked too, unlike the
							// existing-variable branch above.
							l_result += SetControlValue(GetDecoratedName("ebCVName"), "");
							if (l_result.IsSuccess)
							{
								l_result += SetControlValue(GetDecoratedName("ddDataType"), AgencyVariables.VariableType.UserValue);
							}

							if (l_result.IsSuccess)
							{
								l_result += SetControlValue(GetDecoratedName("ebValueAsString"), "");
							}

							if (l_result.IsSuccess)
							{
								l_result += SetControlValue(GetDecoratedName("ebComments"), "");
							}
						}
					}
				}
			}

			return l_result;
		}

		/// <summary>
		/// This method is called when the change of mode is confirmed.It gets the message box response and displays the current page.
		/// </summary>
		/// <param name="p_objResponse">
		/// This is the response selected by the user from the message box
		/// </param>
		public Result OnConfirmChangeMode(params object[] p_objResponse)
		{
			Result l_result = Result.Success;
			// An empty response array does nothing. Only the exact, case-sensitive text "Yes"
			// clears the stored node id and redisplays the current page.
			if ((p_objResponse.Length > 0))
			{
				if ((Welririx.Core.Converter.CastToString(p_objResponse[0]).Equals("Yes")))
				{
					this.SaveStateValue(m_SVNodeId, Welririx.Core.Business.NullDefault.StringDefault);
					l_result += this.DisplayCurrentPage();
				}
			}
			return l_result;
		}


		#endregion OnClick Buttons
		#endregion Public Method
	}
}
