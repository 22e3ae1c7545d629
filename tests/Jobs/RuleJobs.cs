/*
 * Tests the rule screens: importing methods as rules, viewing and modifying a rule, deleting, and
 * adding categories. Rules sit under a common class node split into categories. Clicking a
 * category fills the import tree, whose node ids hold the method signature followed by family,
 * class and category.
 */
using Welririx.KeywordManager.Tests.Support;
using Xunit;

namespace Welririx.KeywordManager.Tests.Jobs
{
    /// <summary>Rules: import, view and modify, delete, categories.</summary>
    public class RuleJobs : IClassFixture<Site>
    {
        /// <summary>
        /// The node id of the common rule class, and of its Text category.
        /// </summary>
        private const string Common = "RCXXX|Welririx.Core.DataOutput|KeywordRule";
        private const string Text = "RCPBC|Welririx.Core.DataOutput|KeywordRule|Text";
        private readonly Site m_site;

        public RuleJobs(Site site)
        {
            m_site = site;
        }

        [Fact]
        public void ImportOffersTheMethodsThatAreNotRulesAndCreatesTheTickedOnes()
        {
            // Clicking the category and then expanding it in the import tree lists that category's
            // methods that are not rules yet.
            Browser browser = Manager.Open(m_site).Click(Text).Event(Manager.NewTree + "~expand~" + Text);
            const string addDays = "RCPBK|DateTime AddDays( DateTime date, Int days )|Welririx.Core.DataOutput|KeywordRule|Text";
            Assert.Equal("The date moved on by a number of days.", browser.ToolTip(Manager.NewTree, addDays));
            // Upper is a rule already, so its signature is not offered.
            Assert.DoesNotContain("String Upper( String text )|", browser.Html);
            browser.Event("uccKeywordDetails_lblCreateKeywords~click", "trNewKeyword$chk", addDays);
            Assert.Contains("DateTime AddDays( DateTime date, Int days )", browser.Text(Manager.Tree));
            // After the import the category stays in the import tree.
            Assert.True(browser.HasNode(Manager.NewTree, Text));

            // Welririx.Core appears only in the import tree, not in the main tree. Under
            // DataOutput, the KeywordRule class shown under the common root is not offered for the
            // business root.
            browser.Click("RBXXX").Event(Manager.NewTree + "~expand~RBXXX").Event(Manager.NewTree + "~expand~RBPXX|Welririx.Core");
            Assert.False(browser.HasNode("RBPXX|Welririx.Core"));
            Assert.DoesNotContain("RBPBX|Welririx.Core.DataOutput|KeywordRule", browser.Event(Manager.NewTree + "~expand~RBPXX|Welririx.Core.DataOutput").Html);
        }

        [Fact]
        public void ARuleShowsAndItsNamesRemarksAndCategoryAreModified()
        {
            const string keywordRule = "RCPBC|Welririx.Core.DataOutput|KeywordRule|KeywordRule";
            Browser browser = Manager.Open(m_site).Expand(Text).Click("RCPBK|3");
            Assert.Equal("Left", browser.Value("ebRuleName"));
            Assert.Contains("length", browser.Text("grdParameter"));
            Assert.Contains("KW_HolderInitials", browser.Text("grdDerivedKeyword"));

            browser.Expand(keywordRule).Menu("RCPBK|4", "Modify Rule");
            Assert.False(browser.IsDisabled("ebCategory"));
            // Parameter grid fields are addressed by row: $0 is the first parameter and $1 the
            // second.
            browser.Event("btnSave~click", "gcDisplayName$0", "head", "gcRemarks$1", "joined", "RuleComments", "Joins");
            browser.Click("RCPBK|4");
            Assert.Contains("head", browser.Text("grdParameter"));
            Assert.Contains("joined", browser.Text("grdParameter"));
            Assert.Equal("Joins", browser.Value("RuleComments"));

            // Cancel drops the typed display name and keeps "head".
            browser.Menu("RCPBK|4", "Modify Rule").Event("btnCancel~click", "gcDisplayName$0", "dropped");
            Assert.Contains("head", browser.Text("grdParameter"));
            Assert.DoesNotContain("dropped", browser.Text("grdParameter"));

            // Giving row 1 the display name already used by row 0 is refused.
            browser.Menu("RCPBK|4", "Modify Rule").Event("btnSave~click", "gcDisplayName$1", "head");
            Assert.Equal("The rule has a parameter of that name already.", browser.Message);
        }

        [Fact]
        public void DeleteRemovesAnUnusedRuleAndListsTheDerivedKeywordsOfAUsedOne()
        {
            // An unused agency rule is deleted after confirmation.
            Browser browser = Manager.Open(m_site).Expand("RAPXX|Acme.Policy", "RAPBX|Acme.Policy|Policy").Menu("RAPBK|5", "Delete Rule");
            Assert.Equal("Delete this rule?", browser.Message);
            browser.Event("__msg~Yes");
            Assert.False(browser.HasNode("RAPBK|5"));

            // A used rule is kept. Its derived keywords are listed, and dropping row 2 from the
            // list leaves the node.
            browser.Expand(Text).Menu("RCPBK|2", "Delete Rule").Event("__msg~Yes");
            Assert.Contains("KW_NicknameUpper", browser.Text("grdInUseOtherDerivedKeyword"));
            browser.Event("uccKeywordDetails_grdInUseOtherDerivedKeyword~delete~2");
            Assert.DoesNotContain("KW_NicknameUpper", browser.Text("grdInUseOtherDerivedKeyword"));
            Assert.True(browser.HasNode("RCPBK|2"));
        }

        [Fact]
        public void AddCategoryAddsANewCategoryUnderCommon()
        {
            Browser browser = Manager.Open(m_site).Menu(Common, "Add Category");
            Assert.Contains("AddCategory.aspx", browser.Url);
            // A category name that exists already is refused; a new one is added under the common
            // class.
            browser.Event("btnSaveCategory~click", "ebCategory", "Text");
            Assert.Equal("That category exists already.", browser.Message);
            browser.Event("btnSaveCategory~click", "ebCategory", "Numbers");
            Assert.Contains("ManageKeywordAndRule.aspx", browser.Url);
            Assert.True(browser.HasNode("RCPBC|Welririx.Core.DataOutput|KeywordRule|Numbers"));

            // Cancel returns to the manager, where clicking Text shows the import tree again.
            browser.Menu(Common, "Add Category").Event("btnCancelCategory~click");
            Assert.Contains("ManageKeywordAndRule.aspx", browser.Url);
            browser.Click(Text);
            Assert.True(browser.HasNode(Manager.NewTree, Text));
        }
    }
}
