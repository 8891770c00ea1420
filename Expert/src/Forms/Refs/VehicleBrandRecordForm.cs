/*
 * Edits a vehicle brand through VehicleBrandsService and adds tabs listing the brand's engines and
 * models. BeforeFormOnLoadAsync turns on the parameters panel for brand parameters and places the
 * two list controls in new tabs. AfterFormOnLoad then filters both lists to the loaded brand and
 * makes BrandId the default for records created from them. For a new record the lists are not
 * filtered or loaded here.
 */
using Expert.Controls;
using Expert.Services;
using Expert.Utils;
using ExpertModels.Vehicle;

namespace Expert.Forms.Refs;

public class VehicleBrandRecordForm : BaseRecordForm<VehicleBrandModel>
{
    /// <summary>
    /// The Id, Code1C and BrandName columns are hidden because the rows are filtered to this one
    /// brand.
    /// </summary>
    readonly BaseListControl<VehicleModelModel> _modelsList = new BaseListControl<VehicleModelModel>(new BaseListFormOptions<VehicleModelModel>
    {
        CrudService = UiExts.GetCrudService<VehicleModelModel>(),
        ShowRecordFormAsDialog = true,
        Title = "Модели",
        HiddenColumns = ["Id", "Code1C", "BrandName"]
    });

    readonly BaseListControl<VehicleEngineModel> _enginesList = new BaseListControl<VehicleEngineModel>(new BaseListFormOptions<VehicleEngineModel>
    {
        CrudService = UiExts.GetCrudService<VehicleEngineModel>(),
        ShowRecordFormAsDialog = true,
        Title = "Двигателя",
        HiddenColumns = ["Id", "Code1C", "BrandName"]
    });

    public VehicleBrandRecordForm(BaseRecordFormOptions? parameters = null) : base(new VehicleBrandsService(), parameters)
    {
    }

    public VehicleBrandRecordForm(int id, BaseRecordFormOptions? parameters = null) : base(new VehicleBrandsService(), id, parameters)
    {
    }

    public VehicleBrandRecordForm(VehicleBrandModel? record, BaseRecordFormOptions? parameters = null) : base(new VehicleBrandsService(), record, parameters)
    {
    }

    protected override Task BeforeFormOnLoadAsync()
    {
        Options ??= new BaseRecordFormOptions();
        Options.ParametersOptions ??= new BaseRecordFormParametersOptions();
        Options.ParametersOptions.HasParameters = true;
        Options.ParametersOptions.Editable = Options.Editable;
        Options.ParametersOptions.SourceTypes = [ExpertModels.Parameters.SourceType.СправочникМарки];
        Options.ParametersOptions.ParametersListControlType = typeof(ParametersControls.VehicleBrandParametersControl);
        Options.ParametersOptions.HeightAdd = UiExts.ZoomToHeight(80, 80, 100);

        // Layout is suspended while both tabs are added, so the tab control lays out once.
        TabCtrl.SuspendLayout();

        var enginesTab = new DevExpress.XtraTab.XtraTabPage { Text = "Двигатели" };
        var modelsTab = new DevExpress.XtraTab.XtraTabPage { Text = "Модели" };
        TabCtrl.TabPages.AddRange(new[] { enginesTab, modelsTab });

        _enginesList.Dock = System.Windows.Forms.DockStyle.Fill;
        enginesTab.Controls.Add(_enginesList);

        _modelsList.Dock = System.Windows.Forms.DockStyle.Fill;
        modelsTab.Controls.Add(_modelsList);

        TabCtrl.ResumeLayout();

        return base.BeforeFormOnLoadAsync();
    }

    protected override async Task AfterFormOnLoad()
    {
        // Lists are filtered only for a saved brand; SetConditions takes @Id from Record, so each
        // list shows only rows whose BrandId equals this brand's Id.
        if (Record is { Id: > 0 })
        {
            _modelsList.SetConditions(" BrandId = @Id ", Record);
            await _modelsList.LoadDataAsync();
            // Models created from the list get BrandId prefilled with this brand's Id, and the
            // same is done for engines below.
            _modelsList.Options.RecordDefaultValues.AddOrUpdate("BrandId", Record.Id);

            _enginesList.SetConditions(" BrandId = @Id ", Record);
            await _enginesList.LoadDataAsync();
            _enginesList.Options.RecordDefaultValues.AddOrUpdate("BrandId", Record.Id);
        }

        await base.AfterFormOnLoad();
    }
}
