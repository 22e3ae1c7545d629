/*
 * Builds the rule part of a search in the keyword tree. SearchKeyword reads the search text and
 * asks the keyword collection and the rule collection for matches. It resets the keyword and rule
 * root nodes, then splits the returned rows by type or by namespace and passes each group to a
 * node builder. The two rule builders here turn each matching rule row into a chain of nodes: a
 * category root, one node per namespace segment, a business object node, then the rule node. Every
 * step adds to one Result, and once that result stops succeeding the remaining steps are skipped.
 */
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using System;
using System.Data;
using System.Collections;


namespace Welririx.Core.DataOutput
{
    public partial class ManageKeywordAndRuleApplet : ChildVisualApplet
    {
        /// <summary>
        /// Numeric codes from 0 through 10, one for each failure kind named by its constant; as a
        /// struct made only of constants it holds no instance data.
        /// </summary>
        public struct ResultCodesApplet
        {
            public const long InputXmlException = 0L;
            public const long NULLCompList = 1L;
            public const long NOCONTROLFound = 2L;
            public const long FAILEDLoad = 3L;
            public const long INVALIDState = 4L;
            public const long FAILEDOperation = 5L;
            public const long NULLStateValue = 6L;
            public const long NOMEMORYAllocation = 7L;
            public const long UNABLEToReadResource = 8L;
            public const long NULLObject = 9L;
            public const long INVALIDDataType = 10L;
        };

        #region Override

        //add business object rule
        private Result AddSearchedBORuleNodes(DataRow[] p_drBORules)
        {
            // Returns success and adds nothing for a null or empty array. Rows whose PRODUCTFAMILY
            // does not start with "Welririx." are skipped, so the caller can pass a mixed set of
            // rule rows.
            Result result = Result.Success;

            // Keys already added during this call, so rules that share a namespace segment or
            // business object hang under one node instead of adding a duplicate.
            ArrayList alNameSpace = new ArrayList();
            ArrayList alBO = new ArrayList();

            string strNameSpaceKey = NullDefault.StringDefault;
            string strBO = NullDefault.StringDefault;
            // Set once the category root has been added, so the root appears only when at least
            // one row matches.
            bool blnFirstBO = false;

            if ((p_drBORules != null) && (p_drBORules.Length > 0))
            {
                // One action table shared by every rule node. It holds Modify Rule and Delete Rule
                // only for the permissions the user has, and it is empty when the user has
                // neither. Group nodes get their own empty tables instead.
                Hashtable htbAction = new Hashtable();

                if (CurrentUser.HasAccess(m_MODIFYPermission))
                {
                    htbAction.Add("Modify Rule", "OnClickModifyRule");
                }

                if (CurrentUser.HasAccess(m_DELETEPermission))
                {
                    htbAction.Add("Delete Rule", "OnClickDeleteRule");
                }

                foreach (DataRow drRule in p_drBORules)
                {
                    string strProductFamily =
                        Converter.CastToString(drRule["PRODUCTFAMILY"]);

                    // A family that passes this test contains a dot, so the split below yields at
                    // least two parts and the namespace loop runs at least once.
                    if (strProductFamily.StartsWith("Welririx."))
                    {
                        if (!blnFirstBO)
                        {
                            blnFirstBO = true;

                            // The root is parented to m_RuleId, the rule branch that SearchKeyword
                            // resets before calling this method.
                            result += AddTreeNode(m_KEYWORDTree,
                                                  m_BORuleId, "Contoso Business Objects",
                                                  m_RuleId, true,
                                                  new Hashtable(),
                                                  true, false, "", false);
                        }

                        // Full namespace key for this row. If alNameSpace already holds it, the
                        // chain exists and this key is kept as the parent of the business object
                        // node.
                        strNameSpaceKey = m_BORulePFId + Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)) + strProductFamily;

                        if (!alNameSpace.Contains(strNameSpaceKey))
                        {
                            // Rebuilds the key segment by segment. For example,
                            // Welririx.Core.Billing splits into Welririx, Core and Billing. The
                            // first part only seeds the key, so node Core (prefix plus
                            // Welririx.Core) goes under m_BORuleId and node Billing (prefix plus
                            // Welririx.Core.Billing) goes under Core. The loop ends on the same
                            // full key as before.
                            strNameSpaceKey = m_BORulePFId + Convert.ToChar(GetStateValue(m_KEYWORDDelimiter));

                            string strBOParentNodeKey = m_BORuleId;

                            string[] strNameSpaceParts = strProductFamily.Split(new char[] { '.' });

                            strNameSpaceKey += strNameSpaceParts[0];

                            for (int i = 1; i < strNameSpaceParts.Length; i++)
                            {
                                // From the third part on, the parent is the key built in the
                                // previous pass; the second part hangs directly under the category
                                // root.
                                if (i > 1)
                                {
                                    strBOParentNodeKey = strNameSpaceKey;
                                }

                                string strNameSpacePart = strNameSpaceParts[i];

                                strNameSpaceKey += "." + strNameSpacePart;

                                // Shorter prefixes shared with earlier families are found here and
                                // skipped, so only the missing segments get nodes.
                                if (!alNameSpace.Contains(strNameSpaceKey))
                                {
                                    alNameSpace.Add(strNameSpaceKey);

                                    result += AddTreeNode(m_KEYWORDTree,
                                                              strNameSpaceKey, strNameSpacePart,
                                                              strBOParentNodeKey,
                                                              true, new Hashtable(), true,
                                                              false, "", false);

                                    if (!result.IsSuccess)
                                    {
                                        // Leaves only the namespace loop; the IsSuccess checks
                                        // below then skip the business object and rule nodes, and
                                        // the row loop breaks.
                                        break;
                                    }
                                }
                            }
                        }

                        if (result.IsSuccess)
                        {
                            string strBusinessObject =
                                Converter.CastToString(drRule["BUSINESSOBJECT"]);

                            string strCategory = Converter.CastToString(drRule["CATEGORY"]);

                            // The key includes the category, so one business object under two
                            // categories gets two nodes, both showing the business object name.
                            strBO = m_BORuleBOId + Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)) +
                                    strProductFamily + Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)) +
                                    strBusinessObject + Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)) + strCategory;

                            if (!alBO.Contains(strBO))
                            {
                                alBO.Add(strBO);

                                // The parent is strNameSpaceKey, which on success holds this row's
                                // full namespace key, whether it was kept by the check above or
                                // rebuilt by the loop.
                                result += AddTreeNode(m_KEYWORDTree, strBO, strBusinessObject,
                                                          strNameSpaceKey, true, new Hashtable(), true,
                                                          false, "", false);
                            }
                        }

                        if (result.IsSuccess)
                        {
                            string strSignature = Converter.CastToString(drRule["SIGNATURE"]);
                            // Rule node keys are made from m_BORuleNodeId and RULEKEY only;
                            // namespace and business object take no part in them.
                            string strNodeKey = m_BORuleNodeId
                                                     + Convert.ToChar(GetStateValue(m_KEYWORDDelimiter))
                                                     + Converter.CastToString(drRule["RULEKEY"]);

                            // Enum.Parse turns the stored DATATYPE text, which may be a member
                            // name or a number, into KeywordDataType and back to text. A defined
                            // numeric value therefore shows as its member name. Text that is
                            // neither throws ArgumentException rather than returning a failed
                            // Result.
                            string strDataType = Converter.CastToString(Enum.Parse(typeof(KeywordDataType), Converter.CastToString(drRule["DATATYPE"])));
                            // Rule nodes are the only ones given htbAction and a data type, and
                            // they pass false where every group node passes true.
                            result += AddTreeNode(m_KEYWORDTree,
                                                      strNodeKey, strSignature, strBO,
                                                      false, htbAction, true,
                                                      false, strDataType, false);
                        }

                        // Stops processing rows at the first failure and returns that result.
                        if (!result.IsSuccess)
                        {
                            break;
                        }
                    }
                }
            }

            return result;
        }

        //add agency rule
        private Result AddSearchedAgencyRuleNodes(DataRow[] p_drAgencyRules)
        {
            // Mirrors AddSearchedBORuleNodes with the agency ids and root text, keeping rows whose
            // PRODUCTFAMILY starts with ServerApplication.AgencyName followed by a dot. The split
            // still runs on the whole family, so an agency name that contains dots, such as A.B in
            // family A.B.X, yields a node B under the root and X under B.
            Result result = Result.Success;

            ArrayList alNameSpace = new ArrayList();
            ArrayList alBO = new ArrayList();

            string strNameSpaceKey = NullDefault.StringDefault;
            string strBO = NullDefault.StringDefault;

            bool blnFirstBO = false;

            if ((p_drAgencyRules != null) && (p_drAgencyRules.Length > 0))
            {
                Hashtable htbAction = new Hashtable();

                if (CurrentUser.HasAccess(m_MODIFYPermission))
                {
                    htbAction.Add("Modify Rule", "OnClickModifyRule");
                }

                if (CurrentUser.HasAccess(m_DELETEPermission))
                {
                    htbAction.Add("Delete Rule", "OnClickDeleteRule");
                }

                foreach (DataRow drRule in p_drAgencyRules)
                {
                    string strProductFamily = Converter.CastToString(drRule["PRODUCTFAMILY"]);

                    // The trailing dot stops a family whose first segment merely begins with the
                    // agency name from matching.
                    if (strProductFamily.StartsWith(ServerApplication.AgencyName + "."))
                    {
                        if (!blnFirstBO)
                        {
                            blnFirstBO = true;
                            result += AddTreeNode(m_KEYWORDTree, m_AgencyRuleId, "Agency Business Objects", m_RuleId, true,
                                          new Hashtable(), true, false, "", false);
                        }

                        // alNameSpace and alBO are local to this call, so duplicates are detected
                        // only among the agency rows of one search.
                        strNameSpaceKey = m_AgencyRulePFId + Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)) + strProductFamily;

                        if (!alNameSpace.Contains(strNameSpaceKey))
                        {
                            strNameSpaceKey = m_AgencyRulePFId + Convert.ToChar(GetStateValue(m_KEYWORDDelimiter));

                            string strBOParentNodeKey = m_AgencyRuleId;

                            string[] strNameSpaceParts = strProductFamily.Split(new char[] { '.' });

                            strNameSpaceKey += strNameSpaceParts[0];

                            for (int i = 1; i < strNameSpaceParts.Length; i++)
                            {
                                if (i > 1)
                                {
                                    strBOParentNodeKey = strNameSpaceKey;
                                }

                                string strNameSpacePart = strNameSpaceParts[i];

                                strNameSpaceKey += "." + strNameSpacePart;

                                if (!alNameSpace.Contains(strNameSpaceKey))
                                {
                                    alNameSpace.Add(strNameSpaceKey);

                                    result += AddTreeNode(m_KEYWORDTree, strNameSpaceKey, strNameSpacePart,
                                                  strBOParentNodeKey, true, new Hashtable(), true, false, "", false);

                                    if (!result.IsSuccess)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                        if (result.IsSuccess)
                        {
                            string strBusinessObject = Converter.CastToString(drRule["BUSINESSOBJECT"]);

                            string strCategory = Converter.CastToString(drRule["CATEGORY"]);

                            strBO = m_AgencyRuleBOId + Convert.ToChar(GetStateValue(m_KEYWORDDelimiter))
                                     + strProductFamily + Convert.ToChar(GetStateValue(m_KEYWORDDelimiter))
                                     + strBusinessObject + Convert.ToChar(GetStateValue(m_KEYWORDDelimiter)) + strCategory;


                            if (!alBO.Contains(strBO))
                            {
                                alBO.Add(strBO);

                                result += AddTreeNode(m_KEYWORDTree, strBO, strBusinessObject,
                                                      strNameSpaceKey, true, new Hashtable(), true,
                                                      false, "", false);
                            }
                        }

                        if (result.IsSuccess)
                        {
                            string strSignature = Converter.CastToString(drRule["SIGNATURE"]);

                            string strNodeKey = m_AgencyRuleNodeId
                                                    + Convert.ToChar(GetStateValue(m_KEYWORDDelimiter))
                                                    + Converter.CastToString(drRule["RULEKEY"]);

                            string strDataType = Converter.CastToString(Enum.Parse(typeof(KeywordDataType),
                                                               Converter.CastToString(drRule["DATATYPE"])));

                            result += AddTreeNode(m_KEYWORDTree, strNodeKey, strSignature, strBO,
                                                  false, htbAction, true, false, strDataType, false);
                        }

                        if (!result.IsSuccess)
                        {
                            break;
                        }
                    }
                }
            }

            return result;
        }

        #endregion

        #region Function

        private Result SearchKeyword()
        {
            // Runs both searches with the same text before the tree is touched, then rebuilds the
            // keyword branch and the rule branch in turn.
            Result result = Result.Success;

            DataSet dstKeyword = new DataSet();
            DataSet dstRule = new DataSet();

            // The edit box value goes to both collections as it is, so an empty search is passed
            // on unchanged.
            string strSearchKeyword = Converter.CastToString(GetControlValue(m_SEARCHKEYWORDEditBox));

            // The collections are looked up by id in CompList and called through their keyword and
            // rule interfaces; each search fills a DataSet, and only its first table is read
            // below.
            IControlCollection iccKeyword = CompList.GetByID(m_KEYWORDCOLLECTION) as IKeywordSetupCollection;
            result += (iccKeyword as IKeywordSetupCollection).SearchKeyword(strSearchKeyword, out dstKeyword);

            IControlCollection iccRule = CompList.GetByID(m_RULECOLLECTION) as IKeywordRuleCollection;
            result += (iccRule as IKeywordRuleCollection).SearchRule(strSearchKeyword, out dstRule);

            DataTable dtKeyword = dstKeyword.Tables[0];
            DataTable dtRule = dstRule.Tables[0];

            // Both branch resets are issued before any node below is added, whatever the searches
            // returned.
            result += Page.AddCommand(new CmdResetNode(m_KEYWORDTree, m_KeywordId));
            result += Page.AddCommand(new CmdResetNode(m_KEYWORDTree, m_RuleId));

            if (dtKeyword.Rows.Count > 0)
            {
                //CommonVariable
                if (result.IsSuccess)
                {
                    // Select takes a filter expression. With the enum cast to int, a member value
                    // of 2, for example, gives the filter TYPE=2.
                    DataRow[] drCommonVariables = dtKeyword.Select("TYPE=" + (int)KeywordType.Variable);

                    result += AddSearchedCustomVariableNodes(drCommonVariables);
                }

                //BusinessObject
                if (result.IsSuccess)
                {
                    DataRow[] drBOKeywords = dtKeyword.Select("TYPE=" + (int)KeywordType.BusinessObject);

                    result += AddSearchedBOKeywordNodes(drBOKeywords);
                }

                //Agency
                if (result.IsSuccess)
                {
                    DataRow[] drAgencyKeywords = dtKeyword.Select("TYPE=" + (int)KeywordType.Agency);

                    result += AddSearchedAgencyKeywordNodes(drAgencyKeywords);
                }

                if (result.IsSuccess)
                {
                    //DerivedKeyword
                    DataRow[] drDerivedKeywords = dtKeyword.Select("TYPE=" + (int)KeywordType.DerivedKeyword);

                    result += AddSearchedDerivedKeywordNodes(drDerivedKeywords);
                }
            }
            else
            {
                // With no keyword rows, one placeholder node with a fixed key sits under the
                // keyword root in place of the typed groups.
                result += AddTreeNode(m_KEYWORDTree, "KXXXX_NoChildNodes_", "No Keywords found",
                                      m_KeywordId, false, new Hashtable(), true, false, "", false);
            }

            if (dtRule.Rows.Count > 0)
            {
                //Common Rule
                if (result.IsSuccess)
                {
                    // Common rules are the KeywordRule business object rows of the
                    // Welririx.Core.DataOutput family; the business object filter below is the
                    // negation of this one by De Morgan's law.
                    DataRow[] drCommonRules = dtRule.Select("PRODUCTFAMILY='Welririx.Core.DataOutput'"
                                                          + " AND BUSINESSOBJECT='KeywordRule'");

                    result += AddSearchedCommonRuleNodes(drCommonRules);
                }

                // Declared outside the blocks because the agency step reuses these rows; it stays
                // null only when an earlier step failed, and then the agency step is skipped as
                // well.
                DataRow[] drBORules = null;

                //Business Object Rule
                if (result.IsSuccess)
                {
                    drBORules = dtRule.Select("PRODUCTFAMILY<>'Welririx.Core.DataOutput'"
                                             + " OR BUSINESSOBJECT<>'KeywordRule'");

                    result += AddSearchedBORuleNodes(drBORules);
                }

                //Agency Rule
                if (result.IsSuccess)
                {
                    // Agency rules come from the same rows as business object rules. The agency
                    // builder keeps rows whose family starts with the agency name, while the
                    // business object builder kept those starting with Welririx.
                    result += AddSearchedAgencyRuleNodes(drBORules);
                }
            }
            else
            {
                // Placeholder for the rule branch, matching the keyword placeholder above.
                result += AddTreeNode(m_KEYWORDTree, "RXXXX_NoChildNodes_", "No Rules found",
                                     m_RuleId, false, new Hashtable(), true, false, "", false);
            }

            return result;
        }

        #endregion
    }
}
