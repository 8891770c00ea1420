/*
 * Builds the complete list of tagged parameter values for one applicant claim, together with
 * warning and error messages. ExecuteAsync drives the run. It loads the claim, its checklist, the
 * environment conditions and the active parameter definitions into instance fields, then collects
 * values from constants, data paths, document views and reference views. Next it assigns tags,
 * resolves duplicate tags, runs computed expressions, formats values and, when the claim is used,
 * adds images, signers and equipment. The steps share the loaded fields and the _messages list, so
 * each step depends on the ones before it. ClearContext resets that shared state at the end of
 * every run.
 */
using Expert.Models;
using Expert.Services.Interfaces;
using Expert.Utils;
using ExpertModels;
using ExpertModels.Attributes;
using ExpertModels.Documents;
using ExpertModels.Laboratory;
using ExpertModels.Parameters;
using ExpertModels.Vehicle;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using Dapper;

namespace Expert.Services
{
    /// <summary>
    /// One instance serves one claim id. Its other fields are filled during ExecuteAsync and reset
    /// afterwards, so runs are meant to happen one after another, not at the same time.
    /// </summary>
    public class ParametersValuesService
    {
        /// <summary>
        /// MasterName label given to the generated equipment name and inventory-number entries in
        /// SetGaugesAsync.
        /// </summary>
        public const string GaugeParameterName = "Оборудование";

        /// <summary>
        /// MasterName label given to the generated equipment-check entry in SetGaugesAsync.
        /// </summary>
        public const string GaugeCheckParameterName = "Оборудование, поверки";

        /// <summary>
        /// MasterName label given to each generated signer property entry in SetSignersAsync.
        /// </summary>
        public const string SignersParameterName = "Штатное расписание";

        /// <summary>
        /// MasterName label given to the facsimile entry generated for each signer.
        /// </summary>
        public const string SignersSignPhotoName = "Факсимиле";

        /// <summary>
        /// The claim id fixed at construction. Every load and SaveCalcParameters key off this
        /// value.
        /// </summary>
        private readonly int _docClaimId;


        /// <summary>
        /// The fields from here down to _sysOptions are set by SetDocumentsAsync and nulled by
        /// ClearContext, so they hold data only while ExecuteAsync is running.
        /// </summary>
        private DocClaimModel _docClaim;

        private DocChecklistModel _docChecklist;

        private DocConditionModel _docCondition;

        private List<ParameterValueModel> _docParametersValues;

        private List<ParameterValueModel> _refParametersValues;

        private List<ParameterModel> _allParameters;

        private SysOptionModel _sysOptions;

        /// <summary>
        /// Collects warnings and messages from every step. ExecuteAsync clears it at the start,
        /// copies it into the result at the end, and ClearContext empties it again.
        /// </summary>
        private readonly List<ParameterResultMessageModel> _messages = new List<ParameterResultMessageModel>();

        public ParametersValuesService(int docClaimId)
        {
            _docClaimId = docClaimId;
        }

        /// <summary>
        /// Loads the claim and checks that it exists and names a checklist. When useDocClaim is
        /// true the claim must also be committed. The claim's own warnings are recorded as
        /// messages.
        /// </summary>
        private async Task SetDocClaimAsync(bool useDocClaim = true)
        {
            var docClaimsCrud = new DocClaimsService();
            _docClaim = await docClaimsCrud.GetAsync(_docClaimId);

            if (_docClaim == null)
            {
                throw new Exception($"Заявка #{_docClaimId} не найдена");
            }

            // Later steps dereference CheckListId.Value, so a claim without a checklist has to
            // fail here.
            if (!_docClaim.CheckListId.HasValue)
            {
                throw new Exception($"В заявке #{_docClaimId} не указан Чек-лист");
            }

            // With useDocClaim false the committed check is skipped, so an uncommitted claim can
            // still be used as a data source.
            if (useDocClaim)
            {
                if (!_docClaim.IsCommitted())
                {
                    throw new Exception($"Заявка #{_docClaim.Name} не проведена");
                }
            }

            // Each warning string returned for the claim becomes a separate warning message. When
            // the list is empty nothing is added.
            var warnings = await docClaimsCrud.GetWarningsAsync(_docClaimId);

            if (warnings.Any())
            {
                foreach (var warning in warnings)
                {
                    _messages.Add(new ParameterResultMessageModel
                    {
                        MessageType = ParameterResultMessageType.Предупреждение,
                        Message = warning
                    });
                }
            }
        }

        /// <summary>
        /// Loads the checklist named by the claim. The checklist must be committed, and its
        /// laboratory address must resolve to the same laboratory as the claim; otherwise an
        /// exception stops the run.
        /// </summary>
        private async Task SetDocCheckListAsync()
        {
            var docChecklistsCrud = new DocChecklistsCrudService();
            // The null-forgiving operator relies on SetDocClaimAsync having already thrown when
            // CheckListId is empty.
            _docChecklist = await docChecklistsCrud.GetAsync(_docClaim.CheckListId!.Value);

            if (_docChecklist == null)
            {
                throw new Exception($"Чек-лист #{_docClaim.CheckListId.Value} не найден");
            }

            if (!_docChecklist.IsCommitted())
            {
                throw new Exception($"Чек-лист #{_docClaim.CheckListId.Value} не проведен");
            }

            var laboratoryAddress = await UiExts.GetCrudService<LaboratoryAddressModel>().GetAsync(_docChecklist.LaboratoryAddressId);

            if (laboratoryAddress == null)
            {
                throw new Exception($"Чек-лист #{_docClaim.CheckListId.Value} - не найден адрес лаборатории");
            }

            // Compares laboratory ids, not address ids. A checklist from another address of the
            // same laboratory still passes.
            if (laboratoryAddress.LaboratoryId != _docClaim.LaboratoryId)
            {
                throw new Exception($"Лаборатория документа заявителя не совпадает с лабораторий чек-листа");
            }
        }

        /// <summary>
        /// Loads the environment-conditions document chosen by GetAptAsync for the claim date and
        /// the checklist's laboratory address. If none is returned, the run fails with the date and
        /// address in the message.
        /// </summary>
        private async Task SetDocConditionsAsync()
        {
            var docConditionsCrud = new DocConditionsCrudService();
            _docCondition =
                await docConditionsCrud.GetAptAsync(_docClaim.Dated, _docChecklist.LaboratoryAddressId);

            if (_docCondition == null)
            {
                throw new Exception($"Не существует документа изменения данных окружения на {_docClaim.Dated:dd.MM.yyyy} " +
                    $"для адреса лаборатории {_docChecklist.LaboratoryAddressName} #{_docChecklist.LaboratoryAddressId}");
            }
        }

        /// <summary>
        /// Reads the values stored in the checklist, condition and claim documents in one query.
        /// Each row's origin is marked by a literal SourceType code, which Dapper maps onto the
        /// SourceType property.
        /// </summary>
        private async Task SetDocParametersValuesAsync(bool useDocClaim = true)
        {
            await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);

            // The claim branch is filtered by @useDocClaim = 1 in SQL, so with useDocClaim false
            // the claim's own stored values are left out.
            var environment = await db.QueryAsync<ParameterValueModel>(@"select 6 as SourceType, ParameterId, [Value], MasterId, MasterName, ParameterName, ParameterType, ParameterFraction, ParameterComboValues, Sort, OutputFormat, RangeFrom, RangeTo from doc_checklists_conditions_vw where MasterId = @docCheckListId
                union all
                select 6 as SourceType, ParameterId, [Value], MasterId, MasterName, ParameterName, ParameterType, ParameterFraction, ParameterComboValues, Sort, OutputFormat, RangeFrom, RangeTo from doc_checklists_parameters_vw where MasterId = @docCheckListId
                union all
                select 5 as SourceType, ParameterId, [Value], MasterId, MasterName, ParameterName, ParameterType, ParameterFraction, ParameterComboValues, Sort, OutputFormat, RangeFrom, RangeTo from doc_conditions_parameters_vw where MasterId = @docConditionsId
                union all
                select 9 as SourceType, ParameterId, [Value], MasterId, MasterName, ParameterName, ParameterType, ParameterFraction, ParameterComboValues, Sort, OutputFormat, RangeFrom, RangeTo from doc_claims_parameters_vw where MasterId = @docClaimId and @useDocClaim = 1", new
            {
                docCheckListId = _docChecklist.Id,
                docConditionsId = _docCondition.Id,
                docClaimId = _docClaim.Id,
                useDocClaim
            });

            // The raw stored value is replaced in place by its DeserializeValue result before the
            // list is kept.
            _docParametersValues = environment.Select(s =>
            {
                s.Value = s.DeserializeValue();
                return s;
            }).ToList();
        }

        /// <summary>
        /// Reads values attached to the reference records the claim points to (broker, vehicle
        /// brand, category, engine, frame, model). Each branch is marked by its own literal
        /// SourceType code.
        /// </summary>
        private async Task SetRefParametersValuesAsync()
        {
            await using var db = new SqlConnection(Program.LocalSettings.ConnectionString);

            // The claim object itself is the Dapper parameter source, so @BrokerId, @BrandId,
            // @CategoryId, @EngineId, @FrameId and @ModelId are bound from claim properties of the
            // same names.
            var env = await db.QueryAsync<ParameterValueModel>(@"select  7 as SourceType, ParameterId, [Value], MasterId, MasterName, ParameterName, ParameterType, ParameterFraction, ParameterComboValues, Sort, OutputFormat, RangeFrom, RangeTo from brokers_parameters_vw where MasterId = @BrokerId
                    union all
                    select  1 as SourceType, ParameterId, [Value], MasterId, MasterName, ParameterName, ParameterType, ParameterFraction, ParameterComboValues, Sort, OutputFormat, RangeFrom, RangeTo from vehicle_brands_parameters_vw where MasterId = @BrandId
                    union all
                    select  8 as SourceType, ParameterId, [Value], MasterId, MasterName, ParameterName, ParameterType, ParameterFraction, ParameterComboValues, Sort, OutputFormat, RangeFrom, RangeTo from vehicle_categories_conditions_vw where MasterId = @CategoryId
                    union all
                    select  8 as SourceType, ParameterId, [Value], MasterId, MasterName, ParameterName, ParameterType, ParameterFraction, ParameterComboValues, Sort, OutputFormat, RangeFrom, RangeTo from vehicle_categories_parameters_vw where MasterId = @CategoryId
                    union all
                    select  4 as SourceType, ParameterId, [Value], MasterId, MasterName, ParameterName, ParameterType, ParameterFraction, ParameterComboValues, Sort, OutputFormat, RangeFrom, RangeTo from vehicle_engines_parameters_vw where MasterId = @EngineId
                    union all
                    select  3 as SourceType, ParameterId, [Value], MasterId, MasterName, ParameterName, ParameterType, ParameterFraction, ParameterComboValues, Sort, OutputFormat, RangeFrom, RangeTo from vehicle_frames_parameters_vw where MasterId = @FrameId
                    union all
                    select  2 as SourceType, ParameterId, [Value], MasterId, MasterName, ParameterName, ParameterType, ParameterFraction, ParameterComboValues, Sort, OutputFormat, RangeFrom, RangeTo from vehicle_models_parameters_vw where MasterId = @ModelId", _docClaim);

            // Replaces each stored value with its deserialized form, just as the document values
            // are handled.
            _refParametersValues = env.Select(s =>
            {
                s.Value = s.DeserializeValue();
                return s;
            }).ToList();
        }

        private async Task SetAllParametersAsync()
        {
            var parametersCrud = new ParametersService();
            var parameters = await parametersCrud.GetListAsync(" IsActive = 1 and @Dated between Start and isnull(Expired, CONVERT(DATE, '9999-12-31', 120)) ", _docClaim);
            _allParameters = parameters;
        }

        /// <summary>
        /// System options are read once per run. SetGaugesAsync uses them to decide whether the
        /// configuration type filters the equipment.
        /// </summary>
        private async Task SetSysOptionsAsync()
        {
            var sysOptionsCrud = new SysOptionsCrudService();
            _sysOptions = await sysOptionsCrud.GetCurrentAsync();
        }

        /// <summary>
        /// The load order is required. The checklist needs the claim's CheckListId, the conditions
        /// need the checklist's address, and the value queries need the ids of all three documents.
        /// </summary>
        private async Task SetDocumentsAsync(bool useDocClaim = true)
        {
            await SetSysOptionsAsync();

            await SetDocClaimAsync(useDocClaim);

            await SetDocCheckListAsync();

            await SetDocConditionsAsync();

            await SetDocParametersValuesAsync(useDocClaim);

            await SetRefParametersValuesAsync();

            await SetAllParametersAsync();
        }

        /// <summary>
        /// Builds the path-dictionary key for step i by joining the first i path segments with "|".
        /// For example, ["DocClaimModel","X","Y"] with i = 2 gives "DocClaimModel|X". A null array
        /// or a negative i gives null, and i = 0 gives an empty string.
        /// </summary>
        private string SourceName(string[] s, int i)
        {
            if (s == null)
            {
                return null;
            }

            if (i < 0)
            {
                return null;
            }

            var res = string.Join("|", s.Take(i));

            return res;
        }

        /// <summary>
        /// Produces raw values from three places. Path-based definitions (image and predefined) are
        /// resolved by walking object properties. Stored document values and reference values
        /// follow, copied into new models. Tags are not set here; SetParametersTags sets them
        /// later.
        /// </summary>
        private async Task<List<ParameterValueModel>> GetParametersValuesAsync()
        {
            //пустой результат
            var result = new List<ParameterValueModel>();

            //Словарь для подстановки значений из путей  
            var pathDictionary = new Dictionary<string, object>
            {
                {"DocChecklistModel", _docChecklist},
                {"DocClaimModel", _docClaim},
                {"DocConditionModel", _docCondition}
            };

            // Keyed by referenced type name and id, for example "T|42". If two different paths
            // reach the same referenced record, it is loaded only once per run.
            var cacheDict = new Dictionary<string, object>();

            // Пробегаем по реквизитам -
            // разбираем путь на составляющие
            // последовательно достаем значения почти пока не достигнем tag
            // Получаем значение
            foreach (var parameter in _allParameters.Where(w => w.Source == SourceType.Изображение 
                                                                || w.Source == SourceType.Предопределенный))
            {
                // Every image or predefined definition must have a data path. A single blank path
                // stops the whole run.
                if (string.IsNullOrWhiteSpace(parameter.Path))
                {
                    throw new Exception($"У реквизита {parameter.Name} #{parameter.Id} не задан параметр 'Путь к данным'");
                }

                //путь
                var path = parameter.Path.Split("|", StringSplitOptions.RemoveEmptyEntries).Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();

                //корневой элемент указывает на начальный источник данных для поиска
                var rootSource = path[0];

                // The first path segment must be one of the three root names seeded in
                // pathDictionary; any other root throws.
                if (!pathDictionary.ContainsKey(rootSource))
                {
                    throw new Exception($"Не удалось определить сущность для {rootSource} параметра {parameter.Name} #{parameter.Id}");
                }

                //корневой DbModel
                var source = pathDictionary[rootSource];

                //для отчета
                var masterId = source.GetValue<object>("Id");
                // The root entity's Id and Name are kept and reported as MasterId and MasterName
                // on the resulting value, whatever the path goes on to read.
                var masterName = source.GetValue<object>("Name");

                // Each pass reads the property named by path[i] from the entity stored under the
                // key of the preceding segments. With a path of only the root segment the loop
                // does not run, and no value is produced for that definition.
                for (var i = 1; i < path.Length; i++)
                {

                    var currentSource = SourceName(path, i);
                    // The key must already exist. For i = 1 it is the root. For deeper steps it
                    // was stored by the previous pass, which happens only when that previous
                    // property carries a SourceAttribute.
                    source = pathDictionary[currentSource];

                    object partValue = null;

                    // A null source means an earlier reference was empty. partValue then stays
                    // null, and the definition ends with a null value instead of an error.
                    if (source != null)
                    {
                        var propertyName = path[i];

                        // A property name missing on the current entity's type is treated as a
                        // broken path and throws.
                        var propertyExists = source.GetType().IsPropertyExists(propertyName);

                        if (!propertyExists)
                        {
                            throw new Exception($"Не удалось найти свойство {propertyName} у параметра {parameter.Name} #{parameter.Id}");
                        }

                        partValue = source.GetValue<object>(propertyName);

                        var prop = source.GetType().GetProperty(propertyName);
                        // The SourceAttribute type marks the property as a reference. Its value is
                        // then treated as the id of a record of that type, which the next path
                        // segment will read from.
                        var isViewFieldType = prop?.GetCustomAttribute<SourceAttribute>()?.Type;

                        // Example: at current key "DocClaimModel" and property "X", the entity
                        // loaded for X is stored under "DocClaimModel|X", and the next segment
                        // looks it up there.
                        var pathDictionaryKey = currentSource + "|" + propertyName;

                        //если это ссылка на справочник и значение не заполнено - закешируем такое
                        if (isViewFieldType != null && partValue == null)
                        {
                            // An empty reference is stored as null under its key, so a deeper step
                            // finds a null source instead of failing the lookup.
                            pathDictionary.TryAdd(pathDictionaryKey, null);
                        }
                        else if (isViewFieldType != null && partValue != null)
                        {
                            // When another definition has already resolved this prefix, the stored
                            // entity is reused and nothing is loaded.
                            if (!pathDictionary.ContainsKey(pathDictionaryKey))
                            {
                                //проверяем, не получали ли мы уже раньше эту сущность
                                var cacheKey = $"{isViewFieldType.Name}|{partValue}";

                                // Same type and id reached through a different prefix: the cached
                                // entity is linked under the new key without a load.
                                if (cacheDict.ContainsKey(cacheKey))
                                {
                                    pathDictionary.Add(pathDictionaryKey, cacheDict[cacheKey]);
                                }
                                else
                                {
                                    // The CRUD service for the referenced type is found by
                                    // reflection and created with its parameterless constructor. A
                                    // missing type or a failed creation throws and names the type.
                                    var crudServiceType = isViewFieldType.GetCrudServiceType();

                                    if (crudServiceType == null)
                                    {
                                        throw new Exception($"Для типа {isViewFieldType.Name} не найден crud");
                                    }

                                    var instance = Activator.CreateInstance(crudServiceType);

                                    if (instance == null)
                                    {
                                        throw new Exception($"Не удалось инициализировать crud для типа {isViewFieldType.Name}");
                                    }

                                    var methodGetAsync = crudServiceType.GetMethod("GetAsync");

                                    if (methodGetAsync == null)
                                    {
                                        throw new Exception($"Не найдет метод GetAsync у типа {crudServiceType.Name}");
                                    }

                                    // GetAsync is invoked with the reference value as its first
                                    // argument and null as its second. The call result is treated
                                    // as a Task so that it can be awaited.
                                    var getResult = (Task)methodGetAsync.Invoke(instance, [partValue, null]);

                                    if (getResult == null)
                                    {
                                        throw new Exception($"Не удалось инициализировать метод GetAsync у типа {crudServiceType.Name}");
                                    }

                                    // The task must complete before its result is read. An
                                    // exception from the load surfaces here and ends the run.
                                    await getResult;

                                    // The loaded entity is taken from the completed task's Result
                                    // property by name, because the generic task type is known
                                    // only at runtime.
                                    var entity = getResult.GetValue<Task>("Result");

                                    // Both stores are guarded against existing keys, so a repeated
                                    // type and id or prefix never throws on Add.
                                    if (!cacheDict.ContainsKey(cacheKey))
                                    {
                                        cacheDict.Add(cacheKey, entity);
                                    }

                                    if (!pathDictionary.ContainsKey(pathDictionaryKey))
                                    {
                                        pathDictionary.Add(pathDictionaryKey, entity);
                                    }
                                }
                            }


                        }
                    }

                    //последний слой - присваиваем результат
                    if (i == path.Length - 1)
                    {
                        // Only the final segment yields a value, built from the definition's
                        // metadata and the last property read. Intermediate steps only move
                        // through references.
                        result.Add(new ParameterValueModel
                        {
                            MasterId = Convert.ToInt32(masterId),
                            MasterName = Convert.ToString(masterName),
                            ParameterId = parameter.Id,
                            ParameterName = parameter.Name,
                            ParameterType = parameter.Type,
                            ParameterFraction = parameter.Fraction,
                            ParameterComboValues = parameter.ComboValues,
                            Value = partValue,
                            Sort = parameter.Sort,
                            SourceType = parameter.Source,
                            OutputFormat = parameter.OutputFormat,
                            RangeFrom = parameter.RangeFrom,
                            RangeTo = parameter.RangeTo
                        });
                    }

                    // Reset so that a value read at one step cannot carry over into the next pass.
                    partValue = null;
                }
            }

            //присваеваем реквизиты из документов заполняемых пользователем
            foreach (var p in _docParametersValues)
            {
                // User-entered document values are appended with their own metadata and
                // SourceType, so ProceedDuplicates can later rank them.
                result.Add(new ParameterValueModel
                {
                    MasterId = p.MasterId,
                    MasterName = p.MasterName,
                    ParameterId = p.ParameterId,
                    ParameterName = p.ParameterName,
                    ParameterType = p.ParameterType,
                    ParameterFraction = p.ParameterFraction,
                    ParameterComboValues = p.ParameterComboValues,
                    Value = p.Value,
                    Sort = p.Sort,
                    SourceType = p.SourceType,
                    OutputFormat = p.OutputFormat,
                    RangeFrom = p.RangeFrom,
                    RangeTo = p.RangeTo
                });
            }

            // Reference-record values are appended last. They never win over claim or checklist
            // entries, and among the other sources the earlier list position is kept.
            foreach (var r in _refParametersValues)
            {
                result.Add(new ParameterValueModel
                {
                    MasterId = r.MasterId,
                    MasterName = r.MasterName,
                    ParameterId = r.ParameterId,
                    ParameterName = r.ParameterName,
                    ParameterType = r.ParameterType,
                    ParameterFraction = r.ParameterFraction,
                    ParameterComboValues = r.ParameterComboValues,
                    Value = r.Value,
                    Sort = r.Sort,
                    SourceType = r.SourceType,
                    OutputFormat = r.OutputFormat,
                    RangeFrom = r.RangeFrom,
                    RangeTo = r.RangeTo
                });
            }

            // The list can hold several entries with the same parameter. Duplicates are resolved
            // by tag only after SetParametersTags.
            return result;
        }

        /// <summary>
        /// Runs computed definitions in ascending Sort order against the list built so far. Each
        /// result is appended to that same list, so a later expression can read the results of
        /// earlier ones.
        /// </summary>
        private async Task ExecuteRoslynCodeAsync(List<ParameterValueModel> parametersValues)
        {
            //проверяем реквизиты вычисляемого типа 
            var calcParameters = _allParameters
                .Where(w => w.Source == SourceType.Вычисляемый)
                .OrderBy(o => o.Sort)
                .ToList();

            // Prepares assemblies for all computed definitions before the loop. It sits outside
            // the try, so a failure here propagates to ExecuteAsync and ends the run.
            await RoslynCodeService.EnsureAssembliesAsync(calcParameters);

            // The finally block releases unloaded assemblies even when an exception escapes the
            // loop.
            try
            {
                foreach (var calcParameter in calcParameters)
                {
                    try
                    {
                        //если нет кода, публикуем предупреждение
                        if (string.IsNullOrWhiteSpace(calcParameter.Expression))
                        {
                            // A definition without an expression is not an error. It is reported
                            // as a message and still gets an entry with a null value, so its tag
                            // exists in the output.
                            _messages.Add(new ParameterResultMessageModel
                            {
                                MessageType = ParameterResultMessageType.Сообщение,
                                Message = $"Вычисляемый реквизит {calcParameter.Name} #{calcParameter.Id} не имеет выражения"
                            });

                            parametersValues.Add(new ParameterValueModel
                            {
                                ParameterId = calcParameter.Id,
                                ParameterName = calcParameter.Name,
                                ParameterType = calcParameter.Type,
                                ParameterFraction = calcParameter.Fraction,
                                ParameterComboValues = calcParameter.ComboValues,
                                Value = null,
                                Sort = calcParameter.Sort,
                                SourceType = SourceType.Вычисляемый,
                                Tag = calcParameter.Tag,
                                OutputFormat = calcParameter.OutputFormat,
                                RangeFrom = calcParameter.RangeFrom,
                                RangeTo = calcParameter.RangeTo,
                                Id = -calcParameter.Id
                            }); ;

                            continue;
                        }

                        // The expression sees the three loaded documents and the live values list,
                        // not a copy. Values appended by earlier computed definitions are visible
                        // to it.
                        var eval = new RoslynEvalModel
                        {
                            Checklist = _docChecklist,
                            Claim = _docClaim,
                            Conditions = _docCondition,
                            Parameters = parametersValues
                        };

                        // The loaded assembly is disposed at the end of each iteration, and the
                        // finally block then collects it.
                        using var loaded = await RoslynCodeService.LoadAssemblyAsync(calcParameter);

                        var result = RoslynCodeService.ExecuteCode(loaded.Assembly, eval);

                        // Id is set to the negative definition id. These entries never share an Id
                        // with the sequential positive ids from SetParametersTags, which matters
                        // because ProceedDuplicates removes entries by Id.
                        parametersValues.Add(new ParameterValueModel
                        {
                            ParameterId = calcParameter.Id,
                            ParameterName = calcParameter.Name,
                            ParameterType = calcParameter.Type,
                            ParameterFraction = calcParameter.Fraction,
                            ParameterComboValues = calcParameter.ComboValues,
                            Value = result,
                            Sort = calcParameter.Sort,
                            SourceType = SourceType.Вычисляемый,
                            Tag = calcParameter.Tag,
                            OutputFormat = calcParameter.OutputFormat,
                            RangeFrom = calcParameter.RangeFrom,
                            RangeTo = calcParameter.RangeTo,
                            Id = -calcParameter.Id
                        }); ;
                    }
                    catch (ParametersWarningException e)
                    {
                        // A warning exception still produces an entry, holding the exception's
                        // DefaultValue. The message text is also recorded as a warning.
                        Program.Log.Error(e);

                        parametersValues.Add(new ParameterValueModel
                        {
                            ParameterId = calcParameter.Id,
                            ParameterName = calcParameter.Name,
                            ParameterType = calcParameter.Type,
                            ParameterFraction = calcParameter.Fraction,
                            ParameterComboValues = calcParameter.ComboValues,
                            Value = e.DefaultValue,
                            Sort = calcParameter.Sort,
                            SourceType = SourceType.Вычисляемый,
                            Tag = calcParameter.Tag,
                            OutputFormat = calcParameter.OutputFormat,
                            RangeFrom = calcParameter.RangeFrom,
                            RangeTo = calcParameter.RangeTo,
                            Id = -calcParameter.Id
                        });

                        _messages.Add(new ParameterResultMessageModel
                        {
                            MessageType = ParameterResultMessageType.Предупреждение,
                            Message = $"Предупреждение при вычислении реквизита {calcParameter.Name} #{calcParameter.Id}: {e.Message}"
                        });
                    }
                    catch (Exception e)
                    {
                        // Any other failure adds no entry for this definition. An error message
                        // with the stack trace is recorded, and the loop goes on to the next
                        // definition.
                        Program.Log.Error(e);

                        _messages.Add(new ParameterResultMessageModel
                        {
                            MessageType = ParameterResultMessageType.Ошибка,
                            Message = $"Ошибка при вычислении реквизита {calcParameter.Name} #{calcParameter.Id}: {e.Message}\r\n{e.StackTrace}"
                        });

                        continue;
                    }
                }
            }
            finally
            {
                // Runs once after all computed definitions, whether the loop ended normally or by
                // an exception.
                RoslynCodeService.CollectUnloadedAssemblies();
            }
        }

        /// <summary>
        /// Copies each entry's tag from its definition and numbers every entry from 1 in list
        /// order, including entries that are removed afterwards. Entries whose definition is not
        /// active on the claim date, or whose tag is blank, are dropped.
        /// </summary>
        private void SetParametersTags(List<ParameterValueModel> parameters)
        {
            var s = 1;
            var needRemove = new List<ParameterValueModel>();

            foreach (var p in parameters)
            {
                var parameter = _allParameters.FirstOrDefault(f => f.Id == p.ParameterId);

                p.Tag = parameter?.Tag;
                // The running number gives each entry a unique Id before deduplication. For
                // example, with five entries of which the third is dropped, the kept ones have Ids
                // 1, 2, 4 and 5.
                p.Id = s++;

                // Removal is deferred to a second loop because the list cannot be changed while
                // the foreach is iterating over it.
                if (string.IsNullOrWhiteSpace(p.Tag))
                {
                    needRemove.Add(p);
                }
            }

            foreach (var r in needRemove)
            {
                parameters.Remove(r);
            }
        }

        /// <summary>
        /// For every tag that appears more than once, one entry is kept and the rest are removed.
        /// An applicant-document entry wins first, then a checklist entry, then the first of the
        /// others. The choice is reported with error or warning messages.
        /// </summary>
        private void ProceedDuplicates(List<ParameterValueModel> parameters)
        {
            // Grouping is by Tag alone. Entries of different parameters that share a tag are
            // treated as duplicates of each other.
            var duplicates = parameters
                .GroupBy(t => t.Tag)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .ToList();

            foreach (var duplicate in duplicates)
            {
                //фильтруем
                var allDuplicatesParameters = parameters.Where(w => w.Tag == duplicate).ToList();
                var docClaimDuplicateParameters = allDuplicatesParameters.Where(w => w.SourceType == SourceType.ДокументЗаявителя).ToList();

                // Several applicant-document entries for one tag are reported as an error. The
                // first of them is still kept.
                if (docClaimDuplicateParameters.Count > 1)
                {
                    _messages.Add(new ParameterResultMessageModel
                    {
                        MessageType = ParameterResultMessageType.Ошибка,
                        Message = $"В документах заявителя реквизит {duplicate} встречается более 1 раза"
                    });
                }

                // FirstOrDefault keeps list order, so "first" means the entry that was added
                // earliest.
                var docClaimNeedParameter = docClaimDuplicateParameters.FirstOrDefault();

                var docChecklistDuplicateParameters = allDuplicatesParameters.Where(w => w.SourceType == SourceType.ДокументЧекЛист).ToList();

                if (docChecklistDuplicateParameters.Count > 1)
                {
                    _messages.Add(new ParameterResultMessageModel
                    {
                        MessageType = ParameterResultMessageType.Ошибка,
                        Message = $"В чеклисте реквизит {duplicate} встречается более 1 раза"
                    });
                }

                var docChecklistNeedParameter = docChecklistDuplicateParameters.FirstOrDefault();

                //the others
                var otherDuplicatesParameters = allDuplicatesParameters
                    .Where(w => w.SourceType != SourceType.ДокументЧекЛист
                                && w.SourceType != SourceType.ДокументЗаявителя)
                    .ToList();

                // A winning applicant-document entry is kept silently. Only the fallbacks to the
                // checklist or to another source produce a warning.
                ParameterValueModel needParameter = null;

                //приоритет за документом заявителя
                if (docClaimNeedParameter != null)
                {
                    needParameter = docClaimNeedParameter;
                }

                //для остальных - приоритет у чеклиста
                if (needParameter == null && docChecklistNeedParameter != null)
                {
                    needParameter = docChecklistNeedParameter;

                    _messages.Add(new ParameterResultMessageModel
                    {
                        MessageType = ParameterResultMessageType.Предупреждение,
                        Message = $"Реквизит {duplicate} встречается более 1 раза. Взяли из чек-листа"
                    });
                }

                // Reached when neither document supplied the tag. The warning is added even if
                // there is no other entry, although a duplicated tag always has at least one.
                if (needParameter == null)
                {
                    needParameter = otherDuplicatesParameters.FirstOrDefault();

                    _messages.Add(new ParameterResultMessageModel
                    {
                        MessageType = ParameterResultMessageType.Предупреждение,
                        Message = $"Реквизит {duplicate} встречается более 1 раза. Взяли первый попавшийся"
                    });
                }

                if (needParameter != null)
                {
                    // Every entry under the tag except the winner is removed, matched by Id. This
                    // relies on Ids being unique: positive from SetParametersTags, negative for
                    // computed entries.
                    var needRemove = allDuplicatesParameters.Where(w => w.Id != needParameter.Id).ToList();

                    foreach (var tr in needRemove)
                    {
                        parameters.RemoveAll(r => r.Id == tr.Id);
                    }
                }

            }
        }

        /// <summary>
        /// Reports each tag that is still duplicated after all entries have been added, for example
        /// generated equipment or signer tags colliding with others. Nothing is removed.
        /// </summary>
        private void ProceedDuplicatesAbs(List<ParameterValueModel> parameters)
        {
            var duplicates = parameters
                .GroupBy(t => t.Tag)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .ToList();

            foreach (var duplicate in duplicates)
            {
                _messages.Add(new ParameterResultMessageModel
                {
                    MessageType = ParameterResultMessageType.Ошибка,
                    Message = $"Тэг '{duplicate}' встречается более 1 раза"
                });
            }
        }

        /// <summary>
        /// For each image entry with a value, looks up the file record and sets Filename. The value
        /// must be an int file id, and the file must be a photograph; otherwise the run fails.
        /// </summary>
        private async Task SetImagesAsync(List<ParameterValueModel> resultParameters)
        {
            var filesCrudService = new FilesCrudService();

            foreach (var resultParameter in resultParameters.Where(w => w.SourceType == SourceType.Изображение))
            {
                if (resultParameter.Value != null)
                {
                    int fileId;
                    // Only a boxed int is accepted. Another numeric type such as long or decimal
                    // is rejected with a message pointing at the data path.
                    switch (resultParameter.Value)
                    {
                        case int: fileId = (int)resultParameter.Value; break;
                        default: throw new Exception("Значение реквизита изображения " +
                                                     $"{resultParameter.ParameterName} #{resultParameter.ParameterId} " +
                                                     "должно быть числом - проверьте путь к данным");
                    }

                    var file = await filesCrudService.GetAsync(fileId);

                    if (file == null)
                    {
                        throw new Exception("Не найдена запись о файле для " +
                                            $"{resultParameter.ParameterName} #{resultParameter.ParameterId} - проверьте путь к данным");
                    }

                    // A file of any other type, such as a facsimile, is rejected for image
                    // parameters.
                    if (file.Type != FileType.Фотография)
                    {
                        throw new Exception("Значение " +
                                            $"{resultParameter.ParameterName} #{resultParameter.ParameterId} " +
                                            "не является фотографией");
                    }

                    // Value keeps the file id; only Filename is filled in. SetParametersFormat
                    // skips image entries so that the id stays an int for this step.
                    resultParameter.Filename = file.Filename;
                }
            }
        }

        /// <summary>
        /// Stores each computed value for the claim unless a row with the same ParameterId already
        /// exists. Existing rows are left as they are, so a value saved in an earlier run is never
        /// overwritten.
        /// </summary>
        public async Task SaveCalcParameters(List<ParameterValueModel> parameters)
        {
            var calcParameters = parameters.Where(w => w.SourceType == SourceType.Вычисляемый);

            var docClaimParametersCrud = UiExts.GetEntityService<DocClaimParameterModel>();

            var existsParameters =
                await docClaimParametersCrud.GetListAsync(" MasterId = @_docClaimId ", new { _docClaimId });

            foreach (var cp in calcParameters)
            {
                // The existing rows are read once before the loop, and the check compares
                // parameter ids only.
                if (existsParameters.Any(a => a.ParameterId == cp.ParameterId))
                {
                    continue;
                }

                // The value stored is the one after SetParametersFormat, so formatted numbers and
                // dates are saved as strings.
                await docClaimParametersCrud.InsertAsync(new DocClaimParameterModel
                {
                    MasterId = _docClaimId,
                    ParameterId = cp.ParameterId,
                    ParameterType = cp.ParameterType,
                    Value = cp.Value
                });
            }
        }

        /// <summary>
        /// Runs the whole pipeline and returns the values with all messages. An exception at any
        /// step is logged and turned into one error message; the messages collected before it are
        /// appended after it, and Parameters keeps whatever it held at that point.
        /// </summary>
        public async Task<ParametersResultModel> ExecuteAsync(bool useDocClaim = true)
        {
            var result = new ParametersResultModel
            {
                Messages = new List<ParameterResultMessageModel>()
            };

            // Messages left from a previous run on this instance are discarded first.
            _messages.Clear();

            //get entities
            try
            {
                // Every later step reads the fields filled here, so a load failure skips the rest
                // and goes to the catch.
                await SetDocumentsAsync(useDocClaim);

                //плейсхолдеры сразу в результат
                result.Parameters = _allParameters.Where(w => w.Source == SourceType.Константа).Select(s => new ParameterValueModel
                {
                    ParameterId = s.Id,
                    ParameterName = s.Name,
                    ParameterType = s.Type,
                    ParameterFraction = s.Fraction,
                    ParameterComboValues = s.ComboValues,
                    Value = s.Expression,
                    Sort = s.Sort,
                    SourceType = s.Source,
                    Tag = s.Tag,
                    OutputFormat = s.OutputFormat,
                    RangeFrom = s.RangeFrom,
                    RangeTo = s.RangeTo
                }).ToList();

                var parameters = await GetParametersValuesAsync();

                result.Parameters.AddRange(parameters);

                // Tags must exist before ProceedDuplicates, which groups by tag. Entries without a
                // tag are removed here.
                SetParametersTags(result.Parameters);

                // Deduplicates before computed expressions run, so the expressions see one value
                // per tag.
                ProceedDuplicates(result.Parameters);

                //ищем и выполняем вычисляемые реквизиты
                await ExecuteRoslynCodeAsync(result.Parameters);

                // A second pass settles tags that computed entries duplicated. Their negative Ids
                // keep them apart from the earlier entries during removal.
                ProceedDuplicates(result.Parameters);

                // Formatting happens after computation, so expressions work on raw typed values
                // and the output holds the formatted strings.
                SetParametersFormat(result.Parameters);

                // Image, signer and equipment entries are added only for a real claim run. They
                // are added after formatting, so their values are not reformatted.
                if (useDocClaim)
                {
                    await SetImagesAsync(result.Parameters);

                    await SetSignersAsync(result.Parameters);

                    await SetGaugesAsync(result.Parameters);
                }
                
                //если в созданных поля не встречаются реквизиты, публикуем предупреждение
                result.EmptyParameters = _allParameters.Where(w => result.Parameters.All(a => a.ParameterId != w.Id)).ToList();

                _messages.AddRange(result.EmptyParameters.Select(s => new ParameterResultMessageModel
                {
                    MessageType = ParameterResultMessageType.Сообщение,
                    Message = $"Реквизит {s.Name} #{s.Id} не используется при заполнении данных"
                }));

                // Tags duplicated by the entries added after the second deduplication are only
                // reported here, not resolved.
                ProceedDuplicatesAbs(result.Parameters);

                // Computed values are persisted only when the claim itself is in use.
                if (useDocClaim)
                {
                    await SaveCalcParameters(result.Parameters);
                }
            }
            catch (Exception e)
            {
                // A failure leaves Parameters as far as it was built. It is null if the failure
                // came before the constant entries were created.
                Program.Log.Error(e);

                result.Messages.Add(new ParameterResultMessageModel
                {
                    Message = $"{e.Message}",
                    MessageType = ParameterResultMessageType.Ошибка
                });
            }

            // Step messages go after any exception message, in the order the steps produced them.
            result.Messages.AddRange(_messages);

            // Clears the loaded context and _messages once they have been copied into the result.
            ClearContext();

            return result;
        }

        /// <summary>
        /// Drops every reference loaded for the run and empties the shared message list. Only
        /// _docClaimId survives.
        /// </summary>
        private void ClearContext()
        {
            _docClaim = null;
            _docChecklist = null;
            _docCondition = null;
            _docParametersValues = null;
            _refParametersValues = null;
            _allParameters = null;
            _sysOptions = null;

            _messages.Clear();
        }

        /// <summary>
        /// Formats a check as its document text, then a line break or a space depending on
        /// Delimeter, then the dates in dd.MM.yyyy. One format gives "от &lt;Start&gt; до
        /// &lt;Expired&gt;", the other gives "до &lt;Expired&gt;". A null check gives an empty
        /// string.
        /// </summary>
        private string GaugeCheckToString(GaugesCheckModel check)
        {
            if (check == null)
            {
                return string.Empty;
            }

            // Any format value other than these two throws ArgumentOutOfRangeException.
            var res = check.Format switch
            {
                GaugesCheckDateFormat.ОтДДММГГГГДоДДММГГГГ => $"{check.Document}{(check.Delimeter == DelimeterType.ПереносНаСтроку ? "\r\n" : " ")}" +
                    $"от {check.Start:dd.MM.yyyy} до {check.Expired:dd.MM.yyyy}",
                GaugesCheckDateFormat.ДоДДММГГГГ => $"{check.Document}{(check.Delimeter == DelimeterType.ПереносНаСтроку ? "\r\n" : " ")}" +
                    $"до {check.Expired:dd.MM.yyyy}",
                _ => throw new ArgumentOutOfRangeException()
            };

            return res;
        }

        /// <summary>
        /// Adds name, inventory-number and optional check entries for each operational gauge at the
        /// checklist's laboratory address. When the system option is set, only gauges approved for
        /// the configuration type are included. A gauge that needs checks and has no valid one on
        /// the claim date ends the run.
        /// </summary>
        private async Task SetGaugesAsync(List<ParameterValueModel> resultParameters)
        {
            var gaugeApplicableCrud = UiExts.GetCrudService<GaugeApplicableModel>();

            List<GaugeApplicableModel> gaugeApplicable = null;

            // With the option on, an applicability list is built and acts as a filter further
            // down. With it off, gaugeApplicable stays null and every operational gauge is
            // included.
            if (_sysOptions.UseEquipmentsByConfigTypes)
            {
                
                //определяем тип исполнения
                var vehicleConfigsCrud = new VehicleConfigsService();
                var vehicleConfig = await vehicleConfigsCrud.GetAsync(_docChecklist.ConfigId);

                if (vehicleConfig == null)
                {
                    throw new Exception($"Не найдено исполнение #{_docChecklist.ConfigId}");
                }

                // A row applies when its gauge belongs to this laboratory address, its ConfigTypes
                // list contains the type id (read by OPENJSON after wrapping the comma-separated
                // list in brackets), and the claim date falls in its date range. Example:
                // ConfigTypes "2,5" becomes "[2,5]", which matches type 5.
                gaugeApplicable = await gaugeApplicableCrud.GetListAsync(@" exists (select null from gauges g where g.LaboratoryAddressId = @LaboratoryAddressId and g.Id = x.GaugeId)  AND EXISTS (
                        SELECT null
                        FROM OPENJSON(concat('[',x.ConfigTypes, ']')) 
                        WHERE CAST([value] AS INT) = @ConfigTypeId)  AND @Dated BETWEEN x.DateBegin AND isnull (x.DateEnd, CONVERT (DATE, '9999-12-31', 120))", new
                {
                    LaboratoryAddressId = _docChecklist.LaboratoryAddressId,
                    ConfigTypeId = vehicleConfig.ConfigTypeId,
                    Dated = _docClaim.Dated
                });

                _messages.Add(new ParameterResultMessageModel()
                {
                    Message = "При получении оборудования используется тип исполнения",
                    MessageType = ParameterResultMessageType.Предупреждение
                });
            }
            else
            {
                _messages.Add(new ParameterResultMessageModel()
                {
                    Message = "Тип исполнения не учитывается при формировании списка оборудования",
                    MessageType = ParameterResultMessageType.Предупреждение
                });
            }

            var gaugesCrud = UiExts.GetCrudService<GaugeModel>();
            var gaugeChecksCrud = UiExts.GetCrudService<GaugesCheckModel>();

            // A gauge counts as operational by its latest state dated on or before the claim date.
            // If it has no such state, its earliest state is used instead. Ties on Period are
            // broken by the higher Id.
            var gauges = await gaugesCrud.GetListAsync(
                @" x.LaboratoryAddressId = @LaboratoryAddressId
                and exists (select null
                              from dbo.gauge_states s
                                   inner join dbo.gauge_state_kinds k on k.Id = s.StateKindId
                             where s.GaugeId = x.Id
                               and k.IsOperational = 1
                               and s.Id = coalesce(
                                     (select top (1) z.Id
                                        from dbo.gauge_states z
                                       where z.GaugeId = x.Id
                                         and z.Period <= cast(@Dated as date)
                                       order by z.Period desc, z.Id desc),
                                     (select top (1) z.Id
                                        from dbo.gauge_states z
                                       where z.GaugeId = x.Id
                                       order by z.Period asc, z.Id desc))) ",
                new
                {
                    LaboratoryAddressId = _docChecklist.LaboratoryAddressId,
                    Dated = _docClaim.Dated
                });

            foreach (var gauge in gauges)
            {
                GaugesCheckModel gaugesCheck = null;

                // Gauges with HasChecks false get no check entry and need no valid check.
                if (gauge.HasChecks)
                {
                    // Valid checks are suitable, not revoked, and cover the claim date, with an
                    // open Expired counting as unlimited. Sorting by Start descending puts the
                    // most recently started check first.
                    var gaugesChecks = (await gaugeChecksCrud.GetListAsync(
                        @" GaugeId = @Id 
                                AND IsSuitable = 1
                                AND isnull(IsRevoked, 0) = 0
                                AND @Dated BETWEEN [Start] AND isnull (Expired, CONVERT (DATE, '9999-12-31', 120))", new
                    {
                        gauge.Id,
                        _docClaim.Dated
                    }, orderBy: " Start desc ")).ToList();

                    // This throws even for gauges that the applicability filter below would skip,
                    // because the check lookup runs first.
                    if (gaugesChecks.Count == 0)
                    {
                        throw new Exception($"Для оборудования {gauge.Name} отсутствует поверка на дату {_docClaim.Dated:dd.MM.yyyy}. " +
                            $"Если прибор не используется, переведите его документом в «На поверке» или выведите из эксплуатации.");
                    }

                    // With overlapping checks the one with the latest Start is used, and a warning
                    // names its start date.
                    if (gaugesChecks.Count > 1)
                    {
                        _messages.Add(new ParameterResultMessageModel
                        {
                            MessageType = ParameterResultMessageType.Предупреждение,
                            Message = $"Для оборудования {gauge.Name} существует более одной поверки на дату {_docClaim.Dated:dd.MM.yyyy}. " +
                                $"Берем поверку начинающуюся с {gaugesChecks.FirstOrDefault()?.Start:dd.MM.yyyy}"
                        });
                    }

                    gaugesCheck = gaugesChecks.FirstOrDefault();
                }

                // True when there is no applicability filter or this gauge is in it. The double
                // negative !All(a.GaugeId != id) means some row has this GaugeId.
                if (gaugeApplicable == null || !gaugeApplicable.All(a => a.GaugeId != gauge.Id))
                {
                    var staffGaugeParameter = new ParameterValueModel
                    {
                        MasterId = gauge.Id,
                        MasterName = GaugeParameterName,
                        ParameterName = "Оборудование, наименование",
                        ParameterType = ParameterType.Строка,
                        Value = gauge.GaugeName,
                        Sort = 999,
                        OutputFormat = OutputFormat.ПоУмолчанию,
                        SourceType = SourceType.Предопределенный,
                        Tag = "g_" + gauge.Tag,
                    };
                    // Tags are built from the gauge's own tag. For a gauge tag T they are "g_T",
                    // "g_T_inv" and "g_T_check".
                    resultParameters.Add(staffGaugeParameter);

                    var staffGaugeInvNoParameter = new ParameterValueModel
                    {
                        MasterId = gauge.Id,
                        MasterName = GaugeParameterName,
                        ParameterName = "Оборудование, инв. номер",
                        ParameterType = ParameterType.Строка,
                        Value = gauge.InvNo,
                        Sort = 999,
                        OutputFormat = OutputFormat.ПоУмолчанию,
                        SourceType = SourceType.Предопределенный,
                        Tag = "g_" + gauge.Tag + "_inv",
                    };
                    resultParameters.Add(staffGaugeInvNoParameter);

                    // The check entry is added only when a valid check was found, that is, only
                    // for gauges with HasChecks.
                    if (gaugesCheck != null)
                    {
                        var staffCheckParameter = new ParameterValueModel
                        {
                            MasterId = gaugesCheck.Id,
                            MasterName = GaugeCheckParameterName,
                            ParameterName = "Оборудование, поверка",
                            ParameterType = ParameterType.Строка,
                            Value = GaugeCheckToString(gaugesCheck),
                            Sort = 999,
                            OutputFormat = OutputFormat.ПоУмолчанию,
                            SourceType = SourceType.Предопределенный,
                            Tag = "g_" + gauge.Tag + "_check",
                        };
                        resultParameters.Add(staffCheckParameter);
                    }
                }
            }
        }

        /// <summary>
        /// Adds name-property and facsimile entries for the signers on the staff plan. Per staff
        /// type, the number of signers required on the claim date must exactly equal the number of
        /// staff of that type on the plan. Any mismatch, gap or duplicate ends the run.
        /// </summary>
        private async Task SetSignersAsync(List<ParameterValueModel> parameters)
        {
            var laboratorySignersCountCrud = UiExts.GetCrudService<LaboratorySignersCountModel>();

            // The claim is the query parameter source for @LaboratoryId and @Dated. If several
            // rows cover the date, the first one returned is used.
            var signers = await laboratorySignersCountCrud.GetListAsync(@" x.LaboratoryId = @LaboratoryId  AND @Dated BETWEEN x.DateBegin AND isnull (x.DateEnd, CONVERT (DATE, '9999-12-31', 120))", _docClaim);

            var currentSigners = signers.FirstOrDefault();

            if (currentSigners == null)
            {
                throw new Exception($"Для лаборатории {_docClaim.LaboratoryName} не задано количество подписантов на дату {_docClaim.Dated:dd.MM.yyyy}");
            }

            //вычисляем тип исполнения
            var vehicleConfig = await UiExts.GetCrudService<VehicleConfigModel>()
                .GetAsync(_docChecklist.ConfigId);

            if (vehicleConfig == null)
            {
                throw new Exception($"Не найдено исполнение по #{_docChecklist.ConfigId}");
            }

            //сотрудники
            var staffPlanService = new StaffPlanService();
            // The staff plan is selected by laboratory, checklist address, claim date, claim type
            // and the configuration type of the checklist's vehicle configuration.
            var staffPlan = await staffPlanService.GetStaffPlanNamesAsync(_docClaim.LaboratoryId, _docChecklist.LaboratoryAddressId,
               _docClaim.Dated, _docClaim.ClaimType, vehicleConfig.ConfigTypeId);

            var staffPlanNames = staffPlan;

            if (staffPlanNames.Count == 0)
            {
                throw new Exception($"Для лаборатории {_docClaim.LaboratoryName} не заполнено " +
                    $"штатное расписание на {_docClaim.Dated:dd.MM.yyyy}");
            }

            //дубли 
            var duplicates = staffPlanNames.GroupBy(x => new { x.StaffType, x.StaffId, x.NameShort })
                .Select(g =>
                    new { g.Key.StaffType, g.Key.StaffId, StaffName = g.Key.NameShort, Count = g.Count() })
                .Where(w => w.Count > 1)
                .ToList();


            // The same person listed twice under one staff type stops the run, with one line per
            // duplicate.
            if (duplicates.Count > 0)
            {
                throw new Exception(string.Join("\r\n",
                    duplicates.Select(s => $"Сотрудник {s.StaffName} указан {s.Count} раз в {s.StaffType:G}")));
            }

            // Maps each staff type to the property of the signer-count record that holds its
            // required count. The property is read by name, so each name must match a property of
            // that record.
            var gr = new Dictionary<StaffPlanType, string>
            {
                {StaffPlanType.Руководитель, "BossCnt"},
                {StaffPlanType.Эксперт, "ExpertCnt"},
                {StaffPlanType.Стажер, "Trainee"},
                {StaffPlanType.Представитель, "Agent"},
                {StaffPlanType.Прочие, "Other" }
            };

            foreach (var staff in gr)
            {
                //Current count
                var cc = currentSigners.GetValue<object>(staff.Value);

                // A null count throws; a count of zero or less skips that staff type.
                if (cc == null)
                {
                    throw new Exception($"Количество подписей {staff.Key:G} оказалось null");
                }

                // Convert.ToInt32 accepts any numeric property type. A fractional decimal count
                // would be rounded.
                var count = Convert.ToInt32(cc);

                if (count <= 0)
                {
                    continue;
                }

                var staffForParameter = staffPlanNames.Where(w => w.StaffType == staff.Key).ToList();

                // Both mismatch checks throw. The number of signers must equal the plan count
                // exactly, so Take(count) below always takes the whole list.
                if (staffForParameter.Count < count)
                {
                    throw new Exception($"Количество подписантов ({count}) больше чем по штатному расписанию ({staffForParameter.Count}).");
                }

                if (staffForParameter.Count > count)
                {
                    throw new Exception($"Количество подписантов ({count}) меньше чем по штатному расписанию ({staffForParameter.Count}).");
                }

                //информация
                var propInfo = typeof(StaffPlanNames).GetProperties();

                // Only StaffPlanNames properties that carry a TagAttribute with a non-blank Name
                // become output entries, one entry per signer for each such property.
                var parametersInfo = propInfo.Where(w => !string.IsNullOrWhiteSpace(w.GetCustomAttribute<TagAttribute>()?.Name)).ToList();

                var countedStaffForParameter = staffForParameter.Take(count).ToList();


                var staffNumber = 1;
                // The group prefix is the staff type's TagAttribute name if present, otherwise the
                // enum member name.
                var groupName = staff.Key.GetAttribute<TagAttribute>()?.Name;

                groupName = string.IsNullOrWhiteSpace(groupName) ? staff.Key.ToString("G") : groupName;

                foreach (var countedStaff in countedStaffForParameter)
                {
                    foreach (var parameterInfo in parametersInfo)
                    {
                        //фио
                        var value = Convert.ToString(countedStaff.GetValue<object>(parameterInfo.Name));

                        //тэг
                        var tag = parameterInfo.GetCustomAttribute<TagAttribute>()?.Name;

                        //атрибут описания
                        var displayName = parameterInfo.GetCustomAttribute<DisplayAttribute>()?.Name;

                        displayName = string.IsNullOrWhiteSpace(displayName) ? parameterInfo.Name : displayName;

                        // Tag example: for group prefix G, second signer, property tag P, the tag
                        // is "G2_P". Numbering restarts at 1 for each staff type.
                        var staffParameter = new ParameterValueModel
                        {
                            MasterId = countedStaff.StaffId,
                            MasterName = SignersParameterName,
                            ParameterName = $"{staff.Key:G} {displayName}",
                            ParameterType = ParameterType.Строка,
                            Value = value,
                            Sort = 9999,
                            OutputFormat = OutputFormat.ПоУмолчанию,
                            SourceType = SourceType.Предопределенный,
                            Tag = $"{groupName}{staffNumber}_{tag}"
                        };

                        parameters.Add(staffParameter);
                    }

                    //добавляем еще картинку факсимиле
                    var filesCrud = new FilesCrudService();

                    // Only files linked to this staff member through files_sources with source
                    // 'staff' and typed as facsimile are considered.
                    var files = await filesCrud.GetListAsync(@" EXISTS
                                 (SELECT NULL
                                  FROM files_sources fs
                                  WHERE     fs.Source = 'staff'
                                        AND fs.SourceId = @StaffId
                                        AND fs.FileId = x.Id)
                          AND x.[Type] = @type ", new
                    {
                        type = FileType.Факсимиле,
                        StaffId = countedStaff.StaffId
                    });

                    var rnd = new Random();
                    // With several facsimiles one is chosen at random, so repeated runs can pick
                    // different files. With one it is used. With none, or a null list, there is no
                    // image.
                    var file1 = files?.Count switch
                    {
                        > 1 => files[rnd.Next(files.Count)],
                        1 => files[0],
                        _ => null
                    };

                    if (file1 != null)
                    {
                        // A chosen facsimile must be PNG or JPEG. Any other MIME type stops the
                        // run and names the person.
                        switch (file1.MimeType)
                        {
                            case "image/png":
                            case "image/jpeg":
                                break;
                            default: 
                                throw new Exception($"Факсимиле {countedStaff.NameFull} не является png/jpeg файлом");
                        }
                    }

                    // The sign entry is added even without a file. Its Value and Filename are then
                    // null, and its tag is "G<n>_sign".
                    var signParameter = new ParameterValueModel
                    {
                        MasterId = countedStaff.StaffId,
                        MasterName = SignersSignPhotoName,
                        ParameterName = $"{staff.Key:G} Факсимиле",
                        ParameterType = ParameterType.Строка,
                        Value = file1?.Id,
                        Sort = 9999,
                        OutputFormat = OutputFormat.ПоУмолчанию,
                        SourceType = SourceType.Предопределенный,
                        Tag = $"{groupName}{staffNumber}_sign",
                        Filename = file1?.Filename
                    };

                    parameters.Add(signParameter);

                    // Moves on to the next signer number within the same staff type.
                    staffNumber++;
                }
            }
        }

        /// <summary>
        /// Returns the genitive Russian month name used in spelled-out dates, for example "марта"
        /// for month 3. Month values outside 1 to 12 cannot occur for DateTime, so the throw arm is
        /// only there to complete the switch.
        /// </summary>
        private static string MonthToRuString(DateTime d)
        {
            return d.Month switch
            {
                1 => "января",
                2 => "февраля",
                3 => "марта",
                4 => "апреля",
                5 => "мая",
                6 => "июня",
                7 => "июля",
                8 => "августа",
                9 => "сентября",
                10 => "октября",
                11 => "ноября",
                12 => "декабря",
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        /// <summary>
        /// Turns a date value into a string according to OutputFormat. A null value gives an empty
        /// string. A value that is not a DateTime throws, since a date definition must hold one.
        /// </summary>
        private static string FormatDateTime(ParameterValueModel parameter)
        {
            if (parameter?.Value == null)
            {
                return "";
            }

            //значение в параметре есть всегда 
            DateTime d;

            // Only a boxed DateTime passes. A date stored as a string fails here.
            switch (parameter.Value)
            {
                case DateTime dateTime: d = dateTime; break;
                default:
                    throw new Exception($"Реквизит {parameter.ParameterName} #{parameter.ParameterId} заявлен как дата, но не является датой");
            }

            // A null format leaves ToString(null) to use the general date-time pattern of the
            // current culture. The number-only formats fall into that case.
            string format = null;
            switch (parameter.OutputFormat)
            {
                case OutputFormat.ПоУмолчанию:
                case OutputFormat.ЧислоПлюс: break;
                case OutputFormat.ДатаDDMMYYYY: format = "dd.MM.yyyy"; break;
                case OutputFormat.ДатаDDMMYY: format = "dd.MM.yy"; break;
                // The spelled-out forms are built by interpolation first. The resulting text is
                // then passed as the custom format to ToString below, so its digits, spaces and
                // Cyrillic words are emitted as they are.
                case OutputFormat.ДатаDDMonYYYYg: format = $"{d:dd} {MonthToRuString(d)} {d:yyyy} г."; break;
                // Same as the form above, but the leading zero of the day is removed, for example
                // "05" becomes "5" before the month name.
                case OutputFormat.ДатаDMonYYYYg: format = $"{d.ToString("dd").TrimStart('0')} {MonthToRuString(d)} {d:yyyy} г."; break;
                case OutputFormat.ДатаDDMonYYYY: format = $"{d:dd} {MonthToRuString(d)} {d:yyyy}"; break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // For ДатаDDMMYYYY, a date on the 5th of March gives "05.03." followed by the
            // four-digit year.
            var res = d.ToString(format);
            return res;
        }

        /// <summary>
        /// Turns a decimal value into text. With zero fraction digits the value is rounded to a
        /// whole number; ЧислоПлюс adds a plus sign for positive values. A null value gives an
        /// empty string. Any other boxed type throws, with the type name in the message.
        /// </summary>
        private static string FormatNumber(ParameterValueModel parameter)
        {
            if (parameter?.Value == null)
            {
                return "";
            }

            //значение в параметре есть всегда 
            decimal d;

            switch (parameter.Value)
            {
                case decimal dateTime: d = dateTime; break;
                default:
                    throw new Exception($"Реквизит {parameter.ParameterName} #{parameter.ParameterId} заявлен как число, но не является числом {parameter.Value.GetType().Name}");
            }

            // Convert.ToInt32 rounds half to even: 12.5 gives "12" and 13.5 gives "14". Otherwise
            // the decimal's own string form is used, so its stored scale shows, for example
            // "1.50".
            var value = parameter.ParameterFraction == 0 ? $"{Convert.ToInt32(d)}" : $"{d}";

            switch (parameter.OutputFormat)
            {
                case OutputFormat.ЧислоПлюс:
                    // A plus sign is added only above zero: 5 gives "+5", 0 gives "0", and -3
                    // gives "-3".
                    return d > decimal.Zero ? "+" + value : value;
                case OutputFormat.ПоУмолчанию:
                case OutputFormat.ДатаDDMMYYYY:
                case OutputFormat.ДатаDDMMYY:
                case OutputFormat.ДатаDDMonYYYYg:
                case OutputFormat.ДатаDMonYYYYg:
                case OutputFormat.ДатаDDMonYYYY:
                    return value;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Splits a string value on semicolons, trims each piece and joins the pieces with CRLF.
        /// For example, "a; b;c" gives "a\r\nb\r\nc". A null or blank value gives an empty string.
        /// </summary>
        private static string ParameterWordWrap(ParameterValueModel parameter)
        {
            if (parameter?.Value == null)
            {
                return "";
            }

            var val = Convert.ToString(parameter.Value);

            if (string.IsNullOrWhiteSpace(val))
            {
                return "";
            }

            // Empty pieces are kept, so a trailing semicolon leaves a trailing line break.
            var keyWords = val.Split(';').Select(entry => entry.Trim()).ToArray();

            var res = string.Join("\r\n", keyWords);

            return res;
        }

        /// <summary>
        /// Rewrites each entry's value in place according to its definition's type. Once formatted,
        /// a value is a string, and later steps and SaveCalcParameters work with the string.
        /// </summary>
        private void SetParametersFormat(List<ParameterValueModel> parameters)
        {
            foreach (var resultParameter in parameters)
            {
                // Image entries keep their raw int file id, which SetImagesAsync needs afterwards.
                if (resultParameter.SourceType == SourceType.Изображение)
                {
                    continue;
                }

                var parameter = _allParameters.FirstOrDefault(f => f.Id == resultParameter.ParameterId);

                // Entries without a matching active definition are left unformatted.
                if (parameter == null)
                {
                    continue;
                }

                // Число2, Число4 and Выбор values pass through unchanged. An unlisted type throws
                // and ends the run.
                switch (parameter.Type)
                {
                    case ParameterType.Число2:
                    case ParameterType.Число4:
                    case ParameterType.Выбор:
                        break;
                    case ParameterType.Число:
                        resultParameter.Value = FormatNumber(resultParameter);
                        break;
                    case ParameterType.Строка:
                        // Line breaks are applied only when the definition's delimiter asks for
                        // them; any other string value is left as it is.
                        if (parameter.DelimeterType == DelimeterType.ПереносНаСтроку)
                        {
                            resultParameter.Value = ParameterWordWrap(resultParameter);
                        }
                        break;
                    case ParameterType.Дата:
                        resultParameter.Value = FormatDateTime(resultParameter);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
