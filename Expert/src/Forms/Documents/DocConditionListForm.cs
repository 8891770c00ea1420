/*
 * Lists condition documents through DocConditionsCrudService, newest Dated first with ties broken
 * by descending Id, and filters them by period on Dated.
 */
using Expert.Controls;
using ExpertModels.Documents;
using Expert.Services;

namespace Expert.Forms.Documents;

public class DocConditionListForm : BaseListForm<DocConditionModel>
{
    public DocConditionListForm() : base(new()
    {
        CrudService = new DocConditionsCrudService(),
        Sort = new()
        {
            {nameof(DocConditionModel.Dated), DevExpress.Data.ColumnSortOrder.Descending},
            {"Id", DevExpress.Data.ColumnSortOrder.Descending}
        },
        PeriodProperty = nameof(DocConditionModel.Dated)
    }) { }
}
