// Stand-in for the Dadata client package: the suggestion, outward and cleaning clients that the
// program calls (find a party or bank by id, suggest passport offices, clean an address), sent
// over HTTPS as JSON with the "Token <key>" header (and "X-Secret" where a secret is given).
using System.Net;
using System.Text;
using Dadata.Model;
using Newtonsoft.Json;

namespace Dadata;

public abstract class ClientBaseAsync
{
    private static readonly HttpClient Http = new();
    private readonly string _token;
    private readonly string? _secret;
    protected readonly string BaseUrl;

    static ClientBaseAsync()
    {
        ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
    }

    protected ClientBaseAsync(string token, string? secret, string baseUrl)
    {
        _token = token;
        _secret = secret;
        BaseUrl = baseUrl;
    }

    /// <summary>
    /// POSTs the body as JSON and reads the answer; a non-2xx answer throws with its text.
    /// </summary>
    protected async Task<T> ExecutePost<T>(string url, object body)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, url)
        {
            Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")
        };
        request.Headers.TryAddWithoutValidation("Authorization", "Token " + _token);
        if (!string.IsNullOrEmpty(_secret))
            request.Headers.TryAddWithoutValidation("X-Secret", _secret);
        request.Headers.TryAddWithoutValidation("Accept", "application/json");

        using var response = await Http.SendAsync(request).ConfigureAwait(false);
        var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
            throw new HttpRequestException($"DaData: {(int)response.StatusCode} {response.ReasonPhrase}. {text}");
        return JsonConvert.DeserializeObject<T>(text)!;
    }
}

/// <summary>
/// Поиск организаций и банков по идентификатору (ИНН/ОГРН, БИК).
/// </summary>
public class SuggestClientAsync(string token, string? secret = null, string baseUrl = "https://suggestions.dadata.ru/suggestions/api/4_1/rs")
    : ClientBaseAsync(token, secret, baseUrl)
{
    public Task<SuggestResponse<Party>> FindParty(string query) =>
        ExecutePost<SuggestResponse<Party>>(BaseUrl + "/findById/party", new { query });

    public Task<SuggestResponse<Bank>> FindBank(string query) =>
        ExecutePost<SuggestResponse<Bank>>(BaseUrl + "/findById/bank", new { query });
}

/// <summary>
/// Подсказки по справочникам (например, подразделения ФМС: "fms_unit").
/// </summary>
public class OutwardClientAsync(string token, string? secret = null, string baseUrl = "https://suggestions.dadata.ru/suggestions/api/4_1/rs")
    : ClientBaseAsync(token, secret, baseUrl)
{
    public Task<SuggestResponse<T>> Suggest<T>(string query, int count = 10) where T : IOutwardEntity, new() =>
        ExecutePost<SuggestResponse<T>>($"{BaseUrl}/suggest/{new T().Name}", new { query, count });
}

/// <summary>
/// Стандартизация ("очистка") значений.
/// </summary>
public class CleanClientAsync(string token, string secret, string baseUrl = "https://cleaner.dadata.ru/api/v1")
    : ClientBaseAsync(token, secret, baseUrl)
{
    public async Task<T> Clean<T>(string source) where T : ICleanEntity, new()
    {
        var result = await ExecutePost<List<T>>($"{BaseUrl}/clean/{new T().Name}", new[] { source }).ConfigureAwait(false);
        return result.FirstOrDefault()!;
    }
}
