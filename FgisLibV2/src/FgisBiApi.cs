/*
 * Converts the caller's protocol records (ProtocolBiModel) into the remote service's
 * ProtocolModel, checking every referenced id against the service's reference lookups, then
 * creates each protocol and optionally sends it. One FgisApiCached client is kept per laboratory
 * registration number in _apis. Its token is checked and, when needed, requested through the
 * caller-supplied callback. A callback that sets Skip puts the number into
 * _skippedLaboratoryRegNumbers, so later protocols of that laboratory return null without asking
 * again. CreateProtocolsAsync drives a batch: it calls MakeProtocolAsync per protocol and reports
 * progress, warnings and errors through the Process event instead of throwing. MakeProtocolAsync
 * fills each section through the private Make* helpers, which throw FgisLogicException or
 * FgisException when data is missing or not found.
 */
#region using

using FgisLibV2.Models;
using FgisLibV2.Models.Bi;
using FgisLibV2.Models.Nsi;
using FgisLibV2.Models.Nsi.Address;
using FgisLibV2.Models.Protocol;
using FgisLibV2.Models.Request;
using FgisLibV2.Models.Request.Address;
using FgisLibV2.Models.Request.Protocol;
using FgisLibV2.Utils;
using NLog;

#endregion

namespace FgisLibV2;

/// <summary>
/// The primary constructor takes the base url shared by every per-laboratory client, the token
/// callback and an optional logger. A missing logger is replaced by an NLog null logger, so the
/// logging calls below need no null checks.
/// </summary>
public class FgisBiApi(
    string url,
    Func<FgisGetTokenArgs, Task> getTokenFunc,
    Logger? log = null)
{
    /// <summary>
    /// Raised from CreateProtocolsAsync for every stage of every protocol. Invoke is synchronous,
    /// so each handler finishes before the batch moves on, and an exception thrown by a handler
    /// travels through the loop.
    /// </summary>
    public event EventHandler<ProcessEventArgs>? Process;

    private readonly string _url = url;
    /// <summary>
    /// A null callback fails at construction with a plain Exception, so the token paths below can
    /// invoke it without checking.
    /// </summary>
    private readonly Func<FgisGetTokenArgs, Task> _getTokenFunc =
        getTokenFunc ?? throw new Exception("Отсутствует функция на получение токена");
    /// <summary>
    /// Keyed by laboratory registration number. No code here removes entries, so a client and the
    /// token set on it are reused by every later call and batch on this instance.
    /// </summary>
    private readonly Dictionary<string, FgisApiCached> _apis = new();
    /// <summary>
    /// Registration numbers whose token callback answered Skip. While a number is here,
    /// MakeProtocolAsync and SendProtocolAsync return null for it without calling the service or
    /// the callback.
    /// </summary>
    private readonly HashSet<string> _skippedLaboratoryRegNumbers = [];
    private readonly Logger _log = log ?? LogManager.CreateNullLogger();

    /// <summary>
    /// Returns the client for a laboratory, creating and storing it on first use. Later calls with
    /// the same number get the same instance, including whatever token it holds.
    /// </summary>
    public FgisApiCached GetApiCached(string regNumber)
    {
        if (_apis.ContainsKey(regNumber))
            return _apis[regNumber];
        
        // Built with the same arguments as in SendProtocolAsync and MakeProtocolAsync, so a client
        // behaves the same whichever of these methods created it.
        var api = new FgisApiCached(new FgisApi(_url, null, _log), 60d, 50000L);
        _apis.Add(regNumber, api);
            
        return api;
    }

    /// <summary>
    /// Clearing the set lets laboratories skipped earlier be offered to the token callback again on
    /// their next protocol.
    /// </summary>
    public void ClearSkippedLaboratoryRegNumbers()
    {
        _skippedLaboratoryRegNumbers.Clear();
    }

    /// <summary>
    /// Processes the protocols one at a time, in list order. An exception raised while building,
    /// creating or sending one protocol is logged and reported as an error event, and the loop goes
    /// on to the next. The only skip-set reset happens here, so a laboratory skipped within this
    /// batch stays skipped for the rest of it.
    /// </summary>
    public async Task CreateProtocolsAsync(List<ProtocolBiModel> protocols, bool send = false)
    {
        ClearSkippedLaboratoryRegNumbers();
        foreach (var protocol in protocols)
        {
            // This first event is raised outside the try block, so an exception from a handler
            // here is not turned into an error event.
            Process?.Invoke(this,
                new ProcessEventArgs
                {
                    Type = ProcessEventType.Сообщение,
                    ProtocolBiId = protocol.Id,
                    ProtocolBiNumber = protocol.ProtocolNumber,
                    Message = "Обработка"
                });

            // Declared outside the try so the catch can report how far the protocol got. For
            // example, if creation returned id 42 and the send then failed, the error event still
            // carries 42 and a null sent date.
            Nullable<int> protocolFgisId = null;
            Nullable<DateTime> protocolFgisSent = null;
            try
            {
                var response = await MakeProtocolAsync(protocol);
                // Null means the laboratory has no token. This happens either because the callback
                // just answered Skip or because an earlier protocol of the same laboratory did.
                if (response == null)
                {
                    _log.Info($"Протокол {protocol.ProtocolNumber} #{protocol.Id} пропускаем, так как нет токена");
                    Process?.Invoke(this, new ProcessEventArgs
                    {
                        Type = ProcessEventType.Предупреждение,
                        ProtocolBiId = protocol.Id,
                        ProtocolBiNumber = protocol.ProtocolNumber,
                        Message = "Пропущен - не указан токен"
                    });
                    continue;
                }

                // Item1 is the client whose token MakeProtocolAsync has just validated, so the
                // protocol is created under that laboratory's token.
                var responseCreate = await response.Item1.Api.Protocols.CreateAsync(response.Item2);
                // A response without an id counts as a failure and ends up in the catch below as
                // an error event.
                if (responseCreate?.Id == null)
                    throw new FgisException($"ФГИС не вернул идентификатор созданного протокола");

                // From this point the events carry the id returned by the service in
                // ProtocolFgisId, and the caller's protocol object keeps its own id.
                protocolFgisId = responseCreate.Id;
                Process?.Invoke(this,
                    new ProcessEventArgs
                    {
                        Type = ProcessEventType.Сообщение,
                        ProtocolBiId = protocol.Id,
                        ProtocolBiNumber = protocol.ProtocolNumber,
                        ProtocolFgisId = protocolFgisId,
                        Message = "Создан"
                    });
                
                // When sending, the protocol is sent by the id the service returned, not by the
                // caller's own id.
                if (send)
                {
                    ProtocolSentResponseModel? responseSend =
                        await response.Item1.Api.Protocols.SendAsync(protocolFgisId.Value);
                    // A null send response leaves the sent date null, and the "sent" event is
                    // still raised with that null date.
                    protocolFgisSent = responseSend?.SendDate;
                    Process?.Invoke(this, new ProcessEventArgs
                    {
                        Type = ProcessEventType.Сообщение,
                        ProtocolBiId = protocol.Id,
                        ProtocolBiNumber = protocol.ProtocolNumber,
                        ProtocolFgisId = protocolFgisId,
                        ProtocolFgisSent = protocolFgisSent,
                        Message = "Отправлен"
                    });
                }
            }
            catch (Exception e)
            {
                // The exception is logged first and then reported. The event carries whatever
                // service id and sent date were reached before the failure.
                _log.Error(e);
                Process?.Invoke(this,
                    new ProcessEventArgs
                    {
                        Type = ProcessEventType.Ошибка,
                        ProtocolBiId = protocol.Id,
                        ProtocolBiNumber = protocol.ProtocolNumber,
                        Message = e.Message,
                        ProtocolFgisId = protocolFgisId,
                        ProtocolFgisSent = protocolFgisSent
                    });
            }
        }
    }

    /// <summary>
    /// Sends a protocol that already exists on the service, by its service id. Before sending it
    /// runs the same token, laboratory and company steps as MakeProtocolAsync, and a missing
    /// laboratory or company makes it throw. The skip set is not cleared here, so numbers skipped
    /// by an earlier batch or call still return null.
    /// </summary>
    public async Task<ProtocolSentResponseModel?> SendProtocolAsync(string laboratoryRegNumber, int fgidId)
    {
        if (string.IsNullOrWhiteSpace(laboratoryRegNumber))
            throw new FgisLogicException("Отсутствует рег.номер лаборатории");

        if (_skippedLaboratoryRegNumbers.Contains(laboratoryRegNumber))
            return null;

        // Same lazy creation as GetApiCached, done inline with TryGetValue.
        if (_apis.TryGetValue(laboratoryRegNumber, out FgisApiCached? api) == false)
        {
            var apiBase = new FgisApi(_url, null, _log);
            api = new FgisApiCached(apiBase, 60d, 50000L);
            _apis.Add(laboratoryRegNumber, api);
        }

        // A blank token skips the Actual check and goes straight to the callback. A non-blank
        // token is asked for only when the service reports it is no longer valid.
        bool isTokenValid = false;
        if (!string.IsNullOrWhiteSpace(api.Api.Token))
        {
            isTokenValid = await api.Api.Actual.GetAsync();
        }
        if (!isTokenValid)
        {
            // The callback fills this object in place: it either sets Skip or puts a token into
            // Token. Nothing is returned.
            var tokenArgs = new FgisGetTokenArgs
            {
                Skip = false,
                LaboratoryRegNumber = laboratoryRegNumber, 
                Token = null
            };
            
            await _getTokenFunc.Invoke(tokenArgs);
            if (tokenArgs.Skip == true)
            {
                // The number added is the one read back from tokenArgs, so if the callback changes
                // LaboratoryRegNumber, the changed value is what gets skipped.
                if (!_skippedLaboratoryRegNumbers.Contains(tokenArgs.LaboratoryRegNumber))
                    _skippedLaboratoryRegNumbers.Add(tokenArgs.LaboratoryRegNumber);
                // The token is cleared so that, after the skip set is cleared, the next call asks
                // the callback again instead of reusing an old token.
                api.Api.Token = null;
                
                return null;
            }
            
            // The new token is stored on the shared client before it is checked. If the check
            // fails, the token stays there, is checked again on the next call and is replaced if
            // still invalid.
            api.Api.Token = tokenArgs.Token;
            bool isTokenValidAfter = await api.Api.Actual.GetAsync();
            if (!isTokenValidAfter)
                throw new FgisException("Переданный токен не действителен");
        }

        // The laboratory lookup takes only the first match for the registration number.
        var laboratory = (await api.Nsi.LaboratoryAsync(laboratoryRegNumber))?.Items?.FirstOrDefault();
        if (laboratory == null)
            throw new FgisLogicException($"Не найдена лаборатория '{laboratoryRegNumber}'");

        // The laboratory and company are fetched only to confirm they exist; neither result is
        // used for the send.
        var company = await api.Nsi.CompanyAsync(laboratory.Id);
        if (company == null)
            throw new FgisLogicException($"Не найдена компания для лаборатория '{laboratoryRegNumber}' #{laboratory.Id}");
        
        var response = await api.Api.Protocols.SendAsync(fgidId);

        return response;
    }
    
    /// <summary>
    /// Returns the laboratory's client paired with the built model, or null when the laboratory is
    /// skipped. A null source or a blank registration number throws FgisLogicException before any
    /// service call.
    /// </summary>
    public async Task<Tuple<FgisApiCached, ProtocolModel>?> MakeProtocolAsync(ProtocolBiModel source)
    {
        if (string.IsNullOrWhiteSpace(source?.LaboratoryRegNumber))
            throw new FgisLogicException("Отсутствует рег.номер лаборатории");

        if (_skippedLaboratoryRegNumbers.Contains(source.LaboratoryRegNumber))
            return null;

        if (_apis.TryGetValue(source.LaboratoryRegNumber, out FgisApiCached? api) == false)
        {
            var apiBase = new FgisApi(_url, null, _log);
            api = new FgisApiCached(apiBase, 60d, 50000L);
            _apis.Add(source.LaboratoryRegNumber, api);
        }

        bool isTokenValid = false;
        if (!string.IsNullOrWhiteSpace(api.Api.Token))
        {
            isTokenValid = await api.Api.Actual.GetAsync();
        }
        if (!isTokenValid)
        {
            var tokenArgs = new FgisGetTokenArgs
            {
                Skip = false,
                LaboratoryRegNumber = source.LaboratoryRegNumber, 
                Token = null
            };
            
            await _getTokenFunc.Invoke(tokenArgs);
            if (tokenArgs.Skip == true)
            {
                if (!_skippedLaboratoryRegNumbers.Contains(tokenArgs.LaboratoryRegNumber))
                    _skippedLaboratoryRegNumbers.Add(tokenArgs.LaboratoryRegNumber);
                api.Api.Token = null;
                
                return null;
            }
            
            api.Api.Token = tokenArgs.Token;
            bool isTokenValidAfter = await api.Api.Actual.GetAsync();
            if (!isTokenValidAfter)
                throw new FgisException("Переданный токен не действителен");
        }

        var laboratory = (await api.Nsi.LaboratoryAsync(source.LaboratoryRegNumber))?.Items?.FirstOrDefault();
        if (laboratory == null)
            throw new FgisLogicException($"Не найдена лаборатория '{source.LaboratoryRegNumber}'");

        var company = await api.Nsi.CompanyAsync(laboratory.Id);
        if (company == null)
            throw new FgisLogicException($"Не найдена компания для лаборатория '{source.LaboratoryRegNumber}' #{laboratory.Id}");

        // The section builders run in initializer order, each calling the service. Any exception
        // aborts the whole build. MakeRequisitesAsync uploads the scan file, so a failure in
        // Equipment, ResearchObjInfo, Conditions, Consumer, ResearchResult or ApprovedUser comes
        // after the upload has already happened.
        var result = new ProtocolModel
        {
            Id = null,
            IdFgisRaV1 = null,
            ProtocolAdd = await MakeProtocolAddAsync(api.Api, source.ProtocolAdd),
            Requisites = await MakeRequisitesAsync(api, source, company),
            Equipment = await MakeProtocolEquipmentAsync(api, source, laboratory.Id),
            AlUserInfo = new AlUserInfoModel(),
            ResearchObjInfo = await MakeResearchObjInfoAsync(api, source),
            Conditions = await MakeConditionsAsync(api, source),
            Consumer = await MakeConsumerAsync(api, source),
            ResearchResult = await MakeResearchResultAsync(api, source),
            StatusChanges = new(),
            ApprovedUser = await MakeApprovedUsersAsync(api, source, laboratory.Id)
        };

        return new Tuple<FgisApiCached, ProtocolModel>(api, result);
    }

    /// <summary>
    /// Needs at least one approved user and a non-empty employee list for the laboratory. Each user
    /// is matched by id against that list, and the user's position must be one of that employee's
    /// own workplace functions. The whole function list is copied into Workplaces, and the matched
    /// function alone goes into Position.
    /// </summary>
    private async Task<List<ApprovedUserModel>> MakeApprovedUsersAsync(FgisApiCached cachedApi, ProtocolBiModel source, int laboratoryId)
    {
        if (source?.ApprovedUsers == null || source.ApprovedUsers.Count == 0)
            throw new FgisLogicException("Отсутствуют сведения о лицах проводивших испытания");

        var result = new List<ApprovedUserModel>();
        
        var employees = await cachedApi.Nsi.EmployeesAsync(laboratoryId);
        if (employees == null || employees.Count == 0)
            throw new FgisLogicException($"Отсутствуют сведения о сотрудниках во ФГИС по лаборатории #{laboratoryId}");

        foreach (var au in source.ApprovedUsers)
        {
            var employee = employees.FirstOrDefault(f => f.Id == au.Id);
            if (employee == null)
                throw new FgisLogicException($"Не найден сотрудник '{au.Name}' #{au.Id} во ФГИС по лаборатории #{laboratoryId}");

            var function = employee.Workplaces.Functions.FirstOrDefault(f => f.Id == au.Position.Id);
            if (function == null)
                throw new FgisLogicException($"Не найдена должность '{au.Position.Name}' #{au.Position.Id} во ФГИС по лаборатории #{laboratoryId}");
            
            result.Add(new ApprovedUserModel()
            {
                Id = null,
                Fio = new FioModel
                {
                    Id = employee.Id, 
                    Name = $"{employee.SecondName} {employee.FirstName} {employee.Patronymic}", 
                    Snils = employee.Snils, 
                    SecondName = employee.SecondName, 
                    FirstName = employee.FirstName, 
                    Patronymic = employee.Patronymic, 
                    Workplaces = new WorkplacesModel()
                    {
                        AlId = employee.Workplaces.AlId,
                        DateIn = employee.Workplaces.DateIn,
                        DateFire = employee.Workplaces.DateFire,
                        Functions = employee.Workplaces.Functions
                            .Select(s => new FunctionModel { Id = s.Id, Name = s.Name })
                            .ToList()
                    }
                }, 
                Position = new PositionModel
                {
                    Id = function.Id, 
                    Name = function.Name
                }, 
                Roles = await MakeRolesAsync(cachedApi, au)
            });
        }

        return result;
    }

    /// <summary>
    /// The employee function directory is requested with a null filter once per approved user. Each
    /// role must match an entry by id. An empty Roles list gives an empty result, while an empty
    /// directory throws even then.
    /// </summary>
    private async Task<List<RoleModel>> MakeRolesAsync(FgisApiCached cachedApi, ApprovedUserBiModel au)
    {
        var employeeFunctions = await cachedApi.Nsi.EmployeeFunctionsAsync(null);
        if (employeeFunctions?.Items == null || employeeFunctions.Items.Count == 0)
            throw new FgisException("Отсутствуют функции сотрудников во ФГИС");

        var result = new List<RoleModel>();
        foreach (var role in au.Roles)
        {
            var employeeFunction = employeeFunctions.Items.FirstOrDefault(f => f.Id == role.Id);
            if (employeeFunction == null)
                throw new FgisLogicException($"Отсутствует фукнция сотрудника '{role.Name}' #{role.Id} во ФГИС");
            
            result.Add(new RoleModel
            {
                DisplayName = employeeFunction.DisplayName,
                Id = employeeFunction.Id,
                Name = employeeFunction.Name,
                MasterId = employeeFunction.MasterId,
            });
        }

        return result;
    }

    /// <summary>
    /// ModelGetDate must be set and not earlier than 2000-01-01, and FullName must be non-blank.
    /// Both are checked before any service call.
    /// </summary>
    private async Task<ResearchResultModel> MakeResearchResultAsync(FgisApiCached cachedApi, ProtocolBiModel source)
    {
        if (source.ModelGetDate == null || source.ModelGetDate < new DateTime(2000, 1, 1))
            throw new FgisLogicException("Дата получения образца должна быть больше 01.01.2000");
        
        if (string.IsNullOrWhiteSpace(source.FullName))
            throw new FgisLogicException("Полное наименование объекта должно быть указано");

        // When AnotherDocs is null or empty, IsAnotherDoc is false but AnotherDocs still gets a
        // single entry with null name and number, not an empty list.
        var result = new ResearchResultModel
        {
            ModelGetDate = source.ModelGetDate.Trunc(),
            IsAnotherDoc = source.AnotherDocs != null && source.AnotherDocs.Count > 0,
            IsLab = false,
            LabSelectionDate = null,
            LabSelectionAddress = null,
            SamplesCount = Convert.ToInt32(source.SamplesCount),
            FullName = source.FullName,
            Type = await MakeObjectTypeAsync(cachedApi),
            AnotherDocs = (source.AnotherDocs == null || source.AnotherDocs.Count <= 0)
                ? [new AnotherDocModel { AnotherDocName = null, AnotherDocNumber = null }]
                : source.AnotherDocs.Select(s => new AnotherDocModel
                {
                    AnotherDocName = s.AnotherDocName,
                    AnotherDocNumber = s.AnotherDocNumber
                }).ToList(),
            DocName = await MakeObjectNormDocsAsync(cachedApi, source.DocNames)
        };

        return result;
    }

    /// <summary>
    /// Always requests the object type with id 1, whatever the protocol holds, and throws
    /// FgisException if the service has none.
    /// </summary>
    private async Task<ProtocolObjectType> MakeObjectTypeAsync(FgisApiCached cachedApi)
    {
        var objectTypeRequest = new ObjectTypeRequestModel
        {
            Limit = 1,
            Attrs =
            {
                new NsiAttrModel
                {
                    // The filter field name is derived from ObjectTypeModel.Id through
                    // GetJsonProperty rather than written as a literal; the same pattern is used
                    // by the other lookups here except MakeTestingMethodAsync.
                    Name = nameof(ObjectTypeModel.Id).GetJsonProperty(typeof(ObjectTypeModel)),
                    Operation = NsiOperation.Equal,
                    Value = 1
                }
            }
        };

        var response = await cachedApi.Nsi.ObjectTypesAsync(objectTypeRequest);
        var objectType = response?.Items?.FirstOrDefault();
        if (objectType == null)
            throw new FgisException($"Не существует типа объекта #1 во ФГИС");

        var result = new ProtocolObjectType
        {
            MasterId = objectType.MasterId,
            DisplayName = objectType.DisplayName,
            Id = objectType.Id,
            Name = objectType.Name,
            IsUsedForTestReport = objectType.IsUsedForTestReport,
            IsActual = objectType.IsActual
        };
        return result;
    }

    /// <summary>
    /// The fields common to all customer kinds are filled first, including the type lookup and the
    /// address resolution. The switch then adds the kind-specific fields. A ConsumerType outside
    /// the three cases throws ArgumentOutOfRangeException only after those lookups have run.
    /// </summary>
    private async Task<ConsumerModel> MakeConsumerAsync(FgisApiCached cachedApi, ProtocolBiModel source)
    {
        // StatementDate earlier than 2000-01-01 throws before any lookup.
        if (source.StatementDate < new DateTime(2000, 1, 1))
            throw new FgisLogicException("Дата подачи заявления должна быть больше 01.01.2000");

        var result = new ConsumerModel
        {
            StatementDate = source.StatementDate.Trunc(),
            Type = await MakeConsumerTypeAsync(cachedApi, source.ConsumerType),
            Phones = source.ConsumerPhones.Select(s => new PhoneModel
            {
                Number = s.Number,
                Annex = s.Annex,
                IsRf = s.IsRf
            }).ToList(),
            Emails = source.ConsumerEmails,
            Address = await MakeProtocolAddressAsync(cachedApi, source.ConsumerAddress)
        };

        switch (source.ConsumerType)
        {
            // For an individual, no registry lookup is made; the given name becomes both FullName
            // and FLfio, and it must be non-blank.
            case ConsumerBiType.ФизЛицо:
            {
                if (string.IsNullOrWhiteSpace(source.ConsumerName))
                    throw new FgisLogicException("Наименование заказчика должно быть указано");

                result.FullName = source.ConsumerName;
                result.FLfio = source.ConsumerName;
                break;
            }
            // For a legal entity, the OGRN is required and the first registry match supplies the
            // name, INN, KPP and OGRN; the caller's ConsumerName is not used.
            case ConsumerBiType.ЮрЛицо:
            {
                if (string.IsNullOrWhiteSpace(source.ConsumerOgrn))
                    throw new FgisLogicException("ОГРН заказчика должно быть указано");

                var consumer = (await cachedApi.Nsi.EgrulViewAsync(source.ConsumerOgrn))
                    ?.Items?.FirstOrDefault();
                if (consumer == null)
                    throw new FgisLogicException($"Не найдено ЮРЛИЦО с ОГРН {source.ConsumerOgrn} во ФГИС");
                
                result.FullName = consumer.Name;
                result.FullYlName = consumer.Name;
                result.Inn = consumer.Inn;
                result.Kpp = consumer.Kpp;
                result.Ogrn = consumer.Ogrn;
                break;
            }
            case ConsumerBiType.ИП:
            {
                if (string.IsNullOrWhiteSpace(source.ConsumerOgrn))
                    throw new FgisLogicException("ОГРН заказчика должно быть указано");

                var consumer = (await cachedApi.Nsi.EgripViewAsync(source.ConsumerOgrn))
                    ?.Items?.FirstOrDefault();
                if (consumer == null)
                    throw new FgisLogicException($"Не найден ИП с ОГРНИП {source.ConsumerOgrn} во ФГИС");
                
                // Surname, first name and patronymic are joined and trimmed, so a sole proprietor
                // without a patronymic gets "Surname FirstName" with no trailing space; the same
                // text goes to IpFio.
                result.FullName = $"{consumer.Surname} {consumer.FirstName} {consumer.Patronymic}".Trim();
                result.IpFio = result.FullName;
                result.Inn = consumer.FlInn;
                result.Ogrnip = consumer.Ogrnip;
                break;
            }
            default:
                throw new ArgumentOutOfRangeException();
        }

        return result;
    }

    /// <summary>
    /// Resolves the enum value to the service's consumer type entry and copies its fields.
    /// </summary>
    private async Task<ProtocolConsumerType> MakeConsumerTypeAsync(FgisApiCached cachedApi, ConsumerBiType t)
    {
        var consumerType = await cachedApi.Nsi.GetConsumerTypeAsync(t);
        var result = new ProtocolConsumerType()
        {
            MasterId = consumerType.MasterId,
            DisplayName = consumerType.DisplayName,
            SortIndex = consumerType.SortIndex,
            Id = consumerType.Id,
            Name = consumerType.Name
        };
        return result;
    }

    /// <summary>
    /// A null Conditions list gives an empty result. Each condition needs a Measure, and only the
    /// resolved unit's id is stored in the model.
    /// </summary>
    private async Task<List<ConditionModel>> MakeConditionsAsync(
        FgisApiCached cachedApi, ProtocolBiModel source)
    {
        var result = new List<ConditionModel>();
        if (source.Conditions == null)
            return result;

        foreach (var condition in source.Conditions)
        {
            if (condition.Measure == null)
                throw new FgisLogicException("Единица измерения в сведениях об условиях проведения исследования должна быть указана");
            
            var m = await MakeProtocolMarkModelAsync(cachedApi, condition.Measure);
            // MakeProtocolMarkModelAsync throws when the unit is not found, so this check in
            // practice catches a unit that was found but has a null Id.
            if (m == null || m.Id == null)
                throw new FgisLogicException($"Единица измерения '{condition.Measure.Name}' #{condition.Measure.Id} в сведениях об условиях проведения исследования не найдена во ФГИС");
            
            result.Add(new ConditionModel
            {
                ActualValue = condition.ActualValue,
                ConditionIndex = await MakeConditionIndexAsync(cachedApi, condition.ConditionIndex),
                Measure = m.Id.Value
            });
        }
        
        return result;
    }

    /// <summary>
    /// A null index gives a null result. Otherwise the index is looked up by id and its fields are
    /// copied; a missing entry throws FgisLogicException.
    /// </summary>
    private async Task<ConditionIndexModel> MakeConditionIndexAsync(FgisApiCached cachedApi, IdNameBiModel? source)
    {
        if (source == null)
            return null;
        
        var sourceRequest = new TestConditionIndexRequestModel
        {
            Limit = 1,
            Attrs =
            [
                new NsiAttrModel
                {
                    Name = nameof(TestConditionIndexModel.Id).GetJsonProperty(typeof(TestConditionIndexModel)),
                    Operation = NsiOperation.Equal,
                    Value = source.Id
                }
            ]
        };

        var response = await cachedApi.Nsi.TestConditionIndexesAsync(sourceRequest);
        var item = response?.Items.FirstOrDefault();
        if (item == null)
            throw new FgisLogicException($"Условие испытаний '{source.Name}' #{source.Id} не найдено во ФГИС");

        var result = new ConditionIndexModel()
        {
            DisplayName = item.DisplayName,
            IdParent = item.IdParent,
            Name = item.Name,
            IdVvf = item.IdVvf,
            Id = item.Id,
            Leaf = item.Leaf,
            IdParentCaption = item.IdParentCaption,
            Level = item.Level
        };
        
        return result;
    }

    /// <summary>
    /// Each row has three parts — method, methodik and measured property — plus a mark. Each comes
    /// either from a directory or as free text, chosen by its Missing* flag, and the directory
    /// lookup runs only when the flag is false. A null or empty list gives an empty result.
    /// </summary>
    private async Task<List<ResearchObjInfoModel>> MakeResearchObjInfoAsync(
        FgisApiCached cachedApi, ProtocolBiModel source)
    {
        var result = new List<ResearchObjInfoModel>();
        if (source.ResearchObjInfo == null || source.ResearchObjInfo.Count == 0)
            return result;
        
        foreach (var roi in source.ResearchObjInfo)
        {
            ProtocolMeasuredPropertyModel? measure = null;
            if (!roi.MissingMeasuredPropertyDocument)
                measure = await MakeProtocolMeasuredPropertyAsync(cachedApi, roi.MeasuredProperty);

            TestingMethodModel? testMethod = null;
            if (!roi.MissingMethodikDocument)
                testMethod = await MakeTestingMethodAsync(cachedApi, roi.IdMethodik);

            NormDocModel? normDoc = null;
            if (!roi.MissingMethodDocument)
                normDoc = await MakeNormDocAsync(cachedApi, roi.IdMethod);

            // For each part, a set flag copies the free text and leaves the directory fields null;
            // a clear flag stores the looked-up object and takes the text from its Name.
            var r = new ResearchObjInfoModel
            {
                FactValue = roi.FactValue,
                MissingMethodDocument = roi.MissingMethodDocument,
                Method = roi.MissingMethodDocument ? roi.Method : normDoc?.Name,
                IdMethod = roi.MissingMethodDocument ? null : normDoc,
                DangerousProdFactor = null,
                IndicatorName = roi.MissingMeasuredPropertyDocument ? roi.MeasuredPropertyText : null,
                IdIndicator = roi.MissingMeasuredPropertyDocument ? null : measure?.Id,
                MeasuredProperty = roi.MissingMeasuredPropertyDocument ? null : measure,
                MissingMeasuredPropertyDocument = roi.MissingMeasuredPropertyDocument,
                Methodik = roi.MissingMethodikDocument ? roi.Methodik : testMethod?.Name,
                IdMethodik = roi.MissingMethodikDocument ? null : testMethod,
                MissingMethodikDocument = roi.MissingMethodikDocument,
                Mark = !roi.MissingMark
                    ? await MakeProtocolMarkModelAsync(cachedApi, roi.Mark)
                    : new ProtocolMarkModel { Name = roi.MarkText },
                MissingMark = roi.MissingMark,
                MarkText = roi.MissingMark ? roi.MarkText : null
            };

            // Validation runs after the row is built. For example, a row with
            // MissingMethodDocument false and no IdMethod skips the lookup, leaves IdMethod null
            // and throws "method not given" here.
            if (r.MissingMethodDocument && string.IsNullOrWhiteSpace(r.Method))
                throw new FgisLogicException("Не указан метод в свободной форме");
            if (r.MissingMethodDocument == false && r.IdMethod == null)
                throw new FgisLogicException("Не указан метод");
            
            if (r.MissingMethodikDocument && string.IsNullOrWhiteSpace(r.Methodik))
                throw new FgisLogicException("Не указана методика в свободной форме");
            if (r.MissingMethodikDocument == false && r.IdMethodik == null)
                throw new FgisLogicException("Не указана методика");
            
            if (r.MissingMeasuredPropertyDocument && string.IsNullOrWhiteSpace(r.IndicatorName))
                throw new FgisLogicException("Не указан показатель в свободной форме");
            if (r.MissingMeasuredPropertyDocument == false && r.MeasuredProperty == null)
                throw new FgisLogicException("Не указан показатель");
            // When the measured property comes from the directory, IdIndicator and IndicatorName
            // are overwritten from it, so IndicatorName, null in the initializer, ends up holding
            // the directory name.
            if (r.MissingMeasuredPropertyDocument == false && r.MeasuredProperty != null)
            {
                r.IdIndicator = r.MeasuredProperty.Id;
                r.IndicatorName = r.MeasuredProperty.Name;
            }
                
            result.Add(r);
        }

        return result;
    }

    /// <summary>
    /// A null input gives null, which leads callers either to leave the mark empty or to reject the
    /// condition. Otherwise the unit is looked up by id, and a missing entry throws.
    /// </summary>
    private async Task<ProtocolMarkModel?> MakeProtocolMarkModelAsync(FgisApiCached cachedApi, IdNameBiModel? measure)
    {
        if (measure == null)
            return null;
        
        var measure1Request = new MeasuringUnitRequestModel
        {
            Limit = 1
        };
        measure1Request.Attrs ??= [];
        measure1Request.Attrs.Add(new NsiAttrModel
        {
            Name = nameof(MeasuredPropertyModel.Id).GetJsonProperty(typeof(MeasuredPropertyModel)),
            Operation = NsiOperation.Equal,
            Value = measure.Id
        });

        var measure1response = await cachedApi.Nsi.MeasuringUnitsAsync(measure1Request);
        var measure1Item = measure1response?.Items?.FirstOrDefault();
        if (measure1Item == null)
            throw new FgisLogicException($"Единица измерения '{measure.Name}' #{measure.Id} не найдена во ФГИС");

        var result = new ProtocolMarkModel
        {
            Name = measure1Item.Name,
            Id = measure1Item.Id,
            DisplayName = measure1Item.DisplayName,
        };

        return result;
    }

    /// <summary>
    /// Looks up the measured property by id, copies its fields, and throws when nothing matches; a
    /// null input gives null.
    /// </summary>
    private async Task<ProtocolMeasuredPropertyModel> MakeProtocolMeasuredPropertyAsync(FgisApiCached cachedApi,
        IdNameBiModel? measures)
    {
        if (measures == null)
            return null;

        var measuredPropertyRequest = new MeasuredPropertyRequestModel
        {
            Limit = 1
        };
        measuredPropertyRequest.Attrs ??= [];
        measuredPropertyRequest.Attrs.Add(new NsiAttrModel
        {
            Name = nameof(MeasuredPropertyModel.Id).GetJsonProperty(typeof(MeasuredPropertyModel)),
            Operation = NsiOperation.Equal,
            Value = measures.Id
        });
        
        var response = await cachedApi.Nsi.MeasuredPropertiesAsync(measuredPropertyRequest);
        var item = response?.Items?.FirstOrDefault();
        if (item == null)
            throw new FgisLogicException($"Показатель измерений/испытаний '{measures.Name}' #{measures.Id} не найден во ФГИС");

        var result = new ProtocolMeasuredPropertyModel
        {
            Name = item.Name,
            MasterId = item.MasterId,
            DisplayName = item.DisplayName,
            Id = item.Id
        };

        return result;
    }

    /// <summary>
    /// Resolves the method document through the measured norm-document lookup.
    /// MakeObjectNormDocAsync fills the same model from the object norm-document lookup instead.
    /// </summary>
    private async Task<NormDocModel?> MakeNormDocAsync(FgisApiCached cachedApi, IdNameBiModel? idMethod)
    {
        if (idMethod == null)
            return null;

        var normDocRequest = new MeasuredNormDocRequestModel
        {
            Limit = 1
        };
        normDocRequest.Attrs.Add(new NsiAttrModel
        {
            Name = nameof(NormDocModel.Id).GetJsonProperty(typeof(NormDocModel)),
            Operation = NsiOperation.Equal,
            Value = idMethod.Id
        });

        var response = await cachedApi.Nsi.MeasuredNormDocsAsync(normDocRequest);
        var item = response?.Items?.FirstOrDefault();
        if (item == null)
            throw new FgisLogicException($"Норм.документ '{idMethod.Name}' #{idMethod.Id} не найден во ФГИС");

        var result = new NormDocModel
        {
            Id = item.Id,
            Name = item.Name,
            DisplayName = item.DisplayName,
            DocTypeId = item.DocTypeId,
            DocDesignation = item.DocDesignation,
            MasterId = item.MasterId,
            IsRequirement = item.IsRequirement,
            SortIndex = item.SortIndex,
            IsActual = item.IsActual,
            DocTypeIdCaption = item.DocTypeIdCaption,
            IsUndatedVersion = item.IsUndatedVersion,
            DocStatusId = item.DocStatusId,
            IsMethod = item.IsMethod,
            DocStatusIdCaption = item.DocStatusIdCaption
        };
        return result;
    }

    /// <summary>
    /// The only lookup here whose filter field is the literal "id" rather than a name derived
    /// through GetJsonProperty.
    /// </summary>
    private async Task<TestingMethodModel> MakeTestingMethodAsync(FgisApiCached cachedApi, IdNameBiModel? idMethod)
    {
        if (idMethod == null)
            return null;
        
        var testingMethodRequest = new TestingMethodRequestModel()
        {
            Limit = 1
        };
        testingMethodRequest.Attrs.Add(new NsiAttrModel
        {
            Name = "id",
            Operation = NsiOperation.Equal,
            Value = idMethod.Id
        });

        var response = await cachedApi.Nsi.TestingMethodsAsync(testingMethodRequest);
        var item = response?.Items?.FirstOrDefault();
        if (item == null)
            throw new FgisLogicException($"Метод испытаний '{idMethod.Name}' #{idMethod.Id} не найден во ФГИС");

        var result = new TestingMethodModel
        {
            Id = item.Id,
            Name = item.Name,
            DisplayName = item.DisplayName,
            MasterId = item.MasterId
        };
        return result;
    }

    /// <summary>
    /// A null list leaves DocName null, while an empty list gives an empty list. Each entry is
    /// resolved by its own lookup, and the found document's Id is read as a value.
    /// </summary>
    private async Task<List<DocNameModel>?> MakeObjectNormDocsAsync(
        FgisApiCached cachedApi, List<IdNameBiModel>? docs)
    {
        if (docs == null)
            return null;
        
        var result = new List<DocNameModel>();
        foreach (var doc in docs)
        {
            var objectNormDoc = await MakeObjectNormDocAsync(cachedApi, doc);
            var r = new DocNameModel
            {
                DisplayName = objectNormDoc.DisplayName,
                DocTypeId = objectNormDoc.DocTypeId,
                DocDesignation = objectNormDoc.DocDesignation,
                Id = objectNormDoc.Id!.Value,
                MasterId = objectNormDoc.MasterId,
                IsRequirement = objectNormDoc.IsRequirement,
                SortIndex = objectNormDoc.SortIndex,
                IsActual = objectNormDoc.IsActual,
                DocTypeIdCaption = objectNormDoc.DocTypeIdCaption,
                IsUndatedVersion = objectNormDoc.IsUndatedVersion,
                DocStatusId = objectNormDoc.DocStatusId,
                Name = objectNormDoc.Name,
                IsMethod = objectNormDoc.IsMethod,
                DocStatusIdCaption = objectNormDoc.DocStatusIdCaption,
            };
            result.Add(r);
        }

        return result;
    }

    /// <summary>
    /// Same mapping as MakeNormDocAsync but backed by the object norm-document lookup, which is
    /// used for the documents on the researched object.
    /// </summary>
    private async Task<NormDocModel?> MakeObjectNormDocAsync(FgisApiCached cachedApi, IdNameBiModel? idMethod)
    {
        if (idMethod == null)
            return null;

        var normDocRequest = new ObjectNormDocRequestModel()
        {
            Limit = 1
        };
        normDocRequest.Attrs.Add(new NsiAttrModel
        {
            Name = nameof(NormDocModel.Id).GetJsonProperty(typeof(NormDocModel)),
            Operation = NsiOperation.Equal,
            Value = idMethod.Id
        });

        var response = await cachedApi.Nsi.ObjectNormDocsAsync(normDocRequest);
        var item = response?.Items?.FirstOrDefault();
        if (item == null)
            throw new FgisLogicException($"Норм.документ '{idMethod.Name}' #{idMethod.Id} не найден во ФГИС");

        var result = new NormDocModel
        {
            Id = item.Id,
            Name = item.Name,
            DisplayName = item.DisplayName,
            DocTypeId = item.DocTypeId,
            DocDesignation = item.DocDesignation,
            MasterId = item.MasterId,
            IsRequirement = item.IsRequirement,
            SortIndex = item.SortIndex,
            IsActual = item.IsActual,
            DocTypeIdCaption = item.DocTypeIdCaption,
            IsUndatedVersion = item.IsUndatedVersion,
            DocStatusId = item.DocStatusId,
            IsMethod = item.IsMethod,
            DocStatusIdCaption = item.DocStatusIdCaption
        };
        return result;
    }

    /// <summary>
    /// IsSpecify is true exactly when no equipment is given, and the result then returns with an
    /// empty Group without calling the service. Otherwise each item must match the laboratory's
    /// equipment by id, and DateIn fills both DateIn and ExplotationYear.
    /// </summary>
    private async Task<ProtocolEquipmentModel> MakeProtocolEquipmentAsync(
        FgisApiCached cachedApi, ProtocolBiModel source, int laboratoryId)
    {
        var result = new ProtocolEquipmentModel()
        {
            IsSpecify = source.Equipments == null || source.Equipments.Count == 0,
            Group = new(),
        };
        
        if (result.IsSpecify)
            return result;

        var equipments = await cachedApi.Nsi.EquipmentAsync(laboratoryId);
        
        foreach (var equipment in source.Equipments)
        {
            var equipmentApi = equipments.FirstOrDefault(f => f.Id == equipment.Id);
            if (equipmentApi == null)
                throw new FgisLogicException($"Не найдено оборудование '{equipment.Name}' #{equipment.Id}");
            
            result.Group.Add(new GroupModel
            {
                Name = new NameModel
                {
                    Id = equipmentApi.Id,
                    Name = equipmentApi.EquipmentName,
                    AlId = equipmentApi.AlId,
                    EquipmentName = equipmentApi.EquipmentName,
                    DateIn = equipmentApi.DateIn,
                    FactoryNumber = equipmentApi.FactoryNumber,
                    InventoryNumber = equipmentApi.InventoryNumber
                },
                InventoryNumber = equipmentApi.InventoryNumber,
                ExplotationYear = equipmentApi.DateIn,
                FactoryNumber = equipmentApi.FactoryNumber
            });
        }

        return result;
    }

    /// <summary>
    /// A null source gives an entry with null id and empty name. Otherwise the referenced protocol
    /// is searched by id among protocols dated from 1980-01-01 up to today truncated by Trunc, and
    /// its number becomes the Name.
    /// </summary>
    private async Task<ProtocolAdd?> MakeProtocolAddAsync(FgisApi api, IdNameBiModel? source)
    {
        if (source == null)
            return new ProtocolAdd { Id = null, Name = string.Empty };
        
        var requestList = new ProtocolListRequestModel(new DateTime(1980, 1, 1), DateTime.Now.Trunc())
        {
            Limit = 1
        };
        requestList.Attrs.Add(new NsiAttrModel
        {
            Name = nameof(FgisLibV2.Models.Protocol.ProtocolListItemModel.Id).GetJsonProperty(typeof(FgisLibV2.Models.Protocol.ProtocolListItemModel)),
            Operation = NsiOperation.Equal,
            Value = source.Id
        });

        var response = await api.Protocols.ListAsync(requestList);
        var protocol = response?.Items?.FirstOrDefault();
        
        var result = new ProtocolAdd()
        {
            Id = protocol != null ? protocol.Id : throw new FgisLogicException($"Протокол с идентификатором {source.Id} не найден во ФГИС"),
            Name =  protocol.ProtocolNumber
        };

        return result;
    }

    /// <summary>
    /// ProtocolNumber must be non-blank and ProtocolDate not earlier than 2000-01-01. These checks
    /// come before the status lookup, the address work and the file upload.
    /// </summary>
    private async Task<RequisitesModel?> MakeRequisitesAsync(
        FgisApiCached cachedApi, ProtocolBiModel source, CompanyModel company)
    {
        if (company == null)
            throw new ArgumentException("Аргумент 'company' не может быть null.", nameof(company));

        if (source == null)
            throw new ArgumentException("Аргумент 'source' не может быть null.", nameof(source));

        if (string.IsNullOrWhiteSpace(source.ProtocolNumber))
            throw new FgisLogicException("Номер протокола обязательное поле");
        
        if (source.ProtocolDate < new DateTime(2000, 1, 1))
            throw new FgisLogicException("Дата протокола должна быть больше 01.01.2000");

        var result = new RequisitesModel
        {
            CreateDate = null,
            UserDidChange = null,
            CertificateNumber = null,
            SendDate = null,
            IsDataDelay = null,
            ProtocolStatus = null,
            DataStatus = await MakeDataStatusAsync(cachedApi),
            ProtocolNumber = source.ProtocolNumber,
            ProtocolDate = source.ProtocolDate.Trunc(),
            ResearchStartDate = source.ResearchStartDate.Trunc(),
            ResearchEndDate = source.ResearchEndDate.Trunc(),
            ResearchAddress = MakeResearchAddresses(source, company),
            AccredScope353 = source.AccredScope353,
            IsResOnCustTerritory = !string.IsNullOrWhiteSpace(source.ResearchAddressOnCustTerr?.FullAddress),
            ResearchAddressOnCustTerr = [],
        };

        if (result.IsResOnCustTerritory)
        {
            var addressOnCustTerritory = await MakeProtocolAddressAsync(cachedApi, source.ResearchAddressOnCustTerr);
            result.ResearchAddressOnCustTerr.Add(addressOnCustTerritory);
        }

        // The scan is checked after the rest of the requisites are built, so number, date and
        // address errors are reported before a missing file.
        if (source.ProtocolScan?.Data == null || source.ProtocolScan.Data.Length == 0)
            throw new FgisLogicException("Отсутствует файла протокола");

        var file = await cachedApi.Api.Protocols.UploadFileAsync(
            source.ProtocolScan.WebFilename, source.ProtocolScan.Filename, source.ProtocolScan.Data);
        
        if (string.IsNullOrWhiteSpace(file?.Id))
            throw new FgisException("Не удалось загрузить файл протокола " + source.ProtocolScan.Filename);

        // The uploaded file is referenced by the id the service returned, with a single space as
        // its name rather than the file name.
        result.ProtocolScan = new ProtocolScanModel { Id = file.Id, Name = " " };
        
        return result;
    }

    /// <summary>
    /// Looks up the protocol status with the fixed id 20 from the unfiltered status list. A missing
    /// status throws a plain Exception, which CreateProtocolsAsync reports like any other error.
    /// </summary>
    private async Task<DataStatusModel> MakeDataStatusAsync(FgisApiCached api)
    {
        var protocolStatuses = await api.Protocols.ProtocolStatusesAsync(null);
        var protocolStatus = protocolStatuses?.Items?.FirstOrDefault(f => f.Id == 20);
        if (protocolStatus == null)
            throw new Exception($"Не найден статус протокола #20 во ФГИС");

        var result = new DataStatusModel { Id = protocolStatus.Id, Name = protocolStatus.Name };
        return result;
    }

    /// <summary>
    /// Runs without service calls. Each research address must be one of the company's addresses,
    /// matched by id, and the company's FullAddress replaces the caller's name for it.
    /// </summary>
    private List<ResearchAddressModel> MakeResearchAddresses(ProtocolBiModel source, CompanyModel company)
    {
        if (company == null)
            throw new ArgumentException("Аргумент 'company' не может быть null.", nameof(company));

        if (source == null)
            throw new ArgumentException("Аргумент 'source' не может быть null.", nameof(source));
        
        if (source.ResearchAddress == null || source.ResearchAddress.Count == 0)
            throw new FgisLogicException("Не указаны адрес проведения испытаний");

        var result = new List<ResearchAddressModel>();
        foreach (var ra in source.ResearchAddress)
        {
            var compAddress = company.Addresses.FirstOrDefault(f => f.Id == ra.Id);
            if (compAddress == null)
                throw new FgisLogicException($"Не существует адреса проведения испытаний '{ra.Name}' #{ra.Id} во ФГИС");
            
            result.Add(new ResearchAddressModel
            {
                Id = compAddress.Id,
                Name = compAddress.FullAddress
            });
        }

        return result;
    }

    /// <summary>
    /// Builds the address from the country and address type. For a non-unique address it then
    /// resolves subject, district, city, locality, street and house in turn, each optional level
    /// searched under the ids already found above it. The postcode is taken from the deepest found
    /// level that has one.
    /// </summary>
    private async Task<ProtocolAddressModel> MakeProtocolAddressAsync(FgisApiCached cachedApi, AddressBiModel? source)
    {
        if (source == null)
            return null;
        
        ResponseModel<OksmModel>? response = null;
        // The country code is required even for a unique address, and it is resolved before
        // anything else.
        if (source.IdCodeOksm == null || string.IsNullOrWhiteSpace(source.IdCodeOksm.Id))
            throw new FgisLogicException("Код страны должен быть указан в адресе");
        
        var idCodePostRequest = new OksmRequestModel
        {
            Limit = 1
        };
        idCodePostRequest.Attrs.Add(new NsiAttrModel
        {
            Name = nameof(OksmModel.Id).GetJsonProperty(typeof(OksmModel)),
            Operation = NsiOperation.Equal,
            Value = source.IdCodeOksm.Id
        });

        response = await cachedApi.Addresses.OksmsAsync(idCodePostRequest);
        if (response?.Items == null || response.Items.Count == 0)
            throw new FgisLogicException($"Страна {source.IdCodeOksm.Name} #{source.IdCodeOksm.Id} не найдена в справочнике ФГИС");

        var resultProtocolAddressModel = new ProtocolAddressModel
        {
            Id = null,
            IdAddrType = (await cachedApi.Addresses.GetAddressType(source.IdAddrType)).ToProtocolAddressType(),
            IdCodeOksm = response.Items.FirstOrDefault(),
            Zato = source.Zato ? true : null,
            IsUniqueAddress = source.IsUniqueAddress ? true : null,
            UniqueAddress = null,
            Flat = source.Flat
        };

        // A unique address skips every FIAS lookup and keeps the caller's postcode and full
        // address text.
        if (source.IsUniqueAddress)
        {
            SetUniqueAddress(resultProtocolAddressModel, source);
            return resultProtocolAddressModel;
        }

        // The subject is always searched in error mode, whatever source.SearchMode says, so a
        // missing subject throws even for addresses that allow the unique fallback.
        resultProtocolAddressModel.IdSubject =
            await GetFiasObjectAsync(
                cachedApi,
                FiasAddrObjAoLevel.Subject,
                null,
                source.IdSubject,
                AddressBiSearchMode.ВыдаватьОшибкуЕслиНеНашли);

        if (!string.IsNullOrWhiteSpace(source.IdDistrict?.Id))
        {
            resultProtocolAddressModel.IdDistrict =
                await GetFiasObjectAsync(
                    cachedApi,
                    FiasAddrObjAoLevel.Area,
                    [resultProtocolAddressModel.IdSubject.Id!],
                    source.IdDistrict,
                    source.SearchMode);
            // When a level is not found in the unique-fallback mode, the address is marked unique
            // but resolution goes on. Lower levels are still searched, and their postcodes can
            // replace the one SetUniqueAddress copied from the source.
            if (resultProtocolAddressModel.IdDistrict == null)
                SetUniqueAddress(resultProtocolAddressModel, source);
            if (!string.IsNullOrWhiteSpace(resultProtocolAddressModel.IdDistrict?.PostCode))
                resultProtocolAddressModel.Postcode = resultProtocolAddressModel.IdDistrict.PostCode;
        }

        if (!string.IsNullOrWhiteSpace(source.IdCity?.Id))
        {
            // The parent list grows with each level found. For example, subject S and city C with
            // a blank district give [S, C] as the parents for the street search.
            var parentId = new List<string> { resultProtocolAddressModel.IdSubject.Id! };
            if (!string.IsNullOrWhiteSpace(resultProtocolAddressModel.IdDistrict?.Id))
                parentId.Add(resultProtocolAddressModel.IdDistrict.Id);

            resultProtocolAddressModel.IdCity =
                await GetFiasObjectAsync(
                    cachedApi,
                    FiasAddrObjAoLevel.City,
                    parentId,
                    source.IdCity,
                    source.SearchMode);
            if (resultProtocolAddressModel.IdCity == null)
                SetUniqueAddress(resultProtocolAddressModel, source);
            if (!string.IsNullOrWhiteSpace(resultProtocolAddressModel.IdCity?.PostCode))
                resultProtocolAddressModel.Postcode = resultProtocolAddressModel.IdCity.PostCode;
        }

        if (!string.IsNullOrWhiteSpace(source.IdLocality?.Id))
        {
            var parentId = new List<string> { resultProtocolAddressModel.IdSubject.Id! };
            if (!string.IsNullOrWhiteSpace(resultProtocolAddressModel.IdDistrict?.Id))
                parentId.Add(resultProtocolAddressModel.IdDistrict.Id);
            if (!string.IsNullOrWhiteSpace(resultProtocolAddressModel.IdCity?.Id))
                parentId.Add(resultProtocolAddressModel.IdCity.Id);

            resultProtocolAddressModel.IdLocality =
                await GetFiasObjectAsync(
                    cachedApi,
                    FiasAddrObjAoLevel.Settlement,
                    parentId,
                    source.IdLocality,
                    source.SearchMode);
            if (resultProtocolAddressModel.IdLocality == null)
                SetUniqueAddress(resultProtocolAddressModel, source);
            if (!string.IsNullOrWhiteSpace(resultProtocolAddressModel.IdLocality?.PostCode))
                resultProtocolAddressModel.Postcode = resultProtocolAddressModel.IdLocality.PostCode;
        }

        if (!string.IsNullOrWhiteSpace(source.IdStreet?.Id))
        {
            var parentId = new List<string> { resultProtocolAddressModel.IdSubject.Id! };
            if (!string.IsNullOrWhiteSpace(resultProtocolAddressModel.IdDistrict?.Id))
                parentId.Add(resultProtocolAddressModel.IdDistrict.Id);
            if (!string.IsNullOrWhiteSpace(resultProtocolAddressModel.IdCity?.Id))
                parentId.Add(resultProtocolAddressModel.IdCity.Id);
            if (!string.IsNullOrWhiteSpace(resultProtocolAddressModel.IdLocality?.Id))
                parentId.Add(resultProtocolAddressModel.IdLocality.Id);

            resultProtocolAddressModel.IdStreet =
                await GetFiasObjectAsync(
                    cachedApi,
                    FiasAddrObjAoLevel.Street,
                    parentId,
                    source.IdStreet,
                    source.SearchMode);
            if (resultProtocolAddressModel.IdStreet == null)
                SetUniqueAddress(resultProtocolAddressModel, source);
            if (!string.IsNullOrWhiteSpace(resultProtocolAddressModel.IdStreet?.PostCode))
                resultProtocolAddressModel.Postcode = resultProtocolAddressModel.IdStreet.PostCode;
        }

        if (!string.IsNullOrWhiteSpace(source.IdHouse?.Id))
        {
            var parentId = new List<string> { resultProtocolAddressModel.IdSubject.Id! };
            if (!string.IsNullOrWhiteSpace(resultProtocolAddressModel.IdDistrict?.Id))
                parentId.Add(resultProtocolAddressModel.IdDistrict.Id);
            if (!string.IsNullOrWhiteSpace(resultProtocolAddressModel.IdCity?.Id))
                parentId.Add(resultProtocolAddressModel.IdCity.Id);
            if (!string.IsNullOrWhiteSpace(resultProtocolAddressModel.IdLocality?.Id))
                parentId.Add(resultProtocolAddressModel.IdLocality.Id);
            if (!string.IsNullOrWhiteSpace(resultProtocolAddressModel.IdStreet?.Id))
                parentId.Add(resultProtocolAddressModel.IdStreet.Id);

            // The house uses its own request type and lookup, so its not-found handling repeats
            // the switch from GetFiasObjectAsync instead of calling it.
            var houseRequest = new FiasHouseRequestModel(parentId)
            {
                Limit = 1
            };
            houseRequest.Attrs.Add(new NsiAttrModel
            {
                Name = nameof(FiasHouseModel.Id).GetJsonProperty(typeof(FiasHouseModel)),
                Operation = NsiOperation.Equal,
                Value = source.IdHouse.Id
            });

            var houseResponse = await cachedApi.Api.Addresses.FiasHouseAsync(houseRequest);
            resultProtocolAddressModel.IdHouse = houseResponse?.Items?.FirstOrDefault()?.ToFiasHouse();
            if (resultProtocolAddressModel.IdHouse == null)
                switch (source.SearchMode)
                {
                    case AddressBiSearchMode.УникальныйАдресЕслиНеНашли:
                        SetUniqueAddress(resultProtocolAddressModel, source);
                        break;
                    case AddressBiSearchMode.ВыдаватьОшибкуЕслиНеНашли:
                        throw new FgisLogicException($"Не найден {source.IdHouse.Name} #{source.IdHouse.Id} в справочнике ФИАС ФГИС");
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                
            if (!string.IsNullOrWhiteSpace(resultProtocolAddressModel.IdHouse?.PostCode))
                resultProtocolAddressModel.Postcode = resultProtocolAddressModel.IdHouse.PostCode;
        }

        // The caller's postcode is used only when no resolved level supplied one.
        if (string.IsNullOrWhiteSpace(resultProtocolAddressModel.Postcode))
            resultProtocolAddressModel.Postcode = source.Postcode;
        
        // The full address is composed only for non-unique addresses; a unique one keeps the
        // caller's text set by SetUniqueAddress.
        if (resultProtocolAddressModel.IsUniqueAddress == null || resultProtocolAddressModel.IsUniqueAddress == false)
        {
            // Blank parts are dropped. For example, postcode 101000, a country, a subject, a city
            // and flat 5 with nothing else found give "101000, country, subject, city, 5".
            resultProtocolAddressModel.FullAddress = string.Join(
                ", ",
                new[]
                {
                    resultProtocolAddressModel.Postcode,
                    resultProtocolAddressModel.IdCodeOksm?.Name,
                    resultProtocolAddressModel.IdSubject?.Name,
                    resultProtocolAddressModel.IdDistrict?.Name,
                    resultProtocolAddressModel.IdCity?.Name,
                    resultProtocolAddressModel.IdLocality?.Name,
                    resultProtocolAddressModel.IdStreet?.Name,
                    resultProtocolAddressModel.IdHouse?.Name,
                    resultProtocolAddressModel.Flat
                }.Where(w => !string.IsNullOrWhiteSpace(w)));
        }
        
        return resultProtocolAddressModel;
    }

    /// <summary>
    /// Searches one FIAS level by Id under the given parent ids and returns the first match mapped
    /// to the protocol model. When nothing is found, the unique-fallback mode returns null, the
    /// error mode (the default) throws, and any other mode throws ArgumentOutOfRangeException.
    /// </summary>
    private async Task<ProtocolFiasAddrObjModel?> GetFiasObjectAsync(
        FgisApiCached api, FiasAddrObjAoLevel level,
        List<string>? parentId, SidNameBiModel sidName,
        AddressBiSearchMode mode = AddressBiSearchMode.ВыдаватьОшибкуЕслиНеНашли)
    {
        var request = new FiasAddrObjRequestModel(level, parentId, FiasAddrObjSearchField.Id, sidName.Id)
        {
            Limit = 1
        };
        
        var response = await api.Api.Addresses.FiasAddrObjAsync(request);
        var result = response?.Items?.FirstOrDefault()?.ToProtocolFiasAddrObj();
        if (result != null)
            return result;

        switch (mode)
        {
            case AddressBiSearchMode.УникальныйАдресЕслиНеНашли:
                return null;
            case AddressBiSearchMode.ВыдаватьОшибкуЕслиНеНашли:
                throw new FgisLogicException($"Не найден {sidName.Name} #{sidName.Id} в справочнике ФИАС ФГИС");
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Switches the address to the caller's free text: postcode, unique flag, UniqueAddress and
    /// FullAddress are overwritten. Ids resolved so far are left in place.
    /// </summary>
    private void SetUniqueAddress(ProtocolAddressModel result, AddressBiModel source)
    {
        result.Postcode = source.Postcode;
        result.IsUniqueAddress = true;
        result.UniqueAddress = source.FullAddress;
        result.FullAddress = source.FullAddress;
    }
}
