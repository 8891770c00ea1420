using Dapper;
using ExpertModels;
using ExpertModels.Documents;
using ExpertModels.Laboratory;
using Microsoft.Data.SqlClient;

namespace Expert.Services;

/// <summary>
/// Posting service for a change of owner. Before posting it checks dates, the basis contract, the
/// address change, the tag and temporary ownership, and on posting it writes owner records and,
/// when the address changes, a state record.
/// </summary>
public class DocEquipmentOwnersService : BaseDocCrudService<DocEquipmentOwnerModel>
{
    private readonly GaugeRegisterService _register = new GaugeRegisterService();

    /// <summary>
    /// Производные поля шапки, которые сервер считает сам. Извне приходят снимком
    /// с формы, и доверять ему нельзя: подменённый IsTemporary соврал бы в
    /// конвейере, подменённый адрес переписал бы журнал.
    /// </summary>
    private static async Task<GaugeRegisterService.OwnershipKind> FillDerivedAsync(DocEquipmentOwnerModel payload, System.Data.IDbTransaction transaction)
    {
        // IsTemporary always comes from the ownership type in the database, never from the
        // incoming flag.
        var kind = await GaugeRegisterService.OwnershipKindAsync(payload.OwnershipTypeId, transaction);
        payload.IsTemporary = kind.IsTemporary;

        // If the address is not being changed, or no address was chosen, the device's current
        // address is stored. So a stale address from the form never reaches the register.
        if (!payload.ChangeAddress || payload.LaboratoryAddressId <= 0)
        {
            payload.LaboratoryAddressId = await GaugeRegisterService.GaugeAddressAsync(payload.GaugeId, transaction);
        }

        return kind;
    }

    public override async Task<int> InsertAsync(DocEquipmentOwnerModel payload, System.Data.IDbTransaction? transaction = null)
    {
        if (payload is not null)
        {
            // Derived fields are filled before saving, so a draft already holds server-computed
            // values.
            await FillDerivedAsync(payload, transaction);
        }

        return await base.InsertAsync(payload, transaction);
    }

    public override async Task<bool> UpdateAsync(DocEquipmentOwnerModel payload, System.Data.IDbTransaction? transaction = null)
    {
        if (payload is not null)
        {
            await FillDerivedAsync(payload, transaction);
        }

        return await base.UpdateAsync(payload, transaction);
    }

    protected override async Task CheckBeforeCommit(DocEquipmentOwnerModel payload, System.Data.IDbTransaction transaction)
    {
        // This assumes the transaction runs on a SqlConnection. Any other connection type fails on
        // the cast.
        var db = (SqlConnection)transaction.Connection!;

        // Only the date part is compared, so a document dated later today still passes.
        if (payload.Dated.Date > DateTime.Today)
        {
            throw new Exception($"Смена владельца #{payload.Id} датирована будущим. Проводить наперёд нельзя.");
        }

        //  Передача возникает не раньше документа, которым она оформляется.
        //  Иначе остаются дни, когда прибор уже у нового владельца, а заявка,
        //  протокол и счёт ещё у старого: связь между прибором и владением рвётся.
        var basis = await Dapper.SqlMapper.QuerySingleOrDefaultAsync<DateTime?>(db,
            "select Dated from dbo.contracts where Id = @ContractId",
            new { ContractId = payload.ContractId }, transaction);

        // A null here means no contract row exists. A contract row whose date is null would be
        // reported the same way.
        if (!basis.HasValue)
        {
            throw new Exception($"Документ-основание #{payload.ContractId} не найден");
        }

        if (basis.Value.Date > payload.Dated.Date)
        {
            throw new Exception(
                $"Документ-основание датирован {basis:dd.MM.yyyy}, позже самой передачи. " +
                "Владение не может начаться раньше документа, которым оно возникло.");
        }

        //  Сменить владельца с переездом можно только тому, кто прибор и держит.
        //  Иначе за один проведённый документ меняется и владелец, и адрес, а номер
        //  бирки остаётся старым: прибор оказывается в другом городе под биркой,
        //  которой этот адрес никогда не присваивался.
        if (payload.ChangeAddress)
        {
            // The device must already have a placement. This check runs before the state lookups
            // that depend on it.
            await GaugeRegisterService.RequirePlacementAsync(db, transaction, payload.GaugeId, payload.GaugeName);

            var stateBefore = await _register.StateAtAsync(db, transaction, payload.GaugeId, payload.Dated, payload.HeaderId);
            // If there is no earlier state, there is nothing to compare against, so the check is
            // skipped.
            if (stateBefore is not null && payload.LaboratoryAddressId == stateBefore.LaboratoryAddressId)
            {
                throw new Exception(
                    "Установлен признак «сменить и адрес», но выбран тот же адрес, где прибор и стоит. " +
                    "Выберите новый адрес либо снимите признак.");
            }

            await GaugeRegisterService.RequireSingleAddressAsync(db, transaction,
                payload.GaugeId, payload.GaugeName, payload.Dated, payload.LaboratoryAddressId, payload.HeaderId);

            // This is the same query as stateBefore, run after RequireSingleAddressAsync.
            var stateToAddress = await _register.StateAtAsync(db, transaction, payload.GaugeId, payload.Dated, payload.HeaderId);
            // With no prior state, the destination counts as operational, so the tag check still
            // runs.
            var destinationIsOperational = stateToAddress is null
                || !await GaugeRegisterService.IsRetiredKindAsync(db, transaction, stateToAddress.StateKindId);

            // Retired devices do not occupy a tag, so only operational moves need a free tag at
            // the new address.
            if (destinationIsOperational)
            {
                var tag = await GaugesService.TagOfAsync(db, transaction, payload.GaugeId);
                await GaugesService.RequireFreeTagAtAsync(payload.GaugeId, tag, payload.LaboratoryAddressId, transaction);
            }
        }

        // An open temporary transfer blocks any new transfer until its return has been recorded.
        var activeTemporary = await _register.ActiveTemporaryAsync(db, transaction,
            payload.GaugeId, payload.Dated, payload.HeaderId);
        if (activeTemporary is not null)
        {
            throw new Exception(
                $"Прибор передан во временное владение до {activeTemporary.ReturnDate:dd.MM.yyyy}. " +
                "Сначала оформите возврат этой передачей, а потом новую.");
        }

        // The derived fields are recomputed inside the posting transaction and written back to the
        // row. The posted values then match what the register records, whatever was saved earlier.
        var kind = await FillDerivedAsync(payload, transaction);

        await db.ExecuteAsync(@"update dbo.doc_equipment_owners
                 set IsTemporary = @IsTemporary, LaboratoryAddressId = @LaboratoryAddressId
               where Id = @Id",
            new { payload.Id, payload.IsTemporary, payload.LaboratoryAddressId },
            transaction);

        // This runs after FillDerivedAsync, so it uses the ownership kind from the database, not
        // the one from the form.
        GaugeRegisterService.RequireReturnDate(kind, payload.ReturnDate, payload.Dated);

        if (payload.IsTemporary)
        {
            //  Вернуть можно только прибор, у которого есть к кому возвращать.
            var permanent = await _register.PermanentOwnerAtAsync(db, transaction,
                payload.GaugeId, payload.Dated, payload.HeaderId);

            if (permanent is null)
            {
                throw new Exception(
                    "У прибора нет постоянного владельца, возвращать не к кому. " +
                    "Оформите постоянную передачу либо заведите приём оборудования.");
            }
        }

        // The base checks run last, after the header row has been corrected.
        await base.CheckBeforeCommit(payload, transaction);
    }

    protected override async Task AfterCommit(DocEquipmentOwnerModel payload, System.Data.IDbTransaction transaction)
    {
        var db = (SqlConnection)transaction.Connection!;

        //  Кого вытесняло это событие, считается до записи: потом его уже нет.
        var evicted = await _register.PermanentOwnerAtAsync(db, transaction,
            payload.GaugeId, payload.Dated, payload.HeaderId);

        var owners = new List<GaugeOwnerModel>
        {
            new()
            {
                GaugeId = payload.GaugeId,
                Period = payload.Dated,
                OwnerId = payload.OwnerId,
                OwnershipTypeId = payload.OwnershipTypeId,
                ContractId = payload.ContractId,
                IsTemporary = payload.IsTemporary,
                ReturnDate = payload.ReturnDate,
                Note = payload.Note
            }
        };

        //  Временная передача обязана возвращаться: иначе прибор навсегда уходит
        //  другому юрлицу, а хозяином числится тот, у кого уже нет документа на
        //  хранение. Если постоянный владелец был, передача обратно ставится
        //  сразу: дата возврата и есть дата записи, оформлять её отдельным
        //  документом - просить человека повторить ту же дату.
        if (payload.IsTemporary && payload.ReturnDate is not null && evicted is not null)
        {
            owners.Add(new GaugeOwnerModel
            {
                GaugeId = payload.GaugeId,
                Period = payload.ReturnDate.Value,
                OwnerId = evicted.OwnerId,
                OwnershipTypeId = evicted.OwnershipTypeId,
                ContractId = evicted.ContractId,
                IsTemporary = false,
                Note = $"Плановый возврат по документу #{payload.Id}"
            });
        }

        // The owner records belong to HeaderId. HeaderId must already be set once posting has
        // started, or .Value throws.
        await _register.WriteOwnersAsync(db, transaction, payload.HeaderId!.Value, owners);

        if (payload.ChangeAddress)
        {
            var stateAtTransfer = await _register.StateAtAsync(db, transaction,
                payload.GaugeId, payload.Dated, payload.HeaderId);

            // The state kind is resolved in a fixed order: the state at the transfer date, then
            // the earliest state from another document, then the first operational kind by Sort.
            var kind = stateAtTransfer?.StateKindId ?? await db.ExecuteScalarAsync<int?>(
                @"select top (1) StateKindId
                  from dbo.gauge_states
                 where GaugeId = @GaugeId
                   and (@HeaderId is null or isnull(HeaderId, 0) <> @HeaderId)
                 order by Period asc, Id desc",
                new { GaugeId = payload.GaugeId, HeaderId = payload.HeaderId },
                transaction) ?? await db.ExecuteScalarAsync<int>(
                "select top (1) Id from dbo.gauge_state_kinds where IsOperational = 1 order by Sort, Id",
                transaction: transaction);

            // The new state keeps the state kind and install location, and changes only the
            // address.
            await _register.WriteStatesAsync(db, transaction, payload.HeaderId!.Value,
            [
                new GaugeStateModel
                {
                    GaugeId = payload.GaugeId,
                    Period = payload.Dated,
                    StateKindId = kind,
                    LaboratoryAddressId = payload.LaboratoryAddressId,
                    InstallLocation = stateAtTransfer?.InstallLocation,
                    Note = $"Переезд со сменой владельца, документ #{payload.Id}"
                }
            ]);
        }
        else
        {
            //  След состояния от прежнего проведения этого же документа снимается.
            //  Переключение галки «Сменить и адрес» без этого оставляло бы прибор
            //  стоявшим там, куда его уже не отгружали.
            await _register.WriteStatesAsync(db, transaction, payload.HeaderId!.Value, []);
        }

        // The address is refreshed after both registers are written, so it reflects this
        // document's records.
        await _register.RefreshGaugeAddressAsync(db, transaction, payload.GaugeId);

        await base.AfterCommit(payload, transaction);
    }

    protected override async Task AfterRollback(DocEquipmentOwnerModel payload, System.Data.IDbTransaction transaction)
    {
        var db = (SqlConnection)transaction.Connection!;

        // The address is recomputed after rollback, once this document's records are gone.
        await _register.RefreshGaugeAddressAsync(db, transaction, payload.GaugeId);

        await base.AfterRollback(payload, transaction);
    }
}
