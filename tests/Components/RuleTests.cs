using System.Collections;
using System.Data;
using System.Linq;
using Welririx.Core;
using Welririx.Core.DataOutput;
using Welririx.KeywordManager.Tests.Support;
using Xunit;

namespace Welririx.KeywordManager.Tests.Components
{
    /// <summary>The rules of rules (issue 7).</summary>
    public sealed class RuleTests : System.IDisposable
    {
        private readonly Store m_store = new Store();

        public void Dispose()
        {
            m_store.Dispose();
        }

        private static DataTable Table(params string[] columns)
        {
            var table = new DataTable();
            foreach (string column in columns) table.Columns.Add(column);
            return table;
        }

        [Fact]
        public void ASignatureIsARuleOfItsObjectOnce()
        {
            DataTable methods = Table("gcKey", "gcDataType", "gcMethodName", "gcMethodCategory", "gcMethodComments", "gcProductFamily", "gcBusinessObject");
            DataTable parameters = Table("gcKey", "gcDataType", "gcParameterName", "gcParameterOrder", "gcParameterComments");
            methods.Rows.Add("1", "String", "Upper", "Text", "", "Welririx.Core.DataOutput", "KeywordRule");
            parameters.Rows.Add("1", "String", "text", "1", "");
            methods.Rows.Add("2", "DateTime", "AddDays", "Dates", "", "Welririx.Core.DataOutput", "KeywordRule");
            parameters.Rows.Add("2", "DateTime", "date", "1", "");
            parameters.Rows.Add("2", "Int", "days", "2", "");
            var errors = new ArrayList();
            new KeywordRule().CreateBOMethods(methods, parameters, ref errors);
            Assert.Single(errors);
            var rules = new KeywordRuleCollection();
            rules.LoadBORules("Welririx.Core.DataOutput", "KeywordRule");
            Assert.Single(rules.Cast<IKeywordRule>(), r => r.Signature == "String Upper( String text )");
            IKeywordRule addDays = rules.Cast<IKeywordRule>().Single(r => r.Signature == "DateTime AddDays( DateTime date, Int days )");
            Assert.Equal(new[] { "date", "days" }, addDays.RuleParameters.Cast<IRuleParameter>().Select(p => p.DisplayName).ToArray());
            Assert.Equal(KeywordDataType.Int, ((IRuleParameter)addDays.RuleParameters[1]).DataType);
        }

        [Fact]
        public void ARuleUsedByADerivedKeywordIsNotRemoved()
        {
            var upper = new KeywordRule { RuleKey = 2 };
            upper.LoadByKey();
            Assert.False(upper.RemoveRule().IsSuccess);
            var concat = new KeywordRule { RuleKey = 4 };
            concat.LoadByKey();
            Assert.True(concat.RemoveRule().IsSuccess);
            m_store.Reload();
            Assert.True(new KeywordRule { RuleKey = 4 }.LoadByKey().IsNoDataFound);
            var parameters = new RuleParameterCollection { Rule = 4 };
            parameters.Load();
            Assert.Equal(0, parameters.Count);
        }

        [Fact]
        public void TwoParametersOfARuleMayNotShareADisplayName()
        {
            var concat = new KeywordRule { RuleKey = 4 };
            concat.LoadByKey();
            ((IRuleParameter)concat.RuleParameters[1]).DisplayName = "FIRST";
            Result result = concat.ModifyRule(new ArrayList());
            Assert.Equal(6928999, result.Code);
            ((IRuleParameter)concat.RuleParameters[1]).DisplayName = "tail";
            concat.Category = "Joins";
            Assert.True(concat.ModifyRule(new ArrayList()).IsSuccess);
            m_store.Reload();
            var stored = new KeywordRule { RuleKey = 4 };
            stored.LoadByKey();
            Assert.Equal("Joins", stored.Category);
            Assert.Equal("tail", ((IRuleParameter)stored.RuleParameters[1]).DisplayName);
        }
    }
}
