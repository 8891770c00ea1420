/*
 * Stores mapping-measure records through the base CRUD service and checks them before each insert
 * or update. Each record keeps its claim types, transmissions, vehicle config types and categories
 * as comma-separated id strings. Read methods turn these ids into readable name fields. Claim
 * types and transmissions are looked up in enum lists built once in the constructor, and config
 * types and categories come from two lookup CRUD services. SetStartDateAsync changes one column
 * directly with Dapper and writes an audit log entry in the background.
 */
using Dapper;
using Expert.Models;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Documents;
using ExpertModels.Fgis.Mapping;
using ExpertModels.Parameters;
using ExpertModels.Vehicle;
using Newtonsoft.Json;

namespace Expert.Services;

public class MappingMeasuresService : BaseCrudService<MappingMeasureModel>, IMappingMeasureService
{
    private readonly Services.Interfaces.IBaseCrudService<VehicleConfigTypeModel> _configTypesService;
    private readonly Services.Interfaces.IBaseCrudService<VehicleCategoryModel> _categoriesService;

    /// <summary>
    /// Builds both enum lookup lists once per service instance. Each entry's Id is the numeric enum
    /// value, its Code is the same number as text and its Name is the display name, so the
    /// GetXNames helpers can match stored ids by number.
    /// </summary>
    public MappingMeasuresService()
    {
        _configTypesService = UiExts.GetCrudService<VehicleConfigTypeModel>();
        _categoriesService = UiExts.GetCrudService<VehicleCategoryModel>();
        
        _claimTypes = Enum.GetValues(typeof(ClaimType)).Cast<ClaimType>().Select(e => new CodeNameModel()
        {
            Id = Convert.ToInt32(e),
            Code = Convert.ToInt32(e).ToString(),
            Name = e.GetDisplayName()
        }).ToList();
        
        _transmissionTypes = Enum.GetValues(typeof(TransmissionType)).Cast<TransmissionType>().Select(e => new CodeNameModel()
        {
            Id = Convert.ToInt32(e),
            Code = Convert.ToInt32(e).ToString(),
            Name = e.GetDisplayName()
        }).ToList();
    }

    private readonly List<CodeNameModel> _claimTypes;
    /// <summary>
    /// Turns stored ids into names by filtering the enum list, not by walking the input. The result
    /// therefore follows enum-value order, and repeated ids collapse: "3, 1, 1" gives the name of
    /// 1, then the name of 3, joined by "," with no space. Each trimmed entry goes through
    /// Convert.ToInt32, so an entry that isn't a number throws FormatException. Ids with no enum
    /// member are left out.
    /// </summary>
    private string GetClaimTypeNames(string? claimTypes)
    {
        if (string.IsNullOrWhiteSpace(claimTypes))
            return string.Empty;

        var arr = claimTypes.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();
        return string.Join(',', _claimTypes.Where(w => arr.Any(a => Convert.ToInt32(a) == w.Id)).Select(s => s.Name));
    }

    private readonly List<CodeNameModel> _transmissionTypes;
    /// <summary>
    /// Works like GetClaimTypeNames, but over the transmission enum list, with the same ordering,
    /// duplicate and parse behaviour.
    /// </summary>
    private string GetTransmissionTypes(string? transmissionTypes)
    {
        if (string.IsNullOrWhiteSpace(transmissionTypes))
            return string.Empty;
        
        var arr = transmissionTypes.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();
        return string.Join(',', _transmissionTypes.Where(w => arr.Any(a => Convert.ToInt32(a) == w.Id)).Select(s => s.Name));
    }

    /// <summary>
    /// Normalises an id string for an SQL IN list. Entries are trimmed and non-integer entries are
    /// dropped, unlike the name helpers, which throw on them. For example, " 3, x ,5" becomes
    /// "3,5".
    /// </summary>
    private static string GetIdList(string ids)
    {
        return string.Join(",", ids.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray()
            .Select(s => int.TryParse(s, out var id) ? (int?)id : null)
            .Where(w => w.HasValue));
    }

    /// <summary>
    /// For each of the three pairs (norm doc, methodology, measure), the record needs either its
    /// custom flag set with non-blank text, or the flag cleared and an FGIS id given. The first
    /// missing item throws, and because this runs before the base call, nothing is written.
    /// </summary>
    private void Check(MappingMeasureModel? payload)
    {
        if (payload == null) return;
        
        if (payload.HasCustomNormDoc && string.IsNullOrWhiteSpace(payload.CustomNormDoc))
            throw new Exception("Не указан `Отсутствующий метод`");
        if (!payload.HasCustomNormDoc)
        {
            if(!payload.FgisNormDocId.HasValue) throw new Exception("Не указан `ФГИС Метод`");
        }
        if (payload.HasCustomMethodik && string.IsNullOrWhiteSpace(payload.CustomMethodik))
            throw new Exception("Не указан `Отсутствующая методика`");
        if (!payload.HasCustomMethodik)
        {
            if(!payload.FgisMethodikId.HasValue) throw new Exception("Не указан `ФГИС Методика`");
        }
        if (payload.HasCustomMeasure && string.IsNullOrWhiteSpace(payload.CustomMeasure))
            throw new Exception("Не указан `Отсутствующий показатель`");
        if (!payload.HasCustomMeasure)
        {
            if(!payload.FgisMeasureId.HasValue) throw new Exception("Не указан `ФГИС Показатель`");
        }
    }

    public override Task<int> InsertAsync(MappingMeasureModel? payload, System.Data.IDbTransaction? transaction = null)
    {
        Check(payload);
        return base.InsertAsync(payload, transaction);
    }

    public override Task<bool> UpdateAsync(MappingMeasureModel? payload, System.Data.IDbTransaction? transaction = null)
    {
        Check(payload);
        return base.UpdateAsync(payload, transaction);
    }
    
    /// <summary>
    /// Uses the caller's transaction connection when there is one, otherwise a new connection.
    /// Dapper opens a closed connection itself for the command.
    /// </summary>
    public async Task<bool> SetStartDateAsync(int id, DateTime startDate, System.Data.IDbTransaction? transaction = null)
    {
        var db = new Microsoft.Data.SqlClient.SqlConnection(Program.LocalSettings.ConnectionString);
        if (transaction?.Connection != null) db = (Microsoft.Data.SqlClient.SqlConnection) transaction.Connection;

        var sql = $"UPDATE map_measures SET StartDate = @startDate WHERE Id = @id";
        var rows = await db.ExecuteAsync(sql: sql, param: new {id, startDate}, transaction: transaction);
        var ok = rows > 0;
        
        // The log insert is started but not awaited, so the returned result doesn't wait on it.
        // Errors from it only reach Program.Log.
        _ = Task.Run(async () =>
        {
            try
            {
                var log = new LogsCrudService() as ILogsCrudService;
                var logData = new LogModel()
                {
                    Operation = LogOperationType.Изменение,
                    Source = TableName,
                    SourceId = id,
                    Data = JsonConvert.SerializeObject(startDate),
                };
                await log.InsertAsync(logData);
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex);
            }
        });
        
        // Only the connection created here is disposed. A connection borrowed from the transaction
        // stays open for its owner.
        if (transaction?.Connection == null) await db.DisposeAsync();
        return ok;
    }

    /// <summary>
    /// Fills the readable name fields for one record. Config types and categories are loaded by id
    /// filter, so only the referenced rows are read. For example, ConfigTypes "3,5" builds the
    /// condition " Id in (3,5) ", because nameof(data.Id) gives "Id". Categories are shown by Code,
    /// not Name, and both lists are joined with ", ".
    /// </summary>
    public override async Task<MappingMeasureModel?> GetAsync(int id, System.Data.IDbTransaction? transaction = null)
    {
        var data = await base.GetAsync(id, transaction);
        if(data != null)
        {
            if (!string.IsNullOrWhiteSpace(data.ClaimTypes))
                data.ClaimTypesName = GetClaimTypeNames(data.ClaimTypes);

            if (!string.IsNullOrWhiteSpace(data.Transmissions))
                data.TransmissionsName = GetTransmissionTypes(data.Transmissions);
            
            if (!string.IsNullOrWhiteSpace(data.ConfigTypes))
            {
                var configTypeIds = GetIdList(data.ConfigTypes);
                var configTypes = await _configTypesService.GetListAsync(conditions: $" {nameof(data.Id)} in ({configTypeIds}) ");
                data.ConfigTypesName = string.Join(", ", configTypes.Select(s => s.Name));
            }

            if (!string.IsNullOrWhiteSpace(data.Categories))
            {
                var categoryIds = GetIdList(data.Categories);
                var categories = await _categoriesService.GetListAsync(conditions: $" {nameof(data.Id)} in ({categoryIds}) ");
                data.CategoriesName = string.Join(", ", categories.Select(s => s.Code));
            }
        }
        return data;
    }

    /// <summary>
    /// Loads each lookup table in full once per call rather than per row, and then resolves ids in
    /// memory. Ids are shown in the row's own order, and ids that aren't numbers or aren't found
    /// are skipped. Claim and transmission names are set on every row, so a blank value gives an
    /// empty string.
    /// </summary>
    public override async Task<List<MappingMeasureModel>?> GetListAsync(string? conditions = null, object? parameters = null,
        System.Data.IDbTransaction? transaction = null, string? orderBy = null, bool useView = true, int? page = null,
        int? rows = null)
    {
        var data = await base.GetListAsync(conditions, parameters, transaction, orderBy, useView, page, rows);
        if (data != null && data.Count > 0)
        {
            var configTypes = await _configTypesService.GetListAsync();
            var categories = await _categoriesService.GetListAsync();
            
            foreach (var row in data)
            {
                if (!string.IsNullOrWhiteSpace(row.ConfigTypes))
                {
                    var arr = new List<string>();
                    foreach (var nId in row.ConfigTypes.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray())
                    {
                        if (int.TryParse(nId, out var configTypeId))
                        {
                            var item = configTypes.FirstOrDefault(f => f.Id == configTypeId);
                            if (item != null)
                                arr.Add(item.Name);
                        }
                    }
                    row.ConfigTypesName = string.Join(", ", arr);
                }

                if (!string.IsNullOrWhiteSpace(row.Categories))
                {
                    var arr = new List<string>();
                    foreach (var nId in row.Categories.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray())
                    {
                        if (int.TryParse(nId, out var categoryId))
                        {
                            var item = categories.FirstOrDefault(f => f.Id == categoryId);
                            if (item != null)
                                arr.Add(item.Code);
                        }
                    }
                    row.CategoriesName = string.Join(", ", arr);
                }
                
                row.ClaimTypesName = GetClaimTypeNames(row.ClaimTypes);
                row.TransmissionsName = GetTransmissionTypes(row.Transmissions);
            }
        }
        return data;
    }
}
