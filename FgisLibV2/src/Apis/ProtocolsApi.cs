using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using FgisLibV2.Models;
using FgisLibV2.Models.Protocol;
using FgisLibV2.Models.Request.Protocol;
using FgisLibV2.Utils;
using MimeMapping;
using Newtonsoft.Json;
using NLog;

namespace FgisLibV2.Apis;

/// <summary>
///     API для работы с протоколами испытаний
/// </summary>
public class ProtocolsApi : CommonApi
{
    public ProtocolsApi(HttpClient client, string url, string token, Logger log) : base(client, url, token, log)
    {
    }

    /// <summary>
    ///     Получает список протоколов с фильтрацией и пагинацией
    /// </summary>
    /// <param name="request">Параметры запроса: фильтры, сортировка, пагинация</param>
    /// <returns>Пагинированный список протоколов</returns>
    public async Task<ResponseModel<ProtocolListItemModel>> ListAsync(ProtocolListRequestModel? request = null)
    {
        // A null request becomes an empty model so the endpoint always receives a JSON body.
        request ??= new ProtocolListRequestModel();
        return await ExecuteAsync<ResponseModel<ProtocolListItemModel>>("/api/v1/rpi/common/showcases/get",
            HttpMethod.Post, request);
    }

    /// <summary>
    ///     Создание протокола
    /// </summary>
    /// <returns>Созданный протокол</returns>
    public async Task<ProtocolModel> CreateAsync(ProtocolModel payload)
    {
        return await ExecuteAsync<ProtocolModel>("/api/v1/rpi/common/protocols", HttpMethod.Post, payload);
    }

    /// <summary>
    ///     Отправка протокола на рассмотрение
    /// </summary>
    /// <returns>Результат отправки с моделью и сообщением об ошибке (если есть)</returns>
    public async Task<ProtocolSentResponseModel> SendAsync(int protocolId)
    {
        return await ExecuteAsync<ProtocolSentResponseModel>($"/api/v1/rpi/common/protocols/{protocolId}/send",
            HttpMethod.Post);
    }

    /// <summary>
    ///     Загружает файл в систему
    /// </summary>
    /// <param name="webFilename">URL-кодированное имя загружаемого файла (например, "пример.pdf")</param>
    /// <param name="filename">Имя файла как отправляется в HTTP-запросе (например, "file.pdf")</param>
    /// <param name="file">Содержимое файла в виде массива байтов</param>
    /// <returns>Загруженный файл</returns>
    /// <exception cref="ArgumentException">
    ///     Если входной файл пустой или имя файла не указано
    /// </exception>
    /// <exception cref="FgisException">
    ///     Если во время загрузки произошла ошибка
    /// </exception>
    public async Task<FileUploadModel> UploadFileAsync(string webFilename, string filename, byte[]? file)
    {
        // Validation happens before any content object is created, so invalid input never
        // allocates or sends anything.
        if (file == null || file.Length == 0)
        {
            throw new ArgumentException("Файл не может быть пустым", nameof(file));
        }

        if (string.IsNullOrWhiteSpace(webFilename))
        {
            throw new ArgumentException("webFilename обязателен", nameof(webFilename));
        }

        if (string.IsNullOrWhiteSpace(filename))
        {
            throw new ArgumentException("filename обязателен", nameof(filename));
        }
        // Created outside the try so the finally block can always dispose it, including when a
        // header parse or the request throws.
        var content = new MultipartFormDataContent();
        HttpResponseMessage response;
        try
        {
            // The MIME type is derived from the extension of webFilename, not filename; for
            // "пример.pdf" this yields "application/pdf".
            var mime = MimeUtility.GetMimeMapping(webFilename);
            var fileContent = new ByteArrayContent(file);
            fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse(mime);
            // The disposition is set by hand with quoted, percent-encoded values so non-ASCII
            // names like "пример.pdf" travel as ASCII in the header.
            fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "\"file\"", FileName = $"\"{Uri.EscapeDataString(webFilename)}\""
            };
            // Passing filename here may replace the disposition set above, so the name actually
            // sent can depend on this argument.
            content.Add(fileContent, "file", filename);

            // The header is set on the shared client's defaults, so it also applies to every later
            // request made through this HttpClient.
            if (!string.IsNullOrWhiteSpace(Token))
            {
                // Removing first avoids a duplicate Authorization header when a value is already
                // present.
                Client.DefaultRequestHeaders.Remove("Authorization");
                Client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Token);
            }

            var url = "https://" + Url + "/api/v1/storage/common/files";
            Log.Debug($"POST {url} -> Загрузка файла: {webFilename} ({mime}, {file.Length} байт)");
            response = await Client.PostAsync(url, content);

            // The body is read before checking the status so it can be logged on both success and
            // failure.
            var responseText = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                Log.Debug($"Файл успешно загружен. Ответ: {responseText}");
                var result = JsonConvert.DeserializeObject<FileUploadModel>(responseText);
                return result;
            }

            Log.Error(
                $"Ошибка загрузки файла в ФГИС: {response.StatusCode} {response.ReasonPhrase}\nОтвет: {responseText}");
            // Only status code and reason go into the exception; the response body is available in
            // the error log.
            throw new FgisException($"{response.StatusCode} - {response.ReasonPhrase}");
        }
        finally
        {
            content.Dispose();
        }
    }

    /// <summary>
    ///     Получает список статусов протоколов
    /// </summary>
    /// <param name="request">Параметры запроса</param>
    /// <returns>Список статусов протоколов</returns>
    public async Task<ResponseModel<ProtocolStatusModel>> ProtocolStatusesAsync(ProtocolStatusRequestModel? request = null)
    {
        request ??= new ProtocolStatusRequestModel();
        return await ExecuteAsync<ResponseModel<ProtocolStatusModel>>("/nsi/api/status/get",
            HttpMethod.Post, request);
    }
}
