/*
 * Reads gauge applicability rows and fills their display name for vehicle configuration types from
 * the comma-separated id list in ConfigTypes. It also sets a row's start date and writes a log
 * entry for it. Both read overrides leave ConfigTypesName untouched when ConfigTypes is empty or
 * whitespace.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Laboratory;
using ExpertModels.Vehicle;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;

namespace Expert.Services;

public class GaugeApplicableService : BaseCrudService<GaugeApplicableModel>, IGaugeApplicableService
{
  /// <summary>
  /// Both read methods take configuration type names from this service.
  /// </summary>
  private readonly IBaseCrudService<VehicleConfigTypeModel> _configTypesService = UiExts.GetCrudService<VehicleConfigTypeModel>();

  public override async Task<GaugeApplicableModel> GetAsync(int id, IDbTransaction? transaction = null)
  {
    var data = await base.GetAsync(id, transaction);

    if (data != null && !string.IsNullOrWhiteSpace(data.ConfigTypes))
    {
      // Entries are trimmed and any that are not integers are dropped, so "3, x,,5" gives ids 3
      // and 5.
      var ids = data.ConfigTypes.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray()
        .Where(v => int.TryParse(v, out _))
        .Select(v => int.Parse(v))
        .ToArray();
      // One query fetches only the listed types, and an id with no matching row adds no name.
      var configTypes = await _configTypesService.GetListAsync($" {nameof(VehicleConfigTypeModel.Id)} in @ids ", new { ids });
      data.ConfigTypesName = string.Join(", ", configTypes.Select(s => s.Name));
    }

    return data;
  }

  public override async Task<List<GaugeApplicableModel>> GetListAsync(string? conditions = null, object? parameters = null,
    IDbTransaction? transaction = null,
    string? orderBy = null,
    bool useView = true, int? page = null, int? rows = null)
  {
    var data = await base.GetListAsync(conditions, parameters, transaction, orderBy, useView, page, rows);

    if (data != null && data.Count > 0)
    {
      // All configuration types are loaded once for the whole page, not once per row, and are then
      // matched in memory.
      var configTypes = await _configTypesService.GetListAsync();
      foreach (var item in data)
      {
        if (!string.IsNullOrWhiteSpace(item.ConfigTypes))
        {
          List<string> types = new();
          // Names follow the order of the stored list, so "5,3" gives the name of 5 first; ids
          // that are unknown or not numeric are skipped.
          var values = item.ConfigTypes.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();
          foreach (var v in values)
          {
            if (int.TryParse(v, out int configTypeId))
            {
              var configType = configTypes.FirstOrDefault(f => f.Id == configTypeId);
              if (configType != null)
              {
                types.Add(configType.Name);
              }
            }
          }

          item.ConfigTypesName = string.Join(", ", types);
        }
      }
    }

    return data;
  }

  /// <summary>
  /// Установить дату начала действия записи и записать это в журнал
  /// </summary>
  /// <param name="id"></param>
  /// <param name="startDate"></param>
  /// <param name="transaction"></param>
  /// <returns></returns>
  public async Task<bool> SetStartDateAsync(int id, DateTime startDate, IDbTransaction? transaction = null)
  {
    // Uses the transaction's connection when there is one; otherwise it opens its own connection
    // and disposes it at the end.
    SqlConnection db = new(Program.LocalSettings.ConnectionString);
    if (transaction?.Connection != null)
    {
      db = (SqlConnection)transaction.Connection;
    }

    var count = await db.ExecuteAsync($"UPDATE {TableName} SET {nameof(GaugeApplicableModel.DateBegin)} = @{nameof(startDate)} WHERE Id = @{nameof(id)}",
      new { id, startDate }, transaction);

    bool result = count > 0;
    // The log entry is written on a separate task that is not awaited, through its own service and
    // outside the caller's transaction. It is queued whether or not a row changed, and its errors
    // only reach the application log.
    _ = Task.Run(async () =>
    {
      try
      {
        LogsCrudService logsService = new();
        await logsService.InsertAsync(new()
        {
          Operation = LogOperationType.Изменение,
          Source = TableName,
          SourceId = id,
          Data = JsonConvert.SerializeObject(startDate)
        });
      }
      catch (System.Exception ex)
      {
        Program.Log.Error(ex);
      }
    });

    if (transaction?.Connection == null)
    {
      await db.DisposeAsync();
    }

    return result;
  }
}
