/*
 * Vehicle configuration type CRUD plus a synchronous, unfiltered GetList besides the base
 * asynchronous query.
 */
using ExpertModels.Vehicle;

namespace Expert.Services.Interfaces;

public interface IVehicleConfigTypesService : IBaseCrudService<VehicleConfigTypeModel>
{
    /// <summary>
    /// Получить список 
    /// </summary>
    List<VehicleConfigTypeModel> GetList();
}
