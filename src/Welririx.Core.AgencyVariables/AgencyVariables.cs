using System.Collections.Generic;
using System.Data;
using System.Linq;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.DataOutput;

namespace Welririx.Core.AgencyVariables
{
    /// <summary>A variable of the agency, with the keyword that makes it a custom variable.</summary>
    public class AgencyVariables : BusinessComponent, IAgencyVariables
    {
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
        internal static KeywordDataType KeywordDataTypeOf(VariableType p_type)
        {
            switch (p_type)
            {
                case VariableType.String: return KeywordDataType.String;
                case VariableType.Int: return KeywordDataType.Integer;
                case VariableType.Float: return KeywordDataType.Float;
                case VariableType.DateTime: return KeywordDataType.Date;
                default: return KeywordDataType.None;
            }
        }

        public override Result Clear()
        {
            VariableKey = 0;
            Name = "";
            Type = VariableType.UserValue;
            ValueAsString = "";
            Comments = "";
            m_keyword.Clear();
            return base.Clear();
        }

        internal void Fill(DataRow p_row)
        {
            VariableKey = Converter.CastToInt(p_row["VariableKey"]);
            Name = Converter.CastToString(p_row["Name"]);
            Type = (VariableType)Converter.CastToInt(p_row["Type"]);
            ValueAsString = Converter.CastToString(p_row["ValueAsString"]);
            Comments = Converter.CastToString(p_row["Comments"]);
            IsLoaded = true;
        }

        /// <summary>The keyword row of a variable, if it has one.</summary>
        internal static DataRow KeywordRow(int p_iVariableKey)
        {
            return KeywordStore.Keywords.Select("Type = " + (int)KewordType.CustomVariable + " AND DetailsKey = " + p_iVariableKey).FirstOrDefault();
        }

        public override Result LoadByKey()
        {
            DataRow row = KeywordStore.Row(KeywordStore.AgencyVariables, "VariableKey", VariableKey);
            if (row == null) return NoDataFound("agency variable " + VariableKey);
            Fill(row);
            DataRow keyword = KeywordRow(VariableKey);
            m_keyword.Clear();
            if (keyword != null) m_keyword.Fill(keyword);
            return Result.Success;
        }

        private void Write(DataRow p_row)
        {
            p_row["Name"] = (Name ?? "").Trim();
            p_row["Type"] = (int)Type;
            p_row["ValueAsString"] = ValueAsString ?? "";
            p_row["Comments"] = Comments ?? "";
        }

        /// <summary>Creates the variable and its keyword "KW_name"; neither is kept when one fails.</summary>
        public Result CreateAgencyVariable()
        {
            if (string.IsNullOrEmpty((Name ?? "").Trim()))
                return new Result(this, 1, ResultSeverity.Error, "An agency variable needs a name.");
            Result result = BeginTransaction("CreateAgencyVariable");
            DataTable table = KeywordStore.AgencyVariables;
            VariableKey = DataStore.NewKey(table, "VariableKey");
            DataRow row = table.NewRow();
            row["VariableKey"] = VariableKey;
            Write(row);
            table.Rows.Add(row);
            DataStore.Save();
            m_keyword.Clear();
            m_keyword.Name = Name.Trim().StartsWith("KW_") ? Name.Trim() : "KW_" + Name.Trim();
            m_keyword.Type = KewordType.CustomVariable;
            m_keyword.DetailsKey = VariableKey;
            m_keyword.DataType = KeywordDataTypeOf(Type);
            m_keyword.Comments = Comments;
            result += m_keyword.AddKeyword();
            if (!result.IsSuccess)
            {
                RollBackTransaction("CreateAgencyVariable");
                VariableKey = 0;
                return result;
            }
            IsLoaded = true;
            return result + CommitTransaction("CreateAgencyVariable");
        }

        /// <summary>Stores the variable; its keyword takes the variable's data type and comments for UpdateKeyword.</summary>
        public Result UpdateAgencyVariable()
        {
            DataRow row = KeywordStore.Row(KeywordStore.AgencyVariables, "VariableKey", VariableKey);
            if (row == null) return new Result(this, 1, ResultSeverity.Error, "No agency variable " + VariableKey + " to update.");
            Write(row);
            DataStore.Save();
            m_keyword.DataType = KeywordDataTypeOf(Type);
            m_keyword.Comments = Comments;
            return Result.Success;
        }
    }

    public class AgencyVariablesCollection : BusinessComponentCollection<IAgencyVariables>, IAgencyVariablesCollection
    {
        private static IAgencyVariables FromRow(DataRow p_row)
        {
            var variable = new AgencyVariables();
            variable.Fill(p_row);
            return variable;
        }

        public override Result Load(DBOperativeCollection p_dbOperatives)
        {
            return Fill(KeywordStore.AgencyVariables.Select(p_dbOperatives.ToFilter(), "Name").Select(FromRow));
        }

        public IEnumerable<IAgencyVariables> LoadNotDefinedAsKeywords()
        {
            Fill(KeywordStore.AgencyVariables.Select("", "Name")
                .Where(r => AgencyVariables.KeywordRow(Converter.CastToInt(r["VariableKey"])) == null).Select(FromRow));
            return this;
        }
    }
}
