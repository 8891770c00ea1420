/*
 * Keeps system options as a single row with Id 1. Insert and update overwrite the payload's Id
 * with 1, GetCurrentAsync reads that row, and DeleteAsync throws NotSupportedException, so this
 * service never removes the row.
 */
using Expert.Services.Interfaces;
using ExpertModels;
using System.Data;

namespace Expert.Services;

public class SysOptionsCrudService : BaseCrudService<SysOptionModel>, ISysOptionsCrudService
{
    public override Task<bool> DeleteAsync(int id, IDbTransaction transaction = null)
    {
        throw new NotSupportedException();
    }

    public Task<SysOptionModel> GetCurrentAsync()
    {
        return GetAsync(1);
    }

    public override Task<bool> UpdateAsync(SysOptionModel payload, IDbTransaction transaction = null)
    {
        payload.Id = 1;

        return base.UpdateAsync(payload, transaction);
    }

    public override Task<int> InsertAsync(SysOptionModel payload, IDbTransaction transaction = null)
    {
        payload.Id = 1;

        return base.InsertAsync(payload, transaction);
    }
}
