/*
 * Manages the agency-keyword branch of the keyword tree in this partial applet class. It builds
 * nodes for agency product families, agency business objects and their keywords, lists the
 * properties that still lack a keyword so they can be created, and shows or hides the comment
 * panel. Node ids are built by joining a branch prefix field with the delimiter held in the state
 * value m_KEYWORDDelimiter. They are later split on that delimiter's characters, with the product
 * family at index 1 and the agency object at index 2, so the ids built here and the ids parsed
 * here must stay in step. The shared IAgencyKeywordCollection taken from CompList is first loaded
 * for a scope and then enumerated. Creating keywords turns checked node ids into a table, hands it
 * to the business object, then rebuilds the right page and reloads the tree.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.DataOutput;
using Welririx.Core.Business;
using Welririx.Core.CXD;
using Welririx.UI.Web;
using Welririx.MetaData;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.DataOutput
{
	public partial class ManageKeywordAndRuleApplet : ChildVisualApplet
	{
        #region OnClickEvents
        /// <summary>
        /// Handles the answer to the delete confirmation; p_objResponse holds the button text the
        /// user chose.
        /// </summary>
        public Result OnConfirmDeleteAgencyKeyword(params object[] p_objResponse)
        {
            Result res = Result.Success;
            // The delete runs only when the first response converts to exactly "Yes" (a
            // case-sensitive compare); an empty array or any other answer returns Success and
            // deletes nothing.
            if (p_objResponse.Length > 0 && Converter.CastToString(p_objResponse[0]).Equals("Yes"))
            {
                res += DeleteAgencyKeyword();
            }

            return res;
        }
        
        public Result OnClickDeleteAgencyKeyword()
        {
            Result res = Result.Success;
            // The mode text is stored first because CheckForOperationModeChange reads the current
            // mode from state to decide what to do, so the text must match what that method
            // expects.
            SaveStateValue(m_SVCurrentMode, "Delete Agency Keyword");
            res += CheckForOperationModeChange();
            return res;        
        }

        /// <summary>
        /// Toggles the comment panel for the clicked row, flipping the link label between "View"
        /// and "Hide" and swapping the comment user control in or out.
        /// </summary>
        public Result OnClickAgencyComments()
        {
            Result res = Result.Success;
            string sDef = NullDefault.StringDefault;
            // The search starts at index 1, so only a match after the first character counts. The
            // text before the label id is the prefix of the clicked row's controls. For example, a
            // SourceID of "row1_lblAddViewComments" gives iPos 5 and sDef "row1_".
            int iPos = VContext.SourceID.IndexOf("lblAddViewComments", 1);
            if (iPos > 0)
            {
                // sDef keeps its default when the label id is not found, and the comment container
                // name is then used without a prefix.
                sDef = VContext.SourceID.Substring(0, iPos);
            }
            object oData = GetControlValueContaining("lblAddViewComments");
            if (oData != null)
            {
                string CheckAddViewComment = Converter.CastToString(oData);
                // "Hide" means the comments are showing, so this click closes them and swaps in
                // the blank view.
                if (CheckAddViewComment.Equals("Hide"))
                {
                    res += SetControlValueContaining("lblAddViewComments", "View");
                    if (res.IsSuccess)
                    {
                        res += SwapView(sDef + m_COMMENTUcc, PagePath + "/ManageKeywordBlank.ascx");
                    }
                }
                else
                {
                    res += SetControlValueContaining("lblAddViewComments", "Hide");
                    if (res.IsSuccess)
                    {
                        res += SwapView(sDef + m_COMMENTUcc, PagePath + "/AgencyKeywordComment.ascx");
                        if (res.IsSuccess)
                        {
                            // The comment control only exists after SwapView has loaded
                            // AgencyKeywordComment.ascx, which is why this lookup runs inside the
                            // success branch.
                            HTMLComments commHTMLComments = FindControl(m_HTMLComments) as HTMLComments;
                            if (commHTMLComments != null)
                            {
                                string sOperationMode = NullDefault.StringDefault;
                                res += GetStringStateValue(m_SVOperationMode, ref sOperationMode);
                                // Comments can be edited only while the stored operation mode is
                                // "Modify"; in every other mode they are shown read-only.
                                if (sOperationMode == "Modify")
                                {
                                    commHTMLComments.Enabled = true;
                                }
                                else
                                {
                                    commHTMLComments.Enabled = false;
                                }
                            }
                            else
                            {
                                // A missing comment control becomes an error result and is not
                                // thrown, so the caller still receives the label change made
                                // earlier.
                                res += new Result(this, (long)ErrorNumber.NullObjectReference, ResultSeverity.Error,
                                                    "Unable to get KeywordComment.ascx htmlcomment control in OnClickComments.");
                            }
                        }
                    }
                }
            }
            return res;
        }
        #endregion

        #region Load methods
        /// <summary>
        /// Adds the "Agency Business Objects" node under the keyword root, then adds its product
        /// family children. If the collection is missing from CompList, the method adds nothing and
        /// still returns Success.
        /// </summary>
        private Result LoadExistingAgencyKeywordNodes()
        {
            Result res = Result.Success;
            IAgencyKeywordCollection agencyKeyword = CompList.GetByID(m_AGENCYKEYWORDCOLLECTION) as IAgencyKeywordCollection;
            if (agencyKeyword != null)
            {
                DataTable dtAgencyProductFamilies = null;
                res += agencyKeyword.LoadDistictAgencyProductFamilies(out dtAgencyProductFamilies);
                if (res.IsSuccess)
                {
                    // The node is marked as having children only when the distinct product family
                    // table exists and has at least one row, so an empty result gives a leaf with
                    // nothing to expand.
                    bool bIsChildNode = false;
                    if (dtAgencyProductFamilies != null)
                    {
                        if (dtAgencyProductFamilies.Rows.Count > 0)
                        {
                            bIsChildNode = true;
                        }
                    }
                    // The parent node must be added before AddProductFamilyNodes attaches children
                    // to m_AgencyKeywordId.
                    res += AddTreeNode( m_KEYWORDTree, m_AgencyKeywordId,
                                        "Agency Business Objects", m_KeywordId, bIsChildNode, 
                                        new Hashtable(), true, false, "", false);
                    if (res.IsSuccess)
                    {
                        if (bIsChildNode == true)
                        {
                            res += AddProductFamilyNodes(m_KEYWORDTree, m_AgencyKeywordId,
                                                            false, dtAgencyProductFamilies);
                        }
                    }
                }               
            }
            return res;
        }

        /// <summary>
        /// Fills a product family node with its sub product families and the business objects that
        /// have agency keywords. p_sParentNodeId must be a product family id of the form prefix,
        /// delimiter, product family.
        /// </summary>
        private Result AddExistingAgencyKeywordBONodes(string p_sParentNodeId, bool p_bExpandParent)
        {
            Result res = Result.Success;
            IAgencyKeywordCollection agencyKeyword = CompList.GetByID(m_AGENCYKEYWORDCOLLECTION) as IAgencyKeywordCollection;
            if (agencyKeyword != null)
            {
                // Split treats every character of the delimiter as a separator. Index 1 is the
                // product family; an id with no delimiter throws IndexOutOfRangeException here.
                string[] sProductFamilyTempArr = p_sParentNodeId.Split(GetStateValue(m_KEYWORDDelimiter).ToString().ToCharArray());
                string sProductFamily = sProductFamilyTempArr[1];
                DataTable dtAgencyBOs = null;
                // This overload takes the product family and returns the families found under it,
                // and those are added before the business object nodes.
                res += agencyKeyword.LoadDistictAgencyProductFamilies(sProductFamily, out dtAgencyBOs);
                if (res.IsSuccess)
                {
                    res += AddProductFamilyNodes(   m_KEYWORDTree, p_sParentNodeId,
                                                    p_bExpandParent, dtAgencyBOs);
                }
                if (res.IsSuccess)
                {
                    DataTable dtAgencyKeyword = null;
                    // The keyword rows for the family supply the business object nodes, so only
                    // objects that already have agency keywords appear under the family.
                    res += agencyKeyword.LoadAgencyKeywordsByProductFamily(sProductFamily, out dtAgencyKeyword);
                    if (res.IsSuccess)
                    {
                        res += AddBusinessObjectNodes(  m_KEYWORDTree, p_sParentNodeId,
                                                        p_bExpandParent, dtAgencyKeyword);
                    }
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "NULL BOKeywordCollection object in AddExistingBusinessObjects.");
            }
            return res;
        }

        /// <summary>
        /// Adds one node for each existing agency keyword of a business object. p_sParentNodeId
        /// must be a business object id with the product family at index 1 and the agency object at
        /// index 2. The reader is used only to build tooltips, and the caller owns and disposes it.
        /// </summary>
        private Result AddExistingAgencyKeywordNodes(string p_sParentNodeId, bool p_bExpandParent, CXDReader reader)
        {
            Result res = Result.Success;
            IAgencyKeywordCollection agencyKeyword = CompList.GetByID(m_AGENCYKEYWORDCOLLECTION) as IAgencyKeywordCollection;
            if (agencyKeyword != null)
            {
                Hashtable htViewDelMenu = new Hashtable();
                string[] sProductFamilyTempArr = p_sParentNodeId.Split(GetStateValue(m_KEYWORDDelimiter).ToString().ToCharArray());
                string sProductFamily = sProductFamilyTempArr[1];
                string[] sAgencyObjectTempArr = p_sParentNodeId.Split(GetStateValue(m_KEYWORDDelimiter).ToString().ToCharArray());
                string sAgencyObject = sAgencyObjectTempArr[2];
                // This call fills the shared collection itself, and the foreach below enumerates
                // what it loaded, so this call must come first.
                res += agencyKeyword.LoadAgencyKeywords(sProductFamily, sAgencyObject);
                if (res.IsSuccess)
                {
                    // A single menu table is shared by every keyword node, so all of them get the
                    // same entries. Each entry is added only when the current user holds the
                    // matching permission, and a user with neither permission gets an empty menu.
                    htViewDelMenu.Clear();
                    if (CurrentUser.HasAccess(m_MODIFYPermission))
                    {
                        htViewDelMenu.Add("Modify Keyword", "OnClickModifyAgencyKeyword");
                    }
                    if (CurrentUser.HasAccess(m_DELETEPermission))
                    {
                        htViewDelMenu.Add("Delete Keyword", "OnClickDeleteAgencyKeyword");
                    }
                    string sPropertyParentNodeId = NullDefault.StringDefault;
                    // The parent id is rebuilt from m_AgencyKeywordBOId and the parsed parts and
                    // not copied from p_sParentNodeId, so it matches the id format
                    // AddAgencyKeywordNodes uses for business object nodes.
                    sPropertyParentNodeId = m_AgencyKeywordBOId + GetStateValue(m_KEYWORDDelimiter).ToString() +
                                            sProductFamily + GetStateValue(m_KEYWORDDelimiter).ToString() +
                                            sAgencyObject;
                    foreach (IAgencyKeyword agencyKW in agencyKeyword)
                    {
                        // The node id is the keyword node prefix, the delimiter and the keyword's
                        // key, and it carries the keyword's data type text, so later handlers can
                        // find the keyword by key.
                        res += AddTreeNode( m_KEYWORDTree, m_AgencyKeywordNodeId +
                                            GetStateValue(m_KEYWORDDelimiter).ToString() + 
                                            Converter.CastToString(agencyKW.AgencyKeywordKey),
                                            agencyKW.Keyword.Name, sPropertyParentNodeId, false,
                                            htViewDelMenu, p_bExpandParent, false,
                                            agencyKW.Keyword.DataType.ToString(), true,
                                            GetTooltTipForProperty(reader, sProductFamily, sAgencyObject, agencyKW.Property));
                        if (res.IsSuccess == false)
                        {
                            // Stops at the first failed node, so no further nodes are added after
                            // an error.
                            break;
                        }
                    }
                }
            }
            else
            {
                res += new Result(this, (long)(ErrorNumber.CriticalError), ResultSeverity.Error,
                                "Unable to load BOKeyword collection object in AddExistingProperties().");
            }
            return res;
        }

        /// <summary>
        /// Builds product family and business object nodes from a table with PRODUCTFAMILY and
        /// AGENCYOBJECT columns, in two passes so that every family node exists before any business
        /// object is attached to it.
        /// </summary>
        private Result AddAgencyKeywordNodes(string p_sTreeId, DataTable p_dtAgencyKWObjects)
        {
            Result res = Result.Success;
            if (p_dtAgencyKWObjects != null)
            {
                ArrayList arrProductFamily = new ArrayList();
                foreach (DataRow dr in p_dtAgencyKWObjects.Rows)
                {
                    string sProductFamily = dr["PRODUCTFAMILY"].ToString();
                    // Each family gets only one node, however many business object rows it has.
                    // The ArrayList check is ordinal and case-sensitive.
                    if (!arrProductFamily.Contains(sProductFamily))
                    {
                        arrProductFamily.Add(sProductFamily);
                        res += AddTreeNode(p_sTreeId, m_AgencyKeywordPFId + GetStateValue(m_KEYWORDDelimiter).ToString() +
                                    sProductFamily, sProductFamily, m_AgencyKeywordId, true, 
                                    new Hashtable(), false, false, "", true);
                    }
                }

                // The second pass runs only when all family nodes were added, because each
                // business object node names its family node as parent.
                if (res.IsSuccess)
                {
                    foreach (DataRow dr in p_dtAgencyKWObjects.Rows)
                    {
                        string sProductFamily = dr["PRODUCTFAMILY"].ToString();
                        string sBusinessObject = dr["AGENCYOBJECT"].ToString();
                        // The business object id is the BO prefix, family and object joined by the
                        // delimiter, which is the layout AddExistingAgencyKeywordNodes and
                        // DisplayAddAgencyKeywordPage split at indexes 1 and 2.
                        res += AddTreeNode( p_sTreeId, 
                                            m_AgencyKeywordBOId + GetStateValue(m_KEYWORDDelimiter).ToString() +
                                            sProductFamily + GetStateValue(m_KEYWORDDelimiter).ToString() +
                                            sBusinessObject,
                                            sBusinessObject, 
                                            m_AgencyKeywordPFId + GetStateValue(m_KEYWORDDelimiter).ToString() +
                                            sProductFamily,
                                            true, new Hashtable(), false, false, "", true);
                    }
                }
            }
            return res;
        }

        #endregion

        #region DisplayAddKeywordPage

        /// <summary>
        /// Prepares the right page for creating agency keywords under the selected tree node. When
        /// p_bDisplayMessage is true it shows a blank page and the "NoPropertyLeft" message
        /// instead.
        /// </summary>
        private Result DisplayAddAgencyKeywordPage(bool p_bDisplayMessage)
        {
            Result res = Result.Success;
            if (!p_bDisplayMessage)
            {
                res += SwapView(m_RIGHTPAGEUcc, PagePath + "/ImportKeywordAndRule.ascx");
                if (res.IsSuccess)
                {
                    // Passes true for the save button and false for cancel and search, so the page
                    // starts in a different state for save than for the other two.
                    res += DisableNavigationButton(m_KEYWORDNavigationBar, m_SAVEButton, true);
                    res += DisableNavigationButton(m_KEYWORDNavigationBar, m_CANCELButton, false);
                    res += DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, false);
                }
                if (res.IsSuccess)
                {
                    string sHeading = NullDefault.StringDefault;
                    string sProductFamily = NullDefault.StringDefault;
                    string sBusinessObject = NullDefault.StringDefault;
                    string sParentNodeId = NullDefault.StringDefault;
                    string sCaption = NullDefault.StringDefault;
                    // The selected node decides the scope. The prefixes are checked in this order
                    // and the first one that matches wins, so an id that begins with more than one
                    // prefix takes the earliest branch. When none match, the heading and caption
                    // keep their defaults.
                    res += GetSelectedNodeId(m_KEYWORDTree, out sParentNodeId);
                    if (sParentNodeId.StartsWith(m_AgencyKeywordId))
                    {
                        sHeading = "Available Properties for Agency " + ServerApplication.AgencyName + ".";
                        sCaption = "Agency Business Objects";
                    }
                    else if (sParentNodeId.StartsWith(m_AgencyKeywordPFId))
                    {
                        sProductFamily = sParentNodeId.Split(GetStateValue(m_KEYWORDDelimiter).ToString().ToCharArray())[1];
                        sHeading = "Available Properties for Product Family " + sProductFamily + ".";
                        // The agency name and its dot are removed from the caption. For example,
                        // family "Agency1.Auto" under agency "Agency1" shows "Auto".
                        sCaption = sProductFamily.Replace(ServerApplication.AgencyName + ".", "");
                    }
                    else if (sParentNodeId.StartsWith(m_AgencyKeywordBOId))
                    {
                        sProductFamily = sParentNodeId.Split(GetStateValue(m_KEYWORDDelimiter).ToString().ToCharArray())[1];
                        sBusinessObject = sParentNodeId.Split(GetStateValue(m_KEYWORDDelimiter).ToString().ToCharArray())[2];
                        sHeading = "Available Properties for Agency Object " + sProductFamily + "." + sBusinessObject + ".";
                        sCaption = sBusinessObject;
                    }
                    res += DisplayLabelText(sHeading, m_HEADINGLabel);
                    if (res.IsSuccess)
                    {
                        Tree trKWNew = FindControl(m_KEYWORDNEWTree) as Tree;
                        if (trKWNew != null)
                        {
                            Hashtable htRootMenu = new Hashtable();
                            // The new tree's root node reuses the selected node's id, so the nodes
                            // that the AddRemaining methods add with that parent id attach under
                            // it.
                            res += AddTreeNode( trKWNew.ClientID, sParentNodeId, sCaption, 
                                                "Root", true, htRootMenu, true, true, "", false);
                        }
                        else
                        {
                            res += new Result(this, (long)ErrorNumber.NullObjectReference, ResultSeverity.Error,
                                                "Unable to get Tree Control for creating keywords in DisplayAddBOKeywordPage(). ");
                        }
                    }
                    if (res.IsSuccess)
                    {
                        GroupBox gbError = FindControl(m_DISPLAYERRORGroupBox) as GroupBox;
                        if (gbError != null)
                        {
                            // Any error box left over from an earlier attempt is hidden when the
                            // page is rebuilt.
                            gbError.Visible = false;
                        }
                        else
                        {
                            res += new Result(this, (long)ErrorNumber.NullObjectReference, ResultSeverity.Error, 
                                                "Unable to get gbDisplayErrors GroupBox control in DisplayAddBOKeywordPage.");
                        }
                    }
                }
                if (res.IsSuccess)
                {
                    // The add mode is saved only after the page was built without error, so a
                    // failure leaves the earlier mode in state.
                    SaveStateValue(m_SVOperationMode, m_ADD);
                }
            }
            else
            {
                res += SwapView(m_RIGHTPAGEUcc, PagePath + "/ManageKeywordBlank.ascx");
                if (res.IsSuccess)
                {
                    res += DisplayMessage("NoPropertyLeft");
                }
            }
            return res;
        }

        /// <summary>
        /// Fills the creation tree with every agency product family from a newly created product
        /// family collection. Nothing is added, and Success is returned, when the tree's decorated
        /// name is null or empty.
        /// </summary>
        private Result AddRemainingAgencyProductFamilyNodes(string p_sParentNodeId)
        {
            Result res = Result.Success;
            IProductFamilyCollection pfcollection = ServerApplication.NewComponent( m_PRODUCTFAMILYCOLLECTIONMoniker, CurrentUser) as IProductFamilyCollection;
            if (pfcollection != null)
            {
                DataTable dtPF = null;
                res += pfcollection.GetAgencyProductFamilies(ServerApplication.AgencyName, out dtPF);
                if (res.IsSuccess)
                {
                    string sKWTreeId = GetDecoratedName(m_KEYWORDNEWTree);
                    if (sKWTreeId != null && sKWTreeId != "")
                    {
                        res += AddProductFamilyNodes(sKWTreeId, p_sParentNodeId, false, dtPF);
                    }
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "NULL Table object in AddRemainingProductFamilyNodes(). ");
            }
            return res;
        }

        /// <summary>
        /// Fills a product family node in the creation tree with its sub product families and all
        /// agency business objects in that family. The family is read from index 1 of
        /// p_sParentNodeId.
        /// </summary>
        private Result AddRemainingAgencyBONodes(string p_sParentNodeId)
        {
            Result res = Result.Success;
            IProductFamilyCollection pfcollection = ServerApplication.NewComponent(m_PRODUCTFAMILYCOLLECTIONMoniker, CurrentUser) as IProductFamilyCollection;
            if (pfcollection != null)
            {
                string[] sTemparr = p_sParentNodeId.Split(GetStateValue(m_KEYWORDDelimiter).ToString().ToCharArray());
                string sProductFamily = sTemparr[1];
                string sKWTreeId = GetDecoratedName(m_KEYWORDNEWTree);
                if (sKWTreeId != null && sKWTreeId != "")
                {
                    DataTable dtsyspf = null;
                    // This overload is limited to families under sProductFamily, so only that
                    // family's children are listed.
                    res += pfcollection.GetAgencyProductFamilies(ServerApplication.AgencyName,
                                                                    sProductFamily, out dtsyspf);
                    if (res.IsSuccess)
                    {
                        res += AddProductFamilyNodes(sKWTreeId, p_sParentNodeId, false, dtsyspf);
                    }
                }
                if (res.IsSuccess)
                {
                    // Business objects come from the table collection and not from keyword rows,
                    // so every object of the family is offered, whether or not it has keywords
                    // yet.
                    ITableCollection tablecollection = ServerApplication.NewComponent(   m_TABLECOLLECTIONMoniker, CurrentUser) as ITableCollection;
                    if (tablecollection != null)
                    {
                        DataTable dtsysBO = null;
                        res += tablecollection.GetAgencyBusinessObjects( ServerApplication.AgencyName,
                                                                        sProductFamily, out dtsysBO);
                        if (res.IsSuccess)
                        {
                            res += AddBusinessObjectNodes(sKWTreeId, p_sParentNodeId, false, dtsysBO);
                        }
                    }
                    else
                    {
                        res += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "NULL TableCollection object in AddRemainingProductFamilyNodes(). ");
                    }
                }
            }
            else
            {
                res += new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "NULL ProductFamilyCollection object in AddRemainingProductFamilyNodes(). ");
            }
            return res;
        }

        /// <summary>
        /// Adds a checkable node for each property of the business object that has no agency
        /// keyword yet, or one "No Properties" node when none are left. Any exception, such as an
        /// id with fewer than three parts, becomes an error result.
        /// </summary>
        private Result AddRemainingAgencyPropertyNodes(string p_sCurrentNodeID, CXDReader reader)
        {
            Result res = Result.Success;
            try
            {
				string sProductFamily = p_sCurrentNodeID.Split(GetStateValue(m_KEYWORDDelimiter).ToString().ToCharArray())[1];
                string sAgencyObject = p_sCurrentNodeID.Split(GetStateValue(m_KEYWORDDelimiter).ToString().ToCharArray())[2];
				string sKeywordTreeID = GetDecoratedName(m_KEYWORDNEWTree);
                if (sKeywordTreeID != null && sKeywordTreeID != "")
                {
                    ArrayList arrProperty = new ArrayList();
                    Result resProperties = GetRemainingAgencyProperties(p_sCurrentNodeID, out arrProperty);
                    res += resProperties;
                    // resProperties is checked on its own so that this branch depends only on the
                    // property lookup.
                    if (resProperties.IsSuccess && arrProperty.Count > 0)
                    {
                        foreach (string prop in arrProperty)
                        {
                            // Each entry has the form "name|returnType". The name becomes the node
                            // text and tooltip key, and the type is passed to the node.
                            string pro = prop.Split('|')[0];
                            string returnType = prop.Split('|')[1];

                            // The id ends with the whole entry, type included, so
                            // CreateAgencyKeywords can take the family, object, property and data
                            // type from a checked node's id.
                            res += AddTreeNode(sKeywordTreeID, m_AgencyKeywordNodeId +
                                                                GetStateValue(m_KEYWORDDelimiter).ToString() +
                                                                sProductFamily +
                                                                GetStateValue(m_KEYWORDDelimiter).ToString() +
                                                                sAgencyObject +
                                                                GetStateValue(m_KEYWORDDelimiter).ToString() +
                                                                prop, pro, p_sCurrentNodeID, false,
                                                                new Hashtable(), false, true, returnType, true,
                                                                GetTooltTipForProperty(reader,sProductFamily, sAgencyObject, pro));
                        }
                    }
                    else if (resProperties.IsSuccess)
                    {
                        // The placeholder id ends with m_NOChildNodes instead of a property, so
                        // CreateAgencyKeywords still sees the keyword node prefix on it.
                        res += AddTreeNode(sKeywordTreeID, m_AgencyKeywordNodeId +
                                                            GetStateValue(m_KEYWORDDelimiter).ToString() +
                                                            sProductFamily +
                                                            GetStateValue(m_KEYWORDDelimiter).ToString() +
                                                            sAgencyObject +
                                                            GetStateValue(m_KEYWORDDelimiter).ToString() +
                                                            m_NOChildNodes, "No Properties", p_sCurrentNodeID, false, 
                                                            new Hashtable(), false, false, "", true);
                    }
                }
            }
            catch (Exception ex)
            {
                res += new Result(this, (long)ErrorNumber.ExceptionOccurred, ResultSeverity.Error,
                                    "Exception in GetRemainingProperties(). " + ex.Message);
            }
            return res;
        }

        /// <summary>
        /// Returns the business object's properties minus those that already have an agency
        /// keyword. p_alProperties is set to an empty list before the try, so callers always get a
        /// non-null list, even after an exception.
        /// </summary>
        private Result GetRemainingAgencyProperties(string p_sCurrentNodeID, out ArrayList p_alProperties)
        {
            Result res = Result.Success;
            p_alProperties = new ArrayList();
            try
            {
                string sProductFamily = p_sCurrentNodeID.Split(GetStateValue(m_KEYWORDDelimiter).ToString().ToCharArray())[1];
                string sAgencyObject = p_sCurrentNodeID.Split(GetStateValue(m_KEYWORDDelimiter).ToString().ToCharArray())[2];
                
                ArrayList arrProperty = new ArrayList();
                // GetProperties supplies entries of the form "name|returnType" for the given
                // family and object.
                res += GetProperties(sProductFamily, sAgencyObject, out arrProperty);
                ArrayList arrExistingProperty = new ArrayList();
                if (res.IsSuccess)
                {
                    res += GetAgencyPropertyListHavingKeyword(p_sCurrentNodeID, out arrExistingProperty);
                }
                if (res.IsSuccess)
                {
                    string sTempPro = NullDefault.StringDefault;
                    foreach (string pro in arrProperty)
                    {
                        // Only the name is compared, in the same "family.object.property" form
                        // that GetAgencyPropertyListHavingKeyword builds. For example, family
                        // "Auto", object "Policy" and entry "Premium|Decimal" give
                        // "Auto.Policy.Premium". The entry kept in the output is the full
                        // "name|type" string.
                        sTempPro = sProductFamily + "." + sAgencyObject + "." + pro.Split('|')[0];
                        if (!arrExistingProperty.Contains(sTempPro))
                        {
                            p_alProperties.Add(pro);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                res += new Result(this, (long)ErrorNumber.ExceptionOccurred, ResultSeverity.Error,
                                    "Exception in GetRemainingProperties(). " + ex.Message);
            }
            return res;
        }

        /// <summary>
        /// Lists "family.object.property" for each existing agency keyword in the scope of the
        /// node. The node's prefix decides whether all keywords, one family's keywords or one
        /// object's keywords are loaded.
        /// </summary>
        private Result GetAgencyPropertyListHavingKeyword(string p_sCurrentNodeId, out ArrayList p_alPropertyKeyword)
        {
            Result res = Result.Success;
            p_alPropertyKeyword = new ArrayList();
            IAgencyKeywordCollection agencyKeyword = CompList.GetByID(m_AGENCYKEYWORDCOLLECTION) as IAgencyKeywordCollection;
            if (agencyKeyword != null)
            {
                // The prefixes are checked in this order and the first match wins. When none
                // match, no load runs, and the loop below enumerates whatever the shared
                // collection already holds.
                if (p_sCurrentNodeId.StartsWith(m_AgencyKeywordId))
                {
                    res += agencyKeyword.LoadAllAgencyKeywords();
                }
                else if (p_sCurrentNodeId.StartsWith(m_AgencyKeywordPFId))
                {
                    res += agencyKeyword.LoadAgencyKeywordsByProductFamily(p_sCurrentNodeId.Split(GetStateValue(m_KEYWORDDelimiter).ToString().ToCharArray())[1]);
                }
                else if (p_sCurrentNodeId.StartsWith(m_AgencyKeywordBOId))
                {
                    res += agencyKeyword.LoadAgencyKeywords(p_sCurrentNodeId.Split(GetStateValue(m_KEYWORDDelimiter).ToString().ToCharArray())[1],
                                                            p_sCurrentNodeId.Split(GetStateValue(m_KEYWORDDelimiter).ToString().ToCharArray())[2]);
                    
                }
                if (res.IsSuccess)
                {
                    foreach (IAgencyKeyword objBO in agencyKeyword)
                    {
                        p_alPropertyKeyword.Add(objBO.ProductFamily + "." + objBO.AgencyObject + "." + objBO.Property);
                    }
                    // The list is sorted before it is returned, so callers get the strings in
                    // order.
                    p_alPropertyKeyword.Sort();
                }
                else
                {
                    // A failed load adds this error on top of the one the load already returned.
                    res += new Result(this, (long)ErrorNumber.CriticalError, ResultSeverity.Error,
                                        "Unable to load of BOKeyword collection object in GetAgencyPropertyListHavingKeyword(). ");
                }
            }
            else
            {
                res += new Result(this, (long)ErrorNumber.NullVariableAccess, ResultSeverity.Error,
                                    "Unable to get reference of BOKeyword collection object in GetAgencyPropertyListHavingKeyword(). ");
            }
            return res;
        }

        #endregion

        #region "Create Keyword"

        /// <summary>
        /// Turns the checked nodes of the creation tree into new agency keywords, then rebuilds the
        /// add page, shows any errors for individual rows and reloads the main tree around the
        /// affected objects.
        /// </summary>
        private Result CreateAgencyKeywords(StringCollection p_objCheckedNodes)
        {
            Result res = Result.Success;
            try
            {
                DataTable dtKeyword = new DataTable();
                // The table has one row per keyword, and its Property column holds
                // "family;object;property", which ReloadAgencyKeywordTree later splits on ';'.
                dtKeyword.Columns.Add("Property", typeof(string));
                dtKeyword.Columns.Add("DataType", typeof(string));
                dtKeyword.Columns.Add("Comments", typeof(string));
                string sDataType = NullDefault.StringDefault;
                string sProperty = NullDefault.StringDefault;
                string[] sAgencyKWTempArr;
                string sComment = NullDefault.StringDefault;
                foreach (string sPropertyNode in p_objCheckedNodes)
                {
                    // Only nodes with the keyword node prefix are used, so checked family or
                    // business object nodes are skipped.
                    if (sPropertyNode.StartsWith(m_AgencyKeywordNodeId))
                    {
                        // For example, the parts [prefix, "Auto", "Policy", "Premium", "Decimal"]
                        // give the data type "Decimal" and the Property "Auto;Policy;Premium".
                        sAgencyKWTempArr = sPropertyNode.Split(GetStateValue(m_KEYWORDDelimiter).ToString().ToCharArray());
                        sDataType = sAgencyKWTempArr[4];
                        sProperty = sAgencyKWTempArr[1] + ";" +
                                        sAgencyKWTempArr[2] + ";" +
                                        sAgencyKWTempArr[3];

                        // sComment is never changed in the loop, so every row gets the same
                        // Comments value.
                        dtKeyword.Rows.Add(new object[] { sProperty, sDataType, sComment });
                    }
                }
                {
                    //add  keyword
                    if (dtKeyword.Rows.Count > 0)
                    {
                        // No keyword is created when nothing usable was checked, because this
                        // block runs only when the table has rows.
                        IAgencyKeyword agencyKW = CompList.GetByID(m_AGENCYKEYWORD) as IAgencyKeyword;
                        if (agencyKW != null)
                        {
                            ArrayList arrMainError = new ArrayList();
                            // The shared keyword object is cleared before use so earlier state
                            // does not mix into the create. It is cleared again afterwards, but
                            // only on success.
                            res += agencyKW.Clear();
                            if (res.IsSuccess)
                            {
                                // arrMainError collects errors for individual rows, while res
                                // carries the overall result, so a partial failure can still
                                // succeed overall.
                                res += agencyKW.CreateAgencyKeywords(dtKeyword, out arrMainError);
                                if (res.IsSuccess)
                                {
                                    // The page is rebuilt before the errors are shown, so the
                                    // error box that the rebuild hides can then be filled by
                                    // DisplayError.
                                    res += DisplayAddAgencyKeywordPage(false);
                                }
                                if (res.IsSuccess && arrMainError.Count > 0)
                                {
                                    res += DisplayError(ref arrMainError);
                                }
                                if (res.IsSuccess)
                                {
                                    // The tree is reloaded from the same table, so the families
                                    // and objects that just received keywords are expanded again.
                                    res += ReloadAgencyKeywordTree(dtKeyword);
                                }
                            }
                            if (res.IsSuccess)
                            {
                                res += agencyKW.Clear();
                            }
                        }
                        else
                        {
                            res += new Result(this, (long)ErrorNumber.NullVariableAccess, ResultSeverity.Error,
                                                "Unable to get reference of BOKeyword object in CreateBOKeywords(). ");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception becomes an error result with its message, so the caller still gets
                // a Result.
                res += new Result(this, (long)ErrorNumber.CriticalError, ResultSeverity.Error, 
                                    e.Message + " in CreateKeywords(). ");
            }
            return res;
        }

        /// <summary>
        /// Wraps one family and object into a one-row table in the "family;object" form, so the
        /// table overload can be reused.
        /// </summary>
        private Result ReloadAgencyKeywordTree(string p_sProductFamily, string p_sBusinessObject)
        {
            Result res = Result.Success;
            DataTable dtKeyword = new DataTable();
            dtKeyword.Columns.Add("Property", typeof(string));
            dtKeyword.Rows.Add(new object[] { p_sProductFamily + ";" + p_sBusinessObject });
            res += ReloadAgencyKeywordTree(dtKeyword);
            return res;
        }

        /// <summary>
        /// Rebuilds the keyword tree and re-expands the branches named in the Property column,
        /// which holds "family;object" or longer. Only the first two ';' parts are read, and a
        /// value without ';' throws.
        /// </summary>
        private Result ReloadAgencyKeywordTree(DataTable p_dtProperty)
        {
            Result res = Result.Success;
            ArrayList arrProductFamily = new ArrayList();
            ArrayList arrPB = new ArrayList();
            string sTempPFBO;
            string sProductFamily;
            string sBusinessObject;
            foreach (DataRow dr in p_dtProperty.Rows)
            {
                sTempPFBO = Converter.CastToString(dr["Property"]);
                sProductFamily = sTempPFBO.Split(';')[0];
                sBusinessObject = sTempPFBO.Split(';')[1];
                // The distinct families drive the family nodes and the distinct family and object
                // pairs drive the keyword nodes, so each node is loaded only once however many
                // rows share it.
                if (!arrProductFamily.Contains(sProductFamily))
                {
                    arrProductFamily.Add(sProductFamily);
                }
                if (!arrPB.Contains(sProductFamily + GetStateValue(m_KEYWORDDelimiter).ToString() +
                                    sBusinessObject))
                {
                    arrPB.Add(sProductFamily + GetStateValue(m_KEYWORDDelimiter).ToString() +
                                sBusinessObject);
                }
            }

            //Reset the TreeNode
            res += Page.AddCommand(new CmdResetNode(m_KEYWORDTree, "Root"));
            // The tree is reloaded and its top nodes expanded only after the reset command is
            // queued, so the loaded nodes replace those it clears.
            if (res.IsSuccess)
            {
                res += LoadTree();
            }
            if (res.IsSuccess)
            {
                res += Page.AddCommand(new CmdTreeExpandNode(m_KEYWORDTree, m_KeywordId));
            }
            if (res.IsSuccess)
            {
                res += Page.AddCommand(new CmdTreeExpandNode(m_KEYWORDTree, m_AgencyKeywordId));
            }

            //Find the Product Family node
            if (res.IsSuccess)
            {
                ArrayList arrPF = new ArrayList();
                foreach (string sPF in arrProductFamily)
                {
                    // Each dotted family loads every ancestor made of two or more segments. For
                    // example, "A.B.C" loads "A.B" and then "A.B.C". The loop starts at 1, so a
                    // family with one segment loads nothing here.
                    string[] sPFTemp = sPF.Split('.');
                    string sPFTemp1 = sPFTemp[0];
                    for (int i = 1; i < sPFTemp.Length; i++)
                    {
                        sPFTemp1 = sPFTemp1 + "." + sPFTemp[i];
                        // arrPF is shared across all families, so a common ancestor such as "A.B"
                        // is loaded only once.
                        if (!arrPF.Contains(sPFTemp1))
                        {
                            arrPF.Add(sPFTemp1);
                            res += AddExistingAgencyKeywordBONodes(m_AgencyKeywordPFId + GetStateValue(m_KEYWORDDelimiter).ToString() +
                                                                    sPFTemp1, true);
                        }
                        if (res.IsSuccess == false)
                        {
                            break;
                        }
                    }
                    if (res.IsSuccess == false)
                    {
                        break;
                    }
                }
            }

            // A single reader serves the tooltips of every business object, and it is disposed
            // when the block ends.
            using (CXDReader reader = new WelririxCXDReader())
            {
                //Find the Business Object Node
                if (res.IsSuccess)
                {
                    foreach (string sKeyword in arrPB)
                    {

                        // Unlike the family loop, this loop does not stop on failure, so every
                        // object is tried and the results are combined in res.
                        res += AddExistingAgencyKeywordNodes(   m_AgencyKeywordBOId + GetStateValue(m_KEYWORDDelimiter).ToString() +
                                                                sKeyword, true, reader);                    
                    }
                }
            }
            return res;
        }

        #endregion

    }
}
