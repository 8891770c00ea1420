/*
 * Shows a list of T in a read-only grid dialog and lets the user pick one row, or several when
 * multi-select is on, and hands the picks back through Result. The constructor only stores the
 * list and options. The Load handler then binds the grid, applies column editors, hides columns
 * and adds an optional read-only text panel. Double-click, Enter and the choose button all go
 * through ChooseAction, which fills Result and closes with OK, while Escape and the close button
 * close with Cancel.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;
using System.ComponentModel;
using Expert.Utils;

namespace Expert.Controls;

public class ChooseItemForm<T>:XtraForm
{
    private readonly List<T> _source;
    private readonly bool _useMultiSelect;
    private readonly HashSet<string>? _hiddenProps;
    private readonly string? _sideText;
    private readonly Dictionary<string,RepositoryItem> _columnEditors;
    private IContainer? components;
    private BarManager barManager1;
    private Bar Toolbar;
    private BarLargeButtonItem CloseBtn;
    private BarLargeButtonItem ChooseBtn;
    private BarDockControl barDockControlTop;
    private BarDockControl barDockControlBottom;
    private BarDockControl barDockControlLeft;
    private BarDockControl barDockControlRight;
    private DevExpress.XtraGrid.GridControl GridCtrl;
    private GridView GridVw;
    /// <summary>
    /// Filled only by ChooseAction, so callers read it after the dialog returns OK. In single mode
    /// one item is appended to it; in multi mode it is replaced by the selected rows.
    /// </summary>
    public List<T> Result = new List<T>();
    
    /// <summary>
    /// Stays hidden and out of Controls until Load finds non-blank side text, so without that text
    /// the grid keeps the whole width.
    /// </summary>
    private SidePanel _sidePanel = new SidePanel()
    {
        Dock = DockStyle.Right,
        Visible = false
    };

    /// <summary>
    /// Leaves _source null, so the Load handler returns before touching the grid and never reads
    /// the unset _columnEditors.
    /// </summary>
    public ChooseItemForm()
    {
        InitializeComponent();
        StartPosition = FormStartPosition.CenterParent;
    }

    public ChooseItemForm(List<T>? source, bool useMultiSelect = false, Dictionary<string, RepositoryItem>? columnEditors = null, HashSet<string>? hiddenProps = null, string? sideText = null)
    {
        InitializeComponent();
        StartPosition = FormStartPosition.CenterParent;
        _source = source;
        _useMultiSelect = useMultiSelect;
        _hiddenProps = hiddenProps;
        _sideText = sideText;
        _columnEditors = columnEditors ?? new Dictionary<string, RepositoryItem>();
    }

    void FormOnLoad(object sender, EventArgs e)
    {
        KeyPreview = true;
        StartPosition = FormStartPosition.CenterParent;
        // Without a source nothing below runs. The grid stays empty and unconfigured, though the
        // keys and buttons still work.
        if (_source == null)
        {
            return;
        }

        if (!string.IsNullOrWhiteSpace(_sideText))
        {
            _sidePanel.Visible = true;
            _sidePanel.Size = new Size(250, 437);
            Controls.Add(_sidePanel);
            var memoEdit = new MemoEdit
            {
                Dock = DockStyle.Fill,
                Location = new Point(1, 0),
                MenuManager = barManager1,
                Name = "memo",
                Size = new Size(300, 450),
                ReadOnly = true,
                Text = _sideText,
            };      
            _sidePanel.Controls.Add(memoEdit);
        }
        GridCtrl.DataSource = _source;
        GridVw.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Always;
        GridVw.OptionsView.ShowGroupPanel = false;
        GridVw.OptionsView.ColumnAutoWidth = false;
        GridVw.OptionsBehavior.Editable = false;
        GridVw.OptionsBehavior.ReadOnly = true;
        GridVw.DoubleClick += GridVwOnDoubleClick;
        if (_useMultiSelect)
        {
            GridVw.OptionsSelection.MultiSelect = true;
            GridVw.OptionsSelection.MultiSelectMode = GridMultiSelectMode.CheckBoxRowSelect;
        }

        GridVw.OptionsView.RowAutoHeight = true;
        // Editors are matched by column FieldName. Columns with no entry keep their default
        // editor, and keys that match no column are ignored.
        foreach (DevExpress.XtraGrid.Columns.GridColumn c in GridVw.Columns)
        {
            if (_columnEditors.ContainsKey(c.FieldName))
            {
                c.ColumnEdit = _columnEditors[c.FieldName];
            }
        }

        GridVw.SetGridColumns(typeof(T), false);
        // An Id column, when the bound type has one, is always hidden. Names in _hiddenProps that
        // match no column are skipped.
        var idColumn = GridVw.Columns.ColumnByFieldName("Id");
        if (idColumn != null)
        {
            idColumn.Visible = false;
        }
        if (_hiddenProps != null)
        {
            foreach (var h in _hiddenProps)
            {
                var columnByFieldName = GridVw.Columns.ColumnByFieldName(h);
                if (columnByFieldName != null)
                {
                    columnByFieldName.Visible = false;
                }
            }
        }

        // Runs last so widths are measured after columns are hidden and editors are assigned.
        GridVw.BestFitColumns();
    }

    void GridVwOnDoubleClick(object? sender, EventArgs e)
    {
        ChooseAction();
    }

    /// <summary>
    /// KeyPreview is set, so Enter and Escape reach the form even while the grid has focus.
    /// </summary>
    void FormOnKeyDown(object sender, KeyEventArgs e)
    {
        switch (e.KeyCode)
        {
            case Keys.Enter:
                ChooseAction();
                break;
            case Keys.Escape:
                DialogResult = DialogResult.Cancel;
                Close();
                break;
        }
    }

    /// <summary>
    /// Returns default when no row is focused or the focused row is not a T.
    /// </summary>
    public T? GetFocusedRowData()
    {
        var row = GridVw.GetFocusedRow();
        if (row is T item)
        {
            return item;
        }

        return default(T?);
    }

    public List<T?> GetSelectedRowsData()
    {
        var result = new List<T?>();
        var selectedRows = GridVw.GetSelectedRows();
        // An empty selection yields an empty list rather than null, so multi mode can return OK
        // with an empty Result.
        if (selectedRows == null || selectedRows.Length == 0)
        {
            return result;
        }

        foreach (var rowHandle in selectedRows)
        {
            var row = GridVw.GetRow(rowHandle);
            if (row is T item)
            {
                result.Add(item);
            }
        }

        return result;
    }

    /// <summary>
    /// In single mode with no focused row, default(T) is appended, so Result can hold one default
    /// entry after OK.
    /// </summary>
    private void ChooseAction()
    {
        if (_useMultiSelect)
        {
            Result = GetSelectedRowsData();
        }
        else
        {
            Result.Add(GetFocusedRowData());
        }
        DialogResult = DialogResult.OK;
        Close();
    }

    private void CloseBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void ChooseBtnOnItemClick(object sender, ItemClickEventArgs e)
    {
        ChooseAction();
    }
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components!.Dispose();
        }

        base.Dispose(disposing);
    }
    
    /// <summary>
    /// Builds the toolbar, grid and dock controls and wires Load and KeyDown. When
    /// Program.LocalSettings.ShowSmallIcons is set, the buttons get 16px icons with captions on the
    /// right; otherwise they get 32px icons with captions below.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        barManager1 = new BarManager(components);
        barDockControlTop = new BarDockControl();
        barDockControlBottom = new BarDockControl();
        barDockControlLeft = new BarDockControl();
        barDockControlRight = new BarDockControl();
        Toolbar = new Bar();
        CloseBtn = new BarLargeButtonItem();
        ChooseBtn = new BarLargeButtonItem();
        GridCtrl = new DevExpress.XtraGrid.GridControl();
        GridVw = new GridView();
        ((System.ComponentModel.ISupportInitialize)barManager1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)GridCtrl).BeginInit();
        ((System.ComponentModel.ISupportInitialize)GridVw).BeginInit();
        SuspendLayout();
        // 
        // barManager1
        // 
        barManager1.Bars.AddRange(new Bar[] { Toolbar });
        barManager1.DockControls.Add(barDockControlTop);
        barManager1.DockControls.Add(barDockControlBottom);
        barManager1.DockControls.Add(barDockControlLeft);
        barManager1.DockControls.Add(barDockControlRight);
        barManager1.Form = this;
        barManager1.Items.AddRange(new BarItem[] { CloseBtn, ChooseBtn });
        barManager1.MaxItemId = 2;
        // 
        // barDockControlTop
        // 
        barDockControlTop.CausesValidation = false;
        barDockControlTop.Dock = DockStyle.Top;
        barDockControlTop.Location = new Point(0, 0);
        barDockControlTop.Manager = barManager1;
        barDockControlTop.Size = new Size(734, 22);
        // 
        // barDockControlBottom
        // 
        barDockControlBottom.CausesValidation = false;
        barDockControlBottom.Dock = DockStyle.Bottom;
        barDockControlBottom.Location = new Point(0, 413);
        barDockControlBottom.Manager = barManager1;
        barDockControlBottom.Size = new Size(734, 0);
        // 
        // barDockControlLeft
        // 
        barDockControlLeft.CausesValidation = false;
        barDockControlLeft.Dock = DockStyle.Left;
        barDockControlLeft.Location = new Point(0, 22);
        barDockControlLeft.Manager = barManager1;
        barDockControlLeft.Size = new Size(0, 391);
        // 
        // barDockControlRight
        // 
        barDockControlRight.CausesValidation = false;
        barDockControlRight.Dock = DockStyle.Right;
        barDockControlRight.Location = new Point(734, 22);
        barDockControlRight.Manager = barManager1;
        barDockControlRight.Size = new Size(0, 391);
        // 
        // Toolbar
        // 
        Toolbar.BarName = "Инструменты";
        Toolbar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
        Toolbar.DockCol = 0;
        Toolbar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
        Toolbar.LinksPersistInfo.AddRange(new LinkPersistInfo[] { new LinkPersistInfo(CloseBtn), new LinkPersistInfo(ChooseBtn) });
        Toolbar.OptionsBar.AllowQuickCustomization = false;
        Toolbar.OptionsBar.DisableClose = true;
        Toolbar.OptionsBar.DisableCustomization = true;
        Toolbar.OptionsBar.DrawDragBorder = false;
        Toolbar.OptionsBar.UseWholeRow = true;
        Toolbar.Text = "Инструменты";
        // 
        // CloseBtn
        // 
        CloseBtn.Caption = "Закрыть";
        CloseBtn.Id = 0;
        CloseBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/close_16x16.png") : DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/close_32x32.png");
        CloseBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
        CloseBtn.Name = "CloseBtn";
        CloseBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;
        CloseBtn.ItemClick += CloseBtnOnItemClick;
        // 
        // ChooseBtn
        // 
        ChooseBtn.Caption = "Выбрать";
        ChooseBtn.Id = 1;
        ChooseBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons ? DevExpress.Images.ImageResourceCache.Default.GetImage("images/richedit/select_16x16.png") : DevExpress.Images.ImageResourceCache.Default.GetImage("images/richedit/select_32x32.png");
        ChooseBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;
        ChooseBtn.Name = "ChooseBtn";
        ChooseBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;
        ChooseBtn.ItemClick += ChooseBtnOnItemClick;
        // 
        // GridCtrl
        // 
        GridCtrl.Dock = DockStyle.Fill;
        GridCtrl.Location = new Point(0, 22);
        GridCtrl.MainView = GridVw;
        GridCtrl.MenuManager = barManager1;
        GridCtrl.Name = "GridCtrl";
        GridCtrl.Size = new Size(734, 391);
        GridCtrl.TabIndex = 4;
        GridCtrl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { GridVw });
        // 
        // GridVw
        // 
        GridVw.GridControl = GridCtrl;
        GridVw.Name = "GridVw";
        GridVw.OptionsSelection.EnableAppearanceFocusedCell = false;
        GridVw.FocusRectStyle = DrawFocusRectStyle.RowFocus;
        // 
        // ChooseItemForm
        // 
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(734, 413);
        Controls.Add(GridCtrl);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        KeyPreview = true;
        StartPosition = FormStartPosition.CenterParent;
        Name = "ChooseItemForm";
        Text = "Выбор";
        Load += FormOnLoad;
        KeyDown += FormOnKeyDown;
        ((System.ComponentModel.ISupportInitialize)barManager1).EndInit();
        ((System.ComponentModel.ISupportInitialize)GridCtrl).EndInit();
        ((System.ComponentModel.ISupportInitialize)GridVw).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
