/*
 * Checks that CreateBOKeywords turns each property row into a keyword only when that property is
 * not a keyword already. Properties builds the input table, the errors list collects the refusals,
 * and LoadBOKeywords reads back what was stored.
 */
using System.Collections;
using System.Data;
using System.Linq;
using Welririx.Core.DataOutput;
using Welririx.KeywordManager.Tests.Support;
using Xunit;

namespace Welririx.KeywordManager.Tests.Components
{
    /// <summary>The rules of business-object keywords; agency keywords share the code.</summary>
    public sealed class PropertyKeywordTests : System.IDisposable
    {
        private readonly Store m_store = new Store();

        public void Dispose()
        {
            m_store.Dispose();
        }

        /// <summary>
        /// Builds the table CreateBOKeywords reads: one row per argument, typed "String" with empty
        /// comments. Each argument is "namespace;class;property", and the error text shows those
        /// parts joined by dots.
        /// </summary>
        private static DataTable Properties(params string[] properties)
        {
            var table = new DataTable();
            table.Columns.Add("Property");
            table.Columns.Add("DataType");
            table.Columns.Add("Comments");
            foreach (string property in properties) table.Rows.Add(property, "String", "");
            return table;
        }

        [Fact]
        public void APropertyIsAKeywordOnce()
        {
            var errors = new ArrayList();
            new BOKeyword().CreateBOKeywords(Properties("Welririx.Core.AgencyVariables;AgencyVariables;Name",
                "Welririx.Core.AgencyVariables;AgencyVariables;Comments"), ref errors);
            // Name is a keyword already, so the call reports it and still creates Comments.
            Assert.Equal(new object[] { "The property Welririx.Core.AgencyVariables.AgencyVariables.Name is a keyword already." }, errors.ToArray());
            var keywords = new BOKeywordCollection();
            keywords.LoadBOKeywords("Welririx.Core.AgencyVariables", "AgencyVariables");
            // The loaded keywords must be exactly these three in this order, so none is
            // duplicated.
            Assert.Equal(new[] { "Comments", "Name", "ValueAsString" }, keywords.Select(k => k.Property).ToArray());
        }
    }
}
