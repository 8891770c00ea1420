/*
 * Edits a vehicle category through VehicleCategoriesService with two parameter panels for the same
 * source type. The standard panel, with logical name Editable, holds changeable characteristics. A
 * second VehicleCategoryConditionsControl, with logical name Const, is put on the extra tab, which
 * is moved to the front and selected. SetFillParametersAction then gives each control in
 * RecordAdds a fill payload whose parameter view matches its logical name.
 */
using Expert.Controls;
using Expert.ParametersControls;
using Expert.Services;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels.Parameters;
using ExpertModels.Vehicle;

namespace Expert.Forms.Refs;

public class VehicleCategoryRecordForm : BaseRecordForm<VehicleCategoryModel>
{
    public VehicleCategoryRecordForm(BaseRecordFormOptions? parameters = null) : base(new VehicleCategoriesService(), parameters)
    {
    }

    public VehicleCategoryRecordForm(int id, BaseRecordFormOptions? parameters = null) : base(new VehicleCategoriesService(), id, parameters)
    {
    }

    public VehicleCategoryRecordForm(VehicleCategoryModel? record, BaseRecordFormOptions? parameters = null) : base(new VehicleCategoriesService(), record, parameters)
    {
    }

    protected override Task BeforeFormOnLoadAsync()
    {
        Options ??= new BaseRecordFormOptions();
        Options.Title = "Code";
        Options.ParametersOptions ??= new BaseRecordFormParametersOptions();
        Options.ParametersOptions.HasParameters = true;
        Options.ParametersOptions.Editable = Options.Editable;
        Options.ParametersOptions.SourceTypes = [SourceType.СправочникКатегорииТС];
        Options.ParametersOptions.ParametersListControlType = typeof(VehicleCategoryParametersControl);
        Options.ParametersOptions.HeightAdd = UiExts.ZoomToHeight(80, 100, 120);
        Options.ParametersOptions.TabTitle = "Изменяемые характеристики";
        Options.ParametersOptions.LogicalName = "Editable";

        // Uses the same Editable setting as the main panel, and the logical name Const is what
        // SetFillParametersAction checks to pick its view.
        var conditionsParamsControl = new VehicleCategoryConditionsControl(new BaseRecordFormParametersOptions
        {
            Editable = Options.Editable,
            SourceTypes = [SourceType.СправочникКатегорииТС],
            LogicalName = "Const"
        })
        {
            Dock = System.Windows.Forms.DockStyle.Fill
        };

        ParametersTabCtrl.SuspendLayout();
        Add2TabPage.SuspendLayout();
        Add2TabPage.Enabled = true;
        Add2TabPage.PageVisible = true;
        Add2TabPage.Text = "Условно постоянные характеристики";
        Add2TabPage.Controls.Add(conditionsParamsControl);
        // Moving the tab to index 0 and selecting it makes the conditionally constant
        // characteristics the first page shown.
        ParametersTabCtrl.TabPages.Move(0, Add2TabPage);
        ParametersTabCtrl.SelectedTabPage = Add2TabPage;
        Add2TabPage.ResumeLayout();
        ParametersTabCtrl.ResumeLayout();

        // Registering the control in RecordAdds is what lets SetFillParametersAction below reach
        // it.
        RecordAdds.Add(conditionsParamsControl);
        return base.BeforeFormOnLoadAsync();
    }

    protected override void SetFillParametersAction()
    {
        foreach (IRecordFormAddService c in RecordAdds)
        {
            // Only the entry named Const gets the conditionally constant view; every other entry
            // in RecordAdds gets the changeable view.
            var view = c.LogicalName == "Const" ? ParameterView.УсловноПостоянныеХарактеристики : ParameterView.ИзменяемыеХарактеристики;
            c.SetFillParametersAction(() => new ParameterFillListControlFillPayload
            {
                ParameterView = view,
            });
        }

        base.SetFillParametersAction();
    }
}
