/*
 * Declares a grid-hosted search lookup editor over VehicleModelModel. It takes the model's CRUD
 * service and passes Code1C as Hidden.
 */
using DevExpress.XtraGrid.Views.Grid;
using Expert.Controls;
using Expert.Utils;
using ExpertModels.Vehicle;

namespace Expert.RepositoryLookups;

public class VehicleModelsRepositoryLookUpEdit : BaseRepositorySearchLookUpEdit<VehicleModelModel>
{
    /// <summary>
    /// Apart from the model type, the configuration matches the brand lookup editor.
    /// </summary>
    public VehicleModelsRepositoryLookUpEdit(GridView ownerGridView) : base(ownerGridView, new BaseSearchLookUpEditOptions<VehicleModelModel>{ CrudService = UiExts.GetCrudService<VehicleModelModel>(), Hidden = [nameof(VehicleModelModel.Code1C)]})
    {
    }
}
