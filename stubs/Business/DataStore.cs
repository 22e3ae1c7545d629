// Stand-in for the Welririx platform (not the real platform): the data layer. One DataSet,
// kept in the XML file the DataFile setting names, written after each change (or when the
// outermost transaction commits); a rollback restores the data as it was at the start.
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Web.Hosting;

namespace Welririx.Core.Business
{
    public static class DataStore
    {
        private static readonly object s_lock = new object();
        private static string s_file;
        private static DataSet s_data;
        private static DataSet s_snapshot;
        private static int s_depth;

        /// <summary>Held while a request works on the store; requests take turns.</summary>
        public static object SyncRoot
        {
            get { return s_lock; }
        }

        public static string FilePath
        {
            get
            {
                if (s_file != null) return s_file;
                string setting = ConfigurationManager.AppSettings["DataFile"] ?? "~/App_Data/KeywordManager.xml";
                return s_file = HostingEnvironment.IsHosted ? HostingEnvironment.MapPath(setting) : setting;
            }
            set
            {
                s_file = value;
                s_data = null;
                s_snapshot = null;
                s_depth = 0;
            }
        }

        public static DataSet Data
        {
            get
            {
                if (s_data != null) return s_data;
                var data = new DataSet("Store");
                if (File.Exists(FilePath)) data.ReadXml(FilePath, XmlReadMode.ReadSchema);
                return s_data = data;
            }
        }

        /// <summary>The table, made or widened to hold the columns ("Name" is a string, "Name:Int32" an int).</summary>
        public static DataTable Table(string name, params string[] columns)
        {
            DataTable table = Data.Tables[name] ?? Data.Tables.Add(name);
            foreach (string column in columns)
            {
                string[] parts = column.Split(':');
                if (table.Columns.Contains(parts[0])) continue;
                Type type = parts.Length > 1 ? Type.GetType("System." + parts[1]) : typeof(string);
                table.Columns.Add(parts[0], type).DefaultValue = type == typeof(string) ? (object)"" : Activator.CreateInstance(type);
            }
            return table;
        }

        /// <summary>A key not used yet in the column; keys start at 2 (1 means "none" to the applets).</summary>
        public static int NewKey(DataTable table, string column)
        {
            int max = 1;
            foreach (DataRow row in table.Rows)
                if (row.RowState != DataRowState.Deleted) max = Math.Max(max, Converter.CastToInt(row[column]));
            return max + 1;
        }

        /// <summary>Writes the data out, unless a transaction is open.</summary>
        public static void Save()
        {
            Data.AcceptChanges();
            if (s_depth > 0) return;
            string temporary = FilePath + ".tmp";
            Data.WriteXml(temporary, XmlWriteMode.WriteSchema);
            if (File.Exists(FilePath)) File.Delete(FilePath);
            File.Move(temporary, FilePath);
        }

        public static Result BeginTransaction(string name)
        {
            if (s_depth++ == 0) s_snapshot = Data.Copy();
            return Result.Success;
        }

        public static Result CommitTransaction(string name)
        {
            if (s_depth == 0) return new Result(null, 1, ResultSeverity.Error, "No transaction " + name + " to commit.");
            if (--s_depth == 0)
            {
                s_snapshot = null;
                Save();
            }
            return Result.Success;
        }

        public static Result RollBackTransaction(string name)
        {
            if (s_depth == 0) return new Result(null, 1, ResultSeverity.Error, "No transaction " + name + " to roll back.");
            s_depth = 0;
            s_data = s_snapshot;
            s_snapshot = null;
            return Result.Success;
        }
    }
}
