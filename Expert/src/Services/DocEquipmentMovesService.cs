/*
 * Checks and posts equipment move documents, keeping the gauge state register and the gauge's
 * address in step. Before commit it refuses future dates and unknown gauges, then hands the
 * placement, single-address and tag checks to the register and gauge services before the base
 * checks. After commit it writes one state row under the document's header and refreshes the
 * gauge's address; after rollback it refreshes the address again.
 */
using System.Data;
using System.Threading.Tasks;
using Dapper;
using Expert.Services.Interfaces;
using ExpertModels;
using ExpertModels.Documents;
using ExpertModels.Laboratory;
using Microsoft.Data.SqlClient;

namespace Expert.Services
{
    /// <summary>
    /// Сервис документов «Перемещение оборудования».
    /// Проведение документа пишет состояние оборудования в регистр состояний.
    /// </summary>
    public class DocEquipmentMovesService : BaseDocCrudService<DocEquipmentMoveModel>
    {
        /// <summary>
        /// One register instance serves the write and refresh calls, while the checks use static
        /// helpers.
        /// </summary>
        private readonly GaugeRegisterService _register = new GaugeRegisterService();
        protected override async System.Threading.Tasks.Task CheckBeforeCommit(DocEquipmentMoveModel payload, IDbTransaction transaction)
        {
            var db = (SqlConnection)transaction.Connection;

            // 1. будущее запрещено
            if (payload.Dated.Date > DateTime.Today)
            {
                throw new Exception($"Перемещение #{payload.Id} датировано будущим. Проводить наперёд нельзя: " +
                                    "адрес в карточке прибора должен совпадать с сегодняшним состоянием.");
            }

            // 2. оборудование существует
            int exists = await db.ExecuteScalarAsync<int>(
                "select count(*) from dbo.gauges where Id = @GaugeId",
                new { payload.GaugeId }, transaction);
            if (exists == 0)
            {
                throw new Exception($"Оборудование #{payload.GaugeId} не найдено");
            }

            await GaugeRegisterService.RequirePlacementAsync(db, transaction, payload.GaugeId, payload.GaugeName);

            await GaugeRegisterService.RequireSingleAddressAsync(
                db, transaction, payload.GaugeId, payload.GaugeName, payload.Dated, payload.LaboratoryAddressId, payload.HeaderId);

            // The tag must be free at the target address only when the new state kind is not a
            // retired kind.
            if (!await GaugeRegisterService.IsRetiredKindAsync(db, transaction, payload.StateKindId))
            {
                string gaugeTag = await GaugesService.TagOfAsync(db, transaction, payload.GaugeId);
                await GaugesService.RequireFreeTagAtAsync(payload.GaugeId, gaugeTag, payload.LaboratoryAddressId, transaction);
            }

            await base.CheckBeforeCommit(payload, transaction);
        }

        protected override async System.Threading.Tasks.Task AfterCommit(DocEquipmentMoveModel payload, IDbTransaction transaction)
        {
            var db = (SqlConnection)transaction.Connection;

            // HeaderId is taken as set once the document is committed; the state row is dated by
            // the document's date and carries its address, install location and note.
            await _register.WriteStatesAsync(db, transaction, payload.HeaderId!.Value, new[]
            {
                new GaugeStateModel()
                {
                    GaugeId = payload.GaugeId,
                    Period = payload.Dated,
                    StateKindId = payload.StateKindId,
                    LaboratoryAddressId = payload.LaboratoryAddressId,
                    InstallLocation = payload.InstallLocation,
                    Note = payload.Note
                }
            });

            // Runs after the write so the address is rebuilt with the new state included.
            await _register.RefreshGaugeAddressAsync(db, transaction, payload.GaugeId);

            await base.AfterCommit(payload, transaction);
        }

        protected override async System.Threading.Tasks.Task AfterRollback(DocEquipmentMoveModel payload, IDbTransaction transaction)
        {
            var db = (SqlConnection)transaction.Connection;

            // The address is refreshed again on rollback, inside the same transaction.
            await _register.RefreshGaugeAddressAsync(db, transaction, payload.GaugeId);

            await base.AfterRollback(payload, transaction);
        }
    }
}
