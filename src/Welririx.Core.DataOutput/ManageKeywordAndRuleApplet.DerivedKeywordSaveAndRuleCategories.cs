/*
 * Handles the derived keyword and rule parts of the manage keyword applet: saving or changing
 * derived keywords, rebuilding the tree after such a save, showing the modify page for a derived
 * keyword, and adding rule categories through a modal window. Tree node ids are built as a prefix,
 * the delimiter held in state under m_KEYWORDDelimiter, and one or more further parts; several
 * methods split them on that delimiter to read keys, types and categories back. Most methods add
 * each step's Result into one running Result and check IsSuccess before going on. State values
 * such as m_SVOperationMode, m_SVForImport and the derived rule tables are written here and read
 * again on later calls.
 */
using System;
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.CXD;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.DataOutput
{
	/// <summary>
	/// This is the manage Keyword applet class.
	/// derived from the Welririx.UI.Web.ChildVisualApplet
	/// </summary>

	public partial class ManageKeywordAndRuleApplet : Welririx.UI.Web.ChildVisualApplet
	{
		#region Private Methods
		/// <summary>
		///This function removed extra whitespaces together and replace one space with the value of m_KEYWORDDelimiter
		/// </summary>
		/// <param name="p_sInput"></param>
		/// <returns></returns>
		private String ReplaceSpaceWithUnderScore(String p_sInput)
		{
			// The loop only collapses runs of spaces; replacing spaces with the delimiter happens
			// after it, so a run of spaces becomes a single delimiter.
			String sKeywordName =  p_sInput;

			for(int i = 0; i<sKeywordName.Length; i++)
			{
				// The previous character is read only after the index passes
				// NullDefault.IntDefault.
				if (i > NullDefault.IntDefault)
				{
					char c = sKeywordName[i];

					if (c.Equals(' '))
					{
						char cPrevious = sKeywordName[i-1];
						if(cPrevious.Equals(' '))
						{
							// remove current white space from the string
							sKeywordName = sKeywordName.Replace("  ",  " ");

							// Replace works on the whole string and removes only one space from
							// each pair, so the index steps back to check the same position again.
							// For "a   b" the first pass gives "a  b", a second check at the same
							// index gives "a b", and the final replace gives "a", the delimiter,
							// "b".
							i--;
						}
					}
				}
			}

	
			//replace whitespace with the delimiter
			sKeywordName = sKeywordName.Replace(" ", GetStateValue(m_KEYWORDDelimiter).ToString());

			// Leading or trailing single spaces are not trimmed, so they also become delimiters.
			return sKeywordName;
		}

		/// <summary>
		///This function refreshes right page control
		/// </summary>
		/// <returns></returns>
		private Result RefreshPage(String p_sCategory, String p_sKeywordOperation, bool p_bCateogoryExists, String CategoryBeforeChange)
		{
			// Shows the blank page, resets the navigation buttons, and then rebuilds the tree; the
			// operation mode is cleared only if every step succeeded.
			Result result = Result.Success;

			// blank the right page
			SaveStateValue(m_SVCurrentPage, NullDefault.StringDefault);
			// If the blank view cannot be loaded, the buttons and tree are left as they were.
			result += SwapView(m_RIGHTPAGEUcc, PagePath + "/ManageKeywordBlank.ascx");
			if (result.IsSuccess)
			{

				// dsiable the navigation bar
				result += DisableNavigationBarButton(m_KEYWORDNavigationBar, m_SAVEButton, true);
				result += DisableNavigationBarButton(m_KEYWORDNavigationBar, m_CANCELButton, true);
				// The true flag disables Save and Cancel, while false on Search turns it back on,
				// which reverses the button states set when the modify page is shown.
				result += DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, false);

				if (result.IsSuccess)
				{
					result += RefreshTree(p_sCategory, p_sKeywordOperation, p_bCateogoryExists, CategoryBeforeChange);
				}

				// reset the mode
				if (result.IsSuccess)
				{
					SaveStateValue(m_SVOperationMode, NullDefault.StringDefault);
				}

			}

			return result;
		}

		/// <summary>
		/// This function add,modify and delete nodes in tree.
		/// </summary>
		/// <returns></returns>
		private Result RefreshTree(String p_sDerivedKeywordCategory, String p_sModeOfTreeOperation, bool p_bCategoryExists, String CategoryBeforeChange)
		{
			// Reloads or resets tree nodes after a derived keyword save. p_bCategoryExists decides
			// whether category nodes are reset in place or rebuilt, and CategoryBeforeChange marks
			// the old category so it can be refreshed when a keyword moves.
			Result result = Result.Success;
			String sSelectedNode = NullDefault.StringDefault;
			String sDelimiter = Converter.CastToString(GetStateValue(m_KEYWORDDelimiter));

			//Get Node Id of the category node to add derived keyword under
			result += GetSelectedNodeId(m_KEYWORDTree, out sSelectedNode);

			// The reset logic in this block runs only when the selected node falls under one of
			// the derived keyword, custom variable or rule branches.
			if ((sSelectedNode.StartsWith(m_DerivedKeywordNodeId))||(sSelectedNode.StartsWith(m_CustomVariablesNodeId))||(sSelectedNode.StartsWith(m_BORuleNodeId))||(sSelectedNode.StartsWith(m_CommonRuleNodeId))||(sSelectedNode.StartsWith(m_AgencyRuleNodeId)))
			{
				if ((p_sModeOfTreeOperation.Equals("Modify"))||(p_sModeOfTreeOperation.Equals("Delete")))
				{
					// Takes the grid state from whichever in-use grid control returns a value,
					// trying the custom variables grid first.
					GridState objGridState = (GetControlValueContaining(m_CVInUseDerivedKeywordGrid) ?? GetControlValueContaining(m_InUseDerivedKeywordGrid)) as GridState;
					if (p_bCategoryExists)
					{
						// When a rule or custom variable node is selected, the node to reset is
						// rebuilt from the derived keyword node prefix and the first deleted key
						// of that grid.
						if ((sSelectedNode.StartsWith(m_CustomVariablesNodeId))||(sSelectedNode.StartsWith(m_BORuleNodeId))||(sSelectedNode.StartsWith(m_CommonRuleNodeId))||(sSelectedNode.StartsWith(m_AgencyRuleNodeId)))
						{
							result += Page.AddCommand(new CmdResetNodeAndSiblings(m_KEYWORDTree, (m_DerivedKeywordNodeId + (char)(GetStateValue(m_KEYWORDDelimiter)) + Converter.CastToString(objGridState.DeletedKeys[0]))));
						}
						else
						{
							result += Page.AddCommand(new CmdResetNodeAndSiblings(m_KEYWORDTree, sSelectedNode));
							// A case-insensitive compare, so a change only in letter case does not
							// reset a second category node.
							if (!(p_sDerivedKeywordCategory.ToUpper() == CategoryBeforeChange.ToUpper()))
							{
								result += Page.AddCommand(new CmdResetNode(m_KEYWORDTree, (m_DerivedKeywordCategoryId + sDelimiter + p_sDerivedKeywordCategory)));
							}
						}
					}
					else 
					{
						// The category is gone, so the whole derived keyword branch is reset and
						// every category node is added again from the stored categories.
						result += Page.AddCommand(new CmdResetNode(m_KEYWORDTree, m_DerivedKeywordId));
						ArrayList alCategoryList = new ArrayList();
						Hashtable htNodeAction = new Hashtable();

						if (CurrentUser.HasAccess(m_CREATEPermission))
						{
							// Category nodes carry the add action only for users with create
							// permission.
							htNodeAction.Add("Add Derived Keyword", "OnClickAddDerivedKeywords");
						}

						bool bCategoryExists;
						DataSet dsDerivedKeywordCategories;
						result += GetAllExistingDerivedKeywordsCategory(out bCategoryExists, out dsDerivedKeywordCategories);
						if (bCategoryExists)
						{
							foreach(DataRow dr in dsDerivedKeywordCategories.Tables[0].Rows)
							{
								String sCategory = Converter.CastToString(dr["Category"]);
								// Skips categories already added in this pass. The check is
								// case-sensitive, so names that differ only in case get separate
								// nodes.
								if (!alCategoryList.Contains(sCategory))
								{
									alCategoryList.Add(sCategory);
									result += AddTreeNode(m_KEYWORDTree, m_DerivedKeywordCategoryId + (char)(GetStateValue(m_KEYWORDDelimiter)) + sCategory, sCategory, m_DerivedKeywordId, true, htNodeAction, true, false, "", true);
								}
							}
						}

					}
				}
			}

			//If the new Category does not already exist add it now to 
			//the treeview. This is just placeholder for displaying it in the tree
			//while adding new Derived Keyword, a call to RefreshPage will be made which
			//will refresh all the nodes in the tree view.

			if (!p_bCategoryExists)
			{
				// Runs whether or not the block above ran.
				Hashtable htNodeAction = new Hashtable();

				if (CurrentUser.HasAccess(m_CREATEPermission))
				{
					htNodeAction.Add("Add Derived Keyword", "OnClickAddDerivedKeywords");
				}

				//Only Add a category if its a new DerivedKeyword Operation
				if (!p_sModeOfTreeOperation.Equals("Delete") && !p_sModeOfTreeOperation.Equals("Modify"))
				{
					// Modify and delete never add a category node here; any other operation,
					// including add, adds the new category as a node.
					result += AddTreeNode(m_KEYWORDTree, m_DerivedKeywordCategoryId + (char)(GetStateValue(m_KEYWORDDelimiter)) + p_sDerivedKeywordCategory, p_sDerivedKeywordCategory, m_DerivedKeywordId, true, htNodeAction, true, false, "", true);
				}

				if (p_sModeOfTreeOperation.Equals(m_ADD))
				{
					result += Page.AddCommand(new CmdResetNode(m_KEYWORDTree, (m_DerivedKeywordCategoryId + (char)(GetStateValue(m_KEYWORDDelimiter)) + p_sDerivedKeywordCategory)));
				}
			}
			else if(p_sModeOfTreeOperation.Equals(m_ADD))
			{
				// Resets the existing category node on add so the new keyword can be listed under
				// it.
				result += Page.AddCommand(new CmdResetNode(m_KEYWORDTree, (m_DerivedKeywordCategoryId + (char)(GetStateValue(m_KEYWORDDelimiter)) + p_sDerivedKeywordCategory)));
			}

			if (result.IsSuccess)
			{
				// Reloads the keywords under the current category. For a category change, the old
				// category is reloaded as well, so the moved keyword no longer shows under it.
				result += AddExistingDerivedKeywords(m_DerivedKeywordCategoryId +(char)(GetStateValue(m_KEYWORDDelimiter)) + p_sDerivedKeywordCategory ,true);
				if (CategoryBeforeChange != NullDefault.StringDefault && !(p_sDerivedKeywordCategory.ToUpper() == CategoryBeforeChange.ToUpper()))
				{
					result += AddExistingDerivedKeywords(m_DerivedKeywordCategoryId + sDelimiter + CategoryBeforeChange ,true);
				}

			}

			return result;
		}

		/// <summary>
		/// This function iterates through all the Existing Custom Variables ie. (DerivedKeyword at category) and
		/// ties to match the DerivedKeyword to be added for duplication.
		/// </summary>
		/// <returns></returns>
		private Result CheckForDKCategory(IDerivedKeyword derivedKeywordBinded, String p_sDerivedKeywordCategory,ref Boolean p_bHaveChildren)
		{
			// Looks for any stored derived keyword in the given category, ignoring case. On a
			// match it copies the stored spelling of the category onto the bound keyword and sets
			// p_bHaveChildren to true. With no match, the flag keeps the value the caller passed
			// in.
			Result result = Result.Success;
			IDerivedKeywordCollection derivedKeywordColl = CompList.GetByID(m_DERIVEDKEYWORDCOLLECTION) as IDerivedKeywordCollection;
			if (derivedKeywordColl != null)
			{
				result += derivedKeywordColl.Load();
				if (result.IsSuccess)
				{
					foreach(IDerivedKeyword derivedKeyword in derivedKeywordColl)
					{
						if ((derivedKeyword.Category.ToUpper().Equals(p_sDerivedKeywordCategory.ToUpper())))
						{
							derivedKeywordBinded.Category = derivedKeyword.Category;
							p_bHaveChildren = true;
							break;
						}
					}
				}
			}
			else
			{
				// A missing collection is reported as an error result, and the flag is not
				// changed.
				result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get object reference from the CompList in CheckForDKCategory.");
			}

			return result;
		}
		/// <summary>
		/// This function saves the Derived Keyword(deletion, modification, creation)
		/// after checking for  the given modes.
		/// </summary>
		/// <returns></returns>
		private Result SaveDerivedKeyword(IDerivedKeyword p_objDerivedKeyword, String p_sDerivedKeywordName, String p_sKeywordOperation)
		{
			// A modify call sends the deleted and edited rule lists from state along with the
			// keyword; an add call creates the keyword. Any other operation string returns Success
			// and does nothing.
			Result result = Result.Success;

			// Modify is compared after upper-casing the operation, while add is compared exactly.
			if (p_sKeywordOperation.ToUpper().Equals(m_MODIFY))
			{
				Object objDeletedRulesArrayList = GetStateValue(m_SVDeletedRule);
				ArrayList arlDeletedRules = new ArrayList();
				// A missing state list is treated as empty.
				if (objDeletedRulesArrayList != null)
				{
					arlDeletedRules = (ArrayList) objDeletedRulesArrayList;
				}

				
				Object objEditedRulesArrayList = GetStateValue(m_SVEditedRule);
				ArrayList arlEditedRules = new ArrayList();
				if (objEditedRulesArrayList != null)
				{
					arlEditedRules = (ArrayList) objEditedRulesArrayList;
				}
				// A rule that was both edited and deleted is dropped from the edited list, so it
				// is only sent as a deletion.
				for (int i =  0; i <= arlDeletedRules.Count - 1; i++)
				{
					if (arlEditedRules.Contains(arlDeletedRules[i]))
					{
						arlEditedRules.Remove(arlDeletedRules[i]);
					}
				}
		

				result += p_objDerivedKeyword.ModifyDerivedKeyword(arlDeletedRules, arlEditedRules, p_sDerivedKeywordName);

			}
			else if (p_sKeywordOperation.Equals(m_ADD))
			{
				result += p_objDerivedKeyword.CreateDerivedKeyword(p_sDerivedKeywordName);
			}	
	
			return result;
		}

		/// <summary>
		/// This function display modify Derived Keyword
		/// </summary>
		/// <returns></returns>
		private Result DisplayModifyDerivedKeywordPage()
		{
			// Switches to modify mode, loads the selected derived keyword with its rules in
			// execution order, and fills the rule and parameter tables kept in state. It then
			// chooses between the in-use and not-used modify views and restores the for-import
			// flag.
			Result result = Result.Success;

			SaveStateValue(m_SVOperationMode, "Modify");
			//disable the SAVE, CANCEL and SEARCH button in the bottom navigation bar
			result += DisableNavigationBarButton(m_KEYWORDNavigationBar,m_SAVEButton,false);
			result += DisableNavigationBarButton(m_KEYWORDNavigationBar,m_CANCELButton,false);
			// Here false enables Save and Cancel and true disables Search, the opposite of
			// RefreshPage.
			result += DisableNavigationButton(m_KEYWORDNavigationBar,m_SEARCHButton,true);

			//Get selected node Id
			String sSelectedNode = NullDefault.StringDefault;

			result += GetSelectedNodeId(m_KEYWORDTree, out sSelectedNode);
			if (result.IsSuccess)
			{
				SaveStateValue(m_SVNodeId, sSelectedNode);
			}

			IDerivedKeyword derivedKeyword = CompList.GetByID(m_DERIVEDKEYWORD) as IDerivedKeyword;
			if (derivedKeyword != null)
			{
				result += derivedKeyword.Clear();
				if (result.IsSuccess)
				{
					// The keyword key is the second delimiter-separated part of the selected node
					// id.
					derivedKeyword.DerivedKeywordKey = Converter.CastToInt(sSelectedNode.Split((char)(GetStateValue(m_KEYWORDDelimiter)))[1]);
					result += derivedKeyword.LoadByKey();
					if (result.IsSuccess)
					{
						DataTable  dtDerivedRule = new DataTable();
						DataTable  dtDerivedRuleParameter = new DataTable() ;
						Object objDTDerivedRule = GetStateValue(m_SVDTDerivedRule);
						if(objDTDerivedRule != null)
						{
							dtDerivedRule = (DataTable)objDTDerivedRule;
						}
						else
						{
							// If the state table is missing, an error is added but an empty new
							// table is used, so the page still loads.
							result += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "m_SVDTDerivedRule savestate is null in DisplayModifyDerivedKeywordPage.");
						}
						Object objDTDerivedRuleParameter = GetStateValue(m_SVDTDerivedRuleParameter);
						if(objDTDerivedRuleParameter != null)
						{
							dtDerivedRuleParameter = (DataTable)objDTDerivedRuleParameter ;
						}
						else
						{
							result += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "m_SVDTDerivedRuleParameter savestate is null in DisplayModifyDerivedKeywordPage.");
						}
						// Clears only the rows. The column layout of the tables in state is kept
						// and must match the row arrays added below.
						dtDerivedRule.Rows.Clear();
						dtDerivedRuleParameter.Rows.Clear();
						DataTable dtReferences = new DataTable();
						dtReferences.Columns.Add(new DataColumn("gcname", typeof(string)));
						dtReferences.Columns.Add(new DataColumn("gcUsage", typeof(string)));
						// Holds the keywords that use this derived keyword as a parameter; it
						// decides which view is shown.
						dtReferences.Columns.Add(new DataColumn("gcDerivedKeywordKey", typeof(int)));
						// Numbers each rule row from 1 upward; the rule's parameter rows carry the
						// same number, which links the two tables.
						int iIndex = 1;

						int iDataType = NullDefault.IntDefault;
				
						ArrayList alReadDerivedKeywords = new ArrayList();
						result += derivedKeyword.LoadRulesInExecutionOrder();
						// Only the first rule's first parameter is used to name the base keyword
						// at the head of the chain.
						IDerivedKeywordRule firstRule = derivedKeyword.DerivedKeywordRules[0] as IDerivedKeywordRule;

						IDerivedKeywordRuleParameterValue firstRuleFirstParam = Welririx.Core.ServerApplication.NewComponent(m_DERIVEDKEYWORDRULEPARAMETERVALUEMoniker, CurrentUser) as IDerivedKeywordRuleParameterValue;
						String sFirstBaseKeywordName = NullDefault.StringDefault;
						if (firstRule.DerivedKeywordRuleParameterValues.Count > NullDefault.IntDefault)
						{
							result += firstRule.LoadParametersInOrder();
							firstRuleFirstParam = firstRule.DerivedKeywordRuleParameterValues[0] as IDerivedKeywordRuleParameterValue;
							sFirstBaseKeywordName = firstRuleFirstParam.BaseKeyword.Name;
							(CompList.GetByID(m_DERIVEDKEYWORDRULEPARAMETERVALUE) as IDerivedKeywordRuleParameterValue).BaseKeyword.KeywordKey = firstRuleFirstParam.BaseKeyword.KeywordKey;
						}

						try
						{
							foreach(IDerivedKeywordRule rule in derivedKeyword.DerivedKeywordRules)
							{
								foreach(IDerivedKeywordRuleParameterValue ruleParameterValue in  rule.DerivedKeywordRuleParameterValues)
								{
									dtDerivedRuleParameter.Rows.Add(new object[] {ruleParameterValue.DERIVEDKEYWORDRULEPARAMETEKey, rule.Rule.RuleKey, ruleParameterValue.RuleParameter.RuleParameterKey, ruleParameterValue.RuleParameter.DisplayName, ruleParameterValue.RuleParameter.DataType, ruleParameterValue.RuleParameter.Order, ruleParameterValue.Value, iIndex});
									// The data type of the Order 1 parameter is parsed from its
									// name into KeywordDataType. Its value carries over to later
									// rules until another Order 1 parameter is seen.
									if (ruleParameterValue.RuleParameter.Order.Equals(1))
									{
										iDataType = (int)System.Enum.Parse(typeof(KeywordDataType), Welririx.Core.Converter.CastToString(ruleParameterValue.RuleParameter.DataType));
									}
								}

								dtDerivedRule.Rows.Add(new object[] {rule.DerivedKeywordRuleKey
															, rule.Rule.RuleKey
															, rule.Rule.Name
															, rule.Signature
															, rule.Order
															, (int)rule.Rule.DataType
															, iDataType
															, rule.Usage
															, iIndex
												});
								++iIndex;
								String sDDKeywordName = rule.DerivedKeyword.Keyword.Name;
								// Looks up references once for each distinct derived keyword name,
								// even when several rules share it.
								if (!alReadDerivedKeywords.Contains(sDDKeywordName))
								{
									alReadDerivedKeywords.Add(sDDKeywordName);
									result += GetDerivedKeywordUsedAsParameter(rule, dtReferences);
								}
							}
						}
						catch(Exception exception)
						{
							// Any exception while filling the tables becomes a FAILEDLoad result
							// with its message, so the rows added before the failure stay in
							// place.
							result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, exception.Message);
						}

						foreach(DataRow r in dtDerivedRule.Rows)
						{
							// Builds the chain text shown on the page. A base keyword "Amount"
							// with two rules whose usages are "U1" and "U2" gives "Amount -> U1 ->
							// U2".
							sFirstBaseKeywordName = sFirstBaseKeywordName + " -> " + Converter.CastToString(r["gcDerivedKeywordUsage"]);
						}
					
						if (dtReferences.Rows.Count > 0)
						{
							// Keywords with references get the in-use modify view; the else branch
							// fills the same controls on the not-used view.
							result += SwapView(m_RIGHTPAGEUcc, PagePath + "/ModifyDerivedKeyword.ascx");
							if (result.IsSuccess)
							{
								result += SetControlValueContaining("ebBaseKeyword", firstRuleFirstParam.BaseKeyword.Name);
							}

							if (result.IsSuccess)
							{
								Grid grdRule = FindControl("grdRule") as Grid;
								grdRule.AddData(dtDerivedRule);
								EditBox edDerivedKeywordText = FindControl("edDerivedKeywordText") as EditBox;
								edDerivedKeywordText.Text = sFirstBaseKeywordName;
								
								Grid grdUsedBy = FindControl(m_InUseDerivedKeywordGrid) as Grid;
								grdUsedBy.AddData(dtReferences);
							}

						}
						else
						{
							result += SwapView(m_RIGHTPAGEUcc, PagePath + "/ModifyNotUsedDerivedKeyword.ascx");
							if (result.IsSuccess)
							{
								result += SetControlValueContaining("ebBaseKeyword", firstRuleFirstParam.BaseKeyword.Name);
							}

							if (result.IsSuccess)
							{
								Grid grdRule = FindControl("grdRule") as Grid;
								grdRule.AddData(dtDerivedRule);
								EditBox edDerivedKeywordText = FindControl("edDerivedKeywordText") as EditBox;
								edDerivedKeywordText.Text = sFirstBaseKeywordName;

								Grid grdUsedBy = FindControl(m_InUseDerivedKeywordGrid) as Grid;
								grdUsedBy.AddData(dtReferences);

							}
						}

						// The comment view is loaded even when an earlier step failed, but the
						// tables are saved back to state only on success.
						result += SwapView(GetDecoratedName(m_COMMENTUcc), PagePath + "/DerivedKeywordComment.ascx");

						if (result.IsSuccess)
						{

							HTMLComments comments = FindControl("htmComments") as HTMLComments;
							if (comments != null)
							{
								comments.Enabled = true;
							}
							else
							{
								result += new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Error, "Commnets Control not found in DisplayModifyDerivedKeywordPage.");
							}
							SaveStateValue(m_SVDTDerivedRuleParameter,dtDerivedRuleParameter);
							SaveStateValue(m_SVDTDerivedRule,dtDerivedRule);
						}

						if (result.IsSuccess)
						{

							CheckBox chkforimport = FindControl(m_FORImportCheckBox)as CheckBox;
							if (chkforimport != null)
							{
								// The for-import box is checked when the keyword's data type
								// moniker is "1". The result is stored in state for
								// SetSelectRuleFirstParameterDataType.
								if (derivedKeyword.Keyword.DataTypeMoniker=="1")
								{
									chkforimport.Checked=true;
								}
								else 
								{
									chkforimport.Checked=false;
								}
								SaveStateValue(m_SVForImport,chkforimport.Checked);
							}

						}

					}
				}
			}
			else
			{
				result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get Derived Keyword object from CompList in DisplayModifyDerivedKeyword.");
			}

			return result;
		}

		/// <summary>
		///This method set the datatype of the first parameter in the Rule at the first place in the
		///Derived Keyword Rule.
		/// </summary>
		/// <param name="p_sDataTypeIfNotForImport"></param>
		/// <returns></returns>
		private String SetSelectRuleFirstParameterDataType(String p_sDataTypeIfNotForImport)
		{
			// Returns the Alphanumeric type name when the for-import flag in state is true, and
			// the given type otherwise. A missing flag, or any exception while reading it, also
			// gives back the input.
			String sDataType = p_sDataTypeIfNotForImport;
			
			try
			{
				Object objForImport = GetStateValue(m_SVForImport);
				if (objForImport != null)
				{
					if ((bool)objForImport)
					{
						sDataType = KeywordDataType.Alphanumeric.ToString();
					}
				}
			}
			catch (Exception)
			{
			}
			return sDataType;
		}

		/// <summary>
		///This method opens the modal window.
		/// </summary>
		/// <returns></returns>
		public Result OnClickDisplayAddCategoryPage()
		{
			// Marks the current page as AddCategory in state before the modal window opens.
			Result result = Result.Success;

			// Set State Machine
			SaveStateValue(m_SVCurrentPage, "AddCategory");
			
			result += OpenModalWindow(PagePath + "/AddCategory.aspx", 450, 200, "Add Category");

			return result;
		}

		/// <summary>
		///This method saves the category on save
		/// </summary>
		/// <returns></returns>
		public Result OnClickSaveCategory()
		{
			// Validates the modal page and rejects a category name already in the rule categories.
			// A unique name is passed back to OnAddCategoryPageClose by closing the modal window.
			Result result = Result.Success;

			if (ValidatePageControls())
			{
				
				//get the category name
				Object categoryName = GetControlValueContaining(m_EBCategory);
				if (categoryName != null)
				{
					IKeywordRuleCollection keywordRuleCollection = CompList.GetByID(m_RULECOLLECTION) as IKeywordRuleCollection;
					if (keywordRuleCollection != null)
					{
						//Check for duplicate Category. Category is uinque in derived keyword and rule together.
						bool bIsDuplicateCategory = false;
						String sCategory = Welririx.Core.Converter.CastToString(categoryName);

						DataTable dtAllRuleCategories = null;
						// Loads the categories for the common rule product family and the
						// KeywordRule type into the table.
						result += keywordRuleCollection.LoadRuleCategories(m_COMMONRULEProductFamily, "KeywordRule", ref dtAllRuleCategories);
						if (result.IsSuccess)
						{
							foreach(DataRow drRuleCategory in dtAllRuleCategories.Rows)
							{
								String categoryToCheckForDuplicate = Converter.CastToString(drRuleCategory["CATEGORY"]);
								// The duplicate check is an exact, case-sensitive string compare.
								if(categoryToCheckForDuplicate == sCategory)
								{
									bIsDuplicateCategory = true;
									break;
								}
							}

							if (!bIsDuplicateCategory)
							{
								// Clears the current page state and the rule collection before the
								// window closes.
								SaveStateValue(m_SVCurrentPage, NullDefault.StringDefault);
								result += keywordRuleCollection.Clear();
								result += CloseModalView("OnAddCategoryPageClose", categoryName);
							}
							else
							{
								// On a duplicate the modal window stays open and shows a message.
								result += DisplayMessage("DuplicateCategory");
							}

						}

					}
					else
					{
						result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "NULL KeywordRuleCollection object in OnClickSaveCategory().");
					}
				}
			}
			return result;
		}

		/// <summary>
		///This method is called on childclose of the modal window.
		///This method refreshes the tree control by loading an empty category node.
		/// </summary>
		/// <param name="p_objparameters"></param>
		/// <returns></returns>
		public Result OnAddCategoryPageClose(params Object[] p_objparameters)
		{
			// Receives the category name as the first parameter from CloseModalView. The new node
			// goes under the selected node, with no actions attached.
			Result result = Result.Success;

			if (p_objparameters != null)
			{
				Object categoryName = p_objparameters[0];
				if (categoryName !=null)
				{
					String sCategory = Welririx.Core.Converter.CastToString(categoryName);

					//Get The Node Id of the Selected node
					String sSelectedNodeId = NullDefault.StringDefault;
					result += GetSelectedNodeId(m_KEYWORDTree, out sSelectedNodeId);
					if (result.IsSuccess)
					{
						// The child id is the selected node id with m_CommonRuleId replaced by
						// m_CommonRuleCategoryId, followed by the delimiter and the category name.
						String sCategoryNodeId = sSelectedNodeId.Replace(m_CommonRuleId, m_CommonRuleCategoryId) + GetStateValue(m_KEYWORDDelimiter) + sCategory;

						//Add this node to the tree.
						Hashtable htNodeAction = new Hashtable();
						result += AddTreeNode(m_KEYWORDTree, sCategoryNodeId, sCategory, sSelectedNodeId, false, htNodeAction, true, false, "", true);
					}
				}
			}

			return result;
		}

		/// <summary>
		///This method closes the add method browser window.
		/// </summary>
		/// <returns></returns>
		public Result OnClickAddCategoryCancel()
		{
			Result result = Result.Success;

			result += CloseWindow();

			return result;
		}

		/// <summary>
		/// This method adds the next level product family nodes and the
		/// business object nodes under the given rule node.
		/// </summary>
		/// <param name="p_sParentNodeId"></param>
		/// <returns></returns>
		private Result LoadExistingRuleBONodes(string p_sParentNodeId, bool p_bExpandParent)
		{
			// The product family name is the second delimiter-separated part of the parent node
			// id. Child product family nodes are added first, then business object nodes for the
			// same family, and the second step runs only if the first succeeded.
			Result result = Result.Success;

			IKeywordRuleCollection objKeywordRuleCollection = CompList.GetByID(m_RULECOLLECTION) as IKeywordRuleCollection;
			if (objKeywordRuleCollection != null)
			{
				String sParentProductFamilyName = p_sParentNodeId.Split((char)(GetStateValue(m_KEYWORDDelimiter)))[1];

				DataTable productFamilies = null;
				result += objKeywordRuleCollection.LoadRuleNextLevelProductFamilies(sParentProductFamilyName, ref productFamilies);
				if (result.IsSuccess)
				{
					result += AddProductFamilyNodes(m_KEYWORDTree, p_sParentNodeId, p_bExpandParent, productFamilies);
				}

				//add all the children which are business object for the rule type node with the passed product family
				if (result.IsSuccess)
				{
					DataTable bo = null;
					result += objKeywordRuleCollection.LoadRuleObjects(sParentProductFamilyName, ref bo);
					if (result.IsSuccess)
					{
						result += AddBusinessObjectNodes(m_KEYWORDTree, p_sParentNodeId, p_bExpandParent, bo);
					}
				}

			}
			else
			{
				result += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "NULL KeywordRuleCollection object in AddExistingRuleBONodes(). ");
			}

			return result;
		}

		/// <summary>
		/// This function add rule children of the bo node
		/// </summary>
		/// <param name="p_sParentNodeId"></param>
		/// <param name="p_bExpandParent"></param>
		/// <returns></returns>
		private Result AddExistingRuleNodes(string p_sParentNodeId, bool p_bExpandParent, Welririx.Core.CXD.CXDReader reader)
		{
			// Reads the rule type and rule category from the second and third parts of the parent
			// node id. For an id made of a prefix, T, C and B, the type is T, the category is C
			// and the business object is B.
			Result result = Result.Success;

			//Get the Rule Type Node Id from the Selected Business Object Node
			string sRuleType = p_sParentNodeId.Split((char)(GetStateValue(m_KEYWORDDelimiter)))[1];

			//Get the Rule Category Node Id from the Selected Business Object Node
			string sRuleCategory = p_sParentNodeId.Split((char)(GetStateValue(m_KEYWORDDelimiter)))[2];

			string sNodeName = NullDefault.StringDefault;
			// The parent's prefix decides which node prefix the rule child ids get. If none match,
			// the prefix stays NullDefault.StringDefault.
			if (p_sParentNodeId.StartsWith(m_CommonRuleId) || p_sParentNodeId.StartsWith(m_CommonRuleCategoryId))
			{
				sNodeName = m_CommonRuleNodeId;
			}
			else if (p_sParentNodeId.StartsWith(m_AgencyRuleBOId) || p_sParentNodeId.StartsWith(m_AgencyRuleCategoryId))
			{
				sNodeName = m_AgencyRuleNodeId;
			}
			else if (p_sParentNodeId.StartsWith(m_BORuleBOId) || p_sParentNodeId.StartsWith(m_BORuleCategoryId))
			{
				sNodeName = m_BORuleNodeId;
			}

			if (p_sParentNodeId.StartsWith(m_CommonRuleCategoryId))
			{
				sNodeName = m_CommonRuleNodeId;
			}

			//Get the Business Object Node Id from the Selected Business Object Node
			String sBO = sRuleCategory;
			// When the id has only three parts, the category part is also used as the business
			// object name.
			if (p_sParentNodeId.Split((char)(GetStateValue(m_KEYWORDDelimiter))).Length > 3)
			{
				sBO = p_sParentNodeId.Split((char)(GetStateValue(m_KEYWORDDelimiter)))[3];
			}

			IKeywordRuleCollection objRuleBO = CompList.GetByID(m_RULECOLLECTION) as IKeywordRuleCollection;
			if (objRuleBO != null)
			{
				result += objRuleBO.LoadBORules(sRuleType, sRuleCategory);
				if (result.IsSuccess)
				{

					Hashtable htNodeAction = new Hashtable();
					// Node actions are added only when the user has modify or delete permission.
					if(CurrentUser.HasAccess(m_MODIFYPermission))
					{
						htNodeAction.Add("Modify Rule", "OnClickModifyRule");
					}
					if(CurrentUser.HasAccess(m_DELETEPermission))
					{
						htNodeAction.Add("Delete Rule", "OnClickDeleteRule");
					}

					foreach(IKeywordRule ruleBO in objRuleBO)
					{
						// Only rules whose category exactly equals the business object part become
						// child nodes. Each id is the prefix, the delimiter and the rule key, with
						// the signature as the label and the data type passed with the node.
						if (sBO.Equals(ruleBO.Category))
						{
							result += AddTreeNode(m_KEYWORDTree, sNodeName + (char)(GetStateValue(m_KEYWORDDelimiter)) + Welririx.Core.Converter.CastToString(ruleBO.RuleKey), ruleBO.Signature, p_sParentNodeId, false, htNodeAction, p_bExpandParent, false, ruleBO.DataType.ToString(), true,  GetToolTipForMethod(reader, ruleBO));
						}

						// Stops adding nodes at the first failure, so the remaining rules are
						// skipped.
						if (!result.IsSuccess)
						{
							break;
						}
					}
				}
				else
				{
					result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "Unable to load BOKeyword collection object in AddExistingMethods(). ");
				}
			}
			else
			{
				result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get reference of Rules collection object in AddExistingMethods(). ");
			}

			return result;
		}
		#endregion
	}
}
