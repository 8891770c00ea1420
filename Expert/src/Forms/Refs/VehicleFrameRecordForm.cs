/*
 * Edits a vehicle frame through VehicleFramesService. Frame parameters appear under an
 * additional-details tab, and a further tab lists the frame's configurations. The list control is
 * docked into its tab before the base load. After load it is filtered to the saved frame and set
 * to prefill FrameId for new rows.
 */
using Expert.Controls;
using Expert.ParametersControls;
using Expert.Services;
using Expert.Utils;
using ExpertModels.Parameters;
using ExpertModels.Vehicle;

namespace Expert.Forms.Refs;

public class VehicleFrameRecordForm : BaseRecordForm<VehicleFrameModel>
{
    /// <summary>
    /// FrameName is hidden because every row shown belongs to this frame.
    /// </summary>
    readonly BaseListControl<VehicleConfigModel> _configsList = new BaseListControl<VehicleConfigModel>(new BaseListFormOptions<VehicleConfigModel>
    {
        CrudService = UiExts.GetCrudService<VehicleConfigModel>(),
        ShowRecordFormAsDialog = true,
        Title = "Исполнения",
        HiddenColumns = ["Id", "Code1C", "FrameName", "ConfigTypeName"]
    });

    public VehicleFrameRecordForm(BaseRecordFormOptions? parameters = null) : base(new VehicleFramesService(), parameters)
    {
    }

    public VehicleFrameRecordForm(int id, BaseRecordFormOptions? parameters = null) : base(new VehicleFramesService(), id, parameters)
    {
    }

    public VehicleFrameRecordForm(VehicleFrameModel? record, BaseRecordFormOptions? parameters = null) : base(new VehicleFramesService(), record, parameters)
    {
    }

    protected override Task BeforeFormOnLoadAsync()
    {
        Options ??= new BaseRecordFormOptions();
        Options.ParametersOptions ??= new BaseRecordFormParametersOptions();
        Options.ParametersOptions.HasParameters = true;
        Options.ParametersOptions.Editable = Options.Editable;
        Options.ParametersOptions.SourceTypes = [SourceType.СправочникКузова];
        Options.ParametersOptions.ParametersListControlType = typeof(VehicleFrameParametersControl);
        Options.ParametersOptions.HeightAdd = UiExts.ZoomToHeight(140, 155, 185);
        Options.ParametersOptions.TabTitle = "Дополнительные реквизиты";

        // Layout is suspended while the tab is inserted, so the tab control lays out once.
        TabCtrl.SuspendLayout();

        var configsTab = new DevExpress.XtraTab.XtraTabPage { Text = "Исполнения" };
        TabCtrl.TabPages.AddRange(new[] { configsTab });

        _configsList.Dock = System.Windows.Forms.DockStyle.Fill;
        configsTab.Controls.Add(_configsList);

        TabCtrl.ResumeLayout();

        return base.BeforeFormOnLoadAsync();
    }

    protected override async Task AfterFormOnLoad()
    {
        // A new record has no Id to filter by, so the list is neither filtered nor loaded here;
        // SetConditions reads @Id from Record.
        if (Record is { Id: > 0 })
        {
            _configsList.SetConditions(" FrameId = @Id ", Record);
            await _configsList.LoadDataAsync();
            // Configurations added from this tab start with FrameId set to the current frame.
            _configsList.Options.RecordDefaultValues.AddOrUpdate("FrameId", Record.Id);
        }

        await base.AfterFormOnLoad();
    }
}
