/*
 * Guards the commit of applicant claims, edits single claim columns and reads claims for protocol
 * export. The commit check first requires a checklist whose laboratory address belongs to the
 * claim's laboratory and for which a conditions document with a positive HeaderId exists on the
 * claim date. It then loads the claim's parameters and runs each matching active check script
 * against them, before the base checks. SetStatusAsync and SetDatedAsync update one column, reuse
 * the caller's transaction connection when one is given and log the change on a background task.
 * GetWarningsAsync reports other claims sharing the checklist, and GetFgisDocClaimsAsync returns
 * one row per claim and enabled protocol type.
 */
using Dapper;
using DevExpress.XtraEditors;
using Expert.Models;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Documents;
using ExpertModels.Laboratory;
using ExpertModels.Parameters;
using ExpertModels.Vehicle;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using System.Data;
using System.Threading.Tasks;

namespace Expert.Services
{
    public class DocClaimsService : BaseDocCrudService<DocClaimModel>, IDocClaimsService
    {
        /// <summary>
        /// Order matters: structural rules are checked first, the scripted checks next and the base
        /// class checks last, and each failed rule throws with a message naming the claim. The
        /// lookups here pass no transaction, so they run outside the commit transaction.
        /// </summary>
        protected override async Task CheckBeforeCommit(DocClaimModel payload, IDbTransaction transaction)
        {
            // A null payload also fails here, since payload?.CheckListId is then null; the message
            // then shows no claim number.
            if (payload?.CheckListId is null)
            {
                throw new Exception($"Укажите Чек-лист в заявке #{payload?.Id}");
            }

            //--чек-лист---
            if (payload.CheckListId.HasValue)
            {
                DocChecklistModel? checklist = await UiExts
                                                     .GetCrudService<DocChecklistModel>()
                                                     .GetAsync(payload.CheckListId.Value, null);
                if (checklist is null)
                {
                    throw new Exception($"Чек-лист #{payload.CheckListId} не найден для заявке #{payload.Id}");
                }

                //--верификация лабы--
                LaboratoryAddressModel? labAddress = await UiExts
                                    .GetCrudService<LaboratoryAddressModel>()
                                    .GetAsync(checklist.LaboratoryAddressId, null);
                if (labAddress is null)
                {
                    throw new Exception($"Не найден адрес лаборатории #{checklist.LaboratoryAddressId} в Чек-листе #{payload.CheckListId}");
                }

                // The checklist's address must belong to the claim's laboratory: an address of
                // laboratory 5 on a claim of laboratory 7 throws.
                if (labAddress.LaboratoryId != payload.LaboratoryId)
                {
                    throw new Exception($"Чек-лист в заявке #{payload.Id} от другой лаборатории");
                }
                // верифицировать
                DocConditionModel? doc = await new DocConditionsCrudService().GetAptAsync(payload.Dated, checklist.LaboratoryAddressId);
                if (doc is null)
                {
                    throw new Exception($"Не существует документа изменения данных окружения на {payload.Dated:dd.MM.yyyy} " +
                                        $"для адреса лаборатории {payload.LaboratoryAddressName} #{checklist.LaboratoryAddressId}");
                }
            }
            // Runs after the structural checks, so the scripts below see a checklist whose
            // laboratory address has already been validated.
            await ExecuteDocChecksAsync(payload, transaction);

            await base.CheckBeforeCommit(payload, transaction);
        }
        protected override Task ClearAfterCopyAsync(DocClaimModel payload)
        {
            if (payload == null)
            {
                return base.ClearAfterCopyAsync(null);
            }

            return base.ClearAfterCopyAsync(payload);
        }

        /// <summary>
        /// Установить (поменять) статус заявки
        /// </summary>
        /// <param name="claimId"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public async Task<bool> SetStatusAsync(int claimId, StatusModel status, IDbTransaction? transaction = null)
        {
            // A new connection is built first and replaced by the transaction's own connection
            // when there is one, so the update joins the caller's transaction; Dapper opens a
            // closed connection for the call and closes it afterwards.
            SqlConnection db = new(Program.LocalSettings.ConnectionString);
            if (transaction?.Connection != null)
            {
                db = (SqlConnection)transaction.Connection;
            }

            // A null status writes NULL into StatusId.
            var sqlParams = new
            {
                claimId,
                Id = status?.Id
            };
            string sql = @"UPDATE doc_claims SET StatusId = @Id WHERE Id = @claimId";
            int affRows = await db.ExecuteAsync(sql, sqlParams, transaction: transaction);
            // False when no claim row has this Id.
            bool result = affRows > 0;

            // The log entry is written on a thread-pool task that is not awaited and is given no
            // transaction, so the method returns without waiting for it and a logging failure only
            // reaches Program.Log.
            _ = Task.Run(async () =>
            {
                try
                {
                    await new LogsCrudService().InsertAsync(new LogModel()
                    {
                        Operation = LogOperationType.Изменение,
                        Source = TableName,
                        SourceId = claimId,
                        Data = status is null ? null : JsonConvert.SerializeObject(status)
                    });
                }
                catch (Exception ex)
                {
                    Program.Log.Error(ex);
                }
            });
            // Only a connection created here is disposed; a transaction's connection stays with
            // its owner.
            if (transaction?.Connection == null)
            {
                await db.DisposeAsync();
            }

            return result;
        }

        /// <summary>
        /// Установить (поменять) дату заявки
        /// </summary>
        /// <param name="claimId"></param>
        /// <param name="dated"></param>
        /// <returns></returns>
        public async Task<bool> SetDatedAsync(int claimId, DateTime dated, IDbTransaction? transaction = null)
        {
            SqlConnection db = new(Program.LocalSettings.ConnectionString);
            if (transaction?.Connection != null)
            {
                db = (SqlConnection)transaction.Connection;
            }

            // The claim is read through the same transaction and must not be committed yet; the
            // check comes before the update, so a committed claim keeps its date.
            DocClaimModel? doc = await GetAsync(claimId, transaction);
            if (doc.IsCommitted())
            {
                throw new Exception($"Нельзя менять дату в проведенном документе");
            }    

            var sqlParams = new
            {
                claimId,
                dated
            };
            string sql = @"UPDATE doc_claims SET Dated = @dated WHERE Id = @claimId";
            int affRows = await db.ExecuteAsync(sql, sqlParams, transaction: transaction);
            bool result = affRows > 0;

            _ = Task.Run(async () =>
            {
                try
                {
                    await new LogsCrudService().InsertAsync(new LogModel()
                    {
                        Operation = LogOperationType.Изменение,
                        Source = TableName,
                        SourceId = claimId,
                        Data = JsonConvert.SerializeObject(dated)
                    });
                }
                catch (Exception ex)
                {
                    Program.Log.Error(ex);
                }
            });
            if (transaction?.Connection == null)
            {
                await db.DisposeAsync();
            }

            return result;
        }

        /// <summary>
        /// Получить список предупреждений по заявке на наличие дубликатов по Чек-листу
        /// </summary>
        /// <param name="claimId"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public async Task<List<string>> GetWarningsAsync(int claimId)
        {
            var warnings = new List<string>();
            // A missing claim throws, while a claim without a checklist just yields no warnings.
            DocClaimModel? claim = await GetAsync(claimId, null) ?? throw new Exception($"Документ заявителя #{claimId} не найден");
            if (!claim.CheckListId.HasValue)
            {
                return warnings;
            }

            // The claim object supplies both @CheckListId and @Id, so claim 10 with checklist 3
            // finds every other claim with checklist 3 and a non-null HeaderId, excluding itself.
            List<DocClaimModel> list = await GetListAsync(@$" {nameof(DocClaimModel.CheckListId)} = @{nameof(DocClaimModel.CheckListId)} " +
                                                          $" AND {nameof(DocClaimModel.Id)} <> @{nameof(DocClaimModel.Id)} " +
                                                          $" AND {nameof(DocClaimModel.HeaderId)} IS NOT NULL ",
                                                          claim);
            // есть уже существующие заявки с таким-же Чек-лист
            if (list.Any())
            {
                // All duplicates go into one warning, each shown as its number and its date in
                // dd.MM.yyyy form, separated by commas.
                warnings.Add($"Существуют заявки с таким же Чек-листом: " +
                             $"{string.Join(", ", list.Select(s => $"№{s.No} от {s.Dated:dd.MM.yyyy}"))}! ");
            }

            return warnings;
        }

        public async Task<List<FgisDocClaimModel>> GetFgisDocClaimsAsync(List<int> claimsIds)
        {
            // An empty list returns early, which also keeps the query from ending in an empty IN
            // (), which SQL Server rejects.
            if (!claimsIds.Any())
            {
                return [];
            }

            await using SqlConnection db = new(Program.LocalSettings.ConnectionString);

            // The subquery z yields a row with ProtocolType 0 for laboratories with UsePi set and
            // another with ProtocolType 1 for UsePte, each with its own number mask, so a claim
            // whose laboratory uses both comes back twice and one with neither is dropped by the
            // inner join. HasProtocol is 1 when fgis_protocols holds a row of that type for the
            // claim; with none, GROUP BY gives no row, e.HasProtocol is NULL and isnull turns it
            // into 0. The ids are joined into the IN list, so [4, 9] becomes IN (4,9).
            string sql = $@"SELECT c.*,
                           z.ProtocolType,
                           z.FgisPhone,
                           z.PathToScanProtocols,
                           isnull(e.HasProtocol, 0) as HasProtocol,
                           l.LicenseNo as LaboratoryRegNumber,
                           z.NumberMask,
                           z.SendProtocolDelay
                    FROM doc_claims_vw c
                         INNER JOIN laboratories l ON c.LaboratoryId = l.Id
                         INNER JOIN (SELECT ls.LaboratoryId,
                                            0  AS ProtocolType,
                                            ls.FgisPhone,
                                            ls.PathToScanProtocols,
                                            ls.PiMask as NumberMask,
                                            ls.SendProtocolDelay
                                     FROM fgis_laboratory_settings ls
                                     WHERE ls.UsePi = 1
                                     UNION ALL
                                     SELECT ls.LaboratoryId,
                                            1  AS ProtocolType,
                                            ls.FgisPhone,
                                            ls.PathToScanProtocols,
                                            ls.PteMask as NumberMask,
                                            ls.SendProtocolDelay
                                     FROM fgis_laboratory_settings ls
                                     WHERE ls.UsePte = 1) z
                            ON z.LaboratoryId = c.LaboratoryId
                         OUTER APPLY
                         (SELECT (CASE WHEN count(*) = 0 THEN 0 ELSE 1 END) AS HasProtocol
                          FROM fgis_protocols p
                          WHERE p.DocClaimId = c.Id
                          and p.[Type] = z.ProtocolType
                          GROUP BY p.DocClaimId) e
                    WHERE c.Id IN ({string.Join(',', claimsIds)})";
            var lst = await db.QueryAsync<FgisDocClaimModel>(sql);
            return lst.ToList();
        }

        /// <summary>
        /// Builds the input for the check scripts from the checklist, the claim, the vehicle
        /// configuration type and the claim's parameters, then loads and runs each applicable
        /// script in order. A null payload is skipped, but a missing checklist or configuration
        /// type throws.
        /// </summary>
        private async Task ExecuteDocChecksAsync(DocClaimModel? payload, IDbTransaction transaction)
        {
            if (payload == null)
            {
                return;
            }

            if (payload.CheckListId is null)
            {
                throw new Exception($"Укажите Чек-лист в заявке #{payload.Id}");
            }

            DocChecklistModel? checklist = await UiExts.GetCrudService<DocChecklistModel>().GetAsync(payload.CheckListId.Value, null);
            if (checklist is null)
            {
                throw new Exception($"Чек-лист #{payload.CheckListId} не найден для заявке #{payload.Id}");
            }

            // The checklist object supplies @ConfigId, and the subquery maps it to its
            // ConfigTypeId in vehicle_configs, so an unknown configuration or one without a type
            // yields an empty list and throws below.
            List<VehicleConfigTypeModel> configType = await UiExts
                                                  .GetCrudService<VehicleConfigTypeModel>()
                                                  .GetListAsync(@$" x.{nameof(VehicleConfigTypeModel.Id)} = (SELECT a.ConfigTypeId FROM vehicle_configs a WHERE a.{nameof(VehicleConfigModel.Id)} = @{nameof(DocChecklistModel.ConfigId)}) ",
                                                                                checklist);
            if (configType == null || configType.Count == 0)
            {
                throw new Exception($"Тип исполнения для #{checklist.ConfigId} не найден для заявке #{payload.Id}");
            }

            // Parameters are read inside the commit transaction, taking rows whose MasterId equals
            // the claim's Id.
            List<DocClaimParameterModel> claimParams = await UiExts
                                                             .GetEntityService<DocClaimParameterModel>()
                                                             .GetListAsync(@$" {nameof(BaseEntityParameterModel.MasterId)} = @{nameof(DocClaimModel.Id)} ", payload, transaction);

            List<ParameterValueModel> parameters = new List<ParameterValueModel>();

            // Each claim parameter becomes a ParameterValueModel carrying its definition, value,
            // range and output format, with the claim's Id and Name as master.
            foreach (DocClaimParameterModel param in claimParams)
            {
                var pValue = new ParameterValueModel()
                {
                    MasterId = payload.Id,
                    MasterName = payload.Name,
                    ParameterId = param.ParameterId,
                    ParameterName = param.ParameterName,
                    ParameterType = param.ParameterType,
                    ParameterFraction = param.ParameterFraction,
                    ParameterComboValues = param.ParameterComboValues,
                    Value = param.Value,
                    Sort = param.Sort,
                    Tag = param.ParameterTag,
                    OutputFormat = param.OutputFormat,
                    RangeFrom = param.RangeFrom,
                    RangeTo = param.RangeTo,
                };
                parameters.Add(pValue);
            }

            // No conditions are passed to the scripts, and only the first configuration type row
            // is used.
            var eval = new RoslynCheckEvalModel()
            { 
                Checklist = checklist,
                Claim = payload,
                Conditions = null,
                Parameters = parameters,
                ConfigType = configType.FirstOrDefault()
            };

            // проверки сертификата
            List<CheckDocModel> checks = await UiExts.GetCrudService<CheckDocModel>()
                                                     .GetListAsync(@$" {nameof(CheckDocModel.DocType)} = {(int)CheckDocType.ДокументЗаявителя} " +
                                                                   @$" AND ({nameof(CheckDocModel.LaboratoryAddressId)} IS NULL OR " +
                                                                   @$" {nameof(CheckDocModel.LaboratoryAddressId)} = @{nameof(CheckDocModel.LaboratoryAddressId)} ) " +
                                                                   @$" AND {nameof(CheckDocModel.IsActive)} = 1 " +
                                                                   @$" AND @{nameof(payload.Dated)} between {nameof(CheckDocModel.Start)} AND isnull({nameof(CheckDocModel.Expired)}, @{nameof(payload.Dated)}) ",
                                                                               new { payload.Dated, checklist.LaboratoryAddressId }, transaction, " Sort asc ");

            // All check assemblies are prepared first; each is then loaded for its check and
            // disposed by the using block right after it runs, before the next one loads.
            await RoslynCheckDocService.LoadAssembliesAsync(checks);

            foreach (CheckDocModel check in checks)
            {
                using (RoslynLoadedAssembly? loadedAssembly = await RoslynCheckDocService.LoadAssemblyAsync(check))
                {
                    RoslynCheckDocService.ExecuteCode(loadedAssembly.Assembly, eval, check);
                }
            }

            // выполняем сборку мусора, чтоб выгружать сборки из памяти
            RoslynCheckDocService.CollectUnloadedAssemblies();
        }
    }
}
