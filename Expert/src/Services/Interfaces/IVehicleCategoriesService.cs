/*
 * Vehicle category CRUD plus a synchronous GetList without filters, alongside the asynchronous
 * base list query.
 */
using ExpertModels.Vehicle;

namespace Expert.Services.Interfaces;

public interface IVehicleCategoriesService : IBaseCrudService<VehicleCategoryModel>
{
    /// <summary>
    /// Категории
    /// </summary>
    /// <returns></returns>
    List<VehicleCategoryModel> GetList();
}
