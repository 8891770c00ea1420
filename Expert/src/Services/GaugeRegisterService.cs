/*
 * Writes and queries the per-document register rows for gauge states, owners and checks, and holds
 * the checks that run before a document is posted. The write methods replace all rows of one
 * header inside the caller's transaction. The point-in-time lookups pick the latest row with
 * Period on or before a date, break ties by the higher Id, and can ignore one header so that a
 * document being reposted does not see its own movements. The static helpers read reference data,
 * or throw with a user-facing message when a rule fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Expert.Services.Interfaces;
using ExpertModels.Laboratory;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;

namespace Expert.Services;

/// <summary>
/// Движения документов учёта: запись строк регистра, поиск последней записи и проверки перед проведением.
/// </summary>
public class GaugeRegisterService
{
  /// <summary>
  /// These are plain base services, so check rows go through the base insert and not the
  /// GaugeChecksService override that rejects direct inserts.
  /// </summary>
  private readonly BaseCrudService<GaugeStateModel> _statesCrud = new();
  private readonly BaseCrudService<GaugeOwnerModel> _ownersCrud = new();
  private readonly BaseCrudService<GaugesCheckModel> _checksCrud = new();

  /// <summary>
  /// Holds the key of an existing check row with its current lock value, so the row can be updated
  /// in place.
  /// </summary>
  private class CheckKey
  {
    public int Id { get; set; }
    public int? OptimisticLockField { get; set; }
  }

  /// <summary>
  /// Holds the latest placement read from the state view; only the address is used below.
  /// </summary>
  private class PlacementSlice
  {
    public int? LaboratoryAddressId { get; set; }
    public string InstallLocation { get; set; }
  }

  public async Task WriteStatesAsync(SqlConnection db, System.Data.IDbTransaction trn, int headerId, IEnumerable<GaugeStateModel> rows)
  {
    // States and owners are replaced wholesale: every row of the header is deleted, and the new
    // rows are inserted with fresh ids.
    await db.ExecuteAsync("delete from dbo.gauge_states where HeaderId = @headerId", new { headerId }, trn);
    foreach (var row in rows)
    {
      row.HeaderId = headerId;
      await _statesCrud.InsertAsync(row, trn);
    }
  }

  public async Task WriteOwnersAsync(SqlConnection db, System.Data.IDbTransaction trn, int headerId, IEnumerable<GaugeOwnerModel> rows)
  {
    await db.ExecuteAsync("delete from dbo.gauge_owners where HeaderId = @headerId", new { headerId }, trn);
    foreach (var row in rows)
    {
      row.HeaderId = headerId;
      await _ownersCrud.InsertAsync(row, trn);
    }
  }

  public async Task WriteChecksAsync(SqlConnection db, System.Data.IDbTransaction trn, int headerId, IEnumerable<GaugesCheckModel> rows)
  {
    var incoming = rows.ToList();
    // Existing check rows are ordered by Id so that they pair with incoming rows by position.
    var existing = (await db.QueryAsync<CheckKey>(
      @"select Id, OptimisticLockField
                from dbo.gauges_checks
               where HeaderId = @headerId
               order by Id", new { headerId }, trn)).ToList();

    for (var i = 0; i < incoming.Count; i++)
    {
      var row = incoming[i];
      row.HeaderId = headerId;
      // Reusing the row's Id and lock value keeps existing check ids stable. With 3 existing and 2
      // incoming rows, the first two are updated and the third is deleted; with 1 existing and 3
      // incoming rows, one is updated and two are inserted.
      if (i < existing.Count)
      {
        row.Id = existing[i].Id;
        row.OptimisticLockField = existing[i].OptimisticLockField;
        await _checksCrud.UpdateAsync(row, trn);
      }
      else
      {
        // Rows beyond the existing count get new ids from the base insert.
        await _checksCrud.InsertAsync(row, trn);
      }
    }

    if (existing.Count > incoming.Count)
    {
      await db.ExecuteAsync("delete from dbo.gauges_checks where Id in @extra",
        new { extra = existing.Skip(incoming.Count).Select(x => x.Id).ToArray() }, trn);
    }
  }

  /// <summary>
  /// Finds the latest owner movement dated on or before the date, of any kind. isnull(HeaderId, 0)
  /// lets rows without a header pass the exclusion, which a plain comparison with NULL would filter
  /// out.
  /// </summary>
  public async Task<GaugeOwnerModel?> OwnerAtAsync(SqlConnection db, System.Data.IDbTransaction trn, int gaugeId, DateTime dated, int? excludeHeaderId = null)
  {
    return await db.QuerySingleOrDefaultAsync<GaugeOwnerModel>(
      @"select top (1) *
                from dbo.gauge_owners_vw
               where GaugeId = @gaugeId
                 and Period <= @dated
                 and (@excludeHeaderId is null or isnull(HeaderId, 0) <> @excludeHeaderId)
               order by Period desc, Id desc",
      new { gaugeId, dated, excludeHeaderId }, trn);
  }

  /// <summary>
  /// Сбросить адрес лаборатории в карточке прибора и в строке его вида ТО по
  /// последнему движению в регистре состояния, действовавшему на сегодня.
  /// </summary>
  public async Task RefreshGaugeAddressAsync(SqlConnection db, System.Data.IDbTransaction trn, int gaugeId)
  {
    // Only rows that have an address count, and the cut-off is the server's current date, not a
    // document date.
    var slice = await db.QuerySingleOrDefaultAsync<PlacementSlice>(
      @"select top (1) LaboratoryAddressId, InstallLocation
                from dbo.gauge_states_vw
               where GaugeId = @gaugeId
                 and LaboratoryAddressId is not null
                 and Period <= cast(getdate() as date)
               order by Period desc, Id desc", new { gaugeId }, trn);

    var addressId = slice?.LaboratoryAddressId;
    // If no placement with an address exists yet, the gauge card and its maintenance kinds are
    // left unchanged.
    if (addressId == null)
    {
      return;
    }

    // The inequality skips rows that already hold the address; rows whose address is NULL are
    // updated as well.
    await db.ExecuteAsync(
      @"update dbo.gauges
                 set LaboratoryAddressId = @addressId
               where Id = @gaugeId and (LaboratoryAddressId is null or LaboratoryAddressId <> @addressId)",
      new { gaugeId, addressId }, trn);

    // The gauge's maintenance kinds get the same address that GaugeMaintenanceKindCrudService
    // copies from the gauge on save.
    await db.ExecuteAsync(
      @"update dbo.gauge_maintenance_kinds
                 set LaboratoryAddressId = @addressId
               where GaugeId = @gaugeId and (LaboratoryAddressId is null or LaboratoryAddressId <> @addressId)",
      new { gaugeId, addressId }, trn);
  }

  /// <summary>
  /// Отмечен ли вид состояния в справочнике как выбытие прибора (IsRetired).
  /// </summary>
  public static async Task<bool> IsRetiredKindAsync(SqlConnection db, System.Data.IDbTransaction? trn, int stateKindId)
  {
    // A null flag is read as not retired; a missing kind row makes the query return null, which is
    // an error.
    var isRetired = await db.QuerySingleOrDefaultAsync<int?>(
      "select cast(isnull(IsRetired, 0) as int) from dbo.gauge_state_kinds where Id = @stateKindId",
      new { stateKindId }, trn);
    if (isRetired == null)
    {
      throw new Exception($"Вид состояния #{stateKindId} не найден в справочнике.");
    }

    return isRetired.Value != 0;
  }

  /// <summary>
  /// Адрес лаборатории прибора.
  /// </summary>
  public static async Task<int> GaugeAddressAsync(int gaugeId, System.Data.IDbTransaction? trn)
  {
    // Ids that are zero or negative are rejected before any query.
    if (gaugeId <= 0)
    {
      throw new Exception("Сначала выберите оборудование: адрес лаборатории берётся у него.");
    }

    // Borrows the transaction's connection when it is a SqlConnection; otherwise it opens one and
    // disposes it in the finally block.
    var db = trn?.Connection as SqlConnection;
    var own = db == null;
    if (own)
    {
      db = new(Program.LocalSettings.ConnectionString);
    }

    try
    {
      int? addressId = await db!.ExecuteScalarAsync<int?>(
        "select LaboratoryAddressId from dbo.gauges where Id = @gaugeId", new { gaugeId }, trn);
      // Null covers both a missing gauge and a gauge with no address, and both are reported with
      // the same message.
      return addressId ?? throw new Exception($"Оборудование #{gaugeId} не найдено.");
    }
    finally
    {
      if (own)
      {
        await db!.DisposeAsync();
      }
    }
  }

  /// <summary>
  /// Вид владения: имя берётся для сообщений об ошибке, флаг срочности — для проверки.
  /// </summary>
  public class OwnershipKind
  {
    public string Name { get; set; }
    public bool IsTemporary { get; set; }
  }

  /// <summary>
  /// Handles the connection the same way as GaugeAddressAsync; the kind it returns feeds
  /// RequireReturnDate.
  /// </summary>
  public static async Task<OwnershipKind> OwnershipKindAsync(int ownershipTypeId, System.Data.IDbTransaction? trn)
  {
    if (ownershipTypeId <= 0)
    {
      throw new Exception("Не выбран вид владения: от него зависит срочность передачи.");
    }

    var db = trn?.Connection as SqlConnection;
    var own = db == null;
    if (own)
    {
      db = new(Program.LocalSettings.ConnectionString);
    }

    try
    {
      var kind = await db!.QuerySingleOrDefaultAsync<OwnershipKind>(
        "select [Name], IsTemporary from dbo.ownership_types where Id = @ownershipTypeId",
        new { ownershipTypeId }, trn);
      return kind ?? throw new Exception($"Вид владения #{ownershipTypeId} не найден в справочнике.");
    }
    finally
    {
      if (own)
      {
        await db!.DisposeAsync();
      }
    }
  }

  /// <summary>
  /// Срочный вид владения требует дату возврата позже даты документа,
  /// бессрочный — не допускает её.
  /// </summary>
  public static void RequireReturnDate(OwnershipKind kind, DateTime? returnDate, DateTime dated)
  {
    if (kind.IsTemporary)
    {
      if (returnDate == null)
      {
        throw new Exception($"Вид владения «{kind.Name}» срочный. Укажите дату возврата.");
      }

      // Only calendar dates are compared, whatever the times: for a document dated 10.03, a return
      // on 10.03 fails and a return on 11.03 passes.
      if (returnDate.Value.Date <= dated.Date)
      {
        throw new Exception("Дата возврата должна быть позже даты документа.");
      }
    }
    else if (returnDate != null)
    {
      throw new Exception($"Вид владения «{kind.Name}» бессрочный, дата возврата не нужна. "
        + "Очистите её либо выберите срочный вид владения.");
    }
  }

  /// <summary>
  /// Последняя бессрочная передача на дату.
  /// </summary>
  public async Task<GaugeOwnerModel?> PermanentOwnerAtAsync(SqlConnection db, System.Data.IDbTransaction trn, int gaugeId, DateTime dated, int? excludeHeaderId = null)
  {
    // Works like OwnerAtAsync but looks only at permanent transfers, so a later temporary transfer
    // does not hide the standing owner.
    return await db.QuerySingleOrDefaultAsync<GaugeOwnerModel>(
      @"select top (1) *
                from dbo.gauge_owners_vw
               where GaugeId = @gaugeId
                 and Period <= @dated
                 and IsTemporary = 0
                 and (@excludeHeaderId is null or isnull(HeaderId, 0) <> @excludeHeaderId)
               order by Period desc, Id desc",
      new { gaugeId, dated, excludeHeaderId }, trn);
  }

  /// <summary>
  /// Действующая на эту дату срочная передача, вышедшая последней.
  /// </summary>
  public async Task<GaugeOwnerModel?> ActiveTemporaryAsync(SqlConnection db, System.Data.IDbTransaction trn, int gaugeId, DateTime dated, int? excludeHeaderId = null)
  {
    // ReturnDate is exclusive: a temporary transfer that returns on the given date is no longer
    // active on that date.
    return await db.QuerySingleOrDefaultAsync<GaugeOwnerModel>(
      @"select top (1) *
                from dbo.gauge_owners_vw
               where GaugeId = @gaugeId
                 and IsTemporary = 1
                 and Period <= @dated
                 and ReturnDate > @dated
                 and (@excludeHeaderId is null or isnull(HeaderId, 0) <> @excludeHeaderId)
               order by Period desc, Id desc",
      new { gaugeId, dated, excludeHeaderId }, trn);
  }

  /// <summary>
  /// Finds the latest state movement on or before the date, with the same exclusion and
  /// tie-breaking as the owner lookups.
  /// </summary>
  public async Task<GaugeStateModel?> StateAtAsync(SqlConnection db, System.Data.IDbTransaction trn, int gaugeId, DateTime dated, int? excludeHeaderId = null)
  {
    return await db.QuerySingleOrDefaultAsync<GaugeStateModel>(
      @"select top (1) *
                from dbo.gauge_states_vw
               where GaugeId = @gaugeId
                 and Period <= @dated
                 and (@excludeHeaderId is null or isnull(HeaderId, 0) <> @excludeHeaderId)
               order by Period desc, Id desc",
      new { gaugeId, dated, excludeHeaderId }, trn);
  }

  /// <summary>
  /// Один прибор — одно адресное размещение на дату. Поиск — по календарной дате.
  /// </summary>
  public static async Task RequireSingleAddressAsync(SqlConnection db, System.Data.IDbTransaction? transaction, int gaugeId, string gaugeName, DateTime dated, int laboratoryAddressId, int? excludeHeaderId = null)
  {
    // Reads the table directly and matches rows whose Period equals the date part of dated. A row
    // at the same address that day is allowed; only a different address fails.
    var otherAddress = await db.QuerySingleOrDefaultAsync<string>(
      @"select top (1) l.[Name]
                from dbo.gauge_states s
                     inner join dbo.laboratories_address_vw l on l.Id = s.LaboratoryAddressId
               where s.GaugeId = @gaugeId
                 and s.Period = cast(@dated as date)
                 and s.LaboratoryAddressId <> @laboratoryAddressId
                 and (@excludeHeaderId is null or isnull(s.HeaderId, 0) <> @excludeHeaderId)
               order by s.Id desc",
      new { gaugeId, dated, laboratoryAddressId, excludeHeaderId }, transaction);

    // Only the newest conflicting row by Id supplies the address named in the message.
    if (otherAddress != null)
    {
      throw new Exception("Оборудование «" + gaugeName + "» уже размещено " + dated.ToString("dd.MM.yyyy")
        + " по адресу «" + otherAddress + "». Один прибор не может стоять на двух адресах одним числом: "
        + "измените дату документа или отмените прежнее движение.");
    }
  }

  /// <summary>
  /// Прибор должен быть принят на учёт: в регистре состояния есть хотя бы одна его строка.
  /// </summary>
  public static async Task RequirePlacementAsync(SqlConnection db, System.Data.IDbTransaction transaction, int gaugeId, string gaugeName)
  {
    // Any state row counts, regardless of its date or header.
    var count = await db.ExecuteScalarAsync<int>(
      "select count(*) from dbo.gauge_states where GaugeId = @gaugeId", new { gaugeId }, transaction);
    if (count == 0)
    {
      throw new Exception("Оборудование «" + gaugeName + "» не принято на учёт. Оформите приём оборудования.");
    }
  }
}
