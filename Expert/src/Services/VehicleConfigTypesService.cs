/*
 * Adds a plain synchronous read of every vehicle configuration type to the inherited CRUD service.
 */
using Dapper;
using Expert.Services.Interfaces;
using ExpertModels.Vehicle;
using Microsoft.Data.SqlClient;

namespace Expert.Services;

public class VehicleConfigTypesService : BaseCrudService<VehicleConfigTypeModel>, IVehicleConfigTypesService
{
    /// <summary>
    /// Uses its own connection and no transaction. It returns every row of TableViewName, ordered
    /// by Name ascending.
    /// </summary>
    public List<VehicleConfigTypeModel> GetList()
    {
        using var db = new SqlConnection(Program.LocalSettings.ConnectionString);
        var sql = $"select * from {TableViewName} order by {nameof(VehicleConfigTypeModel.Name)} asc";
        var records = db.Query<VehicleConfigTypeModel>(sql).ToList();
        return records;
    }
}
