/*
 * Tests opening the Keyword Manager, browsing its tree, and searching it. Each test opens a fresh
 * page through Manager.Open, expands nodes by id (each child loads only after its parent is
 * expanded), clicks a node, and reads the detail fields shown for it.
 */
using Welririx.KeywordManager.Tests.Support;
using Xunit;

namespace Welririx.KeywordManager.Tests.Jobs
{
    /// <summary>Opening the Keyword Manager, browsing its tree, and searching it.</summary>
    public class OpenBrowseSearchJobs : IClassFixture<Site>
    {
        private readonly Site m_site;

        public OpenBrowseSearchJobs(Site site)
        {
            m_site = site;
        }

        [Fact]
        public void OpeningShowsTheKeywordAndRuleRootsWithSaveAndCancelDisabled()
        {
            Browser browser = Manager.Open(m_site);
            Assert.Contains("ManageKeywordAndRule.aspx", browser.Url);
            // Carriage returns are stripped so the title compares the same whatever line endings
            // the page uses.
            Assert.Contains("<title>\n\tKeyword Manager\n</title>", browser.Html.Replace("\r", ""));
            // The keyword roots, the rule roots, and the common rule-class node are all present on
            // open; the node id is passed as the message of a failed check.
            foreach (string node in new[] { "KXXXX", "KCXXX", "KBXXX", "KAXXX", "KDXXX", "RXXXX", "RCXXX|Welririx.Core.DataOutput|KeywordRule", "RBXXX", "RAXXX" })
                Assert.True(browser.HasNode(node), node);
            Assert.True(browser.IsDisabled("btnSave"));
            Assert.True(browser.IsDisabled("btnCancel"));
            Assert.False(browser.IsDisabled("btnSearch"));
            // No node is selected yet, so the detail area is empty.
            Assert.Equal("", browser.Text("uccKeywordDetails").Trim());
        }

        [Fact]
        public void BrowsingLoadsChildrenWithTooltipsAndShowsDetails()
        {
            Browser browser = Manager.Open(m_site).Expand("KAPXX|Acme.Policy", "KAPBX|Acme.Policy|Policy");
            // The tooltip of an agency keyword carries its comment text.
            Assert.Equal("The number printed on the policy.", browser.ToolTip(Manager.Tree, "KAPBK|2"));

            browser.Expand("KBPXX|Welririx.Core", "KBPXX|Welririx.Core.AgencyVariables", "KBPBX|Welririx.Core.AgencyVariables|AgencyVariables").Click("KBPBK|2");
            Assert.Equal("KW_AgencyVariables_ValueAsString", browser.Value("ebKeywordName"));
            Assert.Contains("KW_ValueUpper", browser.Text("grdDerivedKeywords"));
            Assert.Equal("The value of an agency variable", browser.Value("HTMLComments"));

            browser.Expand("RCPBC|Welririx.Core.DataOutput|KeywordRule|Text").Click("RCPBK|3");
            Assert.Equal("Left", browser.Value("ebRuleName"));
            Assert.Contains("KW_HolderInitials", browser.Html);

            browser.Expand("KCXXX").Click("KCXXK|2");
            Assert.Equal("Jane Doe", browser.Value("ebValueAsString"));

            browser.Expand("KDCXX|Names").Click("KDCXK|2");
            Assert.Equal("KW_PolicyHolder", browser.Value("ebBaseKeyword"));
            Assert.Equal("KW_PolicyHolder -> Upper()", browser.Value("ebDerivedKeywordText"));

            // Clicking a root also fills the import tree (NewTree) with that root, and expanding
            // it there loads its families.
            browser.Click("KBXXX");
            Assert.True(browser.HasNode(Manager.NewTree, "KBXXX"));
            browser.Event(Manager.NewTree + "~expand~KBXXX");
            Assert.True(browser.HasNode(Manager.NewTree, "KBPXX|Welririx.Core"));
        }

        [Fact]
        public void SearchShowsMatchesOrNoneFoundAndClearBringsTheTreeBack()
        {
            // The lower-case term matches both keyword and rule nodes and hides custom variable 2,
            // which does not match.
            Browser browser = Manager.Open(m_site).Event("btnSearch~click", "ebSearchKeyword", "upper");
            Assert.True(browser.HasNode("KDCXK|2"));
            Assert.True(browser.HasNode("RCPBK|2"));
            Assert.False(browser.HasNode("KCXXK|2"));

            browser.Event("btnSearch~click", "ebSearchKeyword", "claim");
            Assert.True(browser.HasNode("RAPBK|7"));

            // With no match, each root shows a placeholder node with the "_NoChildNodes_" suffix
            // and a "none found" text.
            browser.Event("btnSearch~click", "ebSearchKeyword", "nothing like it");
            Assert.True(browser.HasNode("KXXXX_NoChildNodes_"));
            Assert.True(browser.HasNode("RXXXX_NoChildNodes_"));
            Assert.Contains("No Keywords found", browser.Html);
            Assert.Contains("No Rules found", browser.Html);

            // Clear restores the full tree and empties the search box.
            browser.Event("btnClear~click");
            Assert.True(browser.HasNode("KAXXX"));
            Assert.True(browser.HasNode("RCXXX|Welririx.Core.DataOutput|KeywordRule"));
            Assert.Equal("", browser.Value("ebSearchKeyword"));
        }
    }
}
