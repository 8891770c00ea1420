/*
 * Reads and writes gauge records and guards their tags. Every list read goes through GetListAsync,
 * which adds each gauge's state as of today, taken from its newest gauge_states row dated no later
 * than today. Insert and update trim the tag and refuse it when another gauge at the same address
 * already holds it and is not retired. Update first replaces the address with the stored one once
 * the gauge has states, owners or checks. After a successful save it moves the gauge's maintenance
 * kinds to that address. The static helpers run on the transaction's connection when given,
 * otherwise on one they create and dispose.
 */
using Dapper;
using Expert.Services.Interfaces;
using ExpertModels;
using ExpertModels.Laboratory;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Expert.Services
{
    /// <summary>
    /// Сервис для работы с таблицей gauges — приборами
    /// </summary>
    public class GaugesService : BaseCrudService<GaugeModel>, IGaugesService
    {
        /// <summary>
        /// Shown as StateToday for a gauge with no state dated today or earlier, or whose newest
        /// such state has no matching row in gauge_state_kinds.
        /// </summary>
        public const string NotReceived = "Не принято";

        /// <summary>
        /// Предлагает обозначение (тег) для прибора: префикс — самый частый среди
        /// обозначений приборов этого адреса, код (SI, IO, VO) — по виду типа прибора,
        /// порядковый номер — следующий за наибольшим для этих префикса и кода.
        /// </summary>
        public static async Task<string> SuggestTagAsync(int laboratoryAddressId, int gaugeTypeId)
        {
            // Nonpositive ids give no suggestion (null); null is also returned for a gauge type
            // whose kind is not one of the three codes, or when no prefix can be found.
            if (laboratoryAddressId <= 0 || gaugeTypeId <= 0) return null;

            using var db = new SqlConnection(Program.LocalSettings.ConnectionString);
            // ExecuteScalarAsync yields null when the type row is absent, and the switch then
            // sends that to its default branch.
            var kind = await db.ExecuteScalarAsync<int?>(
                "select GaugeType from dbo.gauge_types where Id = @gaugeTypeId", new { gaugeTypeId });
            var code = kind switch {
                (int)GaugeKind.СИ => "SI",
                (int)GaugeKind.ИО => "IO",
                (int)GaugeKind.ВО => "VO",
                _ => null
            };
            if (code is null) return null;

            // Tags of every address are read. The prefix is chosen from this address only, but
            // numbering continues across all addresses sharing the prefix and code. Tags that do
            // not fit TagRe after trimming are dropped.
            var tags = (await db.QueryAsync<(int LaboratoryAddressId, string Tag)>(
                    "select LaboratoryAddressId, Tag from dbo.gauges where Tag is not null"))
                .Select(x => (x.LaboratoryAddressId, M: TagRe.Match(x.Tag.Trim())))
                .Where(x => x.M.Success)
                .ToList();
            // The most frequent prefix at the address wins, and ties go to the alphabetically
            // first; an empty prefix, as in tags like SI004, makes the method return null below.
            var prefix = tags.Where(x => x.LaboratoryAddressId == laboratoryAddressId)
                .GroupBy(x => x.M.Groups[1].Value)
                .OrderByDescending(g => g.Count()).ThenBy(g => g.Key)
                .Select(g => g.Key).FirstOrDefault();
            if (string.IsNullOrEmpty(prefix)) return null;

            // The prefix matches ignoring case, while the code must match exactly. Example: digits
            // 007 and 12 give width 3 and next 13, so the result is prefix + SI013; with no
            // digits, width 3 and next 1 give 001. The format only pads, so after 999 comes 1000.
            var digits = tags.Where(x => x.M.Groups[1].Value.Equals(prefix, StringComparison.OrdinalIgnoreCase)
                                      && x.M.Groups[2].Value == code)
                .Select(x => x.M.Groups[3].Value).ToList();
            var width = digits.Count > 0 ? digits.Max(d => d.Length) : 3;
            // A digit run too long for int parses as 0; DefaultIfEmpty makes the first number 1
            // when nothing matches.
            var next = (digits.Select(d => int.TryParse(d, out var n) ? n : 0).DefaultIfEmpty(0).Max()) + 1;
            return prefix + code + next.ToString(new string('0', width));
        }

        protected override Task ClearAfterCopyAsync(GaugeModel payload)
        {
            //обозначение у копии не дублируется
            payload.Tag = null;
            return base.ClearAfterCopyAsync(payload);
        }

        public override async Task<List<GaugeModel>> GetListAsync(string conditions = null,
            object parameters = null, IDbTransaction transaction = null, string orderBy = null,
            bool useView = true, int? page = null, int? rows = null)
        {
            // Filters and paging apply to the base query; states are then filled for the returned
            // rows within the same transaction, and the lookup is skipped for an empty result.
            var list = await base.GetListAsync(conditions, parameters, transaction, orderBy, useView, page, rows);
            if (list.Count > 0)
                await FillStateTodayAsync(list, transaction);
            return list;
        }

        /// <summary>
        /// Подтягивает состояние на сегодня по подчинённому реестру gauge_states:
        /// последняя запись состояния с датой, не позже сегодняшней.
        /// </summary>
        private static async Task FillStateTodayAsync(List<GaugeModel> list, IDbTransaction transaction)
        {
            // Reusing the transaction's connection keeps the query inside it; otherwise a private
            // connection is created, which Dapper opens for the call.
            var db = transaction?.Connection as SqlConnection
                ?? new SqlConnection(Program.LocalSettings.ConnectionString);
            try {
                // row_number per gauge keeps only the newest state dated today or earlier, the
                // higher Id winning between rows of the same date, so GaugeId is unique and
                // ToDictionary cannot meet duplicates. States of all gauges are read, not just
                // those in the list.
                var states = (await db.QueryAsync<(int GaugeId, string Name)>(
                    @"select s.GaugeId, k.[Name]
                        from (select x.GaugeId, x.StateKindId,
                                     row_number() over (partition by x.GaugeId
                                                        order by x.Period desc, x.Id desc) as rn
                                from dbo.gauge_states x
                               where x.Period <= cast(getdate() as date)) s
                             inner join dbo.gauge_state_kinds k on k.Id = s.StateKindId
                       where s.rn = 1",
                    transaction: transaction)).ToDictionary(x => x.GaugeId, x => x.Name);

                foreach (var item in list)
                    item.StateToday = states.TryGetValue(item.Id, out var name) ? name : NotReceived;
            }
            finally {
                // Only a connection created here is disposed; one taken from the transaction stays
                // with its caller.
                if (transaction?.Connection == null)
                    await db.DisposeAsync();
            }
        }

        /// <summary>
        /// Whitespace-only tags are left untrimmed; RequireFreeTagAtAsync ignores them anyway.
        /// </summary>
        public override Task<int> InsertAsync(GaugeModel payload, IDbTransaction transaction = null)
        {
            if (!string.IsNullOrWhiteSpace(payload?.Tag))
                payload.Tag = payload.Tag.Trim();
            return InsertCheckedAsync(payload, transaction);
        }

        private async Task<int> InsertCheckedAsync(GaugeModel payload, IDbTransaction transaction)
        {
            // The check runs before the insert, so a taken tag throws and nothing is written. For
            // a payload with Id 0 the retired test is skipped and the tag is always checked.
            await RequireFreeTagAsync(payload, transaction);
            return await base.InsertAsync(payload, transaction);
        }

        /// <summary>
        /// Обозначение в макете на адресе прибора не должно быть занято другим
        /// прибором, допущенным к применению. Для прибора, не допущенного к
        /// применению, проверка не выполняется.
        /// </summary>
        private static async Task RequireFreeTagAsync(GaugeModel payload, IDbTransaction transaction)
        {
            if (payload is null) return;
            // An existing gauge whose newest state is retired may keep a tag that another gauge
            // holds.
            if (payload.Id > 0 && await IsRetiredAsync(payload.Id, transaction)) return;
            await RequireFreeTagAtAsync(payload.Id, payload.Tag, payload.LaboratoryAddressId, transaction);
        }

        /// <summary>Прибор не допущен к применению, если его последнее состояние на
        /// сегодня — состояние без допуска (признак IsRetired у вида состояния).</summary>
        private static async Task<bool> IsRetiredAsync(int gaugeId, IDbTransaction transaction)
        {
            var db = transaction?.Connection as SqlConnection
                ?? new SqlConnection(Program.LocalSettings.ConnectionString);
            try {
                // The newest state dated today or earlier decides, the higher Id breaking ties on
                // the same date; a gauge with no such state, or a kind whose IsRetired is null,
                // counts as not retired.
                return (await db.ExecuteScalarAsync<bool?>(
                    @"select top (1) k.IsRetired
                    from dbo.gauge_states x
                         inner join dbo.gauge_state_kinds k on k.Id = x.StateKindId
                   where x.GaugeId = @gaugeId
                     and x.Period <= cast(getdate() as date)
                   order by x.Period desc, x.Id desc",
                    new { gaugeId }, transaction)) ?? false;
            }
            finally {
                if (transaction?.Connection == null)
                    await db.DisposeAsync();
            }
        }

        public static async Task RequireFreeTagAtAsync(int gaugeId, string tag, int laboratoryAddressId, IDbTransaction transaction)
        {
            // Null, empty or whitespace tags are never checked.
            if (string.IsNullOrWhiteSpace(tag)) return;
            var db = transaction?.Connection as SqlConnection
                ?? new SqlConnection(Program.LocalSettings.ConnectionString);
            try {
                // Looks for another gauge at the address with the trimmed tag whose newest state
                // up to today is not retired, with a null IsRetired counting as active. Cross
                // apply drops gauges with no state at all, so they never block a tag. The gauge's
                // own Id is excluded, so saving it with its current tag passes.
                var owner = await db.ExecuteScalarAsync<string>(
                    @"select top (1) g.[Name]
                    from dbo.gauges_vw g
                         cross apply (select top (1) x.StateKindId
                                        from dbo.gauge_states x
                                       where x.GaugeId = g.Id
                                         and x.Period <= cast(getdate() as date)
                                       order by x.Period desc, x.Id desc) ns
                         inner join dbo.gauge_state_kinds k on k.Id = ns.StateKindId
                                                           and isnull(k.IsRetired, 0) = 0
                   where g.LaboratoryAddressId = @laboratoryAddressId
                     and g.Tag = @tag
                     and g.Id <> @gaugeId",
                    new { laboratoryAddressId, tag = tag.Trim(), gaugeId }, transaction);
                // Throws a plain Exception naming the gauge that holds the tag, which stops the
                // save.
                if (owner is not null)
                    throw new Exception($"Обозначение в макете «{tag.Trim()}» на этом адресе уже занято: {owner}. " +
                        "Двум приборам, допущенным к применению, одно обозначение давать нельзя: " +
                        "в протокол они подставляются по нему.");
            }
            finally {
                if (transaction?.Connection == null)
                    await db.DisposeAsync();
            }
        }

        /// <summary>Есть ли у прибора записи состояний, владельцев или поверок.</summary>
        public static async Task<bool> HasMovementsAsync(int gaugeId, IDbTransaction transaction)
        {
            var db = transaction?.Connection as SqlConnection
                ?? new SqlConnection(Program.LocalSettings.ConnectionString);
            try {
                // True when the gauge has at least one row in any of gauge_states, gauge_owners or
                // gauges_checks.
                return await db.ExecuteScalarAsync<bool>(
                    @"select case when exists (select 1 from dbo.gauge_states where GaugeId = @gaugeId)
                                or exists (select 1 from dbo.gauge_owners where GaugeId = @gaugeId)
                                or exists (select 1 from dbo.gauges_checks where GaugeId = @gaugeId)
                              then 1 else 0 end",
                    new { gaugeId }, transaction);
            }
            finally {
                if (transaction?.Connection == null)
                    await db.DisposeAsync();
            }
        }

        /// <summary>
        /// Uses the caller's connection and transaction as given; yields null when the gauge is
        /// missing or has no tag.
        /// </summary>
        public static async Task<string> TagOfAsync(SqlConnection db, IDbTransaction trn, int gaugeId)
        {
            return await db.ExecuteScalarAsync<string>(
                "select Tag from dbo.gauges where Id = @gaugeId", new { gaugeId }, trn);
        }

        public override async Task<bool> UpdateAsync(GaugeModel payload, IDbTransaction transaction = null)
        {
            if (!string.IsNullOrWhiteSpace(payload?.Tag))
                payload.Tag = payload.Tag.Trim();
            // The address is settled first so that the tag check runs against the address that
            // will actually be stored; maintenance kinds are synced only after the base update
            // returned true.
            await RestoreAddressFromRegisterAsync(payload, transaction);
            await RequireFreeTagAsync(payload, transaction);
            var result = await base.UpdateAsync(payload, transaction);
            if (result && payload is not null)
                await SyncMaintenanceKindsAddressAsync(payload, transaction);
            return result;
        }

        /// <summary>
        /// Если у прибора уже есть движения, адрес берётся из сохранённой записи
        /// прибора (gauges.LaboratoryAddressId), а не из карточки.
        /// </summary>
        private static async Task RestoreAddressFromRegisterAsync(GaugeModel payload, IDbTransaction transaction)
        {
            // Unsaved gauges and gauges without states, owners or checks keep the address from the
            // card.
            if (payload is null || payload.Id <= 0) return;
            if (!await HasMovementsAsync(payload.Id, transaction)) return;

            var db = transaction?.Connection as SqlConnection
                ?? new SqlConnection(Program.LocalSettings.ConnectionString);
            try {
                var actual = await db.ExecuteScalarAsync<int?>(
                    "select LaboratoryAddressId from dbo.gauges where Id = @Id", new { payload.Id }, transaction);
                // A missing row (null) leaves the payload as it is. Example: card says 5 and the
                // stored row says 3, so 3 is saved and the mismatch is logged.
                if (actual.HasValue && actual != payload.LaboratoryAddressId) {
                    Program.Log.Info($"Адрес прибора #{payload.Id} в карточке ({payload.LaboratoryAddressId}) " +
                        $"разошёлся с регистром ({actual}), взят регистр");
                    payload.LaboratoryAddressId = actual.Value;
                }
            }
            finally {
                if (transaction?.Connection == null)
                    await db.DisposeAsync();
            }
        }

        /// <summary>
        /// Moves the gauge's maintenance kind rows to its saved address, touching only rows whose
        /// address differs, inside the caller's transaction when there is one.
        /// </summary>
        private static async Task SyncMaintenanceKindsAddressAsync(GaugeModel payload, IDbTransaction transaction)
        {
            var db = new SqlConnection(Program.LocalSettings.ConnectionString);
            if (transaction?.Connection != null)
                db = (SqlConnection)transaction.Connection;
            await db.ExecuteAsync(
                @"update dbo.gauge_maintenance_kinds set LaboratoryAddressId = @LaboratoryAddressId
                   where GaugeId = @Id and LaboratoryAddressId <> @LaboratoryAddressId",
                new { payload.Id, payload.LaboratoryAddressId }, transaction);
            if (transaction?.Connection == null)
                await db.DisposeAsync();
        }

        // Обозначение прибора: <префикс>SI|IO|VO<номер>
        private static readonly Regex TagRe = new(@"^(.*?)(SI|IO|VO)(\d+)$", RegexOptions.Compiled);
    }
}
