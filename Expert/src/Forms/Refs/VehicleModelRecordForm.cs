/*
 * Edits a vehicle model through VehicleModelsService and adds a tab listing the model's frames.
 * BeforeFormOnLoadAsync enables the model parameters panel and docks the frame list into a new
 * tab. AfterFormOnLoad filters that list to the saved model by ModelId and prefills ModelId on
 * frames created from it, then runs the base load step.
 */
using Expert.Controls;
using Expert.ParametersControls;
using Expert.Services;
using Expert.Utils;
using ExpertModels.Parameters;
using ExpertModels.Vehicle;

namespace Expert.Forms.Refs;

public class VehicleModelRecordForm : BaseRecordForm<VehicleModelModel>
{
    /// <summary>
    /// ModelName is hidden because the list shows only this model's frames.
    /// </summary>
    readonly BaseListControl<VehicleFrameModel> _framesList = new BaseListControl<VehicleFrameModel>(new BaseListFormOptions<VehicleFrameModel>
    {
        CrudService = UiExts.GetCrudService<VehicleFrameModel>(),
        ShowRecordFormAsDialog = true,
        Title = "Кузова",
        HiddenColumns = ["Id", "Code1C", "ModelName", "CategoryCode"]
    });

    public VehicleModelRecordForm(BaseRecordFormOptions? parameters = null) : base(new VehicleModelsService(), parameters)
    {
    }

    public VehicleModelRecordForm(int id, BaseRecordFormOptions? parameters = null) : base(new VehicleModelsService(), id, parameters)
    {
    }

    public VehicleModelRecordForm(VehicleModelModel? record, BaseRecordFormOptions? parameters = null) : base(new VehicleModelsService(), record, parameters)
    {
    }

    protected override Task BeforeFormOnLoadAsync()
    {
        Options ??= new BaseRecordFormOptions();
        Options.ParametersOptions ??= new BaseRecordFormParametersOptions();
        Options.ParametersOptions.HasParameters = true;
        Options.ParametersOptions.Editable = Options.Editable;
        Options.ParametersOptions.SourceTypes = [SourceType.СправочникМодели];
        Options.ParametersOptions.ParametersListControlType = typeof(VehicleModelParametersControl);
        Options.ParametersOptions.HeightAdd = UiExts.ZoomToHeight(80, 100, 120);

        // Layout is suspended while the frames tab is added, so the tab control lays out once.
        TabCtrl.SuspendLayout();

        var framesTab = new DevExpress.XtraTab.XtraTabPage { Text = "Кузова" };
        TabCtrl.TabPages.AddRange(new[] { framesTab });

        _framesList.Dock = System.Windows.Forms.DockStyle.Fill;
        framesTab.Controls.Add(_framesList);

        TabCtrl.ResumeLayout();

        return base.BeforeFormOnLoadAsync();
    }

    protected override async Task AfterFormOnLoad()
    {
        // Skipped for a new or null record; the @Id parameter is read from Record, so only frames
        // whose ModelId equals this Id are listed.
        if (Record is { Id: > 0 })
        {
            _framesList.SetConditions(" ModelId = @Id ", Record);
            await _framesList.LoadDataAsync();
            // Frames created from this list start with ModelId set to this model.
            _framesList.Options.RecordDefaultValues.AddOrUpdate("ModelId", Record.Id);
        }

        await base.AfterFormOnLoad();
    }
}
