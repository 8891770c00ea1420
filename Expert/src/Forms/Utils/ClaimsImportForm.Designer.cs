namespace Expert.Forms.Utils;

partial class ClaimsImportForm
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClaimsImportForm));
        BarMng = new DevExpress.XtraBars.BarManager(components);
        Toolbar = new DevExpress.XtraBars.Bar();
        CloseToolbarBtn = new DevExpress.XtraBars.BarLargeButtonItem();
        ImportToolbarBtn = new DevExpress.XtraBars.BarLargeButtonItem();
        ClearMappingBtn = new DevExpress.XtraBars.BarLargeButtonItem();
        ResetViewBtn = new DevExpress.XtraBars.BarLargeButtonItem();
        bar3 = new DevExpress.XtraBars.Bar();
        barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        TabsCtrl = new DevExpress.XtraTab.XtraTabControl();
        DataTab = new DevExpress.XtraTab.XtraTabPage();
        GridCtrl = new DevExpress.XtraGrid.GridControl();
        GridVw = new DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView();
        panelControl2 = new DevExpress.XtraEditors.PanelControl();
        DataLayoutCtrl = new DevExpress.XtraLayout.LayoutControl();
        ClaimTypeRadioGrp = new DevExpress.XtraEditors.RadioGroup();
        UnsetAllBtn = new DevExpress.XtraEditors.SimpleButton();
        SetAllBtn = new DevExpress.XtraEditors.SimpleButton();
        layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
        layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
        emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
        layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
        layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
        emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
        emptySpaceItem6 = new DevExpress.XtraLayout.EmptySpaceItem();
        emptySpaceItem7 = new DevExpress.XtraLayout.EmptySpaceItem();
        emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
        ExcelTab = new DevExpress.XtraTab.XtraTabPage();
        panelControl3 = new DevExpress.XtraEditors.PanelControl();
        SpreadsheetCtrl = new DevExpress.XtraSpreadsheet.SpreadsheetControl();
        SpreedsheetTipCtrl = new DevExpress.Utils.ToolTipController(components);
        splitterControl1 = new DevExpress.XtraEditors.SplitterControl();
        SpreadsheetNameBar = new DevExpress.XtraSpreadsheet.SpreadsheetFormulaBar();
        panelControl1 = new DevExpress.XtraEditors.PanelControl();
        ClaimLayoutCtrl = new DevExpress.XtraLayout.LayoutControl();
        dumpTxtEdt = new DevExpress.XtraEditors.TextEdit();
        TypeRadioGrp = new DevExpress.XtraEditors.RadioGroup();
        Root = new DevExpress.XtraLayout.LayoutControlGroup();
        layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
        emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
        MappingLayoutControlItm = new DevExpress.XtraLayout.LayoutControlItem();
        ((System.ComponentModel.ISupportInitialize)BarMng).BeginInit();
        ((System.ComponentModel.ISupportInitialize)TabsCtrl).BeginInit();
        TabsCtrl.SuspendLayout();
        DataTab.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)GridCtrl).BeginInit();
        ((System.ComponentModel.ISupportInitialize)GridVw).BeginInit();
        ((System.ComponentModel.ISupportInitialize)panelControl2).BeginInit();
        panelControl2.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)DataLayoutCtrl).BeginInit();
        DataLayoutCtrl.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)ClaimTypeRadioGrp.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlGroup1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItem3).BeginInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem3).BeginInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItem4).BeginInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItem5).BeginInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem4).BeginInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem6).BeginInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem7).BeginInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem2).BeginInit();
        ExcelTab.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)panelControl3).BeginInit();
        panelControl3.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
        panelControl1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)ClaimLayoutCtrl).BeginInit();
        ClaimLayoutCtrl.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)dumpTxtEdt.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)TypeRadioGrp.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)Root).BeginInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItem1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)MappingLayoutControlItm).BeginInit();
        SuspendLayout();
        // 
        // BarMng
        // 
        BarMng.Bars.AddRange(new DevExpress.XtraBars.Bar[] { Toolbar, bar3 });
        BarMng.DockControls.Add(barDockControlTop);
        BarMng.DockControls.Add(barDockControlBottom);
        BarMng.DockControls.Add(barDockControlLeft);
        BarMng.DockControls.Add(barDockControlRight);
        BarMng.Form = this;
        BarMng.Items.AddRange(new DevExpress.XtraBars.BarItem[] { CloseToolbarBtn, ImportToolbarBtn, ClearMappingBtn, ResetViewBtn });
        BarMng.MaxItemId = 4;
        BarMng.StatusBar = bar3;
        // 
        // Toolbar
        // 
        Toolbar.BarName = "Инструменты";
        Toolbar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
        Toolbar.DockCol = 0;
        Toolbar.DockRow = 0;
        Toolbar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
        Toolbar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(CloseToolbarBtn), new DevExpress.XtraBars.LinkPersistInfo(ImportToolbarBtn, true), new DevExpress.XtraBars.LinkPersistInfo(ClearMappingBtn, true), new DevExpress.XtraBars.LinkPersistInfo(ResetViewBtn, true) });
        Toolbar.OptionsBar.AllowQuickCustomization = false;
        Toolbar.OptionsBar.DisableClose = true;
        Toolbar.OptionsBar.DisableCustomization = true;
        Toolbar.OptionsBar.DrawDragBorder = false;
        Toolbar.OptionsBar.UseWholeRow = true;
        Toolbar.Text = "Инструменты";
        // 
        // CloseToolbarBtn
        // 
        CloseToolbarBtn.Caption = "Закрыть";
        CloseToolbarBtn.Id = 0;
        CloseToolbarBtn.Name = "CloseToolbarBtn";
        CloseToolbarBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
        CloseToolbarBtn.ItemClick += CloseToolbarBtn_ItemClick;
        // 
        // ImportToolbarBtn
        // 
        ImportToolbarBtn.Caption = "Загрузить";
        ImportToolbarBtn.Id = 1;
        ImportToolbarBtn.Name = "ImportToolbarBtn";
        ImportToolbarBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
        ImportToolbarBtn.ItemClick += ImportToolbarBtn_ItemClick;
        // 
        // ClearMappingBtn
        // 
        ClearMappingBtn.Caption = "Очистить";
        ClearMappingBtn.Id = 2;
        ClearMappingBtn.Name = "ClearMappingBtn";
        ClearMappingBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
        ClearMappingBtn.ItemClick += ClearMappingBtn_ItemClick;
        // 
        // ResetViewBtn
        // 
        ResetViewBtn.Caption = "Вид по умолчанию";
        ResetViewBtn.Id = 3;
        ResetViewBtn.Name = "ResetViewBtn";
        ResetViewBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
        ResetViewBtn.ItemClick += ResetViewBtn_ItemClick;
        // 
        // bar3
        // 
        bar3.BarName = "Status bar";
        bar3.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
        bar3.DockCol = 0;
        bar3.DockRow = 0;
        bar3.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
        bar3.OptionsBar.AllowQuickCustomization = false;
        bar3.OptionsBar.DrawDragBorder = false;
        bar3.OptionsBar.UseWholeRow = true;
        bar3.Text = "Status bar";
        // 
        // barDockControlTop
        // 
        barDockControlTop.CausesValidation = false;
        barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
        barDockControlTop.Location = new System.Drawing.Point(0, 0);
        barDockControlTop.Manager = BarMng;
        barDockControlTop.Size = new System.Drawing.Size(1217, 22);
        // 
        // barDockControlBottom
        // 
        barDockControlBottom.CausesValidation = false;
        barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
        barDockControlBottom.Location = new System.Drawing.Point(0, 557);
        barDockControlBottom.Manager = BarMng;
        barDockControlBottom.Size = new System.Drawing.Size(1217, 20);
        // 
        // barDockControlLeft
        // 
        barDockControlLeft.CausesValidation = false;
        barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
        barDockControlLeft.Location = new System.Drawing.Point(0, 22);
        barDockControlLeft.Manager = BarMng;
        barDockControlLeft.Size = new System.Drawing.Size(0, 535);
        // 
        // barDockControlRight
        // 
        barDockControlRight.CausesValidation = false;
        barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
        barDockControlRight.Location = new System.Drawing.Point(1217, 22);
        barDockControlRight.Manager = BarMng;
        barDockControlRight.Size = new System.Drawing.Size(0, 535);
        // 
        // TabsCtrl
        // 
        TabsCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
        TabsCtrl.Location = new System.Drawing.Point(0, 22);
        TabsCtrl.Name = "TabsCtrl";
        TabsCtrl.SelectedTabPage = DataTab;
        TabsCtrl.Size = new System.Drawing.Size(1217, 535);
        TabsCtrl.TabIndex = 4;
        TabsCtrl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { DataTab, ExcelTab });
        // 
        // DataTab
        // 
        DataTab.Controls.Add(GridCtrl);
        DataTab.Controls.Add(panelControl2);
        DataTab.Name = "DataTab";
        DataTab.Size = new System.Drawing.Size(1215, 510);
        DataTab.Text = "Полученные данные";
        // 
        // GridCtrl
        // 
        GridCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
        GridCtrl.Location = new System.Drawing.Point(0, 88);
        GridCtrl.MainView = GridVw;
        GridCtrl.MenuManager = BarMng;
        GridCtrl.Name = "GridCtrl";
        GridCtrl.Size = new System.Drawing.Size(1215, 422);
        GridCtrl.TabIndex = 1;
        GridCtrl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { GridVw });
        // 
        // GridVw
        // 
        GridVw.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
        GridVw.GridControl = GridCtrl;
        GridVw.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Never;
        GridVw.Name = "GridVw";
        GridVw.OptionsSelection.EnableAppearanceFocusedCell = false;
        // 
        // panelControl2
        // 
        panelControl2.Controls.Add(DataLayoutCtrl);
        panelControl2.Dock = System.Windows.Forms.DockStyle.Top;
        panelControl2.Location = new System.Drawing.Point(0, 0);
        panelControl2.Name = "panelControl2";
        panelControl2.Size = new System.Drawing.Size(1215, 88);
        panelControl2.TabIndex = 2;
        // 
        // DataLayoutCtrl
        // 
        DataLayoutCtrl.Controls.Add(ClaimTypeRadioGrp);
        DataLayoutCtrl.Controls.Add(UnsetAllBtn);
        DataLayoutCtrl.Controls.Add(SetAllBtn);
        DataLayoutCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
        DataLayoutCtrl.Location = new System.Drawing.Point(2, 2);
        DataLayoutCtrl.Name = "DataLayoutCtrl";
        DataLayoutCtrl.Root = layoutControlGroup1;
        DataLayoutCtrl.Size = new System.Drawing.Size(1211, 84);
        DataLayoutCtrl.TabIndex = 2;
        DataLayoutCtrl.Text = "DataLayoutCtrl";
        // 
        // ClaimTypeRadioGrp
        // 
        ClaimTypeRadioGrp.Location = new System.Drawing.Point(462, 7);
        ClaimTypeRadioGrp.MenuManager = BarMng;
        ClaimTypeRadioGrp.Name = "ClaimTypeRadioGrp";
        ClaimTypeRadioGrp.Size = new System.Drawing.Size(729, 32);
        ClaimTypeRadioGrp.StyleController = DataLayoutCtrl;
        ClaimTypeRadioGrp.TabIndex = 0;
        // 
        // UnsetAllBtn
        // 
        UnsetAllBtn.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("UnsetAllBtn.ImageOptions.Image");
        UnsetAllBtn.Location = new System.Drawing.Point(153, 43);
        UnsetAllBtn.Name = "UnsetAllBtn";
        UnsetAllBtn.Size = new System.Drawing.Size(134, 22);
        UnsetAllBtn.StyleController = DataLayoutCtrl;
        UnsetAllBtn.TabIndex = 3;
        UnsetAllBtn.Text = "Снять все";
        UnsetAllBtn.Click += UnsetAllBtn_Click;
        // 
        // SetAllBtn
        // 
        SetAllBtn.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("SetAllBtn.ImageOptions.Image");
        SetAllBtn.Location = new System.Drawing.Point(7, 43);
        SetAllBtn.Name = "SetAllBtn";
        SetAllBtn.Size = new System.Drawing.Size(128, 22);
        SetAllBtn.StyleController = DataLayoutCtrl;
        SetAllBtn.TabIndex = 2;
        SetAllBtn.Text = "Выделить все";
        SetAllBtn.Click += SetAllBtn_Click;
        // 
        // layoutControlGroup1
        // 
        layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
        layoutControlGroup1.GroupBordersVisible = false;
        layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { layoutControlItem3, emptySpaceItem3, layoutControlItem4, layoutControlItem5, emptySpaceItem4, emptySpaceItem6, emptySpaceItem7, emptySpaceItem2 });
        layoutControlGroup1.Name = "layoutControlGroup1";
        layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(5, 5, 5, 5);
        layoutControlGroup1.Size = new System.Drawing.Size(1211, 84);
        layoutControlGroup1.TextVisible = false;
        // 
        // layoutControlItem3
        // 
        layoutControlItem3.Control = ClaimTypeRadioGrp;
        layoutControlItem3.Location = new System.Drawing.Point(387, 0);
        layoutControlItem3.Name = "layoutControlItem3";
        layoutControlItem3.Size = new System.Drawing.Size(801, 36);
        layoutControlItem3.Text = "Тип заявки";
        layoutControlItem3.TextSize = new System.Drawing.Size(56, 13);
        // 
        // emptySpaceItem3
        // 
        emptySpaceItem3.AllowHotTrack = false;
        emptySpaceItem3.Location = new System.Drawing.Point(132, 36);
        emptySpaceItem3.Name = "emptySpaceItem3";
        emptySpaceItem3.Size = new System.Drawing.Size(14, 26);
        emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
        // 
        // layoutControlItem4
        // 
        layoutControlItem4.Control = SetAllBtn;
        layoutControlItem4.Location = new System.Drawing.Point(0, 36);
        layoutControlItem4.Name = "layoutControlItem4";
        layoutControlItem4.Size = new System.Drawing.Size(132, 26);
        layoutControlItem4.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem4.TextVisible = false;
        // 
        // layoutControlItem5
        // 
        layoutControlItem5.Control = UnsetAllBtn;
        layoutControlItem5.Location = new System.Drawing.Point(146, 36);
        layoutControlItem5.Name = "layoutControlItem5";
        layoutControlItem5.Size = new System.Drawing.Size(138, 26);
        layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem5.TextVisible = false;
        // 
        // emptySpaceItem4
        // 
        emptySpaceItem4.AllowHotTrack = false;
        emptySpaceItem4.Location = new System.Drawing.Point(284, 36);
        emptySpaceItem4.Name = "emptySpaceItem4";
        emptySpaceItem4.Size = new System.Drawing.Size(917, 26);
        emptySpaceItem4.TextSize = new System.Drawing.Size(0, 0);
        // 
        // emptySpaceItem6
        // 
        emptySpaceItem6.AllowHotTrack = false;
        emptySpaceItem6.Location = new System.Drawing.Point(0, 0);
        emptySpaceItem6.Name = "emptySpaceItem6";
        emptySpaceItem6.Size = new System.Drawing.Size(387, 36);
        emptySpaceItem6.TextSize = new System.Drawing.Size(0, 0);
        // 
        // emptySpaceItem7
        // 
        emptySpaceItem7.AllowHotTrack = false;
        emptySpaceItem7.Location = new System.Drawing.Point(1188, 0);
        emptySpaceItem7.Name = "emptySpaceItem7";
        emptySpaceItem7.Size = new System.Drawing.Size(13, 36);
        emptySpaceItem7.TextSize = new System.Drawing.Size(0, 0);
        // 
        // emptySpaceItem2
        // 
        emptySpaceItem2.AllowHotTrack = false;
        emptySpaceItem2.Location = new System.Drawing.Point(0, 62);
        emptySpaceItem2.Name = "emptySpaceItem2";
        emptySpaceItem2.Size = new System.Drawing.Size(1201, 12);
        emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
        // 
        // ExcelTab
        // 
        ExcelTab.Controls.Add(panelControl3);
        ExcelTab.Controls.Add(panelControl1);
        ExcelTab.Name = "ExcelTab";
        ExcelTab.Size = new System.Drawing.Size(1215, 510);
        ExcelTab.Text = "Заявка";
        // 
        // panelControl3
        // 
        panelControl3.Controls.Add(SpreadsheetCtrl);
        panelControl3.Controls.Add(splitterControl1);
        panelControl3.Controls.Add(SpreadsheetNameBar);
        panelControl3.Dock = System.Windows.Forms.DockStyle.Fill;
        panelControl3.Location = new System.Drawing.Point(0, 64);
        panelControl3.Name = "panelControl3";
        panelControl3.Size = new System.Drawing.Size(1215, 446);
        panelControl3.TabIndex = 3;
        // 
        // SpreadsheetCtrl
        // 
        SpreadsheetCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
        SpreadsheetCtrl.Location = new System.Drawing.Point(2, 36);
        SpreadsheetCtrl.MenuManager = BarMng;
        SpreadsheetCtrl.Name = "SpreadsheetCtrl";
        SpreadsheetCtrl.Size = new System.Drawing.Size(1211, 408);
        SpreadsheetCtrl.TabIndex = 1;
        SpreadsheetCtrl.Text = "spreadsheetControl1";
        SpreadsheetCtrl.ToolTipController = SpreedsheetTipCtrl;
        // 
        // SpreedsheetTipCtrl
        // 
        SpreedsheetTipCtrl.GetActiveObjectInfo += SpreedsheetTipCtrl_GetActiveObjectInfo;
        // 
        // splitterControl1
        // 
        splitterControl1.Dock = System.Windows.Forms.DockStyle.Top;
        splitterControl1.Location = new System.Drawing.Point(2, 26);
        splitterControl1.MinSize = 20;
        splitterControl1.Name = "splitterControl1";
        splitterControl1.Size = new System.Drawing.Size(1211, 10);
        splitterControl1.TabIndex = 2;
        splitterControl1.TabStop = false;
        // 
        // SpreadsheetNameBar
        // 
        SpreadsheetNameBar.AccessibleName = "Formula bar";
        SpreadsheetNameBar.Dock = System.Windows.Forms.DockStyle.Top;
        SpreadsheetNameBar.Location = new System.Drawing.Point(2, 2);
        SpreadsheetNameBar.MinimumSize = new System.Drawing.Size(0, 24);
        SpreadsheetNameBar.Name = "SpreadsheetNameBar";
        SpreadsheetNameBar.ShowButtons = false;
        SpreadsheetNameBar.ShowEditor = false;
        SpreadsheetNameBar.Size = new System.Drawing.Size(1211, 24);
        SpreadsheetNameBar.SpreadsheetControl = SpreadsheetCtrl;
        SpreadsheetNameBar.TabIndex = 3;
        // 
        // panelControl1
        // 
        panelControl1.Controls.Add(ClaimLayoutCtrl);
        panelControl1.Dock = System.Windows.Forms.DockStyle.Top;
        panelControl1.Location = new System.Drawing.Point(0, 0);
        panelControl1.Name = "panelControl1";
        panelControl1.Size = new System.Drawing.Size(1215, 64);
        panelControl1.TabIndex = 0;
        // 
        // ClaimLayoutCtrl
        // 
        ClaimLayoutCtrl.Controls.Add(dumpTxtEdt);
        ClaimLayoutCtrl.Controls.Add(TypeRadioGrp);
        ClaimLayoutCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
        ClaimLayoutCtrl.Location = new System.Drawing.Point(2, 2);
        ClaimLayoutCtrl.Name = "ClaimLayoutCtrl";
        ClaimLayoutCtrl.Root = Root;
        ClaimLayoutCtrl.Size = new System.Drawing.Size(1211, 60);
        ClaimLayoutCtrl.TabIndex = 0;
        ClaimLayoutCtrl.Text = "layoutControl1";
        // 
        // dumpTxtEdt
        // 
        dumpTxtEdt.Location = new System.Drawing.Point(459, 20);
        dumpTxtEdt.MenuManager = BarMng;
        dumpTxtEdt.Name = "dumpTxtEdt";
        dumpTxtEdt.Size = new System.Drawing.Size(740, 20);
        dumpTxtEdt.StyleController = ClaimLayoutCtrl;
        dumpTxtEdt.TabIndex = 4;
        // 
        // TypeRadioGrp
        // 
        TypeRadioGrp.Location = new System.Drawing.Point(96, 12);
        TypeRadioGrp.MenuManager = BarMng;
        TypeRadioGrp.Name = "TypeRadioGrp";
        TypeRadioGrp.Size = new System.Drawing.Size(262, 36);
        TypeRadioGrp.StyleController = ClaimLayoutCtrl;
        TypeRadioGrp.TabIndex = 0;
        // 
        // Root
        // 
        Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.False;
        Root.GroupBordersVisible = false;
        Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { layoutControlItem1, emptySpaceItem1, MappingLayoutControlItm });
        Root.Name = "Root";
        Root.Size = new System.Drawing.Size(1211, 60);
        Root.TextVisible = false;
        // 
        // layoutControlItem1
        // 
        layoutControlItem1.Control = TypeRadioGrp;
        layoutControlItem1.Location = new System.Drawing.Point(0, 0);
        layoutControlItem1.Name = "layoutControlItem1";
        layoutControlItem1.Size = new System.Drawing.Size(350, 40);
        layoutControlItem1.Text = "Тип";
        layoutControlItem1.TextSize = new System.Drawing.Size(72, 13);
        // 
        // emptySpaceItem1
        // 
        emptySpaceItem1.AllowHotTrack = false;
        emptySpaceItem1.Location = new System.Drawing.Point(350, 0);
        emptySpaceItem1.Name = "emptySpaceItem1";
        emptySpaceItem1.Size = new System.Drawing.Size(13, 40);
        emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
        // 
        // MappingLayoutControlItm
        // 
        MappingLayoutControlItm.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
        MappingLayoutControlItm.Control = dumpTxtEdt;
        MappingLayoutControlItm.Location = new System.Drawing.Point(363, 0);
        MappingLayoutControlItm.Name = "MappingLayoutControlItm";
        MappingLayoutControlItm.Size = new System.Drawing.Size(828, 40);
        MappingLayoutControlItm.Text = "Соответствие";
        MappingLayoutControlItm.TextSize = new System.Drawing.Size(72, 13);
        // 
        // ClaimsImportForm
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(1217, 577);
        Controls.Add(TabsCtrl);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        IconOptions.Icon = (System.Drawing.Icon)resources.GetObject("ClaimsImportForm.IconOptions.Icon");
        Name = "ClaimsImportForm";
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = "Загрузка заявок";
        FormClosing += ClaimsImportForm_FormClosing;
        Load += FormOnLoad;
        Shown += OnShown;
        ((System.ComponentModel.ISupportInitialize)BarMng).EndInit();
        ((System.ComponentModel.ISupportInitialize)TabsCtrl).EndInit();
        TabsCtrl.ResumeLayout(false);
        DataTab.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)GridCtrl).EndInit();
        ((System.ComponentModel.ISupportInitialize)GridVw).EndInit();
        ((System.ComponentModel.ISupportInitialize)panelControl2).EndInit();
        panelControl2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)DataLayoutCtrl).EndInit();
        DataLayoutCtrl.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)ClaimTypeRadioGrp.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlGroup1).EndInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItem3).EndInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem3).EndInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItem4).EndInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItem5).EndInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem4).EndInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem6).EndInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem7).EndInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem2).EndInit();
        ExcelTab.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)panelControl3).EndInit();
        panelControl3.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
        panelControl1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)ClaimLayoutCtrl).EndInit();
        ClaimLayoutCtrl.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)dumpTxtEdt.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)TypeRadioGrp.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)Root).EndInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItem1).EndInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem1).EndInit();
        ((System.ComponentModel.ISupportInitialize)MappingLayoutControlItm).EndInit();
        ResumeLayout(false);
        PerformLayout();

    }

    #endregion

    private DevExpress.XtraBars.BarManager BarMng;
    private DevExpress.XtraBars.Bar Toolbar;
    private DevExpress.XtraBars.Bar bar3;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.XtraTab.XtraTabControl TabsCtrl;
    private DevExpress.XtraTab.XtraTabPage DataTab;
    private DevExpress.XtraTab.XtraTabPage ExcelTab;
    private DevExpress.XtraSpreadsheet.SpreadsheetControl SpreadsheetCtrl;
    private DevExpress.XtraEditors.PanelControl panelControl1;
    private DevExpress.XtraBars.BarLargeButtonItem CloseToolbarBtn;
    private DevExpress.XtraBars.BarLargeButtonItem ImportToolbarBtn;
    private DevExpress.XtraGrid.GridControl GridCtrl;
    private DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView GridVw;
    private DevExpress.XtraLayout.LayoutControl ClaimLayoutCtrl;
    private DevExpress.XtraLayout.LayoutControlGroup Root;
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
    private DevExpress.XtraEditors.RadioGroup TypeRadioGrp;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
    private DevExpress.XtraEditors.TextEdit dumpTxtEdt;
    private DevExpress.XtraLayout.LayoutControlItem MappingLayoutControlItm;
    private DevExpress.XtraEditors.PanelControl panelControl3;
    private DevExpress.XtraEditors.SplitterControl splitterControl1;
    private DevExpress.XtraSpreadsheet.SpreadsheetFormulaBar SpreadsheetNameBar;
    private DevExpress.Utils.ToolTipController SpreedsheetTipCtrl;
    private DevExpress.XtraBars.BarLargeButtonItem ClearMappingBtn;
    private DevExpress.XtraEditors.PanelControl panelControl2;
    private DevExpress.XtraEditors.SimpleButton UnsetAllBtn;
    private DevExpress.XtraEditors.SimpleButton SetAllBtn;
    private DevExpress.XtraLayout.LayoutControl DataLayoutCtrl;
    private DevExpress.XtraEditors.RadioGroup ClaimTypeRadioGrp;
    private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3;
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem4;
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem6;
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem7;
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
    private DevExpress.XtraBars.BarLargeButtonItem ResetViewBtn;
}
