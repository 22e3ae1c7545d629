using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core.Business;

namespace Welririx.Core.DataOutput
{
    /// <summary>The tables of the keyword and rule components in the platform's store.</summary>
    internal static class KeywordStore
    {
        public static DataTable Keywords
        {
            get { return DataStore.Table("KeywordSetup", "KeywordKey:Int32", "Name", "DataType:Int32", "Type:Int32", "DetailsKey:Int32", "Comments", "DataTypeMoniker"); }
        }

        public static DataTable BOKeywords
        {
            get { return DataStore.Table("BOKeyword", "BOKeywordKey:Int32", "KeywordKey:Int32", "ProductFamily", "BusinessObject", "Property"); }
        }

        public static DataTable AgencyKeywords
        {
            get { return DataStore.Table("AgencyKeyword", "AgencyKeywordKey:Int32", "KeywordKey:Int32", "ProductFamily", "AgencyObject", "Property"); }
        }

        public static DataTable Rules
        {
            get { return DataStore.Table("KeywordRule", "RuleKey:Int32", "Name", "Signature", "ProductFamily", "BusinessObject", "Category", "DataType:Int32", "Comments"); }
        }

        public static DataTable RuleParameters
        {
            get { return DataStore.Table("RuleParameter", "RuleParameterKey:Int32", "RuleKey:Int32", "DisplayName", "DataType:Int32", "DataTypeMoniker", "Order:Int32", "Comments"); }
        }

        public static DataTable DerivedKeywords
        {
            get { return DataStore.Table("DerivedKeyword", "DerivedKeywordKey:Int32", "KeywordKey:Int32", "Category", "Usage"); }
        }

        public static DataTable DerivedKeywordRules
        {
            get { return DataStore.Table("DerivedKeywordRule", "DerivedKeywordRuleKey:Int32", "DerivedKeywordKey:Int32", "RuleKey:Int32", "Order:Int32", "Signature", "Usage"); }
        }

        public static DataTable ParameterValues
        {
            get { return DataStore.Table("DerivedKeywordRuleParameterValue", "ParameterValueKey:Int32", "DerivedKeywordRuleKey:Int32", "RuleParameterKey:Int32", "Value", "BaseKeywordKey:Int32"); }
        }

        public static DataTable AgencyVariables
        {
            get { return DataStore.Table("AgencyVariables", "VariableKey:Int32", "Name", "Type:Int32", "ValueAsString", "Comments"); }
        }

        public static string Quote(string p_sValue)
        {
            return "'" + (p_sValue ?? "").Replace("'", "''") + "'";
        }

        public static DataRow Row(DataTable p_table, string p_sKeyColumn, int p_iKey)
        {
            return p_table.Select(p_sKeyColumn + " = " + p_iKey).FirstOrDefault();
        }

        /// <summary>Distinct values of the column in the rows, as a one-column table named like the column wanted.</summary>
        public static DataTable Distinct(IEnumerable<DataRow> p_rows, string p_sColumn, string p_sAs)
        {
            var table = new DataTable();
            table.Columns.Add(p_sAs, typeof(string));
            foreach (string value in p_rows.Select(r => Converter.CastToString(r[p_sColumn])).Distinct().OrderBy(v => v))
                table.Rows.Add(value);
            return table;
        }

        public static DataTable Copy(IEnumerable<DataRow> p_rows, DataTable p_schema)
        {
            DataTable table = p_schema.Clone();
            foreach (DataRow row in p_rows) table.ImportRow(row);
            return table;
        }

        /// <summary>Whether the product family is under the prefix ("a.b." or the family "a.b").</summary>
        public static bool Under(string p_sProductFamily, string p_sPrefix)
        {
            string prefix = p_sPrefix.EndsWith(".") ? p_sPrefix : p_sPrefix + ".";
            return p_sProductFamily.StartsWith(prefix, StringComparison.Ordinal);
        }

        public static KeywordDataType DataTypeOf(object p_value)
        {
            KeywordDataType type;
            return Enum.TryParse(Converter.CastToString(p_value), true, out type) ? type : KeywordDataType.NotSet;
        }
    }
}
