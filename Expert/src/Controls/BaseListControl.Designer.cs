using DevExpress.XtraEditors;
using ExpertModels;

namespace Expert.Controls;

partial class BaseListControl<T> where T: BaseModel
{
    private System.ComponentModel.IContainer? components = null;

    private PanelControl panelControl1 = null!;
    private SimpleButton CreateCopyBtn = null!;
    private SimpleButton CreateBtn = null!;
    private SimpleButton DeleteBtn = null!;
    private DevExpress.XtraGrid.GridControl GridCtrl = null!;
    private DevExpress.XtraGrid.Views.Grid.GridView GridVw = null!;
    public LabelControl Lbl = null!;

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
        panelControl1 = new PanelControl();
        Lbl = new LabelControl();
        CreateCopyBtn = new SimpleButton();
        CreateBtn = new SimpleButton();
        DeleteBtn = new SimpleButton();
        GridCtrl = new DevExpress.XtraGrid.GridControl();
        GridVw = new DevExpress.XtraGrid.Views.Grid.GridView();
        ((System.ComponentModel.ISupportInitialize)panelControl1).BeginInit();
        panelControl1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)GridCtrl).BeginInit();
        ((System.ComponentModel.ISupportInitialize)GridVw).BeginInit();
        SuspendLayout();
        // 
        // panelControl1
        // 
        panelControl1.Controls.Add(Lbl);
        panelControl1.Controls.Add(CreateCopyBtn);
        panelControl1.Controls.Add(CreateBtn);
        panelControl1.Controls.Add(DeleteBtn);
        panelControl1.Dock = DockStyle.Top;
        panelControl1.Location = new System.Drawing.Point(0, 0);
        panelControl1.Name = "panelControl1";
        panelControl1.Size = new System.Drawing.Size(468, 58);
        panelControl1.TabIndex = 0;
        // 
        // Lbl
        // 
        Lbl.Location = new System.Drawing.Point(11, 5);
        Lbl.Name = "Lbl";
        Lbl.Size = new System.Drawing.Size(93, 13);
        Lbl.TabIndex = 2;
        Lbl.Text = "<Наименование>:";
        // 
        // CreateCopyBtn
        // 
        CreateCopyBtn.ImageOptions.ImageToTextAlignment = ImageAlignToText.LeftCenter;
        CreateCopyBtn.Location = new System.Drawing.Point(127, 25);
        CreateCopyBtn.Name = "CreateCopyBtn";
        CreateCopyBtn.Size = new System.Drawing.Size(35, 23);
        CreateCopyBtn.TabIndex = 1;
        CreateCopyBtn.ToolTip = "Создать копированием";
        CreateCopyBtn.Click += CreateCopyBtn_Click;
        // 
        // CreateBtn
        // 
        CreateBtn.Location = new System.Drawing.Point(11, 25);
        CreateBtn.Name = "CreateBtn";
        CreateBtn.Size = new System.Drawing.Size(106, 23);
        CreateBtn.TabIndex = 0;
        CreateBtn.Text = "Создать";
        CreateBtn.Click += CreateBtn_Click;
        // 
        // DeleteBtn
        // 
        DeleteBtn.Location = new System.Drawing.Point(172, 25);
        DeleteBtn.Name = "DeleteBtn";
        DeleteBtn.Size = new System.Drawing.Size(106, 23);
        DeleteBtn.TabIndex = 2;
        DeleteBtn.Text = "Удалить";
        DeleteBtn.Visible = false;
        DeleteBtn.Click += DeleteBtn_Click;
        // 
        // GridCtrl
        // 
        GridCtrl.Dock = DockStyle.Fill;
        GridCtrl.Location = new System.Drawing.Point(0, 58);
        GridCtrl.MainView = GridVw;
        GridCtrl.Name = "GridCtrl";
        GridCtrl.Size = new System.Drawing.Size(468, 281);
        GridCtrl.TabIndex = 1;
        GridCtrl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { GridVw });
        // 
        // GridVw
        // 
        GridVw.GridControl = GridCtrl;
        GridVw.Name = "GridVw";
        GridVw.OptionsBehavior.Editable = false;
        GridVw.OptionsFind.AlwaysVisible = true;
        GridVw.OptionsView.ShowGroupPanel = false;
        GridVw.OptionsView.ShowIndicator = false;
        GridVw.PopupMenuShowing += GridVw_PopupMenuShowing;
        GridVw.KeyDown += GridVw_KeyDown;
        GridVw.DoubleClick += GridVw_DoubleClick;
        // 
        // BaseListControl
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(GridCtrl);
        Controls.Add(panelControl1);
        Name = "BaseListControl";
        Size = new System.Drawing.Size(468, 339);
        Load += BaseListControl_Load;
        ((System.ComponentModel.ISupportInitialize)panelControl1).EndInit();
        panelControl1.ResumeLayout(false);
        panelControl1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)GridCtrl).EndInit();
        ((System.ComponentModel.ISupportInitialize)GridVw).EndInit();
        ResumeLayout(false);
    }
}
