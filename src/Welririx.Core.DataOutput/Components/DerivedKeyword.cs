using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Core.DataOutput
{
    /// <summary>A derived keyword: its keyword, category, usage text and the chain of rules its value comes through.</summary>
    public class DerivedKeyword : BusinessComponent, IDerivedKeyword
    {
        /// <summary>Result code of a derived keyword whose name exists.</summary>
        internal const long NameExists = 6922998;

        private readonly KeywordSetup m_keyword = new KeywordSetup();
        private DerivedKeywordRuleCollection m_rules;

        public DerivedKeyword()
        {
            Clear();
        }

        public int DerivedKeywordKey { get; set; }
        public string Category { get; set; }
        public string Usage { get; set; }

        public IKeywordSetup Keyword
        {
            get { return m_keyword; }
        }

        /// <summary>The rules held: those loaded with the derived keyword, or those the applet put together.</summary>
        public IDerivedKeywordRuleCollection DerivedKeywordRules
        {
            get { return m_rules; }
        }

        public override Result Clear()
        {
            DerivedKeywordKey = 0;
            Category = "";
            Usage = "";
            m_keyword.Clear();
            m_rules = new DerivedKeywordRuleCollection(this);
            return base.Clear();
        }

        internal void Fill(DataRow p_row)
        {
            DerivedKeywordKey = Converter.CastToInt(p_row["DerivedKeywordKey"]);
            Category = Converter.CastToString(p_row["Category"]);
            Usage = Converter.CastToString(p_row["Usage"]);
            m_keyword.KeywordKey = Converter.CastToInt(p_row["KeywordKey"]);
            m_keyword.LoadByKey();
            m_rules = new DerivedKeywordRuleCollection(this);
            m_rules.LoadOf(DerivedKeywordKey);
            IsLoaded = true;
        }

        internal static DerivedKeyword FromRow(DataRow p_row)
        {
            var keyword = new DerivedKeyword();
            keyword.Fill(p_row);
            return keyword;
        }

        public override Result LoadByKey()
        {
            DataRow row = KeywordStore.Row(KeywordStore.DerivedKeywords, "DerivedKeywordKey", DerivedKeywordKey);
            if (row == null) return NoDataFound("derived keyword " + DerivedKeywordKey);
            Fill(row);
            return Result.Success;
        }

        /// <summary>Puts the rules in their order, reading them first when none are held.</summary>
        public Result LoadRulesInExecutionOrder()
        {
            if (m_rules.Count == 0 && DerivedKeywordKey > 0) m_rules.LoadOf(DerivedKeywordKey);
            m_rules.SortByOrder();
            return Result.Success;
        }

        private void WriteKeyword(string p_sName)
        {
            m_keyword.Name = p_sName;
            m_keyword.Type = KewordType.DerivedKeyword;
            m_keyword.DetailsKey = DerivedKeywordKey;
        }

        private void Write(DataRow p_row)
        {
            p_row["KeywordKey"] = m_keyword.KeywordKey;
            p_row["Category"] = Category ?? "";
            p_row["Usage"] = Usage ?? "";
        }

        /// <summary>Adds the derived keyword with its keyword and rules; refused when the name exists.</summary>
        public Result CreateDerivedKeyword(string p_sName)
        {
            BeginTransaction("CreateDerivedKeyword");
            WriteKeyword(p_sName);
            Result result = m_keyword.AddKeyword();
            if (!result.IsSuccess)
            {
                RollBackTransaction("CreateDerivedKeyword");
                return new Result(this, NameExists, ResultSeverity.Error, result.Message);
            }
            DataTable table = KeywordStore.DerivedKeywords;
            DerivedKeywordKey = DataStore.NewKey(table, "DerivedKeywordKey");
            DataRow row = table.NewRow();
            row["DerivedKeywordKey"] = DerivedKeywordKey;
            Write(row);
            table.Rows.Add(row);
            m_keyword.DetailsKey = DerivedKeywordKey;
            m_keyword.UpdateKeyword();
            foreach (DerivedKeywordRule rule in m_rules) rule.Store(DerivedKeywordKey);
            IsLoaded = true;
            return CommitTransaction("CreateDerivedKeyword");
        }

        /// <summary>Stores the keyword, category, usage and rules; drops the deleted rules; refused when the name is another keyword's.</summary>
        public Result ModifyDerivedKeyword(ArrayList p_alDeletedRules, ArrayList p_alEditedRules, string p_sName)
        {
            DataRow row = KeywordStore.Row(KeywordStore.DerivedKeywords, "DerivedKeywordKey", DerivedKeywordKey);
            if (row == null) return new Result(this, 1, ResultSeverity.Error, "No derived keyword " + DerivedKeywordKey + " to modify.");
            BeginTransaction("ModifyDerivedKeyword");
            WriteKeyword(p_sName);
            Result result = m_keyword.UpdateKeyword();
            if (!result.IsSuccess)
            {
                RollBackTransaction("ModifyDerivedKeyword");
                return new Result(this, NameExists, ResultSeverity.Error, result.Message);
            }
            Write(row);
            ArrayList l_alDeletedRules = p_alDeletedRules ?? new ArrayList();
            foreach (object key in l_alDeletedRules) DerivedKeywordRule.Delete(Converter.CastToInt(key));
            foreach (DerivedKeywordRule rule in m_rules)
            {
                if (!l_alDeletedRules.Contains(rule.DerivedKeywordRuleKey))
                {
                    rule.Store(DerivedKeywordKey);
                }
            }
            return CommitTransaction("ModifyDerivedKeyword");
        }

        /// <summary>Removes the derived keyword, its keyword and rules; refused while another derived keyword uses it.</summary>
        public Result RemoveDerivedKeyword()
        {
            DataRow row = KeywordStore.Row(KeywordStore.DerivedKeywords, "DerivedKeywordKey", DerivedKeywordKey);
            if (row == null) return new Result(this, 1, ResultSeverity.Error, "No derived keyword " + DerivedKeywordKey + " to remove.");
            if (m_keyword.UseAsDerivedKeywordParameter.Count > 0)
                return new Result(this, 1, ResultSeverity.Error, "The derived keyword " + m_keyword.Name + " is used by other derived keywords.");
            foreach (DataRow rule in KeywordStore.DerivedKeywordRules.Select("DerivedKeywordKey = " + DerivedKeywordKey))
                DerivedKeywordRule.Delete(Converter.CastToInt(rule["DerivedKeywordRuleKey"]));
            KeywordStore.Row(KeywordStore.DerivedKeywords, "DerivedKeywordKey", DerivedKeywordKey).Delete();
            DataStore.Save();
            m_keyword.Delete();
            return Clear();
        }
    }

    public class DerivedKeywordCollection : BusinessComponentCollection<IDerivedKeyword>, IDerivedKeywordCollection
    {
        private Result FillRows(IEnumerable<DataRow> p_rows)
        {
            return Fill(p_rows.Select(r => (IDerivedKeyword)DerivedKeyword.FromRow(r)).OrderBy(k => k.Keyword.Name));
        }

        public override Result Load(DBOperativeCollection p_dbOperatives)
        {
            return FillRows(KeywordStore.DerivedKeywords.Select(p_dbOperatives.ToFilter()));
        }

        /// <summary>The derived keywords of the category; no data found when it has none.</summary>
        public Result LoadDerivedKeywords(string p_sCategory)
        {
            Result result = FillRows(KeywordStore.DerivedKeywords.Select("Category = " + KeywordStore.Quote(p_sCategory)));
            return Count == 0 ? Result.NoDataFound(this, "No derived keywords in " + p_sCategory + ".") : result;
        }

        /// <summary>The categories of the derived keywords (column Category).</summary>
        public Result GetDerivedKeywordCategory(out DataSet p_dsCategories)
        {
            p_dsCategories = new DataSet();
            p_dsCategories.Tables.Add(KeywordStore.Distinct(KeywordStore.DerivedKeywords.Select("Category <> ''"), "Category", "Category"));
            return Result.Success;
        }
    }

    /// <summary>One rule of a derived keyword's chain, with the values of the rule's parameters.</summary>
    public class DerivedKeywordRule : BusinessComponent, IDerivedKeywordRule
    {
        private DerivedKeyword m_derivedKeyword;
        private KeywordRule m_rule;
        private DerivedKeywordRuleParameterValueCollection m_values;

        public DerivedKeywordRule()
        {
            Clear();
        }

        public int DerivedKeywordRuleKey { get; set; }
        public int Order { get; set; }
        public string Signature { get; set; }
        public string Usage { get; set; }

        public IDerivedKeyword DerivedKeyword
        {
            get { return m_derivedKeyword; }
        }

        /// <summary>The rule called, read when its key is set.</summary>
        public IKeywordRule Rule
        {
            get
            {
                if (m_rule.RuleKey > 0 && !m_rule.IsLoaded) m_rule.LoadByKey();
                return m_rule;
            }
        }

        public IDerivedKeywordRuleParameterValueCollection DerivedKeywordRuleParameterValues
        {
            get { return m_values; }
        }

        internal void BelongTo(DerivedKeyword p_keyword)
        {
            m_derivedKeyword = p_keyword;
        }

        public override Result Clear()
        {
            DerivedKeywordRuleKey = 0;
            Order = 0;
            Signature = "";
            Usage = "";
            m_derivedKeyword = new DerivedKeyword();
            m_rule = new KeywordRule();
            m_values = new DerivedKeywordRuleParameterValueCollection();
            return base.Clear();
        }

        internal void Fill(DataRow p_row, DerivedKeyword p_owner)
        {
            DerivedKeywordRuleKey = Converter.CastToInt(p_row["DerivedKeywordRuleKey"]);
            Order = Converter.CastToInt(p_row["Order"]);
            Signature = Converter.CastToString(p_row["Signature"]);
            Usage = Converter.CastToString(p_row["Usage"]);
            m_rule = new KeywordRule { RuleKey = Converter.CastToInt(p_row["RuleKey"]) };
            if (p_owner != null) m_derivedKeyword = p_owner;
            else
            {
                m_derivedKeyword = new DerivedKeyword { DerivedKeywordKey = Converter.CastToInt(p_row["DerivedKeywordKey"]) };
                m_derivedKeyword.LoadByKey();
            }
            m_values = new DerivedKeywordRuleParameterValueCollection();
            m_values.LoadOf(DerivedKeywordRuleKey);
            IsLoaded = true;
        }

        /// <summary>Loads the derived keyword whose key is set; without one, the rule by its key.</summary>
        public override Result LoadByKey()
        {
            if (m_derivedKeyword.DerivedKeywordKey > 0)
            {
                Result result = m_derivedKeyword.LoadByKey();
                IsLoaded = m_derivedKeyword.IsLoaded;
                return result;
            }
            DataRow row = KeywordStore.Row(KeywordStore.DerivedKeywordRules, "DerivedKeywordRuleKey", DerivedKeywordRuleKey);
            if (row == null) return NoDataFound("derived keyword rule " + DerivedKeywordRuleKey);
            Fill(row, null);
            return Result.Success;
        }

        /// <summary>Puts the parameter values in the order of their parameters, reading them first when none are held.</summary>
        public Result LoadParametersInOrder()
        {
            if (m_values.Count == 0 && DerivedKeywordRuleKey > 0) m_values.LoadOf(DerivedKeywordRuleKey);
            m_values.SortByOrder();
            return Result.Success;
        }

        /// <summary>Writes the rule (added, or updated when it has a key) and its parameter values.</summary>
        internal void Store(int p_iDerivedKeywordKey)
        {
            DataTable table = KeywordStore.DerivedKeywordRules;
            DataRow row = DerivedKeywordRuleKey > 0 ? KeywordStore.Row(table, "DerivedKeywordRuleKey", DerivedKeywordRuleKey) : null;
            if (row == null)
            {
                DerivedKeywordRuleKey = DataStore.NewKey(table, "DerivedKeywordRuleKey");
                row = table.NewRow();
                row["DerivedKeywordRuleKey"] = DerivedKeywordRuleKey;
                table.Rows.Add(row);
            }
            row["DerivedKeywordKey"] = p_iDerivedKeywordKey;
            row["RuleKey"] = m_rule.RuleKey;
            row["Order"] = Order;
            row["Signature"] = Signature ?? "";
            row["Usage"] = Usage ?? "";
            foreach (DataRow value in KeywordStore.ParameterValues.Select("DerivedKeywordRuleKey = " + DerivedKeywordRuleKey)) value.Delete();
            foreach (DerivedKeywordRuleParameterValue value in m_values) value.Insert(DerivedKeywordRuleKey);
            DataStore.Save();
        }

        internal static void Delete(int p_iDerivedKeywordRuleKey)
        {
            foreach (DataRow value in KeywordStore.ParameterValues.Select("DerivedKeywordRuleKey = " + p_iDerivedKeywordRuleKey)) value.Delete();
            DataRow row = KeywordStore.Row(KeywordStore.DerivedKeywordRules, "DerivedKeywordRuleKey", p_iDerivedKeywordRuleKey);
            if (row != null) row.Delete();
            DataStore.Save();
        }
    }

    public class DerivedKeywordRuleCollection : BusinessComponentCollection<IDerivedKeywordRule>, IDerivedKeywordRuleCollection
    {
        private readonly DerivedKeyword m_owner;

        public DerivedKeywordRuleCollection()
        {
        }

        internal DerivedKeywordRuleCollection(DerivedKeyword p_owner)
        {
            m_owner = p_owner;
        }

        /// <summary>The key of the rule whose uses Load reads.</summary>
        public int Rule { get; set; }

        private Result FillRows(IEnumerable<DataRow> p_rows)
        {
            return Fill(p_rows.Select(r =>
            {
                var rule = new DerivedKeywordRule();
                rule.Fill(r, m_owner);
                return (IDerivedKeywordRule)rule;
            }));
        }

        public override Result Load()
        {
            return FillRows(KeywordStore.DerivedKeywordRules.Select("RuleKey = " + Rule, "DerivedKeywordKey, Order"));
        }

        public override Result Load(DBOperativeCollection p_dbOperatives)
        {
            return FillRows(KeywordStore.DerivedKeywordRules.Select(p_dbOperatives.ToFilter(), "DerivedKeywordKey, Order"));
        }

        internal void LoadOf(int p_iDerivedKeywordKey)
        {
            FillRows(KeywordStore.DerivedKeywordRules.Select("DerivedKeywordKey = " + p_iDerivedKeywordKey, "Order"));
        }

        /// <summary>The rules that have the keyword as the value of a parameter.</summary>
        internal void LoadUsingKeyword(int p_iKeywordKey)
        {
            var keys = new HashSet<int>(KeywordStore.ParameterValues.Select("BaseKeywordKey = " + p_iKeywordKey)
                .Select(v => Converter.CastToInt(v["DerivedKeywordRuleKey"])));
            FillRows(KeywordStore.DerivedKeywordRules.Select("", "DerivedKeywordKey, Order")
                .Where(r => keys.Contains(Converter.CastToInt(r["DerivedKeywordRuleKey"]))));
        }

        internal void SortByOrder()
        {
            m_items.Sort((a, b) => a.Order.CompareTo(b.Order));
        }

        public Result Add(IDerivedKeywordRule p_objRule)
        {
            var rule = p_objRule as DerivedKeywordRule;
            if (rule != null && m_owner != null) rule.BelongTo(m_owner);
            m_items.Add(p_objRule);
            return Result.Success;
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return m_items; }
        }

        void ICollection.CopyTo(System.Array p_array, int p_iIndex)
        {
            ((ICollection)m_items).CopyTo(p_array, p_iIndex);
        }
    }

    /// <summary>The value of one parameter of a derived keyword's rule; a keyword's name as the value makes it the base keyword.</summary>
    public class DerivedKeywordRuleParameterValue : BusinessComponent, IDerivedKeywordRuleParameterValue
    {
        private DerivedKeywordRule m_rule;
        private RuleParameter m_parameter;
        private KeywordSetup m_baseKeyword;

        public DerivedKeywordRuleParameterValue()
        {
            Clear();
        }

        public int DERIVEDKEYWORDRULEPARAMETEKey { get; set; }
        public string Value { get; set; }

        public IDerivedKeywordRule DerivedKeywordRule
        {
            get { return m_rule; }
        }

        /// <summary>The parameter, read when its key is set.</summary>
        public IRuleParameter RuleParameter
        {
            get
            {
                if (m_parameter.RuleParameterKey > 0 && !m_parameter.IsLoaded) m_parameter.LoadByKey();
                return m_parameter;
            }
        }

        public IKeywordSetup BaseKeyword
        {
            get { return m_baseKeyword; }
            set { m_baseKeyword = value as KeywordSetup ?? new KeywordSetup { KeywordKey = value == null ? 0 : value.KeywordKey }; }
        }

        /// <summary>The base keyword as read for its key.</summary>
        public IKeywordSetup BaseKeywordInterface
        {
            get
            {
                if (m_baseKeyword.KeywordKey > 0 && !m_baseKeyword.IsLoaded) m_baseKeyword.LoadByKey();
                return m_baseKeyword;
            }
        }

        public override Result Clear()
        {
            DERIVEDKEYWORDRULEPARAMETEKey = 0;
            Value = "";
            m_rule = new DerivedKeywordRule();
            m_parameter = new RuleParameter();
            m_baseKeyword = new KeywordSetup();
            return base.Clear();
        }

        internal void Fill(DataRow p_row)
        {
            DERIVEDKEYWORDRULEPARAMETEKey = Converter.CastToInt(p_row["ParameterValueKey"]);
            Value = Converter.CastToString(p_row["Value"]);
            m_parameter = new RuleParameter { RuleParameterKey = Converter.CastToInt(p_row["RuleParameterKey"]) };
            m_baseKeyword = new KeywordSetup { KeywordKey = Converter.CastToInt(p_row["BaseKeywordKey"]) };
            if (m_baseKeyword.KeywordKey > 0) m_baseKeyword.LoadByKey();
            IsLoaded = true;
        }

        public override Result LoadByKey()
        {
            DataRow row = KeywordStore.Row(KeywordStore.ParameterValues, "ParameterValueKey", DERIVEDKEYWORDRULEPARAMETEKey);
            if (row == null) return NoDataFound("parameter value " + DERIVEDKEYWORDRULEPARAMETEKey);
            Fill(row);
            return Result.Success;
        }

        internal void Insert(int p_iDerivedKeywordRuleKey)
        {
            DataTable table = KeywordStore.ParameterValues;
            DERIVEDKEYWORDRULEPARAMETEKey = DataStore.NewKey(table, "ParameterValueKey");
            DataRow row = table.NewRow();
            row["ParameterValueKey"] = DERIVEDKEYWORDRULEPARAMETEKey;
            row["DerivedKeywordRuleKey"] = p_iDerivedKeywordRuleKey;
            row["RuleParameterKey"] = m_parameter.RuleParameterKey;
            row["Value"] = Value ?? "";
            row["BaseKeywordKey"] = m_baseKeyword.KeywordKey;
            table.Rows.Add(row);
        }
    }

    public class DerivedKeywordRuleParameterValueCollection : BusinessComponentCollection<IDerivedKeywordRuleParameterValue>, IDerivedKeywordRuleParameterValueCollection
    {
        private Result FillRows(IEnumerable<DataRow> p_rows)
        {
            return Fill(p_rows.Select(r =>
            {
                var value = new DerivedKeywordRuleParameterValue();
                value.Fill(r);
                return (IDerivedKeywordRuleParameterValue)value;
            }));
        }

        public override Result Load(DBOperativeCollection p_dbOperatives)
        {
            return FillRows(KeywordStore.ParameterValues.Select(p_dbOperatives.ToFilter()));
        }

        internal void LoadOf(int p_iDerivedKeywordRuleKey)
        {
            FillRows(KeywordStore.ParameterValues.Select("DerivedKeywordRuleKey = " + p_iDerivedKeywordRuleKey));
            SortByOrder();
        }

        internal void SortByOrder()
        {
            m_items.Sort((a, b) => a.RuleParameter.Order.CompareTo(b.RuleParameter.Order));
        }

        public Result Add(IDerivedKeywordRuleParameterValue p_objValue)
        {
            m_items.Add(p_objValue);
            return Result.Success;
        }
    }
}
