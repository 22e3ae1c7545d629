/*
 * Drives the agency keyword and derived keyword rule screens of the keyword management applet. It
 * shows an agency keyword read-only or for editing, deletes it, picks a base keyword, and adds,
 * edits, searches, selects and deletes derived keyword rules. Every method threads a Result
 * through its steps with +=, and most later steps run only while that Result is still a success,
 * so the first failure stops the screen changes that follow. The methods share components fetched
 * by id from CompList, along with applet state values such as the derived rule DataTable, the
 * operation mode and the modified rule id. The rule flow opens the rule selection page through
 * OnClickAddRule or OnClickEditRule. OnClickRuleSearch and OnSelectRule then fill its grids, and
 * the modified rule id decides whether OnSelectRule rebuilds the parameter grid.
 */
#region " Using Namespace "
using System;
using System.Data;
using System.Web.UI.WebControls;

using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

using Welririx.Core.Business;

#endregion

namespace Welririx.Core.DataOutput
{
    public partial class ManageKeywordAndRuleApplet : ChildVisualApplet
    {
        #region Local Methods

        #region Clear Right Page

        /// <summary>
        /// This method will display the BOKeyword object
        /// </summary>
        /// <remarks>This method display the BOKeywordObject</remarks>
        /// <param name="p_objAgencyKeyword">IAgencyKeyword object</param>
        /// <returns>Return a Result object indicating success or failure</returns>          
        private Result DisplayAgencyKeywordInformationPage(IAgencyKeyword p_objAgencyKeyword)
        {
            // Shows an agency keyword without editing. It loads the same ModifyAgencyKeyword.ascx
            // view as the editing page, but it does not enable the comment control, it reverses
            // the button states and it saves no operation mode.
            Result objResult = Result.Success;

            // The right page view is swapped in first. The comment view and every later step run
            // only if this swap succeeded, because each step checks IsSuccess on the running
            // Result.
            objResult += this.SwapView(m_RIGHTPAGEUcc, this.PagePath + "/ModifyAgencyKeyword.ascx");

            if (objResult.IsSuccess)
                objResult += this.SwapView(GetDecoratedName(m_COMMENTUcc), this.PagePath + "/AgencyKeywordComment.ascx");


            if (objResult.IsSuccess)
            {
                // Save and Cancel get true and Search gets false, the reverse of
                // DisplayModifyAgencyKeywordPage, so the two pages keep opposite button states.
                objResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_SAVEButton, true);
                objResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_CANCELButton, true);
                objResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, false);
            }

            if (objResult.IsSuccess)
            {
                // The heading is bold markup of the form ProductFamily.AgencyObject; for a family
                // "F" and an object "O" the label shows <b>F.O</b>.
                string strHeading = "<b>" + p_objAgencyKeyword.ProductFamily + "." + p_objAgencyKeyword.AgencyObject + "</b>";

                objResult += DisplayLabelText(strHeading, m_HEADINGLabel);
            }

            if (objResult.IsSuccess)
            {
                // The column names must match the grid's column ids. Their order must match the
                // argument order of Rows.Add below, because Rows.Add fills columns by position.
                DataTable dtKeyword = new DataTable();

                dtKeyword.Columns.Add(new DataColumn("gcKeywordKey", typeof(int)));
                dtKeyword.Columns.Add(new DataColumn("gcKeywordName", typeof(string)));
                dtKeyword.Columns.Add(new DataColumn("gcUsage", typeof(string)));
                       dtKeyword.Columns.Add(new DataColumn("gcComments", typeof(string)));

                // Each rule that uses this agency keyword's keyword as a derived keyword parameter
                // yields one row describing its derived keyword, so three such rules give three
                // rows and an empty collection gives an empty grid.
                IDerivedKeywordRuleCollection colDerivedKeywordRule = p_objAgencyKeyword.Keyword.UseAsDerivedKeywordParameter;

                foreach (IDerivedKeywordRule objDerivedKeywordRule in colDerivedKeywordRule)
                {
                    dtKeyword.Rows.Add(objDerivedKeywordRule.DerivedKeyword.DerivedKeywordKey,
                                       objDerivedKeywordRule.DerivedKeyword.Keyword.Name,
                                       objDerivedKeywordRule.DerivedKeyword.Usage,                                     
                                       objDerivedKeywordRule.DerivedKeyword.Keyword.Comments);
                }

                // The table is handed to the grid only after it is fully built. The cast assumes
                // the control under m_DERIVEDKEYWORDGrid is a Grid.
                if (objResult.IsSuccess)
                    (FindControl(m_DERIVEDKEYWORDGrid) as Grid).AddData(dtKeyword);
            }

            if (objResult.IsSuccess)
            {
                // After the read-only page is shown, the stored node id is reset to
                // NullDefault.StringDefault.
                this.SaveStateValue(m_SVNodeId, NullDefault.StringDefault);
            }

            return objResult;
        }

        #endregion

        #region Display Right Page

        /// <summary>
        /// This method will display the BOKeyword object
        /// </summary>
        /// <remarks>This method display the BOKeywordObject</remarks>
        /// <param name="p_sPropertyNodeId">node id of the selected agency keyword</param>
        /// <returns>Return a Result object indicating success or failure</returns>          
        private Result DisplayModifyAgencyKeywordPage(string p_sPropertyNodeId)
        {
            // Loads the agency keyword named by a tree node id and shows it for editing. When
            // LoadByKey reports no data found, nothing on the page changes and the Result is
            // returned as it stands.
            Result objResult = Result.Success;

            IAgencyKeyword objAgencyKeyword = CompList.GetByID(m_AGENCYKEYWORD) as IAgencyKeyword;

            if (objAgencyKeyword != null)
            {
                // The node id is split on the delimiter kept in state, and its second segment is
                // the key; Convert.ToChar needs that state value to be a single character. For
                // node id "A|42" with delimiter '|', the key is 42.
                objAgencyKeyword.AgencyKeywordKey = Converter.CastToInt(p_sPropertyNodeId.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[1]);

                // LoadByKey uses the AgencyKeywordKey just set on the shared component, so the key
                // must be assigned before this call.
                objResult += objAgencyKeyword.LoadByKey();

                if (objResult.IsSuccess)
                {
                    // IsNoDataFound is checked inside the IsSuccess branch, so the code treats a
                    // load that finds nothing as a success that shows nothing.
                    if (!objResult.IsNoDataFound)
                    {
                        // Both views are swapped before IsSuccess is checked, so a failure in the
                        // first swap still lets the second one run, and the Result carries both
                        // outcomes.
                        objResult += this.SwapView(m_RIGHTPAGEUcc, this.PagePath + "/ModifyAgencyKeyword.ascx");

                        objResult += this.SwapView(GetDecoratedName(m_COMMENTUcc), this.PagePath + "/AgencyKeywordComment.ascx");                        

                        if (objResult.IsSuccess)
                        {
                            // The comment editor is enabled only on this editing page. A missing
                            // control becomes an error Result that stops the button, heading and
                            // grid steps.
                            HTMLComments htmlComments = FindControl(m_HTMLComments) as HTMLComments;

                            if (htmlComments != null)
                                htmlComments.Enabled = true;
                            else
                                objResult += new Result(this, (long)ResourceKeys.NullAppMetaObject,
                                                        ResultSeverity.Error,
                                                        "Unable to get AgencyKeywordComment.ascx htmlcomment control in DisplayModifyAgencyKeywordPage(). ");

                        }

                        if (objResult.IsSuccess)
                        {
                            // Save and Cancel get false and Search gets true, the opposite of the
                            // read-only page.
                            objResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_SAVEButton, false);
                            objResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_CANCELButton, false);
                            objResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, true);
                        }

                        if (objResult.IsSuccess)
                        {
                            string strHeading = "<b>" + objAgencyKeyword.ProductFamily + "." + objAgencyKeyword.AgencyObject + "</b>";

                            objResult += DisplayLabelText(strHeading, m_HEADINGLabel);
                        }                       

                        if (objResult.IsSuccess)
                        {
                            // Builds the same four-column derived keyword table as
                            // DisplayAgencyKeywordInformationPage, with one row per rule that uses
                            // this keyword as a derived keyword parameter.
                            DataTable dtKeyword = new DataTable();

                            dtKeyword.Columns.Add(new DataColumn("gcKeywordKey", typeof(int)));
                            dtKeyword.Columns.Add(new DataColumn("gcKeywordName", typeof(string)));
                            dtKeyword.Columns.Add(new DataColumn("gcUsage", typeof(string)));
                            dtKeyword.Columns.Add(new DataColumn("gcComments", typeof(string)));

                            IDerivedKeywordRuleCollection colDerivedKeywordRule = objAgencyKeyword.Keyword.UseAsDerivedKeywordParameter;

                            foreach (IDerivedKeywordRule objDerivedKeywordRule in colDerivedKeywordRule)
                            {
                                dtKeyword.Rows.Add(objDerivedKeywordRule.DerivedKeyword.DerivedKeywordKey,
                                                   objDerivedKeywordRule.DerivedKeyword.Keyword.Name,
                                                   objDerivedKeywordRule.DerivedKeyword.Usage,                                                  
                                                   objDerivedKeywordRule.DerivedKeyword.Keyword.Comments);
                            }

                            if (objResult.IsSuccess)
                                (FindControl(m_DERIVEDKEYWORDGrid) as Grid).AddData(dtKeyword);
                        }


                        // Set the state for Save
                        if (objResult.IsSuccess)
                            this.SaveStateValue(m_SVOperationMode, "Modify");
                    }

                }
                else
                    objResult += new Result(this, (long)ResourceKeys.AgencyKeywordLoadFailed,
                                            ResultSeverity.Error,
                                            "Unable to load BOKeyword Object in DisplayModifyKeywordPage()");
            }
            else
            {
                // Reached when CompList holds nothing under m_AGENCYKEYWORD or holds something
                // that is not an IAgencyKeyword, since the as cast yields null in both cases.
                objResult += new Result(this, (long)ResourceKeys.AgencyKeywordNull,
                                           ResultSeverity.Error,
                                           "Unable to get reference of BOKeyword object in DisplayModifyKeywordPage.");
            }


            return objResult;
        }

        #endregion

        #region Delete Keywords
    
        /// <summary>
        /// This method will call when the Delete button is clicked and the BOKeyword that is 
        /// selected will be deleted
        /// </summary>
        /// <remarks>This method Delete the BOKeyword</remarks>
        /// <returns>Return a Result object indicating success or failure</returns>    
        private Result DeleteAgencyKeyword()
        {
            // Deletes the agency keyword selected in the keyword tree unless its keyword is still
            // used as a derived keyword parameter. It then reloads the tree for the keyword's
            // product family and agency object.
            Result objResult = Result.Success;

            string strNodeId = NullDefault.StringDefault;
            // These two values stay at NullDefault.StringDefault when no data is found, and the
            // tree is then reloaded with those defaults.
            string sProductFamily = NullDefault.StringDefault;
            string sAgencyObject = NullDefault.StringDefault;

            // A failure to read the selected node skips every later step, and that Result is
            // returned directly.
            objResult += GetSelectedNodeId(m_KEYWORDTree, out strNodeId);

            if (objResult.IsSuccess)
            {
                IAgencyKeyword objAgencyKeyword = CompList.GetByID(m_AGENCYKEYWORD) as IAgencyKeyword; ;

                if (objAgencyKeyword != null)
                {
                    // The shared component is cleared before the key is set, so fields from an
                    // earlier load do not mix with the one about to be loaded.
                    objResult += objAgencyKeyword.Clear();

                    if (objResult.IsSuccess)
                    {
                        // The key comes from the second segment of the node id split on the state
                        // delimiter, the same way as in DisplayModifyAgencyKeywordPage.
                        objAgencyKeyword.AgencyKeywordKey = Converter.CastToInt(strNodeId.Split(Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)))[1]);

                        objResult += objAgencyKeyword.LoadByKey();

                        if (objResult.IsSuccess)
                        {
                            if (!objResult.IsNoDataFound)
                            {
                                // Family and object are captured before removal and before the
                                // final Clear, because ReloadAgencyKeywordTree needs them after
                                // the component has been emptied.
                                sProductFamily = objAgencyKeyword.ProductFamily;
                                sAgencyObject = objAgencyKeyword.AgencyObject;

                                // When one or more derived keyword rules use this keyword as a
                                // parameter, a message is shown and the keyword is not removed.
                                // The method still goes on to clear the component and reload the
                                // tree whenever DisplayMessage leaves the Result a success.
                                if (objAgencyKeyword.Keyword.UseAsDerivedKeywordParameter.Count > 0)
                                {
                                    objResult += DisplayMessage("HasDerivedKeyword");
                                }
                                else
                                {
                                    objResult += objAgencyKeyword.RemoveAgencyKeyword();
                                }
                            }
                        }
                        else
                            objResult += new Result(this, (long)ResourceKeys.AgencyKeywordLoadFailed,
                                                    ResultSeverity.Error,
                                                    "Unable to load AgencyKeyword object in DeleteAgencyKeyword.");
                    }


                    if (objResult.IsSuccess)
                    {
                        // The component is cleared again after the removal or the blocked attempt,
                        // and the tree is reloaded only if that clear succeeded.
                        objResult += objAgencyKeyword.Clear();

                        if (objResult.IsSuccess)
                        {
                            objResult += ReloadAgencyKeywordTree(sProductFamily, sAgencyObject);
                        }
                    }

                }
                else
                {
                    objResult += new Result(this, (long)ResourceKeys.AgencyKeywordNull,
                                           ResultSeverity.Error,
                                           "Unable to get reference of BOKeyword object in DeleteBOKeyword.");
                }
            }

            return objResult;
        }

        #endregion

        #region OnClick Methods

        /// <summary>
        /// This method will call when the Add button is clicked and the BOKeyword that is 
        /// selected will be added for the selected category
        /// </summary>
        /// <remarks>This method Add the BOKeyword</remarks>
        /// <returns>Return a Result object indicating success or failure</returns>    
        public Result OnClickAddDerivedKeywords()
        {
            // Records "Create Derived Keyword" as the current mode before
            // CheckForOperationModeChange runs, so that call runs with the new mode already in
            // state.
            Result objResult = Result.Success;

            this.SaveStateValue(m_SVCurrentMode, "Create Derived Keyword");

            objResult += CheckForOperationModeChange();

            return objResult;
        }

        #endregion

        #region " Other Search Methods "

        public Result OnBaseKeywordPopup()
        {
            // Opens the base keyword lookup child applet with two values: the text typed in
            // ebBaseKeyword and the first parameter data type of the first derived rule.
            // OnBaseKeywordPopupClose receives the selection.
            Result nrResult = Result.Success;
            string sBaseKeyword = NullDefault.StringDefault;

            object objBaseKeywordCtrl = GetControlValueContaining("ebBaseKeyword");

            if (objBaseKeywordCtrl != null)
            {
                sBaseKeyword = Converter.CastToString(objBaseKeywordCtrl);
            }

            object objDerivedRule = GetStateValue(m_SVDTDerivedRule);
            // Stays NullDefault.IntDefault when state holds no derived rule table or the table has
            // no rows, and the lookup then receives that default.
            int p_iSelectedRuleDataType = NullDefault.IntDefault;
            if (objDerivedRule != null)
            {
                DataTable dtDerivedRule = (DataTable)objDerivedRule;
                if (dtDerivedRule.Rows.Count > NullDefault.IntDefault)
                {
                    // Only row 0 is read, the first rule in the table. Its first parameter data
                    // type is the same value that OnChangeBaseKeyword checks the base keyword
                    // against.
                    p_iSelectedRuleDataType = Converter.CastToInt(dtDerivedRule.Rows[0]["gcDerivedKeywordRuleFirstParamDataType"]);
                }
            }

            // The callback is bound as an EventDelegate, so the lookup's result comes back later
            // through OnBaseKeywordPopupClose rather than as this call's return value.
            nrResult += CallChildApplet(m_LOOKUPBASEKEYWORDApplet,
                                        new EventDelegate(OnBaseKeywordPopupClose),
                                        new object[] { sBaseKeyword, p_iSelectedRuleDataType });

            return nrResult;
        }

        public Result OnBaseKeywordPopupClose(params object[] p_objSelectedBaseKeyword)
        {
            // Handles the lookup's return. The array is read as a bool at index 0, telling whether
            // the change button was used, and a GridState at index 1, holding the lookup grid's
            // selection. With no selected rows, nothing changes and success is returned.
            Result nrResut = Result.Success;

            if (p_objSelectedBaseKeyword != null && p_objSelectedBaseKeyword.Length > NullDefault.IntDefault)
            {
                GridState gsReturn = (GridState)p_objSelectedBaseKeyword[1];
                if (gsReturn.SelectedRows.Count > NullDefault.IntDefault)
                {
                    // Only the first selected row is used, and its gcKeywordKey and gcKeyword
                    // cells give the keyword's key and name.
                    GridState.GridRow grGridRow = gsReturn.SelectedRows[0];
                    int iKeywordKey = Converter.CastToInt(grGridRow.Cells["gcKeywordKey"].Value);
                    object objKeywordName = grGridRow.Cells["gcKeyword"].Value;
                    string sKeywordName = NullDefault.StringDefault;
                    if (objKeywordName != null)
                    {
                        sKeywordName = Converter.CastToString(objKeywordName);
                    }
                    else
                    {
                        // A null name is an error, so SetBaseKeywordRuleValues and the text box
                        // update below are both skipped.
                        nrResut += new Result(this, (long)ResourceKeys.ManageKeywordRuleNullAppControlValue,
                                            ResultSeverity.Error,
                                           "BaseKeyword Grid's gcKeyword column value is null in OnBaseKeywordPopupClose.");
                    }
                    if (nrResut.IsSuccess)
                    {
                        bool bIsChangeButtonUsed = (bool)p_objSelectedBaseKeyword[0];
                        // The rule values are set before the text box is filled, and the text box
                        // is filled only when that step succeeded, so the shown name and the rule
                        // values stay in step.
                        nrResut += SetBaseKeywordRuleValues(iKeywordKey, sKeywordName, bIsChangeButtonUsed);
                    }

                    if (nrResut.IsSuccess)
                    {
                        nrResut += SetControlValueContaining("ebBaseKeyword", sKeywordName);
                    }

                }
            }

            return nrResut;
        }

        public Result OnChangeBaseKeyword()
        {
            // Handles a typed base keyword name by looking the keyword up by name. It applies the
            // keyword to the rules only when no rule is chosen yet or when the keyword's data type
            // matches the first rule's first parameter data type.
            Result nrResult = Result.Success;

            // The popup flag is reset on every change, so a mismatch recorded by an earlier change
            // does not carry over. It is set to true again below only when the new keyword's type
            // differs.
            this.SaveStateValue(m_SVIsMsgPopUpOnChange, false);

            object objBaseKeyword = GetControlValueContaining("ebBaseKeyword");

            if (objBaseKeyword != null)
            {
                // When the trimmed text equals NullDefault.StringDefault, no lookup is made and
                // success is returned with the flag left false.
                if (Converter.CastToString(objBaseKeyword).Trim() != NullDefault.StringDefault)
                {
                    IKeywordSetup objKeyword = CompList.GetByID(m_KEYWORD) as IKeywordSetup;

                    if (objKeyword != null)
                    {
                        // The shared keyword component is loaded by its Name, so the trimmed text
                        // is the lookup key. A name with no match gives IsNoDataFound, and nothing
                        // is applied.
                        objKeyword.Name = Converter.CastToString(objBaseKeyword).Trim();

                        nrResult += objKeyword.LoadByID();
                        if (nrResult.IsSuccess)
                        {
                            if (!nrResult.IsNoDataFound)
                            {
                                // The rule data type is read as in OnBaseKeywordPopup: the first
                                // parameter data type of row 0 of the derived rule table in state,
                                // or NullDefault.IntDefault when there is none.
                                int iDatatypeOfSelectedRule = NullDefault.IntDefault;
                                object objDerivedRule = GetStateValue(m_SVDTDerivedRule);
                                if (objDerivedRule != null)
                                {
                                    DataTable dtDerivedRule = (DataTable)objDerivedRule;
                                    if (dtDerivedRule.Rows.Count > NullDefault.IntDefault)
                                    {
                                        iDatatypeOfSelectedRule = Converter.CastToInt(dtDerivedRule.Rows[0]["gcDerivedKeywordRuleFirstParamDataType"]);
                                    }
                                }
                                string sBaseKeywordName = objKeyword.Name;
                                int iBaseKeywordKey = objKeyword.KeywordKey;
                                // With no rule chosen, the keyword is applied whatever its type;
                                // otherwise the types must match. If the first rule's first
                                // parameter type is 2, a keyword of type 2 is applied, while a
                                // keyword of type 5 only sets the flag.
                                if (iDatatypeOfSelectedRule == NullDefault.IntDefault)
                                {
                                    nrResult += SetBaseKeywordRuleValues(iBaseKeywordKey, sBaseKeywordName, false);
                                }
                                else
                                {
                                    // The keyword's DataType enum is cast to int so it can be
                                    // compared with the integer stored in the derived rule table.
                                    if (iDatatypeOfSelectedRule != (int)objKeyword.DataType)
                                    {
                                        this.SaveStateValue(m_SVIsMsgPopUpOnChange, true);
                                    }
                                    else
                                    {
                                        nrResult += SetBaseKeywordRuleValues(iBaseKeywordKey, sBaseKeywordName, false);
                                    }
                                }
                            }
                        }
                        else
                            nrResult += new Result(this, (long)ResourceKeys.ManageKeywordRuleLoadFailed,
                                                   ResultSeverity.Error,
                                                   "Keyword object load FAILED in OnChangeBaseKeyword.");

                    }
                    else
                    {
                        nrResult += new Result(this, (long)ResourceKeys.ManageKeywordRuleNullAppComponent,
                                               ResultSeverity.Error,
                                               "Keyword object is NULL in OnChangeBaseKeyword.");
                    }
                }
            }
            else
            {
                nrResult += new Result(this, (long)ResourceKeys.ManageKeywordRuleNullAppControlValue,
                                          ResultSeverity.Error,
                                          "ebBaseKeyword control has null value in OnChangebaseKeyword.");
            }



            return nrResult;
        }

        #endregion " Other Search Methods "

        #region " Rule Related Methods "

        #region Derived Keyword Rule Setup

        public Result OnClickAddRule()
        {
            // Loads the keyword named in ebBaseKeyword into a new keyword component and stores it
            // as the base keyword of the shared rule parameter value. It then keeps the import
            // checkbox value in state and opens the rule selection page through CallNewRulePopUp.
            Result nrResult = Result.Success;

            IDerivedKeyword objDK = CompList.GetByID(m_DERIVEDKEYWORD) as IDerivedKeyword;
            IDerivedKeywordRuleParameterValue objDKRuleParamVal = CompList.GetByID(m_DERIVEDKEYWORDRULEPARAMETERVALUE) as IDerivedKeywordRuleParameterValue;
            
            string strBaseKywrd = GetControlValueContaining("ebBaseKeyword").ToString();

            // A new component is made here instead of reusing the shared m_KEYWORD one, so this
            // lookup leaves alone the keyword that OnChangeBaseKeyword loads.
            IKeywordSetup objBaseKeyword = NewComponent(m_KEYWORDMoniker,
                                             CurrentUser) as IKeywordSetup;
            objBaseKeyword.Name = strBaseKywrd;
            // If the load fails, nothing else runs: the base keyword is not stored and no page
            // opens.
            nrResult += objBaseKeyword.LoadByID();
            if (nrResult.IsSuccess)
            {
                objDKRuleParamVal.BaseKeyword = objBaseKeyword;

                // The checkbox value is saved only when the control returns a value, so a null
                // leaves the earlier state value in place.
                object objIsSelected = GetControlValueContaining(m_FORImportCheckBox);
                if (objIsSelected != null)
                {
                    SaveStateValue(m_SVForImport, objIsSelected);
                }

                // The derived keyword component is checked for null here, and the popup opens only
                // when it exists.
                if (objDK != null)
                {
                    nrResult += CallNewRulePopUp();
                }
                else
                {
                    nrResult += new Result(this, (long)ResourceKeys.ManageDerivedKeywordDKNull,
                                               ResultSeverity.Error,
                                               "DerivedKeyword Object is NULL in OnClickAddRule");
                }

            }

            return nrResult;
        }

        private Result CallNewRulePopUp()
        {
            // Prepares and opens the rule selection page for adding a rule. It puts the current
            // page and the add operation into state, and it clears the shared rule collection and
            // the KeywordRule component so the page starts without an earlier search or selection.
            Result nrResult = Result.Success;

            this.SaveStateValue(m_SVCurrentPage, "SelectRuleForDerivedKeyword");
            this.SaveStateValue(m_SVRuleOperation, m_ADD);

            // Both lookups and clears run even if the first one fails, so the Result can carry two
            // errors. The window opens only when all of them succeeded.
            IKeywordRuleCollection colKeywordRules = CompList.GetByID(m_RULECOLLECTION) as IKeywordRuleCollection;
            if (colKeywordRules != null)
            {
                nrResult += colKeywordRules.Clear();                
            }
            else
            {
                nrResult += new Result(this, (long)ResourceKeys.ManageDerivedKeywordKeywordRuleNull, 
                                           ResultSeverity.Error,
                                           "RuleCollection Object is NULL in OnClickAddRule");
            }

            IKeywordRule objKeywordRule = CompList.GetByID("KeywordRule") as IKeywordRule;
            if (objKeywordRule != null)
            {
              nrResult += objKeywordRule.Clear();
            }
            else
            {
              nrResult += new Result(this, (long)ResourceKeys.AgencyKeywordNull,
                                         ResultSeverity.Error,
                                         "Unable to find KeywordRule object in CompList in OnClickAddRule");
            }

            
            if (nrResult.IsSuccess)
            {
                // OnClickEditRule opens the same DerivedKeywordRuleSelect.aspx page at the same
                // size. The rule operation saved in state is the value that differs between the
                // two.
                nrResult += OpenModalWindow(this.PagePath + "/DerivedKeywordRuleSelect.aspx",
                                            m_SELECTRULEPAGE_WIDTH,
                                            m_SELECTRULEPAGE_HEIGHT,
                                            "Select Rule");
            }

            return nrResult;
        }

        public Result OnClickEditRule(params object[] p_objparameters)
        {
            // Reopens the rule selection page for an existing derived rule, where
            // p_objparameters[0] is the identity key of the grid row. With no parameters, the
            // derived keyword's rules are still loaded but no page opens.
            Result nrResult = Result.Success;

            IDerivedKeyword objDK = CompList.GetByID(m_DERIVEDKEYWORD) as IDerivedKeyword;

            if (objDK != null)
            {
                // Rules are loaded in execution order before the first one is read, so index 0 is
                // the first rule to execute.
                nrResult += objDK.LoadRulesInExecutionOrder();

                // When the derived keyword has no rules, objDKR is null and the parameter step is
                // skipped.
                IDerivedKeywordRule objDKR = objDK.DerivedKeywordRules.Count > NullDefault.IntDefault ? objDK.DerivedKeywordRules[0] as IDerivedKeywordRule : null;

                IDerivedKeywordRuleParameterValue objDRPV =
                    ServerApplication.NewComponent(m_DERIVEDKEYWORDRULEPARAMETERVALUEMoniker,
                                                 CurrentUser) as IDerivedKeywordRuleParameterValue;

                // The first rule's parameters are reloaded in order only when it already has
                // parameter values.
                if (objDKR != null && objDKR.DerivedKeywordRuleParameterValues.Count > NullDefault.IntDefault)
                {
                    nrResult += objDKR.LoadParametersInOrder();

                    IDerivedKeywordRuleParameterValue objDKRPV = objDKR.DerivedKeywordRuleParameterValues[0] as IDerivedKeywordRuleParameterValue;

                }

                if (p_objparameters != null && p_objparameters.Length > NullDefault.IntDefault)
                {
                    this.SaveStateValue(m_SVCurrentPage, "SelectRuleForDerivedKeyword");
                    this.SaveStateValue(m_SVRuleOperation, "Modify");

                    IKeywordRuleCollection colKeywordRules = CompList.GetByID(m_RULECOLLECTION) as IKeywordRuleCollection;
                    if (colKeywordRules != null)
                    {
                        DataTable dtDerivedRule = (DataTable)GetStateValue(m_SVDTDerivedRule);

                        // The row is found by filtering the derived rule table from state on
                        // gcIdentityKey, and the first matching row is used. For parameter 7, the
                        // filter is " gcIdentityKey = 7".
                        DataRow[] drSelectedRule = dtDerivedRule.Select(" gcIdentityKey = " + Converter.CastToInt(p_objparameters[0]));

                        // The row's identity key is kept in state next to the "Modify" rule
                        // operation saved above.
                        SaveStateValue(m_SVRuleIdentity, Converter.CastToInt(drSelectedRule[0]["gcIdentityKey"]));
                       
                        // The rule collection is loaded for the row's base rule, and its RuleKey
                        // is saved as the modified rule id. A non-empty modified rule id makes
                        // OnSelectRule skip rebuilding the parameter grid, while OnClickRuleSearch
                        // resets the id to an empty string.
                        colKeywordRules.RuleKey = Converter.CastToInt(drSelectedRule[0]["gcBaseRuleKey"]);

                        nrResult += colKeywordRules.Load();

                        this.SaveStateValue(m_SVModifiedRuleID, colKeywordRules.RuleKey);

                        if (nrResult.IsSuccess)
                        {
                           // A gcDerivedRuleKey above NullDefault.IntDefault is saved in session
                           // with "EDIT". Otherwise the page opens without a session rule.
                           if (Converter.CastToInt(drSelectedRule[0]["gcDerivedRuleKey"]) > NullDefault.IntDefault)
                            {
                               this.SaveRuleInSession(Converter.CastToInt(drSelectedRule[0]["gcDerivedRuleKey"]), 
                                                      "EDIT");
                            }
                        }
                        else
                            nrResult += new Result(this, (long)ResourceKeys.ManageKeywordRuleCollLoadFailed, 
                                                       ResultSeverity.Error,
                                                       "Rule Collection load FAILED in OnClickEditRule");
                    }
                    else
                    {
                        nrResult += new Result(this, (long)ResourceKeys.ManageDerivedKeywordKeywordRuleNull, 
                                                   ResultSeverity.Error,
                                                   "Rule Collection Object is NULL in OnClickEditRule");
                    }

                    // The page opens only when the lookup and the load both succeeded.
                    if (nrResult.IsSuccess)
                    {
                        nrResult += OpenModalWindow(this.PagePath + "/DerivedKeywordRuleSelect.aspx",
                                                    m_SELECTRULEPAGE_WIDTH,
                                                    m_SELECTRULEPAGE_HEIGHT,
                                                    "Select Rule");
                    }
                }


            }
            else
            {
                nrResult += new Result(this, (long)ResourceKeys.ManageKeywordRuleNullAppComponent, 
                                           ResultSeverity.Error,
                                           "Derived Keyword Object is NULL in OnClickEditRule");
            }

            return nrResult;

        }

        #endregion

        #region Derived Keyword Rule Delete

        public Result OnClickDKDeleteRule()
        {
            // Deletes the derived rule whose key the grdRule grid reports as deleted, unless
            // removing it would break the match of data types between neighbouring rules. The key
            // is used as an index into the derived rule table from state, and the checks look at
            // the rows around it.
            Result nrResult = Result.Success;

            bool bDeleteAllowed = true;

            GridState objGridState = GetControlValueContaining("grdRule") as GridState;
            DataTable dtDerivedRule = new DataTable();

            int iDeleteIndex = NullDefault.IntDefault;

            if (objGridState != null)
            {
                // Only the first deleted key is read, so one rule is handled per call.
                iDeleteIndex = Converter.CastToInt(objGridState.DeletedKeys[0]);

                object objSelectedDKR = GetStateValue(m_SVDTDerivedRule);

                if (objSelectedDKR != null)
                {
                    dtDerivedRule = (DataTable)objSelectedDKR;        
                }
                else
                {
                    nrResult += new Result(this, (long)ResourceKeys.ManageKeywordRuleDerivedRuleNull,
                                               ResultSeverity.Error,
                                               "DerivedKeywordRule Object is NULL in OnClickDKDeleteRule");
                }
            }
            else
            {
                nrResult += new Result(this, (long)ResourceKeys.NullAppMetaObject,
                                           ResultSeverity.Error,
                                           "grdRule gridState is not found in OnClickDKDeleteRule");
            }


 
            if (nrResult.IsSuccess)
            {
                // The type checks run only when the index names an existing row. With 4 rows,
                // index 4 skips them and goes straight to DeleteRule.
                if (iDeleteIndex < dtDerivedRule.Rows.Count)
                {
                    if (iDeleteIndex == 1)
                    {
                        //compare the firstparameter data type of first rule to the 
                        //first parameter datatype of the rule to be deleted
                        if (Converter.CastToInt(dtDerivedRule.Rows[0]["gcDerivedKeywordRuleFirstParamDataType"]) !=
                            Converter.CastToInt(dtDerivedRule.Rows[1]["gcDerivedKeywordRuleFirstParamDataType"]))
                        {
                            // For index 1, a difference between rows 0 and 1 refuses the delete,
                            // shows the NotDeleteRuleForBaseKeywordType message and refreshes the
                            // grid.
                            bDeleteAllowed = false;

                            nrResult += DisplayMessage("NotDeleteRuleForBaseKeywordType", "Derived Keyword", null);
                            
                            if (nrResult.IsSuccess)
                                nrResult += objGridState.Refresh(true);
                        }
                    }

                    else
                    {
                        //compare the previous rule datatype to the 
                        //first parameter datatype of the rule to be deleted
                        if (Converter.CastToInt(dtDerivedRule.Rows[iDeleteIndex-2]["gcDerivedKeywordRuleDataType"]) !=
                            Converter.CastToInt(dtDerivedRule.Rows[iDeleteIndex]["gcDerivedKeywordRuleFirstParamDataType"]))
                        {
                            // For index 3, this compares the result data type of row 1 with the
                            // first parameter data type of row 3, and any mismatch lands here and
                            // refuses the delete.
                            bDeleteAllowed = false;

                            nrResult += DisplayMessage("NotDeleteRuleForSubsequentRule", "Derived Keyword", null);
                            
                            if (nrResult.IsSuccess)
                                nrResult += objGridState.Refresh(true);
                        }
                    }

                }
                // When no check refused the delete, DeleteRule removes the rule, and the grid is
                // refreshed only after a successful delete.
                if (bDeleteAllowed)
                {
                    nrResult += DeleteRule(iDeleteIndex, dtDerivedRule);
                    if (nrResult.IsSuccess)
                        nrResult += objGridState.Refresh(true);
                }


            }

            return nrResult;
        }

        #endregion

        #region Rule Search OnClick

        public Result OnClickRuleSearch()
        {
            // Searches rules for the rule selection page using four values: the KeywordRule's data
            // type, the first parameter data type from the drop-down, the category and the rule
            // name. It then refreshes the result grid and resets the selected-parameter grid to
            // one row for the base keyword.
            Result nrResult = Result.Success;

            // Clearing the modified rule id means OnSelectRule will rebuild the parameter grid for
            // the next rule picked from these results.
            this.SaveStateValue(m_SVModifiedRuleID, "");

            IKeywordRuleCollection colKeywordRules = CompList.GetByID(m_RULECOLLECTION) as IKeywordRuleCollection;

            if (colKeywordRules != null)
            {
                IKeywordRule objKeywordRule = CompList.GetByID("KeywordRule") as IKeywordRule;

                if (objKeywordRule != null)
                {
                    //get the selected firstparameter datatype
                    object objCtrlFrstParamDataType = GetControlValueContaining("ddFirstParameterDatatype");

                    if (objCtrlFrstParamDataType != null)
                    {
                        // The drop-down text is parsed as a KeywordDataType name or number, and
                        // text that is neither makes Enum.Parse throw.
                        int iDatatypeValue = (int)Enum.Parse(typeof(KeywordDataType), objCtrlFrstParamDataType.ToString());
                        string sCategory = Converter.CastToString(GetControlValueContaining(m_EBCategory));
                        string strRuleName = Converter.CastToString(GetControlValueContaining("ebRuleName"));
                        nrResult += colKeywordRules.LoadRules((int)objKeywordRule.DataType, iDatatypeValue, sCategory, strRuleName);

                    }
                    else
                    {
                        nrResult += new Result(this, (long)ResourceKeys.ManageDerivedKeywordNullCtrl,
                                                  ResultSeverity.Error,
                                                  "ddFirstParameterDatatype control has null value in OnClickRuleSearch");
                    }
                }
                else
                {
                    nrResult += new Result(this, (long)ResourceKeys.ManageKeywordRuleNullAppComponent,
                                               ResultSeverity.Error,
                                               "Rule object is NULL in OnClickRuleSearch");
                }

                // Any failure above, including a missing control or KeywordRule, lands in the else
                // branch, which adds the collection load error as well.
                if (nrResult.IsSuccess)
                {
                    GridState objGridStateRuleResult = GetControlValueContaining("grdRuleResult") as GridState;

                    if (objGridStateRuleResult != null)
                    {
                        nrResult += objGridStateRuleResult.Refresh(true);

                        GridState objGridStateSelectedRuleParam = GetControlValueContaining("grdSelectedRuleParameter") as GridState;

                        if (objGridStateSelectedRuleParam != null)
                        {
                            // The parameter grid is emptied and refilled with a single row. It has
                            // keys and order 1, the base keyword's data type and name, the name
                            // "src" and "Y" for keyword, all read from the component under
                            // m_DERIVEDKEYWORDRULEPARAMETERVALUE, whose BaseKeyword OnClickAddRule
                            // assigns.
                            nrResult += objGridStateSelectedRuleParam.ClearData();

                            DataTable dtSelectedRuleParam = new DataTable();
                            dtSelectedRuleParam.Columns.Add(new DataColumn("gcSelectedRuleKey", typeof(int)));
                            dtSelectedRuleParam.Columns.Add(new DataColumn("gcRuleParameterKey", typeof(int)));
                            dtSelectedRuleParam.Columns.Add(new DataColumn("gcParameterOrder", typeof(int)));
                            dtSelectedRuleParam.Columns.Add(new DataColumn("gcParameterType", typeof(string)));
                            dtSelectedRuleParam.Columns.Add(new DataColumn("gcParameterName", typeof(string)));
                            dtSelectedRuleParam.Columns.Add(new DataColumn("gcIsKeyword", typeof(string)));
                            dtSelectedRuleParam.Columns.Add(new DataColumn("gcParameterValue", typeof(string)));

                            IDerivedKeywordRuleParameterValue objCurrentRuleParamVal = CompList.GetByID(m_DERIVEDKEYWORDRULEPARAMETERVALUE) as IDerivedKeywordRuleParameterValue;

                            dtSelectedRuleParam.Rows.Add(1, 
                                                        1,
                                                        1,
                                                        objCurrentRuleParamVal.BaseKeywordInterface.DataType.ToString(),
                                                        "src",
                                                        "Y",
                                                        objCurrentRuleParamVal.BaseKeywordInterface.Name);
                                          
                            objGridStateSelectedRuleParam.AddData(dtSelectedRuleParam);
                        }

                    }

                    // The message uses the collection's Count after the load, and the grid refresh
                    // above happens in either case.
                    if (colKeywordRules.Count == NullDefault.IntDefault)
                    {
                        nrResult += DisplayMessage("NoRulesForGivenCondition", m_DERIVEDKEYWORD, null);

                    }

                }
                else
                    nrResult += new Result(this, (long)ResourceKeys.ManageKeywordRuleCollLoadFailed, 
                                               ResultSeverity.Error,
                                               "RuleCollection load FAILED in OnClickRuleSearch");


            }
            else
            {
                nrResult += new Result(this, (long)ResourceKeys.ManageKeywordRuleNullAppCollection,
                                           ResultSeverity.Error,
                                           "RuleCollection object is NULL in OnClickRuleSearch");
            }

            return nrResult;
        }

        #endregion

        #region On Select Rule Radio

        public Result OnSelectRule()
        {
            // Loads the parameters of the rule picked in grdRuleResult into the shared rule
            // parameter collection. When the modified rule id is empty, it fills or clears the
            // selected-parameter grid from them.
            Result nrResult = Result.Success;
            IRuleParameterCollection objRuleParamCol = CompList.GetByID(m_RULEPARAMETERCOLLECTION) as IRuleParameterCollection;

            if (objRuleParamCol != null)
            {
                GridState objGridState = GetControlValueContaining("grdRuleResult") as GridState;

                if (objGridState != null)
                {
                    // With no selected key nothing is loaded, but the grid step below still runs
                    // on the collection as it stood.
                    if (objGridState.SelectedKey != null)
                    {
                        objRuleParamCol.Rule = Converter.CastToInt(objGridState.SelectedKey);

                        // A failed load adds a second, more specific error on top of the one Load
                        // returned.
                        nrResult += objRuleParamCol.Load();

                        if (!nrResult.IsSuccess)
                            nrResult += new Result(this, (long)ResourceKeys.ManageDerivedKeywordRuleParamColLoadFail, 
                                                       ResultSeverity.Error,
                                                       "RuleParameterCollection object Load fail in OnSelectRule.");
                    }
                }
                else
                    nrResult += new Result(this, (long)ResourceKeys.NullAppMetaObject, 
                                               ResultSeverity.Error,
                                               "grdRuleResult control not found in OnSelectRule.");
            }
            else
            {
                nrResult += new Result(this, (long)ResourceKeys.ManageDerivedKeywordRuleParamColNull, 
                                           ResultSeverity.Error,
                                           "RuleParameter collection is null in OnSelectRule.");
            }

            // The grid is rebuilt only when the modified rule id is an empty string, which
            // OnClickRuleSearch sets. After OnClickEditRule the id holds a rule key, and the grid
            // is left as it is.
            if (nrResult.IsSuccess && GetStateValue(m_SVModifiedRuleID).ToString().Equals(""))
            {
                // A rule with parameters fills the grid through LoadRuleParameterGrid. A rule with
                // none empties the grid, so parameters of an earlier rule do not remain.
                if (objRuleParamCol.Count > NullDefault.IntDefault)
                {
                    nrResult += this.LoadRuleParameterGrid(objRuleParamCol);
                }
                else
                {
                    GridState objGridState = GetControlValueContaining("grdSelectedRuleParameter") as GridState;

                    if (objGridState != null)
                    {
                        nrResult += objGridState.ClearData();
                    }                    
                }
            }
            return nrResult;
        }

        #endregion \\

       #endregion " Rule Related Methods "

        #endregion Local Methods
    }
}
