/*
 * Drives the custom-variable screens through a Browser against one Site shared by every test in
 * the class. Tree nodes are addressed by ids such as "KCXXX" (the root) and "KCXXK|n" (a
 * variable). Events are "control~event" strings followed by field name and value pairs posted with
 * them.
 */
using Welririx.KeywordManager.Tests.Support;
using Xunit;

namespace Welririx.KeywordManager.Tests.Jobs
{
    /// <summary>Custom variables: import, add, modify, delete.</summary>
    public class CustomVariableJobs : IClassFixture<Site>
    {
        private readonly Site m_site;

        public CustomVariableJobs(Site site)
        {
            m_site = site;
        }

        /// <summary>
        /// Each test starts from a fresh page with the custom-variable root expanded, so its
        /// children are in the tree.
        /// </summary>
        private Browser Open()
        {
            return Manager.Open(m_site).Expand("KCXXX");
        }

        [Fact]
        public void ImportMakesTheSelectedAgencyVariablesKeywords()
        {
            Browser browser = Open().Click("KCXXX");
            Assert.Contains("Region", browser.Text("grdCustomVariable"));
            Assert.DoesNotContain("PolicyHolder", browser.Text("grdCustomVariable"));

            browser.Event("uccKeywordDetails_lblCVSelectAll~click");
            // Select All ticks every row and posts the indexes newline-separated, so "0\n1" means
            // the grid has two rows.
            Assert.Equal("0\n1", browser.Fields()[browser.FieldName("grdCustomVariable$sel")]);
            browser.Event("uccKeywordDetails_lblCVClearAll~click");
            Assert.False(browser.Fields().ContainsKey(browser.FieldName("grdCustomVariable$sel")));

            // Posting the selection field as "0" ticks only the first row. After import, Region
            // leaves the grid because it only offers variables that are not keywords yet.
            browser.Event("uccKeywordDetails_lblCreateCustomVariables~click", "grdCustomVariable$sel", "0");
            Assert.Contains("KW_Region", browser.Text(Manager.Tree));
            Assert.DoesNotContain("Region", browser.Text("grdCustomVariable"));

            browser.Event("uccKeywordDetails_lblCVSelectAll~click").Event("uccKeywordDetails_lblCreateCustomVariables~click");
            Assert.Contains("KW_StartOfYear", browser.Text(Manager.Tree));
            // With every variable imported, the root's import menu answers with a message instead
            // of a list.
            browser.Menu("KCXXX", "Import All Custom Variables");
            Assert.Equal("All agency variables are custom variables already.", browser.Message);
        }

        [Fact]
        public void AddCreatesTheVariableAndItsKeywordOnceTheFormIsValid()
        {
            Browser browser = Open().Menu("KCXXX", "Add Custom Variable");
            browser.Event("btnSave~click", "ebCVName", "Fee.Rate", "ebValueAsString", "3");
            Assert.Equal("A custom variable's name may not contain a '.'.", browser.Message);
            // Only the name is posted here and a leading dot is refused too, so a dot anywhere in
            // the name fails.
            Assert.Equal("A custom variable's name may not contain a '.'.", browser.Event("btnSave~click", "ebCVName", ".Lead").Message);

            // An empty value marks the form Required and creates no keyword.
            browser.Event("btnSave~click", "ebCVName", "FeeRate", "ebValueAsString", "");
            Assert.Contains("Required", browser.Text("uccKeywordDetails"));
            Assert.DoesNotContain("KW_FeeRate", browser.Text(Manager.Tree));

            browser.Event("btnSave~click", "ebCVName", "FeeRate", "ddDataType", "Float", "ebValueAsString", "3.5");
            Assert.Contains("KW_FeeRate", browser.Text(Manager.Tree));
        }

        [Fact]
        public void ModifyStoresTheChangeAndCancelKeepsTheStoredValue()
        {
            // Variable 3 may change its data type; variable 2, further down, may not.
            Browser browser = Open().Menu("KCXXK|3", "Modify Custom Variable");
            Assert.False(browser.IsDisabled("ddDataType"));
            browser.Event("btnSave~click", "ebValueAsString", "45").Click("KCXXK|3");
            Assert.Equal("45", browser.Value("ebValueAsString"));

            // Cancel drops the typed 99, shows the stored 45 again and returns the form to
            // read-only view.
            browser.Menu("KCXXK|3", "Modify Custom Variable").Event("btnCancel~click", "ebValueAsString", "99");
            Assert.Equal("45", browser.Value("ebValueAsString"));
            Assert.True(browser.IsDisabled("ebValueAsString"));

            browser.Menu("KCXXK|2", "Modify Custom Variable");
            Assert.True(browser.IsDisabled("ddDataType"));
            // Saving variable 2 asks first, because derived keywords use it; Yes stores the
            // change.
            browser.Event("btnSave~click", "ebValueAsString", "John Roe");
            Assert.Equal("Derived keywords use this custom variable. Save the change anyway?", browser.Message);
            browser.Event("__msg~Yes").Click("KCXXK|2");
            Assert.Equal("John Roe", browser.Value("ebValueAsString"));
        }

        [Fact]
        public void DeleteRemovesAnUnusedVariableAndListsTheDerivedKeywordsOfAUsedOne()
        {
            Browser browser = Open().Menu("KCXXK|5", "Delete Custom Variable");
            Assert.Equal("Delete this custom variable?", browser.Message);
            browser.Event("__msg~Yes");
            Assert.False(browser.HasNode("KCXXK|5"));

            // A used variable is not deleted. Its derived keywords are listed, and removing row 0
            // from that list leaves the variable's node in place.
            browser.Menu("KCXXK|6", "Delete Custom Variable").Event("__msg~Yes");
            Assert.Contains("KW_NicknameUpper", browser.Text("grdCVInUseOtherDerivedKeyword"));
            browser.Event("uccKeywordDetails_grdCVInUseOtherDerivedKeyword~delete~0");
            Assert.DoesNotContain("KW_NicknameUpper", browser.Text("grdCVInUseOtherDerivedKeyword"));
            Assert.True(browser.HasNode("KCXXK|6"));
        }
    }
}
