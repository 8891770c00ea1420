namespace Expert.Forms
{
  partial class LoginForm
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

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginForm));
      dataLayoutCtrl = new DevExpress.XtraDataLayout.DataLayoutControl();
      Root = new DevExpress.XtraLayout.LayoutControlGroup();
      layoutCtrl = new DevExpress.XtraLayout.LayoutControl();
      settingsBtn = new DevExpress.XtraEditors.SimpleButton();
      loginBtn = new DevExpress.XtraEditors.SimpleButton();
      layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
      layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
      layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
      ((System.ComponentModel.ISupportInitialize)dataLayoutCtrl).BeginInit();
      ((System.ComponentModel.ISupportInitialize)Root).BeginInit();
      ((System.ComponentModel.ISupportInitialize)layoutCtrl).BeginInit();
      layoutCtrl.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)layoutControlGroup1).BeginInit();
      ((System.ComponentModel.ISupportInitialize)layoutControlItem1).BeginInit();
      ((System.ComponentModel.ISupportInitialize)layoutControlItem2).BeginInit();
      SuspendLayout();
      // 
      // dataLayoutCtrl
      // 
      dataLayoutCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
      dataLayoutCtrl.Location = new System.Drawing.Point(0, 0);
      dataLayoutCtrl.Name = "dataLayoutCtrl";
      dataLayoutCtrl.Root = Root;
      dataLayoutCtrl.Size = new System.Drawing.Size(298, 93);
      dataLayoutCtrl.TabIndex = 0;
      dataLayoutCtrl.Text = "dataLayoutCtrl";
      // 
      // Root
      // 
      Root.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
      Root.GroupBordersVisible = false;
      Root.Name = "Root";
      Root.Size = new System.Drawing.Size(298, 93);
      Root.TextVisible = false;
      // 
      // layoutCtrl
      // 
      layoutCtrl.Controls.Add(settingsBtn);
      layoutCtrl.Controls.Add(loginBtn);
      layoutCtrl.Dock = System.Windows.Forms.DockStyle.Bottom;
      layoutCtrl.Location = new System.Drawing.Point(0, 93);
      layoutCtrl.Name = "layoutCtrl";
      layoutCtrl.Root = layoutControlGroup1;
      layoutCtrl.Size = new System.Drawing.Size(298, 46);
      layoutCtrl.TabIndex = 1;
      layoutCtrl.Text = "layoutControl1";
      // 
      // settingsBtn
      // 
      settingsBtn.AutoWidthInLayoutControl = true;
      settingsBtn.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("settingsBtn.ImageOptions.Image");
      settingsBtn.Location = new System.Drawing.Point(182, 12);
      settingsBtn.Name = "settingsBtn";
      settingsBtn.Size = new System.Drawing.Size(80, 22);
      settingsBtn.StyleController = layoutCtrl;
      settingsBtn.TabIndex = 2;
      settingsBtn.Text = "Настройки";
      settingsBtn.Click += settingsBtn_Click;
      // 
      // loginBtn
      // 
      loginBtn.AutoWidthInLayoutControl = true;
      loginBtn.ImageOptions.Image = (System.Drawing.Image)resources.GetObject("loginBtn.ImageOptions.Image");
      loginBtn.Location = new System.Drawing.Point(28, 12);
      loginBtn.Name = "loginBtn";
      loginBtn.Size = new System.Drawing.Size(109, 22);
      loginBtn.StyleController = layoutCtrl;
      loginBtn.TabIndex = 0;
      loginBtn.Text = "Авторизоваться";
      loginBtn.Click += loginBtn_Click;
      // 
      // layoutControlGroup1
      // 
      layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
      layoutControlGroup1.GroupBordersVisible = false;
      layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] { layoutControlItem1, layoutControlItem2 });
      layoutControlGroup1.Name = "layoutControlGroup1";
      layoutControlGroup1.Size = new System.Drawing.Size(298, 46);
      layoutControlGroup1.TextVisible = false;
      // 
      // layoutControlItem1
      // 
      layoutControlItem1.ContentHorzAlignment = DevExpress.Utils.HorzAlignment.Center;
      layoutControlItem1.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
      layoutControlItem1.Control = loginBtn;
      layoutControlItem1.Location = new System.Drawing.Point(0, 0);
      layoutControlItem1.Name = "layoutControlItem1";
      layoutControlItem1.Size = new System.Drawing.Size(146, 26);
      layoutControlItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
      layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
      layoutControlItem1.TextVisible = false;
      // 
      // layoutControlItem2
      // 
      layoutControlItem2.ContentHorzAlignment = DevExpress.Utils.HorzAlignment.Center;
      layoutControlItem2.ContentVertAlignment = DevExpress.Utils.VertAlignment.Center;
      layoutControlItem2.Control = settingsBtn;
      layoutControlItem2.Location = new System.Drawing.Point(146, 0);
      layoutControlItem2.Name = "layoutControlItem2";
      layoutControlItem2.Size = new System.Drawing.Size(132, 26);
      layoutControlItem2.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
      layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
      layoutControlItem2.TextVisible = false;
      // 
      // LoginForm
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      ClientSize = new System.Drawing.Size(298, 139);
      Controls.Add(dataLayoutCtrl);
      Controls.Add(layoutCtrl);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      IconOptions.Icon = Expert.Properties.Resources.expert_512;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "LoginForm";
      StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      Text = "Добро пожаловать";
      ((System.ComponentModel.ISupportInitialize)dataLayoutCtrl).EndInit();
      ((System.ComponentModel.ISupportInitialize)Root).EndInit();
      ((System.ComponentModel.ISupportInitialize)layoutCtrl).EndInit();
      layoutCtrl.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)layoutControlGroup1).EndInit();
      ((System.ComponentModel.ISupportInitialize)layoutControlItem1).EndInit();
      ((System.ComponentModel.ISupportInitialize)layoutControlItem2).EndInit();
      ResumeLayout(false);
    }

    private DevExpress.XtraDataLayout.DataLayoutControl dataLayoutCtrl;
    private DevExpress.XtraLayout.LayoutControlGroup Root;
    private DevExpress.XtraLayout.LayoutControl layoutCtrl;
    private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
    private DevExpress.XtraEditors.SimpleButton settingsBtn;
    private DevExpress.XtraEditors.SimpleButton loginBtn;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
    private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
  }
}
