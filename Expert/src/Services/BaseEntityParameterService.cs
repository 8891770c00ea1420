/*
 * Stores parameter models whose Value is kept serialized. Reads through the base service
 * deserialize Value after loading, and inserts and updates write a JSON form of the converted
 * value while the caller's object stays untouched.
 */
using System.Data;
using Expert.Services.Interfaces;
using ExpertModels.Parameters;
using Newtonsoft.Json;
using Exts = Expert.Utils.Exts;
using Expert.Utils;

namespace Expert.Services;

public class BaseEntityParameterService<T> : BaseCrudService<T>, IBaseEntityParameterService<T>
    where T : BaseEntityParameterModel
{
    public override async Task<T?> GetAsync(int id, IDbTransaction? transaction = null)
    {
        var payload = await base.GetAsync(id, transaction);
        // The conversion runs after the base read and policy filtering, so the policy sees the
        // stored form of Value.
        if (payload != null) payload.Value = payload.DeserializeValue();
        return payload;
    }

    public override async Task<List<T>> GetListAsync(string? conditions = null, object? parameters = null,
        IDbTransaction? transaction = null, string? orderBy = null, bool useView = true, int? page = null,
        int? rows = null)
    {
        // Paging, conditions and the policy all work on the base query, and each returned row is
        // then converted.
        var payloads = await base.GetListAsync(conditions, parameters, transaction, orderBy, useView, page, rows);
        foreach (var payload in payloads)
            payload.Value = payload.DeserializeValue();
        return payloads;
    }

    public override Task<int> InsertAsync(T payload, IDbTransaction? transaction = null)
    {
        var newPayload = payload;
        // When Value is null, the payload goes to the base service as is, with no copy and no
        // serialization.
        if (payload != null && payload.Value is not null)
        {
            // A fresh copy is built so the serialized string does not overwrite the caller's
            // in-memory Value.
            newPayload = Activator.CreateInstance<T>();
            Exts.CopyClass(payload, newPayload);
            newPayload.Value = JsonConvert.SerializeObject(payload.ConvertValue());
        }

        return base.InsertAsync(newPayload, transaction);
    }

    public override Task<bool> UpdateAsync(T payload, IDbTransaction? transaction = null)
    {
        var newPayload = payload;
        if (payload != null && payload.Value is not null)
        {
            newPayload = Activator.CreateInstance<T>();
            Exts.CopyClass(payload, newPayload);
            newPayload.Value = JsonConvert.SerializeObject(payload.ConvertValue());
        }

        return base.UpdateAsync(newPayload, transaction);
    }
}
