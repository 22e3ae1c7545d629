using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Core.DataOutput
{
    /// <summary>A keyword that names a property of a business object: the part business-object and agency keywords share.</summary>
    public abstract class PropertyKeyword : BusinessComponent
    {
        private readonly KeywordSetup m_keyword = new KeywordSetup();

        protected PropertyKeyword()
        {
            Clear();
        }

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
            Key = 0;
            ProductFamily = "";
            ObjectName = "";
            Property = "";
            m_keyword.Clear();
            return base.Clear();
        }

        internal void Fill(DataRow p_row)
        {
            Key = Converter.CastToInt(p_row[KeyColumn]);
            ProductFamily = Converter.CastToString(p_row["ProductFamily"]);
            ObjectName = Converter.CastToString(p_row[ObjectColumn]);
            Property = Converter.CastToString(p_row["Property"]);
            m_keyword.KeywordKey = Converter.CastToInt(p_row["KeywordKey"]);
            m_keyword.LoadByKey();
            IsLoaded = true;
        }

        public override Result LoadByKey()
        {
            DataRow row = KeywordStore.Row(Table, KeyColumn, Key);
            if (row == null) return NoDataFound(ObjectColumn + " keyword " + Key);
            Fill(row);
            return Result.Success;
        }

        /// <summary>Makes each row ("pf;object;property", data type, comments) a keyword; a property is a keyword once.</summary>
        internal Result Create(DataTable p_dtProperties, ArrayList p_alErrors)
        {
            DataTable table = Table;
            foreach (DataRow property in p_dtProperties.Rows)
            {
                string[] parts = Converter.CastToString(property["Property"]).Split(';');
                if (parts.Length < 3) continue;
                string where = "ProductFamily = " + KeywordStore.Quote(parts[0]) + " AND " + ObjectColumn + " = "
                    + KeywordStore.Quote(parts[1]) + " AND Property = " + KeywordStore.Quote(parts[2]);
                if (table.Select(where).Length > 0)
                {
                    p_alErrors.Add("The property " + parts[0] + "." + parts[1] + "." + parts[2] + " is a keyword already.");
                    continue;
                }
                var keyword = new KeywordSetup
                {
                    Name = "KW_" + parts[1] + "_" + parts[2],
                    DataType = KeywordStore.DataTypeOf(property["DataType"]),
                    Type = KeywordKind,
                    Comments = Converter.CastToString(property["Comments"])
                };
                Result added = keyword.AddKeyword();
                if (!added.IsSuccess)
                {
                    p_alErrors.Add(added.Message);
                    continue;
                }
                DataRow row = table.NewRow();
                int key = DataStore.NewKey(table, KeyColumn);
                row[KeyColumn] = key;
                row["KeywordKey"] = keyword.KeywordKey;
                row["ProductFamily"] = parts[0];
                row[ObjectColumn] = parts[1];
                row["Property"] = parts[2];
                table.Rows.Add(row);
                keyword.DetailsKey = key;
                keyword.UpdateKeyword();
            }
            DataStore.Save();
            return Result.Success;
        }

        /// <summary>Stores what can change of the keyword (its comments).</summary>
        internal Result Modify()
        {
            return m_keyword.UpdateKeyword();
        }

        /// <summary>Removes the keyword; refused while a derived keyword uses it.</summary>
        internal Result Remove()
        {
            DataRow row = KeywordStore.Row(Table, KeyColumn, Key);
            if (row == null) return new Result(this, 1, ResultSeverity.Error, "No keyword " + Key + " to remove.");
            Result result = m_keyword.Delete();
            if (!result.IsSuccess) return result;
            row.Delete();
            DataStore.Save();
            return Clear();
        }
    }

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
            p_alErrors = p_alErrors ?? new ArrayList();
            return Create(p_dtProperties, p_alErrors);
        }

        public Result ModifyBOKeyword()
        {
            return Modify();
        }

        public Result RemoveBOKeyword()
        {
            return Remove();
        }
    }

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
            p_alErrors = new ArrayList();
            return Create(p_dtProperties, p_alErrors);
        }

        public Result ModifyAgencyKeyword()
        {
            return Modify();
        }

        public Result RemoveAgencyKeyword()
        {
            return Remove();
        }
    }

    /// <summary>Loads of business-object or agency keywords: by product family, by object, and the distinct families and objects.</summary>
    public abstract class PropertyKeywordCollection<T> : BusinessComponentCollection<T> where T : PropertyKeyword, new()
    {
        private readonly T m_kind = new T();

        private DataTable Table
        {
            get { return m_kind.Table; }
        }

        private Result FillRows(IEnumerable<DataRow> p_rows)
        {
            return Fill(p_rows.Select(r =>
            {
                var keyword = new T();
                keyword.Fill(r);
                return keyword;
            }));
        }

        public override Result Load(DBOperativeCollection p_dbOperatives)
        {
            return FillRows(Table.Select(p_dbOperatives.ToFilter(), "Property"));
        }

        protected Result LoadAll()
        {
            return FillRows(Table.Select("", "Property"));
        }

        protected Result LoadByObject(string p_sProductFamily, string p_sObject)
        {
            return FillRows(Table.Select("ProductFamily = " + KeywordStore.Quote(p_sProductFamily) + " AND "
                + m_kind.ObjectColumn + " = " + KeywordStore.Quote(p_sObject), "Property"));
        }

        protected Result LoadByProductFamily(string p_sProductFamily)
        {
            return FillRows(Table.Select("ProductFamily = " + KeywordStore.Quote(p_sProductFamily), "Property"));
        }

        /// <summary>The objects (column BUSINESSOBJECT) that have keywords in the product family.</summary>
        protected DataTable ObjectsOf(string p_sProductFamily)
        {
            return KeywordStore.Distinct(Table.Select("ProductFamily = " + KeywordStore.Quote(p_sProductFamily)), m_kind.ObjectColumn, "BUSINESSOBJECT");
        }

        /// <summary>The product families (column PRODUCTFAMILY) that have keywords, all or those under a family.</summary>
        protected DataTable ProductFamilies(string p_sUnder)
        {
            IEnumerable<DataRow> rows = Table.Select();
            if (p_sUnder != null) rows = rows.Where(r => KeywordStore.Under(Converter.CastToString(r["ProductFamily"]), p_sUnder));
            return KeywordStore.Distinct(rows, "ProductFamily", "PRODUCTFAMILY");
        }
    }

    public class BOKeywordCollection : PropertyKeywordCollection<BOKeyword>, IBOKeywordCollection
    {
        public Result LoadAllBOProperties()
        {
            return LoadAll();
        }

        public Result LoadBOKeywords(string p_sProductFamily, string p_sBusinessObject)
        {
            return LoadByObject(p_sProductFamily, p_sBusinessObject);
        }

        public Result LoadBOKeywordsByProductFamily(string p_sProductFamily)
        {
            return LoadByProductFamily(p_sProductFamily);
        }

        public Result LoadBOKeywordsByProductFamily(string p_sProductFamily, ref DataTable p_dtBusinessObjects)
        {
            p_dtBusinessObjects = ObjectsOf(p_sProductFamily);
            return Result.Success;
        }

        public Result LoadDistictBOProductFamilies(ref DataTable p_dtProductFamilies)
        {
            p_dtProductFamilies = ProductFamilies(null);
            return Result.Success;
        }

        public Result LoadDistictBOProductFamilies(string p_sProductFamily, ref DataTable p_dtProductFamilies)
        {
            p_dtProductFamilies = ProductFamilies(p_sProductFamily);
            return Result.Success;
        }
    }

    public class AgencyKeywordCollection : PropertyKeywordCollection<AgencyKeyword>, IAgencyKeywordCollection
    {
        public Result LoadAllAgencyKeywords()
        {
            return LoadAll();
        }

        public Result LoadAgencyKeywords(string p_sProductFamily, string p_sAgencyObject)
        {
            return LoadByObject(p_sProductFamily, p_sAgencyObject);
        }

        public Result LoadAgencyKeywordsByProductFamily(string p_sProductFamily)
        {
            return LoadByProductFamily(p_sProductFamily);
        }

        public Result LoadAgencyKeywordsByProductFamily(string p_sProductFamily, out DataTable p_dtAgencyObjects)
        {
            p_dtAgencyObjects = ObjectsOf(p_sProductFamily);
            return Result.Success;
        }

        public Result LoadDistictAgencyProductFamilies(out DataTable p_dtProductFamilies)
        {
            p_dtProductFamilies = ProductFamilies(null);
            return Result.Success;
        }

        public Result LoadDistictAgencyProductFamilies(string p_sProductFamily, out DataTable p_dtProductFamilies)
        {
            p_dtProductFamilies = ProductFamilies(p_sProductFamily);
            return Result.Success;
        }
    }
}
