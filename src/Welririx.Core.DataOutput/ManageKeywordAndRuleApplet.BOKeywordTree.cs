using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.CXD;
using Welririx.Core.AgencyVariables;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.MetaData;

namespace Welririx.Core.DataOutput
{
	public partial class ManageKeywordAndRuleApplet : ChildVisualApplet
	{

		#region Managing Custom Variable

		/// <summary>
		/// This is the method used to display Custom Variable keyword modify screen.
		/// Steps:
		/// Get the selected node id from trKeyword control.
		/// Save the selected node in the state variable.
		/// Get custom variable and set variablekey in custom variable object.
		/// Call custom variable object LoadByKey() to load Custom Variable record details.
		/// If Custom Variable load object is sucess,
		///		If Custom Variable is in use by other Derived keywords,
		///			Swap the right page with ModifyUsedCustomVariableKeyword.ascx.
		///		Else,
		///			Swap the right page with ModifyCustomVariableKeyword.ascx.
		///		Enable navigation buttons Save and Cancel. Disable Search button.
		///		Set the operation mode state variable as Modify. This will be used in subsequent Save button clicks.
		/// Else,
		///		add an error to the result
		/// </summary>
		/// <returns></returns>
		private Result DisplayModifyCustomVariablePage()
		{
			// Each step runs only while the combined result is still success. += carries earlier
			// failures forward.
			Result	objResult		=	Result.Success;

			string	strSelectedNode	=	NullDefault.StringDefault;
			objResult	+=	this.GetSelectedNodeId(m_KEYWORDTree, out strSelectedNode);

			//Save the selected node.
			if (objResult.IsSuccess)
			{
				this.SaveStateValue(m_SVNodeId, strSelectedNode);
			}

			if (objResult.IsSuccess)
			{
                IAgencyVariables objCustomVariable = CompList.GetByID(m_CUSTOMVARIABLE) as IAgencyVariables;
				if (objCustomVariable != null)
				{
					// Node ids are a prefix, then the keyword delimiter held in state, then the
					// key, so element 1 is the variable key. An id without the delimiter throws
					// IndexOutOfRangeException.
					objCustomVariable.VariableKey	=	Converter.CastToInt(strSelectedNode.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[1]);
					objResult += objCustomVariable.LoadByKey();
					if(objResult.IsSuccess)
					{
						// A successful load that finds no row leaves the view, the buttons and the
						// operation mode untouched, and adds no error.
						if(!objResult.IsNoDataFound)
						{
							if (objCustomVariable.Keyword.UseAsDerivedKeywordParameter.Count	> 0)
							{
								objResult+= SwapView(m_RIGHTPAGEUcc, PagePath + @"/ModifyUsedCustomVariableKeyword.ascx");
							}
							else
							{
								objResult+= SwapView(m_RIGHTPAGEUcc, PagePath + @"/ModifyCustomVariableKeyword.ascx");
							}

							if (objResult.IsSuccess)
							{
								// Passing false enables Save and Cancel, while true on the Search
								// button disables it.
								objResult+= DisableNavigationButton(m_KEYWORDNavigationBar, m_SAVEButton, false);
								objResult+= DisableNavigationButton(m_KEYWORDNavigationBar, m_CANCELButton, false);

								objResult+= DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, true);
							}

							if (objResult.IsSuccess)
							{
								//Set operationmode state variable - will be used in subsequent save button clicks.
								this.SaveStateValue(m_SVOperationMode, "Modify");
							}
						}
					}
					else
					{
						objResult +=	new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "Unable to load Custom Variable Object in DisplayModifyCustomVariablePage()");
					}
				}
				else
				{
					objResult +=	new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Unable to get reference of Custom Variable object in DisplayModifyCustomVariablePage.");
				}
			}

			return objResult;
		}
		
		/// <summary>
		/// This is the method to modify custom variable record.
		/// Steps:
		/// Get Custom variable object and initiate transaction
		/// Call Update methods in AgencyVariables and Keywords. - objResult+= objCustomVariable.UpdateAgencyVariable();
		/// If Result is sucess commit the transaction,
		///		Set DefaultPage
		///		Reload Tree
		///		Clear objects
		///	Else
		///		Roll back transaction.
		/// </summary>
		/// <returns></returns>
		private Result ModifyCustomVariable()
		{
			Result		objResult		=	Result.Success;

            IAgencyVariables objCustomVariable = CompList.GetByID(m_CUSTOMVARIABLE) as IAgencyVariables;

			if (objCustomVariable != null)
			{
                    string strOperationName = "Modify Custom Variable";		//Will be used as a operation name to distinguish transaction level errors.	

                    // Both updates run in one transaction under the same operation name, so begin,
                    // commit and rollback must all pass the same string.
                    objResult += objCustomVariable.BeginTransaction(strOperationName);

                    if (objResult.IsSuccess)
                    {
                        objResult += objCustomVariable.UpdateAgencyVariable();
                    }

                    if (objResult.IsSuccess)
                    {
                        objResult += objCustomVariable.Keyword.UpdateKeyword();
                    }

                    if (objResult.IsSuccess)
                    {
                        objResult += objCustomVariable.CommitTransaction(strOperationName);
                    }
                    else
                    {
                        // This runs when the transaction could not be started or either update
                        // failed. The result then stays failed, so the page is not reset, the tree
                        // is not reloaded and the objects keep their values.
                        objResult += objCustomVariable.RollBackTransaction(strOperationName);
                    }

                    if (objResult.IsSuccess)
                    {
                        objResult += SetDefaultPage();
                    }

                    if (objResult.IsSuccess)
                    {
                        objResult += ReloadCustomVariableTree();
                    }

                    if (objResult.IsSuccess)
                    {
                        objResult += objCustomVariable.Clear();
                    }

                    if (objResult.IsSuccess)
                    {
                        objResult += objCustomVariable.Keyword.Clear();
                    }
			}

			return objResult;
		}

		/// <summary>
		/// This is the method used to delete Custom Variable Record.
		/// Steps:
		/// Set the pagemode state variable to nothing. This will clear off any page mode state.
		/// Get the selected node id from trKeyword control.
		/// Disable the Save & Cancel buttons and enable Search button.
		/// Get Custom variable object and set variable key.
		/// Call LoadByKey to load Custom Variable record details.
		/// If the Selected Custom Variable is in use by other Keywords then,
		///		Call DisplayCVInUseDerivedKeywordPage method, to display Remove Custom Variable screen.
		/// Else,
		///		Swap the right page with ManageKeywordBlank.ascx.
		///		Delete the keyword and reload the custom variable tree.
		///	Clear Custom Variable Keyword object. - objCustomVariable.Clear()
		/// </summary>
		/// <returns></returns>
		private Result DeleteCustomVariable()
		{
			Result		objResult		=	Result.Success;

			//As this is a delete set the Page mode state variable to blank.
			this.SaveStateValue(m_SVPageMode, NullDefault.StringDefault);

			string		strSelectedNode	=	NullDefault.StringDefault;
			objResult+= GetSelectedNodeId(m_KEYWORDTree, out strSelectedNode);

			if (objResult.IsSuccess)
			{
				// The buttons are switched before the record is loaded, so they change even if the
				// load fails.
				objResult+= DisableNavigationButton(m_KEYWORDNavigationBar, m_SAVEButton,	true);
				objResult+= DisableNavigationButton(m_KEYWORDNavigationBar, m_CANCELButton,	true);
				objResult+= DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton,	false);

                IAgencyVariables objCustomVariable = CompList.GetByID(m_CUSTOMVARIABLE) as IAgencyVariables;

				if (objCustomVariable != null)
				{
					objCustomVariable.VariableKey	=	Converter.CastToInt(strSelectedNode.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[1]);
					objResult	+=	objCustomVariable.LoadByKey();

					if (objCustomVariable.Keyword.UseAsDerivedKeywordParameter.Count	> 0)
					{
						objResult+= DisplayCVInUseDerivedKeywordPage(objCustomVariable);
					}
					else
					{
						// The blank page is shown before the delete. If the swap fails, nothing is
						// deleted.
						objResult+= SwapView(m_RIGHTPAGEUcc, PagePath + @"/ManageKeywordBlank.ascx");

						if (objResult.IsSuccess)
						{
							// Only the keyword record is deleted here, and the tree is reloaded
							// only after that delete succeeds.
							objResult+= objCustomVariable.Keyword.Delete();
							
							if (objResult.IsSuccess)
							{
								objResult+= ReloadCustomVariableTree();
							}
						}
					}
				}

				if (objResult.IsSuccess)
				{
					objResult+= objCustomVariable.Clear();
				}
			}

			return objResult;
		}

		/// <summary>
		/// This method is used to Displaying Remove custom variable screen.
		/// Steps:
		///		Load the RemoveCustomVariableKeyword.ascx in the right page.
		///		Set the label with a message - "Unable to delete Custom Variable Keyword {0} as it is in use by other Derived Keywords."
		///		Display the gaCVInUseOtherDerivedKeyword comp and set visible to be true.
		///		Create DataTable for this grid with columns gcDerivedKeywordKey,gcKeyword,gcUsage and gcComments.
		///		Get the DerivedKeywordRuleCollection from the keyword and add a row for each derived keyword.
		/// </summary>
		/// <param name="p_objCustomVariable"></param>
		/// <returns></returns>
		private Result DisplayCVInUseDerivedKeywordPage(IAgencyVariables p_objCustomVariable)
		{
			Result		objResult	=	Result.Success;

			//Remove Keyword Screen
			objResult+= SwapView(m_RIGHTPAGEUcc, PagePath + @"/RemoveCustomVariableKeyword.ascx");

			if (objResult.IsSuccess)
			{
				//Set the label to Remove custom Variable
				string		strRemoveOtherDerivedKeyword	=	"Unable to delete Custom Variable Keyword " + p_objCustomVariable.Keyword.Name + " as it is in use by other Derived Keywords.";
				objResult+= this.SetControlAttribute(GetDecoratedName(m_CVREMOVEHEADINGLabel), "Text", strRemoveOtherDerivedKeyword);

				if (objResult.IsSuccess)
				{
					//Display Derived Keyword in use by Rule grid.
					GroupArea	gaDerivedKeywordInUse	=	this.FindControl(m_GACVInUseDerivedKeyword) as GroupArea;
					if (gaDerivedKeywordInUse != null)
					{
						gaDerivedKeywordInUse.Visible	=	true;

						// The column order must match the argument order of Rows.Add below, which
						// fills columns by position.
						DataTable	dtblDerivedKeywordInUse		=	new DataTable();
						dtblDerivedKeywordInUse.Columns.Add("gcDerivedKeywordKey",	typeof(System.Int32));
						dtblDerivedKeywordInUse.Columns.Add("gcKeyword",			typeof(String));
						dtblDerivedKeywordInUse.Columns.Add("gcUsage",				typeof(String));
						dtblDerivedKeywordInUse.Columns.Add("gcComments",			typeof(String));

						IDerivedKeywordRuleCollection	colUseAsDerivedKeywordParameter	=	p_objCustomVariable.Keyword.UseAsDerivedKeywordParameter;
						foreach (IDerivedKeywordRule objDerivedKeywordRule in colUseAsDerivedKeywordParameter)
						{
							dtblDerivedKeywordInUse.Rows.Add(objDerivedKeywordRule.DerivedKeyword.DerivedKeywordKey,
															objDerivedKeywordRule.DerivedKeyword.Keyword.Name,
															objDerivedKeywordRule.DerivedKeyword.Usage,
															objDerivedKeywordRule.DerivedKeyword.Keyword.Comments);

							objResult += this.GetDerivedKeywordRule(objDerivedKeywordRule, dtblDerivedKeywordInUse);
						}

						if (objResult.IsSuccess)
						{
							Grid	grdCVInUseDerivedKeyword	=	this.FindControl(m_CVInUseDerivedKeywordGrid) as Grid;
							grdCVInUseDerivedKeyword.AddData(dtblDerivedKeywordInUse);
						}
					}
				}
			}

			return objResult;
		}

		#endregion
		#region Managing Keyword Code

		/// <summary>
		/// This method will be called when Modify Button is clicked from the keyword context menu.
		/// </summary>
		/// <returns></returns>
		public Result OnClickModifyBOKeyword()
		{
			Result		objResult	=	Result.Success;

			// The mode is stored before the check, so the check sees the new value in state.
			this.SaveStateValue(m_SVCurrentMode, "Modify BO Keyword");
			objResult+= CheckForOperationModeChange();
			
			return objResult;
		}

		/// <summary>
		/// This method will be called when confirm to delete the keyword.
		/// </summary>
		/// <param name="p_objResponse"></param>
		/// <returns></returns>
		public Result OnConfirmDeleteKeyword(params  object[] p_objResponse)
		{
			Result		objResult	=	Result.Success;

			// Only the exact, case-sensitive answer "Yes" deletes. An empty response array or any
			// other answer does nothing and returns success.
			if(p_objResponse.Length>0 && Converter.CastToString(p_objResponse[0]).Equals("Yes"))
			{
				objResult+=DeleteBOKeyword();
			}

			return objResult;
		}

		/// <summary>
		/// This method will be called when Delete Button is clicked from the keyword context menu.
		/// </summary>
		/// <returns></returns>
		public Result OnClickDeleteBOKeyword()
		{
			Result		objResult	=	Result.Success;

			this.SaveStateValue(m_SVCurrentMode, "Delete BO Keyword");
			objResult+= CheckForOperationModeChange();
			
			return objResult;
		}
		/// <summary>
		/// OnClickCreateKeywordsOrRules
		/// </summary>
		/// <returns></returns>
		public Result OnClickCreateKeywordsOrRules()
		{
			Result						objResult							=	Result.Success;
			StringCollection			strcolCheckedNodesCollection		=	null;
			objResult		+=		GetCheckedNodeIds(m_KEYWORDNEWTree, out strcolCheckedNodesCollection);

			// When no checked node list comes back, nothing is created.
			if (strcolCheckedNodesCollection != null)
			{
				object objCurrentMode = this.GetStateValue(m_SVCurrentMode);

				if (objCurrentMode != null)
				{
					string strCurrentMode = Converter.CastToString(objCurrentMode);

					// The cases must match the text saved as the current mode. Any other mode, or
					// none, creates nothing. Both method imports go to CreateRules.
					switch (strCurrentMode)
					{
						case "Import BO Keywords":
							objResult += CreateBOKeywords(strcolCheckedNodesCollection);
							break;
						case "Import Agency Keywords":
							objResult += CreateAgencyKeywords(strcolCheckedNodesCollection);
							break;
						case "Import BO Methods":
						case "Import Agency Methods":
							objResult += CreateRules(strcolCheckedNodesCollection);
							break;
					}
				}
			}

			return objResult;
		}

		/// <summary>
		/// This method will be called when Delete button is clicked from the rule context menu.
		/// </summary>
		/// <returns></returns>
		public Result OnClickDeleteRule()
		{
			Result		objResult	=	Result.Success;

			this.SaveStateValue(m_SVCurrentMode, "Delete Rule");
			objResult+= CheckForOperationModeChange();
			
			return objResult;
		}
		/// <summary>
		/// This method toggles between showing and hiding the keyword comments.
		/// </summary>
		/// <returns></returns>
		public Result OnClickCommentsInformation()
		{
			Result		objResult						=	Result.Success;

			string		strCommentUccBaseControlName	=	NullDefault.StringDefault;

			// IndexOf starts at 1 and finds the first occurrence, and the part before it is the
			// prefix of the clicked control. For example, "x_lblAddViewComments" gives "x_". When
			// no match lies after position 0, the prefix stays empty.
			int			iLastOccurance					=	VContext.SourceID.IndexOf("lblAddViewComments", 1);

			if (iLastOccurance > 0)
			{
				strCommentUccBaseControlName	=	VContext.SourceID.Substring(0, iLastOccurance);
			}

			object	objKeywordId	=	this.GetControlValueContaining("lblAddViewComments");
			if(objKeywordId!=null)
			{
				string		strMethod	=	Converter.CastToString(objKeywordId);
				// The label reads "Hide" while the comments are shown. Clicking then blanks the
				// area and shows "View". Any other text shows the comments.
				if(strMethod.Equals("Hide"))
				{
					objResult+= SetControlValueContaining("lblAddViewComments" , "View");
					if (objResult.IsSuccess)
					{
						objResult+= SwapView(strCommentUccBaseControlName + m_COMMENTUcc, PagePath + @"/ManageKeywordBlank.ascx");
					}
				}
				else
				{
					objResult+= SetControlValueContaining("lblAddViewComments" , "Hide");

					if (objResult.IsSuccess)
					{
						//Added to show comment textArea when clicked
						objResult	+=	this.SwapView(strCommentUccBaseControlName + m_COMMENTUcc, PagePath + @"/KeywordComment.ascx");

						if (objResult.IsSuccess)
						{
							HTMLComments htcmHTMLComment	=	this.FindControl(m_HTMLComments) as HTMLComments;
							if (htcmHTMLComment != null)
							{
								// The comment control is disabled, so the comments are view-only
								// here.
								htcmHTMLComment.Enabled		=	false;
							}
							else
							{				
								objResult	+=	new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Error, "Unable to get KeywordComment.ascx htmlcomment control in OnClickCommentsInformation.");
							}
						}
					}
				}
			}
			return objResult;
		}

		#endregion
		#region Construction of BOKeyword Tree Nodes.

		/// <summary>
		/// This method is used to load existing boKeyword nodes.
		/// </summary>
		/// <returns></returns>
		private Result LoadExistingBOKeywordNodes()
		{
			Result	objResult	=	Result.Success;

            IBOKeywordCollection boKeywordCollection = CompList.GetByID(m_BOKEYWORDCOLLECTION) as IBOKeywordCollection;

			if(boKeywordCollection!=null)
			{
				DataTable dt=null;

				objResult+=boKeywordCollection.LoadDistictBOProductFamilies(ref dt);
				if(objResult.IsSuccess)
				{
					bool isNode=false;
					// A null or empty table still gets the root node, only flagged as having no
					// children.
					if(dt!=null && dt.Rows.Count>0)
					{
						isNode=true;
					}

					objResult+=this.AddTreeNode(
						m_KEYWORDTree,
						m_BOKeywordId,
						"Contoso Business Objects",
						m_KeywordId,
						isNode,
						new Hashtable(),
						true,false,"",false);

					if(objResult.IsSuccess)
					{
						if(isNode)
						{
							objResult+=this.AddProductFamilyNodes(m_KEYWORDTree,m_BOKeywordId,false,dt);
						}
					}
				}
			}
			else
			{
				objResult+=new Result(this,ResultCodesApplet.NULLCompList,ResultSeverity.Error,"NULL BOKeywordCollection object in LoadExistingBOKeywordNodes().");
			}

			return objResult;
		}

		/// <summary>
		/// This method is used to add existing BOProductFamily nodes with in a given ParentNode.
		/// </summary>
		/// <param name="p_sParentNodeId">BOProductFamily Node Id</param>
		/// <param name="p_bExpandParent">Flag to expand parent node or not</param>
		/// <returns></returns>
		private Result AddExistingBONodes(string p_sParentNodeId,bool p_bExpandParent)
		{
			Result	objResult	=	Result.Success;

            IBOKeywordCollection boKeywordCollection = CompList.GetByID(m_BOKEYWORDCOLLECTION) as IBOKeywordCollection;
			if (boKeywordCollection != null)
			{
				// Element 1 of the parent node id is the product family key.
				string productFamilyKey =  p_sParentNodeId.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[1];
                DataTable dt = null;
				// Child families are added before business objects, so they appear first under the
				// parent.
				objResult+=  boKeywordCollection.LoadDistictBOProductFamilies(productFamilyKey,ref dt);
				if (objResult.IsSuccess)
				{
					objResult+=this.AddProductFamilyNodes(m_KEYWORDTree,p_sParentNodeId,p_bExpandParent,dt);	
				}

				if (objResult.IsSuccess)
				{
					DataTable dt1 = null;
					objResult+=	boKeywordCollection.LoadBOKeywordsByProductFamily(productFamilyKey,ref dt1);
					if (objResult.IsSuccess)
					{
						objResult+=this.AddBusinessObjectNodes(m_KEYWORDTree,p_sParentNodeId,p_bExpandParent,dt1);	
					}
				}
			}
			else
			{
				objResult+=	new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "NULL BOKeywordCollection object in AddExistingBusinessObjects.");
			}
			
			return objResult;
		}

		/// <summary>
		/// This method is used to add existing BOTable nodes with in a given ParentNode.
		/// </summary>
		/// <param name="p_sParentNodeId">BOProductFamily Node Id</param>
		/// <param name="p_bExpandParent">Flag to expand parent node or not</param>
		/// <param name="reader">CXDReader object</param>
		/// <returns></returns>
		private Result AddExistingBOKeywordNodes(string p_sParentNodeId,bool p_bExpandParent,CXDReader reader)
		{
			Result	objResult	=	Result.Success;

            IBOKeywordCollection boKeywordCollection = CompList.GetByID(m_BOKEYWORDCOLLECTION) as IBOKeywordCollection;

			if(boKeywordCollection!=null)
			{ 
				//ADD BO Keywords
				if(p_sParentNodeId.StartsWith(m_BOKeywordBOId))
				{
					string productFamily = p_sParentNodeId.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[1];
					string businessObject = p_sParentNodeId.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[2];

					objResult+= boKeywordCollection.LoadBOKeywords(productFamily, businessObject);
					if(objResult.IsSuccess)
					{
						#region Add BOKeyword Nodes
						// One menu is shared by all keyword nodes. It holds only the actions the
						// user has permission for and may be empty.
						Hashtable htblContextMenu = new Hashtable();

						if(CurrentUser.HasAccess(ManageKeywordAndRuleApplet.m_MODIFYPermission))
						{htblContextMenu.Add("Modify Keyword","OnClickModifyBOKeyword");}

						if(CurrentUser.HasAccess(ManageKeywordAndRuleApplet.m_DELETEPermission))
						{htblContextMenu.Add("Delete Keyword","OnClickDeleteBOKeyword");}

						// Used to add the Property nodes
						string	strParentNodeId		=	NullDefault.StringDefault;
						// The parent id is rebuilt from elements 1 and 2, so anything after the
						// third part of the given id is dropped.
						strParentNodeId				=	m_BOKeywordBOId + this.GetStateValue(m_KEYWORDDelimiter) + productFamily + this.GetStateValue(m_KEYWORDDelimiter) + businessObject;

						foreach (IBOKeyword objBOKeyword in boKeywordCollection)
						{
							objResult+= AddTreeNode(m_KEYWORDTree,
								m_BOKeywordNodeId + this.GetStateValue(m_KEYWORDDelimiter) + Converter.CastToString(objBOKeyword.BOKeywordKey),
								objBOKeyword.Keyword.Name,	
								strParentNodeId,
								false,
								htblContextMenu,
								p_bExpandParent,
								false,
								objBOKeyword.Keyword.DataType.ToString(),
								true,
								GetTooltTipForProperty(reader,productFamily,businessObject, objBOKeyword.Property));

							// The loop stops at the first node that fails to add.
							if(!objResult.IsSuccess)	{break;}
						}
						#endregion
					}
				}
			}
			else
			{
				objResult+=	new Result(this,ResultCodesApplet.FAILEDLoad,ResultSeverity.Error,"Unable to load BOKeyword collection object in AddExistingProperties().");
			}
			
			return objResult;
		}


		/// <summary>
		/// The method gets the tool tip for a the property
		/// </summary>
		/// <param name="reader">CXD Reader</param>
		/// <param name="property">The bo property</param>
		/// <returns>string representing the tool tip</returns>
		private string GetTooltTipForProperty(CXDReader reader,string sProductFamily , string sBusinessObject ,string property)
		{
			Type type = null;
			string toolTip = null;
			// The type is looked up by the name "productFamily.businessObject", with both parts
			// taken from the node id.
			Result objResult = ServerApplication.GetType(sProductFamily+"."+sBusinessObject,ref type);
			
			if (objResult.IsSuccess)
			{
				toolTip =  reader.GetDescForMember(type,property);
			}
			else
			{
				// This throws instead of returning a Result, so a failure escapes callers that
				// have no try block. Only AddRemainingBOPropertyNodes turns it into an error
				// result.
				throw new ResultException("Unable to obtain system.type for property "+sProductFamily + "." + sBusinessObject, objResult);
			}

			return toolTip;
		}

		/// <summary>
		/// This method retrieves the tool tip for a given bo method
		/// </summary>
		/// <param name="reader">CXD Reader</param>
		/// <param name="methodSignature">The method with all the parameters</param>
		/// <returns>string representing the tool tip</returns>
		private string GetToolTipForMethod(CXDReader reader, string productFamily, string businessObject , string methodSignature)
		{
			// The signature is read as a return type, a method name, then type and name pairs. For
			// "R M(A a, B b)" the split gives R, M, A, a, "", B, b, "". The empties are dropped
			// and the rest joined as "R;M;A;a;B;b;", whose trailing separator leaves an empty last
			// element. Each type must be a KeywordDataType name.
			string[] sArraySignatureParts       =	methodSignature.Split(new char[]{' ', '(', ')', ',' });
			string strConcatenatedSignatureStrings = NullDefault.StringDefault;

			foreach(string sString in sArraySignatureParts)
			{
				if(!sString.Equals(""))
				{
					strConcatenatedSignatureStrings+= sString + ";";
				}
			}

			string[] strArraySignatureValues	    =	strConcatenatedSignatureStrings.Split(new char[]{';'});
			string strMethodName					=	strArraySignatureValues[1];
			string strDataTypeString				=	strArraySignatureValues[0];

			Result				objResult			=	Result.Success;

			List<Type> colMethodParameter			=	new List<Type>();

			// Stepping by two reads one type and name pair at a time. The bound of Length - 1
			// skips the empty last element, so "R;M;A;a;B;b;" is read at index 2 and 4 and the
			// loop stops at 6. A signature "R M()" yields no parameters.
			for (int i = 2; i < strArraySignatureValues.Length - 1; i+= 2)
			{
				string	strDataType					=	strArraySignatureValues[i];
				string	strParameterName			=	strArraySignatureValues[i + 1]; 

				Type	typParameterSystemType;
				// Enum.Parse throws ArgumentException for a type name that is not a
				// KeywordDataType member, and nothing here catches it.
				objResult		=	ConvertKeywordDataTypeToSystemDataType((KeywordDataType) Enum.Parse(typeof(KeywordDataType), strDataType), null, out typParameterSystemType);

				if(objResult.HasFailed)
				{break;}

				colMethodParameter.Add(typParameterSystemType);
			}

			//without the type of every parameter the method can't be told from its overloads
			if(objResult.HasFailed)
			{return NullDefault.StringDefault;}

			Type						typMethod	=	null;
			objResult					=	ServerApplication.GetType(productFamily + "." + businessObject, ref typMethod);

			string						strToolTip;

			if (objResult.IsSuccess)
			{
				strToolTip				=	reader.GetDescForMember(typMethod, strMethodName, colMethodParameter);
			}
			else
			{
				throw new ResultException("Unable to obtain system.type for method " + productFamily + "." + businessObject, objResult);
			}

			return strToolTip;
		}

		/// <summary>
		/// Gets the tool tip for a bo method
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="rule"></param>
		/// <returns></returns>
		private string GetToolTipForMethod(CXDReader reader, IKeywordRule rule)
		{
			string				strToolTip				=	null;
			Result				objResult				=	Result.Success;
			List<Type>			colMethodParameter		=	new List<Type>();

			// Parameter types come from the rule itself rather than from a parsed signature. An
			// entry that is not an IRuleParameter throws InvalidCastException.
			for (int i = 0; i <rule.RuleParameters.Count; i++)
			{
				IRuleParameter		objRuleParameter		=	(IRuleParameter)rule.RuleParameters[i];

				Type				typParameterSystemType;
				objResult			=	ConvertKeywordDataTypeToSystemDataType(objRuleParameter.DataType, objRuleParameter, out typParameterSystemType);

				if(objResult.HasFailed)
				{break;}

				colMethodParameter.Add(typParameterSystemType);
			}

			//without the type of every parameter the method can't be told from its overloads
			if(objResult.HasFailed)
			{return NullDefault.StringDefault;}

			Type						typMethod	=	null;
			// The type is looked up by the rule's InvokeMoniker rather than by family and business
			// object names.
			objResult					=	ServerApplication.GetType(rule.InvokeMoniker, ref typMethod);

			if (objResult.IsSuccess)
			{
				strToolTip				=	reader.GetDescForMember(typMethod, rule.Method, colMethodParameter);
			}
			else
			{
				throw new ResultException("Unable to obtain system.type for method " + rule.InvokeMoniker, objResult);
			}

			return strToolTip;
		}

		/// <summary>
		/// This method is used to add the remaining BOProductFamilies in a given ProductFamliy Node
		/// </summary>
		/// <returns></returns>
		private Result AddRemainingBOProductFamilyNodes(string p_sParentNodeId)
		{
			Result	objResult	=	Result.Success;

			// A new component is created on each call rather than taken from CompList.
			IProductFamilyCollection productFamilyCollection = ServerApplication.NewComponent(m_PRODUCTFAMILYCOLLECTIONMoniker, CurrentUser) as IProductFamilyCollection;
			if(productFamilyCollection!=null)
			{
				DataTable dt=null;

				objResult+= productFamilyCollection.GetWelririxProductFamilies(ref dt);
				if(objResult.IsSuccess)
				{
					// Remaining nodes go into the tree named by m_KEYWORDNEWTree. When its
					// decorated name is null or empty, nothing is added and the result stays
					// success.
					string treeName=this.GetDecoratedName(m_KEYWORDNEWTree);
					
					if(treeName!=null && treeName!="")
					{
						objResult+=	this.AddProductFamilyNodes(treeName,p_sParentNodeId,false,dt);				}
				}
			}
			else
			{
				objResult+= new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "NULL Table object in AddRemainingProductFamilyNodes(). ");
			}
			
			return objResult;
		}


		/// <summary>
		/// This method is used to add the remaining BOTables in a given BOProductFamilyid Node
		/// </summary>
		/// <returns></returns>
		private Result AddRemainingBONodes(string p_sParentNodeId)
		{
			Result	objResult	=	Result.Success;

			IProductFamilyCollection productFamilyCollection = ServerApplication.NewComponent(m_PRODUCTFAMILYCOLLECTIONMoniker, CurrentUser) as IProductFamilyCollection;						

			if(productFamilyCollection!=null)
			{
                string productFamilyKey = p_sParentNodeId.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[1];

				string treeName=this.GetDecoratedName(m_KEYWORDNEWTree);
					
				//add remaining productfamilies
				if(treeName!=null && treeName!="")
				{
                    DataTable dt = null;
					objResult+= productFamilyCollection.GetWelririxProductFamilies(productFamilyKey,ref dt);
					if(objResult.IsSuccess)
					{
						objResult+=	this.AddProductFamilyNodes(treeName,p_sParentNodeId,false,dt);				
					}
				}

				//add remaining business objects
				if (objResult.IsSuccess)
				{
					ITableCollection bomCollection	=	ServerApplication.NewComponent(m_TABLECOLLECTIONMoniker, CurrentUser) as ITableCollection;
					if(bomCollection!=null)
					{
                        DataTable dt = null;
						objResult+= bomCollection.GetWelririxBusinessObjects(productFamilyKey, ref dt);
						if(objResult.IsSuccess)
						{
							objResult+=	this.AddBusinessObjectNodes(treeName,p_sParentNodeId,false,dt);				
						}
					}
					else
					{
						objResult+= new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "NULL TableCollection object in AddRemainingProductFamilyNodes(). ");
					}
				}
			}
			else
			{
				objResult+= new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "NULL ProductFamilyCollection object in AddRemainingProductFamilyNodes(). ");
			}
			
			return objResult;
		}

		/// <summary>
		/// This method is used to add existing properties with in a given BO bojectid Node
		/// </summary>
		/// <param name="p_sParentNodeId">Parent Node Id</param>
		/// <returns></returns>
		private Result AddRemainingBOPropertyNodes(string p_sParentNodeId,CXDReader reader)
		{
			Result	objResult	=	Result.Success;

			// The try turns exceptions from the splits and from GetTooltTipForProperty into an
			// error result.
			try
			{
				string productFamilyKey = p_sParentNodeId.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[1];
				string businessObjectKey = p_sParentNodeId.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[2];

				string treeName = this.GetDecoratedName(m_KEYWORDNEWTree);
				if (treeName != null && treeName != "")
				{
					ArrayList propertyList				=	new ArrayList();
					Result remaininglist =	this.GetRemainingBOProperties(p_sParentNodeId,out propertyList);
					objResult+= remaininglist;
					if (remaininglist.IsSuccess && propertyList.Count > 0)
					{
						foreach(string value in propertyList)
						{
							// Each entry is "property|returnType". The whole entry, including the
							// return type, becomes the last part of the node id. An entry without
							// '|' throws and is caught below.
							string property=value.Split('|')[0];
							string returnType=value.Split('|')[1];
			
							objResult+=this.AddTreeNode(treeName,
								m_BOKeywordNodeId  + this.GetStateValue(m_KEYWORDDelimiter) + productFamilyKey  + this.GetStateValue(m_KEYWORDDelimiter) + businessObjectKey +  this.GetStateValue(m_KEYWORDDelimiter) + value ,
								property,
								p_sParentNodeId,
								false,new Hashtable(),
								false,
								true,returnType,
								true,GetTooltTipForProperty(reader,productFamilyKey,businessObjectKey, property));
						}
					}
					else if (remaininglist.IsSuccess)
					{
						//No PROPERTIES
						objResult+=	this.AddTreeNode(treeName,
							m_BOKeywordNodeId+this.GetStateValue(m_KEYWORDDelimiter) + productFamilyKey  + this.GetStateValue(m_KEYWORDDelimiter) + businessObjectKey + this.GetStateValue(m_KEYWORDDelimiter) + m_NOChildNodes,
							"No Properties",
							p_sParentNodeId,
							false,new Hashtable(),
							false,
							false,"",
							true);
					}
				}
			}
			catch(Exception e)
			{
				objResult+=new Result(this,ResultCodesApplet.FAILEDOperation,ResultSeverity.Error,"Exception in GetRemainingProperties(). " + e.Message);
			}
			
			return objResult;
		}
		#endregion

		/// <summary>
		/// This method is used to load the boKeyword tree
		/// </summary>
		/// <returns></returns>
		private Result	ReloadBOKeywordTree(string p_sProductFamily, string p_sBusinessObject)
		{
			Result			objResult		=	Result.Success;

			DataTable		dtblBO			=	new DataTable();
			dtblBO.Columns.Add("Property", typeof(System.String));
			// This builds a single-row table in the "productFamily;businessObject" form that the
			// DataTable overload reads.
			dtblBO.Rows.Add(p_sProductFamily + ";" + p_sBusinessObject);

			objResult+= ReloadBOKeywordTree(dtblBO);

			return objResult;
		}


		/// <summary>
		/// This method is used to reload bokeyword tree
		/// </summary>
		/// <param name="p_dtProperty"></param>
		/// <returns></returns>
		private Result	ReloadBOKeywordTree(DataTable p_dtProperty)
		{
			Result		objResult		=	Result.Success;

			ArrayList	bolist			=	new ArrayList();
			ArrayList	selectedList	=	new	ArrayList();

			foreach (DataRow dr in p_dtProperty.Rows)
			{
				// The "Property" column holds "productFamily;businessObject" separated by ';', not
				// by the keyword delimiter. A value without ';' throws IndexOutOfRangeException.
				// Both lists drop duplicates, so each family and each business object is loaded
				// once.
				string	productFamily	=	Converter.CastToString(dr["Property"]);
				string	productFamilyKey=	productFamily.Split(';')[0];
				
				string	BoKey			=	productFamily.Split(';')[1];

				if(!bolist.Contains(productFamilyKey))
				{
					bolist.Add(productFamilyKey);
				}

				if(!selectedList.Contains(productFamilyKey + GetStateValue(m_KEYWORDDelimiter) + BoKey))
				{
					selectedList.Add(productFamilyKey + GetStateValue(m_KEYWORDDelimiter) + BoKey);
				}
			}

			// The tree is reset and rebuilt, then opened top down: the keyword root, the business
			// object root, the family paths, then each business object. This way every parent node
			// exists before its children are added.
			objResult+= Page.AddCommand(new CmdResetNode(m_KEYWORDTree, "Root"));

			if (objResult.IsSuccess)
			{
				objResult+=	LoadTree();
			}

			if (objResult.IsSuccess)
			{
				objResult+=	Page.AddCommand(new CmdTreeExpandNode(m_KEYWORDTree, m_KeywordId));
			}

			if (objResult.IsSuccess)
			{
				objResult+=	Page.AddCommand(new CmdTreeExpandNode(m_KEYWORDTree, m_BOKeywordId));
			}

			if(objResult.IsSuccess)
			{
				// Each loaded path is recorded here, so families that share a prefix, such as
				// "A.B.C" and "A.B.D", load "A.B" only once.
				ArrayList	existinglist	=	new ArrayList();

				foreach(string productFamily in bolist)
				{
					// A product family key is a dotted path, and each ancestor from the second
					// segment on is loaded in turn. "A.B.C" loads "A.B" and then "A.B.C". A key
					// with no dot adds nothing here.
					string[]	strlist		=	productFamily.Split('.');
					string	str				=	strlist[0];

					for(int i=1;i<strlist.Length;i++)
					{
						str					= str + "." + strlist[i];

						if(!existinglist.Contains(str))
						{
							existinglist.Add(str);							
							//Add ProductFamily
							objResult+= this.AddExistingBONodes(m_BOKeywordPFId + this.GetStateValue(m_KEYWORDDelimiter) + str, true);
							if (objResult.HasFailed) break;
						}
					}
					if (objResult.HasFailed) break;
				}
			}

			if(objResult.IsSuccess)
			{
				// One reader serves every tooltip lookup. The using block disposes it, also when a
				// lookup throws.
				using (CXDReader reader = new WelririxCXDReader())
				{
					foreach(string businessObject in selectedList)
					{
						objResult+= this.AddExistingBOKeywordNodes(m_BOKeywordBOId + this.GetStateValue(m_KEYWORDDelimiter) + businessObject, true, reader);
						if (objResult.HasFailed) break;
					}
				}
			}

			return objResult;
		}
	}
}
