using System.ComponentModel;
using System.Windows.Forms;

namespace Expert.Controls.QueryReport
{
    partial class BaseQueryReportForm<T,TP>
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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
            components = new Container();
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
            gridCtrl = new DevExpress.XtraGrid.GridControl();
            gridVw = new DevExpress.XtraGrid.Views.Grid.GridView();
            splitContainerCtrl = new DevExpress.XtraEditors.SplitContainerControl();
            ((ISupportInitialize)barMng).BeginInit();
            ((ISupportInitialize)layoutCtrl).BeginInit();
            ((ISupportInitialize)Root).BeginInit();
            ((ISupportInitialize)gridCtrl).BeginInit();
            ((ISupportInitialize)gridVw).BeginInit();
            ((ISupportInitialize)splitContainerCtrl).BeginInit();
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
            reportBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(closeBarBtn), new DevExpress.XtraBars.LinkPersistInfo(buildBarBtn, true), new DevExpress.XtraBars.LinkPersistInfo(printBarBtn, true), new DevExpress.XtraBars.LinkPersistInfo(exportXlsxBarBtn) });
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
            // gridCtrl
            // 
            gridCtrl.Dock = DockStyle.Fill;
            gridCtrl.Location = new System.Drawing.Point(0, 0);
            gridCtrl.MainView = gridVw;
            gridCtrl.MenuManager = barMng;
            gridCtrl.Name = "gridCtrl";
            gridCtrl.Size = new System.Drawing.Size(608, 463);
            gridCtrl.TabIndex = 5;
            gridCtrl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridVw });
            // 
            // gridVw
            // 
            gridVw.GridControl = gridCtrl;
            gridVw.Name = "gridVw";
            gridVw.OptionsBehavior.Editable = false;
            gridVw.OptionsBehavior.ReadOnly = true;
            gridVw.DoubleClick += GridVehicleVwOnDoubleClick;
            // 
            // splitContainerCtrl
            // 
            splitContainerCtrl.CollapsePanel = DevExpress.XtraEditors.SplitCollapsePanel.Panel1;
            splitContainerCtrl.Dock = DockStyle.Fill;
            splitContainerCtrl.Location = new System.Drawing.Point(0, 65);
            splitContainerCtrl.Name = "splitContainerCtrl";
            // 
            // splitContainerCtrl.Panel1
            // 
            splitContainerCtrl.Panel1.Controls.Add(layoutCtrl);
            splitContainerCtrl.Panel1.MinSize = 350;
            splitContainerCtrl.Panel1.Text = "Panel1";
            // 
            // splitContainerCtrl.Panel2
            // 
            splitContainerCtrl.Panel2.Controls.Add(gridCtrl);
            splitContainerCtrl.Panel2.Text = "Panel2";
            splitContainerCtrl.Size = new System.Drawing.Size(963, 463);
            splitContainerCtrl.SplitterPosition = 290;
            splitContainerCtrl.TabIndex = 10;
            // 
            // BaseQueryReportForm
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
            Name = "BaseQueryReportForm";
            Text = "BaseQueryReportForm";
            Load += BaseQueryReportForm_Load;
            Shown += BaseQueryReportForm_Shown;
            KeyDown += BaseQueryReportForm_KeyDown;
            ((ISupportInitialize)barMng).EndInit();
            ((ISupportInitialize)layoutCtrl).EndInit();
            ((ISupportInitialize)Root).EndInit();
            ((ISupportInitialize)gridCtrl).EndInit();
            ((ISupportInitialize)gridVw).EndInit();
            ((ISupportInitialize)splitContainerCtrl).EndInit();
            splitContainerCtrl.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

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
        private DevExpress.XtraGrid.GridControl gridCtrl;
        protected DevExpress.XtraGrid.Views.Grid.GridView gridVw;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerCtrl;
    }
}
