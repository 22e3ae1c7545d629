/*
 * Builds and refreshes the rule branches of the keyword tree (Common, Dorveren and Agency), fills
 * the right-hand pane with rule add, view, modify and used-by pages, and deletes derived keywords.
 * Tree node ids are strings made of a prefix field and further parts joined by a delimiter
 * character kept in state under m_KEYWORDDelimiter. Later methods split or rewrite these ids with
 * the same delimiter to get back the product family, business object, category or rule key, so the
 * two sides must agree on the layout. Each step adds its Result to a running total and most later
 * steps run only while IsSuccess holds. Shared state values record the page mode, the operation
 * mode, the selected node id, the deleted parameter list and the parameter row counter.
 */
using System;
using System.Collections;
using System.Data;


using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.CXD;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.DataOutput
{
	public partial class ManageKeywordAndRuleApplet : ChildVisualApplet
	{       
       
		#region Common Rule And Dorveren Rule Functions
		
        /// <summary>
        /// Load existing common rule nodes
        /// </summary>
        /// <returns></returns>
        private Result LoadExistingCommonRuleNodes()
        {
            // The running Result starts as Success; each call's Result is added to it, so one
            // failure makes every later IsSuccess check false.
            Result result = Result.Success;
            // The rule collection comes from CompList by id; if it is missing or of another type
            // the cast yields null and the else branch adds an error instead of building nodes.
            IKeywordRuleCollection objRuleCollection = CompList.GetByID(m_RULECOLLECTION) as IKeywordRuleCollection;
            if (objRuleCollection != null)
            {
                // The product family comes from a field, while the business object part of every
                // Common node id is the fixed text "KeywordRule".
                string strProductFamily = m_COMMONRULEProductFamily;
                string strBusinessObject = "KeywordRule";
                DataTable dtCategory = null;

                //Get Common Rule Categories
                result = result + objRuleCollection.LoadRuleCategories(strProductFamily, 
                                                                        strBusinessObject, 
                                                                        ref dtCategory);
                //First level tree nodes
                if (result.IsSuccess)
                {
                    // Maps menu text to the handler name; it stays empty for users without the
                    // create permission, so they get a Common node with no "Add Category" entry.
                    Hashtable htAuthorizedMenuItem = new Hashtable();

                    //Check if current user has permission or not
                    if (base.CurrentUser.HasAccess(m_CREATEPermission))
                    {
                        htAuthorizedMenuItem.Add("Add Category", "OnClickDisplayAddCategoryPage");
                    }

                    // Tells AddTreeNode whether the node can expand; it stays false when the
                    // category table is null or has no rows.
                    bool bHaveChildren = false;
                    if (dtCategory != null && dtCategory.Rows.Count > 0)
                    {
                        bHaveChildren = true;
                    }

                    // The Common node id is m_CommonRuleId, delimiter, product family, delimiter,
                    // "KeywordRule", hung under m_RuleId; for family F and delimiter D it reads
                    // <CommonRuleId>DFDKeywordRule.
                    result = result + AddTreeNode(m_KEYWORDTree,
                                                  m_CommonRuleId + (char)this.GetStateValue(m_KEYWORDDelimiter) + strProductFamily + (char)this.GetStateValue(m_KEYWORDDelimiter) + strBusinessObject, 
                                                  "Common",
                                                  m_RuleId, 
                                                  bHaveChildren, 
                                                  htAuthorizedMenuItem, 
                                                  true, 
                                                  false,
                                                  string.Empty, 
                                                  false);

                    if (result.IsSuccess)
                    {
                        if (bHaveChildren)
                        {
                            // One empty table is shared by every category node, so category nodes
                            // get no menu entries.
                            Hashtable htItemsAllowed = new Hashtable();

                            //Rule Category Nodes
                            foreach (DataRow dr in dtCategory.Rows)
                            {
                                // The category name is read from the CATEGORY column and used both
                                // as the node text and as the last part of its id.
                                string strCategoryName = Converter.CastToString(dr["CATEGORY"]);
                                // Each category id is the parent Common id with its prefix swapped
                                // for m_CommonRuleCategoryId and the category added at the end;
                                // ReloadDorverenRuleTree rebuilds these ids by exactly that prefix
                                // swap, so both layouts must stay in step.
                                result = result + AddTreeNode(m_KEYWORDTree, 
                                                                m_CommonRuleCategoryId + (char)this.GetStateValue(m_KEYWORDDelimiter) + strProductFamily + 
                                                                (char)this.GetStateValue(m_KEYWORDDelimiter) + strBusinessObject + (char)this.GetStateValue(m_KEYWORDDelimiter) + strCategoryName,
                                                                strCategoryName, 
                                                                m_CommonRuleId + (char)this.GetStateValue(m_KEYWORDDelimiter) + strProductFamily + (char)this.GetStateValue(m_KEYWORDDelimiter) + strBusinessObject, 
                                                                true,
                                                                htItemsAllowed, 
                                                                false, 
                                                                false, 
                                                                string.Empty, 
                                                                true);
                             }
                        
                        }
                    }
                }
            }
            else
            {
                // Without a rule collection no nodes are added and the error travels back in the
                // returned Result.
                result = result + new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "NULL KeywordRuleCollection object in LoadCommonRuleNodes()." );
            }
            // The caller gets the total of every step, including any errors from single category
            // nodes.
            return result;
        }

        /// <summary>
        /// Load Dorveren Rule Nodes
        /// </summary>
        /// <returns></returns>
        private Result LoadExistingDorverenRuleNodes()
        {
            // Same pattern as the Common loader, but the children come from product family names
            // rather than categories.
            Result result = Result.Success;
            IKeywordRuleCollection objRuleCollection = CompList.GetByID(m_RULECOLLECTION) as IKeywordRuleCollection;
            if (objRuleCollection != null)
            {                
                // The fixed prefix "Welririx." is passed to the collection, which fills dtPFNames
                // with the product families it finds for that prefix.
                string strProductFamily = "Welririx.";
                DataTable dtPFNames = null;

                //Get Dorveren Product Family names
                result = result + objRuleCollection.LoadRuleNextLevelProductFamilies(strProductFamily, ref dtPFNames);
                //First level tree nodes
                if (result.IsSuccess)
                {
                   
                    // False when the lookup returned no table or an empty one, so the Dorveren
                    // root is then added without children.
                    bool bHaveChildren = false;
                    if (dtPFNames != null && dtPFNames.Rows.Count > 0)
                    {
                        bHaveChildren = true;
                    }

                    // The Dorveren root has the fixed id m_BORuleId, sits under m_RuleId and gets
                    // an empty menu table.
                    result = result + AddTreeNode(m_KEYWORDTree, m_BORuleId, "Dorveren Business Objects", m_RuleId, bHaveChildren, new Hashtable(), true, false, string.Empty, false);
                    if (result.IsSuccess)
                    {
                        // Product family children are built by AddProductFamilyNodes only when
                        // rows exist and the root was added without error.
                        if (bHaveChildren)
                        {
                            //Rule Product Family Nodes
                            result = result + AddProductFamilyNodes(m_KEYWORDTree, m_BORuleId, false, dtPFNames);
                           
                        }
                    }
                }
            }
            else
            {
                // No collection means no Dorveren nodes; the error is handed back to the caller.
                result = result + new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "NULL KeywordRuleCollection object in LoadCommonRuleNodes().");
            }
            // Returns the summed Result of the lookup and all node additions.
            return result;
        }

        
       /// <summary>
       /// Reload Dorveren rule tree nodes
       /// </summary>
       /// <param name="p_dtMethod"></param>
       /// <param name="p_bIsCommonRule"></param>
       /// <returns></returns>
        private Result ReloadDorverenRuleTree(DataTable p_dtMethod, bool p_bIsCommonRule)
        {
            // Rebuilds the whole keyword tree and then re-expands the path down to the rules named
            // in p_dtMethod, so the user lands back on the rules just added.
            Result result = Result.Success;
            // Three lists hold distinct values from p_dtMethod in first-seen order:
            // family+delimiter+business object pairs, families and method categories.
            ArrayList arrBusinessObject = new ArrayList();
            ArrayList arrProductFamily = new ArrayList();
            ArrayList arrMethodCategory = new ArrayList();
            
            string strPF;
            string strBO;
            string strCA;

            // p_dtMethod must carry the gcProductFamily, gcBusinessObject and gcMethodCategory
            // columns; an empty table leaves all three lists empty.
            foreach (DataRow dr in p_dtMethod.Rows)
            {
                strPF = Converter.CastToString(dr["gcProductFamily"]);
                strBO = Converter.CastToString(dr["gcBusinessObject"]);
                strCA = Converter.CastToString(dr["gcMethodCategory"]);

                // ArrayList.Contains compares strings by value, so repeated rows add nothing; the
                // check is linear, which is fine for the few rows a single add produces.
                if (!arrProductFamily.Contains(strPF))
                {
                    arrProductFamily.Add(strPF);
                }

                // The pair is stored as family, delimiter, business object, so the same business
                // object under two families stays distinct and the pair matches the tail of the
                // node ids built below.
                if (!arrBusinessObject.Contains(strPF + (char)this.GetStateValue(m_KEYWORDDelimiter) + strBO))
                {
                    arrBusinessObject.Add((strPF) + (char)this.GetStateValue(m_KEYWORDDelimiter) + (strBO));
                }

                if (!arrMethodCategory.Contains(strCA))
                {
                    arrMethodCategory.Add(strCA);
                }
            }

            if (result.IsSuccess)
            {
                // Resetting the "Root" node is queued before LoadTree so the rebuild starts from
                // an empty tree rather than adding duplicate nodes.
                result = result + this.Page.AddCommand(new CmdResetNode(m_KEYWORDTree, "Root"));
                if (result.IsSuccess)
                {
                    result = result + LoadTree();
                }

                if (result.IsSuccess)
                {
                    // Expanding m_RuleId makes the Common, Dorveren and Agency branches visible
                    // before their children are expanded.
                    result = result + this.Page.AddCommand(new CmdTreeExpandNode(m_KEYWORDTree, m_RuleId));

                }

                if (result.IsSuccess)
                {
                    // One reader is shared by every AddExistingRuleNodes call below and disposed
                    // when the using block ends.
                    using (WelririxCXDReader readerData = new WelririxCXDReader())
                    {
                        

                        string strNodeId;
                        // When the rows are Common rules only the Common branch is re-expanded;
                        // otherwise the Dorveren branch is walked.
                        if (p_bIsCommonRule)
                        {
                            //Reload Common Rules
                            strNodeId = m_CommonRuleId + (char)this.GetStateValue(m_KEYWORDDelimiter) + Converter.CastToString(arrBusinessObject[0]);
                            // Uses the first business object pair, so p_dtMethod must hold at
                            // least one row here or indexing throws; the id equals the Common node
                            // id when that row's family and business object match the ones
                            // LoadExistingCommonRuleNodes used.
                            result = result + this.Page.AddCommand(new CmdTreeExpandNode(m_KEYWORDTree, strNodeId));

                            // Swaps the prefix to turn the Common id into the category parent id,
                            // e.g. <CommonRuleId>DFDKeywordRule becomes
                            // <CommonRuleCategoryId>DFDKeywordRule.
                            string strCategoryParentId = strNodeId.Replace(m_CommonRuleId, m_CommonRuleCategoryId);
                            foreach (string strCategory in arrMethodCategory)
                            {
                                strNodeId = strCategoryParentId + (char)this.GetStateValue(m_KEYWORDDelimiter) + strCategory;
                                // Each category id built here matches one made by
                                // LoadExistingCommonRuleNodes, and AddExistingRuleNodes fills that
                                // category with its rules.
                                result = result + AddExistingRuleNodes(strNodeId, true, readerData);
                            }

                        }
                        else
                        {

                            //Reload Dorveren Rules
                            if (result.IsSuccess)
                            {
                                // Opens the Dorveren root so the product family levels loaded next
                                // are shown.
                                result = result + this.Page.AddCommand(new CmdTreeExpandNode(m_KEYWORDTree, m_BORuleId));

                            }

                            //Build first level product family nodes
                            ArrayList alFFList = new ArrayList();

                            // Each full family name is loaded level by level from its first two
                            // dotted parts onward: "Welririx.A.B" loads "Welririx.A" then
                            // "Welririx.A.B"; the first part alone is never loaded and a name with
                            // no dot loads nothing.
                            foreach (string strPFFullName in arrProductFamily)
                            {
                                string[] arrPFName = strPFFullName.Split('.');
                                string strPFName = arrPFName[0];

                                for (int i = 1; i < arrPFName.Length; i++)
                                {
                                    strPFName = strPFName + "." + arrPFName[i];
                                    // alFFList keeps a shared parent such as "Welririx.A" from
                                    // being loaded twice when several families sit under it.
                                    if (!alFFList.Contains(strPFName))
                                    {
                                        alFFList.Add(strPFName);
                                        // The family level node id is m_BORulePFId, delimiter,
                                        // dotted prefix, the same layout
                                        // DisplayAddDorverenRulePage splits to read back the
                                        // family.
                                        result = result + LoadExistingRuleBONodes(m_BORulePFId + (char)this.GetStateValue(m_KEYWORDDelimiter) + strPFName, true);
                                        if (!result.IsSuccess)
                                        {
                                            // This break only leaves the level loop; the check
                                            // after it also stops the outer loop over families.
                                            break;
                                        }
                                    }
                                }

                                if (!result.IsSuccess)
                                {
                                    break;
                                }
                            }

                            if (result.IsSuccess)
                            {
                                // Each business object node id is m_BORuleBOId, delimiter, family,
                                // delimiter, business object; failures here are not checked
                                // between loops, so every pair is tried and all errors are summed.
                                foreach (string strBObusiness in arrBusinessObject)
                                {
                                    result = result + this.AddExistingRuleNodes(m_BORuleBOId + (char)this.GetStateValue(m_KEYWORDDelimiter) + strBObusiness, true, readerData);
                                }

                            }
                        }
                    }
                }
            }

            // Returns the total of the reset, reload, expand and node loading steps.
            return result;
        }
        
        /// <summary>
        /// Display Add Dorveren Rule Page
        /// </summary>
        /// <param name="p_bDisplayMessage"></param>
        /// <returns></returns>
        private Result DisplayAddDorverenRulePage(bool p_bDisplayMessage)
        {
            // With p_bDisplayMessage true the pane is blanked and a message shown; with false the
            // import page is loaded and a new-rule tree is rooted at the selected node.
            Result result = Result.Success;

            if (!p_bDisplayMessage)
            {
                //Swap UserControl
                result = result + this.SwapView(m_RIGHTPAGEUcc, base.PagePath + "/ImportKeywordAndRule.ascx");
                // The navigation buttons are set only after the import page loads: Save gets true,
                // Cancel and Search get false.
                if (result.IsSuccess)
                {
                    result = result + this.DisableNavigationButton(m_KEYWORDNavigationBar, m_SAVEButton, true);
                    result = result + this.DisableNavigationButton(m_KEYWORDNavigationBar, m_CANCELButton, false);
                    result = result + this.DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, false);

                }

                //Display Heading
                if (result.IsSuccess)
                {
                    // These defaults are what the heading and root node get when the selected id
                    // matches none of the prefixes below.
                    string strProductFamily = NullDefault.StringDefault;
                    string strHeading = NullDefault.StringDefault;
                    string strNodeId = NullDefault.StringDefault;
                    // Only a selected Common root turns this false; the value goes to AddTreeNode
                    // as its eighth argument.
                    bool bIsCommonRule = true;

                    //Get Selected Node 
                    result = result + this.GetSelectedNodeId(m_KEYWORDTree, out strNodeId);
                    // The checks run in this order and the first matching prefix wins, so an id
                    // that starts with more than one prefix takes the earliest branch.
                    if (strNodeId.StartsWith(m_BORuleId))
                    {
                        strHeading = "All available BO Methods.";
                        strProductFamily = "Dorveren Business Objects";

                    }
                    else if (strNodeId.StartsWith(m_BORulePFId))
                    {
                        // Part 1 of a family level id is the dotted family; for
                        // <BORulePFId>DWelririx.A.B the heading names "Welririx.A.B" while the
                        // node text becomes "A.B".
                        strProductFamily = strNodeId.Split((char)this.GetStateValue(m_KEYWORDDelimiter))[1];
                        strHeading = "Available BO Methods for Product Family " + strProductFamily + ".";
                        strProductFamily = strProductFamily.Replace("Welririx.", "");

                    }
                    else if (strNodeId.StartsWith(m_BORuleBOId))
                    {
                        // A business object id splits into prefix, family and business object, so
                        // parts 1 and 2 are the family and the business object name.
                        string strBOName = strNodeId.Split((char)this.GetStateValue(m_KEYWORDDelimiter))[1];
                        string strMethodName = strNodeId.Split((char)this.GetStateValue(m_KEYWORDDelimiter))[2];
                        // For family "Welririx.A" and business object "Order" the heading ends
                        // "Welririx.A.Order." and the node text is "Order".
                        strHeading = "Available Methods for Business Object " +
                                                        strBOName + "." + strMethodName + ".";
                        strProductFamily = strMethodName;
                    }
                    else if (strNodeId.StartsWith(m_CommonRuleId))
                    {
                        // The Common root lists every common method under the text "Common".
                        strHeading = "All available Common Methods.";
                        strProductFamily = "Common";
                        bIsCommonRule = false;
                    }
                    else if (strNodeId.StartsWith(m_CommonRuleCategoryId))
                    {
                        // A category id splits into prefix, family, "KeywordRule" and category, so
                        // part 3 is the category name.
                        string strMethodName = strNodeId.Split((char)this.GetStateValue(m_KEYWORDDelimiter))[3];
                        
                        strHeading = "Available Common Methods for category " + strMethodName + ".";
                        strProductFamily = strMethodName;
                    }

                    //DisplayText
                    result = result + this.DisplayLabelText(strHeading, m_HEADINGLabel);

                    //Display CREATE RULES
                    if (result.IsSuccess)
                    {
                        // The second label is set only after the heading label succeeds.
                        result = result + this.DisplayLabelText("Create Rules", m_CREATEKEYWORDSLabel);

                    }

                    if (result.IsSuccess)
                    {
                        //Get Tree Id of User Control Name
                        Tree objTree = FindControl(m_KEYWORDNEWTree) as Tree;
                        // The new-rule tree sits in the swapped user control; its root reuses the
                        // selected node id, so later handlers can tell which branch the rules
                        // belong to.
                        if (objTree != null)
                        {
                            Hashtable htItemsAllowed = new Hashtable();

                            //Load tree
                            result = result + AddTreeNode(objTree.ClientID, 
                                                          strNodeId, 
                                                          strProductFamily, 
                                                          "Root", 
                                                          true, 
                                                          htItemsAllowed, 
                                                          true, 
                                                          bIsCommonRule, 
                                                          string.Empty,
                                                          false);
                        }
                        else
                        {
                            // The Result notes the missing tree; heading and labels set before it
                            // remain on screen.
                            result = result + new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Error, "Unable to get Tree Control for creating keywords in DisplayAddBOKeywordPage(). ");
                        }
                    }
                }
                
                //Hide Error Display GroupBox
                if (result.IsSuccess)
                {
                    //Get GroupBox Control
                    GroupBox gbErrorDisplay = FindControl(m_DISPLAYERRORGroupBox) as GroupBox;
                    // The error group box is hidden so messages from an earlier attempt do not
                    // show on the fresh page.
                    if (gbErrorDisplay != null)
                    {
                        gbErrorDisplay.Visible = false;
                    }
                    else
                    {
                        result = result + new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Error, "Unable to get gbDisplayErrors GroupBox control in DisplayAddBOKeywordPage.");
                    }
                }

                //Set Operation Mode to ADD
                if (result.IsSuccess)
                {
                    // ADD mode is saved only when every earlier step succeeded, so a failed page
                    // setup keeps the previous mode.
                    this.SaveStateValue(m_SVOperationMode, m_ADD);
                }

            }
            else
            {
                //Refresh to Blank
                result = result + this.SwapView(m_RIGHTPAGEUcc, base.PagePath + "/ManageKeywordBlank.ascx");
                if (result.IsSuccess)
                {
                    // Shown in the blank pane, using the message key "NoMethodLeft".
                    result = result + this.DisplayMessage("NoMethodLeft");
                }
            }
            return result;
        }

        /// <summary>
        /// Display Rule Information 
        /// </summary>
        /// <param name="p_objRule"></param>
        /// <returns></returns>
        private Result DisplayRuleInformationPage(IKeywordRule p_objRule)
        {
            // Shows one rule read-only: page mode VIEW, details page, comments, parameter and
            // derived keyword grids, then controls disabled.
            Result result = Result.Success;

            //Set Page Mode to View
            this.SaveStateValue(m_SVPageMode, m_VIEW);

            //Swap Parameters
            result = result + this.SwapView(m_RIGHTPAGEUcc, base.PagePath + "/RuleDetails.ascx");

            //Swap comments
            if (result.IsSuccess)
            {
                // The comments control is swapped into its decorated container only once the
                // details page swap succeeded.
                result = result + this.SwapView(base.GetDecoratedName(m_ID_uccRuleComments), base.PagePath + "/RuleComment.ascx");
            }

            //Navigation Bar Buttons
            if (result.IsSuccess)
            {
                // For viewing, Save and Cancel get true and Search gets false.
                result = result + DisableNavigationButton(m_KEYWORDNavigationBar, m_SAVEButton, true);
                result = result + DisableNavigationButton(m_KEYWORDNavigationBar, m_CANCELButton, true);
                result = result + DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, false);

            }

            //Display Parameter Information
            if (result.IsSuccess)
            {
                // Fills the parameter grid and resets the deleted parameter list in state.
                result = result + DisplayRuleParametersInformation(p_objRule);

            }
            
            //Display DerivedKeywords
            if (result.IsSuccess)
            {
                result = result + DisplayDerivedKeywordsInformation(p_objRule);
            }

            if (result.IsSuccess)
            {
                // Controls are disabled after both grids are filled, so the page is read-only for
                // viewing.
                result = result + this.DisableControls();

            }

            //Clear Saved State Node Id
            if (result.IsSuccess)
            {
                // Clearing the saved node id leaves no node recorded for a modify action while a
                // rule is only viewed.
                this.SaveStateValue(m_SVNodeId, NullDefault.StringDefault);

            }
           
            return result;
        }

        /// <summary>
        /// Display Rule Parameters
        /// </summary>
        /// <param name="p_objRule"></param>
        /// <returns></returns>
        private Result DisplayRuleParametersInformation(IKeywordRule p_objRule)
        {
            // Fills the parameter grid from the rule and resets the parameter state the grid works
            // with.
            Result result = Result.Success;

            //Save Delete Parameters
            ArrayList alDeletedParameters = new ArrayList();
            // A fresh empty list replaces any earlier deleted-parameter list, so deletions pending
            // from a previous rule are discarded.
            this.SaveStateValue(m_SVarrDeletedRuleParameterKey, alDeletedParameters);

            //Display Parameter Information
            DataTable dtRuleParameters = new DataTable();
            // gcKey is a running row number, not a stored key; the parameter's own key goes in
            // gcRuleParametrKey.
            dtRuleParameters.Columns.Add(new DataColumn("gcKey", typeof(int)));
            dtRuleParameters.Columns.Add(new DataColumn("gcRuleParametrKey", typeof(int)));
            dtRuleParameters.Columns.Add(new DataColumn("gcDisplayName", typeof(string)));
            dtRuleParameters.Columns.Add(new DataColumn("gcDataType", typeof(string)));
            dtRuleParameters.Columns.Add(new DataColumn("gcRemarks", typeof(string)));

            //for every parameter in the collection add a new row to the grid data-set.
            int iRow = NullDefault.IntDefault;

            foreach (IRuleParameter objParameter in p_objRule.RuleParameters)
            {
                // The counter starts at NullDefault.IntDefault and rises by one per parameter,
                // giving each row its gcKey.
                iRow = iRow + 1;

                dtRuleParameters.Rows.Add(new object[] { iRow, objParameter.RuleParameterKey, 
                                                                objParameter.DisplayName,
                                                                objParameter.DataType,
                                                                 objParameter.Comments });
            }

            // Saves the last row number used; with no parameters the starting default is saved.
            this.SaveStateValue(m_SVParameterGridRowIndex, iRow);

            // If the grid is missing an error is added, but the state values above are already
            // saved.
            Grid gridParameter = FindControl(m_PARAMETERGrid) as Grid;
            if (gridParameter != null)
            {
                gridParameter.AddData(dtRuleParameters);
            }
            else
            {
                result = result + new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Error, "Unable to find grdParameter in DisplayRuleParametersInformation().");
            }
            return result;
        }

        /// <summary>
        /// Display Derived Keyword Information
        /// </summary>
        /// <param name="p_objRule"></param>
        /// <returns></returns>
        private Result DisplayDerivedKeywordsInformation(IKeywordRule p_objRule)
        {
            // Lists each derived keyword that uses the rule, once per keyword name, in the visible
            // derived keyword grid.
            Result result = Result.Success;
            ArrayList objKeywordNames = new ArrayList();

            //Display Derived Keywords
            GroupArea gaDerivedKeyword = FindControl(m_GADerivedKeyword) as GroupArea;
            if (gaDerivedKeyword != null)
            {
                // The group area is made visible before the grid is looked up, so it shows even
                // when the grid lookup fails.
                gaDerivedKeyword.Visible = true;

                DataTable dtDerivedKeyword = new DataTable();
                dtDerivedKeyword.Columns.Add(new DataColumn("gcDerivedKeywordKey", typeof(int)));
                dtDerivedKeyword.Columns.Add(new DataColumn("gcKeyword", typeof(string)));
                dtDerivedKeyword.Columns.Add(new DataColumn("gcUsage", typeof(string)));
                dtDerivedKeyword.Columns.Add(new DataColumn("gcComments", typeof(string)));

                foreach (IDerivedKeywordRule objDKR in p_objRule.UsedByDerivedKeywords)
                {
                    // Rows are deduplicated by keyword name: when several derived keyword entries
                    // share a name, only the first one's key, usage and comments appear.
                    if (!objKeywordNames.Contains(objDKR.DerivedKeyword.Keyword.Name))
                    {
                        objKeywordNames.Add(objDKR.DerivedKeyword.Keyword.Name);

                        dtDerivedKeyword.Rows.Add(new object[] { objDKR.DerivedKeyword.DerivedKeywordKey, 
                                                                objDKR.DerivedKeyword.Keyword.Name,
                                                                 objDKR.DerivedKeyword.Usage,
                                                                  objDKR.DerivedKeyword.Keyword.Comments });
                    }
                }


                // The grid has its own id, separate from the group area holding it.
                Grid gridDerivedKeyword = FindControl(m_ID_grdDerivedKeyword) as Grid;
                if (gridDerivedKeyword != null)
                {
                    gridDerivedKeyword.AddData(dtDerivedKeyword);
                }
                else
                {
                    result = result + new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Error, "Unable to find grdDerivedKeyword in DisplayDerivedKeywordsInformation().");
                }
            }
            else
            {
                result = result + new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Error, "Unable to find gaDerivedKeyword in DisplayDerivedKeywordsInformation().");
            }

            // Returns Success or the error for whichever control was not found.
            return result;
        }

        /// <summary>
        /// Display Modify Rule Page
        /// </summary>
        /// <returns></returns>
        private Result DisplayModifyDorverenRulePage()
        {
            // Loads the selected rule for editing; the page mode is saved as MODIFY first, even if
            // later steps fail.
            Result result = Result.Success;

            //Set Page Mode to Modify
            this.SaveStateValue(m_SVPageMode, m_MODIFY);

            //Get Selected Node Id
            string strNodeId = NullDefault.StringDefault;

            // The selected node id holds the rule key as its second delimited part.
            result = result + this.GetSelectedNodeId(m_KEYWORDTree, out strNodeId);
            if (result.IsSuccess)
            {
                // Keeps the node id in state for the modify flow once it has been read.
                this.SaveStateValue(m_SVNodeId, strNodeId);
            }
            
            if (result.IsSuccess)
            {
                // Reuses the CompList "KeywordRule" component; for a node id ending in D42 the key
                // set is 42 before LoadByKey.
                IKeywordRule objKeywordRule = CompList.GetByID("KeywordRule") as IKeywordRule;
                if (objKeywordRule != null)
                {
                    objKeywordRule.RuleKey = Converter.CastToInt(strNodeId.Split((char)this.GetStateValue(m_KEYWORDDelimiter))[1]);
                    result = result + objKeywordRule.LoadByKey();
                }
               
                if (result.IsSuccess)
                {
                    // The details page is swapped in only after the rule loaded.
                    result = result + this.SwapView(m_RIGHTPAGEUcc, base.PagePath + "/RuleDetails.ascx");
                    //Swap comments
                    if (result.IsSuccess)
                    {
                        result = result + this.SwapView(base.GetDecoratedName(m_ID_uccRuleComments), base.PagePath + "/RuleComment.ascx");

                        // The comments control is enabled for editing here, unlike the view page.
                        HTMLComments hcComments = FindControl(m_ID_RuleComments) as HTMLComments;
                        if (hcComments != null)
                        {
                            hcComments.Enabled = true;
                        }
                        else
                        {
                            result = result + new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Error, "Unable to find Html Comments Control in DisplayModifyRulePage.");
                        }
                    }

                    //Enable/Disable Navigation Bar
                    if (result.IsSuccess)
                    {
                        // Save and Cancel get false and Search gets true so the edit can be saved
                        // or cancelled.
                        result = result + DisableNavigationBarButton(m_KEYWORDNavigationBar, m_SAVEButton, false);
                        result = result + DisableNavigationBarButton(m_KEYWORDNavigationBar, m_CANCELButton, false);
                        result = result + DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, true);

                    }

                    //Display Modify Head
                    if (result.IsSuccess)
                    {
                        // The "gaRule" group area gets the modify icon; if it is missing the step
                        // goes on without an error.
                        GroupArea gaRule = FindControl("gaRule") as GroupArea;
                        if (gaRule != null)
                        {
                            gaRule.IconUrl = "Core\\Keyword\\32x32_ModifyRules.gif";
                        }

                        //Display Parameter Information
                        result = result + DisplayRuleParametersInformation(objKeywordRule);
                    }

                    //Display DerivedKeywords
                    if (result.IsSuccess)
                    {
                        // Fills the derived keyword grid for the loaded rule.
                        result = result + DisplayDerivedKeywordsInformation(objKeywordRule);
                    }

                    //If no derived keywords found then only enable else disable
                    if (result.IsSuccess)
                    {
                        // A rule with one or more derived keywords has its controls disabled; with
                        // a count of 0 the buttons are set again for editing.
                        if (objKeywordRule.UsedByDerivedKeywords.Count > 0)
                        {
                            result = result + this.DisableControls();
                        }
                        else
                        {
                            result = result + DisableNavigationBarButton(m_KEYWORDNavigationBar, m_SAVEButton, false);
                            result = result + DisableNavigationBarButton(m_KEYWORDNavigationBar, m_CANCELButton, false);
                            result = result + DisableNavigationButton(m_KEYWORDNavigationBar, m_SEARCHButton, true);
                        }
                    }
                }
            }
            //Set Operation Mode to Modify
            if (result.IsSuccess)
            {
                // The operation mode is stored as the literal "Modify", unlike the add path that
                // stores the m_ADD field.
                this.SaveStateValue(m_SVOperationMode, "Modify");
            }
            
            return result;
        }
        
        /// <summary>
        /// DisplayRuleUsedByDerivedKeywords
        /// </summary>
        /// <returns></returns>
        public Result DisplayRuleUsedByDerivedKeywords()
        {
            // Shows the rule behind the selected node with the derived keywords that use it, on a
            // separate used-by page.
            Result result = Result.Success;

            string strNodeId = NullDefault.StringDefault;
            result = result + GetSelectedNodeId(m_KEYWORDTree, out strNodeId);
            if (result.IsSuccess)
            {
                //Set Page Mode to View
                this.SaveStateValue(m_SVPageMode, m_VIEW);

                // Only node ids with one of these four prefixes are handled; any other selection
                // returns Success with nothing but the page mode changed.
                if (strNodeId.StartsWith(m_DerivedKeywordNodeId) || strNodeId.StartsWith(m_BORuleNodeId) || strNodeId.StartsWith(m_CommonRuleNodeId) || strNodeId.StartsWith(m_AgencyRuleNodeId))
                {
                    // Part 1 of the node id is read as the rule key.
                    int iRuleKey = Converter.CastToInt(strNodeId.Split((char)this.GetStateValue(m_KEYWORDDelimiter))[1]);

                    //Ignore all rules
                    if (iRuleKey > 1)
                    {
                        // Only keys above 1 reach here; keys of 1 or less show nothing and return
                        // Success.
                        IKeywordRule objRule = CompList.GetByID("KeywordRule") as IKeywordRule;
                        if (objRule != null)
                        {
                            objRule.RuleKey = iRuleKey;
                            result = result + objRule.LoadByKey();
                            if (result.IsSuccess)
                            {
                                // The used-by page is shown only when the rule loaded.
                                result = result + this.SwapView(m_RIGHTPAGEUcc, base.PagePath + "/RulesUsedByDerivedKeywords.ascx");
                            }

                            //Swap comments
                            if (result.IsSuccess)
                            {
                                result = result + this.SwapView(base.GetDecoratedName(m_ID_uccRuleComments), base.PagePath + "/RuleComment.ascx");
                            }

                            //Loads Parameters
                            if (result.IsSuccess)
                            {
                                // Also resets the deleted-parameter list and row counter in state.
                                result = result + DisplayRuleParametersInformation(objRule);
                            }

                            //loads Derived Keywords
                            if (result.IsSuccess)
                            {
                                // Uses DisplayDerivedKeywords, which fills the in-use group area
                                // and grid of the used-by page.
                                result = result + DisplayDerivedKeywords(objRule);
                            }
                        }
                    }
                }		                 
            }
            return result;
        }

        #endregion

        #region DDCPrivate

        #region Delete
        /// <summary>
        /// Delete Derived Keyword
        /// </summary>
        /// <returns></returns>
        private Result DeleteDerivedKeyword(int p_iDerivedKeywordKey, string p_sInUseDelete)
        { 
            // Removes one derived keyword by key after checking that the needed components exist.
            Result result = Result.Success;
            
            //Set Current page name to Manage Derived Keyword.
            this.SaveStateValue(m_SVCurrentPage, "ManageDerivedKeyword");

            // Sets the current page so state shows the derived keyword manager is active.
            bool bDelete = true;

            #region Test for null object
            //Declare Object Variabble 
            IDerivedKeyword objDerivedKeyword = CompList.GetByID(m_DERIVEDKEYWORD) as IDerivedKeyword;
            // Both the derived keyword and its collection must be in CompList; either one missing
            // adds an error and skips the delete.
            IDerivedKeywordCollection objDKCollection = CompList.GetByID(m_DERIVEDKEYWORDCOLLECTION) as IDerivedKeywordCollection;
            if (objDerivedKeyword != null)
            {
                if (objDKCollection == null)
                {
                    result = result + new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "DerivedKeyword Collection Object is NULL in DeleteDerivedKeyword");
                }
            }
            else
            {
                result = result + new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "DerivedKeyword Object is NULL in DeleteDerivedKeyword");
            }
            #endregion

            #region Test for Success

            if (result.IsSuccess)
            {
                //Load and remove the derived Keyword
                if (bDelete)
                {
                    Result resProditem = Result.Success;
                    // A new component created from the moniker for the current user does the load
                    // and remove, instead of the shared CompList object.
                    IDerivedKeyword objTemp = NewComponent(m_DERIVEDKEYWORDMoniker, base.CurrentUser) as IDerivedKeyword;
                    if (objTemp != null)
                    {
                        objTemp.DerivedKeywordKey = p_iDerivedKeywordKey;

                        // The load Result is kept on its own so its IsNoDataFound flag can be read
                        // after it is added to the total.
                        resProditem = objTemp.LoadByKey();
                        result = result + resProditem;

                        if (result.IsSuccess)
                        {
                            // When the key finds no row nothing is removed, and the call returns
                            // Success as long as the load did not fail.
                            if (!resProditem.IsNoDataFound)
                            {
                                result = result + objTemp.RemoveDerivedKeyword();
                            }
                        }
                        else
                        {
                            // A failed load adds this error on top of the load's own Result.
                            result = result + new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, "DerivedKeyword object load is failed in DeleteDerivedKeyword.");
                        }
                    }
                    else
                    {
                        result = result + new Result(this, ResultCodesApplet.NULLObject, ResultSeverity.Error, "DerivedKeyword object is null in DeleteDerivedKeyword.");
                    }
                }
            }
            #endregion Test for Success
            // Returns the total of the checks, load and remove.
            return result;
        }

        /// <summary>
        /// Display Derived Keyword using Rule Key
        /// </summary>
        /// <returns></returns>
        private Result DisplayDerivedKeywords(IKeywordRule p_objRule)
        {
            // Fills the in-use grid of the used-by page with one row per keyword name, matching
            // DisplayDerivedKeywordsInformation.
            Result result = Result.Success;
            ArrayList objKeywordNames = new ArrayList();
            // A null rule or a missing group area returns Success with no grid filled; only a
            // missing grid adds an error.
            if (p_objRule != null)
            {
                //Display Derived Keywords
                GroupArea gaDerivedKeyword = FindControl(m_GAInUseDerivedKeyword) as GroupArea;
                if (gaDerivedKeyword != null)
                {
                    gaDerivedKeyword.Visible = true;

                    DataTable dtDerivedKeyword = new DataTable();
                    dtDerivedKeyword.Columns.Add(new DataColumn("gcDerivedKeywordKey", typeof(int)));
                    dtDerivedKeyword.Columns.Add(new DataColumn("gcKeyword", typeof(string)));
                    dtDerivedKeyword.Columns.Add(new DataColumn("gcUsage", typeof(string)));
                    dtDerivedKeyword.Columns.Add(new DataColumn("gcComments", typeof(string)));

                    foreach (IDerivedKeywordRule objDKR in p_objRule.UsedByDerivedKeywords)
                    {
                        // The first entry for each keyword name gives that row's key, usage and
                        // comments.
                        if (!objKeywordNames.Contains(objDKR.DerivedKeyword.Keyword.Name))
                        {
                            objKeywordNames.Add(objDKR.DerivedKeyword.Keyword.Name);

                            dtDerivedKeyword.Rows.Add(new object[] { objDKR.DerivedKeyword.DerivedKeywordKey, 
                                                                objDKR.DerivedKeyword.Keyword.Name,
                                                                 objDKR.DerivedKeyword.Usage,
                                                                  objDKR.DerivedKeyword.Keyword.Comments });
                        }
                    }

                    Grid gridDerivedKeyword = FindControl(m_InUseDerivedKeywordGrid) as Grid;
                    if (gridDerivedKeyword != null)
                    {
                        // The table holds distinct keyword names in the order
                        // UsedByDerivedKeywords returns them.
                        gridDerivedKeyword.AddData(dtDerivedKeyword);

                    }
                    else
                    {
                        result = result + new Result(this, ResultCodesApplet.NOCONTROLFound, ResultSeverity.Error, "Unable to find grid cotrol in DisplayDerivedKeywords.");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Add the derived keywords that use the keyword as a parameter, recursively
        /// </summary>
        /// <param name="p_objDKRule"></param>
        /// <param name="dtRules"></param>
        /// <returns></returns>
        private Result GetDerivedKeywordRule(IDerivedKeywordRule p_objDKRule, DataTable dtRules)
        {

            // Adds a row to dtRules for every derived keyword whose keyword feeds another derived
            // keyword, walking down depth-first; if B uses A and C uses B, starting from A's rule
            // adds B then C.
            Result result = Result.Success;
            // The collection comes from the keyword of this rule's derived keyword, i.e. the rules
            // where that keyword is used as a parameter.
            IDerivedKeywordRuleCollection objDKRColl = p_objDKRule.DerivedKeyword.Keyword.UseAsDerivedKeywordParameter;

            // Ends the recursion at a keyword that no derived keyword uses.
            if (objDKRColl.Count == 0)
            {
                return result;

            }

            foreach (IDerivedKeywordRule objDKR in objDKRColl)
            {
                // dtRules must have four columns in this order: key, name, usage, comments; rows
                // are not deduplicated, so a keyword reached on two paths appears twice.
                dtRules.Rows.Add(
                    new object[] { objDKR.DerivedKeyword.DerivedKeywordKey,
                                        objDKR.DerivedKeyword.Keyword.Name,
                                         objDKR.DerivedKeyword.Usage,
                                         objDKR.DerivedKeyword.Keyword.Comments });

                // Recursing right after each row keeps every child directly below its parent row.
                result = result + GetDerivedKeywordRule(objDKR, dtRules);
            }

            // Returns the summed Result of every level of recursion.
            return result;
        }
        
        /// <summary>
        /// Load existing Agency rule nodes
        /// </summary>
        /// <returns></returns>
        private Result LoadExistingAgencyRuleNodes()
        {
            // Builds the Agency branch the same way as the Dorveren branch, using the agency name
            // as the family prefix.
            Result result = Result.Success;
            IKeywordRuleCollection objRuleCollection = CompList.GetByID(m_RULECOLLECTION) as IKeywordRuleCollection;
            if (objRuleCollection != null)
            {
                
                // For agency name "X" the prefix is "X.", so only families under that agency are
                // listed.
                string strProductFamily = string.Concat(ServerApplication.AgencyName, ".");
                DataTable dtPFNames = null;

                //Get Agency Product Family names
                result = result + objRuleCollection.LoadRuleNextLevelProductFamilies(strProductFamily, ref dtPFNames);
                //First level tree nodes
                if (result.IsSuccess)
                {

                    bool bHaveChildren = false;
                    if (dtPFNames != null && dtPFNames.Rows.Count > 0)
                    {
                        bHaveChildren = true;
                    }

                    // The Agency root has the fixed id m_AgencyRuleId, sits under m_RuleId and
                    // gets an empty menu table.
                    result = result + AddTreeNode(m_KEYWORDTree, m_AgencyRuleId, "Agency Business Objects", m_RuleId, bHaveChildren, new Hashtable(), true, false, string.Empty, false);
                    if (result.IsSuccess)
                    {
                        if (bHaveChildren)
                        {
                            //Rule Product Family Nodes
                            result = result + AddProductFamilyNodes(m_KEYWORDTree, m_AgencyRuleId, false, dtPFNames);

                        }
                    }
                }
            }
            else
            {
                // Without a rule collection no Agency nodes are added and the error is returned.
                result = result + new Result(this, ResultCodesApplet.NULLCompList, ResultSeverity.Error, "NULL KeywordRuleCollection object in LoadAgencyRuleNodes().");
            }
            // Returns the summed Result of the lookup and the node additions.
            return result;
        }
        #endregion
       
        #endregion
    }
}
