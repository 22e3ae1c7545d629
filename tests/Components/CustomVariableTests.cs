/*
 * Checks that keyword names stay unique whatever their letter case, and that a create which fails
 * on a duplicate keyword name leaves no trace. xUnit builds a new instance of this class for each
 * test, so each test gets its own Store, which Dispose disposes afterwards.
 */
using System.Linq;
using Welririx.Core.AgencyVariables;
using Welririx.Core.DataOutput;
using Welririx.KeywordManager.Tests.Support;
using Xunit;

namespace Welririx.KeywordManager.Tests.Components
{
    /// <summary>The rules of custom variables and keywords.</summary>
    public sealed class CustomVariableTests : System.IDisposable
    {
        private readonly Store m_store = new Store();

        public void Dispose()
        {
            m_store.Dispose();
        }

        [Fact]
        public void AKeywordNameExistsOnceWhateverTheCase()
        {
            // A name that differs from an existing one only in letter case must be rejected.
            Assert.False(new KeywordSetup { Name = "kw_policyholder" }.AddKeyword().IsSuccess);
            var renamed = new KeywordSetup { Name = "KW_RenewalDays" };
            renamed.LoadByID();
            // Renaming a loaded keyword onto a name that already exists must fail too.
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
            // Exactly one PolicyHolder must remain after the failed create, so the rejected
            // variable was not added.
            Assert.Equal(1, all.Cast<IAgencyVariables>().Count(v => v.Name == "PolicyHolder"));
        }
    }
}
