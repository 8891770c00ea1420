using DevExpress.Utils;

using DevExpress.XtraBars;

using DevExpress.XtraDataLayout;

using DevExpress.XtraLayout;

using DevExpress.XtraTab;

using ExpertModels;



namespace Expert.Controls;

partial class BaseRecordForm<T> where T : BaseModel

{

    private System.ComponentModel.IContainer components;

    private BarDockControl _barDockControlTop;

    private BarDockControl _barDockControlBottom;

    private BarDockControl _barDockControlLeft;

    private BarDockControl _barDockControlRight;

    protected BarManager BarMng;

    protected Bar Toolbar;

    protected BarLargeButtonItem CloseBtn;

    protected BarLargeButtonItem SaveBtn;

    protected BarLargeButtonItem DeleteBtn;

    protected BarLargeButtonItem CommitBtn;

    protected BarLargeButtonItem RollbackBtn;

    protected BarLargeButtonItem CopyBtn;

    protected BarSubItem MoreMenu;

    protected BarButtonItem ShowHistoryRecordBtn;

    protected XtraTabControl TabCtrl;

    protected XtraTabControl ParametersTabCtrl;

    protected XtraTabPage TabDataPage;

    protected XtraTabPage TabFilesPage;

    protected XtraTabPage ParametersTabPage;

    protected XtraTabPage Add2TabPage;

    protected XtraTabPage Add3TabPage;

    protected DataLayoutControl DataLayout;

    protected LayoutControlGroup Root;



    protected override void Dispose(bool disposing)

    {

        if (disposing && components != null)

        {

            components.Dispose();

        }

        base.Dispose(disposing);

    }



    private void InitializeComponent()

    {

        components = new System.ComponentModel.Container();

        BarMng = new BarManager(components);

        Toolbar = new Bar();

        _barDockControlTop = new BarDockControl();

        _barDockControlBottom = new BarDockControl();

        _barDockControlLeft = new BarDockControl();

        _barDockControlRight = new BarDockControl();

        CloseBtn = new BarLargeButtonItem();

        SaveBtn = new BarLargeButtonItem();

        DeleteBtn = new BarLargeButtonItem();

        CommitBtn = new BarLargeButtonItem();

        RollbackBtn = new BarLargeButtonItem();

        CopyBtn = new BarLargeButtonItem();

        MoreMenu = new BarSubItem();

        ShowHistoryRecordBtn = new BarButtonItem();

        TabCtrl = new XtraTabControl();

        ParametersTabCtrl = new XtraTabControl();

        TabDataPage = new XtraTabPage();

        TabFilesPage = new XtraTabPage();

        ParametersTabPage = new XtraTabPage();

        Add2TabPage = new XtraTabPage();

        Add3TabPage = new XtraTabPage();

        DataLayout = new DataLayoutControl();

        Root = new LayoutControlGroup();

        TabCtrl.SuspendLayout();

        ParametersTabCtrl.SuspendLayout();

        TabDataPage.SuspendLayout();

        TabFilesPage.SuspendLayout();

        ParametersTabPage.SuspendLayout();

        Add2TabPage.SuspendLayout();

        Add3TabPage.SuspendLayout();

        ((System.ComponentModel.ISupportInitialize)BarMng).BeginInit();

        ((System.ComponentModel.ISupportInitialize)DataLayout).BeginInit();

        ((System.ComponentModel.ISupportInitialize)Root).BeginInit();

        SuspendLayout();

        //

        // BarMng

        //

        BarMng.Bars.AddRange(new Bar[] { Toolbar });

        BarMng.DockControls.Add(_barDockControlTop);

        BarMng.DockControls.Add(_barDockControlBottom);

        BarMng.DockControls.Add(_barDockControlLeft);

        BarMng.DockControls.Add(_barDockControlRight);

        BarMng.Form = this;

        BarMng.Items.AddRange(new BarItem[] { CloseBtn, SaveBtn, DeleteBtn, CommitBtn, RollbackBtn, MoreMenu, ShowHistoryRecordBtn, CopyBtn });

        BarMng.MaxItemId = 5;

        //

        // Toolbar

        //

        Toolbar.BarName = "Инструменты";

        Toolbar.CanDockStyle = BarCanDockStyle.Top;

        Toolbar.DockCol = 0;

        Toolbar.DockRow = 0;

        Toolbar.DockStyle = BarDockStyle.Top;

        Toolbar.LinksPersistInfo.AddRange(new LinkPersistInfo[]

                                          {

                                                  new LinkPersistInfo(CloseBtn),

                                                  new LinkPersistInfo(SaveBtn, true),

                                                  new LinkPersistInfo(DeleteBtn),

                                                  new LinkPersistInfo(CommitBtn, true),

                                                  new LinkPersistInfo(RollbackBtn),

                                                  new LinkPersistInfo(CopyBtn, true),

                                                  new LinkPersistInfo(MoreMenu, true)

                                          });

        Toolbar.OptionsBar.AllowQuickCustomization = false;

        Toolbar.OptionsBar.DisableClose = true;

        Toolbar.OptionsBar.DisableCustomization = true;

        Toolbar.OptionsBar.UseWholeRow = true;

        Toolbar.OptionsBar.DrawDragBorder = false;

        Toolbar.Text = "Инструменты";

        //

        // _barDockControlTop

        //

        _barDockControlTop.CausesValidation = false;

        _barDockControlTop.Dock = DockStyle.Top;

        _barDockControlTop.Location = new Point(0, 0);

        _barDockControlTop.Manager = BarMng;

        _barDockControlTop.Size = new Size(940, 22);

        //

        // _barDockControlBottom

        //

        _barDockControlBottom.CausesValidation = false;

        _barDockControlBottom.Dock = DockStyle.Bottom;

        _barDockControlBottom.Location = new Point(0, 439);

        _barDockControlBottom.Manager = BarMng;

        _barDockControlBottom.Size = new Size(940, 20);

        //

        // _barDockControlLeft

        //

        _barDockControlLeft.CausesValidation = false;

        _barDockControlLeft.Dock = DockStyle.Left;

        _barDockControlLeft.Location = new Point(0, 22);

        _barDockControlLeft.Manager = BarMng;

        _barDockControlLeft.Size = new Size(0, 417);

        //

        // _barDockControlRight

        //

        _barDockControlRight.CausesValidation = false;

        _barDockControlRight.Dock = DockStyle.Right;

        _barDockControlRight.Location = new Point(940, 22);

        _barDockControlRight.Manager = BarMng;

        _barDockControlRight.Size = new Size(0, 417);

        //

        // CloseBtn

        //

        CloseBtn.Caption = "Закрыть";

        CloseBtn.Id = 0;

        CloseBtn.Name = "CloseBtn";

        CloseBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons

                                              ? DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/close_16x16.png")

                                              : DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/close_32x32.png");

        CloseBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;

        CloseBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;

        CloseBtn.ItemClick += CloseBtnOnItemClick;

        //

        // CopyBtn

        //

        CopyBtn.Caption = "Скопировать";

        CopyBtn.Id = 30;

        CopyBtn.Name = "CopyBtn";

        CopyBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons

                                             ? DevExpress.Images.ImageResourceCache.Default.GetImage("office2013/edit/copy_16x16.png")

                                             : DevExpress.Images.ImageResourceCache.Default.GetImage("office2013/edit/copy_32x32.png");

        CopyBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;

        CopyBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;

        CopyBtn.ItemClick += CopyBtnOnItemClick;

        //

        // SaveBtn

        //

        SaveBtn.Caption = "Сохранить";

        SaveBtn.Id = 9;

        SaveBtn.Name = "SaveBtn";

        SaveBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons

                                             ? DevExpress.Images.ImageResourceCache.Default.GetImage("images/save/save_16x16.png")

                                             : DevExpress.Images.ImageResourceCache.Default.GetImage("images/save/save_32x32.png");

        SaveBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;

        SaveBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;

        SaveBtn.ItemClick += SaveBtnOnItemClick;

        //

        // DeleteBtn

        //

        DeleteBtn.Caption = "Удалить";

        DeleteBtn.Id = 3;

        DeleteBtn.Name = "DeleteBtn";

        DeleteBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons

                                               ? DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/deletelist_16x16.png")

                                               : DevExpress.Images.ImageResourceCache.Default.GetImage("images/actions/deletelist_32x32.png");

        DeleteBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;

        DeleteBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;

        DeleteBtn.ItemClick += DeleteBtnOnItemClick;

        //

        // CommitBtn

        //

        CommitBtn.Caption = "Провести";

        CommitBtn.Id = 9;

        CommitBtn.Name = "CommitBtn";

        CommitBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons

                                               ? DevExpress.Images.ImageResourceCache.Default.GetImage("images/xaf/action_validation_validate_16x16.png")

                                               : DevExpress.Images.ImageResourceCache.Default.GetImage("images/xaf/action_validation_validate_32x32.png");

        CommitBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;

        CommitBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;

        CommitBtn.ItemClick += CommitBtnOnItemClick;

        //

        // RollbackBtn

        //

        RollbackBtn.Caption = "Откатить";

        RollbackBtn.Id = 10;

        RollbackBtn.Name = "RollbackBtn";

        RollbackBtn.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons

                                                 ? DevExpress.Images.ImageResourceCache.Default.GetImage("images/xaf/action_delete_16x16.png")

                                                 : DevExpress.Images.ImageResourceCache.Default.GetImage("images/xaf/action_delete_32x32.png");

        RollbackBtn.CaptionAlignment = Program.LocalSettings.ShowSmallIcons ? BarItemCaptionAlignment.Right : BarItemCaptionAlignment.Bottom;

        RollbackBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;

        RollbackBtn.ItemClick += RollbackBtnOnItemClick;

        //

        // MoreMenu

        //

        MoreMenu.Caption = "Еще";

        MoreMenu.Id = 4;

        MoreMenu.Name = "MoreMenu";

        MoreMenu.LinksPersistInfo.AddRange(new LinkPersistInfo[] { new LinkPersistInfo(ShowHistoryRecordBtn) });

        MoreMenu.ImageOptions.Image = Program.LocalSettings.ShowSmallIcons

                                              ? DevExpress.Images.ImageResourceCache.Default.GetImage("images/support/feature_16x16.png")

                                              : DevExpress.Images.ImageResourceCache.Default.GetImage("images/support/feature_32x32.png");

        MoreMenu.PaintStyle = BarItemPaintStyle.CaptionGlyph;

        //

        // ShowHistoryRecordBtn

        //

        ShowHistoryRecordBtn.Caption = "История изменений записи";

        ShowHistoryRecordBtn.Id = 8;

        ShowHistoryRecordBtn.Name = "ShowHistoryRecordBtn";

        ShowHistoryRecordBtn.ItemClick += ShowHistoryRecordBtnOnItemClick;

        //

        // TabCtrl

        //

        TabCtrl.Dock = DockStyle.Fill;

        TabCtrl.Location = new Point(0, 0);

        TabCtrl.Name = "TabCtrl";

        TabCtrl.SelectedTabPage = TabDataPage;

        TabCtrl.Size = new Size(298, 268);

        TabCtrl.TabIndex = 0;

        TabCtrl.TabPages.AddRange(new XtraTabPage[] { TabDataPage, TabFilesPage });

        TabCtrl.HeaderLocation = TabHeaderLocation.Bottom;

        //

        // TabDataPage

        //

        TabDataPage.Controls.AddRange(new Control[] { DataLayout, ParametersTabCtrl });

        TabDataPage.Name = "TabDataPage";

        TabDataPage.Size = new Size(290, 242);

        TabDataPage.Text = "Основное";

        //

        // TabFilesPage

        //

        TabFilesPage.Name = "TabFilesPage";

        TabFilesPage.Size = new Size(290, 242);

        TabFilesPage.Text = "Присоединенные файлы";

        TabFilesPage.Visible = false;

        //

        // ParametersTabCtrl

        //

        ParametersTabCtrl.Dock = DockStyle.Bottom;

        ParametersTabCtrl.Location = new Point(0, 0);

        ParametersTabCtrl.Name = "ParametersTabCtrl";

        ParametersTabCtrl.Size = new Size(298, 268);

        ParametersTabCtrl.TabIndex = 0;

        ParametersTabCtrl.TabPages.AddRange(new XtraTabPage[] { ParametersTabPage, Add2TabPage, Add3TabPage });

        ParametersTabCtrl.Visible = false;

        ParametersTabCtrl.Enabled = false;

        //

        // ParametersTabPage

        //

        ParametersTabPage.Name = "ParametersTabPage";

        ParametersTabPage.Size = new Size(290, 242);

        ParametersTabPage.Text = "Реквизиты";

        //

        // Add2TabPage

        //

        Add2TabPage.Name = "Add2TabPage";

        Add2TabPage.Size = new Size(290, 242);

        Add2TabPage.Text = "Таб2";

        Add2TabPage.Enabled = false;

        Add2TabPage.PageVisible = false;

        //

        // Add3TabPage

        //

        Add3TabPage.Name = "Add3TabPage";

        Add3TabPage.Size = new Size(290, 242);

        Add3TabPage.Text = "Таб3";

        Add3TabPage.Enabled = false;

        Add3TabPage.PageVisible = false;

        //

        // DataLayout

        //

        DataLayout.Dock = DockStyle.Fill;

        DataLayout.Location = new Point(0, 0);

        DataLayout.Name = "DataLayout";

        DataLayout.Root = Root;

        DataLayout.MenuManager = BarMng;

        DataLayout.Size = new Size(890, 394);

        DataLayout.TabIndex = 5;

        DataLayout.Text = "dataLayoutControl1";

        //

        // Root

        //

        Root.EnableIndentsWithoutBorders = DefaultBoolean.True;

        Root.GroupBordersVisible = false;

        Root.Name = "Root";

        Root.Size = new Size(890, 394);

        Root.TextVisible = false;

        //

        // BaseRecordForm

        //

        AutoScaleDimensions = new SizeF(6F, 13F);

        AutoScaleMode = AutoScaleMode.Font;

        ClientSize = new Size(890, 452);

        Controls.Add(TabCtrl);

        Controls.Add(_barDockControlLeft);

        Controls.Add(_barDockControlRight);

        Controls.Add(_barDockControlBottom);

        Controls.Add(_barDockControlTop);

        KeyPreview = true;

        KeyDown += FormOnKeyDown;

        Name = "BaseRecordForm";

        Text = "Запись";

        ParametersTabCtrl.ResumeLayout(false);

        TabCtrl.ResumeLayout(false);

        TabDataPage.ResumeLayout(false);

        ParametersTabPage.ResumeLayout(false);

        Add2TabPage.ResumeLayout(false);

        Add3TabPage.ResumeLayout(false);

        TabFilesPage.ResumeLayout(false);

        ((System.ComponentModel.ISupportInitialize)DataLayout).EndInit();

        ((System.ComponentModel.ISupportInitialize)Root).EndInit();

        ((System.ComponentModel.ISupportInitialize)BarMng).EndInit();

        ResumeLayout(false);

    }

}
