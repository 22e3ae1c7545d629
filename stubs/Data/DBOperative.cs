// Stand-in for the Welririx platform (not the real platform): query conditions on
// business-object fields, turned into a DataTable filter expression.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Welririx.Core.Data
{
    public enum ComparisonOperator
    {
        EQUALS,
        NOT_EQUAL,
        LIKE,
        IN
    }

    /// <summary>One condition: "Object.Field" compared with a value.</summary>
    public class IDOperativeByCommonID
    {
        public IDOperativeByCommonID(string productFamily, string field, ComparisonOperator comparison, object value)
        {
            ProductFamily = productFamily;
            Field = field;
            Comparison = comparison;
            Value = value;
        }

        public string ProductFamily { get; private set; }
        public string Field { get; private set; }
        public ComparisonOperator Comparison { get; private set; }
        public object Value { get; private set; }

        /// <summary>The column: the part of the field after the object name.</summary>
        public string Column
        {
            get { return Field.Substring(Field.LastIndexOf('.') + 1); }
        }

        private static string Literal(object value)
        {
            if (value is Enum) value = Convert.ToInt32(value);
            if (value is int || value is long || value is short || value is decimal || value is double)
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (value is bool) return (bool)value ? "true" : "false";
            return "'" + Converter.CastToString(value).Replace("'", "''") + "'";
        }

        public string ToFilter()
        {
            string column = "[" + Column + "]";
            switch (Comparison)
            {
                case ComparisonOperator.NOT_EQUAL: return column + " <> " + Literal(Value);
                case ComparisonOperator.LIKE:
                    string pattern = Converter.CastToString(Value).Replace("'", "''").Replace("[", "[[]").Replace("*", "[*]").Replace("%", "[%]");
                    return column + " LIKE '%" + pattern + "%'";
                case ComparisonOperator.IN:
                    var values = (Value as IEnumerable ?? new object[] { Value }).Cast<object>().Select(Literal).ToList();
                    return values.Count == 0 ? "1 = 0" : column + " IN (" + string.Join(", ", values.ToArray()) + ")";
                default: return column + " = " + Literal(Value);
            }
        }
    }

    /// <summary>Conditions that all have to hold.</summary>
    public class DBOperativeCollection : List<IDOperativeByCommonID>
    {
        public string ToFilter()
        {
            return string.Join(" AND ", this.Select(o => "(" + o.ToFilter() + ")").ToArray());
        }
    }
}
