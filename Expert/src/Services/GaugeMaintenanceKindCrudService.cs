/*
 * Before every insert and update, overwrites the maintenance kind's laboratory address with the
 * address stored on its gauge, so the two cannot be saved with different values.
 */
using System;
using System.Threading.Tasks;
using Dapper;
using Expert.Services.Interfaces;
using ExpertModels.Laboratory;
using Microsoft.Data.SqlClient;

namespace Expert.Services;

/// <summary>
/// Виды и сроки ТО. Адрес лаборатории берётся у прибора.
/// </summary>
public class GaugeMaintenanceKindCrudService : BaseCrudService<GaugeMaintenanceKindModel>, IBaseCrudService<GaugeMaintenanceKindModel>
{
  public override async Task<int> InsertAsync(GaugeMaintenanceKindModel payload, System.Data.IDbTransaction? transaction = null)
  {
    // The address must be set before the base insert writes the row.
    await FillLaboratoryAddressAsync(payload, transaction);
    return await base.InsertAsync(payload, transaction);
  }

  public override async Task<bool> UpdateAsync(GaugeMaintenanceKindModel payload, System.Data.IDbTransaction? transaction = null)
  {
    await FillLaboratoryAddressAsync(payload, transaction);
    return await base.UpdateAsync(payload, transaction);
  }

  private static async Task FillLaboratoryAddressAsync(GaugeMaintenanceKindModel? payload, System.Data.IDbTransaction? transaction)
  {
    if (payload == null)
    {
      return;
    }

    // Runs on the caller's transaction connection when there is one; otherwise a private
    // connection is opened and disposed right after the query.
    SqlConnection db = new(Program.LocalSettings.ConnectionString);
    if (transaction?.Connection != null)
    {
      db = (SqlConnection)transaction.Connection;
    }

    int? addressId = await db.ExecuteScalarAsync<int?>(
      "select g.LaboratoryAddressId from dbo.gauges g where g.Id = @GaugeId",
      new { payload.GaugeId }, transaction);
    if (transaction?.Connection == null)
    {
      await db.DisposeAsync();
    }

    // ExecuteScalar gives null both when no gauge has that id and when the gauge has no address,
    // and either case stops the save.
    if (addressId == null)
    {
      throw new InvalidOperationException("Оборудование не найдено: не для чего указывать вид ТО.");
    }

    payload.LaboratoryAddressId = addressId.Value;
  }
}
