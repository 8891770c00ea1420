namespace Expert.Forms.Utils;

partial class TokenForm
{
    private System.ComponentModel.IContainer components = null!;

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
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TokenForm));
        layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
        CancelBtn = new DevExpress.XtraEditors.SimpleButton();
        ApplyBtn = new DevExpress.XtraEditors.SimpleButton();
        TokenEdt = new DevExpress.XtraEditors.TextEdit();
        Root = new DevExpress.XtraLayout.LayoutControlGroup();
        layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
        layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
        layoutControlItem3 = new DevExpress.XtraLayout.LayoutControlItem();
        emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
        emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
        ((System.ComponentModel.ISupportInitialize)layoutControl1).BeginInit();
        layoutControl1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)TokenEdt.Properties).BeginInit();
        ((System.ComponentModel.ISupportInitialize)Root).BeginInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItem1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItem2).BeginInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItem3).BeginInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem1).BeginInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem2).BeginInit();
        SuspendLayout();
        // 
        // layoutControl1
        // 
        layoutControl1.Controls.Add(CancelBtn);
        layoutControl1.Controls.Add(ApplyBtn);
        layoutControl1.Controls.Add(TokenEdt);
        layoutControl1.Dock = DockStyle.Fill;
        layoutControl1.Location = new System.Drawing.Point(0, 0);
        layoutControl1.Name = "layoutControl1";
        layoutControl1.Root = Root;
        layoutControl1.Size = new System.Drawing.Size(550, 87);
        layoutControl1.TabIndex = 0;
        layoutControl1.Text = "layoutControl1";
        // 
        // CancelBtn
        // 
        CancelBtn.Location = new System.Drawing.Point(294, 53);
        CancelBtn.Name = "CancelBtn";
        CancelBtn.Size = new System.Drawing.Size(244, 22);
        CancelBtn.StyleController = layoutControl1;
        CancelBtn.TabIndex = 4;
        CancelBtn.Text = "Отмена";
        CancelBtn.Click += CancelBtn_Click;
        // 
        // ApplyBtn
        // 
        ApplyBtn.Location = new System.Drawing.Point(12, 53);
        ApplyBtn.Name = "ApplyBtn";
        ApplyBtn.Size = new System.Drawing.Size(239, 22);
        ApplyBtn.StyleController = layoutControl1;
        ApplyBtn.TabIndex = 2;
        ApplyBtn.Text = "Применить";
        ApplyBtn.Click += ApplyBtn_Click;
        // 
        // TokenEdt
        // 
        TokenEdt.Location = new System.Drawing.Point(54, 12);
        TokenEdt.Name = "TokenEdt";
        TokenEdt.Size = new System.Drawing.Size(484, 20);
        TokenEdt.StyleController = layoutControl1;
        TokenEdt.TabIndex = 0;
        // 
        // Root
        // 
        Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
        Root.GroupBordersVisible = false;
        Root.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[]
        {
            layoutControlItem1, layoutControlItem2, layoutControlItem3, emptySpaceItem1, emptySpaceItem2
        });
        Root.Name = "Root";
        Root.Size = new System.Drawing.Size(550, 87);
        Root.TextVisible = false;
        // 
        // layoutControlItem1
        // 
        layoutControlItem1.Control = TokenEdt;
        layoutControlItem1.Location = new System.Drawing.Point(0, 0);
        layoutControlItem1.Name = "layoutControlItem1";
        layoutControlItem1.Size = new System.Drawing.Size(530, 24);
        layoutControlItem1.Text = "Токен";
        layoutControlItem1.TextSize = new System.Drawing.Size(30, 13);
        // 
        // layoutControlItem2
        // 
        layoutControlItem2.Control = ApplyBtn;
        layoutControlItem2.Location = new System.Drawing.Point(0, 41);
        layoutControlItem2.Name = "layoutControlItem2";
        layoutControlItem2.Size = new System.Drawing.Size(243, 26);
        layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem2.TextVisible = false;
        // 
        // layoutControlItem3
        // 
        layoutControlItem3.Control = CancelBtn;
        layoutControlItem3.Location = new System.Drawing.Point(282, 41);
        layoutControlItem3.Name = "layoutControlItem3";
        layoutControlItem3.Size = new System.Drawing.Size(248, 26);
        layoutControlItem3.TextSize = new System.Drawing.Size(0, 0);
        layoutControlItem3.TextVisible = false;
        // 
        // emptySpaceItem1
        // 
        emptySpaceItem1.AllowHotTrack = false;
        emptySpaceItem1.Location = new System.Drawing.Point(0, 24);
        emptySpaceItem1.Name = "emptySpaceItem1";
        emptySpaceItem1.Size = new System.Drawing.Size(530, 17);
        emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
        // 
        // emptySpaceItem2
        // 
        emptySpaceItem2.AllowHotTrack = false;
        emptySpaceItem2.Location = new System.Drawing.Point(243, 41);
        emptySpaceItem2.Name = "emptySpaceItem2";
        emptySpaceItem2.Size = new System.Drawing.Size(39, 26);
        emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
        // 
        // TokenForm
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(550, 87);
        ControlBox = false;
        Controls.Add(layoutControl1);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        IconOptions.Icon = (System.Drawing.Icon)resources.GetObject("TokenForm.IconOptions.Icon");
        Name = "TokenForm";
        StartPosition = FormStartPosition.CenterParent;
        Text = "Авторизация во ФГИС";
        ((System.ComponentModel.ISupportInitialize)layoutControl1).EndInit();
        layoutControl1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)TokenEdt.Properties).EndInit();
        ((System.ComponentModel.ISupportInitialize)Root).EndInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItem1).EndInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItem2).EndInit();
        ((System.ComponentModel.ISupportInitialize)layoutControlItem3).EndInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem1).EndInit();
        ((System.ComponentModel.ISupportInitialize)emptySpaceItem2).EndInit();
        ResumeLayout(false);
    }

    private DevExpress.XtraLayout.LayoutControl layoutControl1 = null!;
    private DevExpress.XtraLayout.LayoutControlGroup Root = null!;
    private DevExpress.XtraEditors.SimpleButton CancelBtn = null!;
    private DevExpress.XtraEditors.SimpleButton ApplyBtn = null!;
    private DevExpress.XtraEditors.TextEdit TokenEdt = null!;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1 = null!;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2 = null!;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem3 = null!;
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1 = null!;
    private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2 = null!;
}
