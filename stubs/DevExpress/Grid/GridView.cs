// Stand-in for XtraGrid BaseView/GridView: rows of a bound list (sorted, grouped, searched), focus, selection, unbound columns, display texts and layout text.
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Text;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Base
{
    /// <summary>A view of a grid control's data.</summary>
    public abstract class BaseView : Component, ISupportInitialize
    {
        private GridControl _grid;
        public string Name { get; set; }
        public GridControl GridControl
        {
            get => _grid;
            set { if (_grid == value) return; _grid = value; if (value != null && value.MainView == null) value.MainView = this; }
        }
        public void BeginInit() { }
        public void EndInit() { }
        internal abstract void OnDataSourceChanged(object dataSource);
        internal abstract void Attach(GridControl grid);
        internal abstract void Detach(GridControl grid);
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Views.Base;

    /// <summary>Rows and columns over a list. Row handles: 0.. for data rows in shown order, -1.. for group rows, int.MinValue for none.</summary>
    public partial class GridView : BaseView
    {
        internal const int NoRow = int.MinValue;

        internal sealed class GroupRow
        {
            public int Level, Start, End;
            public GridColumn Column;
            public object Value;
            public string Key;
            public List<GroupRow> Children = new();
        }

        private object _dataSource;
        private IList _list;
        private PropertyDescriptorCollection _props;
        private IBindingList _hooked;
        private bool _dirty = true;
        private int _updateLock;
        private List<int> _rows = new();              // handle -> list index
        private Dictionary<int, int> _handleOfList = new();
        private List<GroupRow> _groups = new();        // group handle -(i+1)
        private List<int> _display = new();            // shown line -> row handle
        private Dictionary<int, int> _lineOf = new();
        private readonly HashSet<string> _expanded = new();
        private readonly HashSet<int> _selected = new(); // list indices
        private int _focusedList = -1;                   // list index of the focused data row
        private object _focusedRecord;                   // the focused data row's record, kept when the list changes
        private int _focused = NoRow;                    // focused row handle
        private string _findText = "";
        private readonly Dictionary<(int, GridColumn), object> _unbound = new();

        public GridView()
        {
            Columns = CreateColumnCollection();
            OptionsBehavior.Changed = OnColumnsChanged; // the editors' read-only state follows at once
        }

        protected virtual GridColumnCollection CreateColumnCollection() => new(this);

        public GridColumnCollection Columns { get; }
        internal List<GridColumn> VisibleColumnsList { get; } = new();
        internal List<GridColumn> GroupedColumns => Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToList();
        public GridOptionsBehavior OptionsBehavior { get; } = new();
        public GridOptionsView OptionsView { get; } = new();
        public GridOptionsSelection OptionsSelection { get; } = new();
        public GridOptionsFind OptionsFind { get; } = new();
        public GridOptionsDetail OptionsDetail { get; } = new();
        public OptionsLayoutGrid OptionsLayout { get; } = new();
        public GridViewAppearances Appearance { get; } = new();
        public GridGroupSummaryItemCollection GroupSummary { get; } = new();
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public ScrollVisibility HorzScrollVisibility { get; set; }
        public ScrollVisibility VertScrollVisibility { get; set; }
        private int _rowHeight = -1;
        public int RowHeight { get => _rowHeight; set { _rowHeight = value; OnColumnsChanged(); } }

        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event SelectionChangedEventHandler SelectionChanged;
        public event EventHandler DoubleClick;
        public event EventHandler Click;
        public event KeyEventHandler KeyDown;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseDown;
        public event CustomColumnDataEventHandler CustomUnboundColumnData;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event RowStyleEventHandler RowStyle;
        public event RowCellStyleEventHandler RowCellStyle;
        public event PopupMenuShowingEventHandler PopupMenuShowing;
        public event CustomRowCellEditEventHandler CustomRowCellEdit;
        public event EventHandler<CellValueChangedEventArgs> CellValueChanged;
        public event EventHandler<LayoutUpgradeEventArgs> LayoutUpgrade;

        public virtual GridColumn CreateColumn() => new GridColumn();

        // ---------------------------------------------------------------- data source and shape

        /// <summary>Takes the list (again): its rows and fields are read anew; the same list keeps its focused record.</summary>
        internal override void OnDataSourceChanged(object dataSource)
        {
            if (_hooked != null) _hooked.ListChanged -= OnListChanged;
            if (dataSource != _dataSource) _focusedList = -1;
            _dataSource = dataSource;
            _hooked = dataSource as IBindingList;
            if (_hooked != null) _hooked.ListChanged += OnListChanged;
            _selected.Clear();
            _unbound.Clear();
            ReadSource();
            if (Columns.Count == 0 && _props != null) PopulateColumns();
            Invalidate();
        }

        private void ReadSource()
        {
            _list = _dataSource == null ? null : ListBindingHelper.GetList(_dataSource) as IList;
            _props = _dataSource == null ? null : ListBindingHelper.GetListItemProperties(_dataSource);
        }

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged && !_dirty && e.NewIndex >= 0 && e.NewIndex < (_list?.Count ?? 0))
            {
                foreach (var c in Columns.Where(c => c.IsUnbound)) _unbound.Remove((e.NewIndex, c));
                if (_sortOrGroupFields().Contains(e.PropertyDescriptor?.Name ?? "")) Invalidate();
                else Grid?.InvalidateRowOf(this, e.NewIndex);
                return;
            }
            if (e.ListChangedType is ListChangedType.ItemAdded or ListChangedType.ItemDeleted or ListChangedType.Reset or ListChangedType.ItemMoved)
            {
                _unbound.Clear();
                if (e.ListChangedType != ListChangedType.ItemAdded) _selected.Clear();
            }
            if (e.ListChangedType is ListChangedType.PropertyDescriptorAdded or ListChangedType.PropertyDescriptorChanged or ListChangedType.PropertyDescriptorDeleted or ListChangedType.Reset)
                _props = _dataSource == null ? null : ListBindingHelper.GetListItemProperties(_dataSource);
            Invalidate();
            // A focused record that is removed loses the focus at once (FocusedRowChanged), not at the next read.
            if (e.ListChangedType is ListChangedType.ItemDeleted or ListChangedType.Reset && _focusedRecord != null && _updateLock == 0) EnsureRows();
        }

        private HashSet<string> _sortOrGroupFields() => new(Columns.Where(c => c.SortOrder != ColumnSortOrder.None || c.GroupIndex >= 0).Select(c => c.FieldName));

        /// <summary>Creates a column for each field of the data source's items.</summary>
        public void PopulateColumns()
        {
            ReadSource();
            Columns.Clear();
            if (_props == null) return;
            foreach (PropertyDescriptor pd in _props)
            {
                var display = pd.Attributes[typeof(DisplayAttribute)] as DisplayAttribute;
                if (display?.GetAutoGenerateField() == false) continue;
                var col = CreateColumn();
                col.FieldName = pd.Name;
                col.Name = "col" + pd.Name;
                col.Caption = display?.GetName() ?? (pd.DisplayName != pd.Name ? pd.DisplayName : SplitWords(pd.Name));
                col.DataType = Nullable.GetUnderlyingType(pd.PropertyType) ?? pd.PropertyType;
                col.FormatString = (pd.Attributes[typeof(DisplayFormatAttribute)] as DisplayFormatAttribute)?.DataFormatString;
                if (col.FormatString != null && col.FormatString.StartsWith("{0:")) col.FormatString = col.FormatString.Substring(3).TrimEnd('}');
                col.Visible = true;
                Columns.Add(col);
            }
        }

        private static string SplitWords(string name)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1])) sb.Append(' ');
                sb.Append(name[i]);
            }
            return sb.ToString();
        }

        internal void OnColumnsChanged() => Grid?.ColumnsChanged(this);
        internal void OnColumnWidthChanged(GridColumn column) => Grid?.ColumnWidthChanged(this, column);
        internal void OnDataShapeChanged() => Invalidate();

        /// <summary>Marks the rows to be worked out again (on the next read, and shown soon after).</summary>
        private void Invalidate()
        {
            _dirty = true;
            _editors.Clear();
            if (_updateLock == 0) Grid?.ScheduleSync(this);
        }

        public void BeginDataUpdate() => _updateLock++;
        public void EndDataUpdate()
        {
            if (_updateLock > 0) _updateLock--;
            if (_updateLock == 0) { _dirty = true; EnsureRows(); Grid?.SyncNow(this); }
        }
        /// <summary>
        /// BeginUpdate and EndUpdate share the data lock in this stub, so EndUpdate also rebuilds
        /// the rows (search, sorting, grouping) and focus. In XtraGrid, BeginUpdate/EndUpdate only
        /// hold back repainting, and BeginDataUpdate/EndDataUpdate are the pair that hold back
        /// re-sorting and regrouping.
        /// </summary>
        public void BeginUpdate() => BeginDataUpdate();
        public void EndUpdate() => EndDataUpdate();

        /// <summary>Reads the data again (unbound values included) and shows it.</summary>
        public void RefreshData()
        {
            ReadSource();
            _unbound.Clear();
            _editors.Clear();
            _dirty = true;
            EnsureRows();
            Grid?.SyncNow(this);
        }

        public void RefreshRow(int rowHandle)
        {
            EnsureRows();
            if (rowHandle >= 0 && rowHandle < _rows.Count)
            {
                foreach (var c in Columns) { _unbound.Remove((_rows[rowHandle], c)); _editors.Remove((_rows[rowHandle], c)); }
                Grid?.InvalidateRowOf(this, _rows[rowHandle]);
            }
        }

        /// <summary>
        /// The column argument is ignored in this stub: the whole row's cached unbound values and
        /// editors are dropped and the row is repainted, where XtraGrid refreshes only the given
        /// cell.
        /// </summary>
        public void RefreshRowCell(int rowHandle, GridColumn column) => RefreshRow(rowHandle);

        /// <summary>Works the shown rows out: search, sorting, grouping; keeps the focused record.</summary>
        internal void EnsureRows()
        {
            if (!_dirty) return;
            _dirty = false;
            var count = _list?.Count ?? 0;
            var indices = Enumerable.Range(0, count);
            if (!string.IsNullOrWhiteSpace(_findText))
            {
                var cols = VisibleColumnsList.ToList();
                var words = _findText.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                indices = indices.Where(i => words.All(w => cols.Any(c => (GetDisplayTextByList(i, c) ?? "").IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0)));
            }
            var keys = GroupedColumns.Select(c => (c, desc: c.SortOrder == ColumnSortOrder.Descending))
                .Concat(Columns.Where(c => c.SortOrder != ColumnSortOrder.None && c.GroupIndex < 0).OrderBy(c => c.SortIndex).Select(c => (c, desc: c.SortOrder == ColumnSortOrder.Descending)))
                .ToList();
            var rows = indices.ToList();
            if (keys.Count > 0)
            {
                var values = rows.ToDictionary(i => i, i => keys.Select(k => GetListValue(i, k.c)).ToArray());
                rows.Sort((a, b) =>
                {
                    for (var k = 0; k < keys.Count; k++)
                    {
                        var r = CompareValues(values[a][k], values[b][k]);
                        if (r != 0) return keys[k].desc ? -r : r;
                    }
                    return a.CompareTo(b);
                });
            }
            _rows = rows;
            _handleOfList = new Dictionary<int, int>();
            for (var h = 0; h < rows.Count; h++) _handleOfList[rows[h]] = h;
            BuildGroups();
            _selected.RemoveWhere(i => i >= count);
            var prev = _focused;
            var prevRecord = _focusedRecord;
            // The focused record where it is now; when it is gone, the row that took its place.
            var at = prevRecord == null ? -1 : _focusedList >= 0 && _focusedList < count && ReferenceEquals(_list[_focusedList], prevRecord) ? _focusedList : _list?.IndexOf(prevRecord) ?? -1;
            if (at < 0 && prevRecord != null) at = Math.Min(_focusedList, count - 1);
            _focused = at >= 0 && _handleOfList.TryGetValue(at, out var fh) ? fh : (_rows.Count > 0 ? FirstDataHandleShown() : NoRow);
            _focusedList = _focused >= 0 ? _rows[_focused] : -1;
            _focusedRecord = _focusedList >= 0 ? _list[_focusedList] : null;
            var changed = prev != _focused || !ReferenceEquals(prevRecord, _focusedRecord);
            if (changed || _focused == NoRow) OnFocusedChanged(prev, changed);
        }

        private int FirstDataHandleShown() => _display.Count > 0 ? _display[0] : 0;

        internal static int CompareValues(object x, object y)
        {
            if (x is DBNull) x = null;
            if (y is DBNull) y = null;
            if (x == null) return y == null ? 0 : -1;
            if (y == null) return 1;
            if (x.GetType() == y.GetType() && x is IComparable cx) return cx.CompareTo(y);
            if (x is IConvertible && y is IConvertible && !(x is string) && !(y is string))
                try { return Convert.ToDecimal(x).CompareTo(Convert.ToDecimal(y)); } catch { }
            return string.Compare(Convert.ToString(x), Convert.ToString(y), StringComparison.CurrentCultureIgnoreCase);
        }

        private void BuildGroups()
        {
            _groups = new List<GroupRow>();
            var gcols = GroupedColumns;
            var top = new List<GroupRow>();
            if (gcols.Count > 0) Split(top, 0, _rows.Count, 0, "", gcols);
            _display = new List<int>();
            if (gcols.Count == 0) _display.AddRange(Enumerable.Range(0, _rows.Count));
            else foreach (var g in top) Show(g);
            _lineOf = new Dictionary<int, int>();
            for (var i = 0; i < _display.Count; i++) _lineOf[_display[i]] = i;
        }

        private void Split(List<GroupRow> into, int start, int end, int level, string parentKey, List<GridColumn> gcols)
        {
            var col = gcols[level];
            var i = start;
            while (i < end)
            {
                var value = GetListValue(_rows[i], col);
                var j = i + 1;
                while (j < end && CompareValues(GetListValue(_rows[j], col), value) == 0) j++;
                var g = new GroupRow { Level = level, Start = i, End = j, Column = col, Value = value, Key = parentKey + "\u001f" + col.FieldName + "=" + Convert.ToString(value, CultureInfo.InvariantCulture) };
                _groups.Add(g);
                into.Add(g);
                if (level + 1 < gcols.Count) Split(g.Children, i, j, level + 1, g.Key, gcols);
                i = j;
            }
        }

        private void Show(GroupRow g)
        {
            _display.Add(-(_groups.IndexOf(g) + 1));
            if (!_expanded.Contains(g.Key)) return;
            if (g.Children.Count > 0) foreach (var c in g.Children) Show(c);
            else for (var h = g.Start; h < g.End; h++) _display.Add(h);
        }

        internal GroupRow GetGroup(int handle) => handle < 0 && handle != NoRow && -handle - 1 < _groups.Count ? _groups[-handle - 1] : null;

        internal int LineCount { get { EnsureRows(); return _display.Count; } }
        internal int HandleAtLine(int line) { EnsureRows(); return line >= 0 && line < _display.Count ? _display[line] : NoRow; }
        internal int LineOfHandle(int handle) { EnsureRows(); return _lineOf.TryGetValue(handle, out var l) ? l : -1; }

        public void ExpandGroupLevel(int level)
        {
            EnsureRows();
            foreach (var g in _groups.Where(g => g.Level == level)) _expanded.Add(g.Key);
            BuildGroups();
            Grid?.SyncNow(this);
        }

        internal void ToggleGroup(int handle)
        {
            var g = GetGroup(handle);
            if (g == null) return;
            if (!_expanded.Remove(g.Key)) _expanded.Add(g.Key);
            BuildGroups();
            Grid?.SyncNow(this);
        }

        /// <summary>Expands the groups holding a data row, so it is shown.</summary>
        private void Reveal(int handle)
        {
            var changed = false;
            foreach (var g in _groups.Where(g => handle >= g.Start && handle < g.End))
                changed |= _expanded.Add(g.Key);
            if (changed) BuildGroups();
        }

        internal string GroupText(int handle)
        {
            var g = GetGroup(handle);
            if (g == null) return "";
            var text = $"{g.Column.CustomizationSearchCaption}: {GetDisplayTextByList(_rows[g.Start], g.Column)}";
            var sums = GroupSummary.Select(s =>
            {
                var col = Columns.ColumnByFieldName(s.FieldName);
                var values = Enumerable.Range(g.Start, g.End - g.Start).Select(h => col == null ? null : GetListValue(_rows[h], col)).ToList();
                return s.Format(s.Calculate(values));
            }).Where(s => s != null).ToList();
            return sums.Count > 0 ? $"{text} ({string.Join(", ", sums)})" : text;
        }

        internal int GroupLevel(int handle) => GetGroup(handle)?.Level ?? 0;
        internal bool IsExpanded(int handle) => GetGroup(handle) is { } g && _expanded.Contains(g.Key);

        // ---------------------------------------------------------------- values and texts

        internal object GetListValue(int listIndex, GridColumn column)
        {
            if (_list == null || listIndex < 0 || listIndex >= _list.Count || column == null) return null;
            var row = _list[listIndex];
            if (column.IsUnbound)
            {
                if (_unbound.TryGetValue((listIndex, column), out var cached)) return cached;
                var e = new CustomColumnDataEventArgs(column, listIndex, row, null, true);
                CustomUnboundColumnData?.Invoke(this, e);
                if (e.Value != null) _unbound[(listIndex, column)] = e.Value;
                return e.Value;
            }
            return GetFieldValue(row, column.FieldName);
        }

        private object GetFieldValue(object row, string field)
        {
            if (row == null || string.IsNullOrEmpty(field)) return null;
            var pd = _props?.Find(field, false) ?? TypeDescriptor.GetProperties(row).Find(field, false);
            if (pd == null) return null;
            try { return pd.GetValue(row); } catch (Exception) { return null; }
        }

        /// <summary>The repository item that shows/edits a cell (the column's, or the one CustomRowCellEdit picks).</summary>
        internal RepositoryItem GetCellEditor(int handle, GridColumn column)
        {
            var item = column?.ColumnEdit;
            if (CustomRowCellEdit == null || handle < 0 || !IsDataRow(handle)) return item;
            var key = (_rows[handle], column);
            if (_editors.TryGetValue(key, out var cached)) return cached;
            var e = new CustomRowCellEditEventArgs(handle, column, item);
            CustomRowCellEdit(this, e);
            return _editors[key] = e.RepositoryItem;
        }

        private readonly Dictionary<(int, GridColumn), RepositoryItem> _editors = new();

        internal string GetDisplayTextByList(int listIndex, GridColumn column, RepositoryItem item = null)
        {
            var value = GetListValue(listIndex, column);
            string text;
            item ??= column.ColumnEdit;
            if (item != null) text = item.GetDisplayText(value);
            else if (value == null || value is DBNull) text = "";
            else if (value is bool b) text = b ? "Да" : "Нет";
            else if (value is Enum) text = XtraEditors.Controls.EnumText.Of(value);
            else if (!string.IsNullOrEmpty(column.FormatString) && value is IFormattable f) text = f.ToString(column.FormatString, CultureInfo.CurrentCulture);
            else if (value is DateTime d) text = d.TimeOfDay == TimeSpan.Zero ? d.ToString("d") : d.ToString("g");
            else if (value is byte[] or Image) text = "";
            else text = Convert.ToString(value, CultureInfo.CurrentCulture);
            if (CustomColumnDisplayText == null) return text;
            var e = new CustomColumnDisplayTextEventArgs(column, listIndex, value, text);
            CustomColumnDisplayText(this, e);
            return e.DisplayText;
        }

        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            EnsureRows();
            if (rowHandle >= 0 && rowHandle < _rows.Count) return GetDisplayTextByList(_rows[rowHandle], column, GetCellEditor(rowHandle, column));
            return GetGroup(rowHandle) is { } g && g.Column == column ? GetDisplayTextByList(_rows[g.Start], column) : "";
        }

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            var col = Columns.ColumnByFieldName(fieldName);
            if (col != null) return GetRowCellValue(rowHandle, col);
            return GetFieldValue(GetRow(rowHandle), fieldName);
        }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            EnsureRows();
            if (rowHandle >= 0 && rowHandle < _rows.Count) return GetListValue(_rows[rowHandle], column);
            return GetGroup(rowHandle) is { } g && g.Column == column ? g.Value : null;
        }

        public void SetRowCellValue(int rowHandle, string fieldName, object value) => SetRowCellValue(rowHandle, Columns.ColumnByFieldName(fieldName), value);

        /// <summary>Writes a cell: the bound property (converted to its type) or, for an unbound column, CustomUnboundColumnData.</summary>
        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            EnsureRows();
            if (column == null || rowHandle < 0 || rowHandle >= _rows.Count) return;
            var listIndex = _rows[rowHandle];
            var row = _list[listIndex];
            if (column.IsUnbound)
            {
                CustomUnboundColumnData?.Invoke(this, new CustomColumnDataEventArgs(column, listIndex, row, value, false));
                _unbound[(listIndex, column)] = value;
            }
            else
            {
                var pd = _props?.Find(column.FieldName, false) ?? TypeDescriptor.GetProperties(row).Find(column.FieldName, false);
                if (pd == null || pd.IsReadOnly) return;
                var converted = ConvertTo(value, pd.PropertyType);
                if (Equals(pd.GetValue(row), converted)) return;
                pd.SetValue(row, converted);
                if (_list is IBindingList && row is not INotifyPropertyChanged && _hooked != null && _dataSource is BindingSource bs) bs.ResetItem(listIndex);
            }
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
            Grid?.InvalidateRowOf(this, listIndex);
        }

        internal static object ConvertTo(object value, Type type)
        {
            if (value is DBNull) value = null;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is string s && s.Length == 0 && target != typeof(string))
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (target.IsInstanceOfType(value)) return value;
            if (target.IsEnum) return value is string es ? Enum.Parse(target, es) : Enum.ToObject(target, value);
            var conv = TypeDescriptor.GetConverter(target);
            if (value is string str && conv.CanConvertFrom(typeof(string))) return conv.ConvertFromString(null, CultureInfo.CurrentCulture, str);
            return Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
        }

        // ---------------------------------------------------------------- rows, focus and selection

        public int RowCount { get { EnsureRows(); return _rows.Count; } }
        public int DataRowCount => RowCount;

        public object GetRow(int rowHandle)
        {
            EnsureRows();
            return rowHandle >= 0 && rowHandle < _rows.Count ? _list[_rows[rowHandle]] : null;
        }

        public object GetFocusedRow() => GetRow(FocusedRowHandle);
        public int GetRowHandle(int listSourceRowIndex) { EnsureRows(); return _handleOfList.TryGetValue(listSourceRowIndex, out var h) ? h : NoRow; }
        public int GetDataSourceRowIndex(int rowHandle) { EnsureRows(); return rowHandle >= 0 && rowHandle < _rows.Count ? _rows[rowHandle] : -1; }
        public bool IsGroupRow(int rowHandle) { EnsureRows(); return GetGroup(rowHandle) != null; }
        public bool IsDataRow(int rowHandle) { EnsureRows(); return rowHandle >= 0 && rowHandle < _rows.Count; }

        /// <summary>The handle of the first row whose field equals the value, or int.MinValue.</summary>
        public int LocateByValue(string fieldName, object value)
        {
            EnsureRows();
            for (var h = 0; h < _rows.Count; h++)
            {
                var v = GetRowCellValue(h, fieldName);
                if (Equals(v, value) || v != null && value != null && CompareValues(v, value) == 0) return h;
            }
            return NoRow;
        }

        public int FocusedRowHandle
        {
            get { EnsureRows(); return _focused; }
            set
            {
                EnsureRows();
                if (value != NoRow && !IsDataRow(value) && GetGroup(value) == null) return;
                if (value >= 0) Reveal(value);
                var prev = _focused;
                _focused = value;
                _focusedList = value >= 0 ? _rows[value] : -1;
                _focusedRecord = value >= 0 ? _list[_focusedList] : null;
                if (prev != value) OnFocusedChanged(prev, true);
                else Grid?.SyncFocus(this);
            }
        }

        /// <summary>
        /// This is a plain property in this stub: setting it raises no FocusedColumnChanged and
        /// moves no cell focus, unlike XtraGrid's FocusedColumn, which does both.
        /// </summary>
        public GridColumn FocusedColumn { get; set; }

        private void OnFocusedChanged(int prev, bool changed)
        {
            Grid?.SyncFocus(this);
            if (_focusedList >= 0 && Grid?.BindingContextOf(_dataSource) is { } cm && cm.Count > _focusedList && cm.Position != _focusedList)
                try { cm.Position = _focusedList; } catch (Exception) { }
            if (changed) FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, _focused));
        }

        /// <summary>Called by the grid control when the user moves to another line.</summary>
        internal void FocusLine(int line) => FocusedRowHandle = HandleAtLine(line);

        public void MoveFirst() { EnsureRows(); FocusedRowHandle = _display.Count > 0 ? _display[0] : NoRow; }
        public void MoveLast() { EnsureRows(); FocusedRowHandle = _display.Count > 0 ? _display[_display.Count - 1] : NoRow; }

        public object GetFocusedValue() => FocusedColumn == null ? null : GetRowCellValue(FocusedRowHandle, FocusedColumn);
        public void SetFocusedValue(object value) => SetRowCellValue(FocusedRowHandle, FocusedColumn, value);

        public int SelectedRowsCount => GetSelectedRows().Length;

        /// <summary>Handles of the selected data rows in shown order (the focused row when one row at a time is selected).</summary>
        public int[] GetSelectedRows()
        {
            EnsureRows();
            if (!OptionsSelection.MultiSelect) return _focused >= 0 ? new[] { _focused } : Array.Empty<int>();
            return _selected.Where(_handleOfList.ContainsKey).Select(i => _handleOfList[i]).OrderBy(h => h).ToArray();
        }

        public bool IsRowSelected(int rowHandle)
        {
            EnsureRows();
            if (!OptionsSelection.MultiSelect) return rowHandle == _focused && rowHandle >= 0;
            return rowHandle >= 0 && rowHandle < _rows.Count && _selected.Contains(_rows[rowHandle]);
        }

        public void SelectRow(int rowHandle) => SetSelected(new[] { rowHandle }, true, false);
        public void UnselectRow(int rowHandle) => SetSelected(new[] { rowHandle }, false, false);
        public void SelectAll() { EnsureRows(); SetSelected(Enumerable.Range(0, _rows.Count), true, true); }
        public void ClearSelection() => SetSelected(Array.Empty<int>(), true, true);

        /// <summary>Changes the selection (rows given by handle) and raises SelectionChanged.</summary>
        internal void SetSelected(IEnumerable<int> handles, bool select, bool replace)
        {
            EnsureRows();
            var before = new HashSet<int>(_selected);
            if (replace) _selected.Clear();
            foreach (var h in handles.Where(h => h >= 0 && h < _rows.Count))
                if (select) _selected.Add(_rows[h]); else _selected.Remove(_rows[h]);
            if (before.SetEquals(_selected)) return;
            Grid?.SyncSelection(this);
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }

        // ---------------------------------------------------------------- sorting, grouping, search

        public void ClearSorting()
        {
            foreach (var c in Columns.Where(c => c.GroupIndex < 0)) { c.SortIndex = -1; if (c.SortOrder != ColumnSortOrder.None) c.SortOrder = ColumnSortOrder.None; }
            Invalidate();
        }

        public void ClearGrouping()
        {
            foreach (var c in Columns.Where(c => c.GroupIndex >= 0).ToList()) c.GroupIndex = -1;
            Invalidate();
        }

        /// <summary>Sorts by the column alone, or adds it to the sorting.</summary>
        internal void SortBy(GridColumn column, ColumnSortOrder order, bool add)
        {
            if (!add) foreach (var c in Columns.Where(c => c != column && c.GroupIndex < 0)) { c.SortIndex = -1; c.SortOrder = ColumnSortOrder.None; }
            column.SortOrder = order;
        }

        public string FindFilterText { get => _findText; set => ApplyFindFilter(value); }

        public void ApplyFindFilter(string text)
        {
            text ??= "";
            if (text == _findText) return;
            _findText = text;
            Grid?.SetFindText(this, text);
            Invalidate();
        }

        public void ClearFindFilter() => ApplyFindFilter("");
        /// <summary>
        /// This is empty in this stub, which has no per-column filters to clear; in XtraGrid it
        /// removes the filter conditions of all columns.
        /// </summary>
        public void ClearColumnsFilter() { }
        public void ClearInHeaderSearchText() { }

        public void ShowFindPanel() { _findPanel = true; Grid?.ColumnsChanged(this); }
        public void HideFindPanel() { _findPanel = false; Grid?.ColumnsChanged(this); }
        private bool _findPanel;
        internal bool FindPanelShown => _findPanel || OptionsFind.AlwaysVisible;

        // ---------------------------------------------------------------- columns shown

        /// <summary>The visible columns in shown order.</summary>
        protected internal virtual List<GridColumn> DisplayColumns() => VisibleColumnsList.ToList();

        /// <summary>Sets each visible column's width to fit its header and texts (up to MaxWidth).</summary>
        public void BestFitColumns(bool fast = false) => BestFitColumns();

        public void BestFitColumns()
        {
            EnsureRows();
            var font = Grid?.Font ?? Control.DefaultFont;
            var sample = Enumerable.Range(0, Math.Min(_rows.Count, 300)).ToList();
            foreach (var c in VisibleColumnsList.Where(c => !c.OptionsColumn.FixedWidth))
            {
                var w = TextRenderer.MeasureText(c.CustomizationSearchCaption ?? "", font).Width + 24;
                foreach (var h in sample)
                {
                    var text = GetDisplayTextByList(_rows[h], c);
                    if (!string.IsNullOrEmpty(text)) w = Math.Max(w, TextRenderer.MeasureText(text.Length > 200 ? text.Substring(0, 200) : text, font).Width + 10);
                }
                if (c.MaxWidth > 0) w = Math.Min(w, c.MaxWidth);
                c.Width = Math.Max(w, c.MinWidth);
            }
        }

        // ---------------------------------------------------------------- editing and hit testing

        /// <summary>Writes the open cell editor's value to the row.</summary>
        public void PostEditor() => Grid?.PostEditor(this);
        public void CloseEditor() => Grid?.CloseEditor(this, true);
        public void HideEditor() => Grid?.CloseEditor(this, false);

        public GridHitInfo CalcHitInfo(Point point) => Grid?.CalcHitInfo(this, point) ?? new GridHitInfo { HitPoint = point };
        public GridHitInfo CalcHitInfo(int x, int y) => CalcHitInfo(new Point(x, y));

        internal bool CanEdit(GridColumn column) =>
            OptionsBehavior.Editable && !OptionsBehavior.ReadOnly && column != null && column.OptionsColumn.AllowEdit && !column.OptionsColumn.ReadOnly;

        public void ShowLoadingPanel() => Grid?.ShowLoading(true);
        public void HideLoadingPanel() => Grid?.ShowLoading(false);

        // ---------------------------------------------------------------- events raised by the grid control

        internal void RaiseDoubleClick(EventArgs e) => DoubleClick?.Invoke(this, e);
        internal void RaiseClick(EventArgs e) => Click?.Invoke(this, e);
        internal void RaiseKeyDown(KeyEventArgs e) => KeyDown?.Invoke(this, e);
        internal void RaiseMouseUp(MouseEventArgs e) => MouseUp?.Invoke(this, e);
        internal void RaiseMouseDown(MouseEventArgs e) => MouseDown?.Invoke(this, e);
        internal void RaisePopupMenuShowing(PopupMenuShowingEventArgs e) => PopupMenuShowing?.Invoke(this, e);

        internal void RowAppearance(int handle, int line, AppearanceObject app)
        {
            if (handle >= 0)
            {
                if (OptionsView.EnableAppearanceEvenRow && line % 2 == 1 && Appearance.EvenRow.Options.UseBackColor) app.BackColor = Appearance.EvenRow.BackColor;
                if (OptionsView.EnableAppearanceOddRow && line % 2 == 0 && Appearance.OddRow.Options.UseBackColor) app.BackColor = Appearance.OddRow.BackColor;
            }
            RowStyle?.Invoke(this, new RowStyleEventArgs(handle, app));
        }

        internal void CellAppearance(int handle, GridColumn column, AppearanceObject app) => RowCellStyle?.Invoke(this, new RowCellStyleEventArgs(handle, column, app));

        internal GridControl Grid => GridControl is { } g && g.MainView == this ? g : null;
        internal override void Attach(GridControl grid) { GridControl = grid; _dirty = true; }
        internal override void Detach(GridControl grid) { }
        internal IList List { get { EnsureRows(); return _list; } }
        internal int ListIndexOf(int handle) => GetDataSourceRowIndex(handle);

        // ---------------------------------------------------------------- layout

        /// <summary>Writes the layout as text, one line a setting: version, search text, then each column's
        /// visibility/order/width/sorting/grouping (in column order, so the same layout gives the same text).</summary>
        public void SaveLayoutToStream(Stream stream)
        {
            // This stub writes its own key=value text, starting with a GridLayout line, not the
            // XML layout XtraGrid writes. RestoreLayoutFromStream here reads only this text and
            // throws FormatException on anything else.
            var sb = new StringBuilder();
            sb.Append("GridLayout\n");
            sb.Append("Version=").Append(Escape(OptionsLayout.LayoutVersion)).Append('\n');
            sb.Append("FindText=").Append(Escape(_findText)).Append('\n');
            foreach (var c in Columns)
                sb.Append("Column=").Append(Escape(c.FieldName))
                  .Append(";Visible=").Append(c.Visible ? 1 : 0)
                  .Append(";VisibleIndex=").Append(c.VisibleIndex)
                  .Append(";Width=").Append(c.Width)
                  .Append(";Sort=").Append(c.SortOrder)
                  .Append(";SortIndex=").Append(c.SortOrder == ColumnSortOrder.None ? -1 : c.SortIndex)
                  .Append(";GroupIndex=").Append(c.GroupIndex).Append('\n');
            var bytes = new UTF8Encoding(false).GetBytes(sb.ToString());
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Applies a layout written by SaveLayoutToStream to the columns it names; raises LayoutUpgrade when its version differs.</summary>
        public void RestoreLayoutFromStream(Stream stream)
        {
            string text;
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true)) text = reader.ReadToEnd();
            var lines = text.Replace("\r", "").Split('\n').Where(l => l.Length > 0).ToList();
            if (lines.Count == 0 || lines[0] != "GridLayout") throw new FormatException("Not a grid layout");
            string version = "", find = "";
            var cols = new List<(GridColumn col, Dictionary<string, string> v)>();
            foreach (var line in lines.Skip(1))
            {
                var eq = line.IndexOf('=');
                if (eq < 0) throw new FormatException("Bad layout line: " + line);
                var key = line.Substring(0, eq);
                if (key == "Version") version = Unescape(line.Substring(eq + 1));
                else if (key == "FindText") find = Unescape(line.Substring(eq + 1));
                else if (key == "Column")
                {
                    var parts = line.Split(';').Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
                    var col = Columns.ColumnByFieldName(Unescape(parts["Column"]));
                    if (col != null) cols.Add((col, parts));
                }
            }
            BeginDataUpdate();
            try
            {
                foreach (var (col, v) in cols) col.Visible = false;
                foreach (var (col, v) in cols.Where(x => x.v["Visible"] == "1").OrderBy(x => int.Parse(x.v["VisibleIndex"])))
                    col.VisibleIndex = int.Parse(v["VisibleIndex"]);
                foreach (var (col, v) in cols)
                {
                    col.Width = int.Parse(v["Width"]);
                    col.SortIndex = int.Parse(v["SortIndex"]);
                    col.SortOrder = (ColumnSortOrder)Enum.Parse(typeof(ColumnSortOrder), v["Sort"]);
                    col.SortIndex = int.Parse(v["SortIndex"]);
                }
                foreach (var c in Columns) c.GroupIndex = -1;
                foreach (var (col, v) in cols.Where(x => int.Parse(x.v["GroupIndex"]) >= 0).OrderBy(x => int.Parse(x.v["GroupIndex"])))
                    col.GroupIndex = int.Parse(v["GroupIndex"]);
                ApplyFindFilter(find);
            }
            finally { EndDataUpdate(); }
            OnColumnsChanged();
            if (version != (OptionsLayout.LayoutVersion ?? ""))
                LayoutUpgrade?.Invoke(this, new LayoutUpgradeEventArgs(version));
        }

        private static string Escape(string s) => (s ?? "").Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace(";", "\\s");
        private static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 >= s.Length) { sb.Append(s[i]); continue; }
                var n = s[++i];
                sb.Append(n switch { 'n' => '\n', 'r' => '\r', 's' => ';', _ => n });
            }
            return sb.ToString();
        }
    }
}
