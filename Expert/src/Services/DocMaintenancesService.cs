/*
 * Validates and saves maintenance acts for equipment. Insert and Update fill the document's
 * address from the gauge. Before commit, CheckBeforeCommit rejects acts dated in the future and
 * maintenance kinds not assigned to that gauge. It then writes the gauge's current address onto
 * the act row.
 */
using Dapper;
using Expert.Services.Interfaces;
using ExpertModels.Documents;
using Microsoft.Data.SqlClient;
using System.Data;

namespace Expert.Services;

public class DocMaintenancesService : BaseDocCrudService<DocMaintenanceModel>, IBaseCrudService<DocMaintenanceModel>
{
    private static async Task FillAddressAsync(DocMaintenanceModel payload, IDbTransaction transaction)
    {
        if (payload == null)
            return;

        payload.LaboratoryAddressId = await GaugeRegisterService.GaugeAddressAsync(payload.GaugeId, transaction);
    }

    public override async Task<int> InsertAsync(DocMaintenanceModel payload, IDbTransaction transaction = null)
    {
        await FillAddressAsync(payload, transaction);
        return await base.InsertAsync(payload, transaction);
    }

    public override async Task<bool> UpdateAsync(DocMaintenanceModel payload, IDbTransaction transaction = null)
    {
        await FillAddressAsync(payload, transaction);
        return await base.UpdateAsync(payload, transaction);
    }

    protected override async Task CheckBeforeCommit(DocMaintenanceModel payload, IDbTransaction transaction)
    {
        var db = (SqlConnection)transaction.Connection;

        // Only dates are compared, so an act dated today at any time passes.
        if (payload.Dated.Date > DateTime.Today)
            throw new Exception($"Акт ТО #{payload.Id} датирован будущим. Проводить наперёд нельзя.");

        // Counts rows in gauge_maintenance_kinds for this gauge and kind pair; zero means the kind
        // is not assigned to it.
        var allowed = await db.ExecuteScalarAsync<int>("""
            select count(*) from dbo.gauge_maintenance_kinds
             where GaugeId = @GaugeId and MaintenanceKindId = @MaintenanceKindId
            """, new { payload.GaugeId, payload.MaintenanceKindId }, transaction);

        if (allowed == 0)
            throw new Exception(
                $"Вид ТО «{payload.MaintenanceKindName}» не закреплён за оборудованием " +
                $"«{payload.GaugeName}». Добавьте его в виды ТО оборудования или выберите другой.");

        // The address is read again at posting time and written straight to the act row.
        payload.LaboratoryAddressId = await GaugeRegisterService.GaugeAddressAsync(payload.GaugeId, transaction);
        await db.ExecuteAsync(
            "update dbo.doc_maintenances set LaboratoryAddressId = @LaboratoryAddressId where Id = @Id",
            new { payload.Id, payload.LaboratoryAddressId }, transaction);

        await base.CheckBeforeCommit(payload, transaction);
    }
}
