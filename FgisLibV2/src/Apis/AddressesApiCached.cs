/*
 * Sends two address lookups through a shared cache, so repeated calls with the same key reuse an
 * earlier result instead of calling AddressesApi again.
 */
using FgisLibV2.Models;
using FgisLibV2.Models.Bi;
using FgisLibV2.Models.Nsi.Address;
using FgisLibV2.Models.Request.Address;
using System.Threading.Tasks;

namespace FgisLibV2.Apis;

public class AddressesApiCached(FgisApiCached cachedApi)
{
    private readonly FgisApiCached _cachedApi = cachedApi;

    public async Task<ResponseModel<OksmModel>> OksmsAsync(OksmRequestModel request = null)
    {
        return await _cachedApi.GetOrAddAsync(request, () => _cachedApi.Api.Addresses.OksmsAsync(request));
    }

    public async Task<AddressTypeModel> GetAddressType(AddressBiType t)
    {
        // The key joins the enum type name and the member name, giving one cache entry per address
        // type.
        return await _cachedApi.GetOrAddAsync($"{nameof(AddressBiType)}_{t:G}", () => _cachedApi.Api.Addresses.GetAddressType(t));
    }
}
