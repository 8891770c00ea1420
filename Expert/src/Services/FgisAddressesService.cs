/*
 * Checks an FGIS address before it is saved, so that any laboratory address it points to exists
 * and belongs to the payload's own laboratory. Insert and update run the check first and pass the
 * payload on to the base CRUD write only if it succeeds.
 */
using System.Data;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels.Fgis;
using ExpertModels.Laboratory;

namespace Expert.Services;

public class FgisAddressesService : BaseCrudService<FgisAddressModel>, IBaseCrudService<FgisAddressModel>
{
    /// <summary>
    /// Does nothing for a null payload or one with no LaboratoryAddressId. Otherwise it loads that
    /// address through the shared CRUD service and throws if the address is missing or its
    /// LaboratoryId differs from the payload's.
    /// </summary>
    private async Task CheckAsync(FgisAddressModel payload)
    {
        if (payload is null || !payload.LaboratoryAddressId.HasValue)
            return;

        var lab_address = await UiExts.GetCrudService<LaboratoryAddressModel>().GetAsync(payload.LaboratoryAddressId.Value);

        if (lab_address is null)
            throw new Exception($"Не найден адрес лаборатории #{payload.LaboratoryAddressId.Value}");

        if (lab_address.LaboratoryId != payload.LaboratoryId)
            throw new Exception($"Адрес не принадлежит указанной лаборатории");
    }

    public override async Task<int> InsertAsync(FgisAddressModel payload, IDbTransaction? transaction = null)
    {
        // The check throws before the base insert is reached, so a rejected payload is never
        // written.
        await CheckAsync(payload);
        return await base.InsertAsync(payload, transaction);
    }
    public override async Task<bool> UpdateAsync(FgisAddressModel payload, IDbTransaction? transaction = null)
    {
        await CheckAsync(payload);
        return await base.UpdateAsync(payload, transaction);
    }
}
