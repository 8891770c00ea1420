namespace Expert.Controls.QueryReport;

partial class BaseDocxReportForm<T, TP>
{
    private System.ComponentModel.IContainer components = null;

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
        barMng = new DevExpress.XtraBars.BarManager(components);
        reportBar = new DevExpress.XtraBars.Bar();
        closeBarBtn = new DevExpress.XtraBars.BarLargeButtonItem();
        buildBarBtn = new DevExpress.XtraBars.BarLargeButtonItem();
        printBarBtn = new DevExpress.XtraBars.BarLargeButtonItem();
        exportXlsxBarBtn = new DevExpress.XtraBars.BarLargeButtonItem();
        barDockControlTop = new DevExpress.XtraBars.BarDockControl();
        barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
        barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
        barDockControlRight = new DevExpress.XtraBars.BarDockControl();
        layoutCtrl = new DevExpress.XtraLayout.LayoutControl();
        Root = new DevExpress.XtraLayout.LayoutControlGroup();
        docCtrl = new DevExpress.XtraRichEdit.RichEditControl();
        splitContainerCtrl = new DevExpress.XtraEditors.SplitContainerControl();
        ((System.ComponentModel.ISupportInitialize)barMng).BeginInit();
        ((System.ComponentModel.ISupportInitialize)layoutCtrl).BeginInit();
        ((System.ComponentModel.ISupportInitialize)Root).BeginInit();
        ((System.ComponentModel.ISupportInitialize)splitContainerCtrl).BeginInit();
        splitContainerCtrl.SuspendLayout();
        SuspendLayout();
        // 
        // barMng
        // 
        barMng.Bars.AddRange(new DevExpress.XtraBars.Bar[] { reportBar });
        barMng.DockControls.Add(barDockControlTop);
        barMng.DockControls.Add(barDockControlBottom);
        barMng.DockControls.Add(barDockControlLeft);
        barMng.DockControls.Add(barDockControlRight);
        barMng.Form = this;
        barMng.Items.AddRange(new DevExpress.XtraBars.BarItem[] { closeBarBtn, buildBarBtn, printBarBtn, exportXlsxBarBtn });
        barMng.MaxItemId = 4;
        // 
        // reportBar
        // 
        reportBar.BarName = "Tools";
        reportBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
        reportBar.DockCol = 0;
        reportBar.DockRow = 0;
        reportBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
        reportBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[]
        {
            new DevExpress.XtraBars.LinkPersistInfo(closeBarBtn),
            new DevExpress.XtraBars.LinkPersistInfo(buildBarBtn, true),
            new DevExpress.XtraBars.LinkPersistInfo(printBarBtn, true),
            new DevExpress.XtraBars.LinkPersistInfo(exportXlsxBarBtn)
        });
        reportBar.OptionsBar.AllowQuickCustomization = false;
        reportBar.OptionsBar.DrawDragBorder = false;
        reportBar.OptionsBar.UseWholeRow = true;
        reportBar.Text = "Tools";
        // 
        // closeBarBtn
        // 
        closeBarBtn.Caption = "Закрыть";
        closeBarBtn.Id = 0;
        closeBarBtn.Name = "closeBarBtn";
        closeBarBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
        closeBarBtn.ItemClick += closeBarBtn_ItemClick;
        // 
        // buildBarBtn
        // 
        buildBarBtn.Caption = "Построить";
        buildBarBtn.Id = 1;
        buildBarBtn.Name = "buildBarBtn";
        buildBarBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
        buildBarBtn.ItemClick += buildBarBtn_ItemClick;
        // 
        // printBarBtn
        // 
        printBarBtn.Caption = "Печать";
        printBarBtn.Id = 2;
        printBarBtn.Name = "printBarBtn";
        printBarBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
        printBarBtn.ItemClick += printBarBtn_ItemClick;
        // 
        // exportXlsxBarBtn
        // 
        exportXlsxBarBtn.Caption = "Экспорт";
        exportXlsxBarBtn.Id = 3;
        exportXlsxBarBtn.Name = "exportXlsxBarBtn";
        exportXlsxBarBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
        exportXlsxBarBtn.ItemClick += exportXlsxBarBtn_ItemClick;
        // 
        // barDockControlTop
        // 
        barDockControlTop.CausesValidation = false;
        barDockControlTop.Dock = DockStyle.Top;
        barDockControlTop.Location = new System.Drawing.Point(0, 0);
        barDockControlTop.Manager = barMng;
        barDockControlTop.Size = new System.Drawing.Size(963, 65);
        // 
        // barDockControlBottom
        // 
        barDockControlBottom.CausesValidation = false;
        barDockControlBottom.Dock = DockStyle.Bottom;
        barDockControlBottom.Location = new System.Drawing.Point(0, 528);
        barDockControlBottom.Manager = barMng;
        barDockControlBottom.Size = new System.Drawing.Size(963, 0);
        // 
        // barDockControlLeft
        // 
        barDockControlLeft.CausesValidation = false;
        barDockControlLeft.Dock = DockStyle.Left;
        barDockControlLeft.Location = new System.Drawing.Point(0, 65);
        barDockControlLeft.Manager = barMng;
        barDockControlLeft.Size = new System.Drawing.Size(0, 463);
        // 
        // barDockControlRight
        // 
        barDockControlRight.CausesValidation = false;
        barDockControlRight.Dock = DockStyle.Right;
        barDockControlRight.Location = new System.Drawing.Point(963, 65);
        barDockControlRight.Manager = barMng;
        barDockControlRight.Size = new System.Drawing.Size(0, 463);
        // 
        // layoutCtrl
        // 
        layoutCtrl.Dock = DockStyle.Fill;
        layoutCtrl.Location = new System.Drawing.Point(0, 0);
        layoutCtrl.Name = "layoutCtrl";
        layoutCtrl.OptionsView.UseDefaultDragAndDropRendering = false;
        layoutCtrl.Root = Root;
        layoutCtrl.Size = new System.Drawing.Size(350, 463);
        layoutCtrl.TabIndex = 4;
        layoutCtrl.Text = "layoutControl1";
        // 
        // Root
        // 
        Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
        Root.GroupBordersVisible = false;
        Root.Name = "Root";
        Root.Size = new System.Drawing.Size(350, 463);
        Root.TextVisible = false;
        // 
        // docCtrl
        // 
        docCtrl.Dock = DockStyle.Fill;
        docCtrl.Location = new System.Drawing.Point(0, 0);
        docCtrl.MenuManager = barMng;
        docCtrl.Name = "docCtrl";
        docCtrl.ReadOnly = true;
        docCtrl.ActiveViewType = DevExpress.XtraRichEdit.RichEditViewType.PrintLayout;
        docCtrl.Options.HorizontalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Hidden;
        docCtrl.Options.VerticalRuler.Visibility = DevExpress.XtraRichEdit.RichEditRulerVisibility.Hidden;
        docCtrl.Size = new System.Drawing.Size(608, 463);
        docCtrl.TabIndex = 5;
        // 
        // splitContainerCtrl
        // 
        splitContainerCtrl.CollapsePanel = DevExpress.XtraEditors.SplitCollapsePanel.Panel1;
        splitContainerCtrl.Dock = DockStyle.Fill;
        splitContainerCtrl.Location = new System.Drawing.Point(0, 65);
        splitContainerCtrl.Name = "splitContainerCtrl";
        splitContainerCtrl.Panel1.Controls.Add(layoutCtrl);
        splitContainerCtrl.Panel1.MinSize = 350;
        splitContainerCtrl.Panel1.Text = "Panel1";
        splitContainerCtrl.Panel2.Controls.Add(docCtrl);
        splitContainerCtrl.Panel2.Text = "Panel2";
        splitContainerCtrl.Size = new System.Drawing.Size(963, 463);
        splitContainerCtrl.SplitterPosition = 290;
        splitContainerCtrl.TabIndex = 10;
        // 
        // BaseDocxReportForm
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(963, 528);
        Controls.Add(splitContainerCtrl);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        KeyPreview = true;
        Name = "BaseDocxReportForm";
        Text = "BaseDocxReportForm";
        Load += BaseDocxReportForm_Load;
        Shown += BaseDocxReportForm_Shown;
        KeyDown += BaseDocxReportForm_KeyDown;
        ((System.ComponentModel.ISupportInitialize)barMng).EndInit();
        ((System.ComponentModel.ISupportInitialize)layoutCtrl).EndInit();
        ((System.ComponentModel.ISupportInitialize)Root).EndInit();
        ((System.ComponentModel.ISupportInitialize)splitContainerCtrl).EndInit();
        splitContainerCtrl.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    private DevExpress.XtraBars.BarManager barMng;
    private DevExpress.XtraBars.Bar reportBar;
    private DevExpress.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.XtraBars.BarLargeButtonItem closeBarBtn;
    private DevExpress.XtraBars.BarLargeButtonItem buildBarBtn;
    private DevExpress.XtraBars.BarLargeButtonItem printBarBtn;
    private DevExpress.XtraBars.BarLargeButtonItem exportXlsxBarBtn;
    protected DevExpress.XtraLayout.LayoutControl layoutCtrl;
    protected DevExpress.XtraLayout.LayoutControlGroup Root;
    protected DevExpress.XtraRichEdit.RichEditControl docCtrl;
    private DevExpress.XtraEditors.SplitContainerControl splitContainerCtrl;
}
