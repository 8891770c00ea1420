/*
 * Forwards the protocol-status lookup to _cachedApi.Api.Protocols through
 * _cachedApi.GetOrAddAsync. The request object, possibly null, serves as the key and is captured
 * by the lambda.
 */
using System.Threading.Tasks;
using FgisLibV2.Models;
using FgisLibV2.Models.Request.Protocol;

namespace FgisLibV2.Apis;

public class ProtocolsApiCached(FgisApiCached cachedApi)
{
    private readonly FgisApiCached _cachedApi = cachedApi;

    public async Task<ResponseModel<ProtocolStatusModel>> ProtocolStatusesAsync(ProtocolStatusRequestModel? request = null)
    {
        return await _cachedApi.GetOrAddAsync(request, () => _cachedApi.Api.Protocols.ProtocolStatusesAsync(request));
    }
}
