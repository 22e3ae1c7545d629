/*
 * Builds the keyword tree's custom variable branch and derived keyword category nodes, and handles
 * the menu and button events for importing, selecting, creating, modifying and deleting custom
 * variables. Tree changes are queued on the page as commands (add, replace, reset) that carry
 * TreeNodeWeb objects. SetNodeAttributes sets each node's icon, check box, tooltip and context
 * menu. Node ids are segments joined by the delimiter kept in state: the first segment picks the
 * icon and a later segment carries a record key. Importing runs from
 * DisplayImportCustomVariablesPage through the grid selection to CreateCustomVariables, which adds
 * a keyword per selected row and then reloads the branch. Most methods return a Result built up
 * with +=, and later steps usually run only while it still reports success.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.AgencyVariables;
using System.Data;
using System.Collections;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using System.Web.UI;

namespace Welririx.Core.DataOutput
{
    public partial class ManageKeywordAndRuleApplet : Welririx.UI.Web.ChildVisualApplet
    {
        /// <summary>
        /// Builds a node from the id and text, queues a CmdAddTreeNode under p_sParentNodeId in
        /// tree p_sTreeId, and only if queuing succeeded applies the remaining flags through
        /// SetNodeAttributes. p_bExpandParent goes both to the command and to the node's own
        /// IsInitiallyExpanded.
        /// </summary>
        private Result AddTreeNode(string p_sTreeId, string p_sNodeId, string p_sDisplayNodeText, string p_sParentNodeId, bool p_bHasChildren,
             Hashtable p_htMenuContextAndEventName, bool p_bExpandParent, bool p_bHasCheckBox, string p_sDataType, bool p_bIsSorted, string p_sToolTip)
        {
            Result result = Result.Success;
            // Add tree node to collection
            TreeNodeWeb newNode = new TreeNodeWeb(
                                              p_sNodeId,
                                              p_sDisplayNodeText);
            if (newNode != null)
            {
                // The add command is queued before the attributes are set, and the attribute step
                // is skipped when queuing reports failure.
                result += Page.AddCommand(new CmdAddTreeNode(
                                              p_sTreeId,
                                              p_sParentNodeId,
                                              newNode,
                                              p_bExpandParent
                                              ));

                // Add node attributes like menu, expansion, image, sorting, etc.
                if (result.IsSuccess)
                {
                    // Passes every caller option through unchanged, so the icon, menu, check box
                    // and tooltip rules all live in SetNodeAttributes.
                    result += SetNodeAttributes(
                                    newNode,
                                    p_bHasChildren,
                                    p_htMenuContextAndEventName,
                                    p_bExpandParent,
                                    p_bHasCheckBox,
                                    p_sDataType,
                                    p_bIsSorted,
                                    p_sToolTip
                                    );
                }
            }
            else
            {
                result += new Result(
                    this,
                    ResultCodesApplet.NOCONTROLFound,
                    ResultSeverity.Error,
                    "Unable to get Tree Node Web control in AddTreeNode(). "
                    );
            }
            return result;
        }

        /// <summary>
        /// Swaps an existing node for a new one with the same id, for example to drop the children
        /// of the Custom Variables node. The new node is never expanded, gets no tooltip and is
        /// given an empty data type.
        /// </summary>
        private Result ReplaceTreeNode(string p_sTreeId, string p_sNodeId, string p_sDisplayNodeText,
            bool p_bHasChildren, Hashtable p_htMenuContextAndEventName, bool p_bHasCheckBox)
        {
            Result result = Result.Success;
            // Add tree node to collection
            TreeNodeWeb newNode = new TreeNodeWeb(
                                              p_sNodeId,
                                              p_sDisplayNodeText);
            if (newNode != null)
            {
                // The replace command names the same id twice: once for the node to find in the
                // tree and once inside the new TreeNodeWeb.
                result += Page.AddCommand(new CmdTreeReplaceNode(
                                              p_sTreeId,
                                              p_sNodeId,
                                              newNode)
                                              );


                // Add node attributes like menu, expansion, image, sorting, etc.
                if (result.IsSuccess)
                {
                    // Because the data type is "", a node whose first id segment is one of the
                    // group ids in GetNodeImageUrl ends up with the "otherDoc" icon. Other node
                    // ids get "none" or the empty default.
                    result += SetNodeAttributes(
                                    newNode,
                                    p_bHasChildren,
                                    p_htMenuContextAndEventName,
                                    false,
                                    p_bHasCheckBox,
                                    "",
                                    false,
                                    null
                                    );
                }
            }
            else
            {
                result += new Result(
                    this,
                    ResultCodesApplet.NOCONTROLFound,
                    ResultSeverity.Error,
                    "Unable to get Tree Node Web control in AddTreeNode(). "
                    );
            }
            return result;
        }

        /// <summary>
        /// Fills in a node's display attributes from the caller's flags and returns an error Result
        /// only when the node is null. The icon is chosen in order: the Common rule node, then
        /// nodes flagged as having no children, then the lookup by id and data type.
        /// </summary>
        private Result SetNodeAttributes(TreeNodeWeb p_trNewNode, bool p_bHasChildren,
            Hashtable p_htMenuContextAndEventName, bool p_bExpandParent, bool p_bHasCheckBox,
            string p_sDataType, bool p_bIsSorted, string p_sToolTip)
        {
            Result result = Result.Success;
            if (p_trNewNode != null)
            {
                // Whether the node starts expanded comes straight from the caller's expand flag.
                p_trNewNode.IsInitiallyExpanded = p_bExpandParent;
                // The Common rule node is matched by both its id prefix and its exact display text
                // "Common", so a node with the same prefix but different text falls through to the
                // later rules.
                if (p_trNewNode.NodeId.StartsWith(m_CommonRuleId) && p_trNewNode.DisplayText == "Common")
                {
                    p_trNewNode.IconUrl = "none";
                }
                else if (p_trNewNode.NodeId.EndsWith(m_NOChildNodes))
                {
                    // An id ending with the m_NOChildNodes marker also gets no icon, whatever its
                    // data type.
                    p_trNewNode.IconUrl = "none";
                }
                else
                {
                    // All other nodes get an icon from GetNodeImageUrl, which looks at the first
                    // id segment and may defer to the data type.
                    p_trNewNode.IconUrl = GetNodeImageUrl(p_trNewNode.NodeId, p_sDataType);
                }

                // Add tool tip
                if (p_sToolTip != null)
                {
                    // A null tooltip leaves the node's tooltip as it was, while an empty string is
                    // still assigned.
                    p_trNewNode.ToolTip = p_sToolTip;
                }

                // Add check box
                if (p_bHasCheckBox)
                {
                    // Check boxes always start unchecked. When p_bHasCheckBox is false,
                    // HasCheckBox is not touched.
                    p_trNewNode.HasCheckBox = true;
                    p_trNewNode.CheckedState = TreeCheckedState.Unchecked;
                }

                // Add context menu
                if (p_htMenuContextAndEventName != null)
                {
                    string key = null;
                    string val = null;
                    MenuCommand menuCmd = null;
                    // Each hashtable entry becomes one menu item: the key is the label shown and
                    // the value is the handler name, for example "Add Custom Variable" mapped to
                    // "OnClickAddCustomVariable". Hashtable does not keep insertion order, so the
                    // menu order is not fixed.
                    foreach (DictionaryEntry menuContextAndEventName in p_htMenuContextAndEventName)
                    {
                        if (!result.IsSuccess)
                            break;
                        // Keys and values go through Converter.CastToString before they are used
                        // to build the MenuCommand.
                        key = Converter.CastToString(menuContextAndEventName.Key);
                        val = Converter.CastToString(menuContextAndEventName.Value);
                        menuCmd = new MenuCommand(key, val);
                        p_trNewNode.ContextMenu.Add(menuCmd);
                    }
                }

                // Add might have children
                if (p_bHasChildren)
                {
                    // MightHaveChildren mirrors p_bHasChildren exactly, so callers control whether
                    // the tree offers to expand the node.
                    p_trNewNode.MightHaveChildren = true;
                }
                else
                {
                    p_trNewNode.MightHaveChildren = false;
                }
            }
            else
            {
                result += new Result
                    (
                        this,
                        ResultCodesApplet.NULLObject,
                        ResultSeverity.Error,
                        "NULL Tree Node Web control in SetNodeAttributes(). "
                    );
            }
            return result;
        }

        /// <summary>
        /// Picks a node icon from the first segment of the node id. Group nodes get a data type
        /// icon, the listed container and category ids get "none", and any other prefix keeps
        /// NullDefault.StringDefault.
        /// </summary>
        private string GetNodeImageUrl(string p_sNodeId, string p_sDataType)
        {
            string sUrl = NullDefault.StringDefault;
            // Splits on the delimiter kept in state and switches on segment zero. An id with no
            // delimiter is compared whole.
            switch (p_sNodeId.Split((char)GetStateValue(m_KEYWORDDelimiter))[0])
            {
                case m_CustomVariablesNodeId:
                case m_BOKeywordNodeId:
                case m_AgencyKeywordNodeId:
                case m_DerivedKeywordNodeId:
                case m_CommonRuleNodeId:
                case m_BORuleNodeId:
                case m_AgencyRuleNodeId:
                    // For these group ids the icon follows the data type. For example, a custom
                    // variable with data type "Currency" resolves to "typenumber".
                    sUrl = GetNodeImageUrlForDataType(p_sDataType);
                    break;
                // The remaining cases all assign "none". Each grouped label shares that one
                // result.
                case m_KeywordId:
                    sUrl = "none";
                    break;
                case m_RuleId:
                    sUrl = "none";
                    break;
                case m_CustomVariableId:
                    sUrl = "none";
                    break;
                case m_BOKeywordId:
                    sUrl = "none";
                    break;
                case m_AgencyKeywordId:
                    sUrl = "none";
                    break;
                case m_DerivedKeywordId:
                    sUrl = "none";
                    break;
                case m_BORuleId:
                    sUrl = "none";
                    break;
                case m_AgencyRuleId:
                    sUrl = "none";
                    break;
                case m_BOKeywordPFId:
                case m_AgencyKeywordPFId:
                case m_BORulePFId:
                case m_AgencyRulePFId:
                    sUrl = "none";
                    break;
                case m_BOKeywordBOId:
                case m_AgencyKeywordBOId:
                case m_BORuleBOId:
                case m_AgencyRuleBOId:
                    sUrl = "none";
                    break;
                case m_DerivedKeywordCategoryId:
                case m_CommonRuleCategoryId:
                case m_BORuleCategoryId:
                    sUrl = "none";
                    break;

                // An unmatched prefix leaves sUrl at NullDefault.StringDefault rather than "none".
                default:
                    break;
            }
            return sUrl;
        }

        /// <summary>
        /// Maps a data type name to an icon key. The match is on exact, case-sensitive text.
        /// </summary>
        private string GetNodeImageUrlForDataType(string p_sDataType)
        {
            //returns the appropriate image for the respective data type.
            string sUrl = NullDefault.StringDefault;
            // Several names share one icon: "String", "Text" and "Char" give "typestring", and
            // "Integer", "Currency", "Double" and "Float" give "typenumber".
            switch (p_sDataType)
            {
                case "String":
                case "Text":
                case "Char":
                    sUrl = "typestring";
                    break;
                case "Boolean":
                    sUrl = "typebool";
                    break;
                case "Integer":
                case "Currency":
                case "Double":
                case "Float":
                    sUrl = "typenumber";
                    break;
                case "DateTime":
                    sUrl = "typedate";
                    break;
                case "BusinessObject":
                    sUrl = "page";
                    break;
                case "BusinessObjectCollection":
                    sUrl = "typecollection";
                    break;
                case "None":
                    sUrl = "otherDoc";
                    break;
                case "Object":
                    sUrl = "otherDoc";
                    break;
                // Any name not listed, including null or "", falls back to "otherDoc", the same as
                // "None" and "Object".
                default:
                    sUrl = "otherDoc";
                    break;
            }
            return sUrl;
        }


        /// <summary>
        /// Adds the Derived Keywords node under the keyword root when asked, then one child node
        /// per distinct category. Category nodes are added even when the root is not, as long as
        /// the category lookup succeeds.
        /// </summary>
        private Result AddExistingDerivedKeywordsNode(bool addRootDerievedkeywordNode)// Derived keyword node
        {
            Result result = Result.Success;
            Hashtable htContextAndEventName = new Hashtable();

            // The "Add Derived Keyword" menu item appears only for users with create permission.
            // The same hashtable is shared by the root node and every category node.
            if (CurrentUser.HasAccess(m_CREATEPermission))
            {
                htContextAndEventName.Add(
                                     "Add Derived Keyword",
                                     "OnClickAddDerivedKeywords"
                                     );
            }

            bool bHasCategories = false;
            DataSet dsCategories = null;
            // Fills bHasCategories and dsCategories. Both are read only after this call reports
            // success.
            result += GetAllExistingDerivedKeywordsCategory(out bHasCategories, out dsCategories);
            if (result.IsSuccess)
            {
                // The root's has-children flag comes from the category lookup, so the root offers
                // expansion only when categories exist.
                if (addRootDerievedkeywordNode)
                {
                    result += AddTreeNode(
                                    m_KEYWORDTree,
                                    m_DerivedKeywordId,
                                    "Derived Keywords",
                                    m_KeywordId,
                                    bHasCategories,
                                    htContextAndEventName,
                                    true,
                                    false,
                                    "",
                                    false
                                    );
                }
            }

            // Category nodes
            if (result.IsSuccess)
            {
                // dsCategories is read only when bHasCategories is true, and then only from its
                // first table.
                if (bHasCategories)
                {
                    // Tracks names already added so that duplicate rows give one node each. For
                    // example, rows "A", "B", "A" yield two nodes, A and B.
                    ArrayList alAddedCategories = new ArrayList();
                    string sCategory;
                    foreach (DataRow drCategory in dsCategories.Tables[0].Rows)
                    {
                        sCategory = Converter.CastToString(drCategory["Category"]);
                        if (!alAddedCategories.Contains(sCategory))
                        {
                            alAddedCategories.Add(sCategory);
                            // The category node id is the category prefix, the delimiter and the
                            // category text. The node is added under the Derived Keywords node
                            // with expansion offered and sorting requested.
                            result += AddTreeNode(
                                            m_KEYWORDTree,
                                            m_DerivedKeywordCategoryId + GetStateValue(m_KEYWORDDelimiter).ToString() + sCategory,
                                            sCategory,
                                            m_DerivedKeywordId,
                                            true,
                                            htContextAndEventName,
                                            false,
                                            false,
                                            "",
                                            true
                                            );
                            // The first failed add stops the loop, so later categories are not
                            // added.
                            if (!result.IsSuccess)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Adds one child node per custom variable under the Custom Variables node. When there are
        /// none, it replaces that node with a childless one whose menu offers import and add.
        /// </summary>
        private Result AddExistingCustomVariables(bool bExpand)// Keyword Node
        {
            Result result = Result.Success;

            // Reads the keyword collection from the component list. A missing or wrongly typed
            // component gives a NULLCompList error and no tree change.
            IKeywordSetupCollection objCustomVariables = CompList.GetByID(m_KEYWORDCOLLECTION) as IKeywordSetupCollection;

            if (objCustomVariables != null)
            {
                Hashtable htContextAndEventName = new Hashtable();
                // Modify and delete menu items depend on separate permissions, so a user may see
                // one, both or neither.
                if (CurrentUser.HasAccess(m_MODIFYPermission))
                {
                    htContextAndEventName.Add(
                                        "Modify Custom Variable",
                                        "OnClickModifyCustomVariable"
                                        );
                }

                if (CurrentUser.HasAccess(m_DELETEPermission))
                {
                    htContextAndEventName.Add(
                                        "Delete Custom Variable",
                                        "OnClickRemoveCustomVariable"
                                        );
                }
                // The count check picks between listing the variables and resetting the parent
                // node to an empty state.
                if (objCustomVariables.AgencyVariables.Count > 0)
                {
                    foreach (IKeywordSetup keyword in objCustomVariables.AgencyVariables)
                    {
                        // The child id is the custom variables prefix, the delimiter and the
                        // variable's DetailsKey, and the display text is its Name. The icon comes
                        // from the variable's DataType name, the node has no children, and bExpand
                        // is passed as the expand flag.
                        result += AddTreeNode(
                                        m_KEYWORDTree,
                                        m_CustomVariablesNodeId + GetStateValue(m_KEYWORDDelimiter).ToString() + keyword.DetailsKey,
                                        keyword.Name,
                                        m_CustomVariableId,
                                        false,
                                        htContextAndEventName,
                                        bExpand,
                                        false,
                                        keyword.DataType.ToString(),
                                        true
                                        );
                        if (!result.IsSuccess)
                        {
                            break;
                        }
                    }
                }
                else //No Custom Variables.
                {
                    // This menu is built only for the empty case and replaces the whole Custom
                    // Variables node, so the parent no longer offers expansion.
                    Hashtable htContxtAndEventName = new Hashtable();
                    if (CurrentUser.HasAccess(m_CREATEPermission))
                    {
                        htContxtAndEventName.Add(
                                            "Import All Custom Variables",
                                            "OnClickImportCustomVariables"
                                            );
                        htContxtAndEventName.Add(
                                            "Add Custom Variable",
                                            "OnClickAddCustomVariable"
                                            );
                    }
                    // Replacing rather than adding keeps the existing node's position while
                    // clearing its has-children flag and menu.
                    result += ReplaceTreeNode
                            (
                                m_KEYWORDTree,
                                m_CustomVariableId,
                                "Custom Variables",
                                false,
                                htContxtAndEventName,
                                false
                            );
                }
            }
            else
            {
                // Reached when the keyword collection component cannot be obtained. The error is
                // added to the result and the tree is left unchanged.
                result += (new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "Null Component in AddExistingCustomVariables."));
            }

            return result;
        }

        /// <summary>
        /// Records the "Import Custom Variables" mode in state and lets CheckForOperationModeChange
        /// act on it.
        /// </summary>
        public Result OnClickImportCustomVariables()
        {
            Result result = Result.Success;
            // The stored text is exactly what is later read from m_SVCurrentMode, so it has to
            // stay in step with whatever compares against that value.
            this.SaveStateValue(
                        m_SVCurrentMode,
                        "Import Custom Variables");
            result += CheckForOperationModeChange();
            return result;
        }

        /// <summary>
        /// Selects every grid row whose first column holds a non-empty key, looking up the grid
        /// state through the decorated control name.
        /// </summary>
        public Result OnClickCVSelectAll()
        {
            Result result = Result.Success;

            GridState gridState =
                            GetControlValue(
                            GetDecoratedName(m_CUSTOMVARIABLEGrid))
                            as GridState;

            // All three levels must exist. Otherwise an INVALIDState error is returned and nothing
            // is selected.
            if (gridState != null &&
                gridState.Data != null &&
                gridState.Data.Table != null)
            {
                try
                {
                    // Walks the rows by index and stops at the first selection that makes the
                    // result fail.
                    for (int index = 0;
                        index < gridState.Data.Count;
                        index++)
                    {
                        if (!result.IsSuccess)
                            break;

                        // Rows with an empty first column are skipped, since SelectRowByKey
                        // selects by that key value.
                        if (!Converter.CastToString(gridState.Data[index][0]).Equals(NullDefault.StringDefault))
                        {
                            result += gridState.SelectRowByKey(
                            gridState.Data[index][0],
                            true
                            );
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during selection is turned into a FAILEDOperation result
                    // carrying the exception message.
                    result += (new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, ex.Message + " in OnClickCVSelectAll."));
                }
            }
            else
            {
                result += (new Result(this, ResultCodesApplet.INVALIDState, ResultSeverity.Error, "Unable to get GridState in OnClickCVSelectAll."));
            }

            return result;
        }

        /// <summary>
        /// Removes every selection from the custom variable grid through its grid state, or reports
        /// INVALIDState if that state cannot be found.
        /// </summary>
        public Result OnClickCVClearAll()
        {
            Result result = Result.Success;

            GridState gridState =
                            GetControlValue(
                            GetDecoratedName(m_CUSTOMVARIABLEGrid))
                            as GridState;
            if (gridState != null)
            {
                // ClearSelections works on the grid state, so the selection is cleared without
                // rebuilding the grid rows.
                result += gridState.ClearSelections();
            }
            else
            {
                result += (new Result(this, ResultCodesApplet.INVALIDState, ResultSeverity.Error, "Grid State not found in OnClickCVClearAll."));
            }

            return result;
        }

        /// <summary>
        /// Copies the selected import grid rows into a Key/Name/DataType table and hands it to
        /// CreateCustomVariables. The cells are matched by the column ids that
        /// DisplayImportCustomVariablesPage gave the grid table.
        /// </summary>
        public Result OnClickCreateCustomVariable()
        {
            Result result = Result.Success;
            // These column names are the ones CreateCustomVariables reads back through dr["Key"],
            // dr["Name"] and dr["DataType"].
            DataTable dtCustomVariable = new DataTable();
            dtCustomVariable.Columns.Add("Key", typeof(string));
            dtCustomVariable.Columns.Add("Name", typeof(string));
            dtCustomVariable.Columns.Add("DataType", typeof(string));
            string sCVKey = NullDefault.StringDefault;
            string sCellValue = NullDefault.StringDefault;
            string sCellVDataType = NullDefault.StringDefault;

            GridState gridState =
                            GetControlValue(
                            GetDecoratedName(m_CUSTOMVARIABLEGrid))
                            as GridState;

            if (gridState != null)
            {
                try
                {
                    // Only selected rows are copied. With no selection the table stays empty and
                    // CreateCustomVariables adds no keywords.
                    foreach (GridState.GridRow row in gridState.SelectedRows)
                    {
                        foreach (GridState.GridCell cell in row.Cells)
                        {
                            // Empty cells are ignored, so they do not overwrite the value already
                            // held for that column.
                            if (cell.Column.ID.Equals("gcCustomVariableKey") && !Converter.CastToString(cell.Value).Equals(NullDefault.StringDefault))
                            {
                                sCVKey = Converter.CastToString(cell.Value);
                            }

                            if (cell.Column.ID.Equals("gcCustomVariableValue") && !Converter.CastToString(cell.Value).Equals(NullDefault.StringDefault))
                            {
                                sCellValue = Converter.CastToString(cell.Value);
                            }

                            if (cell.Column.ID.Equals("gcCustomVariableDataType") && !Converter.CastToString(cell.Value).Equals(NullDefault.StringDefault))
                            {
                                sCellVDataType = Converter.CastToString(cell.Value);
                            }
                        }
                        // The value column fills "Name". On the import page that column holds the
                        // custom variable's Name.
                        dtCustomVariable.Rows.Add(sCVKey, sCellValue, sCellVDataType);
                    }
                }
                catch (Exception ex)
                {
                    result += (new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, ex.Message + " in OnClickCreateCustomVariable."));
                }
            }
            else
            {
                result += (new Result(this, ResultCodesApplet.INVALIDState, ResultSeverity.Error, "Unable to get the GridState in OnClickCreateCustomVariable."));
            }
            // Keywords are created only when reading the grid raised no error.
            if (result.IsSuccess)
            {
                result += CreateCustomVariables(dtCustomVariable);
            }
            return result;
        }

        /// <summary>
        /// Records the "Modify Custom Variable" mode and lets CheckForOperationModeChange respond
        /// to it.
        /// </summary>
        public Result OnClickModifyCustomVariable()
        {
            Result result = Result.Success;
            this.SaveStateValue(
                        m_SVCurrentMode,
                        "Modify Custom Variable");
            result += CheckForOperationModeChange();
            return result;
        }

        public Result OnClickRemoveCustomVariable()
        {
            Result result = Result.Success;

            this.SaveStateValue(
                        m_SVCurrentMode,
                        "Delete Custom Variable");

            result += CheckForOperationModeChange();
            return result;
        }

        /// <summary>
        /// Confirmation callback: it modifies only when the first response argument reads exactly
        /// "Yes". An empty argument list or any other answer does nothing and returns success.
        /// </summary>
        public Result OnConfirmModifyCustomVariable(params object[] p_objResponse)
        {
            Result result = Result.Success;

            // The Length check comes first, so an empty params array never reaches the index.
            if (p_objResponse.Length > 0 && Converter.CastToString(p_objResponse[0]).Equals("Yes"))
            {
                result += ModifyCustomVariable(); //Modify Custom Variable
            }
            return result;
        }

        /// <summary>
        /// Records the "Add Custom Variable" mode and lets CheckForOperationModeChange respond to
        /// it.
        /// </summary>
        public Result OnClickAddCustomVariable()
        {
            Result result = Result.Success;
            this.SaveStateValue(
                        m_SVCurrentMode,
                        "Add Custom Variable");

            result += CheckForOperationModeChange();
            return result;
        }

        /// <summary>
        /// Deletes only when the first response argument is exactly "Yes". The comparison is
        /// case-sensitive, so "yes" does nothing.
        /// </summary>
        public Result OnConfirmDeleteCustomVariable(params object[] p_objResponse)
        {
            Result result = Result.Success;

            // Length is tested before index zero, so an empty argument list skips the delete.
            if (p_objResponse.Length > 0 && Converter.CastToString(p_objResponse[0]).Equals("Yes"))
            {
                result += DeleteCustomVariable();
            }
            return result;
        }

        /// <summary>
        /// Deletes the derived keyword marked for deletion in the custom variable's in-use grid,
        /// unless that keyword is itself a parameter of other derived keywords. It then refreshes
        /// the tree and redisplays the in-use page for the same custom variable.
        /// </summary>
        public Result OnCVDeleteInUseDerivedKeyword()
        {
            Result result = Result.Success;
            GridState gridState =
                    GetControlValueContaining(m_CVInUseDerivedKeywordGrid)
                    as GridState;

            if (gridState != null)
            {
                string sNodeId = NullDefault.StringDefault;
                // The custom variable key is read from the selected tree node's id, not from the
                // grid.
                result += GetSelectedNodeId(m_KEYWORDTree, out sNodeId);

                IAgencyVariables objCV = CompList.GetByID(m_CUSTOMVARIABLE) as IAgencyVariables;
                if (objCV != null)
                {
                    // Segment one of the id is the custom variable key, matching ids built as
                    // prefix, delimiter and key. An id without the delimiter has no segment one
                    // and would throw.
                    objCV.VariableKey = Converter.CastToInt(sNodeId.Split((char)GetStateValue(m_KEYWORDDelimiter))[1]);
                    result += objCV.LoadByKey();
                    if (result.IsSuccess)
                    {
                        IDerivedKeywordRule objDKR = CompList.GetByID(m_DERIVEDKEYWORDRULE) as IDerivedKeywordRule;
                        if (objDKR != null)
                        {
                            // Only the first deleted key of the grid state is used, so a single
                            // derived keyword is handled per call.
                            int iKey = Converter.CastToInt(gridState.DeletedKeys[0]);
                            objDKR.DerivedKeyword.DerivedKeywordKey = Converter.CastToInt(iKey);
                            result += objDKR.LoadByKey();
                            // A derived keyword still used as a parameter elsewhere is not
                            // deleted. The USEDInDerivedKeyword message is shown instead.
                            if (objDKR.DerivedKeyword.Keyword.UseAsDerivedKeywordParameter.Count > 0)
                            {
                                result += DisplayMessage("USEDInDerivedKeyword", null);
                            }
                            else
                            {
                                // After a successful delete, CheckForDKCategory sets isLastOne,
                                // and RefreshTree uses it to decide how to update the category
                                // node.
                                result += DeleteDerivedKeyword(Converter.CastToInt(iKey), "Inuse");
                                bool isLastOne = false;
                                if (result.IsSuccess)
                                {
                                    // Category and tree updates run only while the result is still
                                    // successful, and they use the category of the keyword that
                                    // was just loaded.
                                    result += CheckForDKCategory(objDKR.DerivedKeyword, objDKR.DerivedKeyword.Category, ref isLastOne);
                                }
                                if (result.IsSuccess)
                                {
                                    result += RefreshTree(objDKR.DerivedKeyword.Category, "Delete", isLastOne, NullDefault.StringDefault);
                                }
                            }
                            if (result.IsSuccess)
                            {
                                // The in-use page is redisplayed in both branches, so the grid
                                // shows the current state whether the keyword was deleted or kept.
                                result += DisplayCVInUseDerivedKeywordPage(objCV);
                            }
                        }
                        else
                        {
                            result += new Result(
                                this,
                                ResultCodesApplet.NULLCompList,
                                ResultSeverity.Error,
                                "Unable to get Custom Variable object from CompList in OnCVDeleteInUseDerivedKeyword.");
                        }
                        if (result.IsSuccess)
                        {
                            // The custom variable component is cleared only after a successful
                            // pass, leaving it loaded when an error occurred.
                            result += objCV.Clear();
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the Custom Variables node under the keyword root with import and add menu items for
        /// users who may create. Its has-children flag is either looked up or forced to false.
        /// </summary>
        private Result AddExistingCustomVariableNodes(bool p_bToExpand, bool p_bCheckChildren)
        {
            Result result = Result.Success;
            Hashtable htContextAndEventName = new Hashtable();
            if (CurrentUser.HasAccess(m_CREATEPermission))
            {
                htContextAndEventName.Add(
                                    "Import All Custom Variables",
                                    "OnClickImportCustomVariables"
                                    );
                htContextAndEventName.Add(
                                    "Add Custom Variable",
                                    "OnClickAddCustomVariable"
                                    );
            }

            // With p_bCheckChildren false the collection is not read, and the node is added
            // without offering expansion.
            if (p_bCheckChildren)
            {
                bool bHasChildren = false;
                result += CheckForExistingCustomVariables(out bHasChildren);
                if (result.IsSuccess)
                {
                    result += AddTreeNode(
                                    m_KEYWORDTree,
                                    m_CustomVariableId,
                                    "Custom Variables",
                                    m_KeywordId,
                                    bHasChildren,
                                    htContextAndEventName,
                                    p_bToExpand,
                                    false,
                                    "",
                                    false
                                    );
                }
            }
            else
            {
                // Same node as the checked branch, but with the has-children flag fixed to false.
                result += AddTreeNode(
                                m_KEYWORDTree,
                                m_CustomVariableId,
                                "Custom Variables",
                                m_KeywordId,
                                false,
                                htContextAndEventName,
                                p_bToExpand,
                                false,
                                "",
                                false
                                );
            }
            return result;
        }

        /// <summary>
        /// Sets p_bHasChildren from whether the keyword collection holds any agency variables, and
        /// always returns success.
        /// </summary>
        private Result CheckForExistingCustomVariables(out bool p_bHasChildren)
        {
            Result result = Result.Success;

            IKeywordSetupCollection objKeywordCollection = CompList.GetByID(
                                m_KEYWORDCOLLECTION
                                    ) as IKeywordSetupCollection;

            // Any count above zero means children exist. For example, 3 gives true and 0 gives
            // false.
            if (objKeywordCollection.AgencyVariables.Count > 0)
            {
                p_bHasChildren = true;
            }
            else
            {
                p_bHasChildren = false;
            }

            return result;
        }

        /// <summary>
        /// Shows the import page listing custom variables not yet defined as keywords. With
        /// p_bDisplayMessage true and nothing left to list, it shows a blank page and a
        /// NoCustomVariableLeft message instead.
        /// </summary>
        private Result DisplayImportCustomVariablesPage(bool p_bDisplayMessage)
        {
            Result result = Result.Success;

            IAgencyVariablesCollection objCVCollection =
                            CompList.GetByID(m_CUSTOMVARAIBLECOLLECTION)
                            as IAgencyVariablesCollection;

            DataTable dtCustomVariables = new DataTable();

            //Construct DataTable
            dtCustomVariables.Columns.Add("gcCustomVariableKey", typeof(string));
            dtCustomVariables.Columns.Add("gcCustomVariableValue", typeof(string));
            dtCustomVariables.Columns.Add("gcCustomVariableDataType", typeof(string));
            // Each variable becomes a row of key, name and type text. These column ids are read
            // back by OnClickCreateCustomVariable.
            foreach (IAgencyVariables customVaraible in objCVCollection.LoadNotDefinedAsKeywords())
            {
                dtCustomVariables.Rows.Add(customVaraible.VariableKey.ToString(), customVaraible.Name, customVaraible.Type.ToString());
            }

            // Passing false forces the grid page even when it is empty. CreateCustomVariables does
            // this so the list simply refreshes after an import.
            if (dtCustomVariables.Rows.Count > 0 || !p_bDisplayMessage)
            {
                //Page
                result += this.SwapView(m_RIGHTPAGEUcc, PagePath + "/ImportCustomVariables.ascx");
                if (result.IsSuccess)
                {
                    // The third argument is true for Save and false for Cancel and Search.
                    result += DisableNavigationButton(m_KEYWORDNavigationBar, m_SAVEButton, true);
                    result += DisableNavigationButton(m_KEYWORDNavigationBar, m_CANCELButton, false);
                    result += DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, false);
                }

                //Task Heading.
                if (result.IsSuccess)
                {
                    string sDisplayText = "<b>Available Custom Variables</b>";
                    result += DisplayCustomVariableLabelText(sDisplayText);
                }
                //Grind Data.
                if (result.IsSuccess)
                {
                    // The grid is found by its plain id and filled with the new table. A missing
                    // grid gives a NOCONTROLFound error and stops the later steps.
                    Grid gridContol = FindControl(m_CUSTOMVARIABLEGrid)
                            as Grid;
                    if (gridContol != null)
                    {
                        gridContol.AddData(dtCustomVariables);
                    }
                    else
                    {
                        result += (new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Error, "Unable to get property grid control in DisplayAddCustomVaraibePage."));
                    }
                }
                //GroupBox
                if (result.IsSuccess)
                {
                    // The error display group box is hidden each time the import page is shown.
                    GroupBox gbControl = FindControl(
                        m_DISPLAYERRORGroupBox
                        ) as GroupBox;
                    if (gbControl != null)
                    {
                        gbControl.Visible = false;
                    }
                    else
                    {
                        result += new Result(
                            this,
                            ResultCodesApplet.NOCONTROLFound,
                            ResultSeverity.Error,
                            "Unable to get gbDisplayErrors GroupBox control in DisplayAddBOKeywordPage."
                            );
                    }
                }
                if (result.IsSuccess)
                {
                    // The operation mode becomes m_ADD only when rows exist. Otherwise it is
                    // cleared to NullDefault.StringDefault.
                    if (dtCustomVariables.Rows.Count != 0)
                    {
                        this.SaveStateValue(
                            m_SVOperationMode,
                            m_ADD);
                    }
                    else
                    {
                        this.SaveStateValue(
                            m_SVOperationMode,
                            NullDefault.StringDefault);
                    }
                }
            }
            else
            {
                // The blank page is swapped in first, and the message is shown only if the swap
                // succeeded.
                result += this.SwapView(m_RIGHTPAGEUcc, PagePath + "/ManageKeywordBlank.ascx");
                if (result.IsSuccess)
                {
                    result += DisplayMessage("NoCustomVariableLeft");
                }
            }
            return result;
        }

        /// <summary>
        /// Prepares the page for entering a new custom variable. It records add mode with the
        /// Custom Variables node as the current node, clears the custom variable component and its
        /// keyword, then swaps in the create page.
        /// </summary>
        public Result DisplayAddCustomVariablesPage()
        {
            Result result = Result.Success;
            // Both state values are saved before the component is cleared.
            this.SaveStateValue(m_SVOperationMode, m_ADD);
            this.SaveStateValue(m_SVNodeId, m_CustomVariableId);
            if (result.IsSuccess)
            {
                IAgencyVariables objCV = CompList.GetByID(
                                    m_CUSTOMVARIABLE
                                    ) as IAgencyVariables;

                if (objCV != null)
                {
                    // The variable and its Keyword are cleared separately, so values from an
                    // earlier load do not appear on the new page.
                    result += objCV.Clear();
                    result += objCV.Keyword.Clear();
                }
                else
                {
                    result += new Result(
                        this,
                        ResultCodesApplet.NULLCompList,
                        ResultSeverity.Error,
                        "Unable to get Custom Variable object from CompList in DisplayCurrentPage."
                        );
                }
            }

            //Page
            result += this.SwapView(m_RIGHTPAGEUcc, PagePath + "/CreateCustomVariableKeyword.ascx");

            //Navigation
            result += DisableNavigationButton(m_KEYWORDNavigationBar, m_SAVEButton, false);
            // The page swap and button updates still run when the component was not found, and any
            // error is added to the same result.
            result += DisableNavigationButton(m_KEYWORDNavigationBar, m_CANCELButton, false);
            result += DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, true);
            return result;
        }

        /// <summary>
        /// Sets the Text of the custom variable heading label to the given text, which may contain
        /// markup such as the bold tags used by the import page.
        /// </summary>
        private Result DisplayCustomVariableLabelText(string p_sDisplayLabelText)
        {
            Result result = Result.Success;
            result += SetControlAttribute(
                            GetDecoratedName(m_CVHEADINGLabel),
                            "Text",
                            p_sDisplayLabelText
                              );
            return result;
        }

        /// <summary>
        /// Adds one custom variable keyword per table row, then refreshes the import page and
        /// rebuilds the Custom Variables branch. One keyword component is created once and reused
        /// for every row.
        /// </summary>
        private Result CreateCustomVariables(DataTable dtCustomVariable)
        {
            Result result = Result.Success;

            // The keyword component is created for the current user. If it cannot be obtained, no
            // keyword is added and an error is returned.
            IKeywordSetup objKeyword =
                                    ServerApplication.NewComponent(
                                                                    m_KEYWORDMoniker,
                                                                    CurrentUser
                                                                    ) as IKeywordSetup;
            if (objKeyword != null)
            {
                string sName;

                foreach (DataRow dr in dtCustomVariable.Rows)
                {
                    sName = Converter.CastToString(dr["Name"]);
                    // Names are given the "KW_" prefix once. For example, "Rate" becomes
                    // "KW_Rate", while "KW_Rate" stays as it is.
                    if (!sName.StartsWith("KW_"))
                    {
                        sName = "KW_" + sName;
                    }

                    objKeyword.Name = sName;

                    // DetailsKey links the keyword back to the custom variable, and the tree uses
                    // it in the child node id.
                    objKeyword.DetailsKey = Converter.CastToInt(dr["Key"]);

                    objKeyword.Type = KewordType.CustomVariable;

                    result += SetKeywordDataType(ref objKeyword, Converter.CastToString(dr["DataType"]));

                    // AddKeyword is called only while the result is still successful. The loop
                    // does not break, but after a failure the remaining rows are not added.
                    if (result.IsSuccess)
                    {
                        result += objKeyword.AddKeyword();
                    }

                }
                if (result.IsSuccess)
                {
                    // Passing false keeps the import page showing even when every variable has now
                    // been imported.
                    result += DisplayImportCustomVariablesPage(false);
                }

                if (result.IsSuccess)
                {
                    // Rebuilding the branch runs only after the page refresh succeeds.
                    result += ReloadCustomVariableTree();

                }
            }
            else
            {
                result += new Result(
                    this,
                    ResultCodesApplet.NULLCompList,
                    ResultSeverity.Error,
                    "Unable to get object from CompList in CreateCustomVariables.");
            }
            return result;
        }

        /// <summary>
        /// Maps an agency variable type name to a keyword data type. Only "String", "Int", "Float"
        /// and "DateTime" are recognised, and the method always returns success.
        /// </summary>
        private Result SetKeywordDataType(ref IKeywordSetup p_objKeyword, string p_VariableType)
        {
            Result result = Result.Success;
            string sType = p_VariableType.ToString();

            switch (sType)
            {
                case "String":
                    p_objKeyword.DataType = KeywordDataType.String;
                    break;
                // The text matched here is "Int", not "Integer". A value of "Integer" falls to the
                // default.
                case "Int":
                    p_objKeyword.DataType = KeywordDataType.Integer;
                    break;
                case "Float":
                    p_objKeyword.DataType = KeywordDataType.Float;
                    break;
                case "DateTime":
                    p_objKeyword.DataType = KeywordDataType.Date;
                    break;
                // Any other name, including "Boolean", becomes KeywordDataType.None.
                default:
                    p_objKeyword.DataType = KeywordDataType.None;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Resets the Custom Variables node in the keyword tree, then adds its children again,
        /// expanded. The reset must come first so the re-added children do not sit beside the old
        /// ones.
        /// </summary>
        private Result ReloadCustomVariableTree()
        {
            Result result = Result.Success;
            // CmdResetNode is queued for the Custom Variables node id. The children are re-added
            // only if that command was queued successfully.
            result += Page.AddCommand(new CmdResetNode(m_KEYWORDTree, m_CustomVariableId));
            if (result.IsSuccess)
            {
                // When no variables remain, AddExistingCustomVariables replaces the node with its
                // childless form instead.
                result += AddExistingCustomVariables(true);
            }
            return result;
        }

        /// <summary>
        /// Swaps in the custom variable details page, sets the navigation buttons, then clears the
        /// saved node id.
        /// </summary>
        private Result DisplayCustomVariableInformationPage(IAgencyVariables p_objCustomVariable)
        {
            Result result = Result.Success;
            result += SwapView(m_RIGHTPAGEUcc, PagePath + "/CustomVariableKeywordDetails.ascx");
            if (result.IsSuccess)
            {
                result += DisableNavigationButton(m_KEYWORDNavigationBar, m_SAVEButton, true);
                result += DisableNavigationButton(m_KEYWORDNavigationBar, m_CANCELButton, true);
                result += DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, false);
            }
            if (result.IsSuccess)
            {
                // The saved node id is cleared only when the page swap and button updates
                // succeeded.
                this.SaveStateValue(m_SVNodeId, NullDefault.StringDefault);
            }
            return result;
        }

    }
}
