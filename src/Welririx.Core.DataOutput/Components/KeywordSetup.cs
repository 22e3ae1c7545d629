using System;
using System.Data;
using System.Linq;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Core.DataOutput
{
    /// <summary>A keyword; its name exists once.</summary>
    public class KeywordSetup : BusinessComponent, IKeywordSetup
    {
        public KeywordSetup()
        {
            Clear();
        }

        private int m_key;

        /// <summary>The key; setting another one makes the keyword unread.</summary>
        public int KeywordKey
        {
            get { return m_key; }
            set
            {
                if (value != m_key) IsLoaded = false;
                m_key = value;
            }
        }

        public string Name { get; set; }
        public KeywordDataType DataType { get; set; }
        public KewordType Type { get; set; }
        public int DetailsKey { get; set; }
        public string Comments { get; set; }
        public string DataTypeMoniker { get; set; }

        /// <summary>The rules of derived keywords that have this keyword as a parameter value.</summary>
        public IDerivedKeywordRuleCollection UseAsDerivedKeywordParameter
        {
            get
            {
                var rules = new DerivedKeywordRuleCollection();
                if (KeywordKey > 0) rules.LoadUsingKeyword(KeywordKey);
                return rules;
            }
        }

        public override Result Clear()
        {
            KeywordKey = 0;
            Name = "";
            DataType = KeywordDataType.NotSet;
            Type = KewordType.None;
            DetailsKey = 0;
            Comments = "";
            DataTypeMoniker = "";
            return base.Clear();
        }

        internal void Fill(DataRow p_row)
        {
            KeywordKey = Converter.CastToInt(p_row["KeywordKey"]);
            Name = Converter.CastToString(p_row["Name"]);
            DataType = (KeywordDataType)Converter.CastToInt(p_row["DataType"]);
            Type = (KewordType)Converter.CastToInt(p_row["Type"]);
            DetailsKey = Converter.CastToInt(p_row["DetailsKey"]);
            Comments = Converter.CastToString(p_row["Comments"]);
            DataTypeMoniker = Converter.CastToString(p_row["DataTypeMoniker"]);
            IsLoaded = true;
        }

        private void Write(DataRow p_row)
        {
            p_row["Name"] = Name ?? "";
            p_row["DataType"] = (int)DataType;
            p_row["Type"] = (int)Type;
            p_row["DetailsKey"] = DetailsKey;
            p_row["Comments"] = Comments ?? "";
            p_row["DataTypeMoniker"] = DataTypeMoniker ?? "";
        }

        internal static KeywordSetup FromRow(DataRow p_row)
        {
            var keyword = new KeywordSetup();
            keyword.Fill(p_row);
            return keyword;
        }

        public override Result LoadByKey()
        {
            DataRow row = KeywordStore.Row(KeywordStore.Keywords, "KeywordKey", KeywordKey);
            if (row == null) return NoDataFound("keyword " + KeywordKey);
            Fill(row);
            return Result.Success;
        }

        /// <summary>Loads the keyword by its name.</summary>
        public override Result LoadByID()
        {
            DataRow row = KeywordStore.Keywords.Select("Name = " + KeywordStore.Quote((Name ?? "").Trim())).FirstOrDefault();
            if (row == null) return NoDataFound("keyword " + Name);
            Fill(row);
            return Result.Success;
        }

        private Result CheckName()
        {
            if (string.IsNullOrEmpty((Name ?? "").Trim()))
                return new Result(this, 1, ResultSeverity.Error, "A keyword needs a name.");
            DataRow other = KeywordStore.Keywords.Select("Name = " + KeywordStore.Quote(Name.Trim())).FirstOrDefault();
            if (other != null && Converter.CastToInt(other["KeywordKey"]) != KeywordKey)
                return new Result(this, 1, ResultSeverity.Error, "The keyword " + Name + " exists already.");
            return Result.Success;
        }

        /// <summary>Adds the keyword; refused when its name exists.</summary>
        public Result AddKeyword()
        {
            KeywordKey = 0;
            Result result = CheckName();
            if (!result.IsSuccess) return result;
            DataTable table = KeywordStore.Keywords;
            KeywordKey = DataStore.NewKey(table, "KeywordKey");
            DataRow row = table.NewRow();
            row["KeywordKey"] = KeywordKey;
            Name = Name.Trim();
            Write(row);
            table.Rows.Add(row);
            DataStore.Save();
            IsLoaded = true;
            return result;
        }

        public Result UpdateKeyword()
        {
            DataRow row = KeywordStore.Row(KeywordStore.Keywords, "KeywordKey", KeywordKey);
            if (row == null) return new Result(this, 1, ResultSeverity.Error, "No keyword " + KeywordKey + " to update.");
            Result result = CheckName();
            if (!result.IsSuccess) return result;
            Write(row);
            DataStore.Save();
            return result;
        }

        /// <summary>Removes the keyword; refused while a derived keyword uses it.</summary>
        public Result Delete()
        {
            DataRow row = KeywordStore.Row(KeywordStore.Keywords, "KeywordKey", KeywordKey);
            if (row == null) return new Result(this, 1, ResultSeverity.Error, "No keyword " + KeywordKey + " to delete.");
            if (UseAsDerivedKeywordParameter.Count > 0)
                return new Result(this, 1, ResultSeverity.Error, "The keyword " + Name + " is used by derived keywords.");
            row.Delete();
            DataStore.Save();
            IsLoaded = false;
            return Result.Success;
        }
    }

    public class KeywordSetupCollection : BusinessComponentCollection<IKeywordSetup>, IKeywordSetupCollection
    {
        /// <summary>The keywords of the custom variables, read afresh.</summary>
        public IKeywordSetupCollection AgencyVariables
        {
            get
            {
                var keywords = new KeywordSetupCollection();
                keywords.Fill(KeywordStore.Keywords.Select("Type = " + (int)KewordType.CustomVariable, "Name")
                    .Select(r => (IKeywordSetup)KeywordSetup.FromRow(r)));
                return keywords;
            }
        }

        public override Result Load(DBOperativeCollection p_dbOperatives)
        {
            return Fill(KeywordStore.Keywords.Select(p_dbOperatives.ToFilter(), "Name").Select(r => (IKeywordSetup)KeywordSetup.FromRow(r)));
        }

        /// <summary>The keywords whose name holds the text.</summary>
        public Result SearchKeyword(string p_sText, out DataSet p_dsKeywords)
        {
            var operatives = new DBOperativeCollection { new IDOperativeByCommonID("Core.DataOutput", "KeywordSetup.Name", ComparisonOperator.LIKE, (p_sText ?? "").Trim()) };
            p_dsKeywords = new DataSet();
            return GetKeywords(operatives, ref p_dsKeywords);
        }

        public Result GetKeywords(DBOperativeCollection p_dbOperatives, ref DataSet p_dsKeywords)
        {
            DataTable keywords = KeywordStore.Keywords;
            p_dsKeywords = new DataSet();
            p_dsKeywords.Tables.Add(KeywordStore.Copy(keywords.Select(p_dbOperatives.ToFilter(), "Name"), keywords));
            return Result.Success;
        }
    }
}
