/*
 * Posts an equipment receipt, the document that first puts a gauge on record. CheckBeforeCommit
 * rejects a future date, a second receipt, a basis contract dated after the receipt, a missing
 * required return date and, for non-retired state kinds, a tag already taken at the address.
 * AfterCommit then writes one state row and one owner row under the document's header and
 * refreshes the gauge address. AfterRollback refuses while the gauge has any header-stamped
 * register rows.
 */
using Dapper;
using ExpertModels;
using ExpertModels.Documents;
using ExpertModels.Laboratory;
using Microsoft.Data.SqlClient;

namespace Expert.Services;

public class DocEquipmentReceiptsService : BaseDocCrudService<DocEquipmentReceiptModel>
{
    private readonly GaugeRegisterService _register = new GaugeRegisterService();

    protected override async Task CheckBeforeCommit(DocEquipmentReceiptModel payload, System.Data.IDbTransaction transaction)
    {
        var db = (SqlConnection)transaction.Connection!;

        // Only the date parts are compared, so a receipt stamped at any time today passes.
        if (payload.Dated.Date > DateTime.Today)
        {
            throw new Exception($"Приём #{payload.Id} датирован будущим. Проводить наперёд нельзя.");
        }

        //  Повторный приём без отката недопустим: у прибора уже есть состояние
        //  от другого документа.
        if (await db.ExecuteScalarAsync<int>(
                @"select count(*) from dbo.gauge_states
               where GaugeId = @GaugeId and (@HeaderId is null or isnull(HeaderId, 0) <> @HeaderId)",
                new { GaugeId = payload.GaugeId, HeaderId = payload.HeaderId },
                transaction) > 0)
        {
            // Rows carrying this document's own header are skipped so that posting it again
            // passes: with HeaderId 7, rows with header 7 are ignored, but a row with a null
            // header still counts because isnull turns it into 0. When HeaderId is null, every
            // state row of the gauge counts.
            throw new Exception($"Оборудование «{payload.GaugeName}» уже принято. Переезд оформляется перемещением, передача другому юрлицу — сменой владельца.");
        }

        //  Если указан договор, его дата не должна быть позже приёма.
        if (payload.ContractId is not null)
        {
            var basis = await db.QuerySingleOrDefaultAsync<DateTime?>(
                "select Dated from dbo.contracts where Id = @ContractId",
                new { ContractId = payload.ContractId }, transaction);

            // A contract id with no matching row passes here. Only an existing contract dated
            // later fails, and a contract dated the same day is allowed.
            if (basis is not null && basis.Value.Date > payload.Dated.Date)
            {
                throw new Exception($"Документ-основание датирован {basis:dd.MM.yyyy}, позже самого приёма.");
            }
        }

        //  Срочная передача без обозначенной даты была бы бессрочной.
        GaugeRegisterService.RequireReturnDate(
            await GaugeRegisterService.OwnershipKindAsync(payload.OwnershipTypeId, transaction),
            payload.ReturnDate, payload.Dated);

        //  Прибор в рабочем состоянии требует свободной бирки на своём адресе.
        if (!await GaugeRegisterService.IsRetiredKindAsync(db, transaction, payload.StateKindId))
        {
            // Both calls run only when the state kind is not retired, so a retired gauge is
            // received without a tag check.
            var tag = await GaugesService.TagOfAsync(db, transaction, payload.GaugeId);
            await GaugesService.RequireFreeTagAtAsync(payload.GaugeId, tag, payload.LaboratoryAddressId, transaction);
        }

        await base.CheckBeforeCommit(payload, transaction);
    }

    protected override async Task AfterCommit(DocEquipmentReceiptModel payload, System.Data.IDbTransaction transaction)
    {
        var db = (SqlConnection)transaction.Connection!;

        // HeaderId must be set by now, because .Value throws when it is null. Both register writes
        // are stamped with this header.
        await _register.WriteStatesAsync(db, transaction, payload.HeaderId!.Value,
        [
            new GaugeStateModel
            {
                GaugeId = payload.GaugeId,
                Period = payload.Dated,
                StateKindId = payload.StateKindId,
                LaboratoryAddressId = payload.LaboratoryAddressId,
                InstallLocation = payload.InstallLocation,
                Note = payload.Note
            }
        ]);

        // IsTemporary on the owner row comes from the ownership kind looked up here, not from the
        // payload.
        var kind = await GaugeRegisterService.OwnershipKindAsync(payload.OwnershipTypeId, transaction);

        await _register.WriteOwnersAsync(db, transaction, payload.HeaderId!.Value,
        [
            new GaugeOwnerModel
            {
                GaugeId = payload.GaugeId,
                Period = payload.Dated,
                OwnerId = payload.OwnerId,
                OwnershipTypeId = payload.OwnershipTypeId,
                ContractId = payload.ContractId,
                IsTemporary = kind.IsTemporary,
                ReturnDate = payload.ReturnDate,
                Note = payload.Note
            }
        ]);

        // This runs after both writes, so the gauge's address is recomputed from the state row
        // just written.
        await _register.RefreshGaugeAddressAsync(db, transaction, payload.GaugeId);

        await base.AfterCommit(payload, transaction);
    }

    protected override async Task AfterRollback(DocEquipmentReceiptModel payload, System.Data.IDbTransaction transaction)
    {
        var db = (SqlConnection)transaction.Connection!;

        //  Приём ставит прибор на учёт: пока по прибору есть движения других
        //  проведённых документов, откатывать его нельзя.
        var otherHeaders = await db.ExecuteScalarAsync<int>(
            @"select (select count(*) from dbo.gauge_states
                       where GaugeId = @GaugeId and HeaderId is not null)
                   + (select count(*) from dbo.gauge_owners
                       where GaugeId = @GaugeId and HeaderId is not null)
                   + (select count(*) from dbo.gauges_checks
                       where GaugeId = @GaugeId and HeaderId is not null)",
            new { payload.GaugeId },
            transaction);

        // The count is a sum over three tables. For example, one state row and one check row give
        // 2 and block the rollback. Rows with any non-null header count.
        if (otherHeaders > 0)
        {
            throw new Exception(
                $"По оборудованию «{payload.GaugeName}» есть движения других проведённых документов. " +
                "Приём ставит прибор на учёт, и откатывать его первым нельзя: " +
                "сначала откатите перемещения, смены владельца и поверки.");
        }

        // This line is reached only when the gauge has no header-stamped rows in any of the three
        // tables.
        await _register.RefreshGaugeAddressAsync(db, transaction, payload.GaugeId);

        await base.AfterRollback(payload, transaction);
    }
}
