/*
 * Runs a keyword lookup popup in which the user searches keyword setups and picks a base keyword,
 * optionally checked against a required return data type. A caller uses InitView to save a base
 * keyword name and a data type into applet state and open the popup page. InitialLoad then puts
 * the saved name into the edit box and runs BaseKeywordSearch. BaseKeywordSearch builds a filter
 * collection from the edit box, the type and return type dropdowns and, for the BO type, the keys
 * found by GetBOKeyword, then fills the grid through LoadDataGrid. Selecting a row closes the
 * popup directly, or first asks a Yes/No question when the data types differ. CleanUpStateSettings
 * clears both state keys.
 */
using System;
using System.Collections;
using System.Data;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.DataOutput
{
    /// <summary>
    /// Every handler below builds a Result by adding each step's Result with the + operator, and
    /// the later IsSuccess checks test that combined value.
    /// </summary>
    public class LookupKeywordApplet : Welririx.UI.Web.ChildVisualApplet
    {
        // Reference the objects used in our applet.
        private const string m_KEYWORDMoniker = "Welririx.Core.DataOutput.KeywordSetup";
        /// <summary>
        /// Moniker for the collection component that BaseKeywordSearch queries with GetKeywords.
        /// </summary>
        private const string m_KEYWORDSMoniker = "Welririx.Core.DataOutput.KeywordSetupCollection";
        /// <summary>
        /// Moniker for the BO keyword collection. OnSelectKeywordType and OnSelectProductFamily
        /// load it unfiltered to fill dropdowns, and GetBOKeyword loads it filtered by product
        /// family and business object.
        /// </summary>
        private const string m_BOKEYWORDSMoniker = "Welririx.Core.DataOutput.BOKeywordCollection";
        
        // Reference Product Family
        private const string m_PRODUCTFAMILY = "Core.DataOutput";

        // Reference to Page
        private const string m_PAGE = "KeywordLookupPopup.aspx";

        /* ascx */
        private const string m_PRODUCTFAMILYUserControl = "ProductFamilyBOKeyword.ascx";
        /// <summary>
        /// User control swapped into "uccProdFamily" when the selected keyword type is anything
        /// other than BO, in place of the product family control.
        /// </summary>
        private const string m_DERIVEDKEYWORDBLANKUserControl = "ManageKeywordBlank.ascx";


        /* Grid */
        private const string m_GRIDKeyword = "gdsearch";

        /* Edit Box */
        private const string m_KEYWORDEditBox = "ebKeywordName";

        /* Drop Down */
        private const string m_KeywordTypeDropDown = "ddKeywordType";

        // keys used in setting state values.
        private const string m_SV_BaseKeywordName = "BaseKeywordName";
        /// <summary>
        /// This key holds the int form of the rule's first parameter data type.
        /// OnClickSelectBaseKeyword compares it with each selected row's gcReturnDataType.
        /// </summary>
        private const string m_SV_RuleFirstParameterReturnType = "RuleFirstParameterReturnType";

        // Used to size the poup window
        private const int m_PageWidth = 900;
        /// <summary>
        /// Width and height that InitView passes to OpenModalWindow.
        /// </summary>
        private const int m_PageHeight = 600;

        // Represents all the result codes supported by this applet.
        public struct ResultCodesApplet
        {
            /// <summary>
            /// Used when a component or a control value comes back null.
            /// </summary>
            public const long NULLObject = 0;
            /// <summary>
            /// Used when a collection load, or the GetKeywords query, does not succeed.
            /// </summary>
            public const long FAILEDLoad = 1;
            /// <summary>
            /// Used when building the grid table from the query results throws.
            /// </summary>
            public const long FAILEDOperation = 2;
            /// <summary>
            /// Used when an edit box, a grid or a grid state cannot be found.
            /// </summary>
            public const long NOTFOUNDControl = 3;
        }

        #region Properties
        /// <summary>
        /// Gets the URL used to open the modal popup window.
        /// </summary>
        /// <remarks>The full URL including the module name must be returned.</remarks>
        protected override String PageUrl
        {
            get
            {
                // Joins the base page path and the popup page name with a slash. For example, a
                // PagePath of "X" gives "X/KeywordLookupPopup.aspx".
                return base.PagePath + "/" + m_PAGE;
            }
        }
        #endregion

        /// <summary>
        /// Function is called to clean up any state values created by this visual applet.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // Both keys written by InitView are removed before the base cleanup runs. This stops a
            // saved name or data type from carrying over into the next time the popup is opened.
            base.ClearStateValue(m_SV_BaseKeywordName);
            base.ClearStateValue(m_SV_RuleFirstParameterReturnType);
  
            base.CleanUpStateSettings();
        }

        /// <summary>
        /// create a <code>Component</code> from the moniker, then add it into the component collection with the name
        /// </summary>
        /// <returns>Result <see cref="Welririx.Core.Result">Result</see></returns>
        protected override Result SetDefaultValues()
        {
            // Initialisation only runs if the base applet's defaults succeed.
            Result l_result = Result.Success;

            l_result = l_result + base.SetDefaultValues();
            if (l_result.IsSuccess)
            {
                // The component is built for the current user. If NewComponent's result is not an
                // IKeywordSetup, the cast gives null, nothing is registered under "Keyword" and no
                // error is added.
                IKeywordSetup l_KeywordSetup = NewComponent(m_KEYWORDMoniker, base.CurrentUser) as IKeywordSetup;
                
                if (l_KeywordSetup != null)
                {
                    this.CompList.Add(l_KeywordSetup, "Keyword");
                }
            }
            return l_result;
        }

        /// <summary>
        /// Allows the caller to set some intial values for the Applet.
        /// </summary>
        public Result InitView(object p_sBaseKeywordName, object p_RuleFirstParameterDataType)
        {
            Result l_result = Result.Success;

            // Both arguments must be non-null. If either one is null, nothing is saved, no popup
            // opens and the method returns Success.
            if (p_sBaseKeywordName != null && p_RuleFirstParameterDataType != null)
            {
                // The caller has passed initial values, save them so that they can be retrieved when required.
                SaveStateValue(m_SV_BaseKeywordName, Converter.CastToString(p_sBaseKeywordName));
                // The data type is stored as an int, so the later comparison against the grid's
                // int column is a plain integer comparison.
                SaveStateValue(m_SV_RuleFirstParameterReturnType, Converter.CastToInt(p_RuleFirstParameterDataType));

                // Open the popup window.
                l_result = l_result + OpenModalWindow(this.PageUrl, m_PageWidth, m_PageHeight, "Keyword Lookup");
            }

            return l_result;
        }

        /// <summary>
        /// Runs once when the popup first loads. It reads back the name saved by InitView and fills
        /// the grid straight away, so the user sees results without having to press Search.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result l_result = Result.Success;

           l_result = l_result + base.InitialLoad();

            if (l_result.IsSuccess == true)
            {
                object l_objKeywordName = base.GetStateValue(m_SV_BaseKeywordName);
                // With no saved name, the edit box gets the default string, so the first search
                // adds no name filter as long as that default trims to itself.
                string l_sKeywordName = NullDefault.StringDefault;

                if (l_objKeywordName != null)
                {
                    l_sKeywordName = Converter.CastToString(l_objKeywordName);
                }

                // The control is looked up by its undecorated name.
                EditBox l_ebBaseKeyword = base.FindControl(m_KEYWORDEditBox) as EditBox;

                if (l_ebBaseKeyword != null)
                {
                   l_ebBaseKeyword.Text = l_sKeywordName;
                }
                else
                {
                    // A missing edit box is recorded as an error, but the search below is still
                    // called and its Result is added to this one.
                    l_result = l_result + new Result(this, ResultCodesApplet.NOTFOUNDControl , ResultSeverity.Error, "ebBaseKeyword is not found in InitialLoad()");
                }

                //To load the grid on initial load 
                l_result = l_result + BaseKeywordSearch();
            }
           return l_result;
        }

        /// <summary>
        /// When the button clicked on the KeywordLookup popup page this function executed
        /// </summary>
        public Result OnClickBaseKeywordClear()
        {
            Result l_result = Result.Success;

            // Clears the name box and the grid rows only. The search is not run again until the
            // user searches or reloads.
            l_result = l_result + SetControlValueContaining(m_KEYWORDEditBox, NullDefault.StringDefault);

            GridState l_Grid = GetControlValueContaining(m_GRIDKeyword) as GridState;

            if (l_Grid != null)
            {
                // The grid's state object is cleared in place, not the rendered Grid control.
                l_Grid.ClearData();
            }
            else
            {
                l_result = l_result + new Result(this, ResultCodesApplet.NOTFOUNDControl , ResultSeverity.Error, "gdsearch grid state is not found in OnClickBaseKeywordClear.");
            }

            return l_result;
        }

        /// <summary>
        /// This function is called when user clicks search button in the KeywordLookup popup screen
        /// </summary>
        public Result OnClickSearchKeyword()
        {
            Result l_result = Result.Success;

            l_result = l_result + BaseKeywordSearch();

            return l_result;
        }

        /// <summary>
        /// This function is called when user double clicks on the base keyword 
        /// on the Keyword lookup Applet 
        /// </summary>
        public Result OnClickSelectBaseKeyword()
        {
            Result l_result = Result.Success;
            // The grid state holds the user's row selection, and the return data type is read from
            // that selection.
            Welririx.UI.Web.Controls.GridState l_Grid = GetControlValueContaining(m_GRIDKeyword) as Welririx.UI.Web.Controls.GridState;
            
            if (l_Grid != null)
            {
                object l_objRuleFirstParameterDataType = this.GetStateValue(m_SV_RuleFirstParameterReturnType);

                // If there is no saved data type or no selected row, nothing happens and Success
                // is returned, so the popup stays open.
                if (l_objRuleFirstParameterDataType != null && l_Grid.SelectedRows.Count > 0)
                {
                    // Only the first selected row is used, even when several rows are selected.
                    Welririx.UI.Web.Controls.GridState.GridRow l_row = l_Grid.SelectedRows[0];

                    // A saved value equal to NullDefault.IntDefault is treated as "no type to
                    // compare", so any row can be selected.
                    if (Converter.CastToInt(l_objRuleFirstParameterDataType) != NullDefault.IntDefault)
                    {
                        // gcReturnDataType holds the raw int data type added by BaseKeywordSearch.
                        // For example, a saved type of 3 and a row value of 5 lead to the
                        // confirmation prompt, while 3 and 3 close the popup at once.
                        if (Converter.CastToInt(l_row.Cells["gcReturnDataType"].Value) != Converter.CastToInt(l_objRuleFirstParameterDataType))
                        {
                            // Data types do not match
                            string l_sErrorMessageKey = "DeletedRulesOnChangeBaseKeywordDataType";
                            // The message key is passed by ref, and its value after the call is
                            // the text the message box shows. The box is opened only if the
                            // combined Result is still a success.
                            l_result = l_result + ServerApplication.Strings.LoadLocalString(ref l_sErrorMessageKey , this, "DeletedRulesOnChangeBaseKeywordDataType");
                            
                            if (l_result.IsSuccess == true)
                            {
                                // The popup stays open while the box is shown. The answer arrives
                                // later through OnConfirmBaseKeywordReturnType, which reads the
                                // grid selection again.
                                l_result = l_result + OpenMessageBox(l_sErrorMessageKey ,
                                                                    CmdShowMessageBox.MessageBoxType.YesNo,
                                                                    OnConfirmBaseKeywordReturnType,
                                                                    CmdShowMessageBox.MessageBoxButton.Btn2);
                            }
                        }
                        else
                        {
                            // Have the same data types, continue and close the popup
                            l_result = l_result + this.CloseModalView(true, false,  l_Grid);
                        }
                    }
                    else
                    {
                        // No data type to compare against, continue and close the popup
                        l_result = l_result + this.CloseModalView(true, false,  l_Grid);
                    }

                  }
            }
            else
            {
                // This is reached only when the grid state is missing, not when no row is
                // selected.
                l_result = l_result + new Result(this, ResultCodesApplet.NOTFOUNDControl , ResultSeverity.Error, "Grid State Not found in OnClickSelectBaseKeyword()");
            }
            return l_result;
        }

        /// <summary>
        /// Call back function called when a warning message box is generated displaying a warning about
        /// deleting rules due to the choosen keyword not having the same return type 
        /// </summary>
        /// <param name="objParam"></param>
        public Result OnConfirmBaseKeywordReturnType(params object[] objParam)
        {
            // Invoked by the message box opened in OnClickSelectBaseKeyword.
            Result l_result = Result.Success;

            // Only a first argument exactly equal to "Yes" closes the popup. Any other answer, or
            // an empty argument array, leaves it open and returns Success.
            if (objParam.Length > 0  && Converter.CastToString(objParam[0]).Equals("Yes") == true)
            {
                Welririx.UI.Web.Controls.GridState l_Grid = GetControlValueContaining(m_GRIDKeyword) as Welririx.UI.Web.Controls.GridState;
                if (l_Grid != null)
                {
                    // The popup is closed with the second flag set to true, unlike the
                    // matching-type path in OnClickSelectBaseKeyword, which passes false.
                    l_result = l_result + this.CloseModalView(true, true, l_Grid);
                }
                else
                {
                    l_result = l_result + new Result(this, ResultCodesApplet.NOTFOUNDControl , ResultSeverity.Error, "Grid State not found in OnConfirmBaseKeywordReturnType()");
                }
            }
                return l_result;
        }


        /// <summary>
        /// This function is called when the Keyword Lookup drop down changed for Type
        /// </summary>
        public Result OnSelectKeywordType()
        {
            // Handles a change of the keyword type dropdown by choosing which user control fills
            // "uccProdFamily".
            Result l_result = Result.Success;
            object l_objKeywordType = GetControlValueContaining(m_KeywordTypeDropDown);
            if (l_objKeywordType != null)
            {
                // The dropdown value is compared as a string against the string form of
                // KewordType.BO.
                if (Converter.CastToString(l_objKeywordType).Equals(Converter.CastToString(KewordType.BO)) == true)
                {
                    // The product family control is swapped in before the two dropdowns are looked
                    // up by name.
                    l_result = l_result + this.SwapView("uccProdFamily", this.PagePath + "/" + m_PRODUCTFAMILYUserControl);
                    DropDownBox l_ddProductFamily = this.FindControl("ddProductFamily") as DropDownBox;
                    DropDownBox l_ddBusinessObject = this.FindControl("ddBusinessObject") as DropDownBox;
                    
                    // Unlike the other NewComponent calls, this one passes no user.
                    IBOKeywordCollection l_BOKeywordCollection = this.NewComponent(m_BOKEYWORDSMoniker) as IBOKeywordCollection;
                    if (l_BOKeywordCollection != null)
                    {
                        // The limit is set to 0 before the unfiltered Load below, which fetches BO
                        // keywords across all product families.
                        l_BOKeywordCollection.MaxCollectionRecords = 0;
                        l_result = l_result + l_BOKeywordCollection.Load();
                        if (l_result.IsSuccess)
                        {
                            if (l_BOKeywordCollection.Count > 0)
                            {
                                // The first record's product family decides which business objects
                                // fill the second dropdown. For example, records (A,x), (A,y) and
                                // (B,z) add A and B as families and x and y as business objects.
                                string l_sPreviousProductFamily = (l_BOKeywordCollection[0] as IBOKeyword).ProductFamily;
                                foreach (IBOKeyword l_BO in l_BOKeywordCollection)
                                {
                                    bool l_bProdFamilyExist = false;
                                    // A family is added only if no existing item has the same
                                    // text. Items already in the dropdown from an earlier fill
                                    // also count as duplicates.
                                    for (int i = 0; i < l_ddProductFamily.Items.Count; i++)
                                    {
                                        if (l_ddProductFamily.Items[i].Text == l_BO.ProductFamily)
                                        {
                                            l_bProdFamilyExist = true;
                                            break;
                                        }
                                    }

                                    if (!l_bProdFamilyExist)
                                    {
                                        // Text and value are both the product family name.
                                        l_ddProductFamily.Items.Add(new DropDownItem(l_BO.ProductFamily, l_BO.ProductFamily, ""));
                                    }
                                    bool l_bBOExist = false;
                                    for (int i = 0; i < l_ddBusinessObject.Items.Count; i++)
                                    {
                                        // A business object counts as present only for records of
                                        // the first family. For records of other families, the add
                                        // below is skipped anyway.
                                        if (l_ddBusinessObject.Items[i].Text == l_BO.BusinessObject && l_BO.ProductFamily.Equals(l_sPreviousProductFamily))
                                        {
                                            l_bBOExist = true;
                                            break;
                                        }
                                    }
                                    if (!l_bBOExist && l_BO.ProductFamily.Equals(l_sPreviousProductFamily))
                                    {
                                        // Business objects are added with the name as both text
                                        // and value, once per distinct name within the chosen
                                        // family.
                                        l_ddBusinessObject.Items.Add(new DropDownItem(l_BO.BusinessObject, l_BO.BusinessObject, ""));
                                    }
                                }
                            }
                        }
                        else
                        {
                            l_result = l_result + new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "BOKeywordCollection Load FAILED in OnSelectKeywordType()");
                        }
                    }    
                    else
                    {
                        l_result = l_result + new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "BOKeywordCollection is NULL in OnSelectKeywordType()");
                    }
                }
                else
                {
                    l_result = l_result + this.SwapView("uccProdFamily", this.PagePath + "/" + m_DERIVEDKEYWORDBLANKUserControl);
                }
            }
            else
            {
                 l_result = l_result + new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "Unable to get the value from Keyword type drop down in OnSelectKeywordType()");
            }
            
            return l_result;
        }

        /// <summary>
        /// Function is called when there is a change in ddProductFamily on Keyword Lookup Applet
        /// </summary>
        public Result OnSelectProductFamily()
        {
            Result l_result = Result.Success;

            // The selected family is read before SwapView reloads the control, so the choice
            // survives the refill. The control name is decorated here but not in the FindControl
            // calls below.
            string l_strProdFamily = base.GetControlValueContaining(this.GetDecoratedName("ddProductFamily")).ToString();
            // The product family control is swapped in again and both dropdowns are refilled from
            // a fresh unfiltered load.
            l_result = l_result + this.SwapView("uccProdFamily", this.PagePath + "/" + m_PRODUCTFAMILYUserControl);
            
            if (l_result.IsSuccess)
            {
                DropDownBox l_ddProductFamily = this.FindControl("ddProductFamily") as DropDownBox;
                DropDownBox l_ddBusinessObject = this.FindControl("ddBusinessObject") as DropDownBox;

                IBOKeywordCollection l_BOKeywordCollection = this.NewComponent(m_BOKEYWORDSMoniker) as IBOKeywordCollection;
                if (l_BOKeywordCollection != null)
                {
                    // Same unfiltered load as in OnSelectKeywordType.
                    l_BOKeywordCollection.MaxCollectionRecords = 0;
                    l_result = l_result + l_BOKeywordCollection.Load();
                    if (l_result.IsSuccess)
                    {
                        if (l_BOKeywordCollection.Count > 0)
                        {
                            foreach (IBOKeyword l_BO in l_BOKeywordCollection)
                            {
                                bool l_bProdFamilyExist = false;
                                for (int i = 0; i < l_ddProductFamily.Items.Count; i++)
                                {
                                    if (l_ddProductFamily.Items[i].Text == l_BO.ProductFamily)
                                    {
                                       l_bProdFamilyExist = true;
                                       break;
                                    }
                                }

                                if (!l_bProdFamilyExist)
                                {
                                    l_ddProductFamily.Items.Add(new DropDownItem(l_BO.ProductFamily, l_BO.ProductFamily, ""));
                                }
                                bool l_bBOExist = false;
                                for (int i = 0; i < l_ddBusinessObject.Items.Count; i++)
                                {
                                    // Business objects are limited to the family read at 355, not
                                    // the first record's family.
                                    if (l_ddBusinessObject.Items[i].Text == l_BO.BusinessObject && l_BO.ProductFamily.Equals(l_strProdFamily))
                                    {
                                        l_bBOExist = true;
                                        break;
                                    }
                                }
                                if(!l_bBOExist && l_BO.ProductFamily.Equals(l_strProdFamily))
                                {
                                   l_ddBusinessObject.Items.Add(new DropDownItem(l_BO.BusinessObject, l_BO.BusinessObject, ""));
                                }
                                // The family read before the swap is selected again after each
                                // record is processed. When the collection is empty, no selection
                                // is set.
                                l_ddProductFamily.SelectedText = l_strProdFamily;
                            }
                        }
                    }
                    else
                    {
                        l_result = l_result + new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "BOKeywordCollection Load FAILED in OnSelectProductFamily()");
                    }
                }
                else
                {
                    l_result = l_result + new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "BOKeywordCollection is NULL in OnSelectProductFamily()");
                }
            }
            return l_result;
        }

        /// <summary>
        /// Builds the search filters from the popup's controls, queries the keyword setups and
        /// loads the reshaped rows into the grid.
        /// </summary>
        private Result BaseKeywordSearch()
        {
            Result l_result = Result.Success;

            // Every filter added to this collection goes into the single GetKeywords query.
            DBOperativeCollection l_dbOpColln = new DBOperativeCollection();
            object l_objKeywordName = GetControlValueContaining(m_KEYWORDEditBox);
            object l_objSelectedKeywordType = GetControlValueContaining(m_KeywordTypeDropDown);
            // The return data type dropdown is read by its literal name.
            object l_objSelectedReturnDataType = GetControlValueContaining("ddReturnDataType");

            // A name filter is added only when the trimmed text is not the default string. The
            // untrimmed text is what goes into the LIKE comparison.
            if (l_objKeywordName != null && Converter.CastToString(l_objKeywordName).Trim() != NullDefault.StringDefault)
            {
                l_dbOpColln.Add(new IDOperativeByCommonID(m_PRODUCTFAMILY, "KeywordSetup.Name", ComparisonOperator.LIKE, Converter.CastToString(l_objKeywordName)));
            }

            // "None" means no return type filter. Any other value is parsed as a KeywordDataType
            // name, and Enum.Parse throws if the name is not defined.
            if (l_objSelectedReturnDataType != null && Converter.CastToString(l_objSelectedReturnDataType) != "None")
            {
                l_dbOpColln.Add(new IDOperativeByCommonID(m_PRODUCTFAMILY, "KeywordSetup.DataType", ComparisonOperator.EQUALS, (int)System.Enum.Parse(typeof(KeywordDataType), Converter.CastToString(l_objSelectedReturnDataType))));
            }

            // "None" means no type filter. Other values are parsed as KewordType names in the same
            // way.
            if (l_objSelectedKeywordType != null && Converter.CastToString(l_objSelectedKeywordType) != "None")
            {
                l_dbOpColln.Add(new IDOperativeByCommonID(m_PRODUCTFAMILY, "KeywordSetup.Type", ComparisonOperator.EQUALS, (int)System.Enum.Parse(typeof(KewordType), Converter.CastToString(l_objSelectedKeywordType))));
            }

            // Retrieve the Keyword Keys for associated business objects.
            if (l_objSelectedKeywordType != null)
            {
                // The list is created here and then replaced by GetBOKeyword's out parameter.
                ArrayList l_arKeywordKey;
                l_arKeywordKey = new ArrayList();
                // For the BO type this returns the keys matching the chosen family and business
                // object. For any other type it returns an empty list.
                l_result = l_result + this.GetBOKeyword(l_objSelectedKeywordType, out l_arKeywordKey);

                if (l_arKeywordKey.Count > 0)
                {
                    // Results are limited to the keyword keys linked to the chosen business
                    // object.
                    l_dbOpColln.Add(new IDOperativeByCommonID(m_PRODUCTFAMILY, "KeywordSetup.KeywordKey", ComparisonOperator.IN, l_arKeywordKey));
                }
                else if ((int)System.Enum.Parse(typeof(KewordType), Converter.CastToString(l_objSelectedKeywordType)) == (int)KewordType.BO)
                {
                    // Return no keywords for this combination.
                    l_dbOpColln.Add(new IDOperativeByCommonID(m_PRODUCTFAMILY, "KeywordSetup.KeywordKey", ComparisonOperator.EQUALS, 1));  
                }
            }

            /* Exclude single value keywords */
            l_dbOpColln.Add(new IDOperativeByCommonID(m_PRODUCTFAMILY, "KeywordSetup.DataType", ComparisonOperator.NOT_EQUAL, KeywordDataType.SingleValue));

            // GetKeywords fills this DataSet by ref, and only its first table is read.
            DataSet l_ds = new DataSet();
            IKeywordSetupCollection l_KeywordCollection = this.NewComponent(m_KEYWORDSMoniker) as IKeywordSetupCollection;
            if (l_KeywordCollection != null)
            {
                // The search runs only if the component is created, and its Result is added to any
                // errors from GetBOKeyword.
                l_result = l_result + l_KeywordCollection.GetKeywords(l_dbOpColln, ref l_ds);
                if (l_result.IsSuccess)
                {
                    DataTable l_dTableKeywords = new DataTable();
                    // The target table is given the grid column layout before any rows are added.
                    CreateDataTableKeywordSchema(l_dTableKeywords);

                    try
                    {
                        // Any exception while reading the rows is caught and recorded as
                        // FAILEDOperation with its message, and the grid is then not loaded.
                        foreach (DataRow l_Row in l_ds.Tables[0].Rows)
                        {
                            // Both ints are turned into enum names for display. Enum.GetName
                            // returns null for a value that is not defined.
                            int l_intKeywordDataType = Converter.CastToInt(l_Row["DataType"]);
                            int l_intKeywordType = Converter.CastToInt(l_Row["Type"]);

                            l_dTableKeywords.Rows.Add(new object[]
                                {
                                    l_Row["KeywordKey"],
                                    System.Enum.GetName(typeof(KeywordDataType), l_intKeywordDataType),
                                    l_Row["Name"],
                                    System.Enum.GetName(typeof(KewordType), l_intKeywordType),
                                    l_Row["Comments"],
                                    l_intKeywordDataType
                                });
                        }
                        // Marks the added rows as unchanged before they are handed to the grid.
                        l_dTableKeywords.AcceptChanges();
                    }
                    catch (Exception l_excep)
                    {
                        l_result = l_result + new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, Converter.CastToString(l_excep.Message));
                    }

                    // The grid is loaded only when every earlier step succeeded, including
                    // GetBOKeyword and the row copy.
                    if (l_result.IsSuccess)
                    {
                        l_result = l_result + LoadDataGrid(ref l_dTableKeywords);
                    }
                }
                else
                {
                    l_result = l_result + new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "Load Failed on KeywordCollection in BasedKeywordSearch()");
                }
            }
            else
            {
                l_result = l_result + new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "KeywordCollection NULL in BasedKeywordSearch()");
            }
            return l_result;
        }

        /// <summary>
        /// Defines the grid's columns. Their order must match the object arrays added in
        /// BaseKeywordSearch: key, data type name, name, type name, comments and int data type.
        /// gcReturnDataType is read by OnClickSelectBaseKeyword.
        /// </summary>
        private void CreateDataTableKeywordSchema(DataTable p_dTableKeywords)
        {
            p_dTableKeywords.Columns.Add(new DataColumn("gcKeywordKey", typeof(int)));
            p_dTableKeywords.Columns.Add(new DataColumn("gcDatatype", typeof(string)));
            p_dTableKeywords.Columns.Add(new DataColumn("gcKeyword", typeof(string)));
            p_dTableKeywords.Columns.Add(new DataColumn("gcType", typeof(string)));
            p_dTableKeywords.Columns.Add(new DataColumn("gcComments", typeof(string)));
            p_dTableKeywords.Columns.Add(new DataColumn("gcReturnDataType", typeof(int)));
        }

        /// <summary>
        /// Always assigns the out list. The list stays empty unless the type is BO and the filtered
        /// load finds records.
        /// </summary>
        private Result GetBOKeyword(object p_objKeywordType, out ArrayList p_arrKeywordKey)
        {
            Result l_result = Result.Success;
            ArrayList l_arKeywordKeys = new ArrayList();

            // The type is compared by parsing its string into KewordType, so a name that is not
            // defined throws here.
            if ((int)System.Enum.Parse(typeof(KewordType), Converter.CastToString(p_objKeywordType)) == (int)KewordType.BO)
            {
                IBOKeywordCollection l_BOKeywordCollection = this.NewComponent(m_BOKEYWORDSMoniker) as IBOKeywordCollection;

                if (l_BOKeywordCollection != null)
                {
                    DBOperativeCollection l_dbOpColln = new DBOperativeCollection();
                    object l_objProductFamily = GetControlValueContaining("ddProductFamily");
                    object l_objBO = GetControlValueContaining("ddBusinessObject");
                    // Both the family and the business object values are needed. If either is
                    // missing, an error is added and the load below is skipped.
                    if (l_objProductFamily != null && l_objBO != null)
                    {

                        l_dbOpColln.Add(new IDOperativeByCommonID(m_PRODUCTFAMILY, "BOKeyword.ProductFamily", ComparisonOperator.EQUALS, Converter.CastToString(l_objProductFamily)));
                        l_dbOpColln.Add(new IDOperativeByCommonID(m_PRODUCTFAMILY, "BOKeyword.BusinessObject", ComparisonOperator.EQUALS, Converter.CastToString(l_objBO)));
                    }
                    else
                    {
                        l_result = l_result + new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "Unable to get the value from ddProductFamily and ddBusinessObject in GetBOKeyword.");
                    }
              
                    if (l_result.IsSuccess)
                    {
                        // Loads only the BO keywords that match both the product family and the
                        // business object.
                        l_result = l_result + l_BOKeywordCollection.Load(l_dbOpColln);
                    }
                    if (l_result.IsSuccess)
                    {
                        // A no-data result leaves the list empty. For the BO type,
                        // BaseKeywordSearch then adds its fallback key filter.
                        if (!l_result.IsNoDataFound)
                        {
                            foreach (IBOKeyword l_BO in l_BOKeywordCollection)
                            {
                                // Collects the keyword key of each BO keyword's linked keyword.
                                l_arKeywordKeys.Add(l_BO.Keyword.KeywordKey);
                            }
                        }
                    }
                    else
                    {
                        l_result = l_result + new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "Unable to Load the Keyword Collection in GetBOKeyword()");
                    }
                }
                else
                {
                    l_result = l_result + new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "BOKeywordCollection is null in GetBOKeyword()");
                }
            }
            // The list is returned even after an error, so the caller's Count check is always
            // valid.
            p_arrKeywordKey = l_arKeywordKeys;
            return l_result;
        }

        /// <summary>
        /// Loads the keyword table either into the live grid control or into its grid state.
        /// </summary>
        private Result LoadDataGrid(ref DataTable p_dTableKeywords)
        {
            Result l_result = Result.Success;
            
            // When the rendered Grid control is found, the rows are added to it with AddData, and
            // ClearData is not called first.
            Grid l_Grid = this.FindControl(m_GRIDKeyword) as Grid;

            if (l_Grid != null)
            {
                l_Grid.AddData(p_dTableKeywords,false);
            }
            else
            {
                // When no control is found, the stored grid state is used instead.
                Welririx.UI.Web.Controls.GridState l_GridState = GetControlValueContaining(m_GRIDKeyword) as Welririx.UI.Web.Controls.GridState;
                
                if (l_GridState != null)
                {
                    // The grid state is cleared before the new rows are added, so each search
                    // replaces the earlier results.
                    l_GridState.ClearData();
                    l_GridState.AddData(p_dTableKeywords, false);
                }
                else
                {
                    l_result = l_result + new Result(this, ResultCodesApplet.NOTFOUNDControl , ResultSeverity.Error, "m_GRIDKeyword grid state is not found in LoadDataGrid.");
                }
            }
            return l_result ;
        }
    }
}
