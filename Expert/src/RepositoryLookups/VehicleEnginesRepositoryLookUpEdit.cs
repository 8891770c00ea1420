/*
 * Declares a grid-hosted search lookup editor over VehicleEngineModel. It passes Code1C as Hidden
 * and also supplies a Sort option.
 */
using DevExpress.Data;
using DevExpress.XtraGrid.Views.Grid;
using Expert.Controls;
using Expert.Utils;
using ExpertModels.Vehicle;

namespace Expert.RepositoryLookups;

public class VehicleEnginesRepositoryLookUpEdit : BaseRepositorySearchLookUpEdit<VehicleEngineModel>
{
    /// <summary>
    /// Sort maps BrandName and Name to ascending order. Both keys use nameof, so they stay bound to
    /// real model properties.
    /// </summary>
    public VehicleEnginesRepositoryLookUpEdit(GridView ownerGridView) : base(ownerGridView, new BaseSearchLookUpEditOptions<VehicleEngineModel>{ CrudService = UiExts.GetCrudService<VehicleEngineModel>(), Hidden = [nameof(VehicleEngineModel.Code1C)],
        Sort = new Dictionary<string, ColumnSortOrder>
        {
            [nameof(VehicleEngineModel.BrandName)] = ColumnSortOrder.Ascending,
            [nameof(VehicleEngineModel.Name)] = ColumnSortOrder.Ascending
        }})
    {
    }
}
