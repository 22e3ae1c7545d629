/*
 * Handles the derived keyword screens of this applet. It validates a chosen rule and its parameter
 * values, then passes them to ValidateRulesOnDone. It also clears, closes or cancels the rule
 * dialog, toggles the comment panel, and edits single parameter values. It deletes a derived
 * keyword or fills the grids that show it, and adds derived keyword nodes to the keyword tree. The
 * methods share data through applet state and through components looked up in CompList. The state
 * values used are the cached rule table under m_SVDTDerivedRule, the tree delimiter under
 * m_KEYWORDDelimiter, and the mode strings. The components are the rule collection, the derived
 * keyword and the derived keyword collection. Each method adds sub-results to one Result with +=,
 * and later steps check IsSuccess, so the first failure stops the work that follows. Tree node ids
 * have the form prefix, delimiter, key, and handlers recover the key by splitting the id and
 * taking segment 1.
 */
#region Using directives
using System;
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System.Web.UI.WebControls;

#endregion

namespace Welririx.Core.DataOutput
{
    /// <summary>This applet used to Manage Derived Keyword and Derived Keyword Rule</summary>
    public partial class ManageKeywordAndRuleApplet : ChildVisualApplet
    {
        #region Click Event

        /// <summary>
        /// Checks the rule dialog in stages. The rule collection must exist and hold at least one
        /// rule, and a rule table must be cached in state. The parameter grid must have a data
        /// source, and each parameter value must be non-blank and at most 255 characters. Only then
        /// is ValidateRulesOnDone called. A missing cached table or a missing parameter grid
        /// returns the current result with no message.
        /// </summary>
        public Result OnClickRuleDone()
        {
            Result l_objResult = Result.Success;
            bool p_bValid = true;

            // A missing collection is reported as an error result, while an empty collection only
            // produces the "SearchRule" user message.
            IKeywordRuleCollection l_objRuleCollection = CompList.GetByID(m_RULECOLLECTION) as IKeywordRuleCollection;
            if (l_objRuleCollection != null)
            {
                //check for selected rule
                if (l_objRuleCollection.Count == 0)
                {
                    // p_bValid is cleared as well as adding the message, so the later checks are
                    // skipped whatever severity the message result carries.
                    p_bValid = false;
                    l_objResult += this.DisplayMessage("SearchRule", "Derived Keyword", null);
                }
            }
            else
            {
                l_objResult += new Result(this, Error.m_LNREQUIREDVARIABLE, ResultSeverity.Error,
                    "RuleCollection object is NULL in OnClickRuleDone");
            }
            if (l_objResult.IsSuccess)
            {
                if (p_bValid)
                {
                    // This table is placed in state by CreateDKRuleDetailsDatatableSchema; when it
                    // is absent the whole validation is skipped.
                    object l_objDerivedKeywordDataTable = this.GetStateValue(m_SVDTDerivedRule);
                    if (l_objDerivedKeywordDataTable != null)
                    {
                        DataTable l_dtDerivedKeywordDataTable = (DataTable) l_objDerivedKeywordDataTable;

                        // Stays at NullDefault.IntDefault when there is neither a modified rule id
                        // in state nor a grid selection; that value is still passed on to
                        // ValidateRulesOnDone.
                        int l_iDerivedKeywordRuleKey = NullDefault.IntDefault;

                        //get selected rule id
                        GridState l_grdRuleResult = GetControlValueContaining("grdRuleResult") as GridState;

                        //get ruleparameter 
                        GridState l_grdSelectedRuleParameter =
                            GetControlValueContaining("grdSelectedRuleParameter") as GridState;
                        if (l_grdSelectedRuleParameter != null)
                        {
                            DataView l_dvSelectedRuleParameter = (DataView) l_grdSelectedRuleParameter.DataSource;
                            if (l_dvSelectedRuleParameter != null)
                            {
                                DataTable l_dtSelectedRuleParameter = l_dvSelectedRuleParameter.Table;

                                // Read here only to be passed through unchanged to
                                // ValidateRulesOnDone.
                                string l_strRuleState = Converter.CastToString(GetStateValue(m_SVRuleOperation));
                                if (p_bValid)
                                {
                                    //Get selected derived keyword rule key for checking
                                    string l_sModifiedRuleID = GetStateValue(m_SVModifiedRuleID).ToString();
                                    // A modified rule id in state takes precedence over the grid
                                    // selection. For example, a state value of "12" gives key 12
                                    // even when the grid has key 7 selected.
                                    if (!l_sModifiedRuleID.Equals(""))
                                    {
                                        l_iDerivedKeywordRuleKey = Converter.CastToInt(l_sModifiedRuleID);
                                    }
                                    else if (l_grdRuleResult.SelectedKey != null)
                                    {
                                        l_iDerivedKeywordRuleKey = Converter.CastToInt(l_grdRuleResult.SelectedKey);
                                    }
                                    //validate rule if all parameter required is setted
                                    foreach (DataRow l_dr in l_dtSelectedRuleParameter.Rows)
                                    {
                                        // The trimmed value is compared with
                                        // NullDefault.StringDefault. OnClickEditRuleParameterValue
                                        // writes that same value when a type check fails, so a
                                        // rejected edit is caught here as blank.
                                        if (Converter.CastToString(l_dr["gcParameterValue"]).Trim().Equals(
                                            NullDefault.StringDefault))
                                        {
                                            p_bValid = false;
                                            l_objResult += this.DisplayMessage("BlankRuleParamterValue", "Derived Keyword", null);
                                            break;
                                        }
                                        else if (Converter.CastToString(l_dr["gcParameterValue"]).Trim().Length > 255)
                                        {
                                            p_bValid = false;
                                            l_objResult += this.DisplayMessage("RuleParamterValueLength", "Derived Keyword", null);
                                            break;
                                        }
                                    }
                                }
                                // Reached only when every parameter row has passed both checks.
                                if (p_bValid)
                                {
                                    //validation of base Keyword for composite keyword
                                    l_objResult += ValidateRulesOnDone(l_dtDerivedKeywordDataTable, l_dtSelectedRuleParameter,
                                        l_iDerivedKeywordRuleKey, l_strRuleState);
                                }
                            }
                            else
                            {
                                // The grid exists but has no data source, meaning no rule
                                // parameters were loaded, so the user is told a rule is required.
                                p_bValid = false;
                                l_objResult += this.DisplayMessage("RequiredRule", "Derived Keyword", null);
                            }
                        }
                    }
                }
            }
            return l_objResult;
        }

        /// <summary>
        /// Clears the rule dialog: runs the base clear, then empties the rule collection, then the
        /// two grids. The grids are cleared only if all earlier steps succeeded, and a grid that
        /// cannot be found is skipped without error.
        /// </summary>
        public Result OnClickSelectRuleClear()
        {
            Result l_objResult = Result.Success;

            // Plain assignment replaces the initial Success, so the base clear result becomes the
            // starting point for the following steps.
            l_objResult = base.DefaultClearRule();

            IKeywordRuleCollection l_objRuleCollection = CompList.GetByID(m_RULECOLLECTION) as IKeywordRuleCollection;
            if (l_objRuleCollection != null)
            {
                l_objResult += l_objRuleCollection.Clear();
            }
            else
            {
                l_objResult += new Result(this, Error.m_LNREQUIREDVARIABLE, ResultSeverity.Error,
                    "Rule Collection Object is NULL in OnClickSelectRuleClear");
            }
            if (l_objResult.IsSuccess)
            {
                GridState l_grdRule = GetControlValueContaining("grdRuleResult") as GridState;
                if (l_grdRule != null)
                {
                    l_objResult += l_grdRule.ClearData();
                }
                GridState l_grdSelectedRuleParameter =
                    GetControlValueContaining("grdSelectedRuleParameter") as GridState;
                if (l_grdSelectedRuleParameter != null)
                {
                    l_objResult += l_grdSelectedRuleParameter.ClearData();
                }
            }
            return l_objResult;
        }

        /// <summary>
        /// Closes the rule dialog by copying the cached rule table into the grdRule grid and
        /// emptying the rule collection. If a first parameter was passed, it also writes that value
        /// to the derived keyword's Usage and to edDerivedKeywordText. Nothing is done when no rule
        /// table is cached in state.
        /// </summary>
        public Result OnRuleClose(params object[] p_objparameters)
        {
            Result l_objResult = Result.Success;

            object l_objDerivedKeywordDataTable = this.GetStateValue(m_SVDTDerivedRule);
            if (l_objDerivedKeywordDataTable != null)
            {
                DataTable l_dtDerivedKeywordDataTable = (DataTable) l_objDerivedKeywordDataTable;

                GridState l_grdDerivedRule = GetControlValueContaining("grdRule") as GridState;
                if (l_grdDerivedRule != null)
                {
                    // With a grid state, the data is added and the grid refreshed. The fallback
                    // below only adds the data to the found Grid control, without a refresh.
                    l_objResult += l_grdDerivedRule.AddData(l_dtDerivedKeywordDataTable);
                    l_objResult += l_grdDerivedRule.Refresh(true);
                }
                else
                {
                    Grid m_grdrule = base.FindControl("grdRule") as Grid;
                    if (m_grdrule != null)
                    {
                        l_objResult += m_grdrule.AddData(l_dtDerivedKeywordDataTable);
                    }
                }
                // The collection is cleared only after the grid has received the rules, so a
                // failed grid update leaves the selected rules in place.
                if (l_objResult.IsSuccess)
                {
                    IKeywordRuleCollection l_objRuleCollection =
                        CompList.GetByID(m_RULECOLLECTION) as IKeywordRuleCollection;
                    if (l_objRuleCollection != null)
                    {
                        l_objResult += l_objRuleCollection.Clear();
                    }
                    else
                    {
                        l_objResult += new Result(this, Error.m_LNREQUIREDVARIABLE, ResultSeverity.Error,
                            "Rule Collection Object is NULL in OnRuleClose");
                    }
                }
                if (l_objResult.IsSuccess)
                {
                    IDerivedKeyword l_objDerivedKeywordInfo =
                        CompList.GetByID(m_DERIVEDKEYWORD) as IDerivedKeyword;

                    if (l_objDerivedKeywordInfo != null)
                    {
                        // The parameter array may be null or empty, in which case the derived
                        // keyword is left unchanged. Otherwise the same first value is written to
                        // the component and to the edit control.
                        if (p_objparameters != null && p_objparameters.Length > NullDefault.IntDefault)
                        {
                            l_objDerivedKeywordInfo.Usage = Converter.CastToString(p_objparameters[0]);
                            l_objResult += SetControlValueContaining("edDerivedKeywordText",
                                Converter.CastToString(Converter.CastToString(p_objparameters[0])));
                        }
                    }
                    else
                    {
                        l_objResult += new Result(this, Error.m_LNREQUIREDVARIABLE, ResultSeverity.Error,
                            "Derived Keyword Object is NULL in OnRuleClose");
                    }
                }
            }
            return l_objResult;
        }

        /// <summary>This function view or hide comment based on comments state</summary>
        /// <returns></returns>
        public Result OnClickDKComments()
        {
            // The toggle control text drives the switch between showing the comment control and
            // showing the blank control.
            Result l_objResult = Result.Success;
            string l_strViewCommentState = NullDefault.StringDefault;

            // A null control value is an error result, and the view is not swapped.
            object l_strCurrentMode = GetControlValueContaining(m_HIDEVIEWComments);
            if (l_strCurrentMode != null)
            {
                l_strViewCommentState = Converter.CastToString(l_strCurrentMode);
            }
            else
            {
                l_objResult += new Result(this, Error.m_LNREQUIREDVARIABLE, ResultSeverity.Error,
                    "m_HIDEVIEWComments control has null value in OnClickComments.");
            }
            if (l_objResult.IsSuccess)
            {
                string l_strPrefix = NullDefault.StringDefault;
                // The prefix is the part of the clicked control's SourceID before
                // m_HIDEVIEWComments, so the comment container swapped is the one with the same
                // prefix. When the index is not greater than NullDefault.IntDefault, including -1
                // for not found, the prefix stays NullDefault.StringDefault.
                int l_iIndex = VContext.SourceID.IndexOf(m_HIDEVIEWComments);

                if (l_iIndex > NullDefault.IntDefault)
                {
                    l_strPrefix = VContext.SourceID.Substring(0, l_iIndex);
                }

                // "Hide" means the comments are currently shown, so the label flips to "View" and
                // the blank control is loaded. Any other value flips the label to "Hide" and loads
                // the comment control.
                if (l_strViewCommentState.Equals("Hide"))
                {
                    l_objResult += base.SetControlValueContaining(m_HIDEVIEWComments, "View");
                    l_objResult += SwapView(
                        l_strPrefix + m_COMMENTUcc, PagePath + "/ManageKeywordBlank.ascx");
                }
                else
                {
                    l_objResult += base.SetControlValueContaining(m_HIDEVIEWComments, "Hide");
                    l_objResult += SwapView(
                        l_strPrefix + m_COMMENTUcc, PagePath + "/DerivedKeywordComment.ascx");
                    if (l_objResult.IsSuccess)
                    {
                        // After the comment control loads, the operation mode sets whether the
                        // editor is usable. It is enabled in m_ADD or "Modify" mode and disabled
                        // when the mode, upper-cased, is "DISABLE". Any other mode, or no mode in
                        // state, leaves Enabled as the control sets it.
                        object l_strOperationMode = GetStateValue(m_SVOperationMode);
                        if (l_strOperationMode != null)
                        {
                            HTMLComments l_htmComments = FindControl("htmComments") as HTMLComments;
                            if (l_strOperationMode.Equals(m_ADD) || l_strOperationMode.Equals("Modify"))
                            {
                                if (l_htmComments != null)
                                {
                                    l_htmComments.Enabled = true;
                                }
                            }
                            string ls1 = Converter.CastToString(l_strOperationMode);
                            if (ls1.ToUpper().Equals("DISABLE") && l_htmComments != null)
                            {
                                l_htmComments.Enabled = false;
                            }
                        }
                    }
                }
            }
            return l_objResult;
        }

        public Result OnClickRuleCancel()
        {
            Result l_objResult = Result.Success;
            // Only closes the window; the rule collection and cached tables are left as they are.
            l_objResult += this.CloseWindow();
            return l_objResult;
        }

        /// <summary>
        /// Applies one edited parameter value. Only the first updated grid row is used. Its
        /// gcRuleParameterKey finds the matching row in the grid's table. For parameters with an
        /// order above 1, the edited cell is type-checked against the row's gcParameterType and
        /// then stored or blanked.
        /// </summary>
        public Result OnClickEditRuleParameterValue()
        {
            Result l_objResult = Result.Success;

            // Placeholder only; replaced by the grid's UpdatedRows when the grid is found.
            GridState.GridRowCollection l_grdRows = new GridState.GridRowCollection();
            GridState l_grdParameterState =
                GetControlValueContaining(GetDecoratedName("grdSelectedRuleParameter")) as GridState;
            if (l_grdParameterState != null)
            {
                l_grdRows = l_grdParameterState.UpdatedRows;
            }
            else
            {
                l_objResult += new Result(this, Error.m_LNNULLVARIABLE, ResultSeverity.Error,
                    "grdSelectedRuleParameter not found in OnClickEditRuleParameterValue");
            }
            IDerivedKeyword l_objDeriveKeyword =
                CompList.GetByID(m_DERIVEDKEYWORD) as IDerivedKeyword;

            // A missing derived keyword component stops the edit with an error result, even though
            // the grid was found.
            if (l_objDeriveKeyword == null)
            {
                l_objResult += new Result(this, Error.m_LNNULLVARIABLE, ResultSeverity.Error,
                    "DerivedKeyword is Null in OnClickEditRuleParameterValue");
            }
            if (l_objResult.IsSuccess)
            {
                // Any exception in this block, such as no updated row at index 0 or a failed cast
                // of the data source, becomes a FAILEDLoad error result instead of propagating.
                try
                {
                    DataView l_dvParameterState = (DataView) l_grdParameterState.DataSource;
                    DataTable l_dtSelectedRuleParameter = l_dvParameterState.Table;

                    int l_iRuleParamterKey = Converter.CastToInt(
                        l_grdRows[0].Cells["gcRuleParameterKey"].Value);

                    // The key is an int, so the filter needs no quoting. For example, key 42 gives
                    // "gcRuleParameterKey = 42".
                    string l_sExp = 
                        "gcRuleParameterKey = " + l_iRuleParamterKey;

                    DataRow[] l_drFound = l_dtSelectedRuleParameter.Select(l_sExp);
                    bool l_bIsValid = true;
                    if (l_drFound.Length > NullDefault.IntDefault)
                    {
                        // Rows with order 1 or below are not checked or written. For example,
                        // order 1 is left unchanged, while order 2 is type-checked.
                        if (Converter.CastToInt(
                            l_grdRows[0].Cells["gcParameterOrder"].Value) > 1)
                        {
                            l_objResult += CheckDataType(l_grdRows[0].Cells[6].Value,
                                Converter.CastToString(l_drFound[0]["gcParameterType"]), out l_bIsValid);
                            if (l_objResult.IsSuccess)
                            {
                                if (l_bIsValid)
                                {
                                    // A valid value is stored as a string and accepted at once. An
                                    // invalid one is replaced by NullDefault.StringDefault, which
                                    // OnClickRuleDone later reports as a blank parameter.
                                    l_drFound[0]["gcParameterValue"] = Converter.CastToString(
                                        l_grdRows[0].Cells[6].Value);
                                    l_drFound[0].Table.AcceptChanges();
                                }
                                else
                                {
                                    l_drFound[0]["gcParameterValue"] = NullDefault.StringDefault;
                                }
                            }
                        }
                    }
                    if (l_objResult.IsSuccess)
                    {
                        l_dtSelectedRuleParameter.AcceptChanges();
                    }
                }
                catch (Exception ex)
                {
                    l_objResult += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, ex.Message);
                }
                if (l_objResult.IsSuccess)
                {
                    // Refreshed only when no error occurred, so the grid redisplays the updated
                    // table.
                    l_objResult += l_grdParameterState.Refresh(true);
                }
            }
            return l_objResult;
        }

        #endregion

        #region Tree and Grid Event Handler

        #region Modify Derived Keyword

        /// <summary>This string function was used to modify derived keywords </summary>
        /// <returns>Success if the Result object is null</returns>
        /// 
        public Result OnClickModifyDerivedKeyword()
        {
            Result l_objResult = Result.Success;

            // The mode is saved before CheckForOperationModeChange runs, so the mode string is
            // already in state when that call is made.
            SaveStateValue(m_SVCurrentMode, "Modify Derived Keyword");

            l_objResult += CheckForOperationModeChange();

            return l_objResult;
        }

        #endregion

        #region Remove Derived Keyword

        /// <summary>This string function was used to remove derived keywords </summary>
        /// <returns>Success if the Result object is null</returns>
        /// 
        public Result OnClickRemoveDerivedKeyword()
        {
            Result l_objResult = Result.Success;
            // As with modify, the delete mode string is stored before the mode-change check is
            // run.
            SaveStateValue(m_SVCurrentMode, "Delete Derived Keyword");

            l_objResult += CheckForOperationModeChange();
            
            return l_objResult;
        }

       
        /// <summary>
        /// Handles the answer to the delete prompt. Deletion goes ahead only when the first input,
        /// upper-cased, is "YES". If other derived keywords use this one as a parameter, nothing is
        /// deleted; the RemoveDerivedKeyword page lists those uses instead. Otherwise the keyword
        /// is deleted and its category node in the tree is refreshed.
        /// </summary>
        public Result OnDeleteKeywordConfirmation(params object[] p_objInput)
        {
            Result l_objResult = Result.Success;
            // Cleared before the answer is examined, so the pending operation is reset whether the
            // user answered yes or no.
            SaveStateValue(m_SVDerivedKeywordOperation, NullDefault.StringDefault);
            if (p_objInput != null && p_objInput.Length > 0 && p_objInput[0] != null &&
                Converter.CastToString(p_objInput[0]).ToUpper().Equals("YES"))
            {
                if (l_objResult.IsSuccess)
                {
                    string l_strSelectedNodeId = NullDefault.StringDefault;
                    l_objResult += GetSelectedNodeId(m_KEYWORDTree, out l_strSelectedNodeId);
                    if (l_objResult.IsSuccess)
                    {
                        IDerivedKeyword l_objDerivedKeyword =
                            CompList.GetByID(m_DERIVEDKEYWORD) as IDerivedKeyword;

                        if (l_objDerivedKeyword != null)
                        {
                            // The node id is split on the delimiter stored in state, and segment 1
                            // is the key. AddExistingDerivedKeywords builds ids this way. For
                            // example, with delimiter '|' the id "A|25" gives key 25.
                            l_objDerivedKeyword.DerivedKeywordKey =
                                Converter.CastToInt(l_strSelectedNodeId.Split(Converter.CastToChar(this.GetStateValue(m_KEYWORDDelimiter)))[1]);

                            l_objResult += l_objDerivedKeyword.LoadByKey();
                            if (l_objResult.IsSuccess)
                            {
                                IDerivedKeywordRuleCollection l_objDerivedKeywordRules = l_objDerivedKeyword.DerivedKeywordRules;

                                //Create Datatable for Derivedkeyword
                                DataTable l_dtDerivedKeyword = new DataTable();
                                l_dtDerivedKeyword.Columns.Add(new DataColumn("gcDerivedRuleKey"));
                                l_dtDerivedKeyword.Columns.Add(new DataColumn("gcDerivedKeywordRuleName"));
                                l_dtDerivedKeyword.Columns.Add(new DataColumn("gcDerivedRuleTextDisplay"));
                                l_dtDerivedKeyword.Columns.Add(new DataColumn("gcDerivedRuleOrder"));
                                l_dtDerivedKeyword.Columns.Add(new DataColumn("gcUsage"));
                                DataTable l_dtInUseDerivedKeyword = new DataTable();
                                l_dtInUseDerivedKeyword.Columns.Add(new DataColumn("gcname", typeof(string)));
                                l_dtInUseDerivedKeyword.Columns.Add(new DataColumn("gcUsage", typeof(string)));
                                l_dtInUseDerivedKeyword.Columns.Add(new DataColumn("gcDerivedKeywordKey", typeof(int)));
                                // Remembers keyword names already handled, so
                                // GetDerivedKeywordUsedAsParameter runs once per distinct name
                                // even when several rules share one.
                                ArrayList l_ObjAList = new ArrayList();

                                //fill the derivedkeyword rule collection to datatable for usage in grid
                                foreach (IDerivedKeywordRule l_objDerivedKeywordRule in l_objDerivedKeywordRules)
                                {
                                    l_dtDerivedKeyword.Rows.Add(l_objDerivedKeywordRule.DerivedKeywordRuleKey,
                                        l_objDerivedKeywordRule.Rule.Name, l_objDerivedKeywordRule.Signature,
                                        l_objDerivedKeywordRule.Order,
                                        l_objDerivedKeywordRule.Usage);

                                    string l_strKeywordName = l_objDerivedKeywordRule.DerivedKeyword.Keyword.Name;
                                    if (!l_ObjAList.Contains(l_strKeywordName))
                                    {
                                        l_ObjAList.Add(l_strKeywordName);
                                        l_objResult += GetDerivedKeywordUsedAsParameter(
                                            l_objDerivedKeywordRule,
                                            l_dtInUseDerivedKeyword);
                                    }
                                }
                                // Any row here means the keyword is in use elsewhere, so the
                                // delete is replaced by a page showing those uses.
                                if (l_dtInUseDerivedKeyword.Rows.Count > 0)
                                {
                                    if (l_objResult.IsSuccess)
                                    {
                                        l_objResult += SwapView(
                                            m_RIGHTPAGEUcc, PagePath + "/RemoveDerivedKeyword.ascx");
                                        if (l_objResult.IsSuccess)
                                        {
                                            l_objResult += SwapView(
                                                GetDecoratedName(m_COMMENTUcc),
                                                PagePath + "/DerivedKeywordComment.ascx");
                                        }
                                        if (l_objResult.IsSuccess)
                                        {
                                            Grid l_grdDerivedKeywoardRule =
                                                FindControl("grdRule") as Grid;
                                            l_grdDerivedKeywoardRule.AddData(l_dtDerivedKeyword);
                                            l_objResult += l_objDerivedKeyword.LoadRulesInExecutionOrder();

                                            IDerivedKeywordRule l_objFirstDerivedKeywordRule =
                                                l_objDerivedKeyword.DerivedKeywordRules[0] as IDerivedKeywordRule;
                                            IDerivedKeywordRuleParameterValue l_objDerivedKeywordRuleParameterValue =
                                                ServerApplication.NewComponent
                                                    (m_DERIVEDKEYWORDRULEPARAMETERVALUEMoniker, CurrentUser) as
                                                    IDerivedKeywordRuleParameterValue;

                                            // A new empty component from the moniker is the
                                            // default. It is replaced by the first rule's first
                                            // parameter, after loading parameters in order, when
                                            // that rule has any.
                                            if (l_objFirstDerivedKeywordRule.DerivedKeywordRuleParameterValues.Count >
                                                NullDefault.IntDefault)
                                            {
                                                l_objResult += l_objFirstDerivedKeywordRule.LoadParametersInOrder();

                                                l_objDerivedKeywordRuleParameterValue =
                                                    l_objFirstDerivedKeywordRule.
                                                        DerivedKeywordRuleParameterValues[0] as
                                                        IDerivedKeywordRuleParameterValue;
                                            }

                                            l_objResult += SetControlValueContaining(
                                                "ebBaseKeyword",
                                                l_objDerivedKeywordRuleParameterValue.BaseKeyword.Name);

                                            // Builds a chain from the base keyword, adding " ->
                                            // usage" for each row of the table. For example, base
                                            // "Rate" with usages "A" and "B" gives "Rate -> A ->
                                            // B". The rows follow the table, which was filled
                                            // before LoadRulesInExecutionOrder ran.
                                            string l_strDerivedKeyword =
                                                l_objDerivedKeywordRuleParameterValue.BaseKeywordInterface.Name;

                                            foreach (DataRow l_row in l_dtDerivedKeyword.Rows)
                                            {
                                                l_strDerivedKeyword = l_strDerivedKeyword + " -> " +
                                                                      Converter.CastToString(l_row["gcUsage"]);
                                            }
                                            l_objResult += SetControlAttribute(
                                                GetDecoratedName("edDerivedKeywordText").ToString(), "Text",
                                                l_strDerivedKeyword);
                                        }
                                        if (l_objResult.IsSuccess)
                                        {
                                            Grid l_grdInUseOtherDerivedKeyword =
                                                FindControl(m_InUseDerivedKeywordGrid) as Grid;
                                            l_grdInUseOtherDerivedKeyword.AddData(l_dtInUseDerivedKeyword);
                                        }
                                    }
                                }
                                else
                                {
                                    if (l_objResult.IsSuccess)
                                    {
                                        l_objResult += SwapView(
                                            m_RIGHTPAGEUcc, PagePath + "/ManageKeywordBlank.ascx");
                                    }
                                    if (l_objResult.IsSuccess)
                                    {
                                        // Parses the same node id again for the key; the keyword
                                        // is deleted only after the right page has been blanked.
                                        l_objResult += DeleteDerivedKeyword(Converter.CastToInt(l_strSelectedNodeId.Split(Converter.CastToChar(this.GetStateValue(m_KEYWORDDelimiter)))[1]), NullDefault.StringDefault);
                                    }
                                    // Set through ref by CheckForDKCategory and passed to
                                    // RefreshTree, so the tree refresh depends on whether the
                                    // category still has children.
                                    bool p_bHasChildren = false;
                                    if (l_objResult.IsSuccess)
                                    {
                                        l_objResult += this.CheckForDKCategory(l_objDerivedKeyword, l_objDerivedKeyword.Category, ref p_bHasChildren);
                                    }
                                    if (l_objResult.IsSuccess)
                                    {
                                        l_objResult += RefreshTree(l_objDerivedKeyword.Category, "Delete", p_bHasChildren, NullDefault.StringDefault);
                                    }
                                }
                            }
                        }
                        else
                        {
                            l_objResult +=
                                new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                                    "Unable to get Derived Keyword object from CompList in OnDeleteDerivedKeywordConfirmation.");
                        }
                    }
                }
            }
            return l_objResult;
        }

        #endregion

        #endregion

        #region Private Method

        /// <summary>
        /// This function loads derived keyword rules in grid, base keyword and navigates user 
        /// to derived keyword rule details page
        /// </summary>
        /// <param name="p_objDerivedKeyword">keyword object to load the derived keyword rule</param>
        /// <returns>result object</returns>
        private Result DisplayDerivedKeywordInformationPage(IDerivedKeyword p_objDerivedKeyword)
        {
            Result l_objResult = Result.Success;

            //Swap View to keyword information for specific keyword type
            l_objResult += SwapView(m_RIGHTPAGEUcc, PagePath + "/DerivedKeywordDetails.ascx");

            // Rules are reloaded in execution order before element 0 is taken, so the first rule
            // is the first one executed.
            l_objResult += p_objDerivedKeyword.LoadRulesInExecutionOrder();

            IDerivedKeywordRule l_objFirstDerivedKeywordRule =
                p_objDerivedKeyword.DerivedKeywordRules[0] as IDerivedKeywordRule;
            IDerivedKeywordRuleParameterValue l_objDerivedKeywordRuleParamterValue =
                ServerApplication.NewComponent(m_DERIVEDKEYWORDRULEPARAMETERVALUEMoniker, CurrentUser) as
                IDerivedKeywordRuleParameterValue;
            if (l_objFirstDerivedKeywordRule.DerivedKeywordRuleParameterValues.Count > NullDefault.IntDefault)
            {
                l_objResult += l_objFirstDerivedKeywordRule.LoadParametersInOrder();    //Load

                l_objDerivedKeywordRuleParamterValue = l_objFirstDerivedKeywordRule.DerivedKeywordRuleParameterValues[0] as IDerivedKeywordRuleParameterValue;
            }

            // Without parameters on the first rule, this reads BaseKeyword from the new empty
            // component created above rather than from a stored value.
            l_objResult += SetControlValueContaining(GetDecoratedName("ebBaseKeyword"), l_objDerivedKeywordRuleParamterValue.BaseKeyword.Name);

            if (l_objResult.IsSuccess)
            {
                l_objResult += SwapView(
                    GetDecoratedName(m_COMMENTUcc), PagePath + "/DerivedKeywordComment.ascx");
            }
            if (l_objResult.IsSuccess)
            {
                // Save and cancel are passed true and search is passed false. These button calls
                // run only after the details and comment views have loaded.
                l_objResult += DisableNavigationBarButton(
                    m_KEYWORDNavigationBar, m_SAVEButton, true);
                l_objResult += DisableNavigationBarButton(
                    m_KEYWORDNavigationBar, m_CANCELButton, true);
                l_objResult += DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, false);
            }

            if (l_objResult.IsSuccess)
            {
                // The grid is filled last, after the view swap has created the grdRule control it
                // looks up.
                l_objResult += LoadDerivedKeywordRulesInGrid(p_objDerivedKeyword);
            }
            if (l_objResult.IsSuccess)
            {
                // The stored node id is cleared only when every step succeeded.
                SaveStateValue(m_SVNodeId, NullDefault.StringDefault);
            }
            return l_objResult;
        }

        /// <summary>
        /// This function loads derived keyword rules in grid, build up  the derived keyword text 
        /// to display base keyword and intervening keyword in an edit box
        /// </summary>
        /// <param name="p_objDerivedKeyword">keyword object to load the derived keyword rule</param>
        /// <returns>result object</returns>
        private Result LoadDerivedKeywordRulesInGrid(IDerivedKeyword p_objDerivedKeyword)
        {
            Result l_objResult = Result.Success;

            //Create Datatable for Derivedkeyword
            Grid l_grdDerivedKeywordRule = FindControl("grdRule") as Grid;

            // Each rule becomes one grid row. Rule names are also collected once each to gather,
            // into the in-use table, the other derived keywords that use this one as a parameter.
            DataTable l_dtDerivedKeyword = new DataTable();
            l_dtDerivedKeyword.Columns.Add(new DataColumn("gcDerivedRuleKey"));
            l_dtDerivedKeyword.Columns.Add(new DataColumn("gcDerivedKeywordRuleName"));
            l_dtDerivedKeyword.Columns.Add(new DataColumn("gcDerivedRuleTextDisplay"));
            l_dtDerivedKeyword.Columns.Add(new DataColumn("gcDerivedRuleOrder"));
            l_dtDerivedKeyword.Columns.Add(new DataColumn("gcUsage"));
            DataTable l_dtInUseDerivedKeyword = new DataTable();
            l_dtInUseDerivedKeyword.Columns.Add(new DataColumn("gcname", typeof(string)));
            l_dtInUseDerivedKeyword.Columns.Add(new DataColumn("gcUsage", typeof(string)));
            l_dtInUseDerivedKeyword.Columns.Add(new DataColumn("gcDerivedKeywordKey", typeof(int)));
            ArrayList l_ObjAList = new ArrayList();

            foreach (IDerivedKeywordRule l_objDerivedKeywordRule in p_objDerivedKeyword.DerivedKeywordRules)
            {
                l_dtDerivedKeyword.Rows.Add(l_objDerivedKeywordRule.DerivedKeywordRuleKey,
                    l_objDerivedKeywordRule.Rule.Name, l_objDerivedKeywordRule.Signature,
                    l_objDerivedKeywordRule.Order,
                    l_objDerivedKeywordRule.Usage);
                string l_strKeywordName = l_objDerivedKeywordRule.DerivedKeyword.Keyword.Name;
                if (!l_ObjAList.Contains(l_strKeywordName))
                {
                    l_ObjAList.Add(l_strKeywordName);
                    l_objResult += GetDerivedKeywordUsedAsParameter(
                        l_objDerivedKeywordRule,
                        l_dtInUseDerivedKeyword);
                }
            }
            if (l_objResult.IsSuccess)
            {
                l_grdDerivedKeywordRule.AddData(l_dtDerivedKeyword);
                // The grid is filled from collection order. The rules are then reloaded in
                // execution order, so element 0 below is the first rule executed.
                l_objResult += p_objDerivedKeyword.LoadRulesInExecutionOrder();

                IDerivedKeywordRule l_objFirstDerivedKeywordRule =
                    p_objDerivedKeyword.DerivedKeywordRules[0] as IDerivedKeywordRule;
                string l_strDerivedKeyword = NullDefault.StringDefault;
                // The chain starts from NullDefault.StringDefault when the first rule has no
                // parameters; otherwise it starts from the first parameter's base keyword name.
                if (l_objFirstDerivedKeywordRule.DerivedKeywordRuleParameterValues.Count > NullDefault.IntDefault)
                {
                    l_objResult += l_objFirstDerivedKeywordRule.LoadParametersInOrder();    //Load
                    l_strDerivedKeyword =
                        (l_objFirstDerivedKeywordRule.DerivedKeywordRuleParameterValues[0] as
                         IDerivedKeywordRuleParameterValue).BaseKeywordInterface.Name;
                }

                // Builds the same "base -> usage -> usage" text as the delete path, but writes it
                // to ebDerivedKeywordText.
                foreach (DataRow l_row in l_dtDerivedKeyword.Rows)
                {
                    l_strDerivedKeyword = l_strDerivedKeyword + " -> " + Converter.CastToString(l_row["gcUsage"]);
                }
                l_objResult += SetControlAttribute(
                    GetDecoratedName("ebDerivedKeywordText").ToString(), "Text", l_strDerivedKeyword);

                Grid l_grdInUseOtherDerivedKeyword =
                    FindControl("grdDKInUseOtherDerivedKeyword") as Grid;
                l_grdInUseOtherDerivedKeyword.AddData(l_dtInUseDerivedKeyword);
            }
            return l_objResult;
        }

        /// <summary>
        /// This function build up the datatable schema for rule details grid and selected rule parameter grid
        /// The cached datatables with column GridKeyName (gcDerivedRuleKey , gcDerivedRuleParamKey)
        /// is a must as it specify to the framework to save these information to existing rule and its parameter
        /// It stores in session for adding rule from selection of rule dialog window. 
        /// Once the parameter value is completed check and saved, the framework will handle the insertion
        /// or updation mode based on the DBRowState of the existing row
        /// </summary>
        /// <param></param>
        /// <returns>result object</returns>
        private Result CreateDKRuleDetailsDatatableSchema()
        {
            Result l_objResult = Result.Success;

            //Creating Datatable for Rule Details grid
            try
            {
                DataTable l_dtDerivedKeywordRuleDetails = new DataTable();
                l_dtDerivedKeywordRuleDetails.Columns.Add(new DataColumn("gcDerivedRuleKey", typeof(int)));
                l_dtDerivedKeywordRuleDetails.Columns.Add(new DataColumn("gcBaseRuleKey", typeof(int)));
                l_dtDerivedKeywordRuleDetails.Columns.Add(new DataColumn("gcDerivedKeywordRuleName", typeof(string)));
                l_dtDerivedKeywordRuleDetails.Columns.Add(new DataColumn("gcDerivedRuleTextDisplay", typeof(string)));
                l_dtDerivedKeywordRuleDetails.Columns.Add(new DataColumn("gcDerivedRuleOrder", typeof(int)));
                l_dtDerivedKeywordRuleDetails.Columns.Add(new DataColumn("gcDerivedKeywordRuleDataType", typeof(int)));
                l_dtDerivedKeywordRuleDetails.Columns.Add(new DataColumn("gcDerivedKeywordRuleFirstParamDataType", typeof(int)));
                l_dtDerivedKeywordRuleDetails.Columns.Add(new DataColumn("gcDerivedKeywordUsage", typeof(string)));
                l_dtDerivedKeywordRuleDetails.Columns.Add(new DataColumn("gcIdentityKey", typeof(int)));

                // Tables stored in state are read back by OnClickRuleDone and OnRuleClose under
                // m_SVDTDerivedRule, so this must run before the rule dialog is used.
                SaveStateValue(m_SVDTDerivedRule, l_dtDerivedKeywordRuleDetails);


                //Creating Datatable for RuleSelected Parameters Grid
                DataTable l_dtDerivedSelectedRuleParameter = new DataTable();
                l_dtDerivedSelectedRuleParameter.Columns.Add(new DataColumn("gcDerivedRuleParamKey", typeof(int)));
                l_dtDerivedSelectedRuleParameter.Columns.Add(new DataColumn("gcSelectedRuleKey", typeof(int)));
                l_dtDerivedSelectedRuleParameter.Columns.Add(new DataColumn("gcRuleParameterKey", typeof(int)));
                l_dtDerivedSelectedRuleParameter.Columns.Add(new DataColumn("gcRuleParameterName", typeof(string)));
                l_dtDerivedSelectedRuleParameter.Columns.Add(new DataColumn("gcRuleParameterType", typeof(string)));
                l_dtDerivedSelectedRuleParameter.Columns.Add(new DataColumn("gcRuleParameterOrder", typeof(int)));
                l_dtDerivedSelectedRuleParameter.Columns.Add(new DataColumn("gcParameterValue", typeof(string)));
                l_dtDerivedSelectedRuleParameter.Columns.Add(new DataColumn("gcIdentityKey", typeof(int)));
                // The parameter table is cached under its own key. Any failure while building
                // either table is reported as FAILEDLoad, and the second table is not stored if
                // the first step throws.
                SaveStateValue(m_SVDTDerivedRuleParameter, l_dtDerivedSelectedRuleParameter);
            }
            catch (Exception ex)
            {
                l_objResult += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, ex.Message);
            }
            return l_objResult;
        }

        /// <summary>
        /// Get all the existing derived keywords category based on portfolio using
        /// DerivedKeywordCollection object
        /// </summary>
        /// <param name="p_bHasChildren">out parameter whether the portfolio has derived
        ///                             keywords category or not</param>
        /// <param name="p_dsDerivedKeywordCategory">dataset containing derived keyword categories</param>
        /// <returns>result object</returns>
        private Result GetAllExistingDerivedKeywordsCategory(out bool p_bHasChildren,
                                                             out DataSet p_dsDerivedKeywordCategory)
        {

            Result l_objResult = Result.Success;
            IDerivedKeywordCollection l_objDerivedKeywordCollection =
                CompList.GetByID(m_DERIVEDKEYWORDCOLLECTION) as IDerivedKeywordCollection;
            // Both out values are set before any branch, so callers get null and false on every
            // failure path.
            p_dsDerivedKeywordCategory = null;
            p_bHasChildren = false;
            if (l_objDerivedKeywordCollection != null)
            {
                DataSet l_dsDerivedKeywordCategory = new DataSet();
                l_objResult += l_objDerivedKeywordCollection.GetDerivedKeywordCategory(
                    out l_dsDerivedKeywordCategory);
                if (l_objResult.IsSuccess)
                {
                    // Only the first table of the returned set is checked; one or more rows marks
                    // the portfolio as having categories.
                    if (l_dsDerivedKeywordCategory.Tables[0].Rows.Count > 0)
                    {
                        p_bHasChildren = true;
                    }
                    p_dsDerivedKeywordCategory = l_dsDerivedKeywordCategory;
                }
            }
            else
            {
                l_objResult += new Result(this,
                    Error.m_UIREQUIRECONTROL, ResultSeverity.Error,
                    "NULL DerivedKeyword object in Complist in GetAllExistingDerivedKeywords().");
            }
            return l_objResult;
        }
        /// <summary>
        /// Adds a tree node for each derived keyword in the category named by the parent node id.
        /// Each node gets Modify and Remove menu entries according to the user's permissions. If no
        /// keywords load, or the load fails, the category node is reset and
        /// AddExistingDerivedKeywordsNode(false) is called instead.
        /// </summary>
        private Result AddExistingDerivedKeywords(string p_sParentNodeId, bool bExpand)
        {
            Result l_objResult = Result.Success;
            Hashtable l_hashTable = new Hashtable();

            IDerivedKeywordCollection l_objDerivedKeywordCollection =
                CompList.GetByID(m_DERIVEDKEYWORDCOLLECTION) as IDerivedKeywordCollection;
            if (l_objDerivedKeywordCollection != null)
            {
                //Get Derived Keyword Category Key from parent node id
                string l_strCategoryKey = p_sParentNodeId.Split(Converter.CastToChar(this.GetStateValue(m_KEYWORDDelimiter)))[1];

                //Get derived keywords based on the selected derived keyword category key
                l_objResult += l_objDerivedKeywordCollection.LoadDerivedKeywords(l_strCategoryKey);


                // The else branch runs both when the load failed and when it succeeded with no
                // data found.
                if (l_objResult.IsSuccess && l_objResult.IsNoDataFound == false)
                {
                    // The menu table maps menu text to handler names and is shared by every node
                    // added in the loop below.
                    if (CurrentUser.HasAccess(m_MODIFYPermission))
                    {
                        l_hashTable.Add("Modify Derived Keyword", "OnClickModifyDerivedKeyword");
                    }
                    if (CurrentUser.HasAccess(m_DELETEPermission))
                    {
                        l_hashTable.Add("Remove Derived Keyword", "OnClickRemoveDerivedKeyword");
                    }
                    foreach (IDerivedKeyword l_objDerivedKeyword in l_objDerivedKeywordCollection)
                    {
                        // Node ids are m_DerivedKeywordNodeId, the delimiter and the keyword key,
                        // which OnDeleteKeywordConfirmation splits back apart. The (char) unboxing
                        // needs the delimiter stored in state as a char; any other type throws
                        // InvalidCastException.
                        l_objResult += AddTreeNode(m_KEYWORDTree,
                            m_DerivedKeywordNodeId + (char)GetStateValue(m_KEYWORDDelimiter) + l_objDerivedKeyword.DerivedKeywordKey,
                            l_objDerivedKeyword.Keyword.Name,
                            m_DerivedKeywordCategoryId + (char)GetStateValue(m_KEYWORDDelimiter) + l_strCategoryKey,
                            false, l_hashTable, bExpand, false, l_objDerivedKeyword.Keyword.DataType.ToString(), true);
                    }
                }
                else
                {
                    if (CurrentUser.HasAccess(m_CREATEPermission))
                    {
                        l_hashTable.Add("Add Derived Keyword", "OnClickAddDerivedKeywords");
                    }
                    // Resetting the node is queued as a page command rather than done at once; the
                    // node is then rebuilt by AddExistingDerivedKeywordsNode.
                    l_objResult += Page.AddCommand(
                        new CmdResetNode(m_KEYWORDTree, m_DerivedKeywordId));

                    l_objResult += AddExistingDerivedKeywordsNode(false);
                }
            }
            else
            {
                l_objResult += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                    "Null Component in AddExistingDerivedKeywords.");
            }
            return l_objResult;
        }
        #endregion
    }
}
