using Expert.Controls;
using Expert.Utils;
using ExpertModels.Vehicle;

namespace Expert.Forms;

partial class VehicleCatalogForm
{
  /// <summary>
  ///  Required designer variable.
  /// </summary>
  private System.ComponentModel.IContainer components = null;

  /// <summary>
  ///  Clean up any resources being used.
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

  private DevExpress.XtraEditors.SplitContainerControl rooSplitCtrl;
  private DevExpress.XtraEditors.SplitContainerControl bottomSplitCtrl;
  private DevExpress.XtraEditors.SplitContainerControl topLeftSplitCtrl;
  private DevExpress.XtraEditors.SplitContainerControl topRightSplitCtrl;


  private readonly BaseListControl<VehicleBrandModel> _brandsList = new(new BaseListFormOptions<VehicleBrandModel>
  {
    CrudService = UiExts.GetCrudService<VehicleBrandModel>(),
    ShowRecordFormAsDialog = true,
    Title = "Марки",
    HiddenColumns = new() { nameof(VehicleBrandModel.Id), nameof(VehicleBrandModel.Code1C) }
  });
  
  private readonly BaseListControl<VehicleModelModel> _modelsList = new(new BaseListFormOptions<VehicleModelModel>
  {
    CrudService = UiExts.GetCrudService<VehicleModelModel>(),
    ShowRecordFormAsDialog = true,
    Title = "Модели",
    HiddenColumns = new() { nameof(VehicleModelModel.Id), nameof(VehicleModelModel.Code1C), nameof(VehicleModelModel.BrandName) }
  });
  
  private readonly BaseListControl<VehicleFrameModel> _framesList = new(new BaseListFormOptions<VehicleFrameModel>
  {
    CrudService = UiExts.GetCrudService<VehicleFrameModel>(),
    ShowRecordFormAsDialog = true,
    Title = "Кузова",
    HiddenColumns = new() { nameof(VehicleFrameModel.Id), nameof(VehicleFrameModel.Code1C), nameof(VehicleFrameModel.ModelName), nameof(VehicleFrameModel.CategoryCode) }
  });
  
  private readonly BaseListControl<VehicleEngineModel> _enginesList = new(new BaseListFormOptions<VehicleEngineModel>
  {
    CrudService = UiExts.GetCrudService<VehicleEngineModel>(),
    ShowRecordFormAsDialog = true,
    Title = "Двигателя",
    HiddenColumns = new() { nameof(VehicleEngineModel.Id), nameof(VehicleEngineModel.Code1C), nameof(VehicleEngineModel.BrandName) }
  });
  
  private readonly BaseListControl<VehicleConfigModel> _configsList = new(new BaseListFormOptions<VehicleConfigModel>
  {
    CrudService = UiExts.GetCrudService<VehicleConfigModel>(),
    ShowRecordFormAsDialog = true,
    Title = "Исполнения",
    HiddenColumns = new() { nameof(VehicleConfigModel.Id), nameof(VehicleConfigModel.Code1C), nameof(VehicleConfigModel.FrameName), nameof(VehicleConfigModel.ConfigTypeName) }
  });

  /// <summary>
  ///  Required method for Designer support - do not modify
  ///  the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent()
  {
    rooSplitCtrl = new DevExpress.XtraEditors.SplitContainerControl();
    bottomSplitCtrl = new DevExpress.XtraEditors.SplitContainerControl();
    topLeftSplitCtrl = new DevExpress.XtraEditors.SplitContainerControl();
    topRightSplitCtrl = new DevExpress.XtraEditors.SplitContainerControl();
    ((System.ComponentModel.ISupportInitialize)rooSplitCtrl).BeginInit();
    ((System.ComponentModel.ISupportInitialize)rooSplitCtrl.Panel1).BeginInit();
    rooSplitCtrl.Panel1.SuspendLayout();
    ((System.ComponentModel.ISupportInitialize)rooSplitCtrl.Panel2).BeginInit();
    rooSplitCtrl.Panel2.SuspendLayout();
    rooSplitCtrl.SuspendLayout();
    ((System.ComponentModel.ISupportInitialize)bottomSplitCtrl).BeginInit();
    ((System.ComponentModel.ISupportInitialize)bottomSplitCtrl.Panel1).BeginInit();
    ((System.ComponentModel.ISupportInitialize)bottomSplitCtrl.Panel2).BeginInit();
    bottomSplitCtrl.SuspendLayout();
    ((System.ComponentModel.ISupportInitialize)topLeftSplitCtrl).BeginInit();
    ((System.ComponentModel.ISupportInitialize)topLeftSplitCtrl.Panel1).BeginInit();
    ((System.ComponentModel.ISupportInitialize)topLeftSplitCtrl.Panel2).BeginInit();
    topLeftSplitCtrl.Panel2.SuspendLayout();
    topLeftSplitCtrl.SuspendLayout();
    ((System.ComponentModel.ISupportInitialize)topRightSplitCtrl).BeginInit();
    ((System.ComponentModel.ISupportInitialize)topRightSplitCtrl.Panel1).BeginInit();
    ((System.ComponentModel.ISupportInitialize)topRightSplitCtrl.Panel2).BeginInit();
    topRightSplitCtrl.SuspendLayout();
    SuspendLayout();
    // 
    // rooSplitCtrl
    // 
    rooSplitCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
    rooSplitCtrl.Horizontal = false;
    rooSplitCtrl.Location = new Point(0, 0);
    rooSplitCtrl.Name = "rooSplitCtrl";
    // 
    // rooSplitCtrl.Panel1
    // 
    rooSplitCtrl.Panel1.Controls.Add(topLeftSplitCtrl);
    rooSplitCtrl.Panel1.Text = "Panel1";
    // 
    // rooSplitCtrl.Panel2
    // 
    rooSplitCtrl.Panel2.Controls.Add(bottomSplitCtrl);
    rooSplitCtrl.Panel2.Text = "Panel2";
    rooSplitCtrl.Size = new Size(750, 433);
    rooSplitCtrl.SplitterPosition = 197;
    rooSplitCtrl.TabIndex = 0;
    // 
    // bottomSplitCtrl
    // 
    bottomSplitCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
    bottomSplitCtrl.Location = new Point(0, 0);
    bottomSplitCtrl.Name = "bottomSplitCtrl";
    // 
    // bottomSplitCtrl.Panel1
    // 
    bottomSplitCtrl.Panel1.Text = "Panel1";
    // 
    // bottomSplitCtrl.Panel2
    // 
    bottomSplitCtrl.Panel2.Text = "Panel2";
    bottomSplitCtrl.Size = new Size(750, 226);
    bottomSplitCtrl.TabIndex = 0;
    // 
    // topLeftSplitCtrl
    // 
    topLeftSplitCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
    topLeftSplitCtrl.Location = new Point(0, 0);
    topLeftSplitCtrl.Name = "topLeftSplitCtrl";
    // 
    // topLeftSplitCtrl.Panel1
    // 
    topLeftSplitCtrl.Panel1.Text = "Panel1";
    // 
    // topLeftSplitCtrl.Panel2
    // 
    topLeftSplitCtrl.Panel2.Controls.Add(topRightSplitCtrl);
    topLeftSplitCtrl.Panel2.Text = "Panel2";
    topLeftSplitCtrl.Size = new Size(750, 197);
    topLeftSplitCtrl.TabIndex = 0;
    // 
    // topRightSplitCtrl
    // 
    topRightSplitCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
    topRightSplitCtrl.Location = new Point(0, 0);
    topRightSplitCtrl.Name = "topRightSplitCtrl";
    // 
    // topRightSplitCtrl.Panel1
    // 
    topRightSplitCtrl.Panel1.Text = "Panel1";
    // 
    // topRightSplitCtrl.Panel2
    // 
    topRightSplitCtrl.Panel2.Text = "Panel2";
    topRightSplitCtrl.Size = new Size(640, 197);
    topRightSplitCtrl.TabIndex = 0;
    // 
    // VehicleCatalogForm
    // 
    AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
    AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    ClientSize = new System.Drawing.Size(750, 433);
    Controls.Add(rooSplitCtrl);
    Name = "VehicleCatalogForm";
    Text = "Каталог транспортных средств";
    ((System.ComponentModel.ISupportInitialize)rooSplitCtrl.Panel1).EndInit();
    rooSplitCtrl.Panel1.ResumeLayout(false);
    ((System.ComponentModel.ISupportInitialize)rooSplitCtrl.Panel2).EndInit();
    rooSplitCtrl.Panel2.ResumeLayout(false);
    ((System.ComponentModel.ISupportInitialize)rooSplitCtrl).EndInit();
    rooSplitCtrl.ResumeLayout(false);
    ((System.ComponentModel.ISupportInitialize)bottomSplitCtrl.Panel1).EndInit();
    ((System.ComponentModel.ISupportInitialize)bottomSplitCtrl.Panel2).EndInit();
    ((System.ComponentModel.ISupportInitialize)bottomSplitCtrl).EndInit();
    bottomSplitCtrl.ResumeLayout(false);
    ((System.ComponentModel.ISupportInitialize)topLeftSplitCtrl.Panel1).EndInit();
    ((System.ComponentModel.ISupportInitialize)topLeftSplitCtrl.Panel2).EndInit();
    topLeftSplitCtrl.Panel2.ResumeLayout(false);
    ((System.ComponentModel.ISupportInitialize)topLeftSplitCtrl).EndInit();
    topLeftSplitCtrl.ResumeLayout(false);
    ((System.ComponentModel.ISupportInitialize)topRightSplitCtrl.Panel1).EndInit();
    ((System.ComponentModel.ISupportInitialize)topRightSplitCtrl.Panel2).EndInit();
    ((System.ComponentModel.ISupportInitialize)topRightSplitCtrl).EndInit();
    topRightSplitCtrl.ResumeLayout(false);
    ResumeLayout(false);
  }

  #endregion
}
