using System.Collections;
using Welririx.Core;
using Welririx.Core.DataOutput;
using Welririx.KeywordManager.Tests.Support;
using Xunit;

namespace Welririx.KeywordManager.Tests.Components
{
    /// <summary>The rules of derived keywords (issue 8).</summary>
    public sealed class DerivedKeywordTests : System.IDisposable
    {
        private readonly Store m_store = new Store();

        public void Dispose()
        {
            m_store.Dispose();
        }

        [Fact]
        public void ANameThatIsAKeywordAlreadyIsRefusedWithTheCodeSaveChecks()
        {
            var created = new DerivedKeyword { Category = "Names" };
            Result result = created.CreateDerivedKeyword("KW_PolicyHolder");
            Assert.Equal(6922998, result.Code);
            var initials = new DerivedKeyword { DerivedKeywordKey = 3 };
            initials.LoadByKey();
            Assert.Equal(6922998, initials.ModifyDerivedKeyword(new ArrayList(), new ArrayList(), "KW_HolderUpper").Code);
            m_store.Reload();
            var names = new DerivedKeywordCollection();
            names.LoadDerivedKeywords("Names");
            Assert.Equal(3, names.Count);
            Assert.False(new KeywordSetup { Name = "KW_HolderInitials" }.LoadByID().IsNoDataFound);
        }

        [Fact]
        public void ADerivedKeywordUsedByAnotherIsNotRemoved()
        {
            var upper = new DerivedKeyword { DerivedKeywordKey = 2 };
            upper.LoadByKey();
            Assert.False(upper.RemoveDerivedKeyword().IsSuccess);
            var initials = new DerivedKeyword { DerivedKeywordKey = 3 };
            initials.LoadByKey();
            Assert.True(initials.RemoveDerivedKeyword().IsSuccess);
            m_store.Reload();
            Assert.True(new DerivedKeyword { DerivedKeywordKey = 3 }.LoadByKey().IsNoDataFound);
            Assert.True(new KeywordSetup { Name = "KW_HolderInitials" }.LoadByID().IsNoDataFound);
            Assert.True(new DerivedKeywordRule { DerivedKeywordRuleKey = 3 }.LoadByKey().IsNoDataFound);
            upper = new DerivedKeyword { DerivedKeywordKey = 2 };
            upper.LoadByKey();
            Assert.True(upper.RemoveDerivedKeyword().IsSuccess);
        }
    }
}
