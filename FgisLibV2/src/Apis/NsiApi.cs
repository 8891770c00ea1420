/*
 * Gives typed access to a remote reference-data service and a local consumer-type list. Most
 * methods send a request model to an "/nsi/api/.../get" path by POST, putting in a default model
 * when the caller passes none. The EGRUL and EGRIP lookups build their own filtered, paged
 * request. The laboratory, company, equipment and employee calls use other paths. Every remote
 * call goes through the inherited ExecuteAsync, and the consumer types are read from a JSON file
 * shipped beside the program.
 */
using FgisLibV2.Models;
using FgisLibV2.Models.Bi;
using FgisLibV2.Models.Nsi;
using FgisLibV2.Models.Request;
using FgisLibV2.Utils;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace FgisLibV2.Apis
{
    /// <summary>
    /// Keeps no state of its own; everything it needs comes through the base constructor.
    /// </summary>
    public class NsiApi : CommonApi
    {
        /// <summary>
        /// All four arguments go to CommonApi unchanged, with no checks made here.
        /// </summary>
        public NsiApi(HttpClient client, string url, string token, Logger log)
          : base(client, url, token, log)
        {
        }

        public async Task<ResponseModel<EmployeeFunctionModel>> EmployeeFunctionsAsync(EmployeeFunctionRequestModel request = null)
        {
            // A null request is swapped for a fresh default model, so calling with no argument
            // sends that model's default filter and paging.
            request = request ?? new EmployeeFunctionRequestModel();
            return await ExecuteAsync<ResponseModel<EmployeeFunctionModel>>("/nsi/api/functionalResponsibility/get", HttpMethod.Post, request);
        }

        public async Task<ResponseModel<MeasuredPropertyModel>> MeasuredPropertiesAsync(MeasuredPropertyRequestModel request = null)
        {
            request = request ?? new MeasuredPropertyRequestModel();
            return await ExecuteAsync<ResponseModel<MeasuredPropertyModel>>("/nsi/api/measuredProperty/get", HttpMethod.Post, request);
        }

        public async Task<ResponseModel<MeasuringUnitModel>> MeasuringUnitsAsync(MeasuringUnitRequestModel request = null)
        {
            request = request ?? new MeasuringUnitRequestModel();
            // The path segment is "measuringUnitNew", not "measuringUnit".
            return await ExecuteAsync<ResponseModel<MeasuringUnitModel>>("/nsi/api/measuringUnitNew/get", HttpMethod.Post, request);
        }

        /// <summary>
        /// Returns the same NormDocModel response as the two methods below, so callers can mix
        /// their results.
        /// </summary>
        public async Task<ResponseModel<NormDocModel>> ObjectNormDocsAsync(ObjectNormDocRequestModel request = null)
        {
            request = request ?? new ObjectNormDocRequestModel();
            return await ExecuteAsync<ResponseModel<NormDocModel>>("/nsi/api/dicNormDoc/get", HttpMethod.Post, request);
        }

        public async Task<ResponseModel<NormDocModel>> NormDocsAsync(NormDocRequestModel request = null)
        {
            request = request ?? new NormDocRequestModel();
            return await ExecuteAsync<ResponseModel<NormDocModel>>("/nsi/api/dicNormDoc/get", HttpMethod.Post, request);
        }

        /// <summary>
        /// This and the two calls above post to the same dictionary endpoint; they differ only in
        /// the request model, and so in the default filter it sends.
        /// </summary>
        public async Task<ResponseModel<NormDocModel>> MeasuredNormDocsAsync(MeasuredNormDocRequestModel request = null)
        {
            request = request ?? new MeasuredNormDocRequestModel();
            return await ExecuteAsync<ResponseModel<NormDocModel>>("/nsi/api/dicNormDoc/get", HttpMethod.Post, request);
        }

        public async Task<ResponseModel<TestConditionIndexModel>> TestConditionIndexesAsync(TestConditionIndexRequestModel request = null)
        {
            request = request ?? new TestConditionIndexRequestModel();
            return await ExecuteAsync<ResponseModel<TestConditionIndexModel>>("/nsi/api/tree/testConditionIndex/get", HttpMethod.Post, request);
        }

        public async Task<ResponseModel<EgrulModel>> EgrulViewAsync(string ogrn)
        {
            // Fetches at most 10 active records for the given OGRN, sorted by INN.
            NsiRequestModel request = new NsiRequestModel
            {
                Limit = 10,
                Offset = 0,
                Sort = typeof(EgrulModel).GetJsonProperty(nameof(EgrulModel.Inn)),
                Attrs = new List<NsiAttrModel>
                    {
                        new NsiAttrModel
                        {
                            // Attribute names come from the model's JSON mapping, so renaming a
                            // JSON property on EgrulModel also renames the filter sent. Tracing
                            // the three filters: the record is active, its INN lies between the
                            // string bounds "0" and "9999999999" as a two-element array, and its
                            // OGRN equals the argument.
                            Name = typeof(EgrulModel).GetJsonProperty(nameof(EgrulModel.IsActive)),
                            Operation = NsiOperation.Equal,
                            Value = true
                        },
                        new NsiAttrModel
                        {
                            Name = typeof(EgrulModel).GetJsonProperty(nameof(EgrulModel.Inn)),
                            Operation = NsiOperation.Between,
                            Value = new[] { "0", "9999999999" }
                        },
                        new NsiAttrModel
                        {
                            Name = typeof(EgrulModel).GetJsonProperty(nameof(EgrulModel.Ogrn)),
                            Operation = NsiOperation.Equal,
                            Value = ogrn
                        }
                    }
            };
            // The OGRN is sent as given, so an empty or null argument still makes the request.
            return await ExecuteAsync<ResponseModel<EgrulModel>>("/nsi/api/egrulView/get", HttpMethod.Post, request);
        }

        /// <summary>
        /// Mirrors EgrulViewAsync for EGRIP records, with the same limit of 10 and offset of 0.
        /// </summary>
        public async Task<ResponseModel<EgripModel>> EgripViewAsync(string ogrnIp)
        {
            // Unlike the EGRUL request, the activity filter uses the literal name "isActual"
            // rather than a name read from the model. The request is sorted and range-filtered on
            // FlInn and matched on Ogrnip.
            NsiRequestModel request = new NsiRequestModel
            {
                Limit = 10,
                Offset = 0,
                Sort = typeof(EgripModel).GetJsonProperty(nameof(EgripModel.FlInn)),
                Attrs = new List<NsiAttrModel>
                    {
                        new NsiAttrModel { Name = "isActual", Operation = NsiOperation.Equal, Value = true },
                        new NsiAttrModel
                        {
                            Name = typeof(EgripModel).GetJsonProperty(nameof(EgripModel.FlInn)),
                            Operation = NsiOperation.Between,
                            Value = new[] { "0", "9999999999" }
                        },
                        new NsiAttrModel
                        {
                            Name = typeof(EgripModel).GetJsonProperty(nameof(EgripModel.Ogrnip)),
                            Operation = NsiOperation.Equal,
                            Value = ogrnIp
                        }
                    }
            };
            // Uses the "egripView" path; the structure of the response matches the EGRUL call.
            return await ExecuteAsync<ResponseModel<EgripModel>>("/nsi/api/egripView/get", HttpMethod.Post, request);
        }

        /// <summary>
        /// Looks up a laboratory showcase by registration number; this uses a filters array rather
        /// than the dictionary Attrs format.
        /// </summary>
        public async Task<ResponseModel<LaboratoryModel>> LaboratoryAsync(string cert)
        {
            // The anonymous type's lower-case member names are what Newtonsoft.Json writes into
            // the body, so they must not be renamed.
            var request = new
            {
                filters = new[]
                {
                    new
                    {
                        // The field name follows LaboratoryModel's JSON mapping for RegNumber, and
                        // the cert argument is passed through as the match value.
                        field = typeof(LaboratoryModel).GetJsonProperty(nameof(LaboratoryModel.RegNumber)),
                        value = cert,
                        number = 0
                    }
                }
            };
            // The path is under "/api/v1/ral" rather than "/nsi/api".
            return await ExecuteAsync<ResponseModel<LaboratoryModel>>("/api/v1/ral/common/showcases/get", HttpMethod.Post, request);
        }

        /// <summary>
        /// Returns a bare CompanyModel, not a ResponseModel wrapper, so there is no paging
        /// envelope.
        /// </summary>
        public async Task<CompanyModel> CompanyAsync(int laboratoryId)
        {
            // A GET with no parameters; the laboratory id travels only in the path.
            return await ExecuteAsync<CompanyModel>($"/api/v1/ral/common/companies/{laboratoryId}", HttpMethod.Get);
        }

        public async Task<List<EquipmentModel>> EquipmentAsync(int laboratoryId)
        {
            // Like CompanyAsync, sends no body or parameters and returns the list as deserialized.
            return await ExecuteAsync<List<EquipmentModel>>($"/development/api/equipments/protocol/{laboratoryId}", HttpMethod.Get);
        }

        public async Task<List<EmployeeModel>> EmployeesAsync(int laboratoryId)
        {
            // Registration and attestation dates are both set to the current Unix time in seconds,
            // taken once so both match.
            var seconds = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // The member name laboratoryId is inferred from the local variable, so renaming the
            // parameter also renames the query key.
            var request = new
            {
                laboratoryId,
                regDate = seconds,
                attestateDate = seconds
            };

            // Sent as GET, so the anonymous object becomes query parameters: laboratoryId, regDate
            // and attestateDate.
            return await ExecuteAsync<List<EmployeeModel>>("/development/api/employees/protocol/get", HttpMethod.Get, request);
        }

        public async Task<ResponseModel<ObjectTypeModel>> ObjectTypesAsync(ObjectTypeRequestModel request = null)
        {
            request = request ?? new ObjectTypeRequestModel();
            // Same default-model pattern as the other dictionary calls, on the "objectType" path.
            return await ExecuteAsync<ResponseModel<ObjectTypeModel>>("/nsi/api/objectType/get", HttpMethod.Post, request);
        }

        /// <summary>
        /// Has no Async suffix although it awaits the file read.
        /// </summary>
        public async Task<List<ConsumerTypeModel>> GetConsumerTypes()
        {
            // The file ships beside the program, whatever the working folder is.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FgisLocalData", "CustomerTypes.json");
            // A missing file yields an empty list, so lookups by consumer type then fail with the
            // not-found error.
            if (!File.Exists(path)) return [];
            // UTF-8 without a BOM is used to decode the file.
            var json = await File.ReadAllTextAsync(path, new UTF8Encoding(false));
            // Newtonsoft.Json returns null for a file whose content is the JSON literal null, so
            // the result is not always a list.
            return JsonConvert.DeserializeObject<List<ConsumerTypeModel>>(json);
        }

        /// <summary>
        /// Two lookups in sequence. The enum value is mapped to an id through
        /// FgisConstants.ConsumerTypesDic, and then that id is searched for in the file. For
        /// example, if t maps to id 5 and the file holds entries with Id 1 and 3 only, the second
        /// ArgumentException is thrown and names both 5 and t.
        /// </summary>
        public async Task<ConsumerTypeModel> GetConsumerTypeAsync(ConsumerBiType t)
        {
            // Unknown enum values fail before the file is read.
            if (!FgisConstants.ConsumerTypesDic.TryGetValue(t, out var id))
                throw new ArgumentException($"Не существует идентификатора для {t:G}");
            // The file is read again on every call; nothing is cached here.
            var consumerTypes = await GetConsumerTypes();
            // Matches the first entry by id; duplicates after it are ignored.
            return consumerTypes.FirstOrDefault(f => f.Id == id)
                   ?? throw new ArgumentException($"Не существует элемента с идентификатором {id} для {t:G}");
        }

        public async Task<ResponseModel<TestingMethodModel>> TestingMethodsAsync(TestingMethodRequestModel request = null)
        {
            request = request ?? new TestingMethodRequestModel();
            // The path segment "TESTING_METHODS" is upper-case, unlike the other dictionary paths.
            return await ExecuteAsync<ResponseModel<TestingMethodModel>>("/nsi/api/TESTING_METHODS/get", HttpMethod.Post, request);
        }
    }
}
