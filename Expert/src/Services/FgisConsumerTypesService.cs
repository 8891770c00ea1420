/*
 * Adds readable claim type names to FGIS consumer types as they are read. ClaimTypes holds a
 * comma-separated list of ClaimType numeric values. After each base read, the list is matched
 * against a lookup built once from the enum, and the matching display names are written into
 * ClaimTypesName. Inserts, updates and deletes are inherited unchanged.
 */
using System.Data;
using Expert.Models;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels.Fgis;
using ExpertModels.Parameters;

namespace Expert.Services;

public class FgisConsumerTypesService : BaseCrudService<FgisConsumerTypeModel>, IBaseCrudService<FgisConsumerTypeModel>
{
    /// <summary>
    /// Holds one entry per ClaimType value: Id and Code are its integer value, and Name is its
    /// display name.
    /// </summary>
    private readonly List<CodeNameModel> _claimTypes;

    public FgisConsumerTypesService()
    {
        _claimTypes = Enum.GetValues(typeof(ClaimType))
            .Cast<ClaimType>()
            .Select(e => new CodeNameModel
            {
                Id = Convert.ToInt32(e),
                Code = Convert.ToInt32(e).ToString(),
                Name = e.GetDisplayName()
            })
            .ToList();
    }

    private string GetClaimTypeNames(string claimTypes)
    {
        if (string.IsNullOrWhiteSpace(claimTypes))
            return string.Empty;

        // Splits on commas, trims each part and drops empty parts, so "1, 3,,2" becomes "1", "3",
        // "2". Convert.ToInt32 then throws on any part that is not a number.
        var codes = claimTypes.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();

        // Names come out in the order of the enum lookup, not the input order. A code that matches
        // no enum value is dropped, and a repeated code still yields its name only once.
        return string.Join(',', _claimTypes
            .Where(w => codes.Any(code => Convert.ToInt32(code) == w.Id))
            .Select(s => s.Name));
    }

    public override async Task<FgisConsumerTypeModel?> GetAsync(int id, IDbTransaction? transaction = null)
    {
        var res = await base.GetAsync(id, transaction);
        if (res is not null)
        {
            // A missing record is returned as null with nothing filled in.
            res.ClaimTypesName = GetClaimTypeNames(res.ClaimTypes);
        }
        return res;
    }

    public override async Task<List<FgisConsumerTypeModel>> GetListAsync(string? conditions = null, object? parameters = null, IDbTransaction? transaction = null, string? orderBy = null, bool useView = true, int? page = null, int? rows = null)
    {
        var res = await base.GetListAsync(conditions, parameters, transaction, orderBy, useView, page, rows);
        if (res is not null)
        {
            // Null rows are skipped. Every other row gets its names recomputed from its own
            // ClaimTypes.
            foreach (var row in res.Where(row => row is not null))
            {
                row.ClaimTypesName = GetClaimTypeNames(row.ClaimTypes);
            }
        }
        return res;
    }
}
