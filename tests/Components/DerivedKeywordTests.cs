/*
 * Checks the stored effect of renaming a derived keyword. Each test loads a derived keyword by
 * key, calls ModifyDerivedKeyword with empty rule lists and a new name, then reloads the store and
 * reads the keyword back by name to see what was saved.
 */
using System.Collections;
using Welririx.Core.DataOutput;
using Welririx.KeywordManager.Tests.Support;
using Xunit;

namespace Welririx.KeywordManager.Tests.Components
{
    /// <summary>The rules of derived keywords.</summary>
    public sealed class DerivedKeywordTests : System.IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so each test gets its own
        /// Store, which Dispose releases.
        /// </summary>
        private readonly Store m_store = new Store();

        public void Dispose()
        {
            m_store.Dispose();
        }

        [Fact]
        public void ARenameToAKeywordThatExistsIsRefusedWithTheCodeSaveChecks()
        {
            var initials = new DerivedKeyword { DerivedKeywordKey = 3 };
            initials.LoadByKey();
            // The expected failure code is the same one a save returns for a duplicate name.
            Assert.Equal(6922998, initials.ModifyDerivedKeyword(new ArrayList(), new ArrayList(), "KW_HolderUpper").Code);
            // Reloading and then finding the old name proves the refused rename left the stored
            // keyword untouched.
            m_store.Reload();
            Assert.False(new KeywordSetup { Name = "KW_HolderInitials" }.LoadByID().IsNoDataFound);
        }

        [Fact]
        public void ARenameIsStoredTrimmedAsItsUniquenessWasChecked()
        {
            var upper = new DerivedKeyword { DerivedKeywordKey = 4 };
            upper.LoadByKey();
            // The name has a leading and a trailing space, and success requires the trimmed name
            // to be the one saved.
            Assert.True(upper.ModifyDerivedKeyword(new ArrayList(), new ArrayList(), " KW_Shouted ").IsSuccess);
            m_store.Reload();
            Assert.False(new KeywordSetup { Name = "KW_Shouted" }.LoadByID().IsNoDataFound);
        }
    }
}
