using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace Expert.Forms.Utils;

partial class ProcessForm<T>
{
    private IContainer components;
    private BarManager barManager1;
    private Bar bar2;
    private BarDockControl barDockControlTop;
    private BarDockControl barDockControlBottom;
    private BarDockControl barDockControlLeft;
    private BarDockControl barDockControlRight;
    private BarEditItem barEditItem1;
    protected GridControl GridCtrl;
    protected GridView GridVw;
    private BarLargeButtonItem CloseBtn;
    private BarLargeButtonItem StopBtn;
    private BarLargeButtonItem SaveBtn;
    private ProgressBarControl ProgressBar;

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
        components = new Container();
        barManager1 = new BarManager(components);
        bar2 = new Bar();
        CloseBtn = new BarLargeButtonItem();
        StopBtn = new BarLargeButtonItem();
        SaveBtn = new BarLargeButtonItem();
        barDockControlTop = new BarDockControl();
        barDockControlBottom = new BarDockControl();
        barDockControlLeft = new BarDockControl();
        barDockControlRight = new BarDockControl();
        barEditItem1 = new BarEditItem();
        GridCtrl = new GridControl();
        GridVw = new GridView();
        ProgressBar = new ProgressBarControl();
        ((ISupportInitialize)barManager1).BeginInit();
        ((ISupportInitialize)GridCtrl).BeginInit();
        ((ISupportInitialize)GridVw).BeginInit();
        ((ISupportInitialize)ProgressBar.Properties).BeginInit();
        SuspendLayout();
        // 
        // barManager1
        // 
        barManager1.Bars.AddRange(new Bar[] { bar2 });
        barManager1.DockControls.Add(barDockControlTop);
        barManager1.DockControls.Add(barDockControlBottom);
        barManager1.DockControls.Add(barDockControlLeft);
        barManager1.DockControls.Add(barDockControlRight);
        barManager1.Form = this;
        barManager1.Items.AddRange(new BarItem[] { barEditItem1, CloseBtn, StopBtn, SaveBtn });
        barManager1.MainMenu = bar2;
        barManager1.MaxItemId = 5;
        // 
        // bar2
        // 
        bar2.BarName = "Main menu";
        bar2.DockCol = 0;
        bar2.DockRow = 0;
        bar2.DockStyle = BarDockStyle.Top;
        bar2.LinksPersistInfo.AddRange(new LinkPersistInfo[]
        {
            new LinkPersistInfo(CloseBtn),
            new LinkPersistInfo(StopBtn),
            new LinkPersistInfo(SaveBtn, true)
        });
        bar2.OptionsBar.AllowQuickCustomization = false;
        bar2.OptionsBar.DisableClose = true;
        bar2.OptionsBar.DisableCustomization = true;
        bar2.OptionsBar.DrawDragBorder = false;
        bar2.OptionsBar.UseWholeRow = true;
        bar2.Text = "Main menu";
        // 
        // CloseBtn
        // 
        CloseBtn.Caption = "Закрыть";
        CloseBtn.Id = 1;
        CloseBtn.Name = "CloseBtn";
        CloseBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;
        // 
        // StopBtn
        // 
        StopBtn.Caption = "Остановить";
        StopBtn.Id = 2;
        StopBtn.Name = "StopBtn";
        StopBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;
        // 
        // SaveBtn
        // 
        SaveBtn.Caption = "Протокол";
        SaveBtn.Id = 3;
        SaveBtn.Name = "SaveBtn";
        SaveBtn.PaintStyle = BarItemPaintStyle.CaptionGlyph;
        // 
        // barDockControlTop
        // 
        barDockControlTop.CausesValidation = false;
        barDockControlTop.Dock = DockStyle.Top;
        barDockControlTop.Location = new Point(0, 0);
        barDockControlTop.Manager = barManager1;
        barDockControlTop.Size = new Size(994, 22);
        // 
        // barDockControlBottom
        // 
        barDockControlBottom.CausesValidation = false;
        barDockControlBottom.Dock = DockStyle.Bottom;
        barDockControlBottom.Location = new Point(0, 537);
        barDockControlBottom.Manager = barManager1;
        barDockControlBottom.Size = new Size(994, 0);
        // 
        // barDockControlLeft
        // 
        barDockControlLeft.CausesValidation = false;
        barDockControlLeft.Dock = DockStyle.Left;
        barDockControlLeft.Location = new Point(0, 22);
        barDockControlLeft.Manager = barManager1;
        barDockControlLeft.Size = new Size(0, 515);
        // 
        // barDockControlRight
        // 
        barDockControlRight.CausesValidation = false;
        barDockControlRight.Dock = DockStyle.Right;
        barDockControlRight.Location = new Point(994, 22);
        barDockControlRight.Manager = barManager1;
        barDockControlRight.Size = new Size(0, 515);
        // 
        // barEditItem1
        // 
        barEditItem1.Edit = null;
        barEditItem1.Id = 4;
        barEditItem1.Name = "barEditItem1";
        // 
        // GridCtrl
        // 
        GridCtrl.Dock = DockStyle.Fill;
        GridCtrl.Location = new Point(0, 22);
        GridCtrl.MainView = GridVw;
        GridCtrl.MenuManager = barManager1;
        GridCtrl.Name = "GridCtrl";
        GridCtrl.Size = new Size(994, 497);
        GridCtrl.TabIndex = 4;
        GridCtrl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { GridVw });
        // 
        // GridVw
        // 
        GridVw.GridControl = GridCtrl;
        GridVw.Name = "GridVw";
        // 
        // ProgressBar
        // 
        ProgressBar.Dock = DockStyle.Bottom;
        ProgressBar.Location = new Point(0, 519);
        ProgressBar.MenuManager = barManager1;
        ProgressBar.Name = "ProgressBar";
        ProgressBar.Size = new Size(994, 18);
        ProgressBar.TabIndex = 9;
        // 
        // ProcessForm
        // 
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(994, 537);
        ControlBox = false;
        Controls.Add(GridCtrl);
        Controls.Add(ProgressBar);
        Controls.Add(barDockControlLeft);
        Controls.Add(barDockControlRight);
        Controls.Add(barDockControlBottom);
        Controls.Add(barDockControlTop);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Name = "ProcessForm";
        StartPosition = FormStartPosition.CenterParent;
        Text = "ProcessForm";
        FormClosing += ProcessForm_FormClosing;
        Load += ProcessForm_Load;
        Shown += ProcessForm_Shown;
        ((ISupportInitialize)barManager1).EndInit();
        ((ISupportInitialize)GridCtrl).EndInit();
        ((ISupportInitialize)GridVw).EndInit();
        ((ISupportInitialize)ProgressBar.Properties).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
