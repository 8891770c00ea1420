/*
 * Wraps the address reference-data endpoints. Each method posts a request model as JSON through
 * the inherited ExecuteAsync and deserializes the reply into a ResponseModel of the matching item
 * type. GetAddressType maps an enum value to a numeric id, then reuses AddressTypesAsync with a
 * one-row equality filter.
 */
using FgisLibV2.Models;
using FgisLibV2.Models.Bi;
using FgisLibV2.Models.Nsi.Address;
using FgisLibV2.Models.Request;
using FgisLibV2.Models.Request.Address;
using FgisLibV2.Utils;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace FgisLibV2.Apis
{
    public class AddressesApi : CommonApi
    {
        public AddressesApi(HttpClient client, string url, string token, Logger log)
          : base(client, url, token, log)
        {
        }

        public async Task<ResponseModel<AddressTypeModel>> AddressTypesAsync(AddressTypeRequestModel request = null)
        {
            // A missing request becomes an empty model, so a JSON body is still sent: ExecuteAsync
            // attaches content whenever a POST gets a non-null object.
            request = request ?? new AddressTypeRequestModel();
            return await ExecuteAsync<ResponseModel<AddressTypeModel>>("/nsi/api/addressType/get", HttpMethod.Post, request);
        }

        public async Task<ResponseModel<FiasAddrObjModel>> FiasAddrObjAsync(FiasAddrObjRequestModel request)
        {
            // Unlike the listing calls, no default request is built here, so a null request throws
            // before any HTTP call.
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            var result = await ExecuteAsync<ResponseModel<FiasAddrObjModel>>("/nsi/api/fiasAddrobj/get", HttpMethod.Post, request);
            return result;
        }

        public async Task<ResponseModel<FiasHouseModel>> FiasHouseAsync(FiasHouseRequestModel request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            var result = await ExecuteAsync<ResponseModel<FiasHouseModel>>("/nsi/api/fiasHouse/get", HttpMethod.Post, request);
            return result;
        }

        public async Task<ResponseModel<OksmModel>> OksmsAsync(OksmRequestModel request = null)
        {
            request = request ?? new OksmRequestModel();
            return await ExecuteAsync<ResponseModel<OksmModel>>("/nsi/api/oksm/get", HttpMethod.Post, request);
        }

        public async Task<AddressTypeModel> GetAddressType(AddressBiType t)
        {
            int id;
            // An enum value missing from the dictionary fails at once, without contacting the
            // service.
            if (!FgisConstants.AddressTypesDic.TryGetValue(t, out id))
                throw new FgisLogicException($"Не существует идентификатора типа адреса {t:G}");

            var parameters = new AddressTypeRequestModel
            {
                Limit = 1,
                Offset = 0,
                Attrs = new List<NsiAttrModel>
                    {
                        new NsiAttrModel
                        {
                            // The filter names the field by its JSON property name, so the server
                            // compares on its own field name.
                            Name = typeof(AddressTypeModel).GetJsonProperty(nameof(AddressTypeModel.Id)),
                            Operation = NsiOperation.Equal,
                            Value = id
                        }
                    }
            };

            var response = await AddressTypesAsync(parameters);
            // A null response, a null item list and an empty list all raise a logic exception
            // naming the value and id; otherwise the first item is returned.
            return response?.Items == null || response.Items.Count == 0
                ? throw new FgisLogicException($"Не существует типа адреса {t:G} c id {id}")
                : response.Items.FirstOrDefault();
        }
    }
}
