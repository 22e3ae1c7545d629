/*
 * Exposes the keyword, rule, derived-keyword and agency-variable tables through DataStore.Table,
 * each named with its column list, where a suffix such as ":Int32" goes with integer key, type and
 * order columns. The tables are linked by their key columns: keywords to rules through derived
 * keywords, derived-keyword rules and parameter values. The remaining helpers work over these
 * tables: Row looks up by integer key, Quote builds string literals for row filters, Distinct and
 * Copy build derived tables, Under tests product-family prefixes, and DataTypeOf parses a stored
 * type.
 */
using System;
using System.Collections;
using System.Data;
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
            // Each parameter value row is tied to a derived-keyword rule and a rule parameter
            // through the DerivedKeywordRuleKey and RuleParameterKey columns.
            get { return DataStore.Table("DerivedKeywordRuleParameterValue", "ParameterValueKey:Int32", "DerivedKeywordRuleKey:Int32", "RuleParameterKey:Int32", "Value", "BaseKeywordKey:Int32"); }
        }

        public static DataTable AgencyVariables
        {
            get { return DataStore.Table("AgencyVariables", "VariableKey:Int32", "Name", "Type:Int32", "ValueAsString", "Comments"); }
        }

        public static string Quote(string p_sValue)
        {
            // Wraps the text in single quotes and doubles each embedded quote, so it can sit
            // inside a DataTable.Select filter; for example, it's becomes 'it''s'.
            return "'" + Converter.CastToString(p_sValue).Replace("'", "''") + "'";
        }

        public static DataRow Row(DataTable p_dtTable, string p_sKeyColumn, int p_iKey)
        {
            DataRow l_drRow = null;
            // The key is an integer, so the filter, such as "RuleKey = 7", needs no quoting.
            DataRow[] l_drRows = p_dtTable.Select(p_sKeyColumn + " = " + p_iKey);
            if (l_drRows.Length > NullDefault.IntDefault)
            {
                // Only the first match is returned if the key occurs more than once; with no match
                // the result stays null.
                l_drRow = l_drRows[0];
            }
            return l_drRow;
        }

        /// <summary>Distinct values of the column in the rows, as a one-column table named like the column wanted.</summary>
        public static DataTable Distinct(IEnumerable p_rows, string p_sColumn, string p_sAs)
        {
            DataTable l_dtValues = new DataTable();
            l_dtValues.Columns.Add(p_sAs, typeof(string));
            ArrayList l_alValues = new ArrayList();
            foreach (DataRow l_drRow in p_rows)
            {
                string l_strValue = Converter.CastToString(l_drRow[p_sColumn]);
                // ArrayList.Contains compares with string equality, so values differing only in
                // case are both kept.
                if (!l_alValues.Contains(l_strValue))
                {
                    l_alValues.Add(l_strValue);
                }
            }
            // Sorting uses the default comparer, so the output order does not follow the input row
            // order.
            l_alValues.Sort();
            foreach (string l_strValue in l_alValues)
            {
                l_dtValues.Rows.Add(l_strValue);
            }
            return l_dtValues;
        }

        public static DataTable Copy(DataRow[] p_drRows, DataTable p_dtSchema)
        {
            // Clone copies only the columns and constraints, giving an empty table with the
            // schema's shape.
            DataTable l_dtCopy = p_dtSchema.Clone();
            foreach (DataRow l_drRow in p_drRows)
            {
                // ImportRow copies each row's values into the new table, so the rows may come from
                // any table with matching columns.
                l_dtCopy.ImportRow(l_drRow);
            }
            return l_dtCopy;
        }

        /// <summary>Whether the product family is under the prefix ("a.b." or the family "a.b").</summary>
        public static bool Under(string p_sProductFamily, string p_sPrefix)
        {
            string l_strPrefix = p_sPrefix;
            if (!l_strPrefix.EndsWith("."))
            {
                // Appending the dot stops "a.b" from matching "a.bc"; with prefix "a.b", "a.b.c"
                // matches but the family "a.b" itself does not, since it lacks the trailing dot.
                l_strPrefix = l_strPrefix + ".";
            }
            // Ordinal comparison makes the test case-sensitive and independent of culture.
            return p_sProductFamily.StartsWith(l_strPrefix, StringComparison.Ordinal);
        }

        public static KeywordDataType DataTypeOf(object p_objValue)
        {
            KeywordDataType l_enmDataType;
            // The parse ignores case and also accepts numeric strings; any other text falls back
            // to NotSet.
            if (!Enum.TryParse(Converter.CastToString(p_objValue), true, out l_enmDataType))
            {
                l_enmDataType = KeywordDataType.NotSet;
            }
            return l_enmDataType;
        }
    }
}
