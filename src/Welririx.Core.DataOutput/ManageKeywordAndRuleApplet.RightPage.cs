/*
 * Drives the right-hand detail pane of the keyword and rule manager from the selection in the
 * keyword tree. OnClickExistingTreeNode stores "LeftClick" as the current mode and calls
 * CheckForOperationModeChange. That method either asks the user to confirm leaving a pending add
 * or modify, or calls DisplayCurrentPage, which switches on the current-mode state string. For
 * "LeftClick", DisplayNodeInformation decodes the selected node id into a type prefix and a key,
 * loads the matching component from CompList and shows its page; for container nodes it rewrites
 * the current mode to an import mode and re-enters DisplayCurrentPage. The methods share state
 * values (operation mode, saved node ids, the '|' delimiter stored by SetDefaultValues) and thread
 * an accumulating Result, with most later steps guarded by IsSuccess.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Xml;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.AgencyVariables;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.DataOutput
{
    public partial class ManageKeywordAndRuleApplet : ChildVisualApplet
    {
        /// <summary>
        /// Reads the node the user acted on in the given tree from that tree's TreeSelectionState
        /// control value. On success the out value is the ActionNodeId. If the control value is
        /// missing or of another type, an INVALIDState error is added and the out value stays
        /// NullDefault.StringDefault.
        /// </summary>
        private Result GetSelectedNodeId(string p_TreeId, out string p_sSelectedNodeId)
        {
            Result l_result = Result.Success;
            string l_sSelectedNodeId = NullDefault.StringDefault;

            // The 'as' cast gives null both when no value is found and when the value is not a
            // TreeSelectionState, so both cases go to the error branch.
            TreeSelectionState l_TreeSel =
                this.GetControlValueContaining(p_TreeId) as TreeSelectionState;
            if (l_TreeSel != null)
            {
                l_sSelectedNodeId = l_TreeSel.ActionNodeId;
            }
            else
            {
                l_result += new Result(this, ResultCodesApplet.INVALIDState, ResultSeverity.Error,
                   "Unable to get Tree Selection State in GetSelectedNodeId(). ");
            }
            // The out parameter is assigned once, at the end, so it is set on both the success and
            // the failure path.
            p_sSelectedNodeId = l_sSelectedNodeId;
            return l_result;
        }

        /// <summary>
        /// Returns the ids of all checked nodes in the given tree. CheckForOperationModeChange uses
        /// it to tell whether the user has already ticked items in the new-keyword tree.
        /// </summary>
        private Result GetCheckedNodeIds(string p_TreeId, out StringCollection p_colCheckedNodeIds)
        {
            Result l_result = Result.Success;
            // Assigned before the lookup so a caller that ignores the Result still gets an empty
            // collection rather than an unassigned out value when the selection state cannot be
            // read.
            p_colCheckedNodeIds = new StringCollection();

            TreeSelectionState l_TreeSel =
                this.GetControlValueContaining(p_TreeId) as TreeSelectionState;
            if (l_TreeSel != null)
            {
                p_colCheckedNodeIds = l_TreeSel.CheckedNodeIds;
            }
            else
            {
                l_result += new Result(this, ResultCodesApplet.INVALIDState, ResultSeverity.Error,
                   "Unable to get Tree Selection State in GetCheckedNodeIds(). ");
            }
            return l_result;
        }

        /// <summary>
        /// Resets the right pane to the blank user control and puts the navigation bar in its idle
        /// state: Save and Cancel disabled, Search enabled. It then forgets the operation mode and
        /// the saved node id, so a later CheckForOperationModeChange sees no pending add or modify.
        /// </summary>
        private Result SetDefaultPage()
        {
            Result l_result = Result.Success;
            l_result += SwapView(m_RIGHTPAGEUcc,
                this.PagePath + "/ManageKeywordBlank.ascx");
            // Buttons are only changed after the view swap succeeded, so a failed swap leaves the
            // bar as it was.
            if (l_result.IsSuccess)
            {
                l_result += DisableNavigationButton(m_KEYWORDNavigationBar, m_SAVEButton, true);
                l_result += DisableNavigationButton(m_KEYWORDNavigationBar, m_CANCELButton, true);
                l_result += DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, false);
            }
            // State is cleared only when the swap and all three button commands succeeded; a
            // partial failure keeps the old operation mode and node id.
            if (l_result.IsSuccess)
            {
                this.SaveStateValue(m_SVOperationMode, NullDefault.StringDefault);
                this.SaveStateValue(m_SVNodeId, NullDefault.StringDefault);
            }
            return l_result;
        }

        /// <summary>
        /// Queues a CmdSetInternalButtonDisabled command on the page for the named button. Passing
        /// true disables it and false enables it. The returned Result is whatever AddCommand
        /// reports.
        /// </summary>
        private Result DisableNavigationButton(string p_sNavBar, string p_sNavButton,
                bool p_bDisable)
        {
            Result l_result = Result.Success;
            l_result += this.Page.AddCommand(
                new CmdSetInternalButtonDisabled(p_sNavButton, p_bDisable));
            return l_result;
        }

        /// <summary>
        /// Decides whether the nodes selected by the XPath in p_sNode include a product family,
        /// business object or method element. It sets p_bHasChildren to true and stops at the first
        /// such match. The flag is only ever set to true here and never reset, so the caller must
        /// initialise it. The returned Result is always Success.
        /// </summary>
        private Result CheckForChildNodes(string p_sNode, ref bool p_bHasChildren)
        {
            Result l_result = Result.Success;
            // Requires an XmlDocument to have been stored under the XML-data state key beforehand;
            // the direct cast below relies on that.
            object l_ObjDoc = this.GetStateValue(m_SVXmlDoc);
            XmlDocument l_XmlDoc = (XmlDocument)l_ObjDoc;
            XmlNodeList l_NodeList = l_XmlDoc.SelectNodes(p_sNode);
            if (l_NodeList.Count > 0)
            {
                foreach (XmlNode l_Node in l_NodeList)
                {
                    if (l_Node.Name.Equals("ProductFamily"))
                    {
                        p_bHasChildren = true;
                        break;
                    }
                    else if (l_Node.Name.Equals("BusinessObject"))
                    {
                        p_bHasChildren = true;
                        break;
                    }
                    else if (l_Node.Name.Equals("Method"))
                    {
                        // For a Method element the grandparent's first attribute is compared
                        // against the common-rule product family name; both outcomes set the flag
                        // and end the loop.
                        if (l_Node.ParentNode.ParentNode.Attributes[0].Value.Equals(m_COMMONRULEProductFamily))
                        {
                            p_bHasChildren = true;
                            break;
                        }
                        else
                        {
                            p_bHasChildren = true;
                            break;
                        }
                    }
                }
            }
            return l_result;
        }

        /// <summary>
        /// Reports whether a product family and business object pair has any BO keywords. It
        /// reloads the shared BOKeywordCollection component for that pair and checks what came
        /// back. Side effect: on return, the collection in CompList holds the keywords just loaded.
        /// </summary>
        private Result HasBOKeywords(string p_sNodeId, out bool p_bHasChildren)
        {
            Result l_result = Result.Success;
            bool l_bHasChildren = false;

            // The delimiter is unboxed as a char, matching the '|' char that SetDefaultValues
            // stores. Example: "Policy|Vehicle" splits into "Policy" (product family) and
            // "Vehicle" (business object). An id without a delimiter has only one element, and the
            // index [1] lookup throws.
            string[] l_sTreeItemArray = p_sNodeId.Split((char)this.GetStateValue(m_KEYWORDDelimiter));
            string l_sPFName = l_sTreeItemArray[0];
            string l_sBOName = l_sTreeItemArray[1];

            IBOKeywordCollection l_iBOKeywordCollection =
                this.CompList.GetByID(m_BOKEYWORDCOLLECTION) as IBOKeywordCollection;
            if (l_iBOKeywordCollection != null)
            {
                // The collection is cleared first so keywords left from an earlier load are not
                // counted. If Clear fails, no load is attempted and the flag stays false.
                l_result += l_iBOKeywordCollection.Clear();
                if (l_result.IsSuccess)
                {
                    l_result += l_iBOKeywordCollection.LoadBOKeywords(l_sPFName, l_sBOName);
                    if (l_result.IsSuccess)
                    {
                        // Children are reported when the load did not flag NoDataFound, or when it
                        // did but the collection still holds items. Either condition on its own is
                        // enough.
                        if (!l_result.IsNoDataFound || l_iBOKeywordCollection.Count > 0)
                        {
                            l_bHasChildren = true;
                        }
                    }
                    else
                    {
                        // A failed load adds a FAILEDLoad error on top of the load's own result;
                        // the flag stays false.
                        l_result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                            "Unable to load BOKeyword collection object in HasBOKeywords().");
                    }
                }
            }
            else
            {
                l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                    "Unable to get reference of BOKeyword collection object in HasBOKeywords().");
            }
            // The out flag is assigned on every path, including the missing-component path, where
            // it is false.
            p_bHasChildren = l_bHasChildren;

            return l_result;
        }

        /// <summary>
        /// Runs before the right pane changes on a tree click. It checks whether the current add or
        /// modify operation has unsaved input. If so, it shows the "ChangeMode" message instead of
        /// navigating; otherwise it shows the page for the current mode through DisplayCurrentPage.
        /// If the operation mode cannot be read, neither happens.
        /// </summary>
        private Result CheckForOperationModeChange()
        {
            Result l_result = Result.Success;
            string l_sOperation = NullDefault.StringDefault;
            l_result += GetStringStateValue(m_SVOperationMode, ref l_sOperation);
            if (l_result.IsSuccess)
            {
                bool l_bStoreChanges = false;
                // Add mode counts as having pending changes only when the user has checked a node
                // in the new-keyword tree or selected a row in the custom-variable grid. An add
                // with nothing chosen navigates away without asking.
                if (l_sOperation.Equals(m_ADD))
                {
                    string l_strBOMethodsTreeId =
                        this.GetDecoratedName(m_KEYWORDNEWTree);
                    if (l_strBOMethodsTreeId != null && l_strBOMethodsTreeId != "")
                    {
                        StringCollection l_colCheckedNodeIds = null;
                        // A failed read of the checked nodes adds its error to the result but does
                        // not stop the check; the grid is still examined and a page or message is
                        // still shown.
                        l_result += this.GetCheckedNodeIds(l_strBOMethodsTreeId, out l_colCheckedNodeIds);
                        if (l_colCheckedNodeIds != null && l_colCheckedNodeIds.Count > 0)
                        {
                            l_bStoreChanges = true;
                        }
                    }
                    // The grid is only consulted when the tree gave no checked nodes; one source
                    // of pending input is enough.
                    if (!l_bStoreChanges)
                    {
                        string l_strBOKeywordsTreeId =
                            this.GetDecoratedName(m_CUSTOMVARIABLEGrid);
                        if (l_strBOKeywordsTreeId != null && l_strBOKeywordsTreeId.Trim() != "")
                        {
                            GridState l_GridState = this.GetControlValue(l_strBOKeywordsTreeId)
                            as GridState;
                            if (l_GridState != null && l_GridState.SelectedRows.Count > 0)
                            {
                                l_bStoreChanges = true;
                            }
                        }
                    }
                }
                else if (l_sOperation.Equals("Modify"))
                {
                    // Any modify operation is treated as pending without inspecting the controls.
                    // The comparison is an ordinal, case-sensitive Equals against "Modify", so
                    // other casings fall through to DisplayCurrentPage.
                    l_bStoreChanges = true;
                }
                if (l_bStoreChanges)
                {
                    l_result += DisplayMessage("ChangeMode");
                }
                else
                {
                    l_result += DisplayCurrentPage();
                }

            }
            return l_result;
        }

        /// <summary>
        /// Central dispatcher for the right pane, keyed on the current-mode string in state. Each
        /// recognised mode shows a page, a confirmation message or a search. A null state value or
        /// an unrecognised string does nothing and returns Success. DisplayNodeInformation calls
        /// back into this method after rewriting the mode for container nodes.
        /// </summary>
        private Result DisplayCurrentPage()
        {
            Result l_result = Result.Success;
            object l_ObjPage = this.GetStateValue(m_SVCurrentMode);
            if (l_ObjPage != null)
            {
                String l_sPage = Converter.CastToString(l_ObjPage);
                switch (l_sPage)
                {
                    case "Modify Agency Keyword":
                        // Modify cases read the node from the main keyword tree and save it under
                        // the node-id state key before building the modify page. Later save logic
                        // can then find the node without the tree.
                        string l_sNodeId = NullDefault.StringDefault;
                        l_result += this.GetSelectedNodeId(m_KEYWORDTree, out l_sNodeId);
                        if (l_result.IsSuccess)
                        {
                            this.SaveStateValue(m_SVNodeId, l_sNodeId);
                        }
                        if (l_result.IsSuccess)
                        {
                            l_result += DisplayModifyAgencyKeywordPage(l_sNodeId);
                        }
                        break;
                    case "Delete Agency Keyword":
                        // Delete cases for agency keywords, BO keywords and rules show the
                        // confirmation message and then reset the pane with SetDefaultPage. The
                        // custom-variable and derived-keyword delete cases further down only show
                        // their message.
                        l_result += DisplayMessage("DeleteAgencyKeyword");
                        if (l_result.IsSuccess)
                        {
                            l_result += SetDefaultPage();
                        }
                        break;
                    case "Modify BO Keyword":
                        string l_sNodeIdBO = NullDefault.StringDefault;
                        l_result += this.GetSelectedNodeId(m_KEYWORDTree, out l_sNodeIdBO);
                        if (l_result.IsSuccess)
                        {
                            this.SaveStateValue(m_SVNodeId, l_sNodeIdBO);
                        }
                        if (l_result.IsSuccess)
                        {
                            l_result += DisplayModifyBOKeywordPage(l_sNodeIdBO);
                        }
                        break;
                    case "Delete BO Keyword":
                        l_result += DisplayMessage("DeleteBOKeyword");
                        if (l_result.IsSuccess)
                        {
                            l_result += SetDefaultPage();
                        }
                        break;
                    // Rule modification builds its page without reading the tree selection here.
                    case "Modify Rule":
                        l_result += this.DisplayModifyDorverenRulePage();
                        break;
                    case "Delete Rule":
                        l_result += DisplayMessage("DeleteRule");
                        if (l_result.IsSuccess)
                        {
                            l_result += SetDefaultPage();
                        }
                        break;
                    // A plain left click on a tree node; the node's prefix decides what is shown.
                    case "LeftClick":
                        l_result += DisplayNodeInformation();
                        break;
                    case "Import BO Methods":
                        // Import cases save the selected node id under the keyword-node state key
                        // before checking the lookup result. A failed lookup therefore stores
                        // NullDefault.StringDefault under that key.
                        string l_sKeywordNodeId = NullDefault.StringDefault;
                        l_result += this.GetSelectedNodeId(m_KEYWORDTree, out l_sKeywordNodeId);
                        this.SaveStateValue(m_SVKeywordNodeId, l_sKeywordNodeId);
                        if (l_result.IsSuccess)
                        {
                            // The add page is shown first and the shared rule component is cleared
                            // afterwards, so the form starts without values left from a previously
                            // viewed rule.
                            l_result += DisplayAddDorverenRulePage(false);
                            if (l_result.IsSuccess)
                            {
                                // The literal "KeywordRule" is the same key as the m_RULE constant
                                // under which SetDefaultValues registers the rule component.
                                IKeywordRule l_iKeywordRule =
                                    this.CompList.GetByID("KeywordRule") as IKeywordRule;
                                if (l_iKeywordRule != null)
                                {
                                    l_result += l_iKeywordRule.Clear();
                                }
                                else
                                {
                                    l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                                        "Unable to get Rule object from complist in DisplayCurrentPage.");
                                }
                            }
                        }
                        break;
                    case "Import Agency Methods":
                        // Assigned rather than declared because a local declared in one case
                        // section is in scope for the whole switch block in C#.
                        l_sKeywordNodeId = NullDefault.StringDefault;
                        l_result += this.GetSelectedNodeId(m_KEYWORDTree, out l_sKeywordNodeId);
                        this.SaveStateValue(m_SVKeywordNodeId, l_sKeywordNodeId);
                        if (l_result.IsSuccess)
                        {
                            l_result += DisplayAddAgencyRulePage(false);
                            if (l_result.IsSuccess)
                            {
                                IKeywordRule l_iKeywordRule =
                                    this.CompList.GetByID("KeywordRule") as IKeywordRule;
                                if (l_iKeywordRule != null)
                                {
                                    l_result += l_iKeywordRule.Clear();
                                }
                                else
                                {
                                    l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                                        "Unable to get Rule object from complist in DisplayCurrentPage.");
                                }
                            }
                        }
                        break;
                    case "Import BO Keywords":
                        l_sKeywordNodeId = NullDefault.StringDefault;
                        l_result += this.GetSelectedNodeId(m_KEYWORDTree, out l_sKeywordNodeId);
                        this.SaveStateValue(m_SVKeywordNodeId, l_sKeywordNodeId);
                        if (l_result.IsSuccess)
                        {
                            // Same pattern as the rule imports: show the add page, then clear the
                            // shared BO keyword component.
                            l_result += DisplayAddBOKeywordPage(false);
                            if (l_result.IsSuccess)
                            {
                                IBOKeyword l_iBOKeyword = this.CompList.GetByID(m_BOKEYWORD) as IBOKeyword;
                                if (l_iBOKeyword != null)
                                {
                                    l_result += l_iBOKeyword.Clear();
                                }
                                else
                                {
                                    l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                                        "Unable to get BOKeyword object from complist in DisplayCurrentPage.");
                                }
                            }
                        }
                        break;
                    case "Import Agency Keywords":
                        l_sKeywordNodeId = NullDefault.StringDefault;
                        l_result += this.GetSelectedNodeId(m_KEYWORDTree, out l_sKeywordNodeId);
                        this.SaveStateValue(m_SVKeywordNodeId, l_sKeywordNodeId);
                        if (l_result.IsSuccess)
                        {
                            l_result += DisplayAddAgencyKeywordPage(false);
                            if (l_result.IsSuccess)
                            {
                                IAgencyKeyword l_iAgencyKeyword =
                                    this.CompList.GetByID(m_AGENCYKEYWORD) as IAgencyKeyword;
                                if (l_iAgencyKeyword != null)
                                {
                                    l_result += l_iAgencyKeyword.Clear();
                                }
                                else
                                {
                                    l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                                        "Unable to get AgencyKeyword object from complist in DisplayCurrentPage.");
                                }
                            }
                        }
                        break;
                    case "Import Custom Variables":
                        // Only the import page is shown here; no component is cleared for this
                        // mode.
                        l_result += DisplayImportCustomVariablesPage(true);
                        break;
                    case "Add Custom Variable":
                        // The add page is shown before the shared custom-variable component is
                        // cleared, mirroring the import cases.
                        l_result += DisplayAddCustomVariablesPage();
                        if (l_result.IsSuccess)
                        {
                            IAgencyVariables l_iAgencyVariables =
                                this.CompList.GetByID(m_CUSTOMVARIABLE) as AgencyVariables.IAgencyVariables;
                            if (l_iAgencyVariables != null)
                            {
                                l_result += l_iAgencyVariables.Clear();
                            }
                            else
                            {
                                l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                                    "Unable to get Custom Variable object from CompList in DisplayCurrentPage.");
                            }
                        }
                        break;
                    case "Modify Custom Variable":
                        l_result += DisplayModifyCustomVariablePage();
                        break;
                    case "Delete Custom Variable":
                        l_result += DisplayMessage("DeleteCustomVariable");
                        break;
                    // Creating a derived keyword starts from empty components and an empty
                    // session. The derived keyword and its collection are cleared, then
                    // ClearSession empties the rule tables and flags. The create page is shown
                    // only if every one of those steps succeeded, because the result accumulates
                    // any failure.
                    case "Create Derived Keyword":
                        IDerivedKeyword l_iDerivedKeyword =
                            this.CompList.GetByID(m_DERIVEDKEYWORD) as IDerivedKeyword;
                        if (l_iDerivedKeyword != null)
                        {
                            l_result += l_iDerivedKeyword.Clear();
                        }
                        else
                        {
                            l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                                "Unable to get Derived Keyword object from CompList in DisplayCurrentPage.");
                        }

                        IDerivedKeywordCollection l_IDerivedKeywordCollection =
                            this.CompList.GetByID(m_DERIVEDKEYWORDCOLLECTION) as IDerivedKeywordCollection;
                        if (l_IDerivedKeywordCollection != null)
                        {
                            l_result += l_IDerivedKeywordCollection.Clear();
                        }
                        else
                        {
                            l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                                "Unable to get Derived Keyword Collection object from CompList in DisplayCurrentPage.");
                        }

                        // ClearSession runs even when a component lookup above failed; only the
                        // page display is skipped.
                        l_result += this.ClearSession();
                        if (l_result.IsSuccess)
                        {
                            l_result += DisplayCreateDerivedKeywordPage();
                        }
                        break;
                    case "Modify Derived Keyword":
                        l_result += this.DisplayModifyDerivedKeywordPage();
                        break;
                    case "Delete Derived Keyword":
                        l_result += this.DisplayMessage("ConfirmDeleteDerivedKeyword");
                        break;
                    case "Search":
                        // Search discards derived-rule session data and blanks the pane before
                        // running the search, so stale details are not shown next to results.
                        l_result += this.ClearSession();
                        if (l_result.IsSuccess)
                        {
                            l_result += SwapView(m_RIGHTPAGEUcc,
                                this.PagePath + "/ManageKeywordBlank.ascx");
                        }
                        if (l_result.IsSuccess)
                        {
                            l_result += this.SearchKeyword();
                        }
                        break;
                }
            }
            return l_result;
        }

        /// <summary>
        /// Discards the in-progress derived-keyword rule editing session. The rule and
        /// rule-parameter DataTables in state keep their schema and stay in state with all rows
        /// removed. The pop-up, edited-rule and deleted-rule state values are removed. The
        /// rule-parameter collection and derived-keyword-rule components are reset. Missing
        /// components are skipped without adding an error.
        /// </summary>
        private Result ClearSession()
        {
            Result l_result = Result.Success;
            object l_ObjDerivedKeywordRule = this.GetStateValue(m_SVDTDerivedRule);
            if (l_ObjDerivedKeywordRule != null)
            {
                // Rows are cleared in place rather than clearing the state value, so the table
                // object created with its schema can be reused.
                DataTable l_DTDerivedRule = (DataTable)l_ObjDerivedKeywordRule;
                l_DTDerivedRule.Rows.Clear();
            }
            object l_ObjDerivedKeywordRuleParameter = this.GetStateValue(m_SVDTDerivedRuleParameter);
            if (l_ObjDerivedKeywordRuleParameter != null)
            {
                DataTable l_DTDerivedRuleParameter = (DataTable)l_ObjDerivedKeywordRuleParameter;
                l_DTDerivedRuleParameter.Rows.Clear();
            }
            // Each state value is only cleared when present.
            object l_Obj = this.GetStateValue(m_SVIsMsgPopUpOnChange);
            if (l_Obj != null)
            {
                this.ClearStateValue(m_SVIsMsgPopUpOnChange);
            }
            object l_ObjEditedRule = this.GetStateValue(m_SVEditedRule);
            if (l_ObjEditedRule != null)
            {
                this.ClearStateValue(m_SVEditedRule);
            }
            object l_ObjDeletedRule = this.GetStateValue(m_SVDeletedRule);
            if (l_ObjDeletedRule != null)
            {
                this.ClearStateValue(m_SVDeletedRule);
            }
            // Resetting the components last keeps them consistent with the emptied tables above.
            IRuleParameterCollection l_IRuleParameterCollection =
                this.CompList.GetByID(m_RULEPARAMETERCOLLECTION) as IRuleParameterCollection;
            if (l_IRuleParameterCollection != null)
            {
                l_result += l_IRuleParameterCollection.Clear();
            }
            IDerivedKeywordRule l_IDerivedKeywordRule =
                this.CompList.GetByID(m_DERIVEDKEYWORDRULE) as IDerivedKeywordRule;
            if (l_IDerivedKeywordRule != null)
            {
                l_result += l_IDerivedKeywordRule.Clear();
            }
            return l_result;
        }

        /// <summary>
        /// Shows the detail page for the node selected in the main keyword tree. Every node-id
        /// prefix constant is a distinct five-character code, so at most one branch below matches.
        /// Leaf nodes carry a numeric key after the delimiter and load a component by that key.
        /// Container nodes switch the current mode to an import mode and re-dispatch. Anything
        /// else, including the top-level Keywords and Rules nodes, resets the pane.
        /// </summary>
        private Result DisplayNodeInformation()
        {
            Result l_result = Result.Success;
            string l_sNode = NullDefault.StringDefault;
            int l_iKey = NullDefault.IntDefault;

            // If the selection cannot be read, nothing else runs and the error is returned.
            l_result += GetSelectedNodeId(m_KEYWORDTree, out l_sNode);

            if (l_result.IsSuccess)
            {
                if (l_sNode.StartsWith(m_BOKeywordNodeId))
                {
                    // Leaf ids have the form prefix, delimiter, key. Example: "KBPBK|42" splits
                    // into "KBPBK" and "42", and CastToInt gives key 42.
                    string[] l_sTreeItemArray = l_sNode.Split((char)this.GetStateValue(m_KEYWORDDelimiter));
                    l_iKey = Converter.CastToInt(l_sTreeItemArray[1]);
                    IBOKeyword l_iBOKeyword =
                        this.CompList.GetByID(m_BOKEYWORD) as IBOKeyword;
                    if (l_iBOKeyword != null)
                    {
                        // The key is set on the shared component before LoadByKey, so the load
                        // reads the record for this node.
                        l_iBOKeyword.BOKeywordKey = l_iKey;
                        l_result += l_iBOKeyword.LoadByKey();
                        if (l_result.IsSuccess)
                        {
                            // When the key finds no record, no page is shown and the operation
                            // mode is left unchanged.
                            if (!l_result.IsNoDataFound)
                            {
                                l_result += DisplayBOKeywordInformationPage(l_iBOKeyword);
                                if (l_result.IsSuccess)
                                {
                                    // The operation mode is cleared once the information page is
                                    // shown, because viewing is not an add or modify. A following
                                    // click then navigates without the change prompt.
                                    this.SaveStateValue(m_SVOperationMode, NullDefault.StringDefault);
                                }
                            }
                        }
                        else
                        {
                            l_result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                                "Unable to load BOKeyword object in DisplayNodeInformation.");
                        }

                    }
                    else
                    {
                        l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                            "Unable to get reference of BOKeyword object from complist in DisplayNodeInformation.");
                    }
                }
                else if (l_sNode.StartsWith(m_AgencyKeywordNodeId))
                {
                    string[] l_sTreeItemArray = l_sNode.Split((char)this.GetStateValue(m_KEYWORDDelimiter));
                    l_iKey = Converter.CastToInt(l_sTreeItemArray[1]);
                    IAgencyKeyword l_iAgencyKeyword =
                        this.CompList.GetByID(m_AGENCYKEYWORD) as IAgencyKeyword;
                    if (l_iAgencyKeyword != null)
                    {
                        l_iAgencyKeyword.AgencyKeywordKey = l_iKey;
                        l_result += l_iAgencyKeyword.LoadByKey();
                        if (l_result.IsSuccess)
                        {
                            if (!l_result.IsNoDataFound)
                            {
                                l_result += DisplayAgencyKeywordInformationPage(l_iAgencyKeyword);
                                if (l_result.IsSuccess)
                                {
                                    this.SaveStateValue(m_SVOperationMode, NullDefault.StringDefault);
                                }
                            }
                        }
                        else
                        {
                            l_result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                                "Unable to load AgencyKeyword object in DisplayNodeInformation.");
                        }

                    }
                    else
                    {
                        l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                            "Unable to get reference of AgencyKeyword object from complist in DisplayNodeInformation.");
                    }
                }
                else if (l_sNode.StartsWith(m_BORuleNodeId) ||
                         l_sNode.StartsWith(m_CommonRuleNodeId) ||
                         l_sNode.StartsWith(m_AgencyRuleNodeId))
                {
                    string[] l_sTreeItemArray = l_sNode.Split((char)this.GetStateValue(m_KEYWORDDelimiter));
                    l_iKey = Converter.CastToInt(l_sTreeItemArray[1]);
                    // Rule, custom-variable and derived-keyword leaves only load when the key is
                    // greater than 1. Keys of 0 or 1 fall through and return Success without
                    // changing the pane.
                    if (l_iKey > 1)
                    {
                        IKeywordRule l_iKeywordRule =
                            this.CompList.GetByID("KeywordRule") as IKeywordRule;
                        if (l_iKeywordRule != null)
                        {
                            l_iKeywordRule.RuleKey = l_iKey;
                            l_result += l_iKeywordRule.LoadByKey();
                            if (l_result.IsSuccess)
                            {
                                if (!l_result.IsNoDataFound)
                                {
                                    l_result += DisplayRuleInformationPage(l_iKeywordRule);
                                }
                                // Unlike the keyword branches, this clears the operation mode even
                                // when the load found no data, because the check sits outside the
                                // NoDataFound test.
                                if (l_result.IsSuccess)
                                {
                                    this.SaveStateValue(m_SVOperationMode, NullDefault.StringDefault);
                                }
                            }
                            else
                            {
                                l_result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                                    "Unable to load Rule object in DisplayNodeInformation.");
                            }

                        }
                        else
                        {
                            l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                                "Unable to get reference of BOKeyword object from complist in DisplayNodeInformation.");
                        }
                    }
                }
                else if (l_sNode.StartsWith(m_CustomVariablesNodeId))
                {
                    string[] l_sTreeItemArray = l_sNode.Split((char)this.GetStateValue(m_KEYWORDDelimiter));
                    l_iKey = Converter.CastToInt(l_sTreeItemArray[1]);
                    if (l_iKey > 1)
                    {
                        IAgencyVariables l_iAgencyVariable =
                            this.CompList.GetByID(m_CUSTOMVARIABLE) as AgencyVariables.IAgencyVariables;
                        if (l_iAgencyVariable != null)
                        {
                            l_iAgencyVariable.VariableKey = l_iKey;
                            l_result += l_iAgencyVariable.LoadByKey();
                            if (l_result.IsSuccess)
                            {
                                // The variable's associated Keyword is loaded as a second step,
                                // only after the variable itself loaded successfully.
                                l_result += l_iAgencyVariable.Keyword.LoadByKey();
                            }
                            if (l_result.IsSuccess)
                            {
                                if (!l_result.IsNoDataFound)
                                {
                                    l_result += DisplayCustomVariableInformationPage(l_iAgencyVariable);
                                }
                                if (l_result.IsSuccess)
                                {
                                    this.SaveStateValue(m_SVOperationMode, NullDefault.StringDefault);
                                }
                            }
                            else
                            {
                                l_result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                                    "Unable to load AgencyVariable object in DisplayNodeInformation.");
                            }

                        }
                        else
                        {
                            l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                                "Unable to get reference of AgencyVariables object from CompList in DisplayNodeInformation.");
                        }
                    }
                }
                else if (l_sNode.StartsWith(m_DerivedKeywordNodeId))
                {
                    string[] l_sTreeItemArray = l_sNode.Split((char)this.GetStateValue(m_KEYWORDDelimiter));
                    l_iKey = Converter.CastToInt(l_sTreeItemArray[1]);
                    if (l_iKey > 1)
                    {
                        IDerivedKeyword l_iDerivedKeyword =
                            this.CompList.GetByID(m_DERIVEDKEYWORD) as IDerivedKeyword;
                        if (l_iDerivedKeyword != null)
                        {
                            // The derived keyword is cleared before the new key is set, so fields
                            // from the previously shown keyword cannot carry over into this load.
                            l_result += l_iDerivedKeyword.Clear();
                            l_iDerivedKeyword.DerivedKeywordKey = l_iKey;
                            l_result += l_iDerivedKeyword.LoadByKey();
                            if (l_result.IsSuccess)
                            {
                                if (!l_result.IsNoDataFound)
                                {
                                    l_result += DisplayDerivedKeywordInformationPage(l_iDerivedKeyword);
                                }
                                if (l_result.IsSuccess)
                                {
                                    this.SaveStateValue(m_SVOperationMode, NullDefault.StringDefault);
                                }
                            }
                            else
                            {
                                l_result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                                    "Unable to load DerivedKeyword object in DisplayNodeInformation.");
                            }

                        }
                        else
                        {
                            l_result += new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error,
                                "Unable to get reference of DerivedKeyword object from CompList in DisplayNodeInformation.");
                        }
                    }
                }
                else if (l_sNode.StartsWith(m_BOKeywordId) ||
                         l_sNode.StartsWith(m_BOKeywordPFId) ||
                         l_sNode.StartsWith(m_BOKeywordBOId))
                {
                    // Container nodes under BO keywords open the import page by storing the
                    // matching mode and re-entering DisplayCurrentPage. That case does not call
                    // back here, so the recursion stops after one level. The new mode stays in
                    // state after this click.
                    this.SaveStateValue(m_SVCurrentMode, "Import BO Keywords");
                    l_result += DisplayCurrentPage();
                }
                else if (l_sNode.StartsWith(m_AgencyKeywordId) ||
                         l_sNode.StartsWith(m_AgencyKeywordPFId) ||
                         l_sNode.StartsWith(m_AgencyKeywordBOId))
                {
                    this.SaveStateValue(m_SVCurrentMode, "Import Agency Keywords");
                    l_result += DisplayCurrentPage();
                }
                else if (l_sNode.StartsWith(m_CommonRuleId) ||
                         l_sNode.StartsWith(m_CommonRuleCategoryId) ||
                         l_sNode.StartsWith(m_BORuleId) ||
                         l_sNode.StartsWith(m_BORulePFId) ||
                         l_sNode.StartsWith(m_BORuleBOId) ||
                         l_sNode.StartsWith(m_BORuleCategoryId))
                {
                    // Common-rule and BO-rule containers both map to the BO-methods import mode.
                    this.SaveStateValue(m_SVCurrentMode, "Import BO Methods");
                    l_result += DisplayCurrentPage();
                }
                else if (l_sNode.StartsWith(m_AgencyRuleId) ||
                         l_sNode.StartsWith(m_AgencyRulePFId) ||
                         l_sNode.StartsWith(m_AgencyRuleBOId) ||
                         l_sNode.StartsWith(m_AgencyRuleCategoryId))
                {
                    // Agency-rule containers map to the agency-methods import mode.
                    this.SaveStateValue(m_SVCurrentMode, "Import Agency Methods");
                    l_result += DisplayCurrentPage();
                }
                else if (l_sNode.StartsWith(m_CustomVariableId))
                {
                    // Only the custom-variables root prefix reaches this branch; custom-variable
                    // leaves were handled earlier by their own prefix.
                    this.SaveStateValue(m_SVCurrentMode, "Import Custom Variables");
                    l_result += DisplayCurrentPage();
                }
                else
                {
                    // Unmatched prefixes, such as the top-level Keywords and Rules nodes and
                    // derived-keyword categories, reset the pane to its blank default.
                    l_result += SetDefaultPage();
                }
            }
            return l_result;
        }
    }
}
