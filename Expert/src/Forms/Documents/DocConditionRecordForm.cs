/*
 * Record form for condition documents. Before load, it sets a default date and turns on a
 * parameters panel of type DocConditionsParametersControl. Each record add is then given a fill
 * callback that carries the record's date.
 */
using Expert.ParametersControls;
using Expert.Services;
using Expert.Controls;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels.Documents;
using ExpertModels.Parameters;

namespace Expert.Forms.Documents;

public class DocConditionRecordForm : BaseRecordForm<DocConditionModel>
{
    public DocConditionRecordForm(BaseRecordFormOptions parameters = null)
        : base(new DocConditionsCrudService(), parameters) { }

    public DocConditionRecordForm(int id, BaseRecordFormOptions parameters = null)
        : base(new DocConditionsCrudService(), id, parameters) { }

    public DocConditionRecordForm(DocConditionModel record, BaseRecordFormOptions parameters = null)
        : base(new DocConditionsCrudService(), record, parameters) { }

    protected override Task BeforeFormOnLoadAsync()
    {
        // Both null-coalescing assignments make sure the dictionary exists before a value is
        // written into it.
        Options ??= new BaseRecordFormOptions();
        Options.DefaultValues ??= new Dictionary<string, object>();
        Expert.Utils.Exts.AddOrUpdate(Options.DefaultValues, "Dated", DateTime.Now.Trunc());

        // ParametersOptions is replaced as a whole, so any parameters options passed in by a
        // caller are discarded.
        Options.ParametersOptions = new BaseRecordFormParametersOptions()
        {
            HasParameters = true,
            ParametersListControlType = typeof(DocConditionsParametersControl),
            HeightAdd = Expert.Utils.UiExts.ZoomToHeight(0, 10, 20),
            SourceTypes =
            [
                SourceType.ДокументИзменениеДанныхОкружения
            ]
        };
        return base.BeforeFormOnLoadAsync();
    }

    protected override void SetFillParametersAction()
    {
        foreach (var add in RecordAdds)
        {
            // The lambda reads Record when it is invoked, not now, so the payload carries the date
            // current at fill time, or null if Record is null.
            add.SetFillParametersAction(() => new ParameterFillListControlFillPayload()
            {
                Dated = Record?.Dated
            });
        }

        base.SetFillParametersAction();
    }
}
