/*
 * Edits a TemplateModel through TemplatesService and lists templates in a flat grid. The record
 * form sets new records to start today and be active, and allows eleven template file types. It
 * binds Categories and Configs to checked combo boxes and filters the laboratory address lookup by
 * the selected laboratory. The list form turns off master-detail rows before its columns are
 * built.
 */
#region

using Expert.Controls;
using Expert.Controls.CheckedComboBox;
using Expert.Services;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Laboratory;

#endregion

namespace Expert.Forms.Refs;

public class TemplateRecordForm : BaseRecordForm<TemplateModel>
{
    private readonly VehicleCategoriesCheckedComboBoxEdit _vehicleCategories = new();
    private readonly VehicleConfigTypesCheckedComboBoxEdit _vehicleConfigTypes = new();

    public TemplateRecordForm(BaseRecordFormOptions? parameters = null) : base(new TemplatesService(), parameters) { }

    public TemplateRecordForm(int id, BaseRecordFormOptions? parameters = null) : base(new TemplatesService(), id,
        parameters) { }

    public TemplateRecordForm(TemplateModel record, BaseRecordFormOptions? parameters = null) :
        base(new TemplatesService(), record, parameters) { }

    protected override Task BeforeFormOnLoadAsync()
    {
        Options ??= new BaseRecordFormOptions();
        Options.DefaultValues ??= new Dictionary<string, object>();
        // AddOrUpdate overrides any Start or IsActive defaults the caller passed in.
        Options.DefaultValues.AddOrUpdate(key: nameof(TemplateModel.Start), value: DateTime.Now.Trunc());
        Options.DefaultValues.AddOrUpdate(nameof(TemplateModel.IsActive), true);

        // The default type ШаблонДокумента is also in the allowed list. Any FilesParameters passed
        // in are replaced.
        Options.FilesParameters = new BaseRecordFormFilesParameters
        {
            HasFiles = true, DefaultFileType = FileType.ШаблонДокумента,
            AvailableFileTypeNames =
            [
                FileType.ШаблонЗаявка, FileType.ШаблонРешение, FileType.ШаблонЛистОсмотра,
                FileType.ШаблонТО, FileType.ШаблонСБКТС, FileType.ШаблонОпись, FileType.ШаблонПИ, FileType.ШаблонПТЭ,
                FileType.ШаблонЧекЛист, FileType.ШаблонКУТС, FileType.ШаблонДокумента
            ]
        };

        return base.BeforeFormOnLoadAsync();
    }

    protected override Task AfterFormOnLoad()
    {
        var laboratoryCtrl = DataLayout.GetLookup<LaboratoryModel>("LaboratoryId");
        var addressCtrl = DataLayout.GetLookup<LaboratoryAddressModel>("LaboratoryAddressId");
        // Both lookups load their rows when their popup opens rather than when the form loads.
        laboratoryCtrl.Options.LoadDataOnPopup = true;
        addressCtrl.Options.LoadDataOnPopup = true;
        // The always-false condition keeps the address list empty for a new record. The filter is
        // set in advance only when the record has a positive Id, and it uses that record's
        // LaboratoryId.
        addressCtrl.Options.QueryConditions = " 1=0 ";
        if (Record is { Id: > 0 })
        {
            addressCtrl.Options.QueryConditions = " LaboratoryId = @LaboratoryId ";
            addressCtrl.Options.QueryParameters.AddOrUpdate(nameof(Record.LaboratoryId), Record.LaboratoryId);
        }

        // The address list is reloaded for the new laboratory, and the chosen address is cleared.
        laboratoryCtrl.EditValueChanged += async (sender, _) =>
        {
            // The selection is cleared before the reload starts, so the editor does not keep an
            // address from the old laboratory while the list loads.
            if (sender is not BaseSearchLookUpEdit<LaboratoryModel> laboratorySender) return;
            addressCtrl.Options.QueryConditions = " LaboratoryId = @LaboratoryId ";
            addressCtrl.Options.QueryParameters.AddOrUpdate(nameof(Record.LaboratoryId), laboratorySender.EditValue);
            addressCtrl.EditValue = null;
            await addressCtrl.LoadDataAsync();
        };

        return base.AfterFormOnLoad();
    }

    protected override void SetDataLayout()
    {
        Options ??= new BaseRecordFormOptions();
        Options.CustomControls ??= new Dictionary<string, BaseRecordFormControl>();
        // Removing before adding keeps one entry per key even when the options already contain
        // Categories or Configs.
        Options.CustomControls.Remove("Categories");
        Options.CustomControls.Add("Categories",
            new BaseRecordFormControl { PropertyName = "EditValue", Control = _vehicleCategories });
        Options.CustomControls.Remove("Configs");
        Options.CustomControls.Add("Configs",
            new BaseRecordFormControl { PropertyName = "EditValue", Control = _vehicleConfigTypes });
        base.SetDataLayout();
    }
}

/// <summary>
/// Lists TemplateModel rows through BaseListForm; the parameterless constructor passes no options.
/// </summary>
public class TemplatesListForm : BaseListForm<TemplateModel>
{
    public TemplatesListForm(BaseListFormOptions<TemplateModel> options) : base(options) { }
    public TemplatesListForm() { }

    protected override void SetColumns()
    {
        // Master-detail mode is switched off and every detail level is cleared before
        // base.SetColumns, so rows cannot be expanded and no detail tabs appear.
        GridVw.OptionsDetail.EnableMasterViewMode = false;
        GridVw.OptionsDetail.AllowExpandEmptyDetails = false;
        GridVw.OptionsDetail.ShowDetailTabs = false;
        GridCtrl.LevelTree.Nodes.Clear();
        base.SetColumns();
    }
}
