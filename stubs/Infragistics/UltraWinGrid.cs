// Stand-in for the Infragistics WinForms controls, built on Windows Forms.
// UltraGrid shows a DataTable in a DataGridView; the layout objects keep the callers' settings
// and hand on those Windows Forms can show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Only AllowEdit and NoEdit exist in this stub, while the library's Activation also has
    /// ActivateOnly and Disabled.
    /// </summary>
    public enum Activation { AllowEdit, NoEdit }
    public enum CellClickAction { EditAndSelectText, CellSelect }
    public enum HeaderClickAction { SortSingle, SortMulti }
    public enum ScrollBounds { ScrollToFill, ScrollToLastItem }
    public enum ScrollStyle { Immediate }
    public enum ViewStyleBand { OutlookGroupBy }
    public enum AutoFitStyle { None, ResizeAllColumns }
    public enum RowSizing { Default }
    public enum FilterUIType { FilterRow }
    public enum SpecialRowSeparator { FixedRows }
    public enum UltraGridAction { EnterEditMode, BelowCell }

    public delegate void CellEventHandler(object sender, CellEventArgs e);
    public delegate void BeforeCellUpdateEventHandler(object sender, BeforeCellUpdateEventArgs e);
    public delegate void RowEventHandler(object sender, RowEventArgs e);

    public class CellEventArgs : EventArgs
    {
        internal CellEventArgs(UltraGridCell cell) { Cell = cell; }
        public UltraGridCell Cell { get; }
    }

    public class BeforeCellUpdateEventArgs : CancelEventArgs
    {
        internal BeforeCellUpdateEventArgs(UltraGridCell cell, object newValue) { Cell = cell; NewValue = newValue; }
        public UltraGridCell Cell { get; }
        public object NewValue { get; }
    }

    public class RowEventArgs : EventArgs
    {
        internal RowEventArgs(UltraGridRow row) { Row = row; }
        public UltraGridRow Row { get; }
    }

    /// <summary>
    /// A caption, group-by box and filter row above a DataGridView bound to a DataView of the
    /// DataTable. Row and cell settings are kept per DataRow, so they outlast sorting and filtering.
    /// </summary>
    public class UltraGrid : Control, ISupportInitialize
    {
        internal readonly DataGridView View = new DataGridView();
        private readonly Control _caption = new Control();
        /// <summary>
        /// This box is only a label with a prompt. Dropping a column header on it groups nothing
        /// here, and ViewStyleBand is never read. In the library's OutlookGroupBy view, the rows
        /// are grouped by each column dragged into the box.
        /// </summary>
        private readonly Label _groupByBox = new Label();
        private readonly Panel _filterRow = new Panel();
        private readonly Dictionary<DataRow, UltraGridRow> _rows = new Dictionary<DataRow, UltraGridRow>();
        private object _dataSource;
        private DataView _dataView;
        private Font _boldFont;
        private Control _editingControl;
        private object _editStartValue;
        private string _lastEditText;
        private bool _cancelUpdate;
        private bool _cellUpdated;
        private UltraGridRow _editedRow;

        public UltraGrid()
        {
            View.Dock = DockStyle.Fill;
            View.AllowUserToAddRows = false;
            View.AllowUserToDeleteRows = false;
            View.AutoGenerateColumns = false;
            View.BindingContext = new BindingContext();
            View.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.True;
            View.EditingControlShowing += OnEditingControlShowing;
            View.CellBeginEdit += OnCellBeginEdit;
            View.CellValidating += OnCellValidating;
            View.CellEndEdit += OnCellEndEdit;
            View.CurrentCellChanged += OnCurrentCellChanged;
            View.CellFormatting += OnCellFormatting;
            View.DataError += (s, e) => e.ThrowException = false;
            View.ColumnWidthChanged += (s, e) => LayoutFilterRow();
            View.Scroll += (s, e) => LayoutFilterRow();
            _filterRow.Height = 22;
            _groupByBox.Height = 26;
            _groupByBox.TextAlign = ContentAlignment.MiddleLeft;
            _groupByBox.BackColor = SystemColors.ControlDark;
            _groupByBox.Text = "Drag a column header here to group by that column";
            _caption.Height = 20;
            _caption.Paint += OnCaptionPaint;
            // The last added docks first: caption on top, then group-by box, filter row, grid.
            Controls.Add(View);
            foreach (Control control in new Control[] { _filterRow, _groupByBox, _caption })
            {
                control.Dock = DockStyle.Top;
                Controls.Add(control);
            }
            DisplayLayout = new UltraGridLayout(this);
            Sync();
        }

        public UltraGridLayout DisplayLayout { get; }
        /// <summary>
        /// This is kept but read nowhere in this stub. In the library, true ends cell editing when
        /// focus leaves the grid.
        /// </summary>
        public bool ExitEditModeOnLeave { get; set; }
        public RowsCollection Rows => new RowsCollection(this);

        public event CellEventHandler CellChange;
        public event BeforeCellUpdateEventHandler BeforeCellUpdate;
        public event CellEventHandler AfterCellUpdate;
        public event RowEventHandler AfterRowUpdate;
        public event EventHandler AfterExitEditMode;

        /// <summary>A DataTable, or null.</summary>
        public object DataSource
        {
            get => _dataSource;
            set
            {
                _dataSource = value;
                _editedRow = null;
                _rows.Clear();
                // Only a DataTable gets rows here. Any other source, such as a DataSet or a list,
                // leaves the grid without rows or columns, while the library binds those sources
                // as well.
                DataTable table = value as DataTable;
                _dataView = table == null ? null : new DataView(table);
                UltraGridBand band = DisplayLayout.Bands[0];
                band.Columns.List.Clear();
                _filterRow.Controls.Clear();
                for (int i = 0; table != null && i < table.Columns.Count; i++)
                {
                    UltraGridColumn column = new UltraGridColumn(this, table.Columns[i]);
                    column.FilterBox.TextChanged += (s, e) => ApplyFilter();
                    band.Columns.List.Add(column);
                    _filterRow.Controls.Add(column.FilterBox);
                }
                BuildViewColumns(band.Columns.List);
                band.Groups.Clear();
            }
        }

        public UltraGridRow ActiveRow
        {
            get => View.CurrentCell == null ? null : RowAt(View.CurrentCell.RowIndex);
            set
            {
                int row = value == null ? -1 : IndexOf(value);
                if (row < 0)
                    View.CurrentCell = null;
                else if (View.CurrentCell == null || View.CurrentCell.RowIndex != row)
                    View.CurrentCell = View[VisibleColumns()[0].Index, row];
            }
        }

        public UltraGridCell ActiveCell
        {
            get => View.CurrentCell == null ? null : RowAt(View.CurrentCell.RowIndex).Cells[View.CurrentCell.OwningColumn.Name];
            set
            {
                int row = value == null ? -1 : IndexOf(value.Row);
                DataGridViewCell current = View.CurrentCell;
                if (row < 0)
                    View.CurrentCell = null;
                else if (current == null || current.RowIndex != row || current.OwningColumn != value.Column.ViewColumn)
                    View.CurrentCell = View[value.Column.ViewColumn.Index, row];
            }
        }

        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>
        /// EnterEditMode edits the active cell. BelowCell moves to the next editable cell to the
        /// right in the same row, still editing if the grid was.
        /// </summary>
        public void PerformAction(UltraGridAction action)
        {
            DataGridViewCell current = View.CurrentCell;
            if (current == null)
                return;
            if (action == UltraGridAction.EnterEditMode)
            {
                View.Focus();
                View.BeginEdit(true);
                return;
            }
            // In the library, BelowCell moves to the cell in the next row of the same column. This
            // stub instead walks right along the current row to the next editable visible cell,
            // and stays put if there is none.
            bool editing = View.IsCurrentCellInEditMode;
            List<DataGridViewColumn> columns = VisibleColumns();
            for (int i = columns.IndexOf(current.OwningColumn) + 1; i < columns.Count; i++)
            {
                if (IsEditable(current.RowIndex, columns[i]))
                {
                    View.CurrentCell = View[columns[i].Index, current.RowIndex];
                    if (editing)
                        View.BeginEdit(true);
                    return;
                }
            }
        }

        /// <summary>Stores the text being typed in the DataRow and ends the row's edit.</summary>
        public void UpdateData()
        {
            DataGridViewCell current = View.CurrentCell;
            if (current == null)
                return;
            UltraGridRow row = RowAt(current.RowIndex);
            if (View.IsCurrentCellInEditMode && _editingControl != null
                && _editingControl.Text != Convert.ToString(row.DataRow[current.OwningColumn.Name]))
            {
                View.CommitEdit(DataGridViewDataErrorContexts.Commit);
                if (_cancelUpdate)
                    RestoreStartValue(current.RowIndex, current.OwningColumn.Name);
                _editedRow = row;
            }
            if (_editedRow != null)
                CommitRow();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            _caption.Invalidate();
        }

        internal int RowCount => _dataView == null ? 0 : _dataView.Count;

        internal UltraGridRow RowAt(int index)
        {
            DataRow dataRow = _dataView[index].Row;
            UltraGridRow row;
            if (!_rows.TryGetValue(dataRow, out row))
                _rows[dataRow] = row = new UltraGridRow(this, dataRow);
            return row;
        }

        internal int IndexOf(UltraGridRow row)
        {
            for (int i = 0; i < RowCount; i++)
                if (_dataView[i].Row == row.DataRow)
                    return i;
            return -1;
        }

        internal string CellText(UltraGridCell cell)
        {
            DataGridViewCell current = View.CurrentCell;
            if (View.IsCurrentCellInEditMode && _editingControl != null
                && current.OwningColumn == cell.Column.ViewColumn && current.RowIndex == IndexOf(cell.Row))
                return _editingControl.Text;
            return Convert.ToString(cell.Value);
        }

        /// <summary>Hands the layout settings on to the child controls.</summary>
        internal void Sync()
        {
            UltraGridLayout layout = DisplayLayout;
            if (layout == null)
                return;
            UltraGridBand band = layout.Bands[0];
            _caption.Visible = layout.CaptionVisible == DefaultableBoolean.True;
            _caption.Invalidate();
            _groupByBox.Visible = !layout.GroupByBox.Hidden;
            DefaultableBoolean filtering = band.Override.AllowRowFiltering != DefaultableBoolean.Default
                ? band.Override.AllowRowFiltering : layout.Override.AllowRowFiltering;
            _filterRow.Visible = filtering == DefaultableBoolean.True;
            if (!_filterRow.Visible)
                band.Columns.List.ForEach(column => column.FilterBox.Text = "");
            View.RowHeadersVisible = layout.Override.RowSelectors != DefaultableBoolean.False;
            View.AutoSizeColumnsMode = layout.AutoFitStyle == AutoFitStyle.ResizeAllColumns
                ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;

            // With groups only grouped columns show, in group order, and each group's caption
            // heads its first column.
            List<UltraGridColumn> order = new List<UltraGridColumn>();
            foreach (UltraGridGroup group in band.Groups)
                order.AddRange(group.Columns.List);
            order.AddRange(band.Columns.List.FindAll(c => !order.Contains(c)));
            for (int i = 0; i < order.Count; i++)
            {
                if (order[i].ViewColumn.Index != i)
                {
                    BuildViewColumns(order);
                    break;
                }
            }
            int lines = 1;
            foreach (UltraGridColumn column in band.Columns)
            {
                UltraGridGroup group = band.Groups.GroupOf(column);
                string text = column.Header.Caption;
                if (group != null && band.GroupHeadersVisible)
                {
                    string groupText = group.Columns.List[0] == column ? group.Header.Caption : "";
                    text = band.ColHeadersVisible ? groupText + "\n" + text : groupText;
                }
                column.ViewColumn.Visible = band.Groups.Count == 0 || group != null;
                column.ViewColumn.HeaderText = text;
                column.ViewColumn.MinimumWidth = Math.Max(2, column.MinWidth);
                lines = Math.Max(lines, text.Split('\n').Length);
            }
            View.ColumnHeadersVisible = band.ColHeadersVisible || (band.Groups.Count > 0 && band.GroupHeadersVisible);
            View.ColumnHeadersHeight = lines * Font.Height + 8;
            LayoutFilterRow();
        }

        // Mono mishandles DisplayIndex, so the columns are made afresh in the order shown.
        private void BuildViewColumns(List<UltraGridColumn> order)
        {
            View.DataSource = null;
            View.Columns.Clear();
            foreach (UltraGridColumn column in order)
            {
                DataGridViewTextBoxColumn viewColumn = new DataGridViewTextBoxColumn();
                viewColumn.Name = viewColumn.DataPropertyName = column.Key;
                viewColumn.ValueType = column.DataColumn.DataType;
                viewColumn.ReadOnly = column.DataColumn.ReadOnly;
                viewColumn.Tag = column;
                column.ViewColumn = viewColumn;
                View.Columns.Add(viewColumn);
            }
            View.DataSource = _dataView;
        }

        private List<DataGridViewColumn> VisibleColumns()
        {
            List<DataGridViewColumn> columns = new List<DataGridViewColumn>();
            foreach (DataGridViewColumn column in View.Columns)
                if (column.Visible)
                    columns.Add(column);
            return columns;
        }

        private bool IsEditable(int rowIndex, DataGridViewColumn viewColumn)
        {
            return !viewColumn.ReadOnly && RowAt(rowIndex).Activation != Activation.NoEdit
                && ((UltraGridColumn)viewColumn.Tag).CellActivation != Activation.NoEdit;
        }

        private Font BoldFont => _boldFont ?? (_boldFont = new Font(Font, FontStyle.Bold));

        private void OnCaptionPaint(object sender, PaintEventArgs e)
        {
            Appearance appearance = DisplayLayout.CaptionAppearance;
            e.Graphics.Clear(appearance.BackColor.IsEmpty ? SystemColors.ActiveCaption : appearance.BackColor);
            TextRenderer.DrawText(e.Graphics, Text, appearance.FontData.Bold == DefaultableBoolean.True ? BoldFont : Font,
                _caption.ClientRectangle, appearance.ForeColor.IsEmpty ? SystemColors.ActiveCaptionText : appearance.ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        private void LayoutFilterRow()
        {
            if (!_filterRow.Visible)
                return;
            foreach (UltraGridColumn column in DisplayLayout.Bands[0].Columns)
            {
                DataGridViewColumn viewColumn = column.ViewColumn;
                Rectangle bounds = viewColumn != null && viewColumn.Index >= 0 && viewColumn.Visible
                    ? View.GetColumnDisplayRectangle(viewColumn.Index, false) : Rectangle.Empty;
                column.FilterBox.SetBounds(bounds.X, 0, bounds.Width, _filterRow.Height);
                column.FilterBox.Visible = bounds.Width > 0;
            }
        }

        /// <summary>Keeps the rows whose column text contains the column's filter box text.</summary>
        private void ApplyFilter()
        {
            StringBuilder filter = new StringBuilder();
            foreach (UltraGridColumn column in DisplayLayout.Bands[0].Columns)
            {
                if (column.FilterBox.Text.Length == 0)
                    continue;
                StringBuilder pattern = new StringBuilder();
                foreach (char c in column.FilterBox.Text)
                    pattern.Append(c == '\'' ? "''" : "[]*%".IndexOf(c) >= 0 ? "[" + c + "]" : c.ToString());
                filter.Append(filter.Length > 0 ? " AND " : "").Append("CONVERT([")
                    .Append(column.Key.Replace("]", "\\]")).Append("], 'System.String') LIKE '%").Append(pattern).Append("%'");
            }
            _dataView.RowFilter = filter.ToString();
        }

        private void OnEditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (_editingControl != null)
                _editingControl.TextChanged -= OnEditingTextChanged;
            _editingControl = e.Control;
            _editingControl.TextChanged += OnEditingTextChanged;
        }

        // CellChange on each change of the typed text; filling the editor at edit start is no change.
        private void OnEditingTextChanged(object sender, EventArgs e)
        {
            if (!View.IsCurrentCellInEditMode || _editingControl.Text == _lastEditText)
                return;
            _lastEditText = _editingControl.Text;
            CellChange?.Invoke(this, new CellEventArgs(ActiveCell));
        }

        private void OnCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            e.Cancel = !IsEditable(e.RowIndex, View.Columns[e.ColumnIndex]);
            _editStartValue = RowAt(e.RowIndex).DataRow[View.Columns[e.ColumnIndex].Name];
            _lastEditText = Convert.ToString(_editStartValue);
        }

        private void OnCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            string text = Convert.ToString(e.FormattedValue);
            if (!View.IsCurrentCellInEditMode || text == Convert.ToString(_editStartValue))
                return;
            BeforeCellUpdateEventArgs args = new BeforeCellUpdateEventArgs(RowAt(e.RowIndex).Cells[View.Columns[e.ColumnIndex].Name], text);
            BeforeCellUpdate?.Invoke(this, args);
            _cancelUpdate = args.Cancel;
            _cellUpdated = !args.Cancel;
        }

        // A cancelled update puts back the value from before the edit (mono raises no CellParsing).
        private void RestoreStartValue(int rowIndex, string key)
        {
            DataRow row = RowAt(rowIndex).DataRow;
            if (!Equals(row[key], _editStartValue))
                row[key] = _editStartValue;
        }

        private void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            string key = View.Columns[e.ColumnIndex].Name;
            if (_cancelUpdate)
                RestoreStartValue(e.RowIndex, key);
            _cancelUpdate = false;
            if (_cellUpdated)
            {
                _cellUpdated = false;
                _editedRow = RowAt(e.RowIndex);
                AfterCellUpdate?.Invoke(this, new CellEventArgs(_editedRow.Cells[key]));
            }
            AfterExitEditMode?.Invoke(this, EventArgs.Empty);
        }

        // Leaving an edited row ends its edit, which marks the DataRow modified.
        private void OnCurrentCellChanged(object sender, EventArgs e)
        {
            DataGridViewCell current = View.CurrentCell;
            if (_editedRow != null && (current == null || current.RowIndex >= RowCount || RowAt(current.RowIndex) != _editedRow))
                CommitRow();
        }

        private void CommitRow()
        {
            UltraGridRow row = _editedRow;
            _editedRow = null;
            if (row.DataRow.RowState != DataRowState.Detached && row.DataRow.RowState != DataRowState.Deleted)
                row.DataRow.EndEdit();
            AfterRowUpdate?.Invoke(this, new RowEventArgs(row));
        }

        private void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= RowCount || e.ColumnIndex < 0)
                return;
            UltraGridColumn column = (UltraGridColumn)View.Columns[e.ColumnIndex].Tag;
            Apply(column.CellAppearanceValue, e.CellStyle);
            UltraGridCell cell = RowAt(e.RowIndex).Cells.Find(column.Key);
            if (cell != null)
                Apply(cell.AppearanceValue, e.CellStyle);
        }

        private void Apply(Appearance appearance, DataGridViewCellStyle style)
        {
            if (!appearance.BackColor.IsEmpty)
                style.BackColor = appearance.BackColor;
            if (!appearance.ForeColor.IsEmpty)
                style.ForeColor = appearance.ForeColor;
            // Any value but Left centres the text in this stub, so a right alignment is drawn
            // centred, unlike in the library.
            if (appearance.TextHAlign != HAlign.Default)
                style.Alignment = appearance.TextHAlign == HAlign.Left ? DataGridViewContentAlignment.MiddleLeft : DataGridViewContentAlignment.MiddleCenter;
            if (appearance.FontData.Bold != DefaultableBoolean.Default)
                style.Font = appearance.FontData.Bold == DefaultableBoolean.True ? BoldFont : Font;
        }
    }

    public class UltraGridLayout
    {
        private readonly UltraGrid _grid;
        private DefaultableBoolean _captionVisible;
        private AutoFitStyle _autoFitStyle;

        internal UltraGridLayout(UltraGrid grid)
        {
            _grid = grid;
            GroupByBox = new GroupByBox(grid);
            Override = new UltraGridOverride(grid);
            Bands = new BandsCollection(new UltraGridBand(grid));
        }

        /// <summary>
        /// Settings of the layout whose setters do not call Sync are kept but change nothing on
        /// screen in this stub. These include Appearance, BorderStyle, the scroll-region counts,
        /// ScrollBounds, ScrollStyle and ViewStyleBand. The library applies them to the grid.
        /// </summary>
        public Appearance Appearance { get; set; } = new Appearance();
        public Appearance CaptionAppearance { get; } = new Appearance();
        public UIElementBorderStyle BorderStyle { get; set; }
        public int MaxColScrollRegions { get; set; }
        public int MaxRowScrollRegions { get; set; }
        public ScrollBounds ScrollBounds { get; set; }
        public ScrollStyle ScrollStyle { get; set; }
        public ViewStyleBand ViewStyleBand { get; set; }
        public GroupByBox GroupByBox { get; }
        public UltraGridOverride Override { get; }
        public BandsCollection Bands { get; }
        /// <summary>True shows the grid's Text above the rows.</summary>
        public DefaultableBoolean CaptionVisible { get => _captionVisible; set { _captionVisible = value; _grid.Sync(); } }
        public AutoFitStyle AutoFitStyle { get => _autoFitStyle; set { _autoFitStyle = value; _grid.Sync(); } }
    }

    public class GroupByBox
    {
        private readonly UltraGrid _grid;
        private bool _hidden;

        internal GroupByBox(UltraGrid grid) { _grid = grid; }

        public Appearance Appearance { get; set; } = new Appearance();
        public Appearance BandLabelAppearance { get; set; } = new Appearance();
        public Appearance PromptAppearance { get; set; } = new Appearance();
        public UIElementBorderStyle BorderStyle { get; set; }
        public bool Hidden { get => _hidden; set { _hidden = value; _grid.Sync(); } }
    }

    public class UltraGridOverride
    {
        private readonly UltraGrid _grid;
        private DefaultableBoolean _rowSelectors;
        private DefaultableBoolean _allowRowFiltering;

        internal UltraGridOverride(UltraGrid grid) { _grid = grid; }

        /// <summary>
        /// None of the Override appearances, border styles, CellPadding, CellClickAction,
        /// HeaderClickAction, HeaderStyle or RowSizing are used in this stub. Only a column's or
        /// cell's own CellAppearance/Appearance is drawn. Header clicks get the DataGridView sort
        /// on one column even when SortMulti is set, whereas the library applies all of these to
        /// its band.
        /// </summary>
        public Appearance ActiveCellAppearance { get; set; } = new Appearance();
        public Appearance ActiveRowAppearance { get; set; } = new Appearance();
        public Appearance CardAreaAppearance { get; set; } = new Appearance();
        public Appearance CellAppearance { get; set; } = new Appearance();
        public Appearance GroupByRowAppearance { get; set; } = new Appearance();
        public Appearance HeaderAppearance { get; set; } = new Appearance();
        public Appearance RowAppearance { get; set; } = new Appearance();
        public Appearance TemplateAddRowAppearance { get; set; } = new Appearance();
        public Appearance RowAlternateAppearance { get; } = new Appearance();
        public Appearance SpecialRowSeparatorAppearance { get; } = new Appearance();
        public UIElementBorderStyle BorderStyleCell { get; set; }
        public UIElementBorderStyle BorderStyleRow { get; set; }
        public CellClickAction CellClickAction { get; set; }
        public int CellPadding { get; set; }
        public HeaderClickAction HeaderClickAction { get; set; }
        public HeaderStyle HeaderStyle { get; set; }
        public RowSizing RowSizing { get; set; }
        /// <summary>
        /// This is kept but never read here, so the filter row shows whenever AllowRowFiltering
        /// resolves to True. In the library, filtering without FilterRow shows filter icons in the
        /// column headers instead of a filter row.
        /// </summary>
        public FilterUIType FilterUIType { get; set; }
        public SpecialRowSeparator SpecialRowSeparator { get; set; }
        public DefaultableBoolean RowSelectors { get => _rowSelectors; set { _rowSelectors = value; _grid.Sync(); } }
        /// <summary>True shows the filter row; a band's setting wins over the layout's.</summary>
        public DefaultableBoolean AllowRowFiltering { get => _allowRowFiltering; set { _allowRowFiltering = value; _grid.Sync(); } }
    }

    /// <summary>The grid has the one band 0.</summary>
    public class BandsCollection
    {
        private readonly UltraGridBand _band;

        internal BandsCollection(UltraGridBand band) { _band = band; }

        /// <summary>
        /// Any index other than 0 throws in this stub. The library holds one band per level of
        /// hierarchical data, so a source with child relations has more bands.
        /// </summary>
        public UltraGridBand this[int index] => index == 0 ? _band : throw new ArgumentOutOfRangeException(nameof(index));
    }

    public class UltraGridBand
    {
        private readonly UltraGrid _grid;
        private bool _colHeadersVisible = true;
        private bool _groupHeadersVisible = true;

        internal UltraGridBand(UltraGrid grid)
        {
            _grid = grid;
            Groups = new GroupsCollection(grid);
            Override = new UltraGridOverride(grid);
        }

        public ColumnsCollection Columns { get; } = new ColumnsCollection();
        public GroupsCollection Groups { get; }
        public UltraGridOverride Override { get; }
        /// <summary>
        /// Both are kept but unused in this stub, where the header height comes from the most lines
        /// in any header text. In the library, these set how many lines of text the column and
        /// group headers get.
        /// </summary>
        public int ColHeaderLines { get; set; }
        public int GroupHeaderLines { get; set; }
        public bool ColHeadersVisible { get => _colHeadersVisible; set { _colHeadersVisible = value; _grid.Sync(); } }
        public bool GroupHeadersVisible { get => _groupHeadersVisible; set { _groupHeadersVisible = value; _grid.Sync(); } }
    }

    public class ColumnsCollection : IEnumerable<UltraGridColumn>
    {
        internal readonly List<UltraGridColumn> List = new List<UltraGridColumn>();

        public UltraGridColumn this[string key] => List.Find(c => c.Key == key) ?? throw new KeyNotFoundException(key);
        public IEnumerator<UltraGridColumn> GetEnumerator() => List.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class UltraGridColumn
    {
        private readonly UltraGrid _grid;
        internal readonly DataColumn DataColumn;
        internal readonly Appearance CellAppearanceValue = new Appearance();
        internal readonly TextBox FilterBox = new TextBox();
        internal DataGridViewColumn ViewColumn;
        private int _minWidth;

        internal UltraGridColumn(UltraGrid grid, DataColumn dataColumn)
        {
            _grid = grid;
            DataColumn = dataColumn;
            Header = new Header(grid, dataColumn.ColumnName);
        }

        public string Key => DataColumn.ColumnName;
        public Header Header { get; }
        public Activation CellActivation { get; set; }
        public int MinWidth { get => _minWidth; set { _minWidth = value; _grid.Sync(); } }

        // Read before a change, so the grid is repainted with it.
        public Appearance CellAppearance
        {
            get
            {
                _grid.View.Invalidate();
                return CellAppearanceValue;
            }
        }
    }

    public class Header
    {
        private readonly UltraGrid _grid;
        private string _caption;

        internal Header(UltraGrid grid, string caption)
        {
            _grid = grid;
            _caption = caption;
        }

        public Appearance Appearance { get; } = new Appearance();
        public string Caption { get => _caption; set { _caption = value; _grid.Sync(); } }
    }

    public class GroupsCollection : IEnumerable<UltraGridGroup>
    {
        private readonly UltraGrid _grid;
        private readonly List<UltraGridGroup> _groups = new List<UltraGridGroup>();

        internal GroupsCollection(UltraGrid grid) { _grid = grid; }

        public UltraGridGroup this[string key] => _groups.Find(g => g.Key == key) ?? throw new KeyNotFoundException(key);
        internal int Count => _groups.Count;

        public UltraGridGroup Add(string key, string caption)
        {
            UltraGridGroup group = new UltraGridGroup(_grid, key, caption);
            _groups.Add(group);
            _grid.Sync();
            return group;
        }

        public void Clear()
        {
            _groups.Clear();
            _grid.Sync();
        }

        internal UltraGridGroup GroupOf(UltraGridColumn column) => _groups.Find(g => g.Columns.List.Contains(column));
        public IEnumerator<UltraGridGroup> GetEnumerator() => _groups.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class UltraGridGroup
    {
        internal readonly string Key;

        internal UltraGridGroup(UltraGrid grid, string key, string caption)
        {
            Key = key;
            Header = new Header(grid, caption);
            Columns = new GroupColumnsCollection(grid);
        }

        public Header Header { get; }
        public GroupColumnsCollection Columns { get; }
    }

    public class GroupColumnsCollection
    {
        private readonly UltraGrid _grid;
        internal readonly List<UltraGridColumn> List = new List<UltraGridColumn>();

        internal GroupColumnsCollection(UltraGrid grid) { _grid = grid; }

        public void Add(UltraGridColumn column)
        {
            List.Add(column);
            _grid.Sync();
        }
    }

    /// <summary>The rows as shown, after sorting and filtering.</summary>
    public class RowsCollection : IEnumerable<UltraGridRow>
    {
        private readonly UltraGrid _grid;

        internal RowsCollection(UltraGrid grid) { _grid = grid; }

        /// <summary>
        /// Filtered-out rows are left out of this count and of the indexer in this stub. In the
        /// library they stay in Rows and are only hidden, with IsFilteredOut set.
        /// </summary>
        public int Count => _grid.RowCount;
        public UltraGridRow this[int index] => _grid.RowAt(index);

        public IEnumerator<UltraGridRow> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class UltraGridRow
    {
        internal readonly UltraGrid Grid;
        internal readonly DataRow DataRow;

        internal UltraGridRow(UltraGrid grid, DataRow dataRow)
        {
            Grid = grid;
            DataRow = dataRow;
            Cells = new CellsCollection(this);
        }

        public CellsCollection Cells { get; }
        /// <summary>NoEdit makes the row's cells read-only.</summary>
        public Activation Activation { get; set; }
    }

    public class CellsCollection
    {
        private readonly UltraGridRow _row;
        private readonly Dictionary<string, UltraGridCell> _cells = new Dictionary<string, UltraGridCell>();

        internal CellsCollection(UltraGridRow row) { _row = row; }

        public UltraGridCell this[string key]
        {
            get
            {
                UltraGridCell cell = Find(key);
                if (cell == null)
                    _cells[key] = cell = new UltraGridCell(_row, _row.Grid.DisplayLayout.Bands[0].Columns[key]);
                return cell;
            }
        }

        /// <summary>By the column's position in the DataTable.</summary>
        public UltraGridCell this[int index] => this[_row.Grid.DisplayLayout.Bands[0].Columns.List[index].Key];

        internal UltraGridCell Find(string key)
        {
            UltraGridCell cell;
            return _cells.TryGetValue(key, out cell) ? cell : null;
        }
    }

    public class UltraGridCell
    {
        internal readonly Appearance AppearanceValue = new Appearance();

        internal UltraGridCell(UltraGridRow row, UltraGridColumn column)
        {
            Row = row;
            Column = column;
        }

        public UltraGridRow Row { get; }
        public UltraGridColumn Column { get; }
        public object Value => Row.DataRow[Column.Key];
        /// <summary>While the cell is edited, the text being typed.</summary>
        public string Text => Row.Grid.CellText(this);

        // Read before a change, so the grid is repainted with it.
        public Appearance Appearance
        {
            get
            {
                Row.Grid.View.Invalidate();
                return AppearanceValue;
            }
        }
    }
}
