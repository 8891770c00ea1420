/*
 * Checks and posts gauge verification documents, then mirrors each one into the gauge register.
 * Before commit, CheckBeforeCommit rejects a document that is dated in the future, that ends on or
 * before its start day, or whose gauge has its HasChecks flag cleared. A suitable check whose
 * period is already covered by another document's suitable entry is also rejected. It then stores
 * the gauge's current address on the document row. After commit, AfterCommit writes the check
 * under HeaderId, and a suitable check also records an operational state. Both AfterCommit and
 * AfterRollback finish by refreshing the gauge's address.
 */
using Dapper;
using Expert.Services.Interfaces;
using ExpertModels.Documents;
using ExpertModels.Laboratory;
using Microsoft.Data.SqlClient;
using System.Data;

namespace Expert.Services;
public class DocGaugeChecksService : BaseDocCrudService<DocGaugeCheckModel>, IBaseCrudService<DocGaugeCheckModel>
{
    /// <summary>
    /// Register instance shared by AfterCommit and AfterRollback; the static register helpers are
    /// called on the type instead.
    /// </summary>
    private readonly GaugeRegisterService _register = new();

    protected override async Task CheckBeforeCommit(DocGaugeCheckModel payload, IDbTransaction transaction)
    {
        var db = (SqlConnection)transaction.Connection;

        // Only dates are compared, so any time today passes, while a document dated tomorrow
        // fails.
        if (payload.Dated.Date > DateTime.Today)
            throw new Exception($"Поверка #{payload.Id} датирована будущим. Проводить наперёд нельзя.");

        await GaugeRegisterService.RequirePlacementAsync(db, transaction, payload.GaugeId, payload.GaugeName);

        // Equal days are rejected too, so a check from 1 March to 1 March fails and the end must
        // be at least the next day.
        if (payload.CheckTo.Date <= payload.CheckFrom.Date)
            throw new Exception("Дата окончания поверки должна быть позже даты начала.");

        // Read as bool? so that a missing gauge row or a NULL column yields null.
        var hasChecks = await db.ExecuteScalarAsync<bool?>(
            "select HasChecks from dbo.gauges where Id = @GaugeId",
            new { payload.GaugeId }, transaction);

        // Only an explicit false rejects the document; null passes.
        if (hasChecks == false)
            throw new Exception($"В карточке «{payload.GaugeName}» снят признак «требуется поверка». " +
                "Прибор с этим признаком не попадает ни в сроки, ни в уведомления, ни в сверку с фондом, " +
                "и поверка по нему потеряется. Поставьте признак в карточке или заведите поверку другому прибору.");

        if (payload.IsSuitable)
        {
            // Finds another suitable check on the same gauge whose span fully contains the new
            // one. A NULL Expired counts as open-ended. Rows with this HeaderId are excluded, and
            // rows with a NULL HeaderId are compared as 0. With an existing span of 1 Jan to 31
            // Dec, a new span of 1 Mar to 1 Jun is covered, while 1 Mar to 1 Feb of the next year
            // is not.
            var covering = await db.ExecuteScalarAsync<string>(
                """
                select top (1) Document
                    from dbo.gauges_checks
                   where GaugeId = @GaugeId
                     and IsSuitable = 1
                     and (@HeaderId is null or isnull(HeaderId, 0) <> @HeaderId)
                     and [Start] <= @CheckFrom
                     and isnull(Expired, '9999-12-31') >= @CheckTo
                   order by [Start] desc
                """,
                new
                {
                    payload.GaugeId,
                    payload.HeaderId,
                    CheckFrom = payload.CheckFrom,
                    CheckTo = payload.CheckTo
                }, transaction);

            if (covering != null)
                throw new Exception(
                    $"Этот срок уже покрыт внесённым свидетельством: {covering}. " +
                    "Заводить поверку внутри срока другой незачем: в реестре она ничего не меняет. " +
                    "Проверьте даты свидетельства.");
        }

        // The address is read again at posting time and written straight to the document row, not
        // through the base update.
        payload.LaboratoryAddressId = await GaugeRegisterService.GaugeAddressAsync(payload.GaugeId, transaction);
        await db.ExecuteAsync(
            "update dbo.doc_gauge_checks set LaboratoryAddressId = @LaboratoryAddressId where Id = @Id",
            new { payload.Id, payload.LaboratoryAddressId }, transaction);

        await base.CheckBeforeCommit(payload, transaction);
    }

    /// <summary>
    /// A string that ArshinLink.TryParse accepts is replaced by the certificate number it yields.
    /// Any other text is kept but trimmed, and null or blank values are left as they are.
    /// </summary>
    private static void NormalizeArshinId(DocGaugeCheckModel payload)
    {
        if (payload == null || string.IsNullOrWhiteSpace(payload.ArshinId))
            return;

        payload.ArshinId = ArshinLib.ArshinLink.TryParse(payload.ArshinId, out var numberSert)
            ? numberSert
            : payload.ArshinId.Trim();
    }

    private static async Task FillAddressAsync(DocGaugeCheckModel payload, IDbTransaction transaction)
    {
        if (payload == null)
            return;

        payload.LaboratoryAddressId = await GaugeRegisterService.GaugeAddressAsync(payload.GaugeId, transaction);
    }

    /// <summary>
    /// Normalization and address filling run before the base insert, so the saved row already
    /// carries both.
    /// </summary>
    public override async Task<int> InsertAsync(DocGaugeCheckModel payload, IDbTransaction transaction = null)
    {
        NormalizeArshinId(payload);
        await FillAddressAsync(payload, transaction);
        return await base.InsertAsync(payload, transaction);
    }

    public override async Task<bool> UpdateAsync(DocGaugeCheckModel payload, IDbTransaction transaction = null)
    {
        NormalizeArshinId(payload);
        await FillAddressAsync(payload, transaction);
        return await base.UpdateAsync(payload, transaction);
    }

    protected override async Task AfterCommit(DocGaugeCheckModel payload, IDbTransaction transaction)
    {
        var db = (SqlConnection)transaction.Connection;

        // HeaderId is dereferenced with .Value and throws if it is null.
        await _register.WriteChecksAsync(db, transaction, payload.HeaderId!.Value,
        [
            new GaugesCheckModel
            {
                GaugeId = payload.GaugeId,
                Document = payload.Document,
                Start = payload.CheckFrom,
                Expired = payload.CheckTo,
                Checker = payload.Checker,
                IsSuitable = payload.IsSuitable,
                ArshinId = payload.ArshinId,
                Delimeter = payload.Delimeter,
                Format = payload.Format
            }
        ]);

        if (payload.IsSuitable)
        {
            // Takes the first operational kind by Sort, then Id. If none is configured, no state
            // is written.
            var operationalKind = await db.ExecuteScalarAsync<int?>(
                "select top (1) Id from dbo.gauge_state_kinds where IsOperational = 1 order by Sort, Id",
                transaction: transaction);

            if (operationalKind.HasValue)
            {
                var stateBefore = await _register.StateAtAsync(db, transaction,
                    payload.GaugeId, payload.Dated, payload.HeaderId);

                // With no earlier state, the parameter is null, the query returns null, and the
                // gauge counts as not retired.
                var kindIsRetired = await db.ExecuteScalarAsync<bool?>(
                    """
                    select k.IsRetired
                        from dbo.gauge_state_kinds k
                       where k.Id = @stateKindId
                    """,
                    new { stateKindId = stateBefore?.StateKindId }, transaction);

                var gaugeAddressId = await db.ExecuteScalarAsync<int?>(
                    "select LaboratoryAddressId from dbo.gauges where Id = @GaugeId",
                    new { payload.GaugeId }, transaction);

                // A retired gauge stays retired even after a suitable check.
                if (kindIsRetired != true)
                {
                    await _register.WriteStatesAsync(db, transaction, payload.HeaderId!.Value,
                    [
                        new GaugeStateModel
                        {
                            GaugeId = payload.GaugeId,
                            Period = payload.Dated,
                            StateKindId = operationalKind.Value,
                            LaboratoryAddressId = stateBefore?.LaboratoryAddressId ?? gaugeAddressId,
                            InstallLocation = stateBefore?.InstallLocation,
                            Note = $"Возврат из поверки, документ #{payload.Id}"
                        }
                    ]);
                }
            }
        }
        else
        {
            await _register.WriteStatesAsync(db, transaction, payload.HeaderId!.Value, []);
        }

        // Runs after the check and state writes, so the refresh sees them.
        await _register.RefreshGaugeAddressAsync(db, transaction, payload.GaugeId);
        await base.AfterCommit(payload, transaction);
    }

    protected override async Task AfterRollback(DocGaugeCheckModel payload, IDbTransaction transaction)
    {
        var db = (SqlConnection)transaction.Connection;
        await _register.RefreshGaugeAddressAsync(db, transaction, payload.GaugeId);
        await base.AfterRollback(payload, transaction);
    }
}
