// Stand-in for the Welririx platform (not the real platform): the grid. Its rows live in a
// GridState (the DataTable it was given, the selection, the deleted and updated rows);
// it renders as an ASP.NET Table with selection inputs and action links.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
    /// <summary>A column of a Grid; DataField (else its id) names the DataTable column it shows.</summary>
    public class GridColumn : Control
    {
        private string m_field;

        public string DataField
        {
            get { return m_field ?? ID; }
            set { m_field = value; }
        }

        public string HeaderText { get; set; }

        /// <summary>The cell can be edited; the row's update action posts it.</summary>
        public bool Editable { get; set; }
    }

    public class GridState
    {
        private DataTable m_table;
        private readonly List<string> m_selected = new List<string>();
        private readonly ArrayList m_deleted = new ArrayList();

        public GridState()
        {
            UpdatedRows = new GridRowCollection();
        }

        /// <summary>Column holding the row keys; the first column when not set.</summary>
        public string KeyColumn { get; set; }

        public DataView Data
        {
            get { return m_table == null ? null : new DataView(m_table); }
        }

        public object DataSource
        {
            get { return Data; }
        }

        public ArrayList DeletedKeys
        {
            get { return m_deleted; }
        }

        public object SelectedKey { get; set; }

        public GridRowCollection UpdatedRows { get; internal set; }

        public GridRowCollection SelectedRows
        {
            get
            {
                var rows = new GridRowCollection();
                if (m_table == null) return rows;
                foreach (DataRow row in m_table.Rows)
                    if (row.RowState != DataRowState.Deleted && m_selected.Contains(KeyText(row))) rows.Add(RowOf(row));
                return rows;
            }
        }

        internal IEnumerable<DataRow> Rows
        {
            get { return m_table == null ? Enumerable.Empty<DataRow>() : m_table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted); }
        }

        internal DataTable Table
        {
            get { return m_table; }
        }

        internal object KeyOf(DataRow row)
        {
            if (m_table.Columns.Count == 0) return null;
            return KeyColumn != null && m_table.Columns.Contains(KeyColumn) ? row[KeyColumn] : row[0];
        }

        internal string KeyText(DataRow row)
        {
            return Converter.CastToString(KeyOf(row));
        }

        internal bool IsSelected(DataRow row)
        {
            return m_selected.Contains(KeyText(row));
        }

        internal void SetSelection(IEnumerable<string> keys)
        {
            m_selected.Clear();
            m_selected.AddRange(keys);
        }

        internal static GridRow RowOf(DataRow row)
        {
            var result = new GridRow();
            foreach (DataColumn column in row.Table.Columns)
                result.Cells.Add(new GridCell { Column = new GridColumnInfo { ID = column.ColumnName }, Value = row[column] });
            return result;
        }

        public Result AddData(DataTable table)
        {
            m_table = table;
            m_selected.Clear();
            SelectedKey = null;
            return Result.Success;
        }

        public Result AddData(DataTable table, bool append)
        {
            if (append && m_table != null && table != null)
            {
                m_table.Merge(table);
                return Result.Success;
            }
            return AddData(table);
        }

        public Result ClearData()
        {
            return AddData(null);
        }

        /// <summary>Where Refresh(true) reads the rows from, for a grid bound to a component collection.</summary>
        internal Func<DataTable> Source { get; set; }

        public Result Refresh(bool reload)
        {
            if (reload && Source != null) return AddData(Source());
            var keys = new HashSet<string>(Rows.Select(KeyText));
            m_selected.RemoveAll(k => !keys.Contains(k));
            return Result.Success;
        }

        public Result SelectRowByKey(object key, bool select)
        {
            string text = Converter.CastToString(key);
            m_selected.Remove(text);
            if (select) m_selected.Add(text);
            return Result.Success;
        }

        public Result ClearSelections()
        {
            m_selected.Clear();
            SelectedKey = null;
            return Result.Success;
        }

        public class GridColumnInfo
        {
            public string ID { get; set; }
        }

        public class GridCell
        {
            public GridColumnInfo Column { get; set; }
            public object Value { get; set; }
        }

        public class GridCellCollection : List<GridCell>
        {
            public GridCell this[string columnId]
            {
                get { return this.FirstOrDefault(c => c.Column.ID == columnId); }
            }
        }

        public class GridRow
        {
            private readonly GridCellCollection m_cells = new GridCellCollection();

            public GridCellCollection Cells
            {
                get { return m_cells; }
            }
        }

        public class GridRowCollection : List<GridRow>
        {
        }
    }

    /// <summary>A grid of rows from a DataTable, with GridColumn children naming the columns shown.</summary>
    [ParseChildren(false), PersistChildren(true)]
    public class Grid : WebControl, IModelControl
    {
        private ControlModel m_model = new ControlModel();
        private readonly List<GridColumn> m_columns = new List<GridColumn>();

        public Grid() : base(HtmlTextWriterTag.Div)
        {
        }

        public ControlModel Model
        {
            get { return m_model; }
            set
            {
                m_model = value;
                Sync();
                if (string.IsNullOrEmpty(m_model.Bind) || m_model.View == null) return;
                ControlModel model = m_model;
                State.Source = () => ControlBinding.TableOf(model);
                if (State.Table == null) State.Refresh(true);
            }
        }

        /// <summary>Id in the CompList of a component collection whose items are the rows (refreshed by Refresh(true)).</summary>
        public string Bind
        {
            get { return m_model.Bind; }
            set { m_model.Bind = value; }
        }

        public GridState State
        {
            get { return m_model.Ensure<GridState>("Grid"); }
        }

        public override bool Visible
        {
            get { return base.Visible; }
            set { m_model.Visible = value; base.Visible = value; }
        }

        public override bool Enabled
        {
            get { return m_model.Enabled; }
            set { m_model.Enabled = value; base.Enabled = value; }
        }

        /// <summary>None, Single or Multiple: check boxes to select rows with.</summary>
        public string SelectionMode
        {
            get { return m_model.Get("SelectionMode", "None"); }
            set { m_model.Set("SelectionMode", value); }
        }

        public string KeyColumn
        {
            get { return State.KeyColumn; }
            set { State.KeyColumn = value; }
        }

        public string SelectEvent
        {
            get { return ControlBinding.EventOf(m_model, "select"); }
            set { ControlBinding.SetEvent(m_model, "select", value); }
        }

        public string SelectText
        {
            get { return m_model.Get("SelectText", "Select"); }
            set { m_model.Set("SelectText", value); }
        }

        public string EditEvent
        {
            get { return ControlBinding.EventOf(m_model, "edit"); }
            set { ControlBinding.SetEvent(m_model, "edit", value); }
        }

        public string DeleteEvent
        {
            get { return ControlBinding.EventOf(m_model, "delete"); }
            set { ControlBinding.SetEvent(m_model, "delete", value); }
        }

        public string UpdateEvent
        {
            get { return ControlBinding.EventOf(m_model, "update"); }
            set { ControlBinding.SetEvent(m_model, "update", value); }
        }

        public Result AddData(DataTable table)
        {
            return State.AddData(table);
        }

        public Result AddData(DataTable table, bool append)
        {
            return State.AddData(table, append);
        }

        protected override void AddParsedSubObject(object obj)
        {
            var column = obj as GridColumn;
            if (column != null) m_columns.Add(column);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ControlBinding.Attach(this);
        }

        private List<string> Columns(DataTable table)
        {
            if (m_columns.Count > 0) return m_columns.Where(c => c.Visible).Select(c => c.DataField).ToList();
            return table == null ? new List<string>() : table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
        }

        private string InputName(string part)
        {
            return UniqueID + "$" + part;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Controls.Clear();
            GridState state = State;
            DataTable table = state.Table;
            var grid = new Table { CssClass = "grid" };
            var header = new TableHeaderRow();
            List<string> columns = Columns(table);
            bool selecting = SelectionMode != "None" && Enabled;
            if (selecting) header.Cells.Add(new TableHeaderCell());
            foreach (string column in columns)
            {
                GridColumn declared = m_columns.FirstOrDefault(c => c.DataField == column);
                header.Cells.Add(new TableHeaderCell { Text = HttpUtility.HtmlEncode(declared != null && declared.HeaderText != null ? declared.HeaderText : column) });
            }
            grid.Rows.Add(header);
            int index = 0;
            foreach (DataRow row in state.Rows)
            {
                var line = new TableRow();
                string position = index.ToString();
                if (selecting)
                {
                    string type = SelectionMode == "Single" ? "radio" : "checkbox";
                    line.Cells.Add(new TableCell
                    {
                        Text = "<input type=\"" + type + "\" name=\"" + InputName("sel") + "\" value=\"" + position + "\""
                            + (state.IsSelected(row) ? " checked=\"checked\"" : "") + " />"
                    });
                }
                foreach (string column in columns)
                {
                    GridColumn declared = m_columns.FirstOrDefault(c => c.DataField == column);
                    string value = table.Columns.Contains(column) ? Converter.CastToString(row[column]) : "";
                    if (declared != null && declared.Editable && Enabled)
                        line.Cells.Add(new TableCell
                        {
                            Text = "<input type=\"text\" name=\"" + InputName(column + "$" + position) + "\" value=\""
                                + HttpUtility.HtmlAttributeEncode(value) + "\" />"
                        });
                    else
                        line.Cells.Add(new TableCell { Text = HttpUtility.HtmlEncode(value) });
                }
                AddAction(line, "select", SelectText, position);
                AddAction(line, "update", "Apply", position);
                AddAction(line, "edit", "Edit", position);
                AddAction(line, "delete", "Delete", position);
                grid.Rows.Add(line);
                index++;
            }
            if (index == 0)
            {
                var empty = new TableRow();
                empty.Cells.Add(new TableCell { Text = "No records.", ColumnSpan = Math.Max(1, columns.Count + (selecting ? 1 : 0)) });
                grid.Rows.Add(empty);
            }
            Controls.Add(grid);
        }

        private void AddAction(TableRow line, string action, string text, string position)
        {
            if (ControlBinding.EventOf(m_model, action) == null || !Enabled) return;
            var cell = new TableCell();
            cell.Controls.Add(new HyperLink
            {
                Text = HttpUtility.HtmlEncode(text),
                NavigateUrl = ControlBinding.PostBackLink(this, m_model, action, position)
            });
            line.Cells.Add(cell);
        }

        private DataRow RowAt(string position)
        {
            int index = Converter.CastToInt(position);
            return State.Rows.Skip(index).FirstOrDefault();
        }

        public void TakePosted(NameValueCollection form)
        {
            GridState state = State;
            if (!Enabled || !Visible || state.Table == null) return;
            List<DataRow> rows = state.Rows.ToList();
            if (SelectionMode != "None")
            {
                string[] posted = form.GetValues(InputName("sel")) ?? new string[0];
                state.SetSelection(posted.Select(p => Converter.CastToInt(p)).Where(i => i >= 0 && i < rows.Count)
                    .Select(i => state.KeyText(rows[i])));
            }
            var updated = new List<DataRow>();
            foreach (GridColumn column in m_columns.Where(c => c.Editable && state.Table.Columns.Contains(c.DataField)))
                for (int i = 0; i < rows.Count; i++)
                {
                    string posted = form[InputName(column.DataField + "$" + i)];
                    object value;
                    if (posted == null || Converter.CastToString(rows[i][column.DataField]) == posted
                        || !ControlBinding.TryConvert(posted, state.Table.Columns[column.DataField].DataType, out value)) continue;
                    rows[i][column.DataField] = value ?? DBNull.Value;
                    if (!updated.Contains(rows[i])) updated.Add(rows[i]);
                }
            var changed = new GridState.GridRowCollection();
            changed.AddRange(updated.Select(GridState.RowOf));
            state.UpdatedRows = changed;
        }

        public object GetValue()
        {
            return State;
        }

        public void SetValue(object value)
        {
            var table = value as DataTable;
            State.AddData(table);
        }

        public bool HandleEvent(string action, string argument, out string method, out object[] args)
        {
            method = ControlBinding.EventOf(m_model, action);
            args = new object[0];
            GridState state = State;
            DataRow row = RowAt(argument);
            if (row == null) return false;
            object key = state.KeyOf(row);
            switch (action)
            {
                case "select":
                    state.SetSelection(new[] { state.KeyText(row) });
                    state.SelectedKey = key;
                    break;
                case "edit":
                    args = new[] { key };
                    break;
                case "delete":
                    state.DeletedKeys.Clear();
                    state.DeletedKeys.Add(key);
                    break;
                case "update":
                    state.UpdatedRows = new GridState.GridRowCollection { GridState.RowOf(row) };
                    break;
            }
            return method != null;
        }

        public void Sync()
        {
            base.Visible = m_model.Visible;
            base.Enabled = m_model.Enabled;
        }
    }
}
