/*
 * Manages keywords tied to one property of a business object or an agency object. Each keyword is
 * stored as a details row that links a product family, an object name and a property to a general
 * keyword record. PropertyKeyword holds the shared logic and takes its table, key column, object
 * column and keyword kind from the two subclasses, so BOKeyword and AgencyKeyword only rename
 * members and forward calls. Create and Remove keep the details row and its KeywordSetup in step:
 * the keyword is added before its row and deleted before its row. PropertyKeywordCollection
 * filters and sorts the same tables by Property, either to fill collections or to build distinct
 * lists of objects and product families.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Core.DataOutput
{
    /// <summary>A keyword that names a property of a business object: the part business-object and agency keywords share.</summary>
    public abstract class PropertyKeyword : BusinessComponent
    {
        /// <summary>
        /// The general keyword record this property points at. Fill loads it through KeywordKey,
        /// and Modify and Remove act on it.
        /// </summary>
        private readonly KeywordSetup m_keyword = new KeywordSetup();

        protected PropertyKeyword()
        {
            // Starts every instance in the cleared state, so unset keys and names hold the
            // NullDefault values rather than the type defaults.
            Clear();
        }

        /// <summary>
        /// Subclasses supply these four members. They pick the details table, its key and object
        /// columns, and the kind stamped on new keywords, so the shared code works on either table.
        /// </summary>
        internal abstract DataTable Table { get; }
        internal abstract string KeyColumn { get; }
        internal abstract string ObjectColumn { get; }
        internal abstract KewordType KeywordKind { get; }

        protected int Key { get; set; }
        protected string ObjectName { get; set; }
        public string ProductFamily { get; set; }
        public string Property { get; set; }

        public IKeywordSetup Keyword
        {
            get { return m_keyword; }
        }

        public override Result Clear()
        {
            Result l_result = Result.Success;
            Key = NullDefault.IntDefault;
            ProductFamily = NullDefault.StringDefault;
            ObjectName = NullDefault.StringDefault;
            Property = NullDefault.StringDefault;
            // Clears the linked keyword as well, so a reused instance keeps no stale keyword data;
            // base.Clear then sets IsLoaded to false.
            m_keyword.Clear();
            l_result += base.Clear();
            return l_result;
        }

        internal void Fill(DataRow p_drRow)
        {
            // Reads the details row through the subclass's column names; ProductFamily, Property
            // and KeywordKey are column names common to both tables.
            Key = Converter.CastToInt(p_drRow[KeyColumn]);
            ProductFamily = Converter.CastToString(p_drRow["ProductFamily"]);
            ObjectName = Converter.CastToString(p_drRow[ObjectColumn]);
            Property = Converter.CastToString(p_drRow["Property"]);
            m_keyword.KeywordKey = Converter.CastToInt(p_drRow["KeywordKey"]);
            // Loads the linked keyword record by the key just read, so Keyword shows its name,
            // type and comments.
            m_keyword.LoadByKey();
            IsLoaded = true;
        }

        public override Result LoadByKey()
        {
            Result l_result = Result.Success;
            // Looks the row up in the subclass's table by the held Key. When none matches,
            // NoDataFound sets IsLoaded to false and its message names the object column and key,
            // for example "BusinessObject keyword 7".
            DataRow l_drRow = KeywordStore.Row(Table, KeyColumn, Key);
            if (l_drRow != null)
            {
                Fill(l_drRow);
            }
            else
            {
                l_result += NoDataFound(ObjectColumn + " keyword " + Key);
            }
            return l_result;
        }

        /// <summary>Makes each row ("pf;object;property", data type, comments) a keyword; a property is a keyword once.</summary>
        internal Result Create(DataTable p_dtProperties, ArrayList p_alErrors)
        {
            Result l_result = Result.Success;
            DataTable l_dtKeywords = Table;
            foreach (DataRow l_drProperty in p_dtProperties.Rows)
            {
                // The property text is split at semicolons: "Auto;Policy;Premium" gives family
                // Auto, object Policy and property Premium. Extra parts are ignored, and rows with
                // fewer than three parts are skipped without an error.
                string[] l_arrParts = Converter.CastToString(l_drProperty["Property"]).Split(';');
                if (l_arrParts.Length >= 3)
                {
                    string l_strWhere = "ProductFamily = " + KeywordStore.Quote(l_arrParts[0]) + " AND " + ObjectColumn + " = "
                        + KeywordStore.Quote(l_arrParts[1]) + " AND Property = " + KeywordStore.Quote(l_arrParts[2]);
                    // The filter also sees rows added earlier in this same call, so a property
                    // listed twice in the input is created once and then reported once as already
                    // a keyword.
                    if (l_dtKeywords.Select(l_strWhere).Length > NullDefault.IntDefault)
                    {
                        p_alErrors.Add("The property " + l_arrParts[0] + "." + l_arrParts[1] + "." + l_arrParts[2] + " is a keyword already.");
                    }
                    else
                    {
                        KeywordSetup l_objKeyword = new KeywordSetup();
                        // The keyword name joins object and property, so the example gives
                        // KW_Policy_Premium; the family is not part of the name.
                        l_objKeyword.Name = "KW_" + l_arrParts[1] + "_" + l_arrParts[2];
                        l_objKeyword.DataType = KeywordStore.DataTypeOf(l_drProperty["DataType"]);
                        l_objKeyword.Type = KeywordKind;
                        l_objKeyword.Comments = Converter.CastToString(l_drProperty["Comments"]);
                        // The keyword is added first because its KeywordKey must exist before the
                        // details row can point at it. If adding fails, its message goes to the
                        // error list and no row is made.
                        Result l_resAdded = l_objKeyword.AddKeyword();
                        if (l_resAdded.IsSuccess)
                        {
                            DataRow l_drRow = l_dtKeywords.NewRow();
                            // NewKey takes the highest key among rows not deleted, at least 1,
                            // plus one: keys 2 and 5 give 6, and an empty table gives 2. Each new
                            // row is added before the next row's key is taken, so keys made in one
                            // call keep rising.
                            int l_iKey = DataStore.NewKey(l_dtKeywords, KeyColumn);
                            l_drRow[KeyColumn] = l_iKey;
                            l_drRow["KeywordKey"] = l_objKeyword.KeywordKey;
                            l_drRow["ProductFamily"] = l_arrParts[0];
                            l_drRow[ObjectColumn] = l_arrParts[1];
                            l_drRow["Property"] = l_arrParts[2];
                            l_dtKeywords.Rows.Add(l_drRow);
                            // Stores the details row's key back on the keyword, so the link runs
                            // in both directions.
                            l_objKeyword.DetailsKey = l_iKey;
                            l_result += l_objKeyword.UpdateKeyword();
                        }
                        else
                        {
                            p_alErrors.Add(l_resAdded.Message);
                        }
                    }
                }
            }
            // One save at the end covers every row made. It accepts the changes and writes the
            // file unless a transaction is open, in which case the outermost commit writes it.
            // Errors collected in the list do not change the returned result.
            DataStore.Save();
            return l_result;
        }

        /// <summary>Stores what can change of the keyword (its comments).</summary>
        internal Result Modify()
        {
            Result l_result = Result.Success;
            // Only the linked keyword record is written; the details row's family, object and
            // property are not changed here.
            l_result += m_keyword.UpdateKeyword();
            return l_result;
        }

        /// <summary>Removes the keyword; refused while a derived keyword uses it.</summary>
        internal Result Remove()
        {
            Result l_result = Result.Success;
            DataRow l_drRow = KeywordStore.Row(Table, KeyColumn, Key);
            if (l_drRow != null)
            {
                // The keyword is deleted first; if that fails, the details row stays and the
                // instance keeps its values.
                l_result += m_keyword.Delete();
                if (l_result.IsSuccess)
                {
                    l_drRow.Delete();
                    DataStore.Save();
                    // Once the row is gone, Clear resets the instance and sets IsLoaded to false.
                    l_result += Clear();
                }
            }
            else
            {
                l_result += new Result(this, 1, ResultSeverity.Error, "No keyword " + Key + " to remove.");
            }
            return l_result;
        }
    }

    /// <summary>
    /// Business-object keywords: rows of KeywordStore.BOKeywords keyed by BOKeywordKey, with the
    /// object name in the BusinessObject column.
    /// </summary>
    public class BOKeyword : PropertyKeyword, IBOKeyword
    {
        internal override DataTable Table { get { return KeywordStore.BOKeywords; } }
        internal override string KeyColumn { get { return "BOKeywordKey"; } }
        internal override string ObjectColumn { get { return "BusinessObject"; } }
        internal override KewordType KeywordKind { get { return KewordType.BO; } }

        public int BOKeywordKey
        {
            get { return Key; }
            set { Key = value; }
        }

        public string BusinessObject
        {
            get { return ObjectName; }
            set { ObjectName = value; }
        }

        public Result CreateBOKeywords(DataTable p_dtProperties, ref ArrayList p_alErrors)
        {
            Result l_result = Result.Success;
            // A null list is replaced so the caller's variable receives the errors; a list passed
            // in is appended to, not emptied.
            if (p_alErrors == null)
            {
                p_alErrors = new ArrayList();
            }
            l_result += Create(p_dtProperties, p_alErrors);
            return l_result;
        }

        public Result ModifyBOKeyword()
        {
            Result l_result = Result.Success;
            l_result += Modify();
            return l_result;
        }

        public Result RemoveBOKeyword()
        {
            Result l_result = Result.Success;
            l_result += Remove();
            return l_result;
        }
    }

    /// <summary>
    /// Agency keywords: rows of KeywordStore.AgencyKeywords keyed by AgencyKeywordKey, with the
    /// object name in the AgencyObject column.
    /// </summary>
    public class AgencyKeyword : PropertyKeyword, IAgencyKeyword
    {
        internal override DataTable Table { get { return KeywordStore.AgencyKeywords; } }
        internal override string KeyColumn { get { return "AgencyKeywordKey"; } }
        internal override string ObjectColumn { get { return "AgencyObject"; } }
        internal override KewordType KeywordKind { get { return KewordType.Agency; } }

        public int AgencyKeywordKey
        {
            get { return Key; }
            set { Key = value; }
        }

        public string AgencyObject
        {
            get { return ObjectName; }
            set { ObjectName = value; }
        }

        public Result CreateAgencyKeywords(DataTable p_dtProperties, out ArrayList p_alErrors)
        {
            Result l_result = Result.Success;
            // Always a fresh list, unlike the business-object method, which appends to a list it
            // is given.
            p_alErrors = new ArrayList();
            l_result += Create(p_dtProperties, p_alErrors);
            return l_result;
        }

        public Result ModifyAgencyKeyword()
        {
            Result l_result = Result.Success;
            l_result += Modify();
            return l_result;
        }

        public Result RemoveAgencyKeyword()
        {
            Result l_result = Result.Success;
            l_result += Remove();
            return l_result;
        }
    }

    /// <summary>Loads of business-object or agency keywords: by product family, by object, and the distinct families and objects.</summary>
    public abstract class PropertyKeywordCollection<T> : BusinessComponentCollection<T> where T : PropertyKeyword, new()
    {
        /// <summary>
        /// Used only to read the table and object column for T; each loaded keyword is a separate
        /// new T.
        /// </summary>
        private readonly T m_kind = new T();

        private DataTable Table
        {
            get { return m_kind.Table; }
        }

        private Result FillRows(DataRow[] p_drRows)
        {
            Result l_result = Result.Success;
            List<T> l_lstKeywords = new List<T>();
            foreach (DataRow l_drRow in p_drRows)
            {
                T l_objKeyword = new T();
                l_objKeyword.Fill(l_drRow);
                l_lstKeywords.Add(l_objKeyword);
            }
            // The base Fill replaces the current items with these, stopping at
            // MaxCollectionRecords when that is above zero.
            l_result += Fill(l_lstKeywords);
            return l_result;
        }

        public override Result Load(DBOperativeCollection p_dbOperatives)
        {
            Result l_result = Result.Success;
            // Rows matching the operatives' filter, sorted by Property like every load here.
            l_result += FillRows(Table.Select(p_dbOperatives.ToFilter(), "Property"));
            return l_result;
        }

        protected Result LoadAll()
        {
            Result l_result = Result.Success;
            l_result += FillRows(Table.Select(NullDefault.StringDefault, "Property"));
            return l_result;
        }

        protected Result LoadByObject(string p_sProductFamily, string p_sObject)
        {
            Result l_result = Result.Success;
            l_result += FillRows(Table.Select("ProductFamily = " + KeywordStore.Quote(p_sProductFamily) + " AND "
                + m_kind.ObjectColumn + " = " + KeywordStore.Quote(p_sObject), "Property"));
            return l_result;
        }

        protected Result LoadByProductFamily(string p_sProductFamily)
        {
            Result l_result = Result.Success;
            l_result += FillRows(Table.Select("ProductFamily = " + KeywordStore.Quote(p_sProductFamily), "Property"));
            return l_result;
        }

        /// <summary>The objects (column BUSINESSOBJECT) that have keywords in the product family.</summary>
        protected DataTable ObjectsOf(string p_sProductFamily)
        {
            // Reads the values of the subclass's object column, so agency objects come from
            // AgencyObject while the output column name stays the same.
            return KeywordStore.Distinct(Table.Select("ProductFamily = " + KeywordStore.Quote(p_sProductFamily)), m_kind.ObjectColumn, "BUSINESSOBJECT");
        }

        /// <summary>The product families (column PRODUCTFAMILY) that have keywords, all or those under a family.</summary>
        protected DataTable ProductFamilies(string p_sUnder)
        {
            ArrayList l_alRows = new ArrayList();
            foreach (DataRow l_drRow in Table.Select())
            {
                // A null argument keeps every row; otherwise KeywordStore.Under decides whether a
                // row's family falls under the given one.
                if (p_sUnder == null || KeywordStore.Under(Converter.CastToString(l_drRow["ProductFamily"]), p_sUnder))
                {
                    l_alRows.Add(l_drRow);
                }
            }
            return KeywordStore.Distinct(l_alRows, "ProductFamily", "PRODUCTFAMILY");
        }
    }

    public class BOKeywordCollection : PropertyKeywordCollection<BOKeyword>, IBOKeywordCollection
    {
        public Result LoadAllBOProperties()
        {
            Result l_result = Result.Success;
            l_result += LoadAll();
            return l_result;
        }

        public Result LoadBOKeywords(string p_sProductFamily, string p_sBusinessObject)
        {
            Result l_result = Result.Success;
            l_result += LoadByObject(p_sProductFamily, p_sBusinessObject);
            return l_result;
        }

        public Result LoadBOKeywordsByProductFamily(string p_sProductFamily)
        {
            Result l_result = Result.Success;
            l_result += LoadByProductFamily(p_sProductFamily);
            return l_result;
        }

        public Result LoadBOKeywordsByProductFamily(string p_sProductFamily, ref DataTable p_dtBusinessObjects)
        {
            Result l_result = Result.Success;
            // Fills no items of the collection; only the ref table is set, to the distinct
            // business objects of the family.
            p_dtBusinessObjects = ObjectsOf(p_sProductFamily);
            return l_result;
        }

        public Result LoadDistictBOProductFamilies(ref DataTable p_dtProductFamilies)
        {
            Result l_result = Result.Success;
            // Null asks for every family that has a business-object keyword.
            p_dtProductFamilies = ProductFamilies(null);
            return l_result;
        }

        public Result LoadDistictBOProductFamilies(string p_sProductFamily, ref DataTable p_dtProductFamilies)
        {
            Result l_result = Result.Success;
            p_dtProductFamilies = ProductFamilies(p_sProductFamily);
            return l_result;
        }
    }

    public class AgencyKeywordCollection : PropertyKeywordCollection<AgencyKeyword>, IAgencyKeywordCollection
    {
        public Result LoadAllAgencyKeywords()
        {
            Result l_result = Result.Success;
            l_result += LoadAll();
            return l_result;
        }

        public Result LoadAgencyKeywords(string p_sProductFamily, string p_sAgencyObject)
        {
            Result l_result = Result.Success;
            l_result += LoadByObject(p_sProductFamily, p_sAgencyObject);
            return l_result;
        }

        public Result LoadAgencyKeywordsByProductFamily(string p_sProductFamily)
        {
            Result l_result = Result.Success;
            l_result += LoadByProductFamily(p_sProductFamily);
            return l_result;
        }

        public Result LoadAgencyKeywordsByProductFamily(string p_sProductFamily, out DataTable p_dtAgencyObjects)
        {
            Result l_result = Result.Success;
            // Fills no items of the collection; only the out table is set, to the distinct agency
            // objects of the family.
            p_dtAgencyObjects = ObjectsOf(p_sProductFamily);
            return l_result;
        }

        public Result LoadDistictAgencyProductFamilies(out DataTable p_dtProductFamilies)
        {
            Result l_result = Result.Success;
            // Null asks for every family that has an agency keyword.
            p_dtProductFamilies = ProductFamilies(null);
            return l_result;
        }

        public Result LoadDistictAgencyProductFamilies(string p_sProductFamily, out DataTable p_dtProductFamilies)
        {
            Result l_result = Result.Success;
            p_dtProductFamilies = ProductFamilies(p_sProductFamily);
            return l_result;
        }
    }
}
