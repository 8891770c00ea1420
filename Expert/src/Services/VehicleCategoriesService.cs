/*
 * Adds a plain synchronous read of every vehicle category to the inherited CRUD service.
 */
using Dapper;
using Expert.Services.Interfaces;
using ExpertModels.Vehicle;
using Microsoft.Data.SqlClient;

namespace Expert.Services;

public class VehicleCategoriesService : BaseCrudService<VehicleCategoryModel>, IVehicleCategoriesService
{
    /// <summary>
    /// Opens its own connection from Program.LocalSettings and takes no transaction. It reads every
    /// row of TableViewName, ordered by Code ascending.
    /// </summary>
    public List<VehicleCategoryModel> GetList()
    {
        using var db = new SqlConnection(Program.LocalSettings.ConnectionString);
        var sql = $"select * from {TableViewName} order by {nameof(VehicleCategoryModel.Code)} asc";
        var records = db.Query<VehicleCategoryModel>(sql).ToList();
        return records;
    }
}
