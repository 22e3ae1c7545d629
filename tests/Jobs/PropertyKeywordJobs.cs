/*
 * Tests business-object and agency keywords: importing properties from the import tree, and
 * viewing, modifying and deleting keywords. Import-tree node ids read
 * "prefix|family|class|property|type". Offered properties are ticked by posting their ids
 * newline-separated in trNewKeyword$chk.
 */
using Welririx.KeywordManager.Tests.Support;
using Xunit;

namespace Welririx.KeywordManager.Tests.Jobs
{
    /// <summary>Business-object and agency keywords: import, view, modify, delete.</summary>
    public class PropertyKeywordJobs : IClassFixture<Site>
    {
        private const string AgencyVariables = "Welririx.Core.AgencyVariables|AgencyVariables";
        private readonly Site m_site;

        public PropertyKeywordJobs(Site site)
        {
            m_site = site;
        }

        /// <summary>
        /// Expands the given import-tree nodes in the order given, since each child appears only
        /// after its parent is expanded.
        /// </summary>
        private static Browser ExpandNew(Browser browser, params string[] nodes)
        {
            foreach (string node in nodes) browser.Event(Manager.NewTree + "~expand~" + node);
            return browser;
        }

        [Fact]
        public void ImportOffersThePropertiesThatAreNotKeywordsAndCreatesTheTickedOnes()
        {
            Browser browser = Manager.Open(m_site).Click("KBXXX");
            ExpandNew(browser, "KBXXX", "KBPXX|Welririx.Core", "KBPXX|Welririx.Core.AgencyVariables", "KBPBX|" + AgencyVariables);
            // Comments is offered and Keyword is offered with type Child. ValueAsString, already a
            // keyword, is not offered, and no node for a User property appears anywhere on the
            // page.
            Assert.True(browser.HasNode(Manager.NewTree, "KBPBK|" + AgencyVariables + "|Comments|String"));
            Assert.True(browser.HasNode(Manager.NewTree, "KBPBK|" + AgencyVariables + "|Keyword|Child"));
            Assert.False(browser.HasNode(Manager.NewTree, "KBPBK|" + AgencyVariables + "|ValueAsString|String"));
            Assert.DoesNotContain("|User|", browser.Html);
            Assert.Equal("What the agency variable is for.", browser.ToolTip(Manager.NewTree, "KBPBK|" + AgencyVariables + "|Comments|String"));

            // Ticks Comments and VariableKey together; both become keywords in the main tree.
            browser.Event("uccKeywordDetails_lblCreateKeywords~click", "trNewKeyword$chk",
                "KBPBK|" + AgencyVariables + "|Comments|String\nKBPBK|" + AgencyVariables + "|VariableKey|Int");
            Assert.Contains("KW_AgencyVariables_Comments", browser.Text(Manager.Tree));
            Assert.Contains("KW_AgencyVariables_VariableKey", browser.Text(Manager.Tree));

            browser.Click("KAXXX");
            ExpandNew(browser, "KAXXX", "KAPXX|Acme.Policy", "KAPBX|Acme.Policy|Policy");
            // PolicyNumber, which is already a keyword, is not offered for import.
            Assert.False(browser.HasNode(Manager.NewTree, "KAPBK|Acme.Policy|Policy|PolicyNumber|String"));
        }

        [Fact]
        public void ABusinessObjectKeywordShowsModifiesAndDeletesUnlessUsed()
        {
            Browser browser = Manager.Open(m_site).Expand("KBPXX|Welririx.Core", "KBPXX|Welririx.Core.AgencyVariables", "KBPBX|" + AgencyVariables);
            browser.Click("KBPBK|2");
            Assert.Contains("KW_ValueUpper", browser.Text("grdDerivedKeywords"));
            // The comments link toggles: the first click hides the box, the second shows the
            // stored text again.
            browser.Event("uccKeywordDetails_lblAddViewComments~click");
            Assert.Null(browser.Text("HTMLComments"));
            browser.Event("uccKeywordDetails_lblAddViewComments~click");
            Assert.Equal("The value of an agency variable", browser.Value("HTMLComments"));

            // Modify then Save stores the comment; modify then Cancel drops the typed text.
            browser.Menu("KBPBK|3", "Modify Keyword").Event("btnSave~click", "HTMLComments", "The variable's name").Click("KBPBK|3");
            Assert.Equal("The variable's name", browser.Value("HTMLComments"));
            browser.Menu("KBPBK|3", "Modify Keyword").Event("btnCancel~click", "HTMLComments", "dropped");
            Assert.Equal("The variable's name", browser.Value("HTMLComments"));

            // Deleting a used keyword asks first and then refuses, keeping the node.
            browser.Menu("KBPBK|2", "Delete Keyword");
            Assert.Equal("Delete this keyword?", browser.Message);
            browser.Event("__msg~Yes");
            Assert.Equal("Derived keywords use this keyword; it can't be deleted.", browser.Message);
            Assert.True(browser.HasNode("KBPBK|2"));

            browser.Menu("KBPBK|3", "Delete Keyword").Event("__msg~Yes");
            Assert.False(browser.HasNode("KBPBK|3"));
        }

        [Fact]
        public void AnAgencyKeywordShowsModifiesAndDeletesUnlessUsed()
        {
            Browser browser = Manager.Open(m_site).Expand("KAPXX|Acme.Policy", "KAPBX|Acme.Policy|Policy");
            browser.Menu("KAPBK|3", "Modify Keyword");
            // Toggling twice leaves the comments shown; they are editable in modify mode and
            // read-only after saving.
            browser.Event("uccKeywordDetails_lblAddViewComments~click").Event("uccKeywordDetails_lblAddViewComments~click");
            Assert.False(browser.IsDisabled("HTMLComments"));
            browser.Event("btnSave~click", "HTMLComments", "Per year").Click("KAPBK|3");
            Assert.Equal("Per year", browser.Value("HTMLComments"));
            Assert.True(browser.IsDisabled("HTMLComments"));

            browser.Menu("KAPBK|2", "Delete Keyword");
            // Agency keywords get their own confirmation text. The used keyword 2 stays after Yes,
            // and the unused keyword 3 is removed.
            Assert.Equal("Delete this agency keyword?", browser.Message);
            browser.Event("__msg~Yes");
            Assert.True(browser.HasNode("KAPBK|2"));

            browser.Menu("KAPBK|3", "Delete Keyword").Event("__msg~Yes");
            Assert.False(browser.HasNode("KAPBK|3"));
        }
    }
}
