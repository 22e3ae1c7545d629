using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Core.DataOutput
{
    /// <summary>
    /// A rule: a method of a business object that derived keywords call. Its own public
    /// methods are the common rules.
    /// </summary>
    public class KeywordRule : BusinessComponent, IKeywordRule
    {
        /// <summary>Result code of a rule whose parameters would share a display name.</summary>
        internal const long RuleAndParameterExist = 6928999;

        private RuleParameterCollection m_parameters = new RuleParameterCollection();

        public KeywordRule()
        {
            Clear();
        }

        private int m_key;

        /// <summary>The key; setting another one makes the rule unread.</summary>
        public int RuleKey
        {
            get { return m_key; }
            set
            {
                if (value != m_key) IsLoaded = false;
                m_key = value;
            }
        }

        public string Name { get; set; }
        public string Signature { get; set; }
        public string ProductFamily { get; set; }
        public string BusinessObject { get; set; }
        public string Category { get; set; }
        public KeywordDataType DataType { get; set; }
        public string Comments { get; set; }

        /// <summary>The method the rule calls.</summary>
        public string Method
        {
            get { return Name; }
        }

        /// <summary>The business object whose method the rule calls.</summary>
        public string InvokeMoniker
        {
            get { return ProductFamily + "." + BusinessObject; }
        }

        public IRuleParameterCollection RuleParameters
        {
            get { return m_parameters; }
        }

        /// <summary>The rules of derived keywords that call this rule.</summary>
        public IDerivedKeywordRuleCollection UsedByDerivedKeywords
        {
            get
            {
                var rules = new DerivedKeywordRuleCollection { Rule = RuleKey };
                if (RuleKey > 0) rules.Load();
                return rules;
            }
        }

        public override Result Clear()
        {
            RuleKey = 0;
            Name = "";
            Signature = "";
            ProductFamily = "";
            BusinessObject = "";
            Category = "";
            DataType = KeywordDataType.NotSet;
            Comments = "";
            m_parameters = new RuleParameterCollection();
            return base.Clear();
        }

        internal void Fill(DataRow p_row)
        {
            RuleKey = Converter.CastToInt(p_row["RuleKey"]);
            Name = Converter.CastToString(p_row["Name"]);
            Signature = Converter.CastToString(p_row["Signature"]);
            ProductFamily = Converter.CastToString(p_row["ProductFamily"]);
            BusinessObject = Converter.CastToString(p_row["BusinessObject"]);
            Category = Converter.CastToString(p_row["Category"]);
            DataType = (KeywordDataType)Converter.CastToInt(p_row["DataType"]);
            Comments = Converter.CastToString(p_row["Comments"]);
            m_parameters = new RuleParameterCollection { Rule = RuleKey };
            m_parameters.Load();
            IsLoaded = true;
        }

        internal static KeywordRule FromRow(DataRow p_row)
        {
            var rule = new KeywordRule();
            rule.Fill(p_row);
            return rule;
        }

        public override Result LoadByKey()
        {
            DataRow row = KeywordStore.Row(KeywordStore.Rules, "RuleKey", RuleKey);
            if (row == null) return NoDataFound("rule " + RuleKey);
            Fill(row);
            return Result.Success;
        }

        private void Write(DataRow p_row)
        {
            p_row["Name"] = Name ?? "";
            p_row["Signature"] = Signature ?? "";
            p_row["ProductFamily"] = ProductFamily ?? "";
            p_row["BusinessObject"] = BusinessObject ?? "";
            p_row["Category"] = Category ?? "";
            p_row["DataType"] = (int)DataType;
            p_row["Comments"] = Comments ?? "";
        }

        /// <summary>The signature of a method, as the import lists it: "Type Name( Type p1, Type p2 )".</summary>
        internal static string SignatureOf(string p_sDataType, string p_sName, IEnumerable<string> p_parameters)
        {
            return p_sDataType + " " + p_sName + "( " + string.Join(", ", p_parameters.ToArray()) + " )";
        }

        private static DataRow[] Existing(string p_sProductFamily, string p_sBusinessObject, string p_sSignature)
        {
            return KeywordStore.Rules.Select("ProductFamily = " + KeywordStore.Quote(p_sProductFamily) + " AND BusinessObject = "
                + KeywordStore.Quote(p_sBusinessObject) + " AND Signature = " + KeywordStore.Quote(p_sSignature));
        }

        /// <summary>Makes each method row (with its parameter rows, joined on gcKey) a rule; a signature is a rule of its object once.</summary>
        public Result CreateBOMethods(DataTable p_dtMethods, DataTable p_dtParameters, ref ArrayList p_alErrors)
        {
            p_alErrors = p_alErrors ?? new ArrayList();
            foreach (DataRow method in p_dtMethods.Rows)
            {
                DataRow[] parameters = p_dtParameters.Select("gcKey = " + Converter.CastToInt(method["gcKey"]), "gcParameterOrder");
                Clear();
                Name = Converter.CastToString(method["gcMethodName"]);
                DataType = KeywordStore.DataTypeOf(method["gcDataType"]);
                Category = Converter.CastToString(method["gcMethodCategory"]);
                Comments = Converter.CastToString(method["gcMethodComments"]);
                ProductFamily = Converter.CastToString(method["gcProductFamily"]);
                BusinessObject = Converter.CastToString(method["gcBusinessObject"]);
                Signature = SignatureOf(Converter.CastToString(method["gcDataType"]), Name,
                    parameters.Select(p => Converter.CastToString(p["gcDataType"]) + " " + Converter.CastToString(p["gcParameterName"])));
                foreach (DataRow parameter in parameters)
                    m_parameters.Add(new RuleParameter
                    {
                        DisplayName = Converter.CastToString(parameter["gcParameterName"]),
                        DataType = KeywordStore.DataTypeOf(parameter["gcDataType"]),
                        Order = Converter.CastToInt(parameter["gcParameterOrder"]),
                        Comments = Converter.CastToString(parameter["gcParameterComments"])
                    });
                Result created = CreateRule();
                if (!created.IsSuccess) p_alErrors.Add(created.Message);
            }
            Clear();
            return Result.Success;
        }

        /// <summary>Adds the rule and its parameters; refused when its object has the signature already.</summary>
        public Result CreateRule()
        {
            if (Existing(ProductFamily, BusinessObject, Signature).Length > 0)
                return new Result(this, RuleAndParameterExist, ResultSeverity.Error,
                    "The method " + Signature + " of " + InvokeMoniker + " is a rule already.");
            DataTable table = KeywordStore.Rules;
            RuleKey = DataStore.NewKey(table, "RuleKey");
            DataRow row = table.NewRow();
            row["RuleKey"] = RuleKey;
            Write(row);
            table.Rows.Add(row);
            foreach (RuleParameter parameter in m_parameters) parameter.Insert(RuleKey);
            DataStore.Save();
            IsLoaded = true;
            return Result.Success;
        }

        /// <summary>Stores the rule and its parameters, and drops the deleted parameters; two parameters may not share a display name.</summary>
        public Result ModifyRule(ArrayList p_alDeletedParameterKeys)
        {
            DataRow row = KeywordStore.Row(KeywordStore.Rules, "RuleKey", RuleKey);
            if (row == null) return new Result(this, 1, ResultSeverity.Error, "No rule " + RuleKey + " to modify.");
            List<string> names = m_parameters.Cast<IRuleParameter>().Select(p => (p.DisplayName ?? "").Trim().ToLowerInvariant()).ToList();
            if (names.Any(n => n.Length == 0) || names.Distinct().Count() < names.Count)
                return new Result(this, RuleAndParameterExist, ResultSeverity.Error, "The rule " + Name + " has that parameter already.");
            Write(row);
            foreach (object key in p_alDeletedParameterKeys ?? new ArrayList())
            {
                DataRow deleted = KeywordStore.Row(KeywordStore.RuleParameters, "RuleParameterKey", Converter.CastToInt(key));
                if (deleted != null) deleted.Delete();
            }
            foreach (RuleParameter parameter in m_parameters)
            {
                if (parameter.RuleParameterKey > 0) parameter.Update();
                else parameter.Insert(RuleKey);
            }
            DataStore.Save();
            return Result.Success;
        }

        /// <summary>Removes the rule and its parameters; refused while a derived keyword calls it.</summary>
        public Result RemoveRule()
        {
            DataRow row = KeywordStore.Row(KeywordStore.Rules, "RuleKey", RuleKey);
            if (row == null) return new Result(this, 1, ResultSeverity.Error, "No rule " + RuleKey + " to remove.");
            if (UsedByDerivedKeywords.Count > 0)
                return new Result(this, 1, ResultSeverity.Error, "The rule " + Signature + " is used by derived keywords.");
            foreach (DataRow parameter in KeywordStore.RuleParameters.Select("RuleKey = " + RuleKey)) parameter.Delete();
            row.Delete();
            DataStore.Save();
            return Clear();
        }

        #region Common rules

        /// <summary>Joins two texts into one.</summary>
        public string Concat(string first, string second)
        {
            return first + second;
        }

        /// <summary>The first characters of a text, as many as the length says.</summary>
        public string Left(string text, int length)
        {
            text = text ?? "";
            return text.Substring(0, Math.Max(0, Math.Min(length, text.Length)));
        }

        /// <summary>The text in capital letters.</summary>
        public string Upper(string text)
        {
            return (text ?? "").ToUpperInvariant();
        }

        /// <summary>The date moved on by a number of days.</summary>
        public DateTime AddDays(DateTime date, int days)
        {
            return date.AddDays(days);
        }

        #endregion
    }

    public class KeywordRuleCollection : BusinessComponentCollection<IKeywordRule>, IKeywordRuleCollection
    {
        /// <summary>The rules that are not common rules: the common rules are the methods of KeywordRule itself.</summary>
        private const string m_BORULESFilter = "NOT (ProductFamily = 'Welririx.Core.DataOutput' AND BusinessObject = 'KeywordRule')";

        /// <summary>The rule that Load reads.</summary>
        public int RuleKey { get; set; }

        private Result FillRows(IEnumerable<DataRow> p_rows)
        {
            return Fill(p_rows.Select(r => (IKeywordRule)KeywordRule.FromRow(r)));
        }

        public override Result Load()
        {
            return FillRows(KeywordStore.Rules.Select("RuleKey = " + RuleKey));
        }

        public override Result Load(DBOperativeCollection p_dbOperatives)
        {
            return FillRows(KeywordStore.Rules.Select(p_dbOperatives.ToFilter(), "Signature"));
        }

        public Result LoadAllRules()
        {
            return FillRows(KeywordStore.Rules.Select("", "Signature"));
        }

        public Result LoadRulesByProductFamily(string p_sProductFamily)
        {
            return FillRows(KeywordStore.Rules.Select("ProductFamily = " + KeywordStore.Quote(p_sProductFamily), "Signature"));
        }

        public Result LoadBORules(string p_sProductFamily, string p_sBusinessObject)
        {
            return FillRows(KeywordStore.Rules.Select("ProductFamily = " + KeywordStore.Quote(p_sProductFamily)
                + " AND BusinessObject = " + KeywordStore.Quote(p_sBusinessObject), "Signature"));
        }

        /// <summary>The rules that return the type and take the first-parameter type (0: any), in the category and with the name given (blank: any).</summary>
        public Result LoadRules(int p_iReturnType, int p_iFirstParameterType, string p_sCategory, string p_sName)
        {
            string filter = "1 = 1";
            if (p_iReturnType > 0) filter += " AND DataType = " + p_iReturnType;
            if (!string.IsNullOrEmpty((p_sCategory ?? "").Trim())) filter += " AND Category LIKE " + KeywordStore.Quote("%" + p_sCategory.Trim() + "%");
            if (!string.IsNullOrEmpty((p_sName ?? "").Trim())) filter += " AND Name LIKE " + KeywordStore.Quote("%" + p_sName.Trim() + "%");
            DataTable parameters = KeywordStore.RuleParameters;
            return FillRows(KeywordStore.Rules.Select(filter, "Signature").Where(r =>
            {
                DataRow first = parameters.Select("RuleKey = " + Converter.CastToInt(r["RuleKey"]), "Order").FirstOrDefault();
                return first != null && (p_iFirstParameterType <= 0 || Converter.CastToInt(first["DataType"]) == p_iFirstParameterType);
            }));
        }

        public Result LoadRuleCategories(string p_sProductFamily, string p_sBusinessObject, ref DataTable p_dtCategories)
        {
            p_dtCategories = KeywordStore.Distinct(KeywordStore.Rules.Select("ProductFamily = " + KeywordStore.Quote(p_sProductFamily)
                + " AND BusinessObject = " + KeywordStore.Quote(p_sBusinessObject)), "Category", "CATEGORY");
            return Result.Success;
        }

        /// <summary>The product families of rules under the prefix ("a." or the family "a.b").</summary>
        public Result LoadRuleNextLevelProductFamilies(string p_sProductFamily, ref DataTable p_dtProductFamilies)
        {
            p_dtProductFamilies = KeywordStore.Distinct(KeywordStore.Rules.Select(m_BORULESFilter).Where(r => KeywordStore.Under(Converter.CastToString(r["ProductFamily"]), p_sProductFamily)),
                "ProductFamily", "PRODUCTFAMILY");
            return Result.Success;
        }

        public Result LoadRuleObjects(string p_sProductFamily, ref DataTable p_dtBusinessObjects)
        {
            p_dtBusinessObjects = KeywordStore.Distinct(KeywordStore.Rules.Select(m_BORULESFilter).Where(r => Converter.CastToString(r["ProductFamily"]) == p_sProductFamily),
                "BusinessObject", "BUSINESSOBJECT");
            return Result.Success;
        }

        /// <summary>The rules whose signature holds the text.</summary>
        public Result SearchRule(string p_sText, out DataSet p_dsRules)
        {
            DataTable rules = KeywordStore.Rules;
            p_dsRules = new DataSet();
            p_dsRules.Tables.Add(KeywordStore.Copy(rules.Select("Signature LIKE " + KeywordStore.Quote("%" + (p_sText ?? "").Trim() + "%"), "Signature"), rules));
            return Result.Success;
        }
    }

    public class RuleParameter : BusinessComponent, IRuleParameter
    {
        private int m_ruleKey;
        private KeywordRule m_rule;

        public RuleParameter()
        {
            Clear();
        }

        private int m_key;

        /// <summary>The key; setting another one makes the parameter unread.</summary>
        public int RuleParameterKey
        {
            get { return m_key; }
            set
            {
                if (value != m_key) IsLoaded = false;
                m_key = value;
            }
        }

        public string DisplayName { get; set; }
        public KeywordDataType DataType { get; set; }
        public string DataTypeMoniker { get; set; }
        public int Order { get; set; }
        public string Comments { get; set; }

        /// <summary>The rule the parameter belongs to.</summary>
        public IKeywordRule Rule
        {
            get
            {
                if (m_rule == null)
                {
                    m_rule = new KeywordRule { RuleKey = m_ruleKey };
                    if (m_ruleKey > 0) m_rule.LoadByKey();
                }
                return m_rule;
            }
        }

        public override Result Clear()
        {
            RuleParameterKey = 0;
            m_ruleKey = 0;
            m_rule = null;
            DisplayName = "";
            DataType = KeywordDataType.NotSet;
            DataTypeMoniker = "";
            Order = 0;
            Comments = "";
            return base.Clear();
        }

        internal void Fill(DataRow p_row)
        {
            RuleParameterKey = Converter.CastToInt(p_row["RuleParameterKey"]);
            m_ruleKey = Converter.CastToInt(p_row["RuleKey"]);
            m_rule = null;
            DisplayName = Converter.CastToString(p_row["DisplayName"]);
            DataType = (KeywordDataType)Converter.CastToInt(p_row["DataType"]);
            DataTypeMoniker = Converter.CastToString(p_row["DataTypeMoniker"]);
            Order = Converter.CastToInt(p_row["Order"]);
            Comments = Converter.CastToString(p_row["Comments"]);
            IsLoaded = true;
        }

        public override Result LoadByKey()
        {
            DataRow row = KeywordStore.Row(KeywordStore.RuleParameters, "RuleParameterKey", RuleParameterKey);
            if (row == null) return NoDataFound("rule parameter " + RuleParameterKey);
            Fill(row);
            return Result.Success;
        }

        private void Write(DataRow p_row)
        {
            p_row["DisplayName"] = DisplayName ?? "";
            p_row["DataType"] = (int)DataType;
            p_row["DataTypeMoniker"] = DataTypeMoniker ?? "";
            p_row["Order"] = Order;
            p_row["Comments"] = Comments ?? "";
        }

        internal void Insert(int p_iRuleKey)
        {
            DataTable table = KeywordStore.RuleParameters;
            RuleParameterKey = DataStore.NewKey(table, "RuleParameterKey");
            m_ruleKey = p_iRuleKey;
            DataRow row = table.NewRow();
            row["RuleParameterKey"] = RuleParameterKey;
            row["RuleKey"] = p_iRuleKey;
            Write(row);
            table.Rows.Add(row);
        }

        internal void Update()
        {
            DataRow row = KeywordStore.Row(KeywordStore.RuleParameters, "RuleParameterKey", RuleParameterKey);
            if (row != null) Write(row);
        }
    }

    public class RuleParameterCollection : BusinessComponentCollection<IRuleParameter>, IRuleParameterCollection
    {
        /// <summary>The key of the rule whose parameters Load reads.</summary>
        public int Rule { get; set; }

        public override Result Load()
        {
            return Fill(KeywordStore.RuleParameters.Select("RuleKey = " + Rule, "Order").Select(r =>
            {
                var parameter = new RuleParameter();
                parameter.Fill(r);
                return (IRuleParameter)parameter;
            }));
        }

        public override Result Load(DBOperativeCollection p_dbOperatives)
        {
            return Fill(KeywordStore.RuleParameters.Select(p_dbOperatives.ToFilter(), "Order").Select(r =>
            {
                var parameter = new RuleParameter();
                parameter.Fill(r);
                return (IRuleParameter)parameter;
            }));
        }

        public Result Add(IRuleParameter p_objParameter)
        {
            m_items.Add(p_objParameter);
            return Result.Success;
        }
    }
}
