// Stand-in for XtraGrid GridControl: a control showing its main GridView through a virtual-mode DataGridView, with a search panel, in-place editors, menus and Excel export.
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
    public class ViewRepositoryCollection : Collection<BaseView>
    {
        public void AddRange(BaseView[] views) { foreach (var v in views) Add(v); }
    }

    public class RepositoryItemCollection : Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items) { foreach (var i in items) Add(i); }
    }

    /// <summary>Detail levels (master-detail is not shown by this stand-in; the program only clears them).</summary>
    public class GridLevelTree
    {
        public Collection<object> Nodes { get; } = new();
    }

    /// <summary>Shows the main view's rows; DataSource goes to the view.</summary>
    public class GridControl : UserControl, ISupportInitialize
    {
        private BaseView _mainView;
        private object _dataSource;
        internal readonly GridDataGridView Table = new();
        private readonly Panel _findPanel = new() { Dock = DockStyle.Top, Height = 30, Visible = false };
        private readonly TextBox _findBox = new() { Left = 60, Top = 4, Width = 260 };
        /// <summary>
        /// The find text is applied 300 ms after the last keystroke, a fixed delay. DevExpress sets
        /// this delay through OptionsFind.FindDelay.
        /// </summary>
        private readonly System.Windows.Forms.Timer _findTimer = new() { Interval = 300 };
        private readonly Label _loading = new() { Text = "Загрузка…", AutoSize = false, TextAlign = ContentAlignment.MiddleCenter, Size = new Size(160, 40), BorderStyle = BorderStyle.FixedSingle, Visible = false, BackColor = SystemColors.Info };
        private bool _syncing, _syncPosted, _columnsDirty = true;
        private List<GridColumn> _shownColumns = new();
        private bool _selectColumn;
        private BaseEdit _editor;
        private int _editHandle;
        private GridColumn _editColumn;
        private bool _opening;
        private string _typed;

        public GridControl()
        {
            Table.Dock = DockStyle.Fill;
            Table.VirtualMode = true;
            Table.AllowUserToAddRows = false;
            Table.AllowUserToDeleteRows = false;
            Table.AllowUserToResizeRows = false;
            Table.AutoGenerateColumns = false;
            Table.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            Table.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
            Table.RowHeadersVisible = false;
            Table.BackgroundColor = SystemColors.Window;
            Table.BorderStyle = BorderStyle.None;
            Table.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            Table.Owner = this;
            var findLabel = new Label { Text = "Найти:", Left = 6, Top = 7, AutoSize = true };
            var clear = new Button { Text = "Очистить", Left = 326, Top = 3, Width = 80, Height = 23 };
            clear.Click += (_, _) => _findBox.Text = "";
            _findPanel.Controls.AddRange(new Control[] { findLabel, _findBox, clear });
            _findBox.TextChanged += (_, _) => { _findTimer.Stop(); _findTimer.Start(); };
            _findBox.KeyDown += (_, e) => { if (e.KeyCode == Keys.Down) { Table.Focus(); e.Handled = true; } };
            _findTimer.Tick += (_, _) => { _findTimer.Stop(); if (View != null) View.ApplyFindFilter(_findBox.Text); };
            Controls.Add(Table);
            Controls.Add(_findPanel);
            Controls.Add(_loading);
            Hook();
        }

        public object DataSource
        {
            get => _dataSource;
            set { _dataSource = value; _mainView?.OnDataSourceChanged(value); SyncAll(); }
        }

        /// <summary>
        /// DataMember is only stored and never read here. The real GridControl uses it to pick the
        /// list to show from the DataSource.
        /// </summary>
        public string DataMember { get; set; }

        public BaseView MainView
        {
            get => _mainView;
            set
            {
                if (_mainView == value) return;
                CloseEditor(View, false);
                _mainView = value;
                if (value == null) return;
                if (!ViewCollection.Contains(value)) ViewCollection.Add(value);
                value.Attach(this);
                value.OnDataSourceChanged(_dataSource);
                _columnsDirty = true;
                SyncAll();
            }
        }

        public BaseView DefaultView => _mainView;
        public ViewRepositoryCollection ViewCollection { get; } = new();
        public RepositoryItemCollection RepositoryItems { get; } = new();
        public GridLevelTree LevelTree { get; } = new();
        /// <summary>
        /// MenuManager and UseEmbeddedNavigator are only stored and never read. Setting
        /// UseEmbeddedNavigator does not add the data navigator that the real GridControl shows at
        /// its bottom.
        /// </summary>
        public object MenuManager { get; set; }
        public bool UseEmbeddedNavigator { get; set; }
        internal GridView View => _mainView as GridView;

        /// <summary>
        /// BeginInit does nothing here and EndInit only resyncs the table. Property changes made
        /// between them are therefore applied as they come, not held back until EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { SyncAll(); }
        public void RefreshDataSource() => View?.RefreshData();

        /// <summary>Writes the main view's shown rows to an Excel workbook.</summary>
        public void ExportToXlsx(string filePath) => View?.ExportToXlsx(filePath);

        protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); SyncAll(); }

        private void SyncAll() { _columnsDirty = true; if (View != null) SyncNow(View); }

        // ---------------------------------------------------------------- view → table

        internal void ScheduleSync(GridView view)
        {
            if (view != View || _syncPosted || !IsHandleCreated) return;
            _syncPosted = true;
            BeginInvoke(new Action(() => { _syncPosted = false; if (View != null && !IsDisposed) SyncNow(View); }));
        }

        internal void ColumnsChanged(GridView view) { if (view != View) return; _columnsDirty = true; ScheduleSync(view); }

        internal void ColumnWidthChanged(GridView view, GridColumn column)
        {
            var i = _shownColumns.IndexOf(column);
            if (view != View || i < 0) return;
            var c = Table.Columns[i + (_selectColumn ? 1 : 0)];
            if (c.AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill) c.FillWeight = Math.Max(1, column.Width); else c.Width = Math.Max(2, column.Width);
        }

        /// <summary>Shows the view's current columns, lines, focus and selection.</summary>
        internal void SyncNow(GridView view)
        {
            if (view != View || _syncing) return;
            _syncing = true;
            try
            {
                CloseEditor(view, true);
                view.EnsureRows();
                _findPanel.Visible = view.FindPanelShown;
                if (_findBox.Text != view.FindFilterText && !_findBox.Focused) _findBox.Text = view.FindFilterText;
                var cols = view.DisplayColumns();
                var select = view.OptionsSelection.MultiSelect && view.OptionsSelection.MultiSelectMode == GridMultiSelectMode.CheckBoxRowSelect;
                if (_columnsDirty || select != _selectColumn || !cols.SequenceEqual(_shownColumns)) BuildColumns(view, cols, select);
                Table.MultiSelect = view.OptionsSelection.MultiSelect && !select;
                Table.ReadOnly = !view.OptionsBehavior.Editable || view.OptionsBehavior.ReadOnly;
                if (view.RowHeight > 0 && Table.RowTemplate.Height != view.RowHeight) { Table.RowTemplate.Height = view.RowHeight; Table.RowCount = 0; }
                var lines = view.LineCount;
                if (Table.RowCount != lines)
                {
                    Table.RowCount = 0;
                    Table.RowCount = lines;
                }
                SyncFocusCore(view);
                SyncSelectionCore(view);
                Table.Invalidate();
            }
            finally { _syncing = false; }
        }

        private void BuildColumns(GridView view, List<GridColumn> cols, bool select)
        {
            _columnsDirty = false;
            _shownColumns = cols;
            _selectColumn = select;
            Table.Columns.Clear();
            Table.AutoSizeColumnsMode = view.OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            if (select)
                Table.Columns.Add(new DataGridViewCheckBoxColumn { Width = 28, HeaderText = "", ReadOnly = true, Resizable = DataGridViewTriState.False, AutoSizeMode = DataGridViewAutoSizeColumnMode.None, SortMode = DataGridViewColumnSortMode.NotSortable });
            foreach (var col in cols)
            {
                DataGridViewColumn c = IsImage(col) ? new DataGridViewImageColumn { ImageLayout = DataGridViewImageCellLayout.Zoom }
                    : col.DataType == typeof(bool) && col.ColumnEdit == null ? new DataGridViewCheckBoxColumn()
                    : new DataGridViewTextBoxColumn();
                c.HeaderText = col.CustomizationSearchCaption;
                c.Tag = col;
                c.SortMode = DataGridViewColumnSortMode.Programmatic;
                c.MinimumWidth = Math.Max(2, col.MinWidth);
                if (Table.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill && !col.OptionsColumn.FixedWidth) c.FillWeight = Math.Max(1, col.Width);
                else { c.AutoSizeMode = DataGridViewAutoSizeColumnMode.None; c.Width = Math.Max(2, col.Width); }
                c.HeaderCell.SortGlyphDirection = col.SortOrder switch { ColumnSortOrder.Ascending => SortOrder.Ascending, ColumnSortOrder.Descending => SortOrder.Descending, _ => SortOrder.None };
                c.ReadOnly = !view.CanEdit(col);
                if (col.AppearanceCell.TextOptions.WordWrap == WordWrap.Wrap || col.ColumnEdit is RepositoryItemMemoEdit) c.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                Table.Columns.Add(c);
            }
        }

        private static bool IsImage(GridColumn col) =>
            col.ColumnEdit is RepositoryItemPictureEdit || col.DataType == typeof(byte[]) || typeof(Image).IsAssignableFrom(col.DataType ?? typeof(object));

        internal void InvalidateRowOf(GridView view, int listIndex)
        {
            if (view != View || !IsHandleCreated) return;
            var line = view.LineOfHandle(view.GetRowHandle(listIndex));
            if (line >= 0 && line < Table.RowCount) Table.InvalidateRow(line);
        }

        internal void SyncFocus(GridView view) { if (view != View || _syncing) return; _syncing = true; try { SyncFocusCore(view); } finally { _syncing = false; } }

        private void SyncFocusCore(GridView view)
        {
            var line = view.LineOfHandle(view.FocusedRowHandle);
            if (line < 0 || line >= Table.RowCount || Table.ColumnCount == 0) return;
            if (Table.CurrentCell?.RowIndex == line) return;
            var col = Table.CurrentCell?.ColumnIndex ?? FirstColumn();
            if (col < 0 || col >= Table.ColumnCount || !Table.Columns[col].Visible) col = FirstColumn();
            try { Table.CurrentCell = Table.Rows[line].Cells[col]; } catch (InvalidOperationException) { }
        }

        private int FirstColumn() => _selectColumn && Table.ColumnCount > 1 ? 1 : 0;

        internal void SyncSelection(GridView view) { if (view != View || _syncing) return; _syncing = true; try { SyncSelectionCore(view); Table.Invalidate(); } finally { _syncing = false; } }

        private void SyncSelectionCore(GridView view)
        {
            if (!Table.MultiSelect) return;
            for (var line = 0; line < Table.RowCount; line++)
            {
                var sel = view.IsRowSelected(view.HandleAtLine(line));
                if (Table.Rows[line].Selected != sel) Table.Rows[line].Selected = sel;
            }
        }

        internal CurrencyManager BindingContextOf(object dataSource)
        {
            if (dataSource == null) return null;
            if (dataSource is BindingSource bs) return bs.CurrencyManager;
            try { return BindingContext?[dataSource] as CurrencyManager; } catch (Exception) { return null; }
        }

        internal void SetFindText(GridView view, string text)
        {
            if (view != View) return;
            if (!string.IsNullOrEmpty(text)) _findPanel.Visible = true;
            if (_findBox.Text != text && !_findBox.Focused) _findBox.Text = text;
        }

        internal void ShowLoading(bool show)
        {
            _loading.Location = new Point(Math.Max(0, (Width - _loading.Width) / 2), Math.Max(0, (Height - _loading.Height) / 2));
            _loading.Visible = show;
            if (show) _loading.BringToFront();
            if (IsHandleCreated) _loading.Update();
        }

        // ---------------------------------------------------------------- table → view

        private GridColumn ColumnAt(int index) => index >= 0 && index < Table.ColumnCount ? Table.Columns[index].Tag as GridColumn : null;

        private void Hook()
        {
            Table.CellValueNeeded += (_, e) =>
            {
                var view = View;
                if (view == null) return;
                var handle = view.HandleAtLine(e.RowIndex);
                var col = ColumnAt(e.ColumnIndex);
                if (col == null) { e.Value = view.IsRowSelected(handle); return; }
                if (handle < 0) { e.Value = null; return; }
                if (Table.Columns[e.ColumnIndex] is DataGridViewImageColumn) { e.Value = AsImage(view.GetRowCellValue(handle, col)); return; }
                if (Table.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn) { e.Value = view.GetRowCellValue(handle, col) is true; return; }
                e.Value = view.GetRowCellDisplayText(handle, col);
            };
            Table.CellValuePushed += (_, e) =>
            {
                var view = View;
                var handle = view?.HandleAtLine(e.RowIndex) ?? -1;
                var col = ColumnAt(e.ColumnIndex);
                if (view == null || handle < 0 || col == null) return;
                try { view.SetRowCellValue(handle, col, e.Value); }
                catch (Exception ex) { MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            };
            Table.CurrentCellDirtyStateChanged += (_, _) => { if (Table.CurrentCell is DataGridViewCheckBoxCell && Table.IsCurrentCellDirty) Table.CommitEdit(DataGridViewDataErrorContexts.Commit); };
            Table.DataError += (_, e) => e.ThrowException = false;
            Table.CellBeginEdit += (_, e) =>
            {
                var view = View;
                var handle = view?.HandleAtLine(e.RowIndex) ?? -1;
                var col = ColumnAt(e.ColumnIndex);
                if (view == null || handle < 0 || col == null || !view.CanEdit(col)) { e.Cancel = true; return; }
                var item = view.GetCellEditor(handle, col);
                if (item == null) return;
                e.Cancel = true;
                if (_opening) return;
                _opening = true;
                _typed = Table.Keying ? "" : null;
                BeginInvoke(new Action(() => OpenEditor(view, handle, col, item, e.RowIndex, e.ColumnIndex)));
            };
            // keys typed on a cell before its editor is open go to the editor
            Table.KeyPress += (_, e) => { if (_opening && _typed != null && !char.IsControl(e.KeyChar)) { _typed += e.KeyChar; e.Handled = true; } };
            Table.CellClick += (_, e) =>
            {
                if (e.RowIndex < 0 || View == null) return;
                var handle = View.HandleAtLine(e.RowIndex);
                if (handle < 0) { View.ToggleGroup(handle); return; }
                var col = ColumnAt(e.ColumnIndex);
                if (col != null && View.CanEdit(col) && !Table.IsCurrentCellInEditMode) Table.BeginEdit(true);
            };
            Table.CurrentCellChanged += (_, _) =>
            {
                if (_syncing || View == null || Table.CurrentCell == null) return;
                if (!Table.ContainsFocus && MouseButtons == MouseButtons.None)
                {
                    // the table moved its current cell by itself (on being shown): keep the view's focused row
                    if (IsHandleCreated) BeginInvoke(new Action(() => { if (View != null) SyncFocus(View); }));
                    return;
                }
                CloseEditor(View, true);
                View.FocusedColumn = ColumnAt(Table.CurrentCell.ColumnIndex) ?? View.FocusedColumn;
                _syncing = true;
                try { View.FocusLine(Table.CurrentCell.RowIndex); } finally { _syncing = false; }
            };
            Table.SelectionChanged += (_, _) =>
            {
                if (_syncing || View == null || !Table.MultiSelect) return;
                var lines = Table.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index);
                _syncing = true;
                try { View.SetSelected(lines.Select(View.HandleAtLine), true, true); } finally { _syncing = false; }
            };
            Table.CellFormatting += (_, e) =>
            {
                var view = View;
                if (view == null || e.RowIndex < 0) return;
                var handle = view.HandleAtLine(e.RowIndex);
                var app = new AppearanceObject();
                view.RowAppearance(handle, e.RowIndex, app);
                var col = ColumnAt(e.ColumnIndex);
                if (col != null && handle >= 0) view.CellAppearance(handle, col, app);
                if (_selectColumn && view.IsRowSelected(handle)) app.BackColor = Color.FromArgb(204, 228, 247);
                if (app.Options.UseBackColor && !app.BackColor.IsEmpty) { e.CellStyle.BackColor = app.BackColor; e.CellStyle.SelectionBackColor = Blend(app.BackColor); }
                if (app.Options.UseForeColor && !app.ForeColor.IsEmpty) { e.CellStyle.ForeColor = app.ForeColor; e.CellStyle.SelectionForeColor = app.ForeColor; }
                if (app.Font != null) e.CellStyle.Font = app.Font;
            };
            Table.CellPainting += (_, e) => { if (e.RowIndex >= 0 && View?.HandleAtLine(e.RowIndex) < 0) e.Handled = true; };
            Table.RowPostPaint += (_, e) =>
            {
                var view = View;
                var handle = view?.HandleAtLine(e.RowIndex) ?? 0;
                if (handle >= 0) return;
                var r = new Rectangle(0, e.RowBounds.Y, Table.ClientSize.Width, e.RowBounds.Height - 1);
                using (var b = new SolidBrush(Color.FromArgb(236, 236, 236))) e.Graphics.FillRectangle(b, r);
                var text = (view.IsExpanded(handle) ? "▾ " : "▸ ") + view.GroupText(handle);
                r.X += 4 + 16 * view.GroupLevel(handle);
                TextRenderer.DrawText(e.Graphics, text, new Font(Table.Font, FontStyle.Bold), r, Color.Black, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            };
            Table.ColumnHeaderMouseClick += (_, e) =>
            {
                var col = ColumnAt(e.ColumnIndex);
                var view = View;
                if (view == null) return;
                if (col == null)
                {
                    if (e.Button == MouseButtons.Left) { if (view.SelectedRowsCount == view.RowCount) view.ClearSelection(); else view.SelectAll(); }
                    return;
                }
                // Holding Ctrl while clicking keeps the sorting of other columns and adds this
                // one. XtraGrid uses Shift+click for that, and there Ctrl+click clears a column's
                // sorting.
                if (e.Button == MouseButtons.Left && col.OptionsColumn.AllowSort)
                    view.SortBy(col, col.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending, ModifierKeys.HasFlag(Keys.Control));
                else if (e.Button == MouseButtons.Right) ShowColumnMenu(view, col, e.Location, e.ColumnIndex);
            };
            Table.ColumnWidthChanged += (_, e) =>
            {
                if (_syncing || e.Column.Tag is not GridColumn col || Table.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill) return;
                _syncing = true;
                try { col.Width = e.Column.Width; } finally { _syncing = false; }
            };
            // The table leaves AllowUserToOrderColumns at its default of false, so headers cannot
            // be dragged to a new place. This handler does nothing, unlike XtraGrid, where a user
            // can move a column by dragging its header.
            Table.ColumnDisplayIndexChanged += (_, e) => { };
            Table.CheckBoxClick = line =>
            {
                var view = View;
                var handle = view?.HandleAtLine(line) ?? -1;
                if (handle < 0) return;
                view.SetSelected(new[] { handle }, !view.IsRowSelected(handle), false);
                Table.InvalidateRow(line);
            };
            Table.MouseDown += (_, e) =>
            {
                var view = View;
                if (view == null) return;
                if (e.Button == MouseButtons.Right)
                {
                    var hit = Table.HitTest(e.X, e.Y);
                    if (hit.RowIndex >= 0 && hit.Type == DataGridViewHitTestType.Cell) view.FocusedRowHandle = view.HandleAtLine(hit.RowIndex);
                }
                view.RaiseMouseDown(ToControl(e));
            };
            Table.MouseUp += (_, e) =>
            {
                var view = View;
                if (view == null) return;
                var me = ToControl(e);
                view.RaiseMouseUp(me);
                if (e.Button != MouseButtons.Right) return;
                var hit = Table.HitTest(e.X, e.Y);
                if (hit.Type == DataGridViewHitTestType.ColumnHeader) return;
                var type = hit.RowIndex >= 0 ? GridMenuType.Row : GridMenuType.User;
                var args = new PopupMenuShowingEventArgs(type, null, me.Location);
                view.RaisePopupMenuShowing(args);
                if (args.Allow && args.Menu != null) args.Menu.ShowPopup(Table, e.Location);
            };
            Table.MouseClick += (_, e) => View?.RaiseClick(ToControl(e));
            Table.MouseDoubleClick += (_, e) =>
            {
                if (View == null) return;
                var m = ToControl(e);
                View.RaiseDoubleClick(new DXMouseEventArgs(e.Button, 2, m.X, m.Y, e.Delta));
            };
            Table.KeyDown += (_, e) =>
            {
                if (View == null) return;
                if (e.Control && e.KeyCode == Keys.F) { View.ShowFindPanel(); _findBox.Focus(); e.Handled = true; return; }
                View.RaiseKeyDown(e);
            };
            Table.Scroll += (_, _) => CloseEditor(View, true);
        }

        private static Color Blend(Color c) => Color.FromArgb((c.R + 51) / 2, (c.G + 153) / 2, (c.B + 255) / 2);

        private MouseEventArgs ToControl(MouseEventArgs e) => new(e.Button, e.Clicks, e.X + Table.Left, e.Y + Table.Top, e.Delta);

        private static readonly Dictionary<byte[], Image> Images = new();
        private static object AsImage(object value)
        {
            if (value is Image) return value;
            if (value is not byte[] bytes || bytes.Length == 0) return null;
            lock (Images)
            {
                if (Images.TryGetValue(bytes, out var img)) return img;
                try { img = Image.FromStream(new MemoryStream(bytes)); } catch (Exception) { img = null; }
                if (Images.Count > 500) Images.Clear();
                return Images[bytes] = img;
            }
        }

        private void ShowColumnMenu(GridView view, GridColumn col, Point location, int columnIndex)
        {
            var menu = new GridViewMenu(view);
            menu.Items.Add(new DXMenuItem("Сортировать по возрастанию", (_, _) => view.SortBy(col, ColumnSortOrder.Ascending, false)));
            menu.Items.Add(new DXMenuItem("Сортировать по убыванию", (_, _) => view.SortBy(col, ColumnSortOrder.Descending, false)));
            menu.Items.Add(new DXMenuItem("Очистить сортировку", (_, _) => view.ClearSorting()));
            menu.Items.Add(col.GroupIndex >= 0
                ? new DXMenuItem("Разгруппировать", (_, _) => col.UnGroup()) { BeginGroup = true }
                : new DXMenuItem("Группировать по этому столбцу", (_, _) => col.Group()) { BeginGroup = true, Enabled = col.OptionsColumn.AllowGroup });
            if (view.GroupedColumns.Count > 0) menu.Items.Add(new DXMenuItem("Очистить группировку", (_, _) => view.ClearGrouping()));
            menu.Items.Add(new DXMenuItem("Скрыть столбец", (_, _) => col.Visible = false) { BeginGroup = true });
            var show = new DXSubMenuItem("Показать столбец");
            foreach (var hidden in view.Columns.Where(c => !c.Visible)) { var h = hidden; show.Items.Add(new DXMenuItem(h.CustomizationSearchCaption, (_, _) => h.VisibleIndex = columnIndex - (_selectColumn ? 1 : 0))); }
            if (show.Items.Count > 0) menu.Items.Add(show);
            var rect = Table.GetCellDisplayRectangle(columnIndex, -1, false);
            var args = new PopupMenuShowingEventArgs(GridMenuType.Column, menu, new Point(rect.X + location.X + Table.Left, rect.Y + location.Y + Table.Top));
            view.RaisePopupMenuShowing(args);
            if (args.Allow) args.Menu?.ShowPopup(Table, new Point(rect.X + location.X, rect.Y + location.Y));
        }

        // ---------------------------------------------------------------- hit info

        internal GridHitInfo CalcHitInfo(GridView view, Point point)
        {
            var info = new GridHitInfo { HitPoint = point };
            if (view != View) return info;
            var hit = Table.HitTest(point.X - Table.Left, point.Y - Table.Top);
            if (hit.Type == DataGridViewHitTestType.ColumnHeader) { info.InColumn = true; info.Column = ColumnAt(hit.ColumnIndex); return info; }
            if (hit.RowIndex < 0) return info;
            info.RowHandle = view.HandleAtLine(hit.RowIndex);
            info.InRow = true;
            info.Column = ColumnAt(hit.ColumnIndex);
            info.InRowCell = hit.Type == DataGridViewHitTestType.Cell && info.Column != null && info.RowHandle >= 0;
            return info;
        }

        // ---------------------------------------------------------------- in-place editors

        /// <summary>Puts the repository item's editor over the cell; its value goes to the row on PostEditor/closing.
        /// Opened by a key, the keys typed replace the old value (none typed: the old value is selected).</summary>
        private void OpenEditor(GridView view, int handle, GridColumn col, RepositoryItem item, int line, int colIndex)
        {
            var typed = _typed;
            _opening = false;
            _typed = null;
            if (view != View || line >= Table.RowCount) return;
            CloseEditor(view, true);
            var editor = item.CreateEditor();
            _editHandle = handle;
            _editColumn = col;
            view.FocusedColumn = col;
            var rect = Table.GetCellDisplayRectangle(colIndex, line, false);
            editor.Bounds = new Rectangle(rect.X, rect.Y, Math.Max(rect.Width, 60), Math.Max(rect.Height, editor.Height > 0 && item is not RepositoryItemMemoEdit ? Math.Min(editor.Height, 24) : rect.Height));
            editor.EditValue = view.GetRowCellValue(handle, col);
            _editor = editor;
            editor.KeyDown += (_, e) =>
            {
                if (e.KeyCode == Keys.Escape) { CloseEditor(view, false); Table.Focus(); e.Handled = true; }
                else if (e.KeyCode == Keys.Enter && item is not RepositoryItemMemoEdit) { CloseEditor(view, true); Table.Focus(); e.Handled = true; }
            };
            editor.Leave += (_, _) => BeginInvoke(new Action(() => { if (_editor == editor && !editor.ContainsFocus && !IsPopupOpen(editor)) CloseEditor(view, true); }));
            Table.Controls.Add(editor);
            editor.Focus();
            if (typed == null || TextBoxOf(editor) is not { ReadOnly: false } box) return;
            if (typed.Length == 0) { box.SelectAll(); return; }
            box.Text = typed;
            box.SelectionStart = typed.Length;
        }

        private static TextBoxBase TextBoxOf(Control c) => c as TextBoxBase ?? c.Controls.Cast<Control>().Select(TextBoxOf).FirstOrDefault(b => b != null);

        private static bool IsPopupOpen(BaseEdit editor) => editor is PopupBaseEdit p && p.IsPopupOpen;

        internal bool HasEditor => _editor != null;

        /// <summary>Posts the open editor's value to its row: the stand-in's editor, or the table's own text box (a column with no repository item).</summary>
        internal void PostEditor(GridView view)
        {
            if (view != View) return;
            if (_editor == null) { if (Table.IsCurrentCellInEditMode) Table.EndEdit(); return; }
            var editor = _editor;
            editor.DoValidate();
            if (_editHandle >= 0 && view.IsDataRow(_editHandle) && !Equals(view.GetRowCellValue(_editHandle, _editColumn), editor.EditValue))
                view.SetRowCellValue(_editHandle, _editColumn, editor.EditValue);
        }

        internal void CloseEditor(GridView view, bool post)
        {
            if (view != View || _editor == null) return;
            if (post) try { PostEditor(view); } catch (Exception ex) { MessageBox.Show(ex.Message, "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            var editor = _editor;
            _editor = null;
            Table.Controls.Remove(editor);
            editor.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { _findTimer.Dispose(); }
            base.Dispose(disposing);
        }
    }

    /// <summary>The table of a grid control: Enter reaches the view's KeyDown, the check-box column toggles selection.</summary>
    internal class GridDataGridView : DataGridView
    {
        public GridControl Owner;
        public Action<int> CheckBoxClick;
        /// <summary>True while a key is being handled (an edit it starts was started by a key).</summary>
        public bool Keying;
        public GridDataGridView() { DoubleBuffered = true; }

        /// <summary>Mono rounds each Fill column's share to the pixel, so together they can be a pixel wider than the table, which then
        /// scrolls its last column into view and the others out: the last Fill column gives up the excess.</summary>
        protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
        {
            base.OnColumnWidthChanged(e);
            if (AutoSizeColumnsMode != DataGridViewAutoSizeColumnsMode.Fill) return;
            var shown = Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).ToList();
            var last = shown.LastOrDefault(c => c.InheritedAutoSizeMode == DataGridViewAutoSizeColumnMode.Fill);
            var over = shown.Sum(c => c.Width) - (ClientSize.Width - (VerticalScrollBar.Visible ? VerticalScrollBar.Width : 0));
            if (last != null && over > 0 && last.Width - over >= last.MinimumWidth) last.Width -= over;
        }

        protected override bool ProcessKeyEventArgs(ref Message m)
        {
            Keying = true;
            try { return base.ProcessKeyEventArgs(ref m); } finally { Keying = false; }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Return or Tab in a cell's editor posts the typed value, then the table moves on.
            if ((keyData & Keys.KeyCode) is Keys.Enter or Keys.Tab && Owner.HasEditor) { Owner.CloseEditor(Owner.View, true); Focus(); }
            if ((keyData & Keys.KeyCode) == Keys.Enter && !IsCurrentCellInEditMode)
            {
                OnKeyDown(new KeyEventArgs(keyData));
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A click gives the grid the keyboard (Mono's table does not take it); an open cell editor is left to the click as before.
            if (!ContainsFocus) Focus();
            var hit = HitTest(e.X, e.Y);
            if (e.Button == MouseButtons.Left && hit.Type == DataGridViewHitTestType.Cell && hit.RowIndex >= 0
                && Columns[hit.ColumnIndex] is DataGridViewCheckBoxColumn && Columns[hit.ColumnIndex].Tag == null)
            {
                CheckBoxClick?.Invoke(hit.RowIndex);
                return;
            }
            base.OnMouseDown(e);
        }
    }
}
