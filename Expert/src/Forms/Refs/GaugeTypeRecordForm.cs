/*
 * Edit form for a gauge type record. Before loading, it attaches two detail lists, each linked by
 * the GaugeTypeId column and sorted by its Sort field. It then continues with the base form's
 * load.
 */
using DevExpress.Data;
using Expert.Controls;
using Expert.Utils;
using ExpertModels.Laboratory;

namespace Expert.Forms.Refs;

public class GaugeTypeRecordForm : BaseMasterDetailRecordForm<GaugeTypeModel>
{
    public GaugeTypeRecordForm(BaseRecordFormOptions? parameters = null) : base(UiExts.GetCrudService<GaugeTypeModel>(), parameters)
    {
    }

    public GaugeTypeRecordForm(int id, BaseRecordFormOptions? parameters = null) : base(UiExts.GetCrudService<GaugeTypeModel>(), id, parameters)
    {
    }

    public GaugeTypeRecordForm(GaugeTypeModel record, BaseRecordFormOptions? parameters = null) : base(UiExts.GetCrudService<GaugeTypeModel>(), record, parameters)
    {
    }

    protected override Task BeforeFormOnLoadAsync()
    {
        this.RegisterDetail<GaugeRangeModel>("Диапазоны измерений", "GaugeTypeId", true,
            o =>
            {
                // Rows are shown in ascending Sort order instead of the order the query returns
                // them.
                o.Sort.Add("Sort", ColumnSortOrder.Ascending);
            });
        this.RegisterDetail<GaugeConditionModel>("Условия хранения и эксплуатации", "GaugeTypeId", true,
            o =>
            {
                o.Sort.Add("Sort", ColumnSortOrder.Ascending);
            });

        return base.BeforeFormOnLoadAsync();
    }
}
