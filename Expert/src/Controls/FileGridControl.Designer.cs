namespace Expert.Controls
{
    partial class FileGridControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.GridCtrl = new DevExpress.XtraGrid.GridControl();
            this.GridVw = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.OpenBtn = new DevExpress.XtraBars.BarLargeButtonItem();
            this.OpenExtBtn = new DevExpress.XtraBars.BarLargeButtonItem();
            this.SaveBtn = new DevExpress.XtraBars.BarLargeButtonItem();
            this.AddBtn = new DevExpress.XtraBars.BarLargeButtonItem();
            this.OcrBtn = new DevExpress.XtraBars.BarLargeButtonItem();
            this.EditBtn = new DevExpress.XtraBars.BarLargeButtonItem();
            this.DeleteBtn = new DevExpress.XtraBars.BarLargeButtonItem();
            this.ThisIsPhotoBtn = new DevExpress.XtraBars.BarLargeButtonItem();
            this.RotateLeftBtn = new DevExpress.XtraBars.BarLargeButtonItem();
            this.RotateRightBtn = new DevExpress.XtraBars.BarLargeButtonItem();
            this.RefreshBtn = new DevExpress.XtraBars.BarLargeButtonItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.AddClipboardBtn = new DevExpress.XtraBars.BarLargeButtonItem();
            this.AddMnu = new DevExpress.XtraBars.BarSubItem();
            this.AddFromClipboardBtn = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.GridCtrl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.GridVw)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // GridCtrl
            // 
            this.GridCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GridCtrl.Location = new System.Drawing.Point(0, 22);
            this.GridCtrl.MainView = this.GridVw;
            this.GridCtrl.Name = "GridCtrl";
            this.GridCtrl.Size = new System.Drawing.Size(1086, 509);
            this.GridCtrl.TabIndex = 0;
            this.GridCtrl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.GridVw});
            // 
            // GridVw
            // 
            this.GridVw.GridControl = this.GridCtrl;
            this.GridVw.Name = "GridVw";
            this.GridVw.CustomUnboundColumnData += new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(this.GridVw_CustomUnboundColumnData);
            this.GridVw.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GridVw_KeyDown);
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.AddBtn,
            this.AddClipboardBtn,
            this.EditBtn,
            this.OpenBtn,
            this.DeleteBtn,
            this.RefreshBtn,
            this.OpenExtBtn,
            this.RotateLeftBtn,
            this.RotateRightBtn,
            this.AddMnu,
            this.AddFromClipboardBtn,
            this.OcrBtn,
            this.ThisIsPhotoBtn,
            this.SaveBtn});
            this.barManager1.MaxItemId = 14;
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.OpenBtn),
            new DevExpress.XtraBars.LinkPersistInfo(this.OpenExtBtn),
            new DevExpress.XtraBars.LinkPersistInfo(this.SaveBtn),
            new DevExpress.XtraBars.LinkPersistInfo(this.AddBtn, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.OcrBtn),
            new DevExpress.XtraBars.LinkPersistInfo(this.EditBtn),
            new DevExpress.XtraBars.LinkPersistInfo(this.DeleteBtn),
            new DevExpress.XtraBars.LinkPersistInfo(this.ThisIsPhotoBtn, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.RotateLeftBtn, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.RotateRightBtn),
            new DevExpress.XtraBars.LinkPersistInfo(this.RefreshBtn, true)});
            this.bar1.OptionsBar.DisableClose = true;
            this.bar1.OptionsBar.DisableCustomization = true;
            this.bar1.OptionsBar.DrawBorder = false;
            this.bar1.OptionsBar.DrawDragBorder = false;
            this.bar1.OptionsBar.UseWholeRow = true;
            this.bar1.Text = "Tools";
            // 
            // OpenBtn
            // 
            this.OpenBtn.Caption = "Просмотр";
            this.OpenBtn.Id = 3;
            this.OpenBtn.Name = "OpenBtn";
            this.OpenBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.OpenBtn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OpenBtn_ItemClick);
            // 
            // OpenExtBtn
            // 
            this.OpenExtBtn.Caption = "Открыть";
            this.OpenExtBtn.Id = 6;
            this.OpenExtBtn.Name = "OpenExtBtn";
            this.OpenExtBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.OpenExtBtn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OpenExtBtn_ItemClick);
            // 
            // SaveBtn
            // 
            this.SaveBtn.Caption = "Сохранить";
            this.SaveBtn.CaptionAlignment = DevExpress.XtraBars.BarItemCaptionAlignment.Bottom;
            this.SaveBtn.Id = 13;
            this.SaveBtn.Name = "SaveBtn";
            this.SaveBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // AddBtn
            // 
            this.AddBtn.ActAsDropDown = true;
            this.AddBtn.Caption = "Добавить";
            this.AddBtn.Id = 0;
            this.AddBtn.Name = "AddBtn";
            this.AddBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.AddBtn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.AddBtn_ItemClick);
            // 
            // OcrBtn
            // 
            this.OcrBtn.Caption = "Распознать";
            this.OcrBtn.Id = 11;
            this.OcrBtn.Name = "OcrBtn";
            this.OcrBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // EditBtn
            // 
            this.EditBtn.Caption = "Изменить";
            this.EditBtn.Id = 2;
            this.EditBtn.Name = "EditBtn";
            this.EditBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.EditBtn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.EditBtn_ItemClick);
            // 
            // DeleteBtn
            // 
            this.DeleteBtn.Caption = "Удалить";
            this.DeleteBtn.Id = 4;
            this.DeleteBtn.Name = "DeleteBtn";
            this.DeleteBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.DeleteBtn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.DeleteBtn_ItemClick);
            // 
            // ThisIsPhotoBtn
            // 
            this.ThisIsPhotoBtn.Caption = "Это файл для заполнения шаблонов (Z)";
            this.ThisIsPhotoBtn.Id = 12;
            this.ThisIsPhotoBtn.Name = "ThisIsPhotoBtn";
            this.ThisIsPhotoBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // RotateLeftBtn
            // 
            this.RotateLeftBtn.Caption = "Повернуть влево";
            this.RotateLeftBtn.Id = 7;
            this.RotateLeftBtn.Name = "RotateLeftBtn";
            this.RotateLeftBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // RotateRightBtn
            // 
            this.RotateRightBtn.Caption = "Повернуть вправо";
            this.RotateRightBtn.Id = 8;
            this.RotateRightBtn.Name = "RotateRightBtn";
            this.RotateRightBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // RefreshBtn
            // 
            this.RefreshBtn.Caption = "Обновить";
            this.RefreshBtn.Id = 5;
            this.RefreshBtn.Name = "RefreshBtn";
            this.RefreshBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.RefreshBtn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.RefreshBtn_ItemClick);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new System.Drawing.Size(1086, 22);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 531);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new System.Drawing.Size(1086, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 22);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 509);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1086, 22);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 509);
            // 
            // AddClipboardBtn
            // 
            this.AddClipboardBtn.Caption = "Из буфера";
            this.AddClipboardBtn.Id = 1;
            this.AddClipboardBtn.Name = "AddClipboardBtn";
            this.AddClipboardBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.AddClipboardBtn.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.AddClipboardBtn_ItemClick);
            // 
            // AddMnu
            // 
            this.AddMnu.Caption = "Добавить";
            this.AddMnu.Id = 9;
            this.AddMnu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.AddFromClipboardBtn)});
            this.AddMnu.Name = "AddMnu";
            this.AddMnu.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // AddFromClipboardBtn
            // 
            this.AddFromClipboardBtn.Caption = "Из буфера обмена";
            this.AddFromClipboardBtn.Id = 10;
            this.AddFromClipboardBtn.Name = "AddFromClipboardBtn";
            this.AddFromClipboardBtn.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            // 
            // FileGridControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.GridCtrl);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "FileGridControl";
            this.Size = new System.Drawing.Size(1086, 531);
            this.Load += new System.EventHandler(this.FileGridControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.GridCtrl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.GridVw)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private DevExpress.XtraGrid.GridControl GridCtrl;
        private DevExpress.XtraGrid.Views.Grid.GridView GridVw;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar bar1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarLargeButtonItem AddBtn;
        private DevExpress.XtraBars.BarLargeButtonItem AddClipboardBtn;
        private DevExpress.XtraBars.BarLargeButtonItem EditBtn;
        private DevExpress.XtraBars.BarLargeButtonItem OpenBtn;
        private DevExpress.XtraBars.BarLargeButtonItem DeleteBtn;
        private DevExpress.XtraBars.BarLargeButtonItem RefreshBtn;
        private DevExpress.XtraBars.BarLargeButtonItem OpenExtBtn;
        private DevExpress.XtraBars.BarLargeButtonItem RotateLeftBtn;
        private DevExpress.XtraBars.BarLargeButtonItem RotateRightBtn;
        private DevExpress.XtraBars.BarSubItem AddMnu;
        private DevExpress.XtraBars.BarButtonItem AddFromClipboardBtn;
        private DevExpress.XtraBars.BarLargeButtonItem OcrBtn;
        private DevExpress.XtraBars.BarLargeButtonItem ThisIsPhotoBtn;
        private DevExpress.XtraBars.BarLargeButtonItem SaveBtn;
    }
}
