/*
 * Keeps derived keywords in the keyword store as a tree of rows: a derived keyword row points at a
 * keyword row and owns an ordered chain of rule rows, and each rule row owns parameter value rows
 * that may name a base keyword. Loading walks down the tree, so one LoadByKey on a derived keyword
 * fills its keyword, then its rules, then each rule's parameter values. Writing follows the same
 * path inside a transaction: the keyword is added or updated first, because its name check decides
 * whether anything else is written, then the derived keyword row, then each rule through Store,
 * which replaces that rule's value rows. Removal is refused while any rule holds this keyword as a
 * base keyword, and value rows are always deleted before the rule rows they point to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Core.DataOutput
{
    /// <summary>A derived keyword: its keyword, category, usage text and the chain of rules its value comes through.</summary>
    public class DerivedKeyword : BusinessComponent, IDerivedKeyword
    {
        /// <summary>Result code of a derived keyword whose name exists.</summary>
        internal const long NameExists = 6922998;

        /// <summary>
        /// Readonly, so Clear and Fill reset or reload this same object instead of replacing it,
        /// and a caller holding Keyword keeps seeing current values.
        /// </summary>
        private readonly KeywordSetup m_keyword = new KeywordSetup();
        /// <summary>
        /// Rebuilt by Clear and Fill with this object as owner, so rules added through
        /// DerivedKeywordRules are attached to this derived keyword.
        /// </summary>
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
            Result l_result = Result.Success;
            DerivedKeywordKey = NullDefault.IntDefault;
            Category = NullDefault.StringDefault;
            Usage = NullDefault.StringDefault;
            m_keyword.Clear();
            // A fresh owned collection drops any rules held for a previous derived keyword; Clear
            // changes only memory, not the store.
            m_rules = new DerivedKeywordRuleCollection(this);
            l_result += base.Clear();
            return l_result;
        }

        internal void Fill(DataRow p_drRow)
        {
            DerivedKeywordKey = Converter.CastToInt(p_drRow["DerivedKeywordKey"]);
            Category = Converter.CastToString(p_drRow["Category"]);
            Usage = Converter.CastToString(p_drRow["Usage"]);
            // Setting the key clears the keyword's IsLoaded when the key changes, and LoadByKey
            // then reads the keyword row; its result is not kept here.
            m_keyword.KeywordKey = Converter.CastToInt(p_drRow["KeywordKey"]);
            m_keyword.LoadByKey();
            // Rules are read with this object as owner, so each loaded rule shares this instance
            // instead of loading its own copy of the derived keyword.
            m_rules = new DerivedKeywordRuleCollection(this);
            m_rules.LoadOf(DerivedKeywordKey);
            IsLoaded = true;
        }

        internal static DerivedKeyword FromRow(DataRow p_drRow)
        {
            DerivedKeyword l_objKeyword = new DerivedKeyword();
            l_objKeyword.Fill(p_drRow);
            return l_objKeyword;
        }

        public override Result LoadByKey()
        {
            Result l_result = Result.Success;
            // On a miss the object keeps its current values and only the returned result reports
            // NoDataFound.
            DataRow l_drRow = KeywordStore.Row(KeywordStore.DerivedKeywords, "DerivedKeywordKey", DerivedKeywordKey);
            if (l_drRow != null)
            {
                Fill(l_drRow);
            }
            else
            {
                l_result += NoDataFound("derived keyword " + DerivedKeywordKey);
            }
            return l_result;
        }

        /// <summary>Puts the rules in their order, reading them first when none are held.</summary>
        public Result LoadRulesInExecutionOrder()
        {
            Result l_result = Result.Success;
            // Reads the store only when nothing is held and a stored key exists, so rules the
            // applet put together in memory are sorted without being replaced.
            if (m_rules.Count == NullDefault.IntDefault && DerivedKeywordKey > NullDefault.IntDefault)
            {
                m_rules.LoadOf(DerivedKeywordKey);
            }
            // Sorts on each rule's Order, for example rules with orders 3, 1, 2 come out as 1, 2,
            // 3.
            m_rules.SortByOrder();
            return l_result;
        }

        private void WriteKeyword(string p_sName)
        {
            m_keyword.Name = p_sName;
            m_keyword.Type = KewordType.DerivedKeyword;
            // This is the current DerivedKeywordKey; for a new derived keyword it is still the
            // cleared key, which CreateDerivedKeyword corrects once the new key exists.
            m_keyword.DetailsKey = DerivedKeywordKey;
        }

        private void Write(DataRow p_drRow)
        {
            // Only the keyword link, category and usage are written; the key column is set by
            // CreateDerivedKeyword for new rows and left as it is on modify.
            p_drRow["KeywordKey"] = m_keyword.KeywordKey;
            p_drRow["Category"] = Converter.CastToString(Category);
            p_drRow["Usage"] = Converter.CastToString(Usage);
        }

        /// <summary>Adds the derived keyword with its keyword and rules; refused when the name exists.</summary>
        public Result CreateDerivedKeyword(string p_sName)
        {
            Result l_result = Result.Success;
            // The transaction spans the keyword row, the derived keyword row and every rule and
            // value row, so a refused keyword rolls back what was begun here.
            BeginTransaction("CreateDerivedKeyword");
            WriteKeyword(p_sName);
            // AddKeyword fails on an empty or taken name, and that outcome decides the whole
            // create.
            Result l_resKeyword = m_keyword.AddKeyword();
            if (l_resKeyword.IsSuccess)
            {
                DataTable l_dtDerivedKeywords = KeywordStore.DerivedKeywords;
                DerivedKeywordKey = DataStore.NewKey(l_dtDerivedKeywords, "DerivedKeywordKey");
                DataRow l_drRow = l_dtDerivedKeywords.NewRow();
                l_drRow["DerivedKeywordKey"] = DerivedKeywordKey;
                Write(l_drRow);
                l_dtDerivedKeywords.Rows.Add(l_drRow);
                // Second write of DetailsKey: WriteKeyword ran before the key existed, so the
                // keyword row saved by AddKeyword holds the old key; for example a new key of 12
                // reaches the keyword row only through this UpdateKeyword.
                m_keyword.DetailsKey = DerivedKeywordKey;
                l_result += m_keyword.UpdateKeyword();
                // Each held rule is written under the new key; Store gives rules without a stored
                // row a new rule key and rewrites their parameter values.
                foreach (DerivedKeywordRule l_objRule in m_rules)
                {
                    l_objRule.Store(DerivedKeywordKey);
                }
                IsLoaded = true;
                l_result += CommitTransaction("CreateDerivedKeyword");
            }
            else
            {
                RollBackTransaction("CreateDerivedKeyword");
                // Any failure of AddKeyword is reported under NameExists, carrying the keyword's
                // own message.
                l_result += new Result(this, NameExists, ResultSeverity.Error, l_resKeyword.Message);
            }
            return l_result;
        }

        /// <summary>Stores the keyword, category, usage and rules; drops the deleted rules; refused when the name is another keyword's.</summary>
        public Result ModifyDerivedKeyword(ArrayList p_alDeletedRules, ArrayList p_alEditedRules, string p_sName)
        {
            Result l_result = Result.Success;
            // No transaction is begun when the row is missing; the else branch only returns an
            // error.
            DataRow l_drRow = KeywordStore.Row(KeywordStore.DerivedKeywords, "DerivedKeywordKey", DerivedKeywordKey);
            if (l_drRow != null)
            {
                BeginTransaction("ModifyDerivedKeyword");
                WriteKeyword(p_sName);
                // UpdateKeyword checks the name only against other keywords, so keeping the
                // current name passes.
                Result l_resKeyword = m_keyword.UpdateKeyword();
                if (l_resKeyword.IsSuccess)
                {
                    ArrayList l_alDeletedRules = new ArrayList();
                    // A null list is treated as no deletions.
                    if (p_alDeletedRules != null)
                    {
                        l_alDeletedRules = p_alDeletedRules;
                    }
                    Write(l_drRow);
                    // Deletions run first; each key is converted to int and its value rows and
                    // rule row removed.
                    foreach (object l_objKey in l_alDeletedRules)
                    {
                        DerivedKeywordRule.Delete(Converter.CastToInt(l_objKey));
                    }
                    foreach (DerivedKeywordRule l_objRule in m_rules)
                    {
                        // Held rules that were just deleted are skipped; Store would otherwise
                        // find no row and add them back under a new key.
                        if (!l_alDeletedRules.Contains(l_objRule.DerivedKeywordRuleKey))
                        {
                            l_objRule.Store(DerivedKeywordKey);
                        }
                    }
                    l_result += CommitTransaction("ModifyDerivedKeyword");
                }
                else
                {
                    RollBackTransaction("ModifyDerivedKeyword");
                    l_result += new Result(this, NameExists, ResultSeverity.Error, l_resKeyword.Message);
                }
            }
            else
            {
                l_result += new Result(this, 1, ResultSeverity.Error, "No derived keyword " + DerivedKeywordKey + " to modify.");
            }
            return l_result;
        }

        /// <summary>Removes the derived keyword, its keyword and rules; refused while another derived keyword uses it.</summary>
        public Result RemoveDerivedKeyword()
        {
            Result l_result = Result.Success;
            DataRow l_drRow = KeywordStore.Row(KeywordStore.DerivedKeywords, "DerivedKeywordKey", DerivedKeywordKey);
            if (l_drRow == null)
            {
                l_result += new Result(this, 1, ResultSeverity.Error, "No derived keyword " + DerivedKeywordKey + " to remove.");
            }
            else if (m_keyword.UseAsDerivedKeywordParameter.Count > NullDefault.IntDefault)
            {
                // Any rule holding this keyword as a base keyword blocks the removal, and nothing
                // is deleted.
                l_result += new Result(this, 1, ResultSeverity.Error, "The derived keyword " + m_keyword.Name + " is used by other derived keywords.");
            }
            else
            {
                // Rule rows are selected straight from the store, not from m_rules, so rules never
                // loaded into this object are removed too.
                foreach (DataRow l_drRule in KeywordStore.DerivedKeywordRules.Select("DerivedKeywordKey = " + DerivedKeywordKey))
                {
                    DerivedKeywordRule.Delete(Converter.CastToInt(l_drRule["DerivedKeywordRuleKey"]));
                }
                l_drRow.Delete();
                DataStore.Save();
                // Keyword.Delete runs its own usage check on the keyword key before removing the
                // keyword row.
                m_keyword.Delete();
                // Clear leaves the object with the cleared key and an empty rule collection.
                l_result += Clear();
            }
            return l_result;
        }
    }

    /// <summary>
    /// Holds derived keywords read fully through DerivedKeyword.FromRow, each with its keyword and
    /// rules.
    /// </summary>
    public class DerivedKeywordCollection : BusinessComponentCollection<IDerivedKeyword>, IDerivedKeywordCollection
    {
        /// <summary>The derived keywords of the rows, in the order of their names.</summary>
        private Result FillRows(DataRow[] p_drRows)
        {
            Result l_result = Result.Success;
            string[] l_arrNames = new string[p_drRows.Length];
            IDerivedKeyword[] l_arrKeywords = new IDerivedKeyword[p_drRows.Length];
            for (int i = 0; i < p_drRows.Length; i++)
            {
                l_arrKeywords[i] = DerivedKeyword.FromRow(p_drRows[i]);
                l_arrNames[i] = l_arrKeywords[i].Keyword.Name;
            }
            // Names act as sort keys and reorder the keyword array in step; for example keywords
            // named Net and Gross come out Gross, Net.
            Array.Sort(l_arrNames, l_arrKeywords);
            l_result += Fill(l_arrKeywords);
            return l_result;
        }

        public override Result Load(DBOperativeCollection p_dbOperatives)
        {
            Result l_result = Result.Success;
            l_result += FillRows(KeywordStore.DerivedKeywords.Select(p_dbOperatives.ToFilter()));
            return l_result;
        }

        /// <summary>The derived keywords of the category; no data found when it has none.</summary>
        public Result LoadDerivedKeywords(string p_sCategory)
        {
            Result l_result = Result.Success;
            // The category goes through KeywordStore.Quote before joining the filter text.
            l_result += FillRows(KeywordStore.DerivedKeywords.Select("Category = " + KeywordStore.Quote(p_sCategory)));
            if (Count == NullDefault.IntDefault)
            {
                l_result += Result.NoDataFound(this, "No derived keywords in " + p_sCategory + ".");
            }
            return l_result;
        }

        /// <summary>The categories of the derived keywords (column Category).</summary>
        public Result GetDerivedKeywordCategory(out DataSet p_dsCategories)
        {
            Result l_result = Result.Success;
            p_dsCategories = new DataSet();
            // Rows with an empty Category are skipped, and Distinct yields one Category column
            // placed as the only table of a new DataSet.
            p_dsCategories.Tables.Add(KeywordStore.Distinct(KeywordStore.DerivedKeywords.Select("Category <> ''"), "Category", "Category"));
            return l_result;
        }
    }

    /// <summary>One rule of a derived keyword's chain, with the values of the rule's parameters.</summary>
    public class DerivedKeywordRule : BusinessComponent, IDerivedKeywordRule
    {
        /// <summary>
        /// Clear sets a fresh unsaved owner; Fill and BelongTo replace it with the real one.
        /// </summary>
        private DerivedKeyword m_derivedKeyword;
        /// <summary>
        /// Fill sets only the rule's key; the Rule property loads it on first read.
        /// </summary>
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
                // Loads once, and only when a key is set; an unkeyed rule is returned as cleared.
                if (m_rule.RuleKey > NullDefault.IntDefault && !m_rule.IsLoaded)
                {
                    m_rule.LoadByKey();
                }
                return m_rule;
            }
        }

        public IDerivedKeywordRuleParameterValueCollection DerivedKeywordRuleParameterValues
        {
            get { return m_values; }
        }

        /// <summary>
        /// Called by DerivedKeywordRuleCollection.Add when that collection has an owner.
        /// </summary>
        internal void BelongTo(DerivedKeyword p_objKeyword)
        {
            m_derivedKeyword = p_objKeyword;
        }

        public override Result Clear()
        {
            Result l_result = Result.Success;
            DerivedKeywordRuleKey = NullDefault.IntDefault;
            Order = NullDefault.IntDefault;
            Signature = NullDefault.StringDefault;
            Usage = NullDefault.StringDefault;
            m_derivedKeyword = new DerivedKeyword();
            m_rule = new KeywordRule();
            m_values = new DerivedKeywordRuleParameterValueCollection();
            l_result += base.Clear();
            return l_result;
        }

        internal void Fill(DataRow p_drRow, DerivedKeyword p_objOwner)
        {
            DerivedKeywordRuleKey = Converter.CastToInt(p_drRow["DerivedKeywordRuleKey"]);
            Order = Converter.CastToInt(p_drRow["Order"]);
            Signature = Converter.CastToString(p_drRow["Signature"]);
            Usage = Converter.CastToString(p_drRow["Usage"]);
            m_rule = new KeywordRule();
            m_rule.RuleKey = Converter.CastToInt(p_drRow["RuleKey"]);
            // With an owner given, the rule shares it; this is how DerivedKeyword.Fill avoids
            // reloading itself for each rule.
            if (p_objOwner != null)
            {
                m_derivedKeyword = p_objOwner;
            }
            else
            {
                // Without an owner, the row's derived keyword is loaded, which also reads all of
                // its rules as separate objects.
                m_derivedKeyword = new DerivedKeyword();
                m_derivedKeyword.DerivedKeywordKey = Converter.CastToInt(p_drRow["DerivedKeywordKey"]);
                m_derivedKeyword.LoadByKey();
            }
            m_values = new DerivedKeywordRuleParameterValueCollection();
            // LoadOf also sorts the values by their parameters' order.
            m_values.LoadOf(DerivedKeywordRuleKey);
            IsLoaded = true;
        }

        /// <summary>Loads the derived keyword whose key is set; without one, the rule by its key.</summary>
        public override Result LoadByKey()
        {
            Result l_result = Result.Success;
            // With an owner key set, the owner is reloaded instead of this rule's row, and
            // IsLoaded follows the owner; this rule's own fields are not read.
            if (m_derivedKeyword.DerivedKeywordKey > NullDefault.IntDefault)
            {
                l_result += m_derivedKeyword.LoadByKey();
                IsLoaded = m_derivedKeyword.IsLoaded;
            }
            else
            {
                DataRow l_drRow = KeywordStore.Row(KeywordStore.DerivedKeywordRules, "DerivedKeywordRuleKey", DerivedKeywordRuleKey);
                if (l_drRow != null)
                {
                    Fill(l_drRow, null);
                }
                else
                {
                    l_result += NoDataFound("derived keyword rule " + DerivedKeywordRuleKey);
                }
            }
            return l_result;
        }

        /// <summary>Puts the parameter values in the order of their parameters, reading them first when none are held.</summary>
        public Result LoadParametersInOrder()
        {
            Result l_result = Result.Success;
            // Reads from the store only when nothing is held and the rule has a stored key, so
            // values set in memory are kept.
            if (m_values.Count == NullDefault.IntDefault && DerivedKeywordRuleKey > NullDefault.IntDefault)
            {
                m_values.LoadOf(DerivedKeywordRuleKey);
            }
            m_values.SortByOrder();
            return l_result;
        }

        /// <summary>Writes the rule (added, or updated when it has a key) and its parameter values.</summary>
        internal void Store(int p_iDerivedKeywordKey)
        {
            DataTable l_dtRules = KeywordStore.DerivedKeywordRules;
            DataRow l_drRow = null;
            // A rule counts as stored only when its key is set and its row still exists; otherwise
            // it gets a new key and row.
            if (DerivedKeywordRuleKey > NullDefault.IntDefault)
            {
                l_drRow = KeywordStore.Row(l_dtRules, "DerivedKeywordRuleKey", DerivedKeywordRuleKey);
            }
            if (l_drRow == null)
            {
                DerivedKeywordRuleKey = DataStore.NewKey(l_dtRules, "DerivedKeywordRuleKey");
                l_drRow = l_dtRules.NewRow();
                l_drRow["DerivedKeywordRuleKey"] = DerivedKeywordRuleKey;
                l_dtRules.Rows.Add(l_drRow);
            }
            // Every column is rewritten, so the row takes the passed derived keyword key even if
            // it held another.
            l_drRow["DerivedKeywordKey"] = p_iDerivedKeywordKey;
            l_drRow["RuleKey"] = m_rule.RuleKey;
            l_drRow["Order"] = Order;
            l_drRow["Signature"] = Converter.CastToString(Signature);
            l_drRow["Usage"] = Converter.CastToString(Usage);
            // The rule's value rows are deleted and the held values inserted afresh, each under a
            // new value key, so the store ends up with exactly the values held.
            foreach (DataRow l_drValue in KeywordStore.ParameterValues.Select("DerivedKeywordRuleKey = " + DerivedKeywordRuleKey))
            {
                l_drValue.Delete();
            }
            foreach (DerivedKeywordRuleParameterValue l_objValue in m_values)
            {
                l_objValue.Insert(DerivedKeywordRuleKey);
            }
            // One Save covers the rule row and all value rows, since Insert does not save.
            DataStore.Save();
        }

        internal static void Delete(int p_iDerivedKeywordRuleKey)
        {
            // Value rows go before the rule row they point to; a missing rule row is skipped and
            // Save runs in either case.
            foreach (DataRow l_drValue in KeywordStore.ParameterValues.Select("DerivedKeywordRuleKey = " + p_iDerivedKeywordRuleKey))
            {
                l_drValue.Delete();
            }
            DataRow l_drRow = KeywordStore.Row(KeywordStore.DerivedKeywordRules, "DerivedKeywordRuleKey", p_iDerivedKeywordRuleKey);
            if (l_drRow != null)
            {
                l_drRow.Delete();
            }
            DataStore.Save();
        }
    }

    public class DerivedKeywordRuleCollection : BusinessComponentCollection<IDerivedKeywordRule>, IDerivedKeywordRuleCollection
    {
        /// <summary>
        /// Set only through the internal constructor; with the public one it stays null, and loaded
        /// rules then read their own owner from the row.
        /// </summary>
        private readonly DerivedKeyword m_owner;

        public DerivedKeywordRuleCollection()
        {
        }

        internal DerivedKeywordRuleCollection(DerivedKeyword p_objOwner)
        {
            m_owner = p_objOwner;
        }

        /// <summary>The key of the rule whose uses Load reads.</summary>
        public int Rule { get; set; }

        private Result FillRows(IEnumerable p_rows)
        {
            Result l_result = Result.Success;
            List<IDerivedKeywordRule> l_lstRules = new List<IDerivedKeywordRule>();
            foreach (DataRow l_drRow in p_rows)
            {
                DerivedKeywordRule l_objRule = new DerivedKeywordRule();
                // Passing m_owner makes loaded rules share it; a null owner makes each rule load
                // its derived keyword.
                l_objRule.Fill(l_drRow, m_owner);
                l_lstRules.Add(l_objRule);
            }
            l_result += Fill(l_lstRules);
            return l_result;
        }

        public override Result Load()
        {
            Result l_result = Result.Success;
            // Reads every use of the rule whose key is in Rule, grouped by derived keyword and in
            // chain order.
            l_result += FillRows(KeywordStore.DerivedKeywordRules.Select("RuleKey = " + Rule, "DerivedKeywordKey, Order"));
            return l_result;
        }

        public override Result Load(DBOperativeCollection p_dbOperatives)
        {
            Result l_result = Result.Success;
            l_result += FillRows(KeywordStore.DerivedKeywordRules.Select(p_dbOperatives.ToFilter(), "DerivedKeywordKey, Order"));
            return l_result;
        }

        internal void LoadOf(int p_iDerivedKeywordKey)
        {
            FillRows(KeywordStore.DerivedKeywordRules.Select("DerivedKeywordKey = " + p_iDerivedKeywordKey, "Order"));
        }

        /// <summary>The rules that have the keyword as the value of a parameter.</summary>
        internal void LoadUsingKeyword(int p_iKeywordKey)
        {
            // Collects the keys of rules having a parameter value whose base keyword is the given
            // one.
            ArrayList l_alRuleKeys = new ArrayList();
            foreach (DataRow l_drValue in KeywordStore.ParameterValues.Select("BaseKeywordKey = " + p_iKeywordKey))
            {
                l_alRuleKeys.Add(Converter.CastToInt(l_drValue["DerivedKeywordRuleKey"]));
            }
            ArrayList l_alRules = new ArrayList();
            // Scanning rule rows in DerivedKeywordKey then Order keeps that order in the result,
            // and a rule with several matching values appears once.
            foreach (DataRow l_drRule in KeywordStore.DerivedKeywordRules.Select(NullDefault.StringDefault, "DerivedKeywordKey, Order"))
            {
                if (l_alRuleKeys.Contains(Converter.CastToInt(l_drRule["DerivedKeywordRuleKey"])))
                {
                    l_alRules.Add(l_drRule);
                }
            }
            FillRows(l_alRules);
        }

        internal void SortByOrder()
        {
            // Orders act as sort keys for the rule array, which then replaces the items; for
            // example orders 2, 1 swap the two rules.
            int[] l_arrOrders = new int[m_items.Count];
            IDerivedKeywordRule[] l_arrRules = m_items.ToArray();
            for (int i = 0; i < l_arrRules.Length; i++)
            {
                l_arrOrders[i] = l_arrRules[i].Order;
            }
            Array.Sort(l_arrOrders, l_arrRules);
            m_items.Clear();
            m_items.AddRange(l_arrRules);
        }

        public Result Add(IDerivedKeywordRule p_objRule)
        {
            Result l_result = Result.Success;
            DerivedKeywordRule l_objRule = p_objRule as DerivedKeywordRule;
            // Rules are attached only when the item is a DerivedKeywordRule and the collection has
            // an owner; any other item is added as given.
            if (l_objRule != null && m_owner != null)
            {
                l_objRule.BelongTo(m_owner);
            }
            m_items.Add(p_objRule);
            return l_result;
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the inner list, so callers locking SyncRoot lock that list.
        /// </summary>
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
        /// <summary>
        /// Fill sets only its key; the DerivedKeywordRule property loads it on first read.
        /// </summary>
        private DerivedKeywordRule m_rule;
        private RuleParameter m_parameter;
        /// <summary>
        /// Loaded by Fill when its key is set; BaseKeyword returns it without loading.
        /// </summary>
        private KeywordSetup m_baseKeyword;

        public DerivedKeywordRuleParameterValue()
        {
            Clear();
        }

        /// <summary>
        /// Stored in the ParameterValueKey column.
        /// </summary>
        public int DERIVEDKEYWORDRULEPARAMETEKey { get; set; }
        public string Value { get; set; }

        /// <summary>The rule the value belongs to, read when its key is set.</summary>
        public IDerivedKeywordRule DerivedKeywordRule
        {
            get
            {
                // Loads once, and only when a key is set.
                if (m_rule.DerivedKeywordRuleKey > NullDefault.IntDefault && !m_rule.IsLoaded)
                {
                    m_rule.LoadByKey();
                }
                return m_rule;
            }
        }

        /// <summary>The parameter, read when its key is set.</summary>
        public IRuleParameter RuleParameter
        {
            get
            {
                // Loads once, and only when a key is set; SortByOrder relies on this to read each
                // parameter's Order.
                if (m_parameter.RuleParameterKey > NullDefault.IntDefault && !m_parameter.IsLoaded)
                {
                    m_parameter.LoadByKey();
                }
                return m_parameter;
            }
        }

        public IKeywordSetup BaseKeyword
        {
            get { return m_baseKeyword; }
            set
            {
                // A KeywordSetup is held as given; any other implementation is replaced by a new
                // KeywordSetup with only its key copied, and null gives a cleared keyword.
                KeywordSetup l_objKeyword = value as KeywordSetup;
                if (l_objKeyword == null)
                {
                    l_objKeyword = new KeywordSetup();
                    if (value != null)
                    {
                        l_objKeyword.KeywordKey = value.KeywordKey;
                    }
                }
                m_baseKeyword = l_objKeyword;
            }
        }

        /// <summary>The base keyword as read for its key.</summary>
        public IKeywordSetup BaseKeywordInterface
        {
            get
            {
                // Loads once, and only when a key is set; an unkeyed base keyword is returned as
                // cleared.
                if (m_baseKeyword.KeywordKey > NullDefault.IntDefault && !m_baseKeyword.IsLoaded)
                {
                    m_baseKeyword.LoadByKey();
                }
                return m_baseKeyword;
            }
        }

        public override Result Clear()
        {
            Result l_result = Result.Success;
            DERIVEDKEYWORDRULEPARAMETEKey = NullDefault.IntDefault;
            Value = NullDefault.StringDefault;
            // Fresh unkeyed objects, so the properties never return null.
            m_rule = new DerivedKeywordRule();
            m_parameter = new RuleParameter();
            m_baseKeyword = new KeywordSetup();
            l_result += base.Clear();
            return l_result;
        }

        internal void Fill(DataRow p_drRow)
        {
            DERIVEDKEYWORDRULEPARAMETEKey = Converter.CastToInt(p_drRow["ParameterValueKey"]);
            Value = Converter.CastToString(p_drRow["Value"]);
            m_rule = new DerivedKeywordRule();
            m_rule.DerivedKeywordRuleKey = Converter.CastToInt(p_drRow["DerivedKeywordRuleKey"]);
            m_parameter = new RuleParameter();
            m_parameter.RuleParameterKey = Converter.CastToInt(p_drRow["RuleParameterKey"]);
            m_baseKeyword = new KeywordSetup();
            m_baseKeyword.KeywordKey = Converter.CastToInt(p_drRow["BaseKeywordKey"]);
            // The base keyword is read at once, while rule and parameter wait for their
            // properties.
            if (m_baseKeyword.KeywordKey > NullDefault.IntDefault)
            {
                m_baseKeyword.LoadByKey();
            }
            IsLoaded = true;
        }

        public override Result LoadByKey()
        {
            Result l_result = Result.Success;
            DataRow l_drRow = KeywordStore.Row(KeywordStore.ParameterValues, "ParameterValueKey", DERIVEDKEYWORDRULEPARAMETEKey);
            if (l_drRow != null)
            {
                Fill(l_drRow);
            }
            else
            {
                l_result += NoDataFound("parameter value " + DERIVEDKEYWORDRULEPARAMETEKey);
            }
            return l_result;
        }

        internal void Insert(int p_iDerivedKeywordRuleKey)
        {
            DataTable l_dtValues = KeywordStore.ParameterValues;
            // Always a new key, so every Store of a rule renumbers its values.
            DERIVEDKEYWORDRULEPARAMETEKey = DataStore.NewKey(l_dtValues, "ParameterValueKey");
            DataRow l_drRow = l_dtValues.NewRow();
            l_drRow["ParameterValueKey"] = DERIVEDKEYWORDRULEPARAMETEKey;
            l_drRow["DerivedKeywordRuleKey"] = p_iDerivedKeywordRuleKey;
            l_drRow["RuleParameterKey"] = m_parameter.RuleParameterKey;
            l_drRow["Value"] = Converter.CastToString(Value);
            // The base keyword's key is written whether or not one is set.
            l_drRow["BaseKeywordKey"] = m_baseKeyword.KeywordKey;
            l_dtValues.Rows.Add(l_drRow);
        }
    }

    public class DerivedKeywordRuleParameterValueCollection : BusinessComponentCollection<IDerivedKeywordRuleParameterValue>, IDerivedKeywordRuleParameterValueCollection
    {
        private Result FillRows(DataRow[] p_drRows)
        {
            Result l_result = Result.Success;
            List<IDerivedKeywordRuleParameterValue> l_lstValues = new List<IDerivedKeywordRuleParameterValue>();
            foreach (DataRow l_drRow in p_drRows)
            {
                DerivedKeywordRuleParameterValue l_objValue = new DerivedKeywordRuleParameterValue();
                l_objValue.Fill(l_drRow);
                l_lstValues.Add(l_objValue);
            }
            l_result += Fill(l_lstValues);
            return l_result;
        }

        public override Result Load(DBOperativeCollection p_dbOperatives)
        {
            Result l_result = Result.Success;
            l_result += FillRows(KeywordStore.ParameterValues.Select(p_dbOperatives.ToFilter()));
            return l_result;
        }

        internal void LoadOf(int p_iDerivedKeywordRuleKey)
        {
            // Values come out sorted by their parameters' order right after reading.
            FillRows(KeywordStore.ParameterValues.Select("DerivedKeywordRuleKey = " + p_iDerivedKeywordRuleKey));
            SortByOrder();
        }

        internal void SortByOrder()
        {
            int[] l_arrOrders = new int[m_items.Count];
            IDerivedKeywordRuleParameterValue[] l_arrValues = m_items.ToArray();
            for (int i = 0; i < l_arrValues.Length; i++)
            {
                // Reading RuleParameter loads each parameter on first access; for example
                // parameter orders 2, 1 swap the two values.
                l_arrOrders[i] = l_arrValues[i].RuleParameter.Order;
            }
            Array.Sort(l_arrOrders, l_arrValues);
            m_items.Clear();
            m_items.AddRange(l_arrValues);
        }

        public Result Add(IDerivedKeywordRuleParameterValue p_objValue)
        {
            Result l_result = Result.Success;
            // Unlike the rule collection, nothing is attached to the value added.
            m_items.Add(p_objValue);
            return l_result;
        }
    }
}
