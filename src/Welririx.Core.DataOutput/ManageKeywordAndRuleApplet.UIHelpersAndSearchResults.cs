/*
 * Builds this applet's user interface, including message boxes, disabled edit controls, error text
 * and the keyword tree that shows search results. Message boxes load localised text by message id,
 * then open either a plain box or a Yes/No box whose Yes button runs a confirmation handler. Each
 * AddSearched method takes the data rows of one search category, adds a category root node under
 * the keyword or rule root and then builds child nodes. The node ids are prefixes joined by the
 * delimiter character held in state under m_KEYWORDDelimiter. Every helper returns a combined
 * Result, and most steps run only while that result is still a success.
 */
using System;
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web;

namespace Welririx.Core.DataOutput
{
    public partial class ManageKeywordAndRuleApplet : ChildVisualApplet
    {
        #region Hierarchy UI Help Methods
        /// <summary>
        /// Loads the localised text for the message id and picks a box type from the id. Delete and
        /// change-mode ids open a Yes/No box that runs the matching confirmation handler when Yes
        /// is clicked. DuplicateCategory, and any id not listed, open a plain message box. A failed
        /// load adds an exception result and no box is opened.
        /// </summary>
        Result DisplayMessage(string p_sMsgID)
        {
            Result r = Result.Success;
            string sDisplayMessage = NullDefault.StringDefault;
            r += ServerApplication.Strings.LoadLocalString(ref sDisplayMessage, this, p_sMsgID);

            if (r.IsSuccess)
            {
                // The comparisons are exact and case-sensitive, so an id with different casing
                // falls through to the plain message box at the end of the chain.
                if (p_sMsgID.Equals("DeleteBOKeyword"))
                {
                    r += OpenMessageBox(sDisplayMessage, CmdShowMessageBox.MessageBoxType.YesNo, OnConfirmDeleteKeyword,
                        CmdShowMessageBox.MessageBoxButton.Yes);
                }
                else if (p_sMsgID.Equals("DeleteAgencyKeyword"))
                {
                    r += OpenMessageBox(sDisplayMessage, CmdShowMessageBox.MessageBoxType.YesNo, OnConfirmDeleteAgencyKeyword,
                        CmdShowMessageBox.MessageBoxButton.Yes);
                }
                else if (p_sMsgID.Equals("DuplicateCategory"))
                {
                    r += this.OpenMessageBox(sDisplayMessage, CmdShowMessageBox.MessageBoxType.Message);
                }
                else if (p_sMsgID.Equals("DeleteRule"))
                {
                    r += OpenMessageBox(sDisplayMessage, CmdShowMessageBox.MessageBoxType.YesNo, OnConfirmDeleteRule,
                        CmdShowMessageBox.MessageBoxButton.Yes);
                }
                else if (p_sMsgID.Equals("ChangeMode"))
                {
                    r += OpenMessageBox(sDisplayMessage, CmdShowMessageBox.MessageBoxType.YesNo, OnConfirmChangeMode,
                        CmdShowMessageBox.MessageBoxButton.Yes);
                }

                    //Custom Variable
                else if (p_sMsgID.Equals("ModifyCustomVariableUsedByDKW"))
                {
                    r += OpenMessageBox(sDisplayMessage, CmdShowMessageBox.MessageBoxType.YesNo, OnConfirmModifyCustomVariable,
                        CmdShowMessageBox.MessageBoxButton.Yes);                    
                }

                else if (p_sMsgID.Equals("DeleteCustomVariable"))
                {
                    r += OpenMessageBox(sDisplayMessage, CmdShowMessageBox.MessageBoxType.YesNo, OnConfirmDeleteCustomVariable, CmdShowMessageBox.MessageBoxButton.Yes);
                }
                else if (p_sMsgID.Equals("ConfirmDeleteDerivedKeyword"))
                {
                    r += OpenMessageBox(sDisplayMessage, CmdShowMessageBox.MessageBoxType.YesNo, OnDeleteKeywordConfirmation,
                        CmdShowMessageBox.MessageBoxButton.Yes);
                }
                else
                {
                    r += this.OpenMessageBox(sDisplayMessage, CmdShowMessageBox.MessageBoxType.Message);
                }

                // This check runs after the box is opened, so it also sees any failure that was
                // already in r, and adds a general exception result to it.
                if (!r.IsSuccess)
                {
                    r += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Exception, "Display Message failed in DisplayMessage.");
                }
            }
            else
            {
                r += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Exception, "Unable to read resource file in DisplayMessage.");
            }

            return r;
        }

        /// <summary>
        /// Shows a Yes/No box that runs the given callback when a callback is passed, otherwise a
        /// plain box. The display string starts as the id itself before the localised load, which
        /// receives it by reference.
        /// </summary>
        Result DisplayMessage(string p_MsgId, EventDelegate p_Delegate)
        {
            Result r = Result.Success;
            string sDisplayMessage = p_MsgId;   

            r += ServerApplication.Strings.LoadLocalString(ref sDisplayMessage, this, p_MsgId);

            if (r.IsSuccess)
            {
                if (p_Delegate != null)
                {
                    r += OpenMessageBox(sDisplayMessage, CmdShowMessageBox.MessageBoxType.YesNo, p_Delegate,
                            CmdShowMessageBox.MessageBoxButton.Yes);
                }
                else
                {
                    r += OpenMessageBox(sDisplayMessage);
                }
            }
            else
            {
                r += new Result(this, ResultCodesApplet.UNABLEToReadResource, ResultSeverity.Exception, "Unable to resource file in DisplayMessage().");
            }

            // This replaces the whole combined result with a new one that keeps the last code and
            // severity but has a single generic message, so the messages of the earlier failures
            // are dropped.
            if (!r.IsSuccess)
            {
                r = new Result(this, r.Code, r.Severity, "Error displaying MessageBox in DisplayMessage()");
            }

            return r;
        }

        /// <summary>
        /// Works like the overload above, but a plain box here also gets a title and the page. A
        /// failed string load returns that failed result without adding a further error and opens
        /// no box.
        /// </summary>
        Result DisplayMessage(string p_sMsgID, string p_sTitle, EventDelegate p_Delegate)
        {
            Result r = Result.Success;
            string sDisplayMessage = p_sMsgID;

            r += ServerApplication.Strings.LoadLocalString(ref sDisplayMessage, this, p_sMsgID);

            if (r.IsSuccess)
            {
                if (p_Delegate != null)
                {
                    if (p_Delegate.Equals(NullDefault.StringDefault))
                    {
                        r += OpenMessageBox(p_sTitle, sDisplayMessage, Page);
                    }
                    else
                    {
                        r += OpenMessageBox(sDisplayMessage, CmdShowMessageBox.MessageBoxType.YesNo, p_Delegate,
                            CmdShowMessageBox.MessageBoxButton.Yes);
                    }
                }
                else
                {
                    r += OpenMessageBox(p_sTitle, sDisplayMessage, Page);
                }
            }

            return r;
        }

        /// <summary>
        /// Makes the rule definition form read-only. All five edit boxes are tried whatever the
        /// outcome, because each result is only added to r. The return-type drop-down is handled
        /// only if every edit box was found, and the parameter grid only if the drop-down was also
        /// found, so a missing control stops the later steps.
        /// </summary>
        Result DisableControls()
        {
            Result r = Result.Success;

            r += DisableEditBox("ebRuleName");

            r += DisableEditBox("ebNameSpace");

            r += DisableEditBox("ebBusinessObject");

            r += DisableEditBox("ebMethod");

            r += DisableEditBox(m_EBCategory);

            if (r.IsSuccess)
            {
                DropDownBox ddbReturnDataType = FindControl(m_DDBReturnDataType) as DropDownBox;

                if (ddbReturnDataType != null)
                {
                    // Clearing Required together with Enabled means a disabled field with no value
                    // does not fail a required check.
                    ddbReturnDataType.Enabled = false;
                    ddbReturnDataType.Required = false;
                }
                else
                {
                    r += new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Exception, "Unable to find ddbReturnDataType in DisableControls().");
                }
            }

            if (r.IsSuccess)
            {
                Grid grdParameter = FindControl(m_PARAMETERGrid) as Grid;

                if (grdParameter != null)
                {
                    grdParameter.Enabled = false;
                }
                else
                {
                    r += new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Exception, "Unable to find grdParameter in DisableControls().");
                }
            }

            return r;
        }

        /// <summary>
        /// Looks up an edit box by control id, then turns off both its enabled and required flags.
        /// A control that is missing, or that is not an EditBox, gives a NOCONTROLFound exception
        /// result whose message includes the id.
        /// </summary>
        Result DisableEditBox(string p_sControlId)
        {
            Result r = Result.Success;
            EditBox ebEditBox = FindControl(p_sControlId) as EditBox;

            if (ebEditBox != null)
            {
                ebEditBox.Enabled = false;
                ebEditBox.Required = false;
            }
            else
            {
                r += new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Exception, "Unable to find " + p_sControlId + " in DisableEditBox().");
            }

            return r;
        }

        /// <summary>
        /// Reads a state entry as text. A missing entry, or one that holds a value of any other
        /// type, gives NullDefault.StringDefault rather than an error. The returned result is
        /// always a success.
        /// </summary>
        Result GetStringStateValue(string p_sStateObject, ref string p_sStateValue)
        {
            Result r = Result.Success;
            string sStateValue = NullDefault.StringDefault;
            object oStateValue = GetStateValue(p_sStateObject);

            if (oStateValue != null
                && oStateValue is string)
            {
                sStateValue = Converter.CastToString(oStateValue);
            }

            p_sStateValue = sStateValue;

            return r;
        }

        /// <summary>
        /// Queues a page command that sets the disabled flag of the named internal button. The
        /// navigation bar name passed in is not used in building the command.
        /// </summary>
        Result DisableNavigationBarButton(string p_NavBar, string p_NavButton, bool p_Disable)
        {
            Result r = Result.Success;

            r += Page.AddCommand(new Welririx.UI.Web.Controls.CmdSetInternalButtonDisabled(p_NavButton, p_Disable));

            return r;
        }

        Result DisplayLabelText(string p_sDisplayLabelText, string p_sLabelId)
        {
            Result r = Result.Success;

            // The text is wrapped in bold tags before it is set as the label's Text attribute, so
            // the label shows it in bold. The label is found by its decorated name, not by the
            // plain id.
            p_sDisplayLabelText = "<b>" + p_sDisplayLabelText + "</b>";

            r += SetControlAttribute(GetDecoratedName(p_sLabelId), "Text", p_sDisplayLabelText);

            return r;
        }

        /// <summary>
        /// Shows the error label and group box when they exist, and does not report it when they
        /// are missing. The method then adds one label per list entry to the text template and
        /// builds a matching positional template. A missing template is the only case that gives an
        /// error result.
        /// </summary>
        Result DisplayError(ref ArrayList p_arrProperty)
        {
            Result r = Result.Success;
            Label lblDisplayError = FindControl(m_DISPLAYERRORLabel) as Label;

            if (lblDisplayError != null)
            {
                lblDisplayError.Visible = true;
            }

            GroupBox gbError = FindControl(m_DISPLAYERRORGroupBox) as GroupBox;

            if (gbError != null)
            {
                gbError.Visible = true;
            }
            
            TextTemplate tmplTextTemplate = FindControl(m_PROPERTYTextTemplate) as TextTemplate;

            if (tmplTextTemplate != null)
            {
                string sTemplate = NullDefault.StringDefault;

                for (int i = 0; i < p_arrProperty.Count; i++)
                {
                    Label lblError = new Label();
                    lblError.Text = Converter.CastToString(p_arrProperty[i]);
                    tmplTextTemplate.Labels.Add(lblError);
                    // Each pass appends the next index placeholder. For three entries the template
                    // becomes "{0}{1}{2}", so the labels show side by side in list order, and an
                    // empty list gives an empty template.
                    sTemplate = sTemplate += "{" + i + "}";
                }

                tmplTextTemplate.Template = sTemplate;
            }
            else
            {
                r += new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Exception, "Unable to get TextTemplate Control in DisplayError.");
            }

            return r;
        }

        

        /// <summary>
        /// Adds a "Custom Variables" branch under the keyword root, then adds one leaf per row
        /// carrying its data type and the modify or delete actions the user may run. Nothing is
        /// added for a null or empty array. Unlike the other AddSearched methods, this loop does
        /// not stop early when an AddTreeNode call fails.
        /// </summary>
        Result AddSearchedCustomVariableNodes(DataRow[] p_drCustomVariables)
        {
            Result r = Result.Success;

            if (p_drCustomVariables != null
                && p_drCustomVariables.Length > 0)
            {
                r += AddTreeNode(m_KEYWORDTree, m_CustomVariableId, "Custom Variables", m_KeywordId, true,
                new Hashtable(), true, false);

                if (r.IsSuccess)
                {
                    // The action table maps a menu caption to a handler name. Only the actions the
                    // current user is allowed to run are added, and the one table is shared by
                    // every leaf.
                    Hashtable htActions = new Hashtable();

                    if (CurrentUser.HasAccess(m_MODIFYPermission))
                    {
                        htActions.Add("Modify Custom Variable", "OnClickModifyCustomVariable");
                    }

                    if (CurrentUser.HasAccess(m_DELETEPermission))
                    {
                        htActions.Add("Delete Custom Variable", "OnClickRemoveCustomVariable");
                    }

                    string sDataType;

                    foreach (DataRow dr in p_drCustomVariables)
                    {
                        // Enum.Parse accepts the column's text as a KeywordDataType name or number
                        // and throws if no member matches. Turning it back into a string gives the
                        // member name, so "2" and the matching name both end up as the name.
                        sDataType = Converter.CastToString(
                            Enum.Parse(
                                typeof(Welririx.Core.DataOutput.KeywordDataType),
                                Converter.CastToString(dr["DataType"])
                            )
                        );

                        // The leaf id is the custom variables node prefix, the delimiter and the
                        // row's DetailsKey. The cast to char needs the delimiter state value to be
                        // a boxed char, and any other type throws InvalidCastException. The leaf's
                        // parent is the branch node added above.
                        r += AddTreeNode(m_KEYWORDTree, m_CustomVariablesNodeId + (char)GetStateValue(m_KEYWORDDelimiter)+Converter.CastToString(dr["DetailsKey"]), Converter.CastToString(dr["Name"]), m_CustomVariableId, false,
                            htActions, true, false, sDataType, true);
                    }
                }

            }

            return r;
        }

        /// <summary>
        /// Builds a branch for business object keywords under the keyword root. For each row, the
        /// method loads the keyword by its DETAILSKEY, adds any missing product family path nodes,
        /// then the business object node, then the keyword leaf. arrPF and arrBO record the ids
        /// already added, so rows that share a family or object reuse the same nodes. Rows whose
        /// load finds no data are skipped.
        /// </summary>
        Result AddSearchedBOKeywordNodes(DataRow[] p_drBOKeywords)
        {
            Result r = Result.Success;
            ArrayList arrPF = new ArrayList();
            ArrayList arrBO = new ArrayList();
            string sPFId = NullDefault.StringDefault;
            string sBOId = NullDefault.StringDefault;

            if (p_drBOKeywords != null
                && p_drBOKeywords.Length > 0)
            {
                r += AddTreeNode(m_KEYWORDTree, m_BOKeywordId, "Norvik Business Objects", m_KeywordId, true, new Hashtable(), true, false);

                if (r.IsSuccess)
                {
                    Hashtable htActions = new Hashtable();

                    if (CurrentUser.HasAccess(m_MODIFYPermission))
                    {
                        htActions.Add("Modify Keyword", "OnClickModifyBOKeyword");
                    }

                    if (CurrentUser.HasAccess(m_DELETEPermission))
                    {
                        htActions.Add("Delete Keyword", "OnClickDeleteBOKeyword");
                    }

                    // One component is reused for every row, which is why it is cleared before
                    // each load so no values are carried over from the previous keyword.
                    IBOKeyword icBOKeyword = NewComponent(m_BOKEYWORDMoniker, CurrentUser) as IBOKeyword;
                    string sPF, sParentId, sBO, sNodeId, sDataType;
                    string[] sPFs;

                    foreach (DataRow dr in p_drBOKeywords)
                    {
                        r += icBOKeyword.Clear();
                        icBOKeyword.BOKeywordKey = Converter.CastToInt(dr["DETAILSKEY"]);

                        r += icBOKeyword.LoadByKey();

                        if (r.IsSuccess
                            && !r.IsNoDataFound)
                        {
                            sPF = icBOKeyword.ProductFamily;

                            // The first check uses the full family path, so a family that is
                            // already in the tree skips the rebuild and keeps this id as the
                            // parent for the business object.
                            sPFId = m_BOKeywordPFId + (char)GetStateValue(m_KEYWORDDelimiter) + sPF;

                            if (!arrPF.Contains(sPFId))
                            {
                                // The family is rebuilt one segment at a time. For "A.B.C" the id
                                // begins as prefix+delimiter+"A" with no node of its own. Then "B"
                                // is added under the branch root with id …"A.B", and "C" is added
                                // under …"A.B" with id …"A.B.C". The id left in sPFId at the end
                                // is the full path and becomes the business object's parent.
                                sPFId = m_BOKeywordPFId + (char)GetStateValue(m_KEYWORDDelimiter);

                                sParentId = m_BOKeywordId;

                                sPFs = sPF.Split('.');

                                sPFId += sPFs[0];

                                for (int i = 1; i < sPFs.Length; i++)
                                {
                                    if (i > 1)
                                    {
                                        sParentId = sPFId;
                                    }

                                    sPFId = sPFId + "." + sPFs[i];

                                    if (!arrPF.Contains(sPFId))
                                    {
                                        arrPF.Add(sPFId);

                                        r += AddTreeNode(m_KEYWORDTree, sPFId, sPFs[i], sParentId, true, new Hashtable(), true, false);

                                        // This break leaves only the segment loop. The failed
                                        // result then blocks the object and leaf steps below, and
                                        // the check at the end of the row ends the row loop.
                                        if (!r.IsSuccess)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }

                            if (r.IsSuccess)
                            {
                                sBO = icBOKeyword.BusinessObject;
                                // The object id contains the family and the object name, joined by
                                // the delimiter, so objects with the same name under different
                                // families stay distinct nodes.
                                sBOId = m_BOKeywordBOId + (char)GetStateValue(m_KEYWORDDelimiter)
                                            + sPF + (char)GetStateValue(m_KEYWORDDelimiter) + sBO;

                                if (!arrBO.Contains(sBOId))
                                {
                                    arrBO.Add(sBOId);

                                    r += AddTreeNode(m_KEYWORDTree, sBOId, sBO, sPFId, true, new Hashtable(), true, false);
                                }
                            }

                            if (r.IsSuccess)
                            {
                                sParentId = sBOId;
                                // The leaf id ends with the loaded component's key and not the raw
                                // row value. The leaf's label and data type still come from the
                                // NAME and DATATYPE columns of the row.
                                sNodeId = m_BOKeywordNodeId + (char)GetStateValue(m_KEYWORDDelimiter) + icBOKeyword.BOKeywordKey;
                                sDataType = Converter.CastToString(
                                    Enum.Parse(
                                        typeof(Welririx.Core.DataOutput.KeywordDataType),
                                        Converter.CastToString(dr["DATATYPE"])
                                    )
                                );

                                r += AddTreeNode(m_KEYWORDTree, sNodeId, Converter.CastToString(dr["NAME"]), sParentId, false, htActions, true, false, sDataType);
                            }

                            if (!r.IsSuccess)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return r;
        }

        /// <summary>
        /// Does the same as the business object keyword method, but for agency keywords. It builds
        /// a family path, then an agency object node, then a keyword leaf under its own branch root
        /// and with agency handlers. A row is shown only when its product family starts with the
        /// server's agency name followed by a dot, and any other row is skipped without an error.
        /// </summary>
        Result AddSearchedAgencyKeywordNodes(DataRow[] p_drAgencyKeywords)
        {
            Result r = Result.Success;
            ArrayList arrPF = new ArrayList();
            ArrayList arrBO = new ArrayList();
            string sPFId = NullDefault.StringDefault;
            string sBOId = NullDefault.StringDefault;

            if (p_drAgencyKeywords != null
                && p_drAgencyKeywords.Length > 0)
            {
                r += AddTreeNode(m_KEYWORDTree, m_AgencyKeywordId, "Agency Business Objects", m_KeywordId, true, new Hashtable(), true, false);

                if (r.IsSuccess)
                {
                    Hashtable htActions = new Hashtable();

                    if (CurrentUser.HasAccess(m_MODIFYPermission))
                    {
                        htActions.Add("Modify Keyword", "OnClickModifyAgencyKeyword");
                    }

                    if (CurrentUser.HasAccess(m_DELETEPermission))
                    {
                        htActions.Add("Delete Keyword", "OnClickDeleteAgencyKeyword");
                    }

                    IAgencyKeyword icAgencyKeyword = NewComponent(m_AGENCYKEYWORDMoniker, CurrentUser) as IAgencyKeyword;
                    string sPF, sParentId, sBO, sNodeId, sDataType;
                    string[] sPFs;

                    foreach (DataRow dr in p_drAgencyKeywords)
                    {
                        r += icAgencyKeyword.Clear();
                        icAgencyKeyword.AgencyKeywordKey = Converter.CastToInt(dr["DETAILSKEY"]);

                        r += icAgencyKeyword.LoadByKey();

                        if (r.IsSuccess
                            && !r.IsNoDataFound)
                        {
                            sPF = icAgencyKeyword.ProductFamily;

                            // Because of the trailing dot, a family that is exactly the agency
                            // name, or that only shares its first characters, does not match.
                            if (sPF.StartsWith(ServerApplication.AgencyName + "."))
                            {
                                sPFId = m_AgencyKeywordPFId + (char)GetStateValue(m_KEYWORDDelimiter) + sPF;

                                if (!arrPF.Contains(sPFId))
                                {
                                    // As in the business object method, a family such as
                                    // "Agency.X.Y" becomes path nodes "X" and "Y". The first
                                    // segment has no node of its own, and the final full-path id
                                    // becomes the parent of the agency object node.
                                    sPFId = m_AgencyKeywordPFId + (char)GetStateValue(m_KEYWORDDelimiter);

                                    sParentId = m_AgencyKeywordId;

                                    sPFs = sPF.Split('.');

                                    sPFId += sPFs[0];

                                    for (int i = 1; i < sPFs.Length; i++)
                                    {
                                        if (i > 1)
                                        {
                                            sParentId = sPFId;
                                        }

                                        sPFId = sPFId + "." + sPFs[i];

                                        if (!arrPF.Contains(sPFId))
                                        {
                                            arrPF.Add(sPFId);

                                            r += AddTreeNode(m_KEYWORDTree, sPFId, sPFs[i], sParentId, true, new Hashtable(), true, false);

                                            if (!r.IsSuccess)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (r.IsSuccess)
                                {
                                    sBO = icAgencyKeyword.AgencyObject;
                                    sBOId = m_AgencyKeywordBOId + (char)GetStateValue(m_KEYWORDDelimiter)
                                                + sPF + (char)GetStateValue(m_KEYWORDDelimiter) + sBO;

                                    if (!arrBO.Contains(sBOId))
                                    {
                                        arrBO.Add(sBOId);

                                        r += AddTreeNode(m_KEYWORDTree, sBOId, sBO, sPFId, true, new Hashtable(), true, false);
                                    }
                                }

                                if (r.IsSuccess)
                                {
                                    sParentId = sBOId;
                                    // The leaf id ends with the loaded agency keyword key, which
                                    // keeps it distinct from business object keyword leaves
                                    // because the prefix is different.
                                    sNodeId = m_AgencyKeywordNodeId + (char)GetStateValue(m_KEYWORDDelimiter)
                                            + icAgencyKeyword.AgencyKeywordKey;
                                    sDataType = Converter.CastToString(
                                        Enum.Parse(
                                            typeof(Welririx.Core.DataOutput.KeywordDataType),
                                            Converter.CastToString(dr["DATATYPE"])
                                        )
                                    );

                                    r += AddTreeNode(m_KEYWORDTree, sNodeId, Converter.CastToString(dr["NAME"]), sParentId, false, htActions, true, false, sDataType);
                                }

                                if (!r.IsSuccess)
                                {
                                    break;
                                }
                            }

                        }
                    }
                }
            }

            return r;
        }

        /// <summary>
        /// Adds a "Derived Keywords" branch under the keyword root, with one category node per
        /// distinct category and keyword leaves inside it. The category action table, holding the
        /// add action when the user may create, is set on the branch root and on every category
        /// node. Leaves get the modify and remove actions.
        /// </summary>
        Result AddSearchedDerivedKeywordNodes(DataRow[] p_drDerivedKeywords)
        {
            Result r = Result.Success;
            ArrayList arrCategoryId = new ArrayList();
            string sCategoryId = NullDefault.StringDefault;

            if (p_drDerivedKeywords != null
                && p_drDerivedKeywords.Length > 0)
            {
                Hashtable htCategoryActions = new Hashtable();

                if (CurrentUser.HasAccess(m_CREATEPermission))
                {
                    htCategoryActions.Add("Add Derived Keyword", "OnClickAddDerivedKeywords");
                }

                Hashtable htKeywordActions = new Hashtable();

                if (CurrentUser.HasAccess(m_MODIFYPermission))
                {
                    htKeywordActions.Add("Modify Derived Keyword", "OnClickModifyDerivedKeyword");
                }

                if (CurrentUser.HasAccess(m_DELETEPermission))
                {
                    htKeywordActions.Add("Remove Derived Keyword", "OnClickRemoveDerivedKeyword");
                }

                r += AddTreeNode(m_KEYWORDTree, m_DerivedKeywordId, "Derived Keywords", m_KeywordId, true, htCategoryActions, true, false);

                if(r.IsSuccess)
                {
                    IDerivedKeyword icDerivedKeyword = NewComponent(m_DERIVEDKEYWORDMoniker, CurrentUser) as IDerivedKeyword;
                    string sCategory, sParentId, sNodeId, sDataType;

                    foreach (DataRow dr in p_drDerivedKeywords)
                    {
                        // Each row clears the shared component and reloads it by DETAILSKEY, so
                        // the category and key come from the loaded keyword. Rows that load no
                        // data add nothing.
                        r += icDerivedKeyword.Clear();
                        icDerivedKeyword.DerivedKeywordKey = Converter.CastToInt(dr["DETAILSKEY"]);

                        r += icDerivedKeyword.LoadByKey();

                        if (r.IsSuccess
                            && !r.IsNoDataFound)
                        {
                            sCategory = icDerivedKeyword.Category;
                            // Category ids are made of the prefix, the delimiter and the category
                            // text, so the category text is used as it is and must match exactly
                            // to share a node.
                            sCategoryId = m_DerivedKeywordCategoryId + (char)GetStateValue(m_KEYWORDDelimiter) + sCategory;

                            if (!arrCategoryId.Contains(sCategoryId))
                            {
                                arrCategoryId.Add(sCategoryId);

                                r += AddTreeNode(m_KEYWORDTree, sCategoryId, sCategory, m_DerivedKeywordId, true, htCategoryActions, true,
                                false);
                            }

                            if (r.IsSuccess)
                            {
                                sParentId = sCategoryId;
                                sNodeId = m_DerivedKeywordNodeId + (char)GetStateValue(m_KEYWORDDelimiter)
                                        + icDerivedKeyword.DerivedKeywordKey;
                                sDataType = Converter.CastToString(
                                    Enum.Parse(
                                        typeof(Welririx.Core.DataOutput.KeywordDataType),
                                        Converter.CastToString(dr["DATATYPE"])
                                    )
                                );

                                r += AddTreeNode(m_KEYWORDTree, sNodeId, Converter.CastToString(dr["NAME"]), sParentId, false, htKeywordActions, true,
                                    false, sDataType);
                            }

                            if (!r.IsSuccess)
                            {
                                break;
                            }
                        }

                    }                    
                }
            }

            return r;
        }

        /// <summary>
        /// Adds one "Common" node under the rule root, one category node per distinct CATEGORY
        /// value and one leaf per rule, labelled with its SIGNATURE. Unlike the keyword methods, no
        /// component is loaded, because the category and key are read directly from the row.
        /// </summary>
        Result AddSearchedCommonRuleNodes(DataRow[] p_drCommonRules)
        {
            Result r = Result.Success;
            ArrayList arrCategoryId = new ArrayList();
            string sCategoryId = NullDefault.StringDefault;
            string sParentId = NullDefault.StringDefault;

            if (p_drCommonRules != null
                && p_drCommonRules.Length > 0)
            {
                Hashtable htCategoryActions = new Hashtable();

                if (CurrentUser.HasAccess(m_CREATEPermission))
                {
                    htCategoryActions.Add("Add Category", "OnClickDisplayAddCategoryPage");
                }

                Hashtable htRuleActions = new Hashtable();

                if (CurrentUser.HasAccess(m_MODIFYPermission))
                {
                    htRuleActions.Add("Modify Rule", "OnClickModifyRule");
                }

                if (CurrentUser.HasAccess(m_DELETEPermission))
                {
                    htRuleActions.Add("Delete Rule", "OnClickDeleteRule");
                }

                string sCategory, sNodeId, sDataType;
                // The parent id is made of the common rule prefix, the common product family and
                // the fixed text "KeywordRule", each separated by the delimiter.
                sParentId = m_CommonRuleId + (char)GetStateValue(m_KEYWORDDelimiter)
                    + m_COMMONRULEProductFamily + (char)GetStateValue(m_KEYWORDDelimiter) + "KeywordRule";

                r += AddTreeNode(m_KEYWORDTree, sParentId, "Common", m_RuleId, true, htCategoryActions, true, false);

                if (r.IsSuccess)
                {
                    foreach (DataRow dr in p_drCommonRules)
                    {
                        sCategory = Converter.CastToString(dr["CATEGORY"]);
                        // The category id is made from the parent id by swapping the common rule
                        // prefix for the category prefix and then adding the category. For
                        // example, prefix+d+family+d+"KeywordRule" with category "Totals" becomes
                        // categoryPrefix+d+family+d+"KeywordRule"+d+"Totals". Replace swaps every
                        // place the prefix text appears, not only the start.
                        sCategoryId = sParentId.Replace(m_CommonRuleId, m_CommonRuleCategoryId)
                                    + (char)GetStateValue(m_KEYWORDDelimiter) + sCategory;

                        if (!arrCategoryId.Contains(sCategoryId))
                        {
                            arrCategoryId.Add(sCategoryId);

                            // Category nodes get an empty action table, so only the Common node
                            // offers the add-category action.
                            r += AddTreeNode(m_KEYWORDTree, sCategoryId, sCategory, sParentId, true, new Hashtable(), true, false);
                        }

                        if (r.IsSuccess)
                        {
                            // The leaf id uses RULEKEY from the row. A failure when adding the
                            // category node skips this leaf, and the check below then ends the
                            // loop.
                            sNodeId = m_CommonRuleNodeId + (char)GetStateValue(m_KEYWORDDelimiter)
                                    + Converter.CastToString(dr["RULEKEY"]);
                            sDataType = Converter.CastToString(
                                Enum.Parse(
                                    typeof(Welririx.Core.DataOutput.KeywordDataType),
                                    Converter.CastToString(dr["DATATYPE"])
                                )
                            );

                            r += AddTreeNode(m_KEYWORDTree, sNodeId, Converter.CastToString(dr["SIGNATURE"]), sCategoryId, false,
                                htRuleActions, true, false, sDataType);
                        }

                        if (!r.IsSuccess)
                        {
                            break;
                        }
                    }
                }
            }

            return r;
        }

        #endregion Help Methods
    }
}
