/*
 * Makes draft protocols read-only through this service: insert, update and delete always throw
 * NotSupportedException, while reads are inherited from the base CRUD service unchanged.
 */
using System.Data;
using Expert.Services.Interfaces;
using ExpertModels.Fgis;

namespace Expert.Services;

public class FgisDraftProtocolsService : BaseCrudService<FgisDraftProtocolModel>, IBaseCrudService<FgisDraftProtocolModel>
{
    public override Task<int> InsertAsync(FgisDraftProtocolModel payload, IDbTransaction? transaction = null)
        => throw new NotSupportedException();
    public override Task<bool> UpdateAsync(FgisDraftProtocolModel payload, IDbTransaction? transaction = null)
        => throw new NotSupportedException();
    public override Task<bool> DeleteAsync(int id, IDbTransaction? transaction = null)
        => throw new NotSupportedException();
}
