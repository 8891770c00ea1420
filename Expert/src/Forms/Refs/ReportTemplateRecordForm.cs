/*
 * Edits a ReportTemplateModel through ReportTemplatesService. File attachments are limited to a
 * fixed set of blank file types, and a new record defaults to starting today and being active.
 * After load, the laboratory address lookup is filtered by the chosen laboratory and refreshed
 * whenever the laboratory changes.
 */
#region

using Expert.Controls;
using Expert.Services;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Laboratory;

#endregion

namespace Expert.Forms.Refs;

public class ReportTemplateRecordForm : BaseRecordForm<ReportTemplateModel>
{
    /// <summary>
    /// Shared by all instances. Its first entry is also used as the default file type, and the
    /// array is copied into a HashSet for the allowed types.
    /// </summary>
    private static readonly FileType[] BlankTypes =
    [
        FileType.БланкКарточкиОборудования,
        FileType.БланкФормы2,
        FileType.БланкФормы3,
        FileType.БланкФормы4,
        FileType.БланкГрафикаПоверок,
        FileType.БланкЖурналаТо,
        FileType.БланкЖурналаДвижения,
        FileType.БланкЖурналаСреды,
        FileType.БланкЖурналаЭлектросети,
        FileType.БланкБирок,
        FileType.БланкГрафикаАттестации,
        FileType.БланкГрафикаТо
    ];

    public ReportTemplateRecordForm(BaseRecordFormOptions? parameters = null) :
        base(new ReportTemplatesService(), parameters)
    {
    }

    public ReportTemplateRecordForm(int id, BaseRecordFormOptions? parameters = null) :
        base(new ReportTemplatesService(), id, parameters)
    {
    }

    public ReportTemplateRecordForm(ReportTemplateModel record, BaseRecordFormOptions? parameters = null) :
        base(new ReportTemplatesService(), record, parameters)
    {
    }

    protected override Task BeforeFormOnLoadAsync()
    {
        Options ??= new BaseRecordFormOptions();
        Options.DefaultValues ??= new Dictionary<string, object>();

        // AddOrUpdate overwrites any Start or IsActive default the caller passed in; Trunc is
        // applied to the current time.
        Options.DefaultValues.AddOrUpdate(key: nameof(ReportTemplateModel.Start), value: DateTime.Now.Trunc());
        Options.DefaultValues.AddOrUpdate(nameof(ReportTemplateModel.IsActive), true);

        // FilesParameters is replaced outright, so file settings from passed-in options are not
        // kept.
        Options.FilesParameters = new BaseRecordFormFilesParameters
        {
            HasFiles = true, DefaultFileType = FileType.БланкКарточкиОборудования,
            AvailableFileTypeNames = new HashSet<FileType>(BlankTypes)
        };

        return base.BeforeFormOnLoadAsync();
    }

    protected override Task AfterFormOnLoad()
    {
        var laboratoryCtrl = DataLayout.GetLookup<LaboratoryModel>("LaboratoryId");
        var addressCtrl = DataLayout.GetLookup<LaboratoryAddressModel>("LaboratoryAddressId");
        addressCtrl.Options.LoadDataOnPopup = true;
        // The always-false condition keeps the address list empty until a laboratory is known.
        addressCtrl.Options.QueryConditions = " 1=0 ";
        // Only a record with a positive LaboratoryId gets its addresses pre-filtered; with
        // LaboratoryId 0 the list stays empty.
        if (Record is { LaboratoryId: > 0 })
        {
            addressCtrl.Options.QueryConditions = " LaboratoryId = @LaboratoryId ";
            addressCtrl.Options.QueryParameters.AddOrUpdate(nameof(Record.LaboratoryId), Record.LaboratoryId);
        }

        // On a laboratory change, the query parameter is set to the new laboratory and the list is
        // reloaded. Only after that is the selected address cleared, since it may belong to the
        // old laboratory.
        laboratoryCtrl.EditValueChanged += async (sender, _) =>
        {
            if (sender is not BaseSearchLookUpEdit<LaboratoryModel> laboratorySender) return;
            addressCtrl.Options.QueryConditions = " LaboratoryId = @LaboratoryId ";
            addressCtrl.Options.QueryParameters.AddOrUpdate(nameof(Record.LaboratoryId), laboratorySender.EditValue);
            await addressCtrl.LoadDataAsync();
            addressCtrl.EditValue = null;
        };
        return base.AfterFormOnLoad();
    }
}
