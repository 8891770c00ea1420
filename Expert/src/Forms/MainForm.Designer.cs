using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Alerter;
using DevExpress.XtraEditors.DXErrorProvider;
using Expert.Forms.Utils;


namespace Expert.Forms;

partial class MainForm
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

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            splashScreenManager1 = new DevExpress.XtraSplashScreen.SplashScreenManager(this, typeof(LoadingWaitForm), true, true);
            BarMng = new BarManager(components);
            Toolbar = new Bar();
            ClaimsImportToolbarBtn = new BarLargeButtonItem();
            CatalogToolbarBtn = new BarLargeButtonItem();
            ClaimsToolbarBtn = new BarLargeButtonItem();
            CheckListsToolbarBtn = new BarLargeButtonItem();
            LaboratoryConditionsToolbarBtn = new BarLargeButtonItem();
            FgisToolbarBtn = new BarLargeButtonItem();
            MenuBar = new Bar();
            RefMenu = new BarSubItem();
            DocMenu = new BarSubItem();
            MetrologyMenu = new BarSubItem();
            ReportMenu = new BarSubItem();
            SettingsMenu = new BarSubItem();
            StatusBar = new Bar();
            barDockControlTop = new BarDockControl();
            barDockControlBottom = new BarDockControl();
            barDockControlLeft = new BarDockControl();
            barDockControlRight = new BarDockControl();
            ((System.ComponentModel.ISupportInitialize)BarMng).BeginInit();
            SuspendLayout();
            // 
            // splashScreenManager1
            // 
            splashScreenManager1.ClosingDelay = 5000;
            // 
            // BarMng
            // 
            BarMng.Bars.AddRange(new Bar[] { Toolbar, MenuBar, StatusBar });
            BarMng.DockControls.Add(barDockControlTop);
            BarMng.DockControls.Add(barDockControlBottom);
            BarMng.DockControls.Add(barDockControlLeft);
            BarMng.DockControls.Add(barDockControlRight);
            BarMng.Form = this;
            BarMng.Items.AddRange(new BarItem[] { RefMenu, DocMenu, MetrologyMenu, ReportMenu, SettingsMenu, ClaimsToolbarBtn, LaboratoryConditionsToolbarBtn, ClaimsImportToolbarBtn, CheckListsToolbarBtn, FgisToolbarBtn, CatalogToolbarBtn });
            BarMng.MainMenu = MenuBar;
            BarMng.MaxItemId = 11;
            BarMng.StatusBar = StatusBar;
            // 
            // Toolbar
            // 
            Toolbar.BarName = "Инструменты";
            Toolbar.CanDockStyle = BarCanDockStyle.Top;
            Toolbar.DockCol = 0;
            Toolbar.DockRow = 1;
            Toolbar.DockStyle = BarDockStyle.Top;
            Toolbar.LinksPersistInfo.AddRange(new LinkPersistInfo[] { new LinkPersistInfo(ClaimsImportToolbarBtn), new LinkPersistInfo(CatalogToolbarBtn, true), new LinkPersistInfo(ClaimsToolbarBtn, true), new LinkPersistInfo(CheckListsToolbarBtn), new LinkPersistInfo(LaboratoryConditionsToolbarBtn, true), new LinkPersistInfo(FgisToolbarBtn, true) });
            Toolbar.OptionsBar.AllowQuickCustomization = false;
            Toolbar.OptionsBar.DisableClose = true;
            Toolbar.OptionsBar.DisableCustomization = true;
            Toolbar.OptionsBar.DrawDragBorder = false;
            Toolbar.OptionsBar.UseWholeRow = true;
            Toolbar.Text = "Tools";
            // 
            // ClaimsImportToolbarBtn
            // 
            ClaimsImportToolbarBtn.Caption = "Помощник";
            ClaimsImportToolbarBtn.Id = 6;
            ClaimsImportToolbarBtn.Name = "ClaimsImportToolbarBtn";
            ClaimsImportToolbarBtn.PaintStyle = BarItemPaintStyle.CaptionInMenu;
            ClaimsImportToolbarBtn.ItemClick += ClaimsImportToolbarBtn_ItemClick;
            // 
            // CatalogToolbarBtn
            // 
            CatalogToolbarBtn.Caption = "Каталог ТС";
            CatalogToolbarBtn.Id = 9;
            CatalogToolbarBtn.Name = "CatalogToolbarBtn";
            CatalogToolbarBtn.PaintStyle = BarItemPaintStyle.CaptionInMenu;
            CatalogToolbarBtn.ItemClick += CatalogToolbarBtn_ItemClick;
            // 
            // ClaimsToolbarBtn
            // 
            ClaimsToolbarBtn.Caption = "Документы\n заявителей";
            ClaimsToolbarBtn.Id = 4;
            ClaimsToolbarBtn.ImageOptions.Image = Properties.Resources.claim_32;
            ClaimsToolbarBtn.Name = "ClaimsToolbarBtn";
            ClaimsToolbarBtn.PaintStyle = BarItemPaintStyle.CaptionInMenu;
            ClaimsToolbarBtn.ItemClick += ClaimsToolbarBtn_ItemClick;
            // 
            // CheckListsToolbarBtn
            // 
            CheckListsToolbarBtn.Caption = "Чек-листы";
            CheckListsToolbarBtn.Id = 7;
            CheckListsToolbarBtn.Name = "CheckListsToolbarBtn";
            CheckListsToolbarBtn.PaintStyle = BarItemPaintStyle.CaptionInMenu;
            CheckListsToolbarBtn.ItemClick += CheckListsToolbarBtn_ItemClick;
            // 
            // LaboratoryConditionsToolbarBtn
            // 
            LaboratoryConditionsToolbarBtn.Caption = "Условия";
            LaboratoryConditionsToolbarBtn.Id = 5;
            LaboratoryConditionsToolbarBtn.ImageOptions.Image = Properties.Resources.weather_32;
            LaboratoryConditionsToolbarBtn.Name = "LaboratoryConditionsToolbarBtn";
            LaboratoryConditionsToolbarBtn.PaintStyle = BarItemPaintStyle.CaptionInMenu;
            LaboratoryConditionsToolbarBtn.ItemClick += LaboratoryConditionsToolbarBtn_ItemClick;
            // 
            // FgisToolbarBtn
            // 
            FgisToolbarBtn.Caption = "ФГИС ";
            FgisToolbarBtn.Id = 8;
            FgisToolbarBtn.Name = "FgisToolbarBtn";
            FgisToolbarBtn.PaintStyle = BarItemPaintStyle.CaptionInMenu;
            FgisToolbarBtn.ItemClick += FgisBtn_ItemClick;
            // 
            // MenuBar
            // 
            MenuBar.BarName = "Главное меню";
            MenuBar.CanDockStyle = BarCanDockStyle.Top;
            MenuBar.DockCol = 0;
            MenuBar.DockRow = 0;
            MenuBar.DockStyle = BarDockStyle.Top;
            MenuBar.LinksPersistInfo.AddRange(new LinkPersistInfo[] { new LinkPersistInfo(RefMenu), new LinkPersistInfo(DocMenu), new LinkPersistInfo(MetrologyMenu), new LinkPersistInfo(ReportMenu), new LinkPersistInfo(SettingsMenu) });
            MenuBar.OptionsBar.AllowQuickCustomization = false;
            MenuBar.OptionsBar.DisableClose = true;
            MenuBar.OptionsBar.DisableCustomization = true;
            MenuBar.OptionsBar.DrawDragBorder = false;
            MenuBar.OptionsBar.MultiLine = true;
            MenuBar.OptionsBar.UseWholeRow = true;
            MenuBar.Text = "Main menu";
            // 
            // RefMenu
            // 
            RefMenu.Caption = "Справочники";
            RefMenu.Id = 0;
            RefMenu.Name = "RefMenu";
            // 
            // DocMenu
            // 
            DocMenu.Caption = "Документы";
            DocMenu.Id = 1;
            DocMenu.Name = "DocMenu";
            // 
            // MetrologyMenu
            // 
            MetrologyMenu.Caption = "Метрология";
            MetrologyMenu.Id = 10;
            MetrologyMenu.Name = "MetrologyMenu";
            // 
            // ReportMenu
            // 
            ReportMenu.Caption = "Отчеты";
            ReportMenu.Id = 2;
            ReportMenu.Name = "ReportMenu";
            // 
            // SettingsMenu
            // 
            SettingsMenu.Caption = "Настройки";
            SettingsMenu.Id = 3;
            SettingsMenu.Name = "SettingsMenu";
            // 
            // StatusBar
            // 
            StatusBar.BarName = "Строка статуса";
            StatusBar.CanDockStyle = BarCanDockStyle.Bottom;
            StatusBar.DockCol = 0;
            StatusBar.DockRow = 0;
            StatusBar.DockStyle = BarDockStyle.Bottom;
            StatusBar.OptionsBar.AllowQuickCustomization = false;
            StatusBar.OptionsBar.DrawDragBorder = false;
            StatusBar.OptionsBar.UseWholeRow = true;
            StatusBar.Text = "Status bar";
            // 
            // barDockControlTop
            // 
            barDockControlTop.CausesValidation = false;
            barDockControlTop.Dock = DockStyle.Top;
            barDockControlTop.Location = new System.Drawing.Point(0, 0);
            barDockControlTop.Manager = BarMng;
            barDockControlTop.Size = new System.Drawing.Size(1222, 90);
            // 
            // barDockControlBottom
            // 
            barDockControlBottom.CausesValidation = false;
            barDockControlBottom.Dock = DockStyle.Bottom;
            barDockControlBottom.Location = new System.Drawing.Point(0, 376);
            barDockControlBottom.Manager = BarMng;
            barDockControlBottom.Size = new System.Drawing.Size(1222, 20);
            // 
            // barDockControlLeft
            // 
            barDockControlLeft.CausesValidation = false;
            barDockControlLeft.Dock = DockStyle.Left;
            barDockControlLeft.Location = new System.Drawing.Point(0, 90);
            barDockControlLeft.Manager = BarMng;
            barDockControlLeft.Size = new System.Drawing.Size(0, 286);
            // 
            // barDockControlRight
            // 
            barDockControlRight.CausesValidation = false;
            barDockControlRight.Dock = DockStyle.Right;
            barDockControlRight.Location = new System.Drawing.Point(1222, 90);
            barDockControlRight.Manager = BarMng;
            barDockControlRight.Size = new System.Drawing.Size(0, 286);
            // 
            // MainForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1222, 396);
            Controls.Add(barDockControlLeft);
            Controls.Add(barDockControlRight);
            Controls.Add(barDockControlBottom);
            Controls.Add(barDockControlTop);
            IconOptions.Icon = (System.Drawing.Icon)resources.GetObject("MainForm.IconOptions.Icon");
            Name = "MainForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Эксперт";
            WindowState = FormWindowState.Maximized;
            Load += MainForm_Load;
            ((System.ComponentModel.ISupportInitialize)BarMng).EndInit();
            ResumeLayout(false);
            PerformLayout();

    }

    #endregion
    private DevExpress.XtraSplashScreen.SplashScreenManager splashScreenManager1;

    internal BarManager BarMng;
    private Bar Toolbar;
    private Bar MenuBar;
    private Bar StatusBar;
    private BarDockControl barDockControlTop;
    private BarDockControl barDockControlBottom;
    private BarDockControl barDockControlLeft;
    private BarDockControl barDockControlRight;
    private BarSubItem RefMenu;
    private BarSubItem DocMenu;
    private BarSubItem MetrologyMenu;
    private BarSubItem ReportMenu;
    private BarSubItem SettingsMenu;
    private BarLargeButtonItem ClaimsToolbarBtn;
    private BarLargeButtonItem LaboratoryConditionsToolbarBtn;
    private BarLargeButtonItem ClaimsImportToolbarBtn;
    private BarLargeButtonItem CheckListsToolbarBtn;
    private BarLargeButtonItem FgisToolbarBtn;
    private BarLargeButtonItem CatalogToolbarBtn;
}
