/*
 * Stores FGIS equipment records, checks their gauge link on each insert and update, and can link
 * unlinked records to gauges in bulk. CheckAsync runs before the base insert or update.
 * SetMappingAsync opens its own connection and transaction. It loads gauges, the Ids of gauges
 * that are operational now, the map from laboratory address to laboratory, and all records without
 * a gauge. It matches each record to gauges of the same laboratory by inventory or factory number,
 * bulk-merges the linked records and commits, or rolls back and rethrows on any error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels.Fgis;
using ExpertModels.Laboratory;
using Microsoft.Data.SqlClient;
using NLog;
using Z.BulkOperations;
using Z.Dapper.Plus;

namespace Expert.Services
{

    public class FgisEquipmentsService : BaseCrudService<FgisEquipmentModel>, IFgisEquipmentsService
    {

        /// <summary>
        /// Runs only when GaugeId is set, so a null payload or a record with no gauge passes. It
        /// follows the chain gauge, then laboratory address, then laboratory, and throws if a link
        /// is missing or the laboratory differs from the record's.
        /// </summary>
        private async Task CheckAsync(FgisEquipmentModel payload)
        {
            if (payload?.GaugeId is not null)
            {
                var gauge = await UiExts.GetCrudService<GaugeModel>().GetAsync(payload.GaugeId.Value);
                if (gauge is null)
                    throw new($"Не найдено оборудование #{payload.GaugeId.Value}");
                var lab = await UiExts.GetCrudService<LaboratoryAddressModel>().GetAsync(gauge.LaboratoryAddressId);
                if (lab is null)
                    throw new($"Адрес лаборатории #{gauge.LaboratoryAddressId} не найден");
                if (payload.LaboratoryId != lab.LaboratoryId)
                    throw new("Оборудование из разных лабораторий");
            }
        }

        public override async Task<int> InsertAsync(FgisEquipmentModel payload, IDbTransaction transaction = null)
        {
            // Validation comes first, so a record linked to another laboratory's gauge is never
            // written through this path.
            await CheckAsync(payload);
            return await base.InsertAsync(payload, transaction);
        }
        public override async Task<bool> UpdateAsync(FgisEquipmentModel payload, IDbTransaction transaction = null)
        {
            await CheckAsync(payload);
            return await base.UpdateAsync(payload, transaction);
        }

        /// <summary>
        /// Заполнение связок с учетем лаборатории
        /// </summary>
        public async Task<int> SetMappingAsync(FgisEquipmentMappingType type)
        {
            // The connection is separate from any caller transaction, so the whole mapping commits
            // or rolls back on its own.
            await using var conn = new SqlConnection(Program.LocalSettings.ConnectionString);
            await conn.OpenAsync();
            await using var trn = await conn.BeginTransactionAsync();
            try
            {
                var gauges = await UiExts.GetCrudService<GaugeModel>().GetListAsync(transaction: trn);
                // For each gauge this takes the latest state with Period not after today, with
                // ties broken by the higher state Id. The gauge's Id is kept if that state's kind
                // is operational. Gauges with no such state drop out because of the cross apply.
                var operational = (await conn.QueryAsync<int>(@"select g.Id
                    from dbo.gauges g
                         cross apply (select top (1) x.StateKindId
                                        from dbo.gauge_states x
                                       where x.GaugeId = g.Id
                                         and x.Period <= cast(getdate() as date)
                                       order by x.Period desc, x.Id desc) now_state
                         inner join dbo.gauge_state_kinds k on k.Id = now_state.StateKindId
                   where k.IsOperational = 1", transaction: trn)).ToHashSet();

                var labAdresses = await UiExts.GetCrudService<LaboratoryAddressModel>().GetListAsync(transaction: trn);
                // If a gauge's LaboratoryAddressId is absent from this map, the indexer in the
                // filters below throws and the whole run is rolled back.
                var labAddressesMap = labAdresses.ToDictionary(k => k.Id, v => v.LaboratoryId);

                // Only records with no gauge are candidates, so existing links are never
                // overwritten.
                var equipments = await GetListAsync(" GaugeId IS NULL ", transaction: trn);
                var toUpdate = new List<FgisEquipmentModel>();
                foreach (var equipment in equipments)
                {
                    // Numbers are compared after removing "№" and trimming, so "№ 123 " matches
                    // "123". Blank numbers never match. For any other type value, founds stays
                    // empty and each record is skipped.
                    var founds = new List<GaugeModel>();
                    // связка по инв №
                    if (type == FgisEquipmentMappingType.ИнвНомер)
                        founds = gauges.Where(w => labAddressesMap[w.LaboratoryAddressId] == equipment.LaboratoryId
                                                   && !string.IsNullOrWhiteSpace(w.InvNo) && !string.IsNullOrWhiteSpace(equipment.InventoryNumber) &&
                                                   w.InvNo?.Replace("№", "").Trim() == equipment.InventoryNumber?.Replace("№", "").Trim()).ToList();
                    // связка по зав №
                    if (type == FgisEquipmentMappingType.ЗавНомер)
                        founds = gauges.Where(w => labAddressesMap[w.LaboratoryAddressId] == equipment.LaboratoryId
                                                   && !string.IsNullOrWhiteSpace(w.FactoryNo) && !string.IsNullOrWhiteSpace(equipment.FactoryNumber) &&
                                                   w.FactoryNo?.Replace("№", "").Trim() == equipment.FactoryNumber?.Replace("№", "").Trim()).ToList();
                    if (founds.Count == 0)
                        continue;
                    if (founds.Count == 1)
                    {
                        equipment.GaugeId = founds[0].Id;
                        toUpdate.Add(equipment);
                    }
                    else
                    {
                        // With several candidates, the first operational gauge in list order wins;
                        // if none is operational, the first candidate is used.
                        var found = founds.FirstOrDefault(f => operational.Contains(f.Id)) ?? founds.FirstOrDefault();
                        equipment.GaugeId = found?.Id;
                        toUpdate.Add(equipment);
                    }
                }
                // Declares Id as the identity key, which BulkMerge uses to match the records to
                // their existing rows.
                DapperPlusManager.Entity<FgisEquipmentModel>().Identity(i => i.Id, true);
                await conn.UseBulkOptions(o => o.Transaction = trn).BulkActionAsync(x => x.BulkMerge(toUpdate));
                await trn.CommitAsync();
                // Returns the number of records that got a gauge.
                return toUpdate.Count;
            }
            catch (Exception)
            {
                // Any failure undoes all merged changes before the exception is rethrown
                // unchanged.
                await trn.RollbackAsync();
                throw;
            }
        }

    }

}
