/*
 * Lets a user pick business-object properties and methods to turn into keywords, and shows, edits
 * or deletes existing business-object keywords. The pick list is built by reflection:
 * GetProperties resolves a product family and business object to a .NET type through its moniker,
 * and GetVisibleMembers lists its members as text, using ConvertSystemDataTypeToKeywordDataType to
 * map .NET types to keyword types. GetRemainingBOProperties then drops members that already have a
 * keyword, found by GetPropertyListHavingKeyword. Tree node ids are split on a delimiter kept in
 * view state, with part 1 the product family, part 2 the business object or keyword key, and later
 * parts the property details. Each step adds to a shared Result, and later steps run only while it
 * is still a success.
 */
using System;
using System.Data;
using System.Collections;
using System.Xml.XPath;
using System.Collections.Specialized;
using System.Reflection;
using System.Text;
using System.Xml.Xsl;

using Welririx.Core;
using Welririx.Core.Attributes;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;



namespace Welririx.Core.DataOutput
{
	public partial class ManageKeywordAndRuleApplet: ChildVisualApplet
	{
		#region Private Methods

		/// <summary>
		/// Returns the members of the selected business object that have no keyword yet, as
		/// "Name|Type" or method-signature strings. The node id must have at least three delimited
		/// parts; a shorter id throws an index exception, which the catch turns into an error
		/// Result.
		/// </summary>
		private Result GetRemainingBOProperties(string p_sSelectedNodeID, out ArrayList p_alProperties)
		{
			Result oResult		= Result.Success;
			p_alProperties  = new ArrayList();
			try
			{
				// Part 1 of the node id is the product family and part 2 is the business object,
				// for example parts [prefix, Welririx.Sales, Invoice].
				string sProductFamily = Convert.ToString(p_sSelectedNodeID.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[1]);
				string sBusinessObject = Convert.ToString(p_sSelectedNodeID.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[2]);
				ArrayList alProductFamilyProperties = new ArrayList();
				oResult += GetProperties(sProductFamily, sBusinessObject, out alProductFamilyProperties);
				ArrayList alProductFamilyKeywordProperties = new ArrayList();
				if(oResult.IsSuccess)
				{
					oResult += GetPropertyListHavingKeyword(p_sSelectedNodeID, out alProductFamilyKeywordProperties);
				}
				if(oResult.IsSuccess)
				{
					string sProperties = NullDefault.StringDefault;
					// The comparison key is "Family.Object." plus the text before the first '|',
					// which matches the "Family.Object.Property" strings built in
					// GetPropertyListHavingKeyword. For "Amount|Decimal" the key is
					// "Welririx.Sales.Invoice.Amount", and the entry is kept only if no keyword
					// has that key.
					foreach( string productFamilyProperty in alProductFamilyProperties)
					{
						sProperties = sProductFamily + "." + sBusinessObject + "." + productFamilyProperty.Split('|')[0];
						if(!alProductFamilyKeywordProperties.Contains(sProperties))
						{
							p_alProperties.Add(productFamilyProperty);
						}
					}				
				}
			}
			catch( Exception exc )
			{
				oResult += new Result( this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
					"Exception in GetRemainingProperties(). " + exc.Message ); 
			} 
			return oResult;
		}

		/// <summary>
		/// Resolves the component name "Family.Object" to a moniker, loads its assembly and
		/// reflects the class named by the moniker's namespace and class name. The property list
		/// stays empty when any step fails or the moniker is still null.
		/// </summary>
		private Result GetProperties(string p_sProductFamily, string p_sBusinessObject, out ArrayList p_alProperties)
		{
			Result oResult		= Result.Success;
			p_alProperties		= new ArrayList();
			
			try
			{
				string sComponentName	= p_sProductFamily + "." + p_sBusinessObject;
				Moniker oMoniker	= null;
				oResult	+= ServerApplication.GetMoniker(sComponentName, false, ref oMoniker);
				if( oResult.IsSuccess)
				{
					oResult	+= ServerApplication.LoadMonikerAssembly(oMoniker);
				}
				if(oResult.IsSuccess && oMoniker !=null)
				{
					// Assembly.GetType returns null when no type has this full name, and the null
					// then reaches GetVisibleMembers.
					Type objType = oMoniker.Assembly.GetType(oMoniker.Namespace + "." + oMoniker.ClassName);
					oResult += GetVisibleMembers( objType, MemberTypes.Property, out p_alProperties);
				}
			}
			catch( Exception ex )
			{
				oResult += new Result( this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
					"Exception in GetProperties(). " + ex.Message ); 
			} 
			return oResult;
		}

		/// <summary>
		/// Builds display strings for the reflected members of one type and sorts them. Properties
		/// appear as "Name|KeywordType", and methods as "Type Name( Type param, ... )". A type
		/// marked NotVisible by its ClientVisibility attribute yields an empty list with a success
		/// result.
		/// </summary>
		private Result GetVisibleMembers(Type oType, MemberTypes p_enMemberType, out ArrayList p_alVisibleMembers)
		{
			Result oResult = Result.Success;
			p_alVisibleMembers = new ArrayList();		
			
			bool bShowDetails = true;
			
			ClientVisibility oClientVisibility	= MethodSet.GetTypeAttribute<ClientVisibility>(oType, true);
					
			if (oClientVisibility != null && oClientVisibility.IsOptionSet(ClientVisibility.VisibilityLevel.NotVisible))
			{
				bShowDetails = false;
			}
			
			MemberInfo[] aoMembers	= null;
			if( bShowDetails )
			{
				// Members filtered out at the NotVisible level by ReflectionUtils are never
				// examined below.
				oResult	+= ReflectionUtils.GetFilteredMembers(oType, ClientVisibility.VisibilityLevel.NotVisible, p_enMemberType, ref aoMembers);
				if (oResult.IsSuccess)
				{
					foreach( MemberInfo oMember in aoMembers )
					{						
						// A failed conversion for one member only drops that member; it is never
						// added to oResult, so the method as a whole still succeeds.
						Result oLocalResult = Result.Success;
						
						if( oMember is PropertyInfo )
						{
							PropertyInfo oProperty = oMember as PropertyInfo;
							// Properties named in this pipe-delimited list are skipped. The name
							// is wrapped in pipes before the lookup so that a name cannot match
							// part of a longer one; for example "Count" must not match inside
							// "MaxCollectionRecords".
							if(!"|TableName|Count|SystemLicense|SystemFlags|MonikerName|ModuleName|AssemblyName|ClassName|ComponentName|IsLoaded|IsDirty|AutoLoad|Children|PrimaryTableName|Row|IsCheckedOut|PrimaryKey|ProcessCollectionsRecursively|Undefined|Password|Item|Data|BatchFlags|GetHashCode|GetSchema|GetSchemaTable|GetTheSchemaTable|GetTypeCode|IDColumns|IsEffective|IsSynchronized|AddedBy|AddedDateTime|ChildProperty|ElementTypeName|IsLicensed|IsValid|IsReadOnly|LastComponentAction|LastModifiedBy|LastModifiedDateTime|ParentProperty|PartKey|UserInfo||KeyColumns|Parent|PrettyName|SyncRoot|UnderlyingDataStore|IsNull|IsNullRec|ProviderName|MaxCollectionRecords|".Contains("|" + oProperty.Name + "|"))
							{
								KeywordDataType enKeywordDataType = new KeywordDataType();
								oLocalResult = ConvertSystemDataTypeToKeywordDataType(oProperty.PropertyType, out enKeywordDataType);							
								// Properties whose .NET type has no keyword mapping, such as
								// UInt32 or Byte, are left out.
								if(oLocalResult.IsSuccess && enKeywordDataType != KeywordDataType.NotSet)
								{
									
									p_alVisibleMembers.Add(oProperty.Name + "|" + enKeywordDataType); //e.g. FileName|String
								}
							}
						}
						if( oMember is MethodInfo )
						{
							MethodInfo oMethod = oMember as MethodInfo;
							// Methods are listed only if they are not in this list, are not
							// property accessors (get_ or set_, in any case), and do not return
							// Result.
							if( !"|Add|BeginTransaction|CheckAllRequired|CheckBeforeAdd|CheckBeforeUpdate|CheckChildrenInDatabase|CheckIn|CheckInDatabase|CheckOut|CheckRequiredIDs|Clear|ClearComponentData|CommitTransaction|Delete|GetIDValues|GetKeyParameters|GetProvider|InitComponent|Inquire|Load|LoadByID|LoadByKey|RollBackTransaction|UndoCheckOut|Update|UpdateTransaction|AddTransaction|DeleteTransaction|GetProperty|GetOriginalDataValue|GetDataValue|IsSameRecord|IsDataChanged|Equals|Logout|NewChild|GetEnumerator|GetType|ToString|".Contains("|" + oMethod.Name + "|") && 
								! oMethod.Name.ToLower().StartsWith("get_") && ! oMethod.Name.ToLower().StartsWith("set_") &&
								! p_alVisibleMembers.Contains(oMethod.Name) && oMethod.ReturnType != typeof(Result))
							{
								bool bShowMethod = true;
								StringBuilder oStringBuilder = new StringBuilder();
								KeywordDataType enKeywordDataType = new KeywordDataType();
								
								oLocalResult = ConvertSystemDataTypeToKeywordDataType(oMethod.ReturnType, out enKeywordDataType);							
								if(oLocalResult.IsSuccess && enKeywordDataType != KeywordDataType.NotSet)
								{
									oStringBuilder.Append(enKeywordDataType.ToString());
									oStringBuilder.Append(" ");
									oStringBuilder.Append(oMethod.Name);
									oStringBuilder.Append("( ");
									
									// Every parameter must map to a keyword type and must not be a
									// Result; otherwise the whole method is dropped. For Decimal
									// GetRate(Int32 year) the builder holds "Decimal GetRate( Int
									// year, " at the end of this loop.
									ParameterInfo[] aoParams = oMethod.GetParameters();
									foreach( ParameterInfo oParam in aoParams ) 
									{
										if (oParam.ParameterType == typeof(Result))
										{
											bShowMethod = false;
											break;
										}
										
										KeywordDataType enParamKeywordDataType = new KeywordDataType();
										oLocalResult = ConvertSystemDataTypeToKeywordDataType(oParam.ParameterType, out enParamKeywordDataType);							
										if(oLocalResult.IsSuccess && enParamKeywordDataType != KeywordDataType.NotSet)
										{
											oStringBuilder.Append(enParamKeywordDataType.ToString());
											oStringBuilder.Append(" ");
											oStringBuilder.Append(oParam.Name);
											oStringBuilder.Append(", ");
										}
										else
										{
											bShowMethod = false;
											break;
										}
									}
									if (bShowMethod)
									{
										// When parameters were written, the trailing ", " (two
										// characters) is cut before the closing text, so the
										// example above becomes "Decimal GetRate( Int year )".
										if (aoParams.Length == NullDefault.IntDefault)
										{
											oStringBuilder.Append(" )");
										}
										else
										{
											oStringBuilder.Remove(oStringBuilder.Length - 2, 2);
											oStringBuilder.Append(" )");
										}
										p_alVisibleMembers.Add(oStringBuilder.ToString());
									}
								}
							}
						}
					}
					// The list is sorted as plain strings, so property entries and method
					// signatures (which begin with their return type) are mixed together in one
					// alphabetical order.
					p_alVisibleMembers.Sort();// sort alphabetically
				}
			}
			return oResult;
		}

		/// <summary>
		/// Maps a .NET type to a keyword type by its short Name, without the namespace. Unsigned
		/// integers, Byte, SByte, Empty and DBNull keep the default value from new
		/// KeywordDataType(). Nullable types have the Name "Nullable`1" and so go to the default
		/// branch.
		/// </summary>
		private Result ConvertSystemDataTypeToKeywordDataType(Type p_oDataType, out KeywordDataType p_enKeywordDataType)
		{
			Result oResult		= Result.Success;
			p_enKeywordDataType = new KeywordDataType();
			try
			{
				switch (p_oDataType.Name)
				{
					case "Object":
						p_enKeywordDataType = KeywordDataType.Object;
						break;
					case "Boolean":
						p_enKeywordDataType = KeywordDataType.Bool;
						break;
					case "DateTime":
						p_enKeywordDataType = KeywordDataType.DateTime;
						break;
					case "Decimal":
						p_enKeywordDataType = KeywordDataType.Decimal;
						break;
					case "Double":
						p_enKeywordDataType = KeywordDataType.Double;
						break;
					case "Int16":
					case "Int32":
					case "Int64":
						p_enKeywordDataType = KeywordDataType.Int;
						break;
					case "Single":
						p_enKeywordDataType = KeywordDataType.Float;
						break;
					case "String":
						p_enKeywordDataType = KeywordDataType.String;
						break;
					case "Char":
						p_enKeywordDataType = KeywordDataType.Char;
						break;
					case "UInt16":
					case "UInt32":
					case "UInt64":
					case "Byte":
					case "SByte":
					case "Empty":
					case "DBNull":
						break;
					default:
						// Enums are treated as strings. Types implementing IComponentCollection
						// are checked before IComponent, so a type that implements both becomes
						// ChildCollection. Any other type keeps the default value.
						if(p_oDataType.IsEnum)
							p_enKeywordDataType = KeywordDataType.String;
						else if(typeof(IComponentCollection).IsAssignableFrom(p_oDataType))
							p_enKeywordDataType = KeywordDataType.ChildCollection;
						else if(typeof(IComponent).IsAssignableFrom(p_oDataType))
							p_enKeywordDataType = KeywordDataType.Child;
						break;
				}
			}
			catch( Exception ex )
			{
				oResult += new Result( this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
					"Exception in ConvertSystemDataTypeToKeyword(). " + ex.Message ); 
			} 
			return oResult;
		}

		/// <summary>
		/// Reverse mapping, from a keyword type to a .NET type. It falls back to string for
		/// unmatched values. For Child and ChildCollection the type is resolved from the
		/// parameter's DataTypeMoniker; with a null parameter the result stays typeof(string).
		/// </summary>
		private Result ConvertKeywordDataTypeToSystemDataType(KeywordDataType datatype, IRuleParameter param, out Type p_oDataType)
		{
			Result oResult = Result.Success;
			p_oDataType = typeof(string);
			try
			{
				switch( datatype )
				{
					case KeywordDataType.Object:
						p_oDataType = typeof( object );
						break;
					case KeywordDataType.Bool:
						p_oDataType = typeof( bool );
						break;
					case KeywordDataType.DateTime:
						p_oDataType = typeof( DateTime );
						break;
					case KeywordDataType.Decimal:
						p_oDataType = typeof( decimal );
						break;
					case KeywordDataType.Double:
						p_oDataType = typeof( double );
						break;
					case KeywordDataType.Int:
						p_oDataType = typeof( int );
						break;
					case KeywordDataType.Float:
						p_oDataType = typeof( float );
						break;
					case KeywordDataType.String:
						p_oDataType = typeof( string );
						break;
					case KeywordDataType.Char:
						p_oDataType = typeof( Char );
						break;
					case KeywordDataType.Child:
					case KeywordDataType.ChildCollection:
						if (param != null)
							oResult += ServerApplication.GetType(param.DataTypeMoniker, ref p_oDataType);
						break;
					default:
						break;
				}
			}
			catch( Exception ex )
			{
				oResult += new Result( this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
					"Exception in Convert to system.type()" , ex ); 
			} 
			return oResult;
		}
		
		#region Display Operations

		/// <summary>
		/// With p_bDisplayMessage false, it opens the import page and shows a new tree whose root
		/// matches the selected node. With true, it shows a blank page and the "NoPropertyLeft"
		/// message instead.
		/// </summary>
		private Result DisplayAddBOKeywordPage(bool p_bDisplayMessage)
		{
			Result oResult = Result.Success;
			if(oResult.IsSuccess)
			{
				if(!p_bDisplayMessage)
				{
					// Swap the Manage Keyword and rule page with AddBOKeyword page.
					oResult += SwapView(m_RIGHTPAGEUcc, PagePath + "/ImportKeywordAndRule.ascx");
					//disable the save button, enable the cancel and search buttons.
					if(oResult.IsSuccess)
	#region Enable/Disable Navigation buttons
					{
						// The third argument says whether to disable: Save is disabled, while
						// Cancel and Search are enabled.
						oResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_SAVEButton, true);
						oResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_CANCELButton, false);
						oResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, false);
					}
	#endregion
					if(oResult.IsSuccess)
	#region Add bo properties to KeywordPFBO tree
					{
	#region variabledeclarations
						string sHeading = NullDefault.StringDefault;
						string sSelectedNodeId = NullDefault.StringDefault;
						string sProductFamily = NullDefault.StringDefault;
						string sBusinessObject = NullDefault.StringDefault;
						string sRootName = NullDefault.StringDefault;
	#endregion
						oResult += GetSelectedNodeId(m_KEYWORDTree, out sSelectedNodeId);
						// The prefix checks run in order, so the first matching prefix decides the
						// level. A node that matches none of them leaves the heading and root name
						// empty.
						if(sSelectedNodeId.StartsWith(m_BOKeywordId)) //root level
						{
							sHeading = "Available BO Properties for Contoso.";
							sRootName = "Contoso Business Objects";
						}
						else if(sSelectedNodeId.StartsWith(m_BOKeywordPFId)) //product family level
						{
							sProductFamily = sSelectedNodeId.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[1];
							sHeading = "Available BO Properties for Product Family " + sProductFamily + ".";
							// The root shows the product family without its "Welririx." prefix,
							// for example "Welririx.Sales" becomes "Sales".
							sRootName = sProductFamily.Replace("Welririx.","");
						}
						else if(sSelectedNodeId.StartsWith(m_BOKeywordBOId)) //Business object level
						{
							sProductFamily = sSelectedNodeId.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[1];
							sBusinessObject = sSelectedNodeId.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[2];
							sHeading = "Available Properties for Business Object " + sProductFamily + "." + sBusinessObject + ".";
							sRootName = sBusinessObject;
						}
						oResult += DisplayLabelText(sHeading, m_HEADINGLabel);
						if(oResult.IsSuccess)
						{
							Tree oKeywordTree = FindControl(m_KEYWORDNEWTree) as Tree;
							if(oKeywordTree != null)
							{
								//Add the Root node AddKeyword
								Hashtable htAttribute		= new Hashtable();
								// The new root node reuses the selected node's id, so its parts
								// still carry the product family and business object for later
								// lookups.
								oResult += AddTreeNode(oKeywordTree.ClientID, sSelectedNodeId , sRootName, "Root", true, htAttribute, 
									true, true, "", false);
							}
							else
							{
								oResult += new Result(this,ResultCodesApplet.NOCONTROLFound,ResultSeverity.Error,"Unable to get Tree Control for creating keywords in DisplayAddBOKeywordPage(). ");
							}
						}
					}
	#endregion
					if(oResult.IsSuccess)
					{
						//So that Error does'nt get be displayed first time.
						GroupBox oGroupBox = FindControl(m_DISPLAYERRORGroupBox) as GroupBox;
						if(oGroupBox != null)
						{
							oGroupBox.Visible =false;
						}
						else
						{
							oResult += new Result(this,ResultCodesApplet.NOCONTROLFound,ResultSeverity.Error,"Unable to get gbDisplayErrors GroupBox control in DisplayAddBOKeywordPage.");
						}
					}
					if(oResult.IsSuccess)
	#region set ViewState Operationmode = Add
					{
						// Marks the applet as being in Add mode, so later actions know the import
						// page is showing.
						SaveStateValue(m_SVOperationMode, m_ADD);
					}
	#endregion
				}
				else
				{
					oResult += SwapView(m_RIGHTPAGEUcc, PagePath + "/ManageKeywordBlank.ascx");
					if( oResult.IsSuccess )
					{
						oResult += DisplayMessage("NoPropertyLeft");
					}
				}
			}
			return oResult;
		}
		#endregion
		#region Basic Functions
		
		/// <summary>
		/// Loads the keyword collection for the scope that the node id prefix selects: all
		/// keywords, one product family, or one business object. It returns each keyword as a
		/// sorted "Family.Object.Property" string, the same key format that
		/// GetRemainingBOProperties builds.
		/// </summary>
		private Result GetPropertyListHavingKeyword(string p_sSelectedNodeId, out ArrayList p_alPropertyKeyword)
		{
			Result oResult = Result.Success;
			p_alPropertyKeyword				= new ArrayList();
			IBOKeywordCollection oBOKWCol	= CompList.GetByID(m_BOKEYWORDCOLLECTION) as IBOKeywordCollection;
			if(oBOKWCol != null)
			{
				if(p_sSelectedNodeId.StartsWith(m_BOKeywordId))
				{
					oResult += oBOKWCol.LoadAllBOProperties();
				}
				else if(p_sSelectedNodeId.StartsWith(m_BOKeywordPFId))
				{
					oResult += oBOKWCol.LoadBOKeywordsByProductFamily(
						p_sSelectedNodeId.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[1] );
				}
				else if(p_sSelectedNodeId.StartsWith(m_BOKeywordBOId))
				{
					// At business-object level, part 1 of the node id is the product family and
					// part 2 is the business object.
					oResult += oBOKWCol.LoadBOKeywords(p_sSelectedNodeId.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[1], 
									p_sSelectedNodeId.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[2] );
				}
				if(oResult.IsSuccess)
				{
					foreach(IBOKeyword bokw in oBOKWCol)
					{
						p_alPropertyKeyword.Add(bokw.ProductFamily + "." + bokw.BusinessObject + "." + bokw.Property);
					}
					p_alPropertyKeyword.Sort();// sort alphabetically
				}
				else
				{
					oResult += new Result(this,ResultCodesApplet.FAILEDLoad,ResultSeverity.Error,"Unable to load of BOKeyword collection object in GetPropertyListHavingKeyword.");
				}
			}
			else
			{
				oResult += new Result(this,ResultCodesApplet.NULLCompList,ResultSeverity.Error,"Unable to get reference of BOKeyword collection object in GetPropertListHavingKeyword.");
			}
			return oResult;
		}

		/// <summary>
		/// Creates keywords from the checked tree nodes whose ids start with the keyword-node
		/// prefix. When no checked node qualifies, nothing is created and the method returns
		/// success.
		/// </summary>
		private Result CreateBOKeywords(StringCollection p_objCheckedNodes)
		{
			Result oResult = Result.Success;
			try
			{
				DataTable dtBOKeywords = new DataTable();
				dtBOKeywords.Columns.Add("Property", typeof(System.String));
				dtBOKeywords.Columns.Add("DataType",typeof(System.String));
				dtBOKeywords.Columns.Add("Comments",typeof(System.String));
				string sProperty = NullDefault.StringDefault;
				string sDataType = NullDefault.StringDefault;

				string sComments = NullDefault.StringDefault;

				foreach( string checkednode in p_objCheckedNodes)
				{
					if(checkednode.StartsWith(m_BOKeywordNodeId))
					{
						// Node parts 1 to 3 are joined with ';' to form the Property value, and
						// part 4 is the data type. For parts [prefix, Welririx.Sales, Invoice,
						// Amount, Decimal], the row is ("Welririx.Sales;Invoice;Amount",
						// "Decimal", "").
						string[] arrNode = checkednode.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)));
						sDataType = arrNode[4];
						sProperty = arrNode[1] + ";" + arrNode[2] + ";" + arrNode[3];
						dtBOKeywords.Rows.Add(new object[] {sProperty, sDataType, sComments});
					}
				}
				if(dtBOKeywords.Rows.Count > 0)
				{
					IBOKeyword oBOKeyword = CompList.GetByID(m_BOKEYWORD) as IBOKeyword;
					if(oBOKeyword != null)
					{
						ArrayList alErrors = new ArrayList();
						// The shared BOKeyword component is cleared before use and again
						// afterwards, so no data from earlier work is carried into or out of this
						// call.
						oResult += oBOKeyword.Clear();
						if(oResult.IsSuccess)
						{
							// Problems with single rows come back in alErrors rather than as a
							// failed Result, so they are shown after the page is redrawn.
							oResult += oBOKeyword.CreateBOKeywords(dtBOKeywords,ref alErrors);
							if(oResult.IsSuccess)
							{
								oResult += DisplayAddBOKeywordPage(false);
							}
							if(oResult.IsSuccess)
							{
								if(alErrors.Count > 0)
								{
									oResult += DisplayError(ref alErrors);
								}
							}
							if(oResult.IsSuccess)
							{
								// The tree is reloaded from the same table, so the new keywords
								// appear without another selection.
								oResult += ReloadBOKeywordTree(dtBOKeywords);
							}
						}
						if(oResult.IsSuccess)
						{
							oResult += oBOKeyword.Clear();
						}
					}
					else
					{
						oResult += new Result(this,ResultCodesApplet.NULLCompList,ResultSeverity.Error,"Unable to get reference of BOKeyword object in CreateBOKeywords(). ");
					}
				}
			}
			catch(Exception e)
			{
				oResult	+= new Result(this,ResultCodesApplet.FAILEDLoad,ResultSeverity.Error,e.Message + " in CreateKeywords(). ");
			}
			return oResult;
		}

		#region Keyword details
		/// <summary>
		/// Shows the read-only details page for one keyword: its heading and a grid of the derived
		/// keywords that use this keyword as a parameter. Save and Cancel are disabled and Search
		/// is enabled.
		/// </summary>
		private Result DisplayBOKeywordInformationPage(IBOKeyword p_objBOKeyword)
		{
			Result oResult = Result.Success;

			// Load the information page for BOKeywordDetails in the right frame.
			oResult += SwapView(m_RIGHTPAGEUcc, PagePath + "/BOKeywordDetails.ascx");
			if(oResult.IsSuccess)
			{
				oResult += SwapView(GetDecoratedName(m_COMMENTUcc), PagePath + "/KeywordComment.ascx");
			}
			//disable the save and cancel buttons, enable the search button
			if(oResult.IsSuccess)
			{
				oResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_SAVEButton, true);
				oResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_CANCELButton, true);
				oResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, false);
			}

			string sHeading = NullDefault.StringDefault;
			
			if(oResult.IsSuccess)
	#region Heading
			{
				// The heading contains HTML bold tags, so the label is expected to render its text
				// as HTML.
				sHeading = "<b>" + p_objBOKeyword.ProductFamily + "." + p_objBOKeyword.BusinessObject + "</b>";
				oResult += DisplayLabelText(sHeading, m_HEADINGLabel);
			}
	#endregion
			if(oResult.IsSuccess)
	#region Fill Derived Keyword Grid
			{
				DataTable dtKeyword		= new DataTable();
				dtKeyword.Columns.Add(new DataColumn("gcKeywordKey",typeof(System.Int32)));
				dtKeyword.Columns.Add(new DataColumn("gcKeywordName",typeof(System.String)));
				dtKeyword.Columns.Add(new DataColumn("gcUsage",typeof(System.String)));
				dtKeyword.Columns.Add(new DataColumn("gcComments",typeof(System.String)));

				// Each derived-keyword rule adds one grid row: key, name, usage and comments of
				// the derived keyword.
				IDerivedKeywordRuleCollection colDerivedKeywordCol = p_objBOKeyword.Keyword.UseAsDerivedKeywordParameter;
				foreach( IDerivedKeywordRule derivedKeywordCol in colDerivedKeywordCol)
				{
					dtKeyword.Rows.Add(new object[]{derivedKeywordCol.DerivedKeyword.DerivedKeywordKey, derivedKeywordCol.DerivedKeyword.Keyword.Name,
													   derivedKeywordCol.DerivedKeyword.Usage,derivedKeywordCol.DerivedKeyword.Keyword.Comments});
				}
				if(oResult.IsSuccess)
				{
					//Calling AddData method of GRID WEb Control
					Grid gDerivedKeyword = FindControl(m_DERIVEDKEYWORDGrid) as Grid;
					gDerivedKeyword.AddData(dtKeyword);
				}
			}
	#endregion

			//reset the saved node id as empty
			if(oResult.IsSuccess)
			{
				// Clears the saved node id after the details are shown.
				SaveStateValue(m_SVNodeId,NullDefault.StringDefault);
			}
			return oResult;
		}

		/// <summary>
		/// Loads the keyword whose key is part 1 of the node id, then opens the edit page with
		/// comments enabled, Save and Cancel enabled and Search disabled. When the key finds no
		/// record the result stays a success, but no page is changed.
		/// </summary>
		private Result DisplayModifyBOKeywordPage(string p_sPropertyNodeId)
		{
			Result oResult = Result.Success;
			IBOKeyword objBOKeyword = CompList.GetByID(m_BOKEYWORD) as IBOKeyword;
			if(objBOKeyword != null)
			{
				// Converter.CastToInt turns the text key into an int, for example part "42"
				// becomes key 42.
				objBOKeyword.BOKeywordKey = Converter.CastToInt(p_sPropertyNodeId.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[1]);
				oResult += objBOKeyword.LoadByKey();
				if(oResult.IsSuccess)
				{
					if(!oResult.IsNoDataFound)
					{
						// Both views are swapped before the result is checked, so the comment view
						// is replaced even if the first swap failed.
						oResult += SwapView(m_RIGHTPAGEUcc, PagePath + "/ModifyBOKeyword.ascx");
						oResult += SwapView(GetDecoratedName(m_COMMENTUcc), PagePath + "/KeywordComment.ascx");		
						//make html control for displaying comments vieable
						if(oResult.IsSuccess)
						{
							HTMLComments htHTMLComments = FindControl(m_HTMLComments) as HTMLComments;
							if(htHTMLComments != null)
							{
								htHTMLComments.Enabled = true;
							}
							else
							{
								oResult += new Result(this,ResultCodesApplet.NOCONTROLFound,ResultSeverity.Error,"Unable to get KeywordComment.ascx htmlcomment control in DisplayModifyBOKeywordPage.");
							}
						}
						
						// make the save button available..
						
						if(oResult.IsSuccess)
						{
							oResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_SAVEButton, false);
							oResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_CANCELButton, false);
							oResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, true);
						}

						
						string sHeading = NullDefault.StringDefault;
						
						if(oResult.IsSuccess)
	#region Heading
						{
							sHeading = "<b>" + objBOKeyword.ProductFamily + "." + objBOKeyword.BusinessObject + "</b>";
							oResult += DisplayLabelText(sHeading, m_HEADINGLabel);
						}
	#endregion

						if(oResult.IsSuccess)
	#region Fill Derived Keyword Grid
						{
							DataTable dtKeyword		= new DataTable();
							dtKeyword.Columns.Add(new DataColumn("gcKeywordKey",typeof(System.Int32)));
							dtKeyword.Columns.Add(new DataColumn("gcKeywordName",typeof(System.String)));
							dtKeyword.Columns.Add(new DataColumn("gcUsage",typeof(System.String)));
							dtKeyword.Columns.Add(new DataColumn("gcComments",typeof(System.String)));

							IDerivedKeywordRuleCollection colDerivedKeywordCol = objBOKeyword.Keyword.UseAsDerivedKeywordParameter;
							foreach( IDerivedKeywordRule derivedKeywordCol in colDerivedKeywordCol)
							{
								dtKeyword.Rows.Add(new object[]{derivedKeywordCol.DerivedKeyword.DerivedKeywordKey, derivedKeywordCol.DerivedKeyword.Keyword.Name,
																	   derivedKeywordCol.DerivedKeyword.Usage,derivedKeywordCol.DerivedKeyword.Keyword.Comments});
							}
							if(oResult.IsSuccess)
							{
								Grid gDerivedKeyword = FindControl(m_DERIVEDKEYWORDGrid) as Grid;
								gDerivedKeyword.AddData(dtKeyword);
							}
						}
	#endregion
						if(oResult.IsSuccess)
						{
							// Stores the "Modify" mode so later actions treat the showing page as
							// an edit.
							SaveStateValue(m_SVOperationMode,"Modify");
						}
					}
				}
				else
				{
					oResult += new Result(this,ResultCodesApplet.FAILEDLoad,ResultSeverity.Error,"Unable to load BOKeyword Object in DisplayModifyKeywordPage()");
				}
			}
			else
			{
				oResult += new Result(this,ResultCodesApplet.NULLCompList,ResultSeverity.Error,"Unable to get reference of BOKeyword object in DisplayModifyKeywordPage.");
			}
			return oResult;
		}


		/// <summary>
		/// Deletes the keyword of the selected tree node, unless derived keywords use it as a
		/// parameter; in that case only the "HasDerivedKeyword" message is shown. In both cases the
		/// component is cleared and the tree for its product family and business object is
		/// reloaded.
		/// </summary>
		private Result DeleteBOKeyword()
		{
			Result oResult = Result.Success;
			string sSelectedNodeId	= NullDefault.StringDefault;
			string sProductFamily	= NullDefault.StringDefault;
			string sBusinessObject	= NullDefault.StringDefault;
			oResult += GetSelectedNodeId(m_KEYWORDTree, out sSelectedNodeId);
			if(oResult.IsSuccess)
			{
				IBOKeyword oBOKeyword = CompList.GetByID("BOKeyword") as IBOKeyword;
				if(oBOKeyword != null)
				{
					oResult += oBOKeyword.Clear();
					if(oResult.IsSuccess)
					{
						oBOKeyword.BOKeywordKey = Converter.CastToInt(sSelectedNodeId.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[1]);
						oResult += oBOKeyword.LoadByKey();
						if(oResult.IsSuccess)
						{
							if(!oResult.IsNoDataFound)
							{
								// The family and object names are read before removal, because the
								// tree reload after Clear still needs them. If no record was found
								// they stay empty.
								sProductFamily = oBOKeyword.ProductFamily;
								sBusinessObject = oBOKeyword.BusinessObject;
								if(oBOKeyword.Keyword.UseAsDerivedKeywordParameter.Count > 0)
								{
									oResult += DisplayMessage("HasDerivedKeyword");
								}
								else
								{
									oResult += oBOKeyword.RemoveBOKeyword();
								}
							}
						}
						else
						{
							oResult += new Result(this,ResultCodesApplet.FAILEDLoad,ResultSeverity.Error,"Unable to load BOKeyword object in DeleteBOKeyword.");
						}
					}
					if(oResult.IsSuccess)
					{	
						oResult += oBOKeyword.Clear();
						if(oResult.IsSuccess)
						{
							oResult += ReloadBOKeywordTree(sProductFamily, sBusinessObject);
						}
					}
				}
				else
				{
					oResult += new Result(this,ResultCodesApplet.NULLCompList,ResultSeverity.Error,"Unable to get reference of BOKeyword object in DeleteBOKeyword.");
				}
			}
			return oResult;
		}
	#endregion

		#endregion
		#endregion
		#region Public Methods

		public Result OnClickModifyAgencyKeyword()
		{
			Result oResult = Result.Success;
			// The new mode is saved in view state before CheckForOperationModeChange runs.
			SaveStateValue(m_SVCurrentMode,"Modify Agency Keyword");			
			oResult += CheckForOperationModeChange();
			return oResult;
		}

		#endregion
	}
}
