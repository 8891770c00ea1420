/*
 * Shows a vehicle catalogue as five linked list controls in nested split panels. Focusing a brand
 * filters and reloads the models and engines lists, focusing a model filters frames, and focusing
 * a frame filters configs. Each handler also stores the parent's Id in the child list's record
 * defaults.
 */
using Expert.Controls;
using Expert.Utils;
using ExpertModels.Vehicle;

namespace Expert.Forms;

public partial class VehicleCatalogForm : DevExpress.XtraEditors.XtraForm
{
  public VehicleCatalogForm()
  {
    InitializeComponent();

    // Brands fill the top left, models and frames share the top right, and engines and configs sit
    // side by side at the bottom.
    _brandsList.Dock = System.Windows.Forms.DockStyle.Fill;
    topLeftSplitCtrl.Panel1.Controls.Add(_brandsList);

    _modelsList.Dock = System.Windows.Forms.DockStyle.Fill;
    topRightSplitCtrl.Panel1.Controls.Add(_modelsList);

    _framesList.Dock = System.Windows.Forms.DockStyle.Fill;
    topRightSplitCtrl.Panel2.Controls.Add(_framesList);

    _enginesList.Dock = System.Windows.Forms.DockStyle.Fill;
    bottomSplitCtrl.Panel1.Controls.Add(_enginesList);

    _configsList.Dock = System.Windows.Forms.DockStyle.Fill;
    bottomSplitCtrl.Panel2.Controls.Add(_configsList);

    // Only brands, models and frames drive other lists; engines and configs have no focus handler
    // here.
    _brandsList.OnFocusedRecordChanged += BrandsListOnOnFocusedRecordChangedAsync;
    _modelsList.OnFocusedRecordChanged += ModelsListOnOnFocusedRecordChanged;
    _framesList.OnFocusedRecordChanged += FramesListOnOnFocusedRecordChanged;

    Shown += OnShown;
    Resize += OnResize;
  }

  private void OnResize(object? sender, EventArgs e)
  {
    ResizeSplits();
  }

  private async void OnShown(object? sender, EventArgs e)
  {
    // Only brands are loaded here; the other lists are loaded in this class only from the focus
    // handlers below.
    await _brandsList.LoadDataAsync();

    ResizeSplits();
  }

  private void ResizeSplits()
  {
    // For a form 550 high and 900 wide, the root splitter goes to 250, the bottom one to 450 and
    // both top ones to 300.
    rooSplitCtrl.SplitterPosition = (Height - 50) / 2;
    bottomSplitCtrl.SplitterPosition = Width / 2;
    topLeftSplitCtrl.SplitterPosition = Width / 3;
    topRightSplitCtrl.SplitterPosition = Width / 3;
  }

  private async void FramesListOnOnFocusedRecordChanged(VehicleFrameModel? newrecord)
  {
    if (newrecord is null) return;

    // The @Id placeholder is passed with the frame record, so configs are limited to rows whose
    // FrameId matches it.
    _configsList.SetConditions(" FrameId = @Id", newrecord);
    await _configsList.LoadDataAsync();

    // The ContainsKey branch lets the same default key be overwritten on each later frame change.
    if (_configsList.Options.RecordDefaultValues.ContainsKey(nameof(VehicleConfigModel.FrameId)))
      _configsList.Options.RecordDefaultValues[nameof(VehicleConfigModel.FrameId)] = newrecord.Id;
    else
      _configsList.Options.RecordDefaultValues.Add(nameof(VehicleConfigModel.FrameId), newrecord.Id);
  }

  private async void ModelsListOnOnFocusedRecordChanged(VehicleModelModel? newrecord)
  {
    if (newrecord is null) return;

    _framesList.SetConditions(" ModelId = @Id", newrecord);
    await _framesList.LoadDataAsync();

    if (_framesList.Options.RecordDefaultValues.ContainsKey(nameof(VehicleFrameModel.ModelId)))
      _framesList.Options.RecordDefaultValues[nameof(VehicleFrameModel.ModelId)] = newrecord.Id;
    else
      _framesList.Options.RecordDefaultValues.Add(nameof(VehicleFrameModel.ModelId), newrecord.Id);
  }

  private async void BrandsListOnOnFocusedRecordChangedAsync(VehicleBrandModel? newrecord)
  {
    // With no brand focused, the dependent lists keep their previous filter, rows and defaults.
    if (newrecord is null) return;

    // Both loads are awaited before either default is written, so if a load throws, both lists
    // keep the previous brand's Id as their default.
    _modelsList.SetConditions(" BrandId = @Id", newrecord);
    await _modelsList.LoadDataAsync();

    _enginesList.SetConditions(" BrandId = @Id", newrecord);
    await _enginesList.LoadDataAsync();

    if (_modelsList.Options.RecordDefaultValues.ContainsKey(nameof(VehicleModelModel.BrandId)))
      _modelsList.Options.RecordDefaultValues[nameof(VehicleModelModel.BrandId)] = newrecord.Id;
    else
      _modelsList.Options.RecordDefaultValues.Add(nameof(VehicleModelModel.BrandId), newrecord.Id);

    if (_enginesList.Options.RecordDefaultValues.ContainsKey(nameof(VehicleEngineModel.BrandId)))
      _enginesList.Options.RecordDefaultValues[nameof(VehicleEngineModel.BrandId)] = newrecord.Id;
    else
      _enginesList.Options.RecordDefaultValues.Add(nameof(VehicleEngineModel.BrandId), newrecord.Id);
  }
}
