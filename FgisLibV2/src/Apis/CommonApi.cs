/*
 * Serves as the base for API clients. ExecuteAsync builds an https URI, puts parameters in the
 * query string, or in a JSON body for POST and PUT, and adds a fixed Accept-Language header, the
 * caller's headers and a bearer token before sending through the shared HttpClient. The raw reply
 * is logged at debug level without the Authorization header. It is then thrown as FgisException on
 * a non-success status, or deserialized with Json.NET into T.
 */
using FgisLibV2.Utils;
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace FgisLibV2.Apis
{
    public class CommonApi
    {
        protected readonly HttpClient Client;
        protected readonly string Url;
        /// <summary>
        /// Token is the only field that is not readonly; when it is empty or whitespace, no
        /// Authorization header is sent.
        /// </summary>
        protected string Token;
        protected readonly Logger Log;

        protected CommonApi(HttpClient client, string url, string token, Logger log)
        {
            Client = client ?? throw new ArgumentNullException(nameof(client));
            Url = url ?? throw new ArgumentNullException(nameof(url));
            Token = token;
            // A null logger falls back to NLog's logger for the current class.
            Log = log ?? LogManager.GetCurrentClassLogger();
        }

        protected async Task<T> ExecuteAsync<T>(string resource, HttpMethod method, object parameters = null, Dictionary<string, string> headers = null)
        {
            // Url is passed as the host, with the scheme fixed to https; resource becomes the
            // path.
            var uriBuilder = new UriBuilder("https", Url) { Path = resource };
            // POST and PUT send their parameters in the body through AddContentIfNeeded, so the
            // same object never also appears in the URL.
            if (parameters != null && method != HttpMethod.Post && method != HttpMethod.Put)
                uriBuilder.Query = ToQueryString(parameters);

            var request = new HttpRequestMessage(method, uriBuilder.Uri);
            AddHeaders(request, headers);
            AddAuthorization(request);
            AddContentIfNeeded(request, method, parameters);

            var response = await Client.SendAsync(request);
            // The body is read before the status check so that both the log and the exception text
            // include the server's reply.
            var result = await response.Content.ReadAsStringAsync();
            LogRequest(request, method, parameters, response, result);

            if (!response.IsSuccessStatusCode)
                throw new FgisException($"{response.ReasonPhrase}: {result}");

            Log.Debug("Response headers: " + JsonConvert.SerializeObject(response.Headers, Formatting.Indented));

            // An empty body deserializes to the default of T, which is null for the response
            // models.
            return JsonConvert.DeserializeObject<T>(result);
        }

        private void AddHeaders(HttpRequestMessage request, Dictionary<string, string> headers)
        {
            request.Headers.Add("Accept-Language", "ru-RU,ru;q=0.9,en-US;q=0.8,en;q=0.7");
            if (headers == null) return;
            foreach (var header in headers)
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
        }

        private void AddAuthorization(HttpRequestMessage request)
        {
            if (!string.IsNullOrWhiteSpace(Token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token);
        }

        private void AddContentIfNeeded(HttpRequestMessage request, HttpMethod method, object parameters)
        {
            if (parameters == null || (method != HttpMethod.Post && method != HttpMethod.Put))
                return;
            var postData = JsonConvert.SerializeObject(parameters);
            request.Content = new StringContent(postData, Encoding.UTF8, "application/json");
        }

        private string ToQueryString(object obj)
        {
            var properties = obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            // Public instance properties whose value is null are skipped, and the rest become
            // URL-encoded name=value pairs via ToString. For example, Limit = 1 and Offset = 0
            // yield Limit=1 and Offset=0 joined by &.
            var queryParams = properties
                .Select(p => new { p, value = p.GetValue(obj, null) })
                .Where(a => a.value != null)
                .Select(a => $"{a.p.Name}={HttpUtility.UrlEncode(a.value.ToString())}");
            return string.Join("&", queryParams);
        }

        private void LogRequest(HttpRequestMessage request, HttpMethod method, object parameters, HttpResponseMessage response, string result)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"Request {method} '{request.RequestUri}' executed");
            sb.AppendLine("Headers:");
            // Authorization is filtered out so the token never reaches the log; only the fact that
            // a token was set is recorded.
            var loggedHeaders = request.Headers
                .Where(h => !string.Equals(h.Key, "Authorization", StringComparison.OrdinalIgnoreCase));
            sb.AppendLine(JsonConvert.SerializeObject(loggedHeaders, Formatting.Indented));
            if (!string.IsNullOrWhiteSpace(Token))
                sb.AppendLine("With token");
            if (parameters != null)
            {
                sb.AppendLine("With parameters:");
                sb.AppendLine(JsonConvert.SerializeObject(parameters, Formatting.Indented));
            }
            if (!response.IsSuccessStatusCode)
                sb.AppendLine($"With error: HTTP {response.StatusCode}");
            sb.AppendLine("Raw response:");
            sb.AppendLine(result);

            Log.Debug(sb.ToString());
        }
    }
}
