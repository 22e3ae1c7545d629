/*
 * Keeps the keyword rows of the keyword store and guards that a trimmed name belongs to one
 * keyword: AddKeyword and UpdateKeyword both pass CheckName before writing and saving. A keyword
 * is read by key or by name, and its IsLoaded flag drops whenever its key changes, so holders that
 * load lazily read it again. Deletion is refused while rules of derived keywords use the keyword
 * as a base keyword value, a check reread from the store on every access. The collection reads
 * keywords sorted by name, either as components or as a copied table in a new DataSet.
 */
using System.Collections.Generic;
using System.Data;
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
                // A changed key means the held fields belong to another keyword, so lazy getters
                // such as BaseKeywordInterface load it again.
                if (value != m_key)
                {
                    IsLoaded = false;
                }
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
                // A new collection without owner is built and read on every access, so it always
                // reflects the store.
                DerivedKeywordRuleCollection l_objRules = new DerivedKeywordRuleCollection();
                // An unkeyed keyword gets an empty collection without touching the store.
                if (KeywordKey > NullDefault.IntDefault)
                {
                    l_objRules.LoadUsingKeyword(KeywordKey);
                }
                return l_objRules;
            }
        }

        public override Result Clear()
        {
            Result l_result = Result.Success;
            KeywordKey = NullDefault.IntDefault;
            Name = NullDefault.StringDefault;
            DataType = KeywordDataType.NotSet;
            Type = KewordType.None;
            DetailsKey = NullDefault.IntDefault;
            Comments = NullDefault.StringDefault;
            DataTypeMoniker = NullDefault.StringDefault;
            l_result += base.Clear();
            return l_result;
        }

        internal void Fill(DataRow p_drRow)
        {
            KeywordKey = Converter.CastToInt(p_drRow["KeywordKey"]);
            Name = Converter.CastToString(p_drRow["Name"]);
            // DataType and Type are stored as their int values and cast back here.
            DataType = (KeywordDataType)Converter.CastToInt(p_drRow["DataType"]);
            Type = (KewordType)Converter.CastToInt(p_drRow["Type"]);
            DetailsKey = Converter.CastToInt(p_drRow["DetailsKey"]);
            Comments = Converter.CastToString(p_drRow["Comments"]);
            DataTypeMoniker = Converter.CastToString(p_drRow["DataTypeMoniker"]);
            IsLoaded = true;
        }

        private void Write(DataRow p_drRow)
        {
            // The key column is not written; AddKeyword sets it on new rows and it never changes
            // afterwards.
            p_drRow["Name"] = Converter.CastToString(Name);
            p_drRow["DataType"] = (int)DataType;
            p_drRow["Type"] = (int)Type;
            p_drRow["DetailsKey"] = DetailsKey;
            p_drRow["Comments"] = Converter.CastToString(Comments);
            p_drRow["DataTypeMoniker"] = Converter.CastToString(DataTypeMoniker);
        }

        internal static KeywordSetup FromRow(DataRow p_drRow)
        {
            KeywordSetup l_objKeyword = new KeywordSetup();
            l_objKeyword.Fill(p_drRow);
            return l_objKeyword;
        }

        public override Result LoadByKey()
        {
            Result l_result = Result.Success;
            DataRow l_drRow = KeywordStore.Row(KeywordStore.Keywords, "KeywordKey", KeywordKey);
            if (l_drRow != null)
            {
                Fill(l_drRow);
            }
            else
            {
                l_result += NoDataFound("keyword " + KeywordKey);
            }
            return l_result;
        }

        /// <summary>Loads the keyword by its name.</summary>
        public override Result LoadByID()
        {
            Result l_result = Result.Success;
            // The name is trimmed before matching, and only the first matching row is used.
            DataRow[] l_drRows = KeywordStore.Keywords.Select("Name = " + KeywordStore.Quote(Converter.CastToString(Name).Trim()));
            if (l_drRows.Length > NullDefault.IntDefault)
            {
                Fill(l_drRows[0]);
            }
            else
            {
                l_result += NoDataFound("keyword " + Name);
            }
            return l_result;
        }

        private Result CheckName()
        {
            Result l_result = Result.Success;
            string l_strName = Converter.CastToString(Name).Trim();
            // A trimmed name equal to NullDefault.StringDefault is refused.
            if (l_strName == NullDefault.StringDefault)
            {
                l_result += new Result(this, 1, ResultSeverity.Error, "A keyword needs a name.");
            }
            else
            {
                DataRow[] l_drOthers = KeywordStore.Keywords.Select("Name = " + KeywordStore.Quote(l_strName));
                // A row with the name is refused only when its key differs; for example keyword 5
                // updated under its own name passes, while keyword 6 taking that name is refused.
                if (l_drOthers.Length > NullDefault.IntDefault && Converter.CastToInt(l_drOthers[0]["KeywordKey"]) != KeywordKey)
                {
                    l_result += new Result(this, 1, ResultSeverity.Error, "The keyword " + Name + " exists already.");
                }
            }
            return l_result;
        }

        /// <summary>Adds the keyword; refused when its name exists.</summary>
        public Result AddKeyword()
        {
            Result l_result = Result.Success;
            // Resetting the key first makes CheckName treat any row with this name as another
            // keyword.
            KeywordKey = NullDefault.IntDefault;
            l_result += CheckName();
            if (l_result.IsSuccess)
            {
                DataTable l_dtKeywords = KeywordStore.Keywords;
                KeywordKey = DataStore.NewKey(l_dtKeywords, "KeywordKey");
                DataRow l_drRow = l_dtKeywords.NewRow();
                l_drRow["KeywordKey"] = KeywordKey;
                // The name is stored trimmed, matching how CheckName and LoadByID compare it.
                Name = Name.Trim();
                Write(l_drRow);
                l_dtKeywords.Rows.Add(l_drRow);
                DataStore.Save();
                IsLoaded = true;
            }
            return l_result;
        }

        public Result UpdateKeyword()
        {
            Result l_result = Result.Success;
            // Only an existing row is updated; the name check runs after that row is found.
            DataRow l_drRow = KeywordStore.Row(KeywordStore.Keywords, "KeywordKey", KeywordKey);
            if (l_drRow != null)
            {
                l_result += CheckName();
                if (l_result.IsSuccess)
                {
                    Name = Name.Trim();
                    Write(l_drRow);
                    DataStore.Save();
                }
            }
            else
            {
                l_result += new Result(this, 1, ResultSeverity.Error, "No keyword " + KeywordKey + " to update.");
            }
            return l_result;
        }

        /// <summary>Removes the keyword; refused while a derived keyword uses it.</summary>
        public Result Delete()
        {
            Result l_result = Result.Success;
            DataRow l_drRow = KeywordStore.Row(KeywordStore.Keywords, "KeywordKey", KeywordKey);
            if (l_drRow == null)
            {
                l_result += new Result(this, 1, ResultSeverity.Error, "No keyword " + KeywordKey + " to delete.");
            }
            else if (UseAsDerivedKeywordParameter.Count > NullDefault.IntDefault)
            {
                l_result += new Result(this, 1, ResultSeverity.Error, "The keyword " + Name + " is used by derived keywords.");
            }
            else
            {
                l_drRow.Delete();
                DataStore.Save();
                // The fields stay in memory but the keyword counts as unread.
                IsLoaded = false;
            }
            return l_result;
        }
    }

    public class KeywordSetupCollection : BusinessComponentCollection<IKeywordSetup>, IKeywordSetupCollection
    {
        private Result FillRows(DataRow[] p_drRows)
        {
            Result l_result = Result.Success;
            List<IKeywordSetup> l_lstKeywords = new List<IKeywordSetup>();
            foreach (DataRow l_drRow in p_drRows)
            {
                l_lstKeywords.Add(KeywordSetup.FromRow(l_drRow));
            }
            l_result += Fill(l_lstKeywords);
            return l_result;
        }

        /// <summary>The keywords of the custom variables, read afresh.</summary>
        public IKeywordSetupCollection AgencyVariables
        {
            get
            {
                KeywordSetupCollection l_objKeywords = new KeywordSetupCollection();
                // A new collection read on every access, sorted by name.
                l_objKeywords.FillRows(KeywordStore.Keywords.Select("Type = " + (int)KewordType.CustomVariable, "Name"));
                return l_objKeywords;
            }
        }

        public override Result Load(DBOperativeCollection p_dbOperatives)
        {
            Result l_result = Result.Success;
            l_result += FillRows(KeywordStore.Keywords.Select(p_dbOperatives.ToFilter(), "Name"));
            return l_result;
        }

        /// <summary>The keywords whose name holds the text.</summary>
        public Result SearchKeyword(string p_sText, out DataSet p_dsKeywords)
        {
            Result l_result = Result.Success;
            DBOperativeCollection l_dbOperatives = new DBOperativeCollection();
            // A single LIKE condition on the keyword name with the trimmed text.
            l_dbOperatives.Add(new IDOperativeByCommonID("Core.DataOutput", "KeywordSetup.Name", ComparisonOperator.LIKE, Converter.CastToString(p_sText).Trim()));
            p_dsKeywords = new DataSet();
            l_result += GetKeywords(l_dbOperatives, ref p_dsKeywords);
            return l_result;
        }

        public Result GetKeywords(DBOperativeCollection p_dbOperatives, ref DataSet p_dsKeywords)
        {
            Result l_result = Result.Success;
            DataTable l_dtKeywords = KeywordStore.Keywords;
            // The caller's DataSet is replaced, not filled; the new one holds a copy of the
            // selected rows sorted by name.
            p_dsKeywords = new DataSet();
            p_dsKeywords.Tables.Add(KeywordStore.Copy(l_dtKeywords.Select(p_dbOperatives.ToFilter(), "Name"), l_dtKeywords));
            return l_result;
        }
    }
}
