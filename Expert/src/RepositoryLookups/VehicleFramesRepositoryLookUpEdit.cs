/*
 * Declares a grid-hosted search lookup editor over VehicleFrameModel. It uses the model's CRUD
 * service from UiExts.
 */
using DevExpress.XtraGrid.Views.Grid;
using Expert.Controls;
using Expert.Utils;
using ExpertModels.Vehicle;

namespace Expert.RepositoryLookups;

public class VehicleFramesRepositoryLookUpEdit : BaseRepositorySearchLookUpEdit<VehicleFrameModel>
{
    /// <summary>
    /// Two names go to Hidden, Code1C and CategoryCode. Every other frame property is left out of
    /// that list.
    /// </summary>
    public VehicleFramesRepositoryLookUpEdit(GridView ownerGridView) : base(ownerGridView, new BaseSearchLookUpEditOptions<VehicleFrameModel>{ CrudService = UiExts.GetCrudService<VehicleFrameModel>(),  
        Hidden = [nameof(VehicleFrameModel.Code1C), nameof(VehicleFrameModel.CategoryCode)]})
    {
    }
}
