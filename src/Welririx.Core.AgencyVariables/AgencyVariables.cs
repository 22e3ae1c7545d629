/*
 * Keeps an agency variable as a row of KeywordStore.AgencyVariables and pairs it with a
 * custom-variable keyword whose DetailsKey holds the VariableKey. LoadByKey fills the fields from
 * the row and then fills the keyword from KeywordRow. CreateAgencyVariable writes and saves the
 * row and then adds the keyword, all inside one named transaction. UpdateAgencyVariable writes
 * only the row and passes the data type and comments on to the held keyword. The collection builds
 * one object per row through Fill, sorted by Name, and can keep only the variables that no keyword
 * row points at.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.DataOutput;

namespace Welririx.Core.AgencyVariables
{
    /// <summary>A variable of the agency, with the keyword that makes it a custom variable.</summary>
    public class AgencyVariables : BusinessComponent, IAgencyVariables
    {
        /// <summary>
        /// The keyword object is built once and then only cleared and refilled, so a reference
        /// taken from Keyword stays the same object across loads and creates.
        /// </summary>
        private readonly KeywordSetup m_keyword = new KeywordSetup();

        public AgencyVariables()
        {
            Clear();
        }

        /// <summary>The key of the agency variable.</summary>
        public int VariableKey { get; set; }

        /// <summary>The name of the agency variable.</summary>
        public string Name { get; set; }

        /// <summary>The data type of the agency variable's value.</summary>
        public VariableType Type { get; set; }

        /// <summary>The value of the agency variable, as text.</summary>
        public string ValueAsString { get; set; }

        /// <summary>What the agency variable is for.</summary>
        public string Comments { get; set; }

        public IKeywordSetup Keyword
        {
            get { return m_keyword; }
        }

        /// <summary>The keyword data type of a variable type.</summary>
        internal static KeywordDataType KeywordDataTypeOf(VariableType p_enmType)
        {
            // UserValue and any unlisted type fall through to None. Note that Int maps to Integer
            // rather than Int, and DateTime maps to Date.
            KeywordDataType l_enmDataType = KeywordDataType.None;
            switch (p_enmType)
            {
                case VariableType.String:
                    l_enmDataType = KeywordDataType.String;
                    break;
                case VariableType.Int:
                    l_enmDataType = KeywordDataType.Integer;
                    break;
                case VariableType.Float:
                    l_enmDataType = KeywordDataType.Float;
                    break;
                case VariableType.DateTime:
                    l_enmDataType = KeywordDataType.Date;
                    break;
            }
            return l_enmDataType;
        }

        public override Result Clear()
        {
            Result l_result = Result.Success;
            VariableKey = NullDefault.IntDefault;
            Name = NullDefault.StringDefault;
            // A cleared variable has Type UserValue, so a keyword made from it would get the data
            // type None.
            Type = VariableType.UserValue;
            ValueAsString = NullDefault.StringDefault;
            Comments = NullDefault.StringDefault;
            m_keyword.Clear();
            // The base result is folded in so that a failure in base.Clear reaches the caller.
            l_result += base.Clear();
            return l_result;
        }

        /// <summary>
        /// Copies the columns by name and marks the object read. The keyword is not touched here,
        /// so LoadByKey fills it separately.
        /// </summary>
        internal void Fill(DataRow p_drRow)
        {
            VariableKey = Converter.CastToInt(p_drRow["VariableKey"]);
            Name = Converter.CastToString(p_drRow["Name"]);
            Type = (VariableType)Converter.CastToInt(p_drRow["Type"]);
            ValueAsString = Converter.CastToString(p_drRow["ValueAsString"]);
            Comments = Converter.CastToString(p_drRow["Comments"]);
            IsLoaded = true;
        }

        /// <summary>The keyword row of a variable, if it has one.</summary>
        internal static DataRow KeywordRow(int p_iVariableKey)
        {
            DataRow l_drKeyword = null;
            // Matches the keyword type CustomVariable and a DetailsKey equal to the variable key.
            // When several rows match, only the first one is returned.
            DataRow[] l_drKeywords = KeywordStore.Keywords.Select("Type = " + (int)KewordType.CustomVariable + " AND DetailsKey = " + p_iVariableKey);
            if (l_drKeywords.Length > NullDefault.IntDefault)
            {
                l_drKeyword = l_drKeywords[0];
            }
            return l_drKeyword;
        }

        public override Result LoadByKey()
        {
            Result l_result = Result.Success;
            DataRow l_drRow = KeywordStore.Row(KeywordStore.AgencyVariables, "VariableKey", VariableKey);
            if (l_drRow != null)
            {
                Fill(l_drRow);
                DataRow l_drKeyword = KeywordRow(VariableKey);
                // The keyword is cleared before the optional fill, so a variable without a keyword
                // row does not keep the keyword of a previously loaded variable.
                m_keyword.Clear();
                if (l_drKeyword != null)
                {
                    m_keyword.Fill(l_drKeyword);
                }
            }
            else
            {
                // A missing row leaves the fields as they were and reports the key through
                // NoDataFound.
                l_result += NoDataFound("agency variable " + VariableKey);
            }
            return l_result;
        }

        /// <summary>
        /// The key column is not written here: CreateAgencyVariable sets it on new rows, and
        /// existing rows keep theirs. Only Name is trimmed.
        /// </summary>
        private void Write(DataRow p_drRow)
        {
            p_drRow["Name"] = Converter.CastToString(Name).Trim();
            p_drRow["Type"] = (int)Type;
            p_drRow["ValueAsString"] = Converter.CastToString(ValueAsString);
            p_drRow["Comments"] = Converter.CastToString(Comments);
        }

        /// <summary>Creates the variable and its keyword "KW_name"; neither is kept when one fails.</summary>
        public Result CreateAgencyVariable()
        {
            Result l_result = Result.Success;
            // The name is checked after trimming, so a name of spaces only is refused like an
            // empty one, and no transaction is started.
            string l_strName = Converter.CastToString(Name).Trim();
            if (l_strName == NullDefault.StringDefault)
            {
                l_result += new Result(this, 1, ResultSeverity.Error, "An agency variable needs a name.");
            }
            else
            {
                l_result += BeginTransaction("CreateAgencyVariable");
                DataTable l_dtVariables = KeywordStore.AgencyVariables;
                // The new key is taken from the table before the row is added. It is reset to the
                // int default when the keyword cannot be added.
                VariableKey = DataStore.NewKey(l_dtVariables, "VariableKey");
                DataRow l_drRow = l_dtVariables.NewRow();
                l_drRow["VariableKey"] = VariableKey;
                Write(l_drRow);
                l_dtVariables.Rows.Add(l_drRow);
                // The variable row is saved before its keyword is added.
                DataStore.Save();
                m_keyword.Clear();
                // Example: the name "Rate" becomes the keyword "KW_Rate", while "KW_Rate" stays as
                // it is. The check is case-sensitive, so "kw_Rate" becomes "KW_kw_Rate".
                if (l_strName.StartsWith("KW_"))
                {
                    m_keyword.Name = l_strName;
                }
                else
                {
                    m_keyword.Name = "KW_" + l_strName;
                }
                m_keyword.Type = KewordType.CustomVariable;
                m_keyword.DetailsKey = VariableKey;
                // The keyword's data type follows KeywordDataTypeOf, so a UserValue variable gets
                // None.
                m_keyword.DataType = KeywordDataTypeOf(Type);
                m_keyword.Comments = Comments;
                l_result += m_keyword.AddKeyword();
                // l_result also holds the result of BeginTransaction, so this check covers the
                // transaction start as well as AddKeyword.
                if (l_result.IsSuccess)
                {
                    IsLoaded = true;
                    l_result += CommitTransaction("CreateAgencyVariable");
                }
                else
                {
                    RollBackTransaction("CreateAgencyVariable");
                    VariableKey = NullDefault.IntDefault;
                }
            }
            return l_result;
        }

        /// <summary>Stores the variable; its keyword takes the variable's data type and comments for UpdateKeyword.</summary>
        public Result UpdateAgencyVariable()
        {
            Result l_result = Result.Success;
            // Looks up the row by the current VariableKey. A variable that was never loaded or
            // created has no row and gets the error.
            DataRow l_drRow = KeywordStore.Row(KeywordStore.AgencyVariables, "VariableKey", VariableKey);
            if (l_drRow != null)
            {
                // The keyword's name is not changed, even when Name has changed.
                Write(l_drRow);
                DataStore.Save();
                // These keyword values stay in memory only until Keyword.UpdateKeyword is called;
                // nothing stores them here.
                m_keyword.DataType = KeywordDataTypeOf(Type);
                m_keyword.Comments = Comments;
            }
            else
            {
                l_result += new Result(this, 1, ResultSeverity.Error, "No agency variable " + VariableKey + " to update.");
            }
            return l_result;
        }
    }

    public class AgencyVariablesCollection : BusinessComponentCollection<IAgencyVariables>, IAgencyVariablesCollection
    {
        /// <summary>
        /// Each row becomes a filled AgencyVariables, and the finished list is handed to the base
        /// Fill in one call.
        /// </summary>
        private Result FillRows(IEnumerable p_rows)
        {
            Result l_result = Result.Success;
            List<IAgencyVariables> l_lstVariables = new List<IAgencyVariables>();
            foreach (DataRow l_drRow in p_rows)
            {
                AgencyVariables l_objVariable = new AgencyVariables();
                l_objVariable.Fill(l_drRow);
                l_lstVariables.Add(l_objVariable);
            }
            l_result += Fill(l_lstVariables);
            return l_result;
        }

        public override Result Load(DBOperativeCollection p_dbOperatives)
        {
            Result l_result = Result.Success;
            // The filter text comes from the operatives, and the rows are sorted by Name.
            l_result += FillRows(KeywordStore.AgencyVariables.Select(p_dbOperatives.ToFilter(), "Name"));
            return l_result;
        }

        public IEnumerable<IAgencyVariables> LoadNotDefinedAsKeywords()
        {
            ArrayList l_alVariables = new ArrayList();
            // Walks the rows sorted by Name and keeps each one for which KeywordRow finds no
            // custom-variable keyword.
            foreach (DataRow l_drRow in KeywordStore.AgencyVariables.Select(NullDefault.StringDefault, "Name"))
            {
                if (AgencyVariables.KeywordRow(Converter.CastToInt(l_drRow["VariableKey"])) == null)
                {
                    l_alVariables.Add(l_drRow);
                }
            }
            // Returns the collection itself, which now holds only the variables that have no
            // keyword.
            FillRows(l_alVariables);
            return this;
        }
    }
}
