// Stand-in for DevExpress.XtraSpreadsheet (SpreadsheetControl, its formula bar and popup menu): a worksheet of the Workbook stand-in shown in a DataGridView.
using DevExpress.Spreadsheet;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraSpreadsheet.Menu;

namespace DevExpress.XtraSpreadsheet.Menu
{
    public enum SpreadsheetMenuType { Cell, Row, Column }

    public class SpreadsheetMenuItem : DXMenuItem
    {
        public SpreadsheetMenuItem(string caption) : base(caption)
        {
        }

        public SpreadsheetMenuItem(string caption, EventHandler click) : base(caption, click)
        {
        }
    }
}

namespace DevExpress.XtraSpreadsheet.DocumentFormats
{
    /// <summary>Tells spreadsheet files apart by their first bytes.</summary>
    internal static class SpreadsheetFormats
    {
        public static bool IsOpenXml(byte[] data) => data.Length > 1 && data[0] == 'P' && data[1] == 'K';
        public static bool IsBinaryXls(byte[] data) => data.Length > 1 && data[0] == 0xD0 && data[1] == 0xCF;
    }
}

namespace DevExpress.XtraSpreadsheet
{
    public class SpreadsheetPopupMenu : DXPopupMenu
    {
    }

    public class PopupMenuShowingEventArgs : EventArgs
    {
        internal PopupMenuShowingEventArgs(SpreadsheetPopupMenu menu, SpreadsheetMenuType menuType)
        {
            Menu = menu;
            MenuType = menuType;
        }

        public SpreadsheetPopupMenu Menu { get; }
        public SpreadsheetMenuType MenuType { get; }
    }

    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);

    /// <summary>The active worksheet as a grid: cell texts with their fill and font colours; the current cell is the sheet's selection.</summary>
    public class SpreadsheetControl : DataGridView
    {
        readonly Workbook _workbook = new();
        ToolTipController? _toolTips;
        int _updates;

        public SpreadsheetControl()
        {
            // Nothing writes edited values back to the worksheet, so cells can be viewed but not
            // changed, unlike in the DevExpress SpreadsheetControl.
            VirtualMode = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            SelectionMode = DataGridViewSelectionMode.CellSelect;
            RowHeadersWidth = 56;
            ShowCellToolTips = false;
            Bind();
        }

        public IWorkbook Document => _workbook;
        public Worksheet ActiveWorksheet => _workbook.Worksheets.ActiveWorksheet;
        public object? MenuManager { get; set; }

        public ToolTipController? ToolTipController
        {
            get => _toolTips;
            set
            {
                _toolTips = value;
                value?.Attach(this);
            }
        }

        public event EventHandler? DocumentLoaded;
        public event PopupMenuShowingEventHandler? PopupMenuShowing;

        public void LoadDocument(string path)
        {
            _workbook.LoadDocument(path);
            Loaded();
        }

        public void LoadDocument(Stream stream, DevExpress.Spreadsheet.DocumentFormat format)
        {
            _workbook.LoadDocument(stream, format);
            Loaded();
        }

        void Loaded()
        {
            Bind();
            DocumentLoaded?.Invoke(this, EventArgs.Empty);
        }

        void Bind()
        {
            var sheet = ActiveWorksheet;
            sheet.Scrolled += range =>
            {
                if (range.TopRowIndex < RowCount)
                    FirstDisplayedScrollingRowIndex = range.TopRowIndex;
            };
            Rows.Clear();
            Columns.Clear();
            var columns = Math.Max(sheet.Columns.LastUsedIndex + 1, 10);
            for (var c = 0; c < columns; c++)
                Columns.Add(new DataGridViewTextBoxColumn { HeaderText = ColumnName(c), SortMode = DataGridViewColumnSortMode.NotSortable });
            RowCount = Math.Max(sheet.Rows.LastUsedIndex + 1, 30);
            for (var r = 0; r < RowCount; r++)
                Rows[r].HeaderCell.Value = (r + 1).ToString();
        }

        static string ColumnName(int index) => index < 26 ? ((char)('A' + index)).ToString() : ColumnName(index / 26 - 1) + (char)('A' + index % 26);

        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            e.Value = ActiveWorksheet.Cells[e.RowIndex, e.ColumnIndex].DisplayText;
            base.OnCellValueNeeded(e);
        }

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                var cell = ActiveWorksheet.Cells[e.RowIndex, e.ColumnIndex];
                var fill = cell.FillColor;
                e.CellStyle.BackColor = fill.A == 0 ? Color.White : fill;
                var font = cell.Font.Color;
                e.CellStyle.ForeColor = font.A == 0 ? Color.Black : font;
            }
            base.OnCellFormatting(e);
        }

        protected override void OnCurrentCellChanged(EventArgs e)
        {
            if (CurrentCell is { } current)
                ActiveWorksheet.SelectedCell = ActiveWorksheet.Cells[current.RowIndex, current.ColumnIndex];
            base.OnCurrentCellChanged(e);
        }

        /// <summary>A right click selects the cell and shows the menu the handlers of PopupMenuShowing fill.</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Right)
                return;
            var hit = HitTest(e.X, e.Y);
            if (hit.RowIndex < 0 || hit.ColumnIndex < 0)
                return;
            CurrentCell = this[hit.ColumnIndex, hit.RowIndex];
            // The menu starts empty and is always of Cell type, and header clicks bring no menu;
            // DevExpress fills the menu with its default commands and shows Row or Column menus on
            // headers.
            var args = new PopupMenuShowingEventArgs(new SpreadsheetPopupMenu(), SpreadsheetMenuType.Cell);
            PopupMenuShowing?.Invoke(this, args);
            args.Menu.ShowPopup(this, e.Location);
        }

        /// <summary>The cell under a point of the control, or null.</summary>
        public Cell? GetCellFromPoint(Point point)
        {
            var hit = HitTest(point.X, point.Y);
            return hit.RowIndex >= 0 && hit.ColumnIndex >= 0 ? ActiveWorksheet.Cells[hit.RowIndex, hit.ColumnIndex] : null;
        }

        /// <summary>
        /// Only counts calls and painting goes on meanwhile, whereas the DevExpress control holds
        /// back redrawing until the matching EndUpdate.
        /// </summary>
        public void BeginUpdate() => _updates++;

        public void EndUpdate()
        {
            if (--_updates <= 0)
            {
                _updates = 0;
                Invalidate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _workbook.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>Shows the text of the spreadsheet's current cell.</summary>
    public class SpreadsheetFormulaBar : UserControl
    {
        /// <summary>
        /// The bar shows display text read-only, and ShowButtons and ShowEditor change nothing; the
        /// DevExpress formula bar shows the cell's content, formulas included, for editing.
        /// </summary>
        readonly TextBox _text = new() { Dock = DockStyle.Fill, ReadOnly = true };
        SpreadsheetControl? _spreadsheet;

        public SpreadsheetFormulaBar() => Controls.Add(_text);

        public bool ShowButtons { get; set; }
        public bool ShowEditor { get; set; }

        public SpreadsheetControl? SpreadsheetControl
        {
            get => _spreadsheet;
            set
            {
                _spreadsheet = value;
                if (value is not null)
                    value.CurrentCellChanged += (_, _) => _text.Text = value.ActiveWorksheet.SelectedCell.DisplayText;
            }
        }
    }
}
