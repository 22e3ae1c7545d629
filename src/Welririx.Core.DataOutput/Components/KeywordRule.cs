/*
 * Manages rules as rows of KeywordStore.Rules, with their parameters as rows of
 * KeywordStore.RuleParameters linked by RuleKey. Filling a rule always reloads its parameter
 * collection, sorted by Order, so loading a rule brings its parameters with it. Create, modify and
 * remove change the rows in memory and then call DataStore.Save once per rule. CreateBOMethods
 * reuses one instance for every imported method, clearing it between rows. KeywordRuleCollection
 * selects rule rows by key, family, object, type or text. Two of its queries leave out the rules
 * stored under this class, which are the public methods in its Common rules region.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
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

        /// <summary>
        /// Clear and Fill replace this collection instead of emptying it, so a reference taken from
        /// RuleParameters before those calls keeps the old parameters.
        /// </summary>
        private RuleParameterCollection m_parameters = new RuleParameterCollection();

        public KeywordRule()
        {
            Clear();
        }

        /// <summary>
        /// Backing field of RuleKey, so the setter can compare the old and new key.
        /// </summary>
        private int m_key;

        /// <summary>The key; setting another one makes the rule unread.</summary>
        public int RuleKey
        {
            get { return m_key; }
            set
            {
                // Only a real change marks the rule unread. Fill sets the key first and IsLoaded
                // last, so a filled rule ends up read.
                if (value != m_key)
                {
                    IsLoaded = false;
                }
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
            // Example: ProductFamily "A.B" with BusinessObject "Pricing" gives "A.B.Pricing".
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
                // A new collection is built and read on every access, so two reads can differ if
                // rows change in between. The collection is loaded only when the key is above the
                // int default.
                DerivedKeywordRuleCollection l_objRules = new DerivedKeywordRuleCollection();
                l_objRules.Rule = RuleKey;
                if (RuleKey > NullDefault.IntDefault)
                {
                    l_objRules.Load();
                }
                return l_objRules;
            }
        }

        public override Result Clear()
        {
            Result l_result = Result.Success;
            RuleKey = NullDefault.IntDefault;
            Name = NullDefault.StringDefault;
            Signature = NullDefault.StringDefault;
            ProductFamily = NullDefault.StringDefault;
            BusinessObject = NullDefault.StringDefault;
            Category = NullDefault.StringDefault;
            DataType = KeywordDataType.NotSet;
            Comments = NullDefault.StringDefault;
            // A new, empty parameter collection replaces the old one.
            m_parameters = new RuleParameterCollection();
            l_result += base.Clear();
            return l_result;
        }

        /// <summary>
        /// Besides copying the columns, this reads the rule's parameters, so every rule a
        /// collection loads also reads KeywordStore.RuleParameters.
        /// </summary>
        internal void Fill(DataRow p_drRow)
        {
            RuleKey = Converter.CastToInt(p_drRow["RuleKey"]);
            Name = Converter.CastToString(p_drRow["Name"]);
            Signature = Converter.CastToString(p_drRow["Signature"]);
            ProductFamily = Converter.CastToString(p_drRow["ProductFamily"]);
            BusinessObject = Converter.CastToString(p_drRow["BusinessObject"]);
            Category = Converter.CastToString(p_drRow["Category"]);
            DataType = (KeywordDataType)Converter.CastToInt(p_drRow["DataType"]);
            Comments = Converter.CastToString(p_drRow["Comments"]);
            m_parameters = new RuleParameterCollection();
            // The parameter collection must get the key before Load, because its Load selects by
            // Rule.
            m_parameters.Rule = RuleKey;
            m_parameters.Load();
            IsLoaded = true;
        }

        internal static KeywordRule FromRow(DataRow p_drRow)
        {
            KeywordRule l_objRule = new KeywordRule();
            l_objRule.Fill(p_drRow);
            return l_objRule;
        }

        public override Result LoadByKey()
        {
            Result l_result = Result.Success;
            DataRow l_drRow = KeywordStore.Row(KeywordStore.Rules, "RuleKey", RuleKey);
            if (l_drRow != null)
            {
                Fill(l_drRow);
            }
            else
            {
                l_result += NoDataFound("rule " + RuleKey);
            }
            return l_result;
        }

        /// <summary>
        /// The key column is left alone: CreateRule sets it on new rows, and existing rows keep
        /// theirs.
        /// </summary>
        private void Write(DataRow p_drRow)
        {
            p_drRow["Name"] = Converter.CastToString(Name);
            p_drRow["Signature"] = Converter.CastToString(Signature);
            p_drRow["ProductFamily"] = Converter.CastToString(ProductFamily);
            p_drRow["BusinessObject"] = Converter.CastToString(BusinessObject);
            p_drRow["Category"] = Converter.CastToString(Category);
            p_drRow["DataType"] = (int)DataType;
            p_drRow["Comments"] = Converter.CastToString(Comments);
        }

        /// <summary>The signature of a method, as the import lists it: "Type Name( Type p1, Type p2 )".</summary>
        internal static string SignatureOf(string p_sDataType, string p_sName, ArrayList p_alParameters)
        {
            // Example: "string", "Left" and the parameters "string text" and "int length" give
            // "string Left( string text, int length )". With no parameters the result is "string
            // Left(  )", with two spaces inside the parentheses.
            return p_sDataType + " " + p_sName + "( " + string.Join(", ", (string[])p_alParameters.ToArray(typeof(string))) + " )";
        }

        private static DataRow[] Existing(string p_sProductFamily, string p_sBusinessObject, string p_sSignature)
        {
            // Uses exact matches on all three columns, with each value passed through
            // KeywordStore.Quote.
            return KeywordStore.Rules.Select("ProductFamily = " + KeywordStore.Quote(p_sProductFamily) + " AND BusinessObject = "
                + KeywordStore.Quote(p_sBusinessObject) + " AND Signature = " + KeywordStore.Quote(p_sSignature));
        }

        /// <summary>Makes each method row (with its parameter rows, joined on gcKey) a rule; a signature is a rule of its object once.</summary>
        public Result CreateBOMethods(DataTable p_dtMethods, DataTable p_dtParameters, ref ArrayList p_alErrors)
        {
            Result l_result = Result.Success;
            // Because the list is passed by ref, a null list is replaced and the caller sees the
            // new one.
            if (p_alErrors == null)
            {
                p_alErrors = new ArrayList();
            }
            foreach (DataRow l_drMethod in p_dtMethods.Rows)
            {
                // Parameter rows are tied to their method through gcKey and taken in
                // gcParameterOrder, so the signature lists them in that order.
                DataRow[] l_drParameters = p_dtParameters.Select("gcKey = " + Converter.CastToInt(l_drMethod["gcKey"]), "gcParameterOrder");
                // Clear empties the fields and gives a new parameter collection, so nothing from
                // the previous method carries over.
                Clear();
                Name = Converter.CastToString(l_drMethod["gcMethodName"]);
                // DataType is converted through KeywordStore.DataTypeOf, while the signature below
                // is built from the raw gcDataType text.
                DataType = KeywordStore.DataTypeOf(l_drMethod["gcDataType"]);
                Category = Converter.CastToString(l_drMethod["gcMethodCategory"]);
                Comments = Converter.CastToString(l_drMethod["gcMethodComments"]);
                ProductFamily = Converter.CastToString(l_drMethod["gcProductFamily"]);
                BusinessObject = Converter.CastToString(l_drMethod["gcBusinessObject"]);
                ArrayList l_alParameters = new ArrayList();
                foreach (DataRow l_drParameter in l_drParameters)
                {
                    // Each entry is "type name", for example "int length", and is later joined
                    // into the signature.
                    l_alParameters.Add(Converter.CastToString(l_drParameter["gcDataType"]) + " " + Converter.CastToString(l_drParameter["gcParameterName"]));
                    RuleParameter l_objParameter = new RuleParameter();
                    l_objParameter.DisplayName = Converter.CastToString(l_drParameter["gcParameterName"]);
                    l_objParameter.DataType = KeywordStore.DataTypeOf(l_drParameter["gcDataType"]);
                    l_objParameter.Order = Converter.CastToInt(l_drParameter["gcParameterOrder"]);
                    l_objParameter.Comments = Converter.CastToString(l_drParameter["gcParameterComments"]);
                    m_parameters.Add(l_objParameter);
                }
                Signature = SignatureOf(Converter.CastToString(l_drMethod["gcDataType"]), Name, l_alParameters);
                // A refused method, such as a duplicate signature, adds only its message to the
                // errors list. The loop goes on, and l_result stays a success.
                Result l_resCreated = CreateRule();
                if (!l_resCreated.IsSuccess)
                {
                    p_alErrors.Add(l_resCreated.Message);
                }
            }
            // The final Clear leaves the instance empty, so it does not keep the last imported
            // rule's key.
            Clear();
            return l_result;
        }

        /// <summary>Adds the rule and its parameters; refused when its object has the signature already.</summary>
        public Result CreateRule()
        {
            Result l_result = Result.Success;
            // A rule is refused when its object already has a rule with the same signature. Two
            // objects may still share a signature.
            if (Existing(ProductFamily, BusinessObject, Signature).Length > NullDefault.IntDefault)
            {
                l_result += new Result(this, RuleAndParameterExist, ResultSeverity.Error,
                    "The method " + Signature + " of " + InvokeMoniker + " is a rule already.");
            }
            else
            {
                DataTable l_dtRules = KeywordStore.Rules;
                // The rule key is assigned before the parameters are inserted, because each
                // parameter row stores it.
                RuleKey = DataStore.NewKey(l_dtRules, "RuleKey");
                DataRow l_drRow = l_dtRules.NewRow();
                l_drRow["RuleKey"] = RuleKey;
                Write(l_drRow);
                l_dtRules.Rows.Add(l_drRow);
                foreach (RuleParameter l_objParameter in m_parameters)
                {
                    // Insert only adds rows to the table; the single Save below stores the rule
                    // and its parameters together.
                    l_objParameter.Insert(RuleKey);
                }
                DataStore.Save();
                IsLoaded = true;
            }
            return l_result;
        }

        /// <summary>Stores the rule and its parameters, and drops the deleted parameters; two parameters may not share a display name.</summary>
        public Result ModifyRule(ArrayList p_alDeletedParameterKeys)
        {
            Result l_result = Result.Success;
            DataRow l_drRow = KeywordStore.Row(KeywordStore.Rules, "RuleKey", RuleKey);
            bool l_bValidNames = true;
            ArrayList l_alNames = new ArrayList();
            // Names are compared trimmed and in lower case, so "Amount" and " amount " count as
            // the same name. A blank name also fails the check.
            foreach (IRuleParameter l_objParameter in m_parameters)
            {
                string l_strName = Converter.CastToString(l_objParameter.DisplayName).Trim().ToLowerInvariant();
                if (l_strName == NullDefault.StringDefault || l_alNames.Contains(l_strName))
                {
                    l_bValidNames = false;
                }
                l_alNames.Add(l_strName);
            }
            // A missing rule is reported before a bad name, and nothing is written in either case.
            if (l_drRow == null)
            {
                l_result += new Result(this, 1, ResultSeverity.Error, "No rule " + RuleKey + " to modify.");
            }
            else if (!l_bValidNames)
            {
                l_result += new Result(this, RuleAndParameterExist, ResultSeverity.Error, "The rule " + Name + " has that parameter already.");
            }
            else
            {
                Write(l_drRow);
                if (p_alDeletedParameterKeys != null)
                {
                    // Keys with no matching row are skipped.
                    foreach (object l_objKey in p_alDeletedParameterKeys)
                    {
                        DataRow l_drDeleted = KeywordStore.Row(KeywordStore.RuleParameters, "RuleParameterKey", Converter.CastToInt(l_objKey));
                        if (l_drDeleted != null)
                        {
                            l_drDeleted.Delete();
                        }
                    }
                }
                foreach (RuleParameter l_objParameter in m_parameters)
                {
                    // A key above the int default means the parameter already has a row, which
                    // gets updated. Any other parameter is inserted under this rule.
                    if (l_objParameter.RuleParameterKey > NullDefault.IntDefault)
                    {
                        l_objParameter.Update();
                    }
                    else
                    {
                        l_objParameter.Insert(RuleKey);
                    }
                }
                DataStore.Save();
            }
            return l_result;
        }

        /// <summary>Removes the rule and its parameters; refused while a derived keyword calls it.</summary>
        public Result RemoveRule()
        {
            Result l_result = Result.Success;
            DataRow l_drRow = KeywordStore.Row(KeywordStore.Rules, "RuleKey", RuleKey);
            if (l_drRow == null)
            {
                l_result += new Result(this, 1, ResultSeverity.Error, "No rule " + RuleKey + " to remove.");
            }
            else if (UsedByDerivedKeywords.Count > NullDefault.IntDefault)
            {
                l_result += new Result(this, 1, ResultSeverity.Error, "The rule " + Signature + " is used by derived keywords.");
            }
            else
            {
                // The parameter rows are deleted before the rule row, and one Save stores both.
                foreach (DataRow l_drParameter in KeywordStore.RuleParameters.Select("RuleKey = " + RuleKey))
                {
                    l_drParameter.Delete();
                }
                l_drRow.Delete();
                DataStore.Save();
                // After removal the instance is cleared, which also resets RuleKey.
                l_result += Clear();
            }
            return l_result;
        }

        #region Common rules

        /// <summary>Joins two texts into one.</summary>
        public string Concat(string first, string second)
        {
            // String concatenation treats a null argument as an empty string.
            return first + second;
        }

        /// <summary>The first characters of a text, as many as the length says.</summary>
        public string Left(string text, int length)
        {
            string l_strText = Converter.CastToString(text);
            // The length is clamped between 0 and the text length. Example with "Hello": 3 gives
            // "Hel", 10 gives "Hello", and -2 gives "".
            return l_strText.Substring(0, Math.Max(0, Math.Min(length, l_strText.Length)));
        }

        /// <summary>The text in capital letters.</summary>
        public string Upper(string text)
        {
            // Uses the invariant culture, so the result does not depend on the current culture.
            return Converter.CastToString(text).ToUpperInvariant();
        }

        /// <summary>The date moved on by a number of days.</summary>
        public DateTime AddDays(DateTime date, int days)
        {
            // A negative number of days moves the date back. DateTime.AddDays throws when the
            // result falls outside the DateTime range.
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

        private Result FillRows(IEnumerable p_rows)
        {
            Result l_result = Result.Success;
            List<IKeywordRule> l_lstRules = new List<IKeywordRule>();
            foreach (DataRow l_drRow in p_rows)
            {
                // FromRow fills each rule, so its parameters are read too.
                l_lstRules.Add(KeywordRule.FromRow(l_drRow));
            }
            l_result += Fill(l_lstRules);
            return l_result;
        }

        public override Result Load()
        {
            Result l_result = Result.Success;
            // Selects by key alone, giving one rule or none.
            l_result += FillRows(KeywordStore.Rules.Select("RuleKey = " + RuleKey));
            return l_result;
        }

        public override Result Load(DBOperativeCollection p_dbOperatives)
        {
            Result l_result = Result.Success;
            l_result += FillRows(KeywordStore.Rules.Select(p_dbOperatives.ToFilter(), "Signature"));
            return l_result;
        }

        public Result LoadAllRules()
        {
            Result l_result = Result.Success;
            l_result += FillRows(KeywordStore.Rules.Select(NullDefault.StringDefault, "Signature"));
            return l_result;
        }

        public Result LoadRulesByProductFamily(string p_sProductFamily)
        {
            Result l_result = Result.Success;
            l_result += FillRows(KeywordStore.Rules.Select("ProductFamily = " + KeywordStore.Quote(p_sProductFamily), "Signature"));
            return l_result;
        }

        public Result LoadBORules(string p_sProductFamily, string p_sBusinessObject)
        {
            Result l_result = Result.Success;
            l_result += FillRows(KeywordStore.Rules.Select("ProductFamily = " + KeywordStore.Quote(p_sProductFamily)
                + " AND BusinessObject = " + KeywordStore.Quote(p_sBusinessObject), "Signature"));
            return l_result;
        }

        /// <summary>The rules that return the type and take the first-parameter type (0: any), in the category and with the name given (blank: any).</summary>
        public Result LoadRules(int p_iReturnType, int p_iFirstParameterType, string p_sCategory, string p_sName)
        {
            Result l_result = Result.Success;
            // The filter starts from an always-true term, so each optional part can be appended
            // with AND.
            string l_strFilter = "1 = 1";
            string l_strCategory = Converter.CastToString(p_sCategory).Trim();
            string l_strName = Converter.CastToString(p_sName).Trim();
            // A return type at or below the int default adds no type condition.
            if (p_iReturnType > NullDefault.IntDefault)
            {
                l_strFilter += " AND DataType = " + p_iReturnType;
            }
            if (l_strCategory != NullDefault.StringDefault)
            {
                // Category and name are matched as trimmed substrings through LIKE, for example
                // "Date" matches any category containing "Date".
                l_strFilter += " AND Category LIKE " + KeywordStore.Quote("%" + l_strCategory + "%");
            }
            if (l_strName != NullDefault.StringDefault)
            {
                l_strFilter += " AND Name LIKE " + KeywordStore.Quote("%" + l_strName + "%");
            }
            DataTable l_dtParameters = KeywordStore.RuleParameters;
            ArrayList l_alRules = new ArrayList();
            foreach (DataRow l_drRule in KeywordStore.Rules.Select(l_strFilter, "Signature"))
            {
                // The rule's parameters are sorted by Order, so index 0 is the first parameter.
                DataRow[] l_drParameters = l_dtParameters.Select("RuleKey = " + Converter.CastToInt(l_drRule["RuleKey"]), "Order");
                if (l_drParameters.Length > NullDefault.IntDefault)
                {
                    // A first-parameter type at or below the int default accepts any type.
                    // Otherwise the first parameter's DataType must match exactly.
                    if (p_iFirstParameterType <= NullDefault.IntDefault || Converter.CastToInt(l_drParameters[0]["DataType"]) == p_iFirstParameterType)
                    {
                        l_alRules.Add(l_drRule);
                    }
                }
            }
            l_result += FillRows(l_alRules);
            return l_result;
        }

        public Result LoadRuleCategories(string p_sProductFamily, string p_sBusinessObject, ref DataTable p_dtCategories)
        {
            Result l_result = Result.Success;
            // Passes the Category column of the object's rules to KeywordStore.Distinct, which
            // builds the table under the name CATEGORY.
            p_dtCategories = KeywordStore.Distinct(KeywordStore.Rules.Select("ProductFamily = " + KeywordStore.Quote(p_sProductFamily)
                + " AND BusinessObject = " + KeywordStore.Quote(p_sBusinessObject)), "Category", "CATEGORY");
            return l_result;
        }

        /// <summary>The product families of rules under the prefix ("a." or the family "a.b").</summary>
        public Result LoadRuleNextLevelProductFamilies(string p_sProductFamily, ref DataTable p_dtProductFamilies)
        {
            Result l_result = Result.Success;
            ArrayList l_alRules = new ArrayList();
            foreach (DataRow l_drRule in KeywordStore.Rules.Select(m_BORULESFilter))
            {
                // KeywordStore.Under decides which families count as under the given prefix.
                if (KeywordStore.Under(Converter.CastToString(l_drRule["ProductFamily"]), p_sProductFamily))
                {
                    l_alRules.Add(l_drRule);
                }
            }
            p_dtProductFamilies = KeywordStore.Distinct(l_alRules, "ProductFamily", "PRODUCTFAMILY");
            return l_result;
        }

        public Result LoadRuleObjects(string p_sProductFamily, ref DataTable p_dtBusinessObjects)
        {
            Result l_result = Result.Success;
            ArrayList l_alRules = new ArrayList();
            foreach (DataRow l_drRule in KeywordStore.Rules.Select(m_BORULESFilter))
            {
                // Compares the family by exact, case-sensitive string equality.
                if (Converter.CastToString(l_drRule["ProductFamily"]) == p_sProductFamily)
                {
                    l_alRules.Add(l_drRule);
                }
            }
            p_dtBusinessObjects = KeywordStore.Distinct(l_alRules, "BusinessObject", "BUSINESSOBJECT");
            return l_result;
        }

        /// <summary>The rules whose signature holds the text.</summary>
        public Result SearchRule(string p_sText, out DataSet p_dsRules)
        {
            Result l_result = Result.Success;
            DataTable l_dtRules = KeywordStore.Rules;
            p_dsRules = new DataSet();
            // The text is trimmed and matched anywhere in the signature. The matching rows are
            // copied into a new DataSet through KeywordStore.Copy.
            p_dsRules.Tables.Add(KeywordStore.Copy(l_dtRules.Select("Signature LIKE " + KeywordStore.Quote("%" + Converter.CastToString(p_sText).Trim() + "%"), "Signature"), l_dtRules));
            return l_result;
        }
    }

    public class RuleParameter : BusinessComponent, IRuleParameter
    {
        /// <summary>
        /// Key of the owning rule, taken from the row or set by Insert. The Rule property builds
        /// m_rule from it.
        /// </summary>
        private int m_ruleKey;
        /// <summary>
        /// Built lazily by Rule. Clear and Fill reset it, so the next read builds it again.
        /// </summary>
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
                if (value != m_key)
                {
                    // Only a real key change marks the parameter unread.
                    IsLoaded = false;
                }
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
                // On first read the rule is created, and it is loaded only for a key above the int
                // default. Loading goes through Fill, so it also reads all of that rule's
                // parameters.
                if (m_rule == null)
                {
                    m_rule = new KeywordRule();
                    m_rule.RuleKey = m_ruleKey;
                    if (m_ruleKey > NullDefault.IntDefault)
                    {
                        m_rule.LoadByKey();
                    }
                }
                return m_rule;
            }
        }

        public override Result Clear()
        {
            Result l_result = Result.Success;
            RuleParameterKey = NullDefault.IntDefault;
            m_ruleKey = NullDefault.IntDefault;
            m_rule = null;
            DisplayName = NullDefault.StringDefault;
            DataType = KeywordDataType.NotSet;
            DataTypeMoniker = NullDefault.StringDefault;
            Order = NullDefault.IntDefault;
            Comments = NullDefault.StringDefault;
            l_result += base.Clear();
            return l_result;
        }

        internal void Fill(DataRow p_drRow)
        {
            RuleParameterKey = Converter.CastToInt(p_drRow["RuleParameterKey"]);
            m_ruleKey = Converter.CastToInt(p_drRow["RuleKey"]);
            m_rule = null;
            DisplayName = Converter.CastToString(p_drRow["DisplayName"]);
            DataType = (KeywordDataType)Converter.CastToInt(p_drRow["DataType"]);
            DataTypeMoniker = Converter.CastToString(p_drRow["DataTypeMoniker"]);
            Order = Converter.CastToInt(p_drRow["Order"]);
            Comments = Converter.CastToString(p_drRow["Comments"]);
            IsLoaded = true;
        }

        public override Result LoadByKey()
        {
            Result l_result = Result.Success;
            DataRow l_drRow = KeywordStore.Row(KeywordStore.RuleParameters, "RuleParameterKey", RuleParameterKey);
            if (l_drRow != null)
            {
                Fill(l_drRow);
            }
            else
            {
                l_result += NoDataFound("rule parameter " + RuleParameterKey);
            }
            return l_result;
        }

        /// <summary>
        /// The key and rule key columns are not written here. Insert sets them, and existing rows
        /// keep theirs.
        /// </summary>
        private void Write(DataRow p_drRow)
        {
            p_drRow["DisplayName"] = Converter.CastToString(DisplayName);
            p_drRow["DataType"] = (int)DataType;
            p_drRow["DataTypeMoniker"] = Converter.CastToString(DataTypeMoniker);
            p_drRow["Order"] = Order;
            p_drRow["Comments"] = Converter.CastToString(Comments);
        }

        internal void Insert(int p_iRuleKey)
        {
            DataTable l_dtParameters = KeywordStore.RuleParameters;
            // Insert takes a new key from the table and adds the row without saving it. CreateRule
            // and ModifyRule call DataStore.Save afterwards.
            RuleParameterKey = DataStore.NewKey(l_dtParameters, "RuleParameterKey");
            m_ruleKey = p_iRuleKey;
            DataRow l_drRow = l_dtParameters.NewRow();
            l_drRow["RuleParameterKey"] = RuleParameterKey;
            l_drRow["RuleKey"] = p_iRuleKey;
            Write(l_drRow);
            l_dtParameters.Rows.Add(l_drRow);
        }

        internal void Update()
        {
            // A parameter whose row no longer exists is left unchanged, and no error is reported.
            DataRow l_drRow = KeywordStore.Row(KeywordStore.RuleParameters, "RuleParameterKey", RuleParameterKey);
            if (l_drRow != null)
            {
                Write(l_drRow);
            }
        }
    }

    public class RuleParameterCollection : BusinessComponentCollection<IRuleParameter>, IRuleParameterCollection
    {
        /// <summary>The key of the rule whose parameters Load reads.</summary>
        public int Rule { get; set; }

        private Result FillRows(DataRow[] p_drRows)
        {
            Result l_result = Result.Success;
            List<IRuleParameter> l_lstParameters = new List<IRuleParameter>();
            foreach (DataRow l_drRow in p_drRows)
            {
                RuleParameter l_objParameter = new RuleParameter();
                l_objParameter.Fill(l_drRow);
                l_lstParameters.Add(l_objParameter);
            }
            l_result += Fill(l_lstParameters);
            return l_result;
        }

        public override Result Load()
        {
            Result l_result = Result.Success;
            // Selects the parameters of the rule whose key is in Rule, sorted by Order.
            l_result += FillRows(KeywordStore.RuleParameters.Select("RuleKey = " + Rule, "Order"));
            return l_result;
        }

        public override Result Load(DBOperativeCollection p_dbOperatives)
        {
            Result l_result = Result.Success;
            l_result += FillRows(KeywordStore.RuleParameters.Select(p_dbOperatives.ToFilter(), "Order"));
            return l_result;
        }

        public Result Add(IRuleParameter p_objParameter)
        {
            Result l_result = Result.Success;
            // Adds the item to the base list directly, with no check for duplicates and no key
            // assigned.
            m_items.Add(p_objParameter);
            return l_result;
        }
    }
}
