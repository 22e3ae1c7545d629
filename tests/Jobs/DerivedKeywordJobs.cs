/*
 * Drives the derived-keyword screens end to end: the Add/Modify form, the Select Rule popup, the
 * Keyword Lookup popup, and the tree. AddForm opens a form with a base keyword already typed in.
 * AddRule goes out to the rule popup and back. The tests then read the form's chain text, the rule
 * grid, and the derived-keyword grid of the base keyword.
 */
using System.Text.RegularExpressions;
using Welririx.KeywordManager.Tests.Support;
using Xunit;

namespace Welririx.KeywordManager.Tests.Jobs
{
    /// <summary>Derived keywords: create, the Keyword Lookup popup, view/modify/delete, unsaved changes.</summary>
    public class DerivedKeywordJobs : IClassFixture<Site>
    {
        /// <summary>
        /// Node ids of two derived-keyword categories.
        /// </summary>
        private const string Names = "KDCXX|Names";
        private const string Values = "KDCXX|Values";
        /// <summary>
        /// The three nodes that, expanded in this order, reveal the AgencyVariables keywords, since
        /// each child loads only after its parent is expanded.
        /// </summary>
        private static readonly string[] BusinessObject = { "KBPXX|Welririx.Core", "KBPXX|Welririx.Core.AgencyVariables", "KBPBX|Welririx.Core.AgencyVariables|AgencyVariables" };
        private readonly Site m_site;

        public DerivedKeywordJobs(Site site)
        {
            m_site = site;
        }

        /// <summary>Opens the Add Derived Keyword form of the category with a typed base keyword.</summary>
        private Browser AddForm(string category, string name, string baseKeyword)
        {
            // The change event posts the name, the base keyword and the String data type together,
            // so the form holds all three before any rule is added.
            return Manager.Open(m_site).Menu(category, "Add Derived Keyword")
                .Event("uccKeywordDetails_ebBaseKeyword~change", "ebDerivedKeywordName", name, "ebBaseKeyword", baseKeyword, "ddDKDataType", "String");
        }

        /// <summary>Adds the rule of that name through the Select Rule popup, with the values of its later parameters.</summary>
        private static Browser AddRule(Browser browser, string rule, params string[] parameterValues)
        {
            browser.Event("uccKeywordDetails_btnAddRule~click");
            Assert.Contains("DerivedKeywordRuleSelect.aspx", browser.Url);
            browser.Event("btnRuleSearch~click", "ebRuleName", rule).Event("grdRuleResult~select~0");
            // Parameter values go into rows 1 upward: the first value fills row 1 and row 0 is
            // never set here.
            for (int i = 0; i < parameterValues.Length; i++)
                browser.Event("grdSelectedRuleParameter~update~" + (i + 1), "gcParameterValue$" + (i + 1), parameterValues[i]);
            // Done closes the popup and returns to the form with the rule appended to the chain.
            return browser.Event("btnRuleDone~click");
        }

        [Fact]
        public void CreateWithABaseKeywordAndRulesAddsItUnderItsCategory()
        {
            Browser browser = AddForm(Values, "KW_HolderUpper", "KW_PolicyHolder").Event("uccKeywordDetails_btnAddRule~click");
            browser.Event("btnRuleSearch~click", "ebRuleName", "Left").Event("grdRuleResult~select~0");
            Assert.Contains("length", browser.Text("grdSelectedRuleParameter"));
            // A non-number is refused for Left's length parameter; the next line retries with 3.
            browser.Event("grdSelectedRuleParameter~update~1", "gcParameterValue$1", "abc");
            Assert.Equal("The value does not match the parameter's data type.", browser.Message);
            browser.Event("grdSelectedRuleParameter~update~1", "gcParameterValue$1", "3").Event("btnRuleDone~click");
            Assert.Contains("ManageKeywordAndRule.aspx", browser.Url);
            Assert.Equal("KW_PolicyHolder -> Left(3)", browser.Value("edDerivedKeywordText"));

            // Adds Upper and then Concat("x"), then deletes grid row 2 (zero-based), which is
            // Concat, leaving Left then Upper.
            AddRule(AddRule(browser, "Upper"), "Concat", "x").Event("uccKeywordDetails_grdRule~delete~2");
            Assert.Equal("KW_PolicyHolder -> Left(3) -> Upper()", browser.Value("edDerivedKeywordText"));
            // Switching the base keyword keeps the rules and rewrites only the head of the chain
            // text.
            browser.Event("uccKeywordDetails_ebBaseKeyword~change", "ebBaseKeyword", "KW_AgencyVariables_Name");
            Assert.Equal("KW_AgencyVariables_Name -> Left(3) -> Upper()", browser.Value("edDerivedKeywordText"));

            // The name KW_HolderUpper is taken, so the save is refused until the name changes.
            browser.Event("btnSave~click");
            Assert.Equal("A keyword of that name exists already.", browser.Message);
            browser.Event("btnSave~click", "ebDerivedKeywordName", "KW_HolderShort");
            Assert.Null(browser.Message);
            // The new keyword's key is not known in advance, so a regex pulls its "KDCXK|n" node
            // id out of the tree's click handler; &#39; is the HTML-encoded quote.
            browser.Click(Regex.Match(browser.Html, "click~(KDCXK\\|\\d+)&#39;\\)\">KW_HolderShort<").Groups[1].Value);
            Assert.Equal("KW_AgencyVariables_Name", browser.Value("ebBaseKeyword"));
            // The stored grid shows the rule applied to the new base keyword, and Concat stays
            // deleted.
            Assert.Contains("String Left(KW_AgencyVariables_Name,3)", browser.Text("grdRule"));
            Assert.DoesNotContain("Concat", browser.Text("grdRule"));
            browser.Expand(BusinessObject).Click("KBPBK|3");
            // The base keyword's own detail lists the new derived keyword together with its chain.
            Assert.Contains("KW_HolderShort KW_AgencyVariables_Name -> Left(3) -> Upper()", browser.Text("grdDerivedKeywords"));
        }

        [Fact]
        public void ModifyStoresTheRulesAndBaseKeywordThatTheFormShows()
        {
            Browser browser = Manager.Open(m_site).Expand(Values).Menu("KDCXK|4", "Modify Derived Keyword");
            // Adds Left(4), then deletes row 0, the rule already there (Upper, as the later check
            // confirms), so Left becomes rule 1.
            AddRule(browser, "Left", "4").Event("uccKeywordDetails_grdRule~delete~0");
            Assert.Contains("1 Left String Left(KW_AgencyVariables_ValueAsString,4) Left(4)", browser.Text("grdRule"));
            browser.Event("uccKeywordDetails_ebBaseKeyword~change", "ebBaseKeyword", "KW_AgencyVariables_Name").Event("btnSave~click");

            browser.Click("KDCXK|4");
            Assert.Equal("KW_AgencyVariables_Name", browser.Value("ebBaseKeyword"));
            Assert.Equal("KW_AgencyVariables_Name -> Left(4)", browser.Value("ebDerivedKeywordText"));
            Assert.DoesNotContain("Upper", browser.Text("grdRule"));
            // The derived keyword now appears under its new base keyword (KBPBK|3) and no longer
            // under its old one (KBPBK|2).
            browser.Expand(BusinessObject).Click("KBPBK|3");
            Assert.Contains("KW_ValueUpper KW_AgencyVariables_Name -> Left(4)", browser.Text("grdDerivedKeywords"));
            browser.Click("KBPBK|2");
            Assert.DoesNotContain("KW_ValueUpper", browser.Text("grdDerivedKeywords"));
        }

        [Fact]
        public void DeletingARuleWhoseTypeTheNextRuleNeedsIsRefused()
        {
            Browser browser = AddForm(Values, "KW_PremiumText", "KW_Policy_Premium");
            // Builds a three-rule chain: PremiumWithFee, then AmountText, then Upper.
            AddRule(AddRule(AddRule(browser, "PremiumWithFee"), "AmountText"), "Upper");
            // Removing the middle rule would hand Upper the output of PremiumWithFee, whose type
            // Upper does not take, so the removal is refused.
            browser.Event("uccKeywordDetails_grdRule~delete~1");
            Assert.Equal("The next rule takes another data type than the rule before; this rule can't be deleted.", browser.Message);
            // Removing the first rule is allowed, so AmountText now reads the base keyword
            // directly.
            browser.Event("__msg~OK").Event("uccKeywordDetails_grdRule~delete~0");
            Assert.Null(browser.Message);
            Assert.DoesNotContain("PremiumWithFee", browser.Text("grdRule"));
            // AmountText is now row 0; removing it would hand Upper the base keyword's type, which
            // it does not take, so this removal is refused.
            browser.Event("uccKeywordDetails_grdRule~delete~0");
            Assert.Equal("The next rule takes another data type than the base keyword; this rule can't be deleted.", browser.Message);
            // The last rule has no following rule to check, so deleting Upper succeeds.
            browser.Event("__msg~OK").Event("uccKeywordDetails_grdRule~delete~1");
            Assert.Contains("AmountText", browser.Text("grdRule"));
            Assert.DoesNotContain("Upper", browser.Text("grdRule"));
        }

        [Fact]
        public void TheLookupFindsAKeywordAndHandsItToTheFormAskingWhenItsTypeDiffers()
        {
            Browser browser = AddRule(AddForm(Names, "KW_Looked", "KW_PolicyHolder"), "Upper")
                .Event("uccKeywordDetails_ebBaseKeyword~change", "ebBaseKeyword", "KW_Policy_Premium").Event("btnSave~click");
            Assert.DoesNotContain("KW_Looked", browser.Text(Manager.Tree));
            browser.Event("uccKeywordDetails_btnBaseKeywordLookup~click");
            Assert.Contains("KeywordLookupPopup.aspx", browser.Url);
            // Switching the keyword type to BO posts a change event first, so the product-family
            // and business-object lists are available to the search.
            browser.Event("ddKeywordType~change", "ebKeywordName", "", "ddKeywordType", "BO");
            browser.Event("btnKeywordSearch~click", "ddProductFamily", "Welririx.Core.AgencyVariables", "ddBusinessObject", "AgencyVariables");
            Assert.Contains("KW_AgencyVariables_Name", browser.Text("gdsearch"));
            Assert.DoesNotContain("KW_PolicyHolder", browser.Text("gdsearch"));
            // Searching by name with type None finds the premium keyword, and selecting it
            // triggers the data-type question.
            browser.Event("btnKeywordSearch~click", "ebKeywordName", "KW_Policy_Premium", "ddKeywordType", "None").Event("gdsearch~select~0");
            Assert.Equal("The base keyword has another data type; the rules will be removed. Go on?", browser.Message);
            // No keeps the user in the popup; Yes returns to the form with the new base keyword
            // and the rules cleared.
            browser.Event("__msg~No");
            Assert.Contains("KeywordLookupPopup.aspx", browser.Url);
            browser.Event("gdsearch~select~0").Event("__msg~Yes");
            Assert.Contains("ManageKeywordAndRule.aspx", browser.Url);
            Assert.Equal("KW_Policy_Premium", browser.Value("ebBaseKeyword"));
            Assert.DoesNotContain("Upper", browser.Text("grdRule"));
        }

        [Fact]
        public void ADerivedKeywordShowsIsModifiedAndRemovedUnlessUsed()
        {
            Browser browser = Manager.Open(m_site).Expand(Names).Click("KDCXK|2");
            Assert.Equal("KW_PolicyHolder", browser.Value("ebBaseKeyword"));
            Assert.Contains("KW_HolderInitials", browser.Text("grdDKInUseOtherDerivedKeyword"));
            // Hiding comments removes the comments box from the page, so its text is null.
            browser.Event("uccKeywordDetails_lblHideViewComments~click");
            Assert.Null(browser.Text("htmComments"));

            // Saving with a new category name creates that category node in the tree.
            browser.Menu("KDCXK|6", "Modify Derived Keyword").Event("btnSave~click", "ebCategory", "Nicknames", "htmComments", "Shouted");
            Assert.True(browser.HasNode("KDCXX|Nicknames"));
            browser.Click("KDCXK|6");
            Assert.Equal("Shouted", browser.Value("htmComments"));

            browser.Menu("KDCXK|6", "Remove Derived Keyword");
            Assert.Equal("Delete this derived keyword?", browser.Message);
            browser.Event("__msg~Yes");
            Assert.False(browser.HasNode("KDCXK|6"));

            // The Nicknames category node is gone once the keyword that was moved into it has been
            // removed.
            Assert.False(browser.HasNode("KDCXX|Nicknames"));
            // Derived keyword 2 is used by KW_HolderInitials, so removal lists the user instead of
            // deleting. Dropping row 0 from that list still leaves the node in place.
            browser.Expand(Names).Menu("KDCXK|2", "Remove Derived Keyword").Event("__msg~Yes");
            Assert.Contains("KW_HolderInitials", browser.Text("grdInUseOtherDerivedKeyword"));
            browser.Event("uccKeywordDetails_grdInUseOtherDerivedKeyword~delete~0");
            Assert.DoesNotContain("KW_HolderInitials", browser.Text("grdInUseOtherDerivedKeyword"));
            Assert.True(browser.HasNode("KDCXK|2"));
        }

        [Fact]
        public void LeavingAFormWithChangesAsksFirst()
        {
            // Clicking another node while a form has changes asks first. No keeps keyword 5's
            // form; Yes opens keyword 4 in read-only view.
            Browser browser = Manager.Open(m_site).Expand(Values).Menu("KDCXK|5", "Modify Derived Keyword").Click("KDCXK|4");
            Assert.Equal("Leave this page without saving the changes?", browser.Message);
            browser.Event("__msg~No");
            Assert.Equal("KW_PolicyNoShort", browser.Value("ebDerivedKeywordName"));
            browser.Click("KDCXK|4").Event("__msg~Yes");
            Assert.Equal("KW_ValueUpper", browser.Value("ebDerivedKeywordName"));
            Assert.True(browser.IsDisabled("ebDerivedKeywordName"));
        }
    }
}
