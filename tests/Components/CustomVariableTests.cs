using System.Linq;
using Welririx.Core;
using Welririx.Core.AgencyVariables;
using Welririx.Core.DataOutput;
using Welririx.KeywordManager.Tests.Support;
using Xunit;

namespace Welririx.KeywordManager.Tests.Components
{
    /// <summary>The rules of custom variables and keywords (issue 5).</summary>
    public sealed class CustomVariableTests : System.IDisposable
    {
        private readonly Store m_store = new Store();

        public void Dispose()
        {
            m_store.Dispose();
        }

        private static string[] NotKeywords()
        {
            return new AgencyVariablesCollection().LoadNotDefinedAsKeywords().Select(v => v.Name).ToArray();
        }

        [Fact]
        public void DeletingTheKeywordOfAVariableKeepsTheVariableForImport()
        {
            Assert.Equal(new[] { "Region", "StartOfYear" }, NotKeywords());
            var variable = new AgencyVariables { VariableKey = 3 };
            variable.LoadByKey();
            Assert.True(variable.Keyword.Delete().IsSuccess);
            Assert.Equal(new[] { "Region", "RenewalDays", "StartOfYear" }, NotKeywords());
            Assert.True(new AgencyVariables { VariableKey = 3 }.LoadByKey().IsSuccess);
        }

        [Fact]
        public void AKeywordNameExistsOnceWhateverTheCase()
        {
            Assert.False(new KeywordSetup { Name = "kw_policyholder" }.AddKeyword().IsSuccess);
            var renamed = new KeywordSetup { Name = "KW_RenewalDays" };
            renamed.LoadByID();
            renamed.Name = "KW_Nickname";
            Assert.False(renamed.UpdateKeyword().IsSuccess);
        }

        [Fact]
        public void ACreateWhoseKeywordNameExistsKeepsNeitherVariableNorKeyword()
        {
            var variable = new AgencyVariables { Name = "PolicyHolder", Type = VariableType.String, ValueAsString = "x" };
            Assert.False(variable.CreateAgencyVariable().IsSuccess);
            m_store.Reload();
            var all = new AgencyVariablesCollection();
            all.Load();
            Assert.Equal(1, all.Cast<IAgencyVariables>().Count(v => v.Name == "PolicyHolder"));

            variable = new AgencyVariables { Name = "Discount", Type = VariableType.Float, ValueAsString = "0.1" };
            Assert.True(variable.CreateAgencyVariable().IsSuccess);
            m_store.Reload();
            var keyword = new KeywordSetup { Name = "KW_Discount" };
            Assert.True(keyword.LoadByID().IsSuccess);
            Assert.Equal(KeywordDataType.Float, keyword.DataType);
        }

        [Fact]
        public void AKeywordInUseIsNotDeleted()
        {
            var keyword = new KeywordSetup { Name = "KW_PolicyHolder" };
            keyword.LoadByID();
            Assert.Equal(1, keyword.UseAsDerivedKeywordParameter.Count);
            Assert.False(keyword.Delete().IsSuccess);
            Assert.True(new KeywordSetup { Name = "KW_PolicyHolder" }.LoadByID().IsSuccess);
        }
    }
}
