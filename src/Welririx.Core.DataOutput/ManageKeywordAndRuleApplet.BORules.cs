using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Reflection;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.CXD;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Core.DataOutput
{
	/// <summary>
	/// This Applet manages the Keyword_Definition, Keyword_Setup, Product_Family_Keyword
	/// Cxd_Keyword_Config, Keyword_Rule_include, Cxd_Report_Element, Cxd_Report_Config,
	/// Cxd_Export_Config, Cxd_CSE_RULE_CONFIG_Include, CXD_String_Library, DataDisplayType
	/// </summary>
	public partial class ManageKeywordAndRuleApplet : Welririx.UI.Web.ChildVisualApplet
	{
		#region AddRemainingRuleNodes

		/// <summary>
		/// This creates the available Methods dynamically in the treeview that are not already 
		/// created in the RULES tree. 
		/// </summary>
		/// <param name="p_sParentNodeId">Parent Tree Node Id</param>
		/// <returns>Result object indicating success or failure</returns>
		private Result AddRemainingRuleNodes(string p_sParentNodeId, CXDReader reader)
		{
			Result result = Result.Success;
				
			try
			{
				string sSelectedNodeID = p_sParentNodeId;
				// Node ids are delimiter-separated. Part 1 is the product family and part 2 the
				// business object, so the id must have at least three parts.
				string sProductFamily = sSelectedNodeID.Split((char)GetStateValue(m_KEYWORDDelimiter))[1];
				string sBusinessObject = sSelectedNodeID.Split((char)GetStateValue(m_KEYWORDDelimiter))[2];
				string sParentNodeId = NullDefault.StringDefault;
			
				// Category nodes and business object nodes map to the same root that new method
				// nodes hang under. If no prefix matches, sParentNodeId keeps its default.
				if(p_sParentNodeId.StartsWith(m_CommonRuleId) || p_sParentNodeId.StartsWith(m_CommonRuleCategoryId))
				{
					sParentNodeId = m_CommonRuleNodeId;
				}
				else if(p_sParentNodeId.StartsWith(m_AgencyRuleBOId) || p_sParentNodeId.StartsWith(m_AgencyRuleCategoryId))
				{
					sParentNodeId = m_AgencyRuleNodeId;
				}
				else if(p_sParentNodeId.StartsWith(m_BORuleBOId) || p_sParentNodeId.StartsWith(m_BORuleCategoryId))
				{
					sParentNodeId = m_BORuleNodeId;
				}

				// Without a fourth part in the node id, the rule category falls back to the
				// business object name.
				string sRuleCategory = sBusinessObject;
				if(p_sParentNodeId.Split((char)GetStateValue(m_KEYWORDDelimiter)).Length > 3)
				{
					sRuleCategory = p_sParentNodeId.Split((char)GetStateValue(m_KEYWORDDelimiter))[3];
				}

				string sDecoratedKeyword = GetDecoratedName(m_KEYWORDNEWTree);
				if(sDecoratedKeyword != null && sDecoratedKeyword !="")
				{
					ArrayList alMethods = new ArrayList();				
					result = GetRemainingMethods(p_sParentNodeId, out alMethods);
					
					if(result.IsSuccess && alMethods.Count > 0)
					{
						bool bIsChild = true;
						if(p_sParentNodeId.StartsWith(m_CommonRuleId))
						{
							//If the new reference node is COMMONRULE, it should not have any child node for MethodName.
							bIsChild = false;
						}

						foreach(string srtMethodName in alMethods)
						{
							// The decorated name is the signature text before its first space.
							string sMethodDecoratedName = srtMethodName.Split(new char[] {' '})[0];

							// This id layout is parsed back by CreateRules: root node id, method
							// signature, product family, business object, then rule category. The
							// root id and the signature must not contain the delimiter, and the
							// signature must end at its first ")".
							result = result + AddTreeNode(sDecoratedKeyword, sParentNodeId + (char)GetStateValue(m_KEYWORDDelimiter) + srtMethodName + (char)GetStateValue(m_KEYWORDDelimiter) + sProductFamily + (char)GetStateValue(m_KEYWORDDelimiter) + sBusinessObject + (char)GetStateValue(m_KEYWORDDelimiter) + sRuleCategory, srtMethodName, p_sParentNodeId, false, new System.Collections.Hashtable(), false, bIsChild, sMethodDecoratedName, true, GetToolTipForMethod(reader, sProductFamily, sBusinessObject, srtMethodName));
						}//foreach(string srtMethodName in alMethods)
					}
					else
					{
						// This placeholder is added when no methods remain or the lookup failed.
						// Its id carries no signature and ends with m_NOChildNodes.
						result = result + AddTreeNode(sDecoratedKeyword, sParentNodeId + (char)GetStateValue(m_KEYWORDDelimiter) + sProductFamily + (char)GetStateValue(m_KEYWORDDelimiter) + sBusinessObject + (char)GetStateValue(m_KEYWORDDelimiter) + sRuleCategory + (char)GetStateValue(m_KEYWORDDelimiter) + m_NOChildNodes, "No Methods", p_sParentNodeId, false, new System.Collections.Hashtable(), false, false, "", true);

					}//if(result.IsSuccess && alMethods.Count > 0)
				}//if(sDecoratedKeyword != null && sDecoratedKeyword !="")

			}
			catch(Exception ex)
			{
				result = result + new Result(this, (long)CxDKeywordResult.CANNOT_GET_METHODS, ResultSeverity.Error, "Exception in AddRemainingMethodNodes(). " + ex.Message);
			}
			return result;
		}
		#endregion


		#region GetRemainingMethods
		/// <summary>
		///This gets all the properties of the selected BO.The node will have the parentnode and ProductFamily,BO.
		///For example:
		/// CommonRule->Selvodex->Permit:::::::CommonRule->WFService->....so it should fetch all the available methods  first and then remove the duplicates from that list
		/// </summary>
		/// <param name="p_sSelectedNodeID">Selected Tree NodeID</param>
		/// <param name="p_alMethods">Method List</param>
		/// <returns>Result object indicating success or failure</returns>

		private Result GetRemainingMethods(string p_sSelectedNodeID, out ArrayList p_alMethods)
		{
			Result result = Result.Success;
			p_alMethods = new ArrayList();
			try
			{
				string sSelectedNodeID = p_sSelectedNodeID;
				string sProductFamily = sSelectedNodeID.Split((char)GetStateValue(m_KEYWORDDelimiter))[1];
				string sBusinessObject = sSelectedNodeID.Split((char)GetStateValue(m_KEYWORDDelimiter))[2];

				ArrayList alMethods = new ArrayList();
				result = result + GetMethods(sProductFamily, sBusinessObject, out alMethods);
				ArrayList alRules = new ArrayList();

				// Existing rules are fetched only if the method lookup succeeded. On any failure
				// p_alMethods stays empty, and the caller then adds the "No Methods" node.
				if(result.IsSuccess)
				{
					result = result + GetExistingRulesList(p_sSelectedNodeID, out alRules);
				}
				if(result.IsSuccess)
				{
					foreach(string srtMethodName in alMethods)
					{
						// ArrayList.Contains uses string equality. A method is hidden only when an
						// existing rule's Signature text matches the text from GetVisibleMembers
						// exactly.
						if(!alRules.Contains(srtMethodName))
						{
							p_alMethods.Add(srtMethodName);
						}
					}//foreach(string srtMethodName in alMethods)
				}//if(result.IsSuccess)
			}
			catch(Exception ex)
			{
				result = result + new Result(this, (long)CxDKeywordResult.CANNOT_GET_METHODS, ResultSeverity.Error, "Exception in GetRemainingProperties(). " + ex.Message);
			}
			return result;
		}
		#endregion

		#region GetExistingRulesList
		/// <summary>
		/// Gets a List of trees which are already in the Rule tree.
		/// reason this method is called :
		///the tree shhould show the available rule whcih we created and ratemining methods.
		///because of this need to get the available rules and create new methods methods without creating the rules which are there
		/// in the tree.
		/// </summary>
		/// <param name="p_sSelectedNodeID">Selected Tree Node Id</param>
		/// <param name="p_alMethods">Signatures of the existing rules</param>
		/// <returns>Result object indicating success or failure</returns>
		private Result GetExistingRulesList(string p_sSelectedNodeID, out ArrayList p_alMethods)
		{
			Result result = Result.Success;
			p_alMethods = new ArrayList();

			IKeywordRuleCollection objRuleCollection = CompList.GetByID(m_RULECOLLECTION) as IKeywordRuleCollection;
			if(objRuleCollection != null)
			{
				//if the selected node is Rule load all rules
				if(p_sSelectedNodeID.StartsWith(m_RuleId))
				{
					result = result + objRuleCollection.LoadAllRules();
				}
				else
				{
					//Calling loading methods based on the node selected
					if(p_sSelectedNodeID.StartsWith(m_BORulePFId))
					{
						string sPF = p_sSelectedNodeID.Split((char)GetStateValue(m_KEYWORDDelimiter))[1];
						result = result + objRuleCollection.LoadRulesByProductFamily(sPF);
					}
					else if(p_sSelectedNodeID.StartsWith(m_CommonRuleId) || p_sSelectedNodeID.StartsWith(m_CommonRuleCategoryId)  
						|| p_sSelectedNodeID.StartsWith(m_BORuleBOId) || p_sSelectedNodeID.StartsWith(m_BORuleCategoryId)
						|| p_sSelectedNodeID.StartsWith(m_AgencyRuleBOId) || p_sSelectedNodeID.StartsWith(m_AgencyRuleCategoryId))
					{
						string sProductFamily = p_sSelectedNodeID.Split((char)GetStateValue(m_KEYWORDDelimiter))[1];
						string sBO = p_sSelectedNodeID.Split((char)GetStateValue(m_KEYWORDDelimiter))[2];
						result = result + objRuleCollection.LoadBORules(sProductFamily, sBO);
					}
				}//if Rule not selected
				
				// If no prefix matched, nothing is reloaded and whatever the shared collection
				// already holds is listed.
				if(result.IsSuccess)
				{
					foreach(IKeywordRule objRule in objRuleCollection)
					{
						p_alMethods.Add(objRule.Signature);
					}
					// Sorted for display only; the Contains check in GetRemainingMethods does not
					// depend on order.
					p_alMethods.Sort();
				}
				else
				{
					result = result + new Result(this, (long)CxDKeywordResult.CANNOT_FIND_INTERFACE, ResultSeverity.Error, "Unable to load Rule collection object in GetMethodList.");
				}
			}
			else
			{
				result = result + new Result(this, (long)CxDKeywordResult.CANNOT_FIND_INTERFACE, ResultSeverity.Error, "Unable to get reference of Rule collection object in GetMethodList.");
			}
			return result;
		}
		#endregion

		#region GetMethods
		/// <summary>
		/// To Get methods of the selected BO(Moniker). Getting all the avaialble methods from the selected BO and
		/// removing the aleady created rules from the list. Finally we get the available methods which are available on
		/// the selected BO.
		/// </summary>
		/// <param name="p_sProductFamily">Product Family</param>
		/// <param name="p_sBusinessObject">Business Object</param>
		/// <param name="p_alMethods">Method List</param>
		/// <returns>Result object indicating success or failure</returns>
		private Result GetMethods(string p_sProductFamily, string p_sBusinessObject, out ArrayList p_alMethods)
		{	
			Result result = Result.Success;
			p_alMethods = new ArrayList();
			
			try
			{
				// The moniker name is "ProductFamily.BusinessObject".
				string sMonikerName = p_sProductFamily + "." + p_sBusinessObject;

				Moniker objMoniker = null;
				result = result + ServerApplication.GetMoniker(sMonikerName, false, ref objMoniker);

				if(result.IsSuccess)
				{
					result = result + ServerApplication.LoadMonikerAssembly(objMoniker);
				}
				// objMoniker is checked as well, because a successful result alone does not show
				// it was set.
				if(result.IsSuccess && objMoniker != null)
				{
					Type clsType = objMoniker.Assembly.GetType(objMoniker.Namespace + "." + objMoniker.ClassName);
					result = result + GetVisibleMembers(clsType, MemberTypes.Method, out p_alMethods);
				}
			}
			catch(Exception ex)
			{
				result = result + new Result(this, (long)CxDKeywordResult.CANNOT_GET_METHODS, ResultSeverity.Error, "Exception in GetMethods(). " + ex.Message);
			}
			return result;
		}
		#endregion
	
		#region Business Object Rule Creation Logic
		/// <summary>
		/// Create the Business Object Methods.
		/// This method prepare the requird data to create the methods.
		/// </summary>
		/// <param name="p_objCheckedNodes">Checked Tree Node Ids</param>
		/// <returns>Result object indicating success or failure</returns>
		private Result CreateRules(StringCollection p_objCheckedNodes)
		{
			Result result = Result.Success;

			string sMethodName = NullDefault.StringDefault;
			string sMethodComments = NullDefault.StringDefault;
			string sMethodCategory = NullDefault.StringDefault;
			string sProductFamily = NullDefault.StringDefault;
			string sBOName = NullDefault.StringDefault;
			string sRuleCategory = NullDefault.StringDefault;
			string sMethodRow = NullDefault.StringDefault;
			string sSelectedNodeId = NullDefault.StringDefault;

			try
			{
				DataTable dtMethod = new DataTable();
				dtMethod.Columns.Add("gcKey", typeof(int));
				dtMethod.Columns.Add("gcDataType", typeof(string));
				dtMethod.Columns.Add("gcMethodName", typeof(string));
				dtMethod.Columns.Add("gcMethodCategory", typeof(string));
				dtMethod.Columns.Add("gcMethodComments", typeof(string));
				dtMethod.Columns.Add("gcProductFamily", typeof(string));
				dtMethod.Columns.Add("gcBusinessObject", typeof(string));

				DataTable dtMethodParameter = new DataTable();
				dtMethodParameter.Columns.Add("gcKey", typeof(int));
				dtMethodParameter.Columns.Add("gcDataType", typeof(string));
				dtMethodParameter.Columns.Add("gcParameterName", typeof(string));
				dtMethodParameter.Columns.Add("gcParameterOrder", typeof(string));
				dtMethodParameter.Columns.Add("gcParameterComments", typeof(string));

				int iKey = 1;
				foreach(string sMethod in p_objCheckedNodes)
				{
					// Only nodes under the three rule roots become methods; other checked ids are
					// skipped.
					if(sMethod.StartsWith(m_CommonRuleNodeId) || sMethod.StartsWith(m_BORuleNodeId) || sMethod.StartsWith(m_AgencyRuleNodeId))
					{
						// Writing the delimiter as |, the id "ROOT|String GetName(Int32
						// key)|PF|BO|Cat" gives sSelectedNodeId "ROOT", sMethodName "String
						// GetName(Int32 key)" and the rest "|PF|BO|Cat". The rest starts with the
						// delimiter, so product family is at index 1, not 0.
						int iDelimiterIndex = sMethod.IndexOf((char)GetStateValue(m_KEYWORDDelimiter));
						// This is overwritten for every matching node. After the loop it holds the
						// root of the last one, and that root alone decides which page is shown
						// and which tree is reloaded.
						sSelectedNodeId = sMethod.Substring(0, iDelimiterIndex);
						sMethodRow  = sMethod.Substring(iDelimiterIndex + 1, sMethod.Length-(iDelimiterIndex + 1));
						sMethodName = sMethodRow.Substring(0, sMethodRow.IndexOf(")") + 1);
						sMethodRow  = sMethodRow.Substring(sMethodRow.IndexOf(")") + 1, sMethodRow.Length - (sMethodRow.IndexOf(")") + 1));
						string[] sValue = sMethodRow.Split((char)GetStateValue(m_KEYWORDDelimiter));
						sProductFamily = sValue[1];
						sBOName= sValue[2];
						sRuleCategory = sValue[3];

						// "String GetName(Int32 key, String name)" becomes
						// "String;GetName;Int32;key;String;name;". The trailing ";" leaves an
						// empty last element after the split below.
						string[] sMethodNameValue = sMethodName.Split(new char[] {' ', '(', ')', ','});
						string sMethodValue = NullDefault.StringDefault;
						foreach(string sName in sMethodNameValue)
						{
							if(!sName.Equals(""))
							{
								sMethodValue = sMethodValue + sName + ";";
							}
						}

						string[] MethodNameValue = sMethodValue.Split(new char[]{';'});
						sMethodCategory = MethodNameValue[0];
						sMethodName = MethodNameValue[1];

						// The return type goes into gcDataType and the rule category into
						// gcMethodCategory. iKey links this row to its rows in dtMethodParameter.
						dtMethod.Rows.Add(new object[] { iKey, sMethodCategory, sMethodName, sRuleCategory, sMethodComments, sProductFamily, sBOName});

						int iParameterKey = 1;
						// Parameters are read as (type, name) pairs from index 2, so each
						// parameter must be exactly two tokens. With 7 elements, i=2 gives order 1
						// (Int32, key), i=4 gives order 2 (String, name), and i=6 stops at
						// Length-1.
						for(int i = 2; i < MethodNameValue.Length-1; i+= 2)
						{
							string sDataType = MethodNameValue[i];
							string sParameterName = MethodNameValue[i + 1];
							dtMethodParameter.Rows.Add(new object[] { iKey, sDataType, sParameterName, iParameterKey, "" });
							iParameterKey ++;
						}//for(int i = 2; i < MethodNameValue.Length; i+= 2)

						iKey ++;
					}//if(sMethod.StartsWith(BOMETHODNODE))
				}//foreach(string sMethod in objCheckedNodes)

				// When no checked node qualified, no component is touched and Success is returned.
				if(dtMethod.Rows.Count > 0)
				{
					ArrayList alMethods = new ArrayList();
					IKeywordRule objRule = CompList.GetByID("KeywordRule") as IKeywordRule;
					if(objRule != null)
					{
						// The component comes from CompList and is reused. It is cleared before
						// the methods are built and again after the tree is reloaded.
						result = result + objRule.Clear();
						if(result.IsSuccess)
						{
							result = result + objRule.CreateBOMethods(dtMethod, dtMethodParameter, ref alMethods);
							if(result.IsSuccess)
							{
								// Agency rules get their own page; common and business object
								// rules share the other one.
								if(sSelectedNodeId == m_AgencyRuleNodeId)
								{
									result = result + DisplayAddAgencyRulePage(false);
								}
								else
								{
									result = result + DisplayAddDorverenRulePage(false);
								}
							}
							// CreateBOMethods fills alMethods by reference, and any entries are
							// shown through DisplayError before the tree is reloaded.
							if(result.IsSuccess && alMethods.Count > 0)
							{
								result = result + DisplayError(ref alMethods);
							}
							if(result.IsSuccess)
							{
								result = result + ReloadRuleTree(sSelectedNodeId, dtMethod);
							}
							if(result.IsSuccess)
							{
								result = result + objRule.Clear();
							}					
						}//if(result.IsSuccess) after Clear()
					}
					else
					{
						result = result + new Result(this, (long)CxDKeywordResult.CANNOT_FIND_INTERFACE, ResultSeverity.Error, "Unable to get reference of Rule object in CreateBOMethods(). ");
					}
				}//if(dtMethod.Rows.Count > 0)
			}
			catch(Exception ex)
			{
				result = result + new Result(this, (long)CxDKeywordResult.CANNOT_CREATE_METHODS, ResultSeverity.Error, ex.Message + " in CreateBOMethods(). ");
			}
			return result;
		}
	
		#endregion

		#region ReloadRuleTree
		/// <summary>
		/// Reload the Rule tree when a new rule is created.
		/// </summary>
		/// <param name="p_sNodeId">Tree Node Id</param>
		/// <param name="p_dtMethod">Rule Data Table</param>
		/// <returns>Result object indicating success or failure</returns>
		private Result ReloadRuleTree(string p_sNodeId, DataTable p_dtMethod)
		{
			Result result = Result.Success;
			// Without method rows, a one-row table is built from node id parts 1 to 3. It uses the
			// column names CreateRules uses, so the id needs at least four parts here.
			if (p_dtMethod == null || p_dtMethod.Rows.Count==0) {
				string[] sSelectedNode = p_sNodeId.Split((char)GetStateValue(m_KEYWORDDelimiter));
				string sProductFamily = sSelectedNode[1];
				string sBusinessObject= sSelectedNode[2];
				string sRuleCategory = sSelectedNode[3];
				p_dtMethod = new DataTable();
				p_dtMethod.Columns.Add("gcProductFamily", typeof(string));
				p_dtMethod.Columns.Add("gcBusinessObject", typeof(string));
				p_dtMethod.Columns.Add("gcMethodCategory", typeof(string));
				p_dtMethod.Rows.Add(new object[]{ sProductFamily, sBusinessObject, sRuleCategory });
			}

			// Common and business object rules share ReloadDorverenRuleTree, and the flag tells
			// them apart. An id under none of the roots reloads nothing and returns Success.
			if(p_sNodeId.StartsWith(m_CommonRuleNodeId))
			{
				result = result + ReloadDorverenRuleTree(p_dtMethod, true);
			}
			else if(p_sNodeId.StartsWith(m_BORuleNodeId))
			{
				result = result + ReloadDorverenRuleTree(p_dtMethod, false);
			}
			else if(p_sNodeId.StartsWith(m_AgencyRuleNodeId))
			{
				result = result + ReloadAgencyRuleTree(p_dtMethod);
			}
			return result;
		}
		#endregion

		#region DeleteRule
		/// <summary>
		/// To delete a Rule.
		/// Display a confirmation window to be given by user before deleting a rule
		/// </summary>
		/// <returns>Result object indicating success or failure</returns>
		private Result DeleteRule()
		{
			Result result = Result.Success;

			//Load Empty as center view
			result = result + SwapView(m_RIGHTPAGEUcc, this.PagePath + "/ManageKeywordBlank.ascx");
			// The right pane is blanked and Save disabled before the usage check, so this happens
			// even when the delete is refused.
			if(result.IsSuccess)
			{
				result = result + DisableNavigationBarButton(m_KEYWORDNavigationBar, m_SAVEButton, true);
				result = result + DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, false);
			}

			if(result.IsSuccess)
			{	
				IDerivedKeywordRuleCollection objDerivedRuleCollection = NewComponent(m_DERIVEDKEYWORDRULECOLLECTIONMoniker, this.CurrentUser) as IDerivedKeywordRuleCollection;
				if(objDerivedRuleCollection != null)
				{
					//Once load page mode will be reset to blank
					SaveStateValue(m_SVPageMode, NullDefault.StringDefault); 

					string sSelectedNodeId = NullDefault.StringDefault;
					result = result + this.GetSelectedNodeId(m_KEYWORDTree, out sSelectedNodeId);
					if(result.IsSuccess)
					{
						//Need to delete this rule from Derived Keyword Rule first before deleting from Rule
						objDerivedRuleCollection.Rule = Converter.CastToInt(sSelectedNodeId.Split((char)GetStateValue(m_KEYWORDDelimiter))[1]);
						// Load is filtered by the rule key set above, which is part 1 of the node
						// id. Any derived keyword rule found blocks the delete.
						result = result + objDerivedRuleCollection.Load();

						//Display Error Message
						if(result.IsSuccess)
						{
							//Rule is still used in Derived Keyword, can't be removed
							if(Converter.CastToInt(objDerivedRuleCollection.Count) > 0)
							{
								result = result + DisplayRuleUsedByDerivedKeywords();
							}
							else
							{
								result = result + DeleteRuleOnConfirmation(sSelectedNodeId);
							}
						}//load objDerivedRuleCollection
					}//retrieve Node
				}
				else
				{
					result = result + new Result(this, (long)CxDKeywordResult.CANNOT_GET_INFORMATION, ResultSeverity.Error, "Unable to create DerivedKeywordRuleCollection object in DeleteRule().");
				}//if(objDerivedRuleCollection != null)
			}
			return result;
		}//End DeleteRule()
		#endregion
	
		#region DeleteRuleOnConfirmation
		/// <summary>
		/// To Delete a Rule after the confirmation.
		/// </summary>
		/// <param name="p_sSelectedNodeID">Selected Tree Node Id</param>
		/// <returns>Result object indicating success or failure</returns>
		private Result DeleteRuleOnConfirmation(string p_sSelectedNodeID)
		{
			Result result = Result.Success;

			string sCategory = NullDefault.StringDefault;
			string sBusinessObject = NullDefault.StringDefault;
			string sProductFamily = NullDefault.StringDefault;

			IKeywordRule objRule = NewComponent(m_RULEMoniker, this.CurrentUser) as IKeywordRule;
			if(objRule != null)
			{
				// The node id carries only the rule key. The rule is loaded so its product family,
				// business object and category are known for the reload after removal.
				objRule.RuleKey = Converter.CastToInt(p_sSelectedNodeID.Split((char)GetStateValue(m_KEYWORDDelimiter))[1]);
				result = result + objRule.LoadByKey();
				if(result.IsSuccess && !result.IsNoDataFound)
				{
					sBusinessObject = objRule.BusinessObject;
					sProductFamily = objRule.ProductFamily;
					sCategory = objRule.Category;
					result = result + objRule.RemoveRule();
				}
			}
			else
			{
				result = result + new Result(this, (long)CxDKeywordResult.CANNOT_GET_INFORMATION, ResultSeverity.Error, "Unable to create IRule object in DeleteRuleOnConfirmation(). ");
			}
			
			if(result.IsSuccess)
			{
				// The id is rebuilt in the layout ReloadRuleTree reads: root, product family,
				// business object, category. Passing null makes ReloadRuleTree build its own
				// one-row table from it.
				string sNodeId = p_sSelectedNodeID.Split((char)GetStateValue(m_KEYWORDDelimiter))[0] 
					+ (char)GetStateValue(m_KEYWORDDelimiter) 
					+ sProductFamily 
					+ (char)GetStateValue(m_KEYWORDDelimiter) 
					+ sBusinessObject 
					+ (char)GetStateValue(m_KEYWORDDelimiter) 
					+ sCategory;

				result = result + ReloadRuleTree(sNodeId, null);
			}
			return result;
		}
		#endregion

		#region OnClickModifyRule
		/// <summary>
		/// Event is called when user clicks on Modify icon in Rule page.
		/// </summary>
		/// <returns>Result object indicating success or failure</returns>
		public Result OnClickModifyRule()
		{
			Result result = Result.Success;

			//1. Change Save Icon to Corresponding operation mode
			this.SaveStateValue(m_SVCurrentMode, "Modify Rule");

			//2. Check For Operation Mode Change
			result = result + CheckForOperationModeChange();

			return result;
		}
#endregion
		
		#region OnClickViewComments
		/// <summary>
		/// Event is called when user clicks Show/Hide comments LinkButton
		/// </summary>
		/// <returns>Result</returns>
		public Result OnClickViewComments()
		{
			Result result = Result.Success;
			string sPageMode = NullDefault.StringDefault;
			GridState grdDerivedRule;
			HTMLComments objRuleComments;
			string sSourceControlName = NullDefault.StringDefault;


			int iIndex = this.VContext.SourceID.IndexOf("lblAddViewComments");
			// Only a positive index is accepted, since the text before the label id names the
			// container (uccAdd or uccModify) whose comments view is swapped.
			if (iIndex > 0) {
				string sTargetControlPath = NullDefault.StringDefault;
				string sLinkButtonValue = Converter.CastToString(GetControlValueContaining("lblAddViewComments"));

				// Only the exact text "Hide" collapses the comments; any other value expands them.
				if (sLinkButtonValue.Equals("Hide")) {
					result = result + SetControlValueContaining("lblAddViewComments", "View");
					sTargetControlPath = m_PAGEBLANKControl;
				}
				else {
					result = result + SetControlValueContaining("lblAddViewComments", "Hide");
					sTargetControlPath = m_RULECOMMENTControl;
					// The page mode is read only when expanding, the one branch that needs it.
					result = result + GetStringStateValue(m_SVPageMode, ref sPageMode);
				}

				if(result.IsSuccess)
				{
					//Derived Rule Comments UCC for add page is preceded by "uccAdd" while for modify page
					//it is preceded by "uccModify"
					sSourceControlName = this.VContext.SourceID.Substring(0, iIndex);

					result = result + SwapView(sSourceControlName + m_ID_uccRuleComments, this.PagePath + "/" + sTargetControlPath);
					
					//If expanding Rule On Blank Page Mode,it is the same as viewing Rule Comments, Hide all modification controls
					if(result.IsSuccess && sTargetControlPath.Equals(m_RULECOMMENTControl)) 
					{
										
						// Comments stay editable except in view mode, or in modify mode while the
						// derived rule grid has rows.
						bool bIsEnabled = true;
						if(sPageMode.Equals(m_MODIFY))
						{
							grdDerivedRule = GetControlValueContaining(GetDecoratedName(m_ID_grdDerivedKeyword)) as GridState;
							DataView dvDerivedRule = grdDerivedRule.DataSource as DataView;
							if(dvDerivedRule != null && dvDerivedRule.Table.Rows.Count > 0)
							{
								bIsEnabled = false;
							}
						}
						else if(sPageMode.Equals(m_VIEW))
						{
							bIsEnabled = false;
						}
						objRuleComments = FindControl(m_ID_RuleComments) as HTMLComments;
						if(objRuleComments != null)
						{
							objRuleComments.Enabled = bIsEnabled;
						}else{
							result = result + new Result(this, (long)CxDKeywordResult.CANNOT_FIND_CONTROL, ResultSeverity.Error, "Unable to find RuleComments control in OnClickViewComments().");
						}//if(objRuleComments != null)
					}//if(result.IsSuccess && sTargetControlPath.Equals(RULECOMMENTControl)) 
				}//if(result.IsSuccess)
			}//if (iIndex > 0)
			return result;
		}//End OnClickViewComments()
		#endregion


		#region OnConfirmDeleteRule
		/// <summary>
		/// To Confirm Delete Rule
		/// </summary>
		/// <param name="p_objResponse">Response</param>
		/// <returns>Result object indicating success or failure</returns>
		public Result OnConfirmDeleteRule(params object[] p_objResponse)
		{
			Result result = Result.Success;
			// Only the exact response "Yes" deletes; an empty response array does nothing.
			if ((p_objResponse.Length > 0) && Converter.CastToString(p_objResponse[0]).Equals("Yes"))
			{
				result = result + DeleteRule();
			}
			return result;
		}
		#endregion
		
		#region OnDeleteInUseDerivedKeyword
		/// <summary>
		/// To Delete A derived Keyword in addition to the Rule.
		/// </summary>
		/// <returns>result Object</returns>
		public Result OnDeleteInUseDerivedKeyword()
		{
			Result result = Result.Success;

			GridState grd = GetControlValueContaining(m_InUseDerivedKeywordGrid) as GridState;
			if(grd != null)
			{
				IDerivedKeywordRule objDKRule = CompList.GetByID(m_DERIVEDKEYWORDRULE) as IDerivedKeywordRule;
				if(objDKRule != null)
				{	
					// Only the first deleted key in the grid is handled.
					int iDerivedKeywordKey = Converter.CastToInt(grd.DeletedKeys[0]);
					objDKRule.DerivedKeyword.DerivedKeywordKey = Converter.CastToInt(iDerivedKeywordKey); 				
					result = result + objDKRule.LoadByKey();
				
					if(result.IsSuccess)
					{
						// A derived keyword used as a parameter elsewhere is not deleted; a
						// message is shown instead.
						if(((ICollection)objDKRule.DerivedKeyword.Keyword.UseAsDerivedKeywordParameter).Count > 0)
						{
							result = result + DisplayMessage("USEDInDerivedKeyword", null);
						}else{
							result = result + DeleteDerivedKeyword(Converter.CastToInt(iDerivedKeywordKey),"Inuse");

							// bCategoryExists is computed after the delete and tells RefreshTree
							// whether the category node should remain.
							bool bCategoryExists = false;
							if(result.IsSuccess)
							{
								result = result + CheckForDKCategory(objDKRule.DerivedKeyword,objDKRule.DerivedKeyword.Category,ref bCategoryExists);
							}
							if(result.IsSuccess)
							{
								result = result + RefreshTree(objDKRule.DerivedKeyword.Category,"Delete",bCategoryExists,NullDefault.StringDefault);
							}//refresh tree
						}//if(objDerivedKeyword.Keyword.UseAsDerivedKeywordParameter.Count > 0)
					}//load

					if(result.IsSuccess)
					{
						//After deleting we have to automatically clear the Bottom,Rule Method, Rule,DK grids
						string sSelectedNodeId = NullDefault.StringDefault;
						result = result + GetSelectedNodeId(m_KEYWORDTree, out sSelectedNodeId);
						// The grids are rebuilt only while a derived keyword node is selected;
						// otherwise the rule-in-use message is shown.
						if(sSelectedNodeId.StartsWith(m_DerivedKeywordNodeId))
						{
							if(result.IsSuccess)
							{
								IDerivedKeyword objDerivedKeyword = this.CompList.GetByID(m_DERIVEDKEYWORD) as IDerivedKeyword;
								if(objDerivedKeyword != null)
								{					
									objDerivedKeyword.DerivedKeywordKey = Converter.CastToInt(sSelectedNodeId.Split((char)GetStateValue(m_KEYWORDDelimiter))[1]);

									result = result + objDerivedKeyword.LoadByKey();

									if(result.IsSuccess)
									{
										IDerivedKeywordRuleCollection objDKRuleCollection=objDerivedKeyword.DerivedKeywordRules;

										DataTable dtGrid = new DataTable();
										dtGrid.Columns.Add(new DataColumn("gcDerivedRuleKey"));
										dtGrid.Columns.Add(new DataColumn("gcDerivedKeywordRuleName"));
										dtGrid.Columns.Add(new DataColumn("gcDerivedRuleTextDisplay"));
										dtGrid.Columns.Add(new DataColumn("gcDerivedRuleOrder"));
										dtGrid.Columns.Add(new DataColumn("gcUsage"));

										DataTable dtUsage = new DataTable();
										dtUsage.Columns.Add(new DataColumn("gcname",typeof(string)));
										dtUsage.Columns.Add(new DataColumn("gcUsage",typeof(string)));
										dtUsage.Columns.Add(new DataColumn("gcDerivedKeywordKey",typeof(int)));

										ArrayList alDerivedKeywordName = new ArrayList();
										foreach(IDerivedKeywordRule obj in objDKRuleCollection)
										{	
											dtGrid.Rows.Add(new object[]{
																			obj.DerivedKeywordRuleKey,
																			obj.Rule.Name,
																			obj.Signature,
																			obj.Order,
																			obj.Usage
																		});	

											string sDerivedKeywordName = obj.DerivedKeyword.Keyword.Name;
											//To aviod duplicate when more than 1 rule use the same derived keyword as a parameter value
											if(!alDerivedKeywordName.Contains(sDerivedKeywordName))
											{
												alDerivedKeywordName.Add(sDerivedKeywordName);										
												result = result + GetDerivedKeywordUsedAsParameter(obj, dtUsage);
											}						
										}////foreach(IDerivedKeywordRule obj in objDKRuleCollection)

										if(result.IsSuccess)
										{
											//Swapview Rule methods
											result = result + SwapView(m_RIGHTPAGEUcc, PagePath + "/" + "RemoveDerivedKeyword.ascx");

											//Comment
											if(result.IsSuccess)
											{
												result = result + SwapView(GetDecoratedName(m_COMMENTUcc), PagePath + "/" + "DerivedKeywordComment.ascx");
											}

											//Load Rule Grid with rules used by the FilterKW
											if(result.IsSuccess)
											{
												//Grid var
												Grid grdParameter = FindControl("grdRule") as Grid;
												grdParameter.AddData(dtGrid);

												// Rules are reloaded in execution order before the
												// first one is read as the source of the base
												// keyword.
												result = result + objDerivedKeyword.LoadRulesInExecutionOrder();

												IDerivedKeywordRule objFirstDKRule = (objDerivedKeyword.DerivedKeywordRules[0]) as IDerivedKeywordRule;

												IDerivedKeywordRuleParameterValue objDKRuleParameterValue = ServerApplication.NewComponent(m_DERIVEDKEYWORDRULEPARAMETERVALUEMoniker, this.CurrentUser) as IDerivedKeywordRuleParameterValue;
												//get the Keyword Name for base Keyword
												string sKeywordName = NullDefault.StringDefault;
												if(objFirstDKRule.DerivedKeywordRuleParameterValues.Count >= NullDefault.IntDefault)
												{
													result = result + objFirstDKRule.LoadParametersInOrder();
													//it only display the first parameter
													objDKRuleParameterValue =(objFirstDKRule.DerivedKeywordRuleParameterValues[0]) as IDerivedKeywordRuleParameterValue;
													sKeywordName = objDKRuleParameterValue.BaseKeywordInterface.Name;
												}								
												result = result + SetControlValueContaining("ebBaseKeyword", objDKRuleParameterValue.BaseKeyword.Name);

												// The display text chains the usages, e.g. "Base ->
												// U1 -> U2" for two grid rows.
												foreach(DataRow drGrid in dtGrid.Rows)
												{
													sKeywordName = sKeywordName + " -> " + Converter.CastToString(drGrid["gcUsage"]);
												}

												result = result + SetControlAttribute(GetDecoratedName("edDerivedKeywordText").ToString(), "Text", sKeywordName);
											}

											//Load Table Usage grid with thedata
											if(result.IsSuccess)
											{
												Grid grdParameterInUsed = FindControl(m_InUseDerivedKeywordGrid) as Grid;
												grdParameterInUsed.AddData(dtUsage);
											}//if(result.IsSuccess)
										}//if(result.IsSuccess)
									}//if(result.IsSuccess)
								}//if(objDerivedKeyword != null)
							}//if(result.IsSuccess)
						}else{
							result = result + DisplayRuleUsedByDerivedKeywords();
						}
					}//if(result.IsSuccess)
				}else{
					result = result + new Result(this, (long)CxDKeywordResult.CANNOT_FIND_INTERFACE, ResultSeverity.Error, "Unable to get reference of DerivedKeywordRule object in OnDeleteInUseDerivedKeyword().");
				}//if(objDKRule != null)
				// objDKRule is cleared only when every step succeeded.
				if(result.IsSuccess)
				{
					result = result + objDKRule.Clear();
				}
			}//if(grdDKRule != null)
			return result;
		}//end OnDeleteUseDerivedKeyword
		#endregion
	}
}
