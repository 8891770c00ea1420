/*
 * Edits a vehicle engine through VehicleEnginesService. Before the base load runs, it enables the
 * parameters panel for engine parameters, shown with VehicleEngineParametersControl. The panel
 * follows the form's Editable option, and its extra height comes from UiExts.ZoomToHeight with 80,
 * 100 and 120.
 */
using Expert.Controls;
using Expert.ParametersControls;
using Expert.Services;
using Expert.Utils;
using ExpertModels.Parameters;
using ExpertModels.Vehicle;

namespace Expert.Forms.Refs;

public class VehicleEngineRecordForm : BaseRecordForm<VehicleEngineModel>
{
    public VehicleEngineRecordForm(BaseRecordFormOptions? parameters = null) : base(new VehicleEnginesService(), parameters)
    {
    }

    public VehicleEngineRecordForm(int id, BaseRecordFormOptions? parameters = null) : base(new VehicleEnginesService(), id, parameters)
    {
    }

    public VehicleEngineRecordForm(VehicleEngineModel? record, BaseRecordFormOptions? parameters = null) : base(new VehicleEnginesService(), record, parameters)
    {
    }

    protected override Task BeforeFormOnLoadAsync()
    {
        // Options is created when none was passed, so the settings below always have an object to
        // write to.
        Options ??= new BaseRecordFormOptions();
        Options.ParametersOptions ??= new BaseRecordFormParametersOptions();
        Options.ParametersOptions.HasParameters = true;
        Options.ParametersOptions.Editable = Options.Editable;
        Options.ParametersOptions.SourceTypes = [SourceType.СправочникДвигатели];
        Options.ParametersOptions.ParametersListControlType = typeof(VehicleEngineParametersControl);
        Options.ParametersOptions.HeightAdd = UiExts.ZoomToHeight(80, 100, 120);
        return base.BeforeFormOnLoadAsync();
    }
}
