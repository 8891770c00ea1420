/*
 * Declares a grid-hosted search lookup editor over VehicleBrandModel. It is built from the model's
 * CRUD service and passes Code1C as its only Hidden name.
 */
using DevExpress.XtraGrid.Views.Grid;
using Expert.Controls;
using Expert.Utils;
using ExpertModels.Vehicle;

namespace Expert.RepositoryLookups;

public class VehicleBrandsRepositoryLookUpEdit : BaseRepositorySearchLookUpEdit<VehicleBrandModel>
{
    /// <summary>
    /// Both options are built inline and passed to the base constructor.
    /// </summary>
    public VehicleBrandsRepositoryLookUpEdit(GridView ownerGridView) : base(ownerGridView, new BaseSearchLookUpEditOptions<VehicleBrandModel>{ CrudService = UiExts.GetCrudService<VehicleBrandModel>(), Hidden = [nameof(VehicleBrandModel.Code1C)]})
    {
    }
}
