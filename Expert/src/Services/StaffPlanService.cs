/*
 * Stores staff plan rows and, before each insert or update, checks that the staff member and the
 * laboratory address belong to the same laboratory. On read it fills display names for the
 * comma-separated claim type and vehicle config type lists. Claim names come from the ClaimType
 * enum, cached in the constructor, and config names come from the VehicleConfigTypeModel service.
 * GetStaffPlanNamesAsync queries SQL Server directly for the staff planned in a laboratory on a
 * date who match an address, a claim type and a config type.
 */
using Dapper;
using Expert.Models;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Laboratory;
using ExpertModels.Parameters;
using ExpertModels.Vehicle;
using Microsoft.Data.SqlClient;
using System.Data;

namespace Expert.Services;

public class StaffPlanService : BaseCrudService<StaffPlanModel>, IStaffPlanService
{
    private readonly IBaseCrudService<VehicleConfigTypeModel> _configTypesService;
    private readonly List<CodeNameModel> _claimTypes;

    public StaffPlanService() : base()
    {
        _configTypesService = UiExts.GetCrudService<VehicleConfigTypeModel>();
        // Built once per instance: Id is the enum's integer value, Code is its string form and
        // Name is its display name, so stored claim lists hold integers that match Id.
        _claimTypes = Enum
            .GetValues(typeof(ClaimType))
            .Cast<ClaimType>()
            .Select(e => new CodeNameModel
            {
                Id = Convert.ToInt32(e),
                Code = Convert.ToInt32(e).ToString(),
                Name = e.GetDisplayName()
            }).ToList();
    }

#pragma warning disable IDE0090
    /// <summary>
    /// Entries are trimmed and blanks are dropped, so "3, 1,,1" becomes 3, 1, 1. Names come out in
    /// the order of _claimTypes, each at most once, joined by a comma with no space, and ids
    /// missing from the enum are skipped. A non-numeric entry makes Convert.ToInt32 throw.
    /// </summary>
    private string GetClaimTypeNames(string claimTypes)
    {
        if (string.IsNullOrWhiteSpace(claimTypes))
            return string.Empty;

        var claimTypeArray = claimTypes.Split(',',
            StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();
        return string.Join(',',
            _claimTypes.Where(w => claimTypeArray.Any(a => Convert.ToInt32(a) == w.Id)).Select(s => s.Name));
    }
#pragma warning restore IDE0090

    /// <summary>
    /// The check runs only when an address is set. In that case the address and the staff member
    /// must both exist and share the same LaboratoryId; without an address nothing is checked here.
    /// </summary>
    private async Task CheckAsync(StaffPlanModel payload)
    {
        if (payload.LaboratoryAddressId.HasValue)
        {
            var labAddressService = UiExts.GetCrudService<LaboratoryAddressModel>();
            var labAddress = await labAddressService.GetAsync(payload.LaboratoryAddressId.Value);
            if (labAddress == null)
                throw new Exception($"Не существует адреса лаборатории #{payload.LaboratoryAddressId.Value}");
            var staffService = UiExts.GetCrudService<StaffModel>();
            var staff = await staffService.GetAsync(payload.StaffId);
            if (staff == null)
                throw new Exception($"Не существует сотрудника #{payload.StaffId}");
            if (staff.LaboratoryId != labAddress.LaboratoryId)
                throw new Exception("Сотрудник и адрес из разных лабораторий");
        }
    }

    public override async Task<int> InsertAsync(StaffPlanModel payload, IDbTransaction transaction = null)
    {
        // Validation runs before the base call, here and in UpdateAsync, so a failed check writes
        // nothing.
        await CheckAsync(payload);

        return await base.InsertAsync(payload, transaction);
    }

    public override async Task<bool> UpdateAsync(StaffPlanModel payload, IDbTransaction transaction = null)
    {
        await CheckAsync(payload);

        return await base.UpdateAsync(payload, transaction);
    }

    public override async Task<StaffPlanModel> GetAsync(int id, IDbTransaction transaction = null)
    {
        var data = await base.GetAsync(id, transaction);

        if (data != null)
        {
            if (!string.IsNullOrWhiteSpace(data.ClaimTypes))
                data.ClaimTypesName = GetClaimTypeNames(data.ClaimTypes);
            if (!string.IsNullOrWhiteSpace(data.ConfigTypes))
            {
                // Only entries that parse as int reach the IN list, so " 4, x,7" becomes "4,7". If
                // none parse, the query is skipped and ConfigTypesName is left unset.
                var configTypeIds = string.Join(",", data.ConfigTypes
                    .Split(',', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray()
                    .Where(w => int.TryParse(w, out _))
                    .Select(int.Parse));
                if (!string.IsNullOrEmpty(configTypeIds))
                {
                    var configTypes = await _configTypesService.GetListAsync(
                        $" {nameof(VehicleConfigTypeModel.Id)} in ({configTypeIds}) ");
                    // Names follow the order the service returns, not the order of the stored
                    // list.
                    data.ConfigTypesName = string.Join(", ", configTypes.Select(s => s.Name));
                }
            }
        }

        return data;
    }

    public override async Task<List<StaffPlanModel>> GetListAsync(string conditions = null,
        object parameters = null,
        IDbTransaction transaction = null,
        string orderBy = null,
        bool useView = true,
        int? page = null, int? rows = null)
    {
        var data = await base.GetListAsync(conditions, parameters, transaction, orderBy, useView, page, rows);

        if (data is { Count: > 0 })
        {
            // All config types are fetched once for the whole result rather than with one query
            // per row.
            var configTypes = await _configTypesService.GetListAsync();
            foreach (var item in data)
            {
                if (!string.IsNullOrWhiteSpace(item.ConfigTypes))
                {
                    var configTypeNames = new List<string>();
                    foreach (var configTypeString in item.ConfigTypes.Split(',',
                        StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray())
                    {
                        // Non-numeric entries and ids with no matching config type are skipped,
                        // and the names keep the stored list order.
                        if (int.TryParse(configTypeString, out var configTypeId))
                        {
                            var configType = configTypes.FirstOrDefault(f => f.Id == configTypeId);
                            if (configType != null)
                                configTypeNames.Add(configType.Name);
                        }
                    }

                    item.ConfigTypesName = string.Join(", ", configTypeNames);
                }

                // This is assigned for every row, and a blank ClaimTypes gives an empty string.
                item.ClaimTypesName = GetClaimTypeNames(item.ClaimTypes);
            }
        }

        return data;
    }

    public async Task<List<StaffPlanNames>> GetStaffPlanNamesAsync(int laboratoryId, int laboratoryAddressId, DateTime dated,
        ClaimType claimType, int configTypeId)
    {
        await using var cn = new SqlConnection(Program.LocalSettings.ConnectionString);

        // A plan row with a null address applies to every address of the laboratory. A null
        // Expired means the row is open-ended and is compared against 9999-12-31.
        var sql = @"SELECT sp.StaffType,
                   pos.[Name] AS Position,
                   pos.NameRod AS PositionRod,
                   sp.StaffId,
                   s.NameFull,
                   s.NameShort,
                   s.NameRod,
                   s.NameShortRod                   
            FROM staff_plan sp
                 INNER JOIN staff_positions pos ON pos.Id = sp.PositionId
                 INNER JOIN staff s ON s.Id = sp.StaffId
            WHERE     s.LaboratoryId = @laboratoryId
                  AND (sp.LaboratoryAddressId is null OR sp.LaboratoryAddressId = @laboratoryAddressId)
                  AND @dated BETWEEN sp.Start
                         AND isnull
                             (sp.Expired, CONVERT (DATE, '9999-12-31', 120))
                  AND (isnull(trim(sp.ConfigTypes), '') = '' OR (isnull(trim(sp.ConfigTypes), '') <> '' 
                    AND EXISTS (
                        SELECT null
                        FROM OPENJSON(concat('[',sp.ConfigTypes, ']')) 
                        WHERE CAST([value] AS INT) = @configTypeId
                    )))
                AND (isnull(trim(sp.ClaimTypes), '') = '' OR (isnull(trim(sp.ClaimTypes), '') <> '' 
                    AND EXISTS (
                        SELECT null
                        FROM OPENJSON(concat('[',sp.ClaimTypes, ']')) 
                        WHERE CAST([value] AS INT) = @claimType
                    )))
                order by sp.Sort, s.NameFull";
        // A blank ConfigTypes or ClaimTypes matches any value. Otherwise the comma list is wrapped
        // into a JSON array, so 2,5 becomes [2,5], and OPENJSON must yield the requested id.
        // Dapper passes the ClaimType enum as its integer value.
        var rv = await cn.QueryAsync<StaffPlanNames>(sql, new { 
            laboratoryId = laboratoryId, 
            dated = dated, 
            laboratoryAddressId = laboratoryAddressId, 
            configTypeId = configTypeId, 
            claimType = claimType });
        return rv.ToList();
    }
}
