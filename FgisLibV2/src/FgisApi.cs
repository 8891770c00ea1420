/*
 * Builds the entry point to the remote API: one HttpClient with a three-minute timeout and a
 * shared cookie container serves every API wrapper, and each wrapper receives the base URL, the
 * current Token and the logger.
 */
using FgisLibV2.Apis;
using NLog;

namespace FgisLibV2;

public class FgisApi
{
    internal const string FgisLocalDataPath = "FgisLocalData";

    readonly string _url;
    public string Token { get; set; }

    readonly Logger _log;
    readonly HttpClient _client;
    readonly System.Net.CookieContainer _cookieContainer = new System.Net.CookieContainer();

    public FgisApi(string url, string token, Logger? log = null)
    {
        _url = url;
        // A null token becomes an empty string, so the wrappers never receive null.
        Token = token ?? string.Empty;
        _log = log ?? LogManager.CreateNullLogger();
        _client = new HttpClient(new HttpClientHandler { CookieContainer = _cookieContainer });
        _client.Timeout = TimeSpan.FromMinutes(3);
    }


    /// <summary>
    /// Each property access constructs a new wrapper with the Token as it is now, so a new Token
    /// reaches only wrappers obtained after the change.
    /// </summary>
    public NsiApi Nsi => new NsiApi(_client, _url, Token, _log);

    public ActualApi Actual => new ActualApi(_client, _url, Token, _log);

    public AddressesApi Addresses => new AddressesApi(_client, _url, Token, _log);

    public ProtocolsApi Protocols => new ProtocolsApi(_client, _url, Token, _log);
}
