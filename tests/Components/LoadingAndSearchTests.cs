using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.DataOutput;
using Welririx.KeywordManager.Tests.Support;
using Xunit;

namespace Welririx.KeywordManager.Tests.Components
{
    /// <summary>How the components load the tree's levels and search (issue 4).</summary>
    public sealed class LoadingAndSearchTests : System.IDisposable
    {
        private readonly Store m_store = new Store();

        public void Dispose()
        {
            m_store.Dispose();
        }

        private static string[] Column(DataTable table, string column)
        {
            return table.Rows.Cast<DataRow>().Select(r => Converter.CastToString(r[column])).ToArray();
        }

        [Fact]
        public void ProductFamiliesBelowAFamilyLeaveTheFamilyItselfOut()
        {
            var keywords = new BOKeywordCollection();
            DataTable families = null;
            keywords.LoadDistictBOProductFamilies(ref families);
            Assert.Equal(new[] { "Welririx.Core.AgencyVariables" }, Column(families, "PRODUCTFAMILY"));
            keywords.LoadDistictBOProductFamilies("Welririx.Core", ref families);
            Assert.Equal(new[] { "Welririx.Core.AgencyVariables" }, Column(families, "PRODUCTFAMILY"));
            keywords.LoadDistictBOProductFamilies("Welririx.Core.AgencyVariables", ref families);
            Assert.Empty(Column(families, "PRODUCTFAMILY"));
            DataTable objects = null;
            keywords.LoadBOKeywordsByProductFamily("Welririx.Core.AgencyVariables", ref objects);
            Assert.Equal(new[] { "AgencyVariables" }, Column(objects, "BUSINESSOBJECT"));
        }

        [Fact]
        public void CustomVariableKeywordsAreTheKeywordsOfAgencyVariablesOnly()
        {
            var keywords = new KeywordSetupCollection();
            Assert.Equal(new[] { "KW_Nickname", "KW_PolicyHolder", "KW_RenewalDays" }, keywords.AgencyVariables.Cast<IKeywordSetup>().Select(k => k.Name).ToArray());
        }

        [Fact]
        public void SearchMatchesPartOfTheNameWhateverTheCase()
        {
            DataSet found;
            new KeywordSetupCollection().SearchKeyword("holder", out found);
            Assert.Equal(new[] { "KW_HolderInitials", "KW_HolderUpper", "KW_PolicyHolder" }, Column(found.Tables[0], "NAME"));
            new KeywordRuleCollection().SearchRule("LEFT", out found);
            Assert.Equal(new[] { "String Left( String text, Int length )" }, Column(found.Tables[0], "SIGNATURE"));
        }

        [Fact]
        public void RuleFamiliesObjectsAndCategoriesComeFromTheRules()
        {
            var rules = new KeywordRuleCollection();
            DataTable table = null;
            rules.LoadRuleNextLevelProductFamilies("Acme.", ref table);
            Assert.Equal(new[] { "Acme.Policy" }, Column(table, "PRODUCTFAMILY"));
            rules.LoadRuleObjects("Acme.Policy", ref table);
            Assert.Equal(new[] { "Policy" }, Column(table, "BUSINESSOBJECT"));
            rules.LoadRuleCategories("Welririx.Core.DataOutput", "KeywordRule", ref table);
            Assert.Equal(new[] { "KeywordRule", "Text" }, Column(table, "CATEGORY"));
        }

        [Fact]
        public void ADerivedKeywordLoadsItsRulesInOrderWithTheBaseKeyword()
        {
            var keyword = new DerivedKeyword { DerivedKeywordKey = 3 };
            Assert.True(keyword.LoadByKey().IsSuccess);
            keyword.LoadRulesInExecutionOrder();
            var rule = (IDerivedKeywordRule)keyword.DerivedKeywordRules[0];
            Assert.Equal("Left", rule.Rule.Name);
            var values = rule.DerivedKeywordRuleParameterValues.Cast<IDerivedKeywordRuleParameterValue>().ToArray();
            Assert.Equal(new[] { "KW_HolderUpper", "2" }, values.Select(v => v.Value).ToArray());
            Assert.Equal("KW_HolderUpper", values[0].BaseKeywordInterface.Name);
            Assert.Equal(0, values[1].BaseKeyword.KeywordKey);
        }

        [Fact]
        public void AnEmptyCategoryLoadsAsNoDataFound()
        {
            var keywords = new DerivedKeywordCollection();
            Assert.True(keywords.LoadDerivedKeywords("Names").IsSuccess);
            Assert.Equal(3, keywords.Count);
            Result empty = keywords.LoadDerivedKeywords("Nowhere");
            Assert.True(empty.IsSuccess && empty.IsNoDataFound);
        }
    }
}
