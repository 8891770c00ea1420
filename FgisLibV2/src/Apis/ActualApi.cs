/*
 * Asks the remote service whether the stored bearer token is still accepted, by sending a GET to
 * the token-actuality path over HTTPS. Every failure path returns false instead of throwing: a
 * blank token, a non-success status, an unexpected body or an exception.
 */
using System.Net.Http.Headers;
using NLog;

namespace FgisLibV2.Apis;

public class ActualApi(HttpClient client, string url, string? token, Logger log) : CommonApi(client, url, token, log)
{
	/// <summary>
	///     Получить информацию об актуальности токена.
	/// </summary>
	/// <returns>Подходит ли токен для дальнейшего использования</returns>
	public async Task<bool> GetAsync()
	{
		if (string.IsNullOrWhiteSpace(Token))
		{
			return false;
		}

		try
		{
			var ub = new UriBuilder(Uri.UriSchemeHttps, Url)
			{
				Path = "/token/is/actual/"
			};

			using var request = new HttpRequestMessage(HttpMethod.Get, ub.Uri);
			request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token);

			var response = await Client.SendAsync(request);
			var content = await response.Content.ReadAsStringAsync();

			Log.Debug($"Response content: {content}");

			// The body is trimmed and compared case-insensitively, so "True\n" counts as actual,
			// while a success status with any other body does not.
			return response.IsSuccessStatusCode && string.Equals(content.Trim(), "true", StringComparison.OrdinalIgnoreCase);
		}
		catch (Exception ex)
		{
			Log.Error(ex, "Ошибка при проверке актуальности токена");
			return false;
		}
	}
}
