// Stand-in for the FGIS registry web service (fgis.fsa.gov.ru) and the DaData services
// (suggestions.dadata.ru, cleaner.dadata.ru), written from the program's calls
// (shared/inventory/web-endpoints.md). HTTPS on 127.0.0.1:443; it answers from data.json and keeps
// the protocols and files it is sent in the state folder.
// Usage: dotnet WebServices.dll <data.json> <state folder holding server.crt and server.key>
using System.Globalization;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

var data = JsonNode.Parse(File.ReadAllText(args[0]))!.AsObject();
var state = args[1];
var filesDir = Path.Combine(state, "files");
Directory.CreateDirectory(filesDir);
var protocolsPath = Path.Combine(state, "protocols.json");
var protocols = File.Exists(protocolsPath) ? JsonNode.Parse(File.ReadAllText(protocolsPath))!.AsArray() : new JsonArray();
var tokens = Strings(data["tokens"]);
var dadata = data["dadata"]!;
var maxPage = (int?)data["maxPageSize"] ?? 100;
var jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = true };
var gate = new object();
var comparer = Comparer<JsonNode?>.Create(Cmp);

// Tree dictionaries hold id, idParent (none at the root), name and their own fields; the level,
// leaf flag, path of names and the parent's caption follow from idParent.
foreach (var rows in (data["trees"]?.AsObject() ?? new JsonObject()).Select(t => List(t.Value)))
{
    var byId = rows.ToDictionary(r => (int)r["id"]!);
    foreach (var row in rows)
    {
        var chain = new List<JsonObject> { row };
        while ((int?)chain[0]["idParent"] is { } parent)
            chain.Insert(0, byId[parent]);
        row["displayName"] ??= (string?)row["name"];
        row["level"] = chain.Count;
        row["leaf"] = rows.All(r => (int?)r["idParent"] != (int)row["id"]!);
        row["path"] = string.Join(" / ", chain.Select(c => (string?)c["name"]));
        if (chain.Count > 1)
            row["idParent_CAPTION"] = (string?)chain[^2]["name"];
    }
}

var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var certificate = X509Certificate2.CreateFromPemFile(Path.Combine(state, "server.crt"), Path.Combine(state, "server.key"));
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, 443, l => l.UseHttps(certificate)));
var app = builder.Build();

// One log line a request; a BadHttpRequestException answers with its status and message.
app.Use(async (context, next) =>
{
    try
    {
        await next();
    }
    catch (BadHttpRequestException e) when (!context.Response.HasStarted)
    {
        context.Response.StatusCode = e.StatusCode;
        await context.Response.WriteAsync(e.Message);
    }
    var r = context.Request;
    Console.WriteLine($"{DateTime.Now:s} {r.Method} https://{r.Host}{r.Path}{r.QueryString} -> {context.Response.StatusCode}");
});

// ---- FGIS registry ----
var fgisSite = app.MapGroup("").RequireHost("fgis.fsa.gov.ru");
fgisSite.MapGet("/token/is/actual/", (HttpRequest r) => KnownToken(r) ? Results.Text("true") : Results.Text("false", statusCode: 401));
fgisSite.MapGet("/rpi/view/{id:int}/requisites", (int id) =>
{
    lock (gate)
    {
        var p = FindProtocol(id) ?? throw new BadHttpRequestException($"Протокол #{id} не найден", 404);
        var rows = new[] { ("Номер", p["requisites"]?["protocolNumber"]), ("Дата", p["requisites"]?["protocolDate"]),
            ("Создан", p["createDate"]), ("Отправлен", p["sendDate"]), ("Заказчик", p["consumer"]?["fullName"]) };
        var html = string.Concat(rows.Select(x => $"<tr><th>{x.Item1}</th><td>{WebUtility.HtmlEncode(Str(x.Item2))}</td></tr>"));
        return Results.Content($"<html><body><h1>Протокол испытаний #{id}</h1><table>{html}</table></body></html>", "text/html; charset=utf-8");
    }
});

// Every other registry call needs a known Bearer token.
var fgis = fgisSite.MapGroup("").AddEndpointFilter(async (context, next) =>
    KnownToken(context.HttpContext.Request) ? await next(context) : Results.Text("Unauthorized", statusCode: 401));

fgis.MapPost("/api/v1/ral/common/showcases/get", (JsonObject body) =>
{
    IEnumerable<JsonObject> labs = List(data["laboratories"]);
    foreach (var filter in List(body["filters"]))
    {
        var field = (string)filter["field"]!;
        var value = Str(filter["value"])?.Trim();
        labs = labs.Where(l => string.Equals(Str(l[field])?.Trim(), value, StringComparison.OrdinalIgnoreCase));
    }
    return Page(labs, body);
});

fgis.MapGet("/api/v1/ral/common/companies/{id:int}", (int id) =>
    Json(List(data["companies"]).FirstOrDefault(c => (int?)c["id"] == id)?.DeepClone()
         ?? throw new BadHttpRequestException($"Организация #{id} не найдена", 404)));

fgis.MapGet("/development/api/equipments/protocol/{labId:int}", (int labId) =>
    Json(Array(List(data["equipments"]).Where(e => Str(e["alId"]) == labId.ToString()))));

// Employees of the laboratory who work there on regDate (unix seconds).
fgis.MapGet("/development/api/employees/protocol/get", (int laboratoryId, long? regDate) =>
{
    var day = DateTimeOffset.FromUnixTimeSeconds(regDate ?? DateTimeOffset.UtcNow.ToUnixTimeSeconds()).UtcDateTime.Date;
    return Json(Array(List(data["employees"]).Where(e => e["workplaces"] is { } w
        && Str(w["al_id"]) == laboratoryId.ToString()
        && !(Day(w["dateIn"]) > day) && !(Day(w["dateFire"]) < day))));
});

fgis.MapPost("/nsi/api/{dictionary}/get", (string dictionary, JsonObject? body) =>
    Page(List(data["nsi"]![dictionary] ?? throw new BadHttpRequestException($"Справочник {dictionary} не найден", 404)), body));

// A tree answers the children of parentId (the roots for null); a search by attrs or columns
// looks through the whole tree.
fgis.MapPost("/nsi/api/tree/{dictionary}/get", (string dictionary, JsonObject? body) =>
{
    var rows = List(data["trees"]?[dictionary] ?? throw new BadHttpRequestException($"Справочник {dictionary} не найден", 404));
    var searching = List(body?["attrs"]).Count > 0 || List(body?["columns"]).Any(c => !string.IsNullOrEmpty(Str(c["search"])));
    var parentId = (int?)body?["parentId"];
    return Page(searching ? rows : rows.Where(r => (int?)r["idParent"] == parentId), body);
});

// The registry's list of protocols, filtered by protocolDate and attrs.
fgis.MapPost("/api/v1/rpi/common/showcases/get", (JsonObject body) =>
{
    var from = Day(body["protocolDate"]?["startDate"]);
    var to = Day(body["protocolDate"]?["endDate"]);
    List<JsonObject> rows;
    lock (gate)
        rows = List(protocols).Select(p => new JsonObject
        {
            ["id"] = p["id"]?.DeepClone(), ["protocolNumber"] = p["requisites"]?["protocolNumber"]?.DeepClone(),
            ["protocolDate"] = p["requisites"]?["protocolDate"]?.DeepClone(), ["createDate"] = p["createDate"]?.DeepClone(),
            ["sentDate"] = p["sendDate"]?.DeepClone(), ["customerName"] = p["consumer"]?["fullName"]?.DeepClone()
        }).ToList();
    return Page(rows.Where(r => !(Day(r["protocolDate"]) < from) && !(Day(r["protocolDate"]) > to)), body);
});

fgis.MapPost("/api/v1/storage/common/files", async (HttpRequest request) =>
{
    var file = (await request.ReadFormAsync()).Files.GetFile("file");
    if (file == null || file.Length == 0)
        throw new BadHttpRequestException("Файл не передан");
    var id = Guid.NewGuid().ToString();
    var name = Uri.UnescapeDataString(file.FileName);
    await using (var stream = File.Create(Path.Combine(filesDir, id)))
        await file.CopyToAsync(stream);
    var meta = new JsonObject
    {
        ["id"] = id, ["name"] = Path.GetFileNameWithoutExtension(name), ["extension"] = Path.GetExtension(name).TrimStart('.'),
        ["size"] = file.Length, ["loadDate"] = DateTime.Now.ToString("s"), ["mimeType"] = file.ContentType
    };
    File.WriteAllText(Path.Combine(filesDir, id + ".json"), meta.ToJsonString(jsonOptions));
    return Json(meta);
});

// A protocol is stored under a new id; its scan must be a file uploaded before.
fgis.MapPost("/api/v1/rpi/common/protocols", (JsonObject body) =>
{
    var scan = Str(body["requisites"]?["protocolScan"]?["id"]);
    if (!Guid.TryParse(scan, out _) || !File.Exists(Path.Combine(filesDir, scan + ".json")))
        throw new BadHttpRequestException($"Файл скана протокола '{scan}' не загружен");
    lock (gate)
    {
        body["id"] = List(protocols).Select(p => (int?)p["id"] ?? 0).DefaultIfEmpty(1000).Max() + 1;
        body["createDate"] = DateTime.Now.ToString("s");
        protocols.Add(body);
        SaveProtocols();
        return Json(body.DeepClone());
    }
});

fgis.MapPost("/api/v1/rpi/common/protocols/{id:int}/send", (int id) =>
{
    lock (gate)
    {
        var protocol = FindProtocol(id) ?? throw new BadHttpRequestException($"Протокол #{id} не найден", 404);
        protocol["sendDate"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff");
        SaveProtocols();
        return Json(new JsonObject { ["id"] = id, ["sendDate"] = protocol["sendDate"]!.DeepClone() });
    }
});

// ---- DaData: "Authorization: Token <key>" with a known key; the cleaner also wants X-Secret ----
var suggestions = app.MapGroup("/suggestions/api/4_1/rs").RequireHost("suggestions.dadata.ru").AddEndpointFilter(DaDataKey);

suggestions.MapPost("/findById/{kind}", (string kind, JsonObject body) =>
{
    var query = Str(body["query"])?.Trim();
    return kind switch
    {
        "party" => Suggestions(List(dadata["party"]).Where(p => Str(p["inn"]) == query || Str(p["ogrn"]) == query),
            p => p["name"]?["short_with_opf"], p => p["name"]?["full_with_opf"]),
        "bank" => Suggestions(List(dadata["bank"]).Where(b => Str(b["bic"]) == query), b => b["name"]?["payment"], b => b["name"]?["payment"]),
        _ => throw new BadHttpRequestException($"Неизвестный справочник {kind}", 404)
    };
});

suggestions.MapPost("/suggest/{kind}", (string kind, JsonObject body) =>
{
    var query = Str(body["query"]) ?? "";
    // Here a row matches when the query is a case-insensitive substring of any of its fields, with
    // nested objects searched as their JSON text, and count is taken with no upper bound; DaData's
    // own suggest service allows at most 20 suggestions.
    var rows = List(dadata[kind] ?? throw new BadHttpRequestException($"Неизвестный справочник {kind}", 404))
        .Where(r => r.Any(f => Str(f.Value)?.Contains(query, StringComparison.OrdinalIgnoreCase) == true))
        .Take((int?)body["count"] ?? 10);
    return Suggestions(rows, r => r["name"], r => r["name"]);
});

// An address is cleaned to the data row whose result has the same words and numbers, leaving
// out the kinds of place (г, ул, д…).
app.MapPost("/api/v1/clean/address", (JsonArray body) =>
    Json(Array(body.Select(source =>
    {
        // Only addresses listed in data.json are recognized here, and any other address comes back
        // with result null. DaData's cleaner, by contrast, parses and standardizes addresses it
        // has no prior record of.
        var row = List(dadata["address"]).FirstOrDefault(a => AddressKey(Str(a["result"])) == AddressKey(Str(source)));
        var result = (JsonObject?)row?.DeepClone() ?? new JsonObject { ["result"] = null };
        result["source"] = Str(source);
        return result;
    }))))
    .RequireHost("cleaner.dadata.ru")
    .AddEndpointFilter(DaDataKey)
    .AddEndpointFilter(async (context, next) =>
        Strings(dadata["secrets"]).Contains(context.HttpContext.Request.Headers["X-Secret"].ToString())
            ? await next(context) : Results.Text("Forbidden: unknown secret key", statusCode: 403));

app.Run();
return;

bool KnownToken(HttpRequest request)
{
    var header = request.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) && tokens.Contains(header[7..].Trim());
}

async ValueTask<object?> DaDataKey(EndpointFilterInvocationContext context, EndpointFilterDelegate next)
{
    var header = context.HttpContext.Request.Headers.Authorization.ToString();
    if (!header.StartsWith("Token ", StringComparison.OrdinalIgnoreCase))
        return Results.Text("Unauthorized: no API key", statusCode: 401);
    return Strings(dadata["keys"]).Contains(header[6..].Trim()) ? await next(context) : Results.Text("Forbidden: unknown API key", statusCode: 403);
}

JsonObject? FindProtocol(int id) => List(protocols).FirstOrDefault(p => (int?)p["id"] == id);

void SaveProtocols() => File.WriteAllText(protocolsPath, protocols.ToJsonString(jsonOptions));

IResult Json(JsonNode? node) => Results.Text(node?.ToJsonString(jsonOptions) ?? "null", "application/json; charset=utf-8");

// An NSI answer: rows filtered by attrs (=, in, between, like) and column search, sorted, paged
// by offset/limit (at most maxPageSize a page), cut to fields when asked.
IResult Page(IEnumerable<JsonObject> rows, JsonObject? body)
{
    body ??= new JsonObject();
    foreach (var attr in List(body["attrs"]))
    {
        var name = (string)attr["name"]!;
        var operation = (string?)attr["operation"] ?? "=";
        var value = attr["value"];
        rows = rows.Where(r => Match(r[name], operation, value)).ToList();
    }
    foreach (var column in List(body["columns"]))
    {
        var search = Str(column["search"]);
        var names = Strings(column["names"]);
        if (!string.IsNullOrEmpty(search))
            rows = rows.Where(r => names.Any(n => Str(r[n])?.Contains(search, StringComparison.OrdinalIgnoreCase) == true));
    }
    if (Str(body["sort"]) is { Length: > 0 } sort)
        rows = rows.OrderBy(r => r[sort], comparer);
    var all = rows.ToList();
    var fields = Strings(body["fields"]);
    var page = all.Skip((int?)body["offset"] ?? 0).Take(Math.Min((int?)body["limit"] ?? maxPage, maxPage))
        .Select(r => fields.Count == 0 ? (JsonObject)r.DeepClone() : new JsonObject(fields.Select(f => KeyValuePair.Create(f, r[f]?.DeepClone()))))
        .ToList();
    return Json(new JsonObject { ["size"] = page.Count, ["items"] = Array(page), ["total"] = all.Count });
}

IResult Suggestions(IEnumerable<JsonObject> rows, Func<JsonObject, JsonNode?> value, Func<JsonObject, JsonNode?> unrestricted) =>
    Json(new JsonObject
    {
        ["suggestions"] = Array(rows.Select(r => new JsonObject
        {
            ["value"] = Str(value(r)), ["unrestricted_value"] = Str(unrestricted(r)), ["data"] = r.DeepClone()
        }))
    });

static bool Match(JsonNode? field, string operation, JsonNode? value) => operation.ToLowerInvariant() switch
{
    "=" => Eq(field, value),
    "in" => value is JsonArray list && list.Any(v => Eq(field, v)),
    "between" => value is JsonArray { Count: 2 } range && field != null && Cmp(field, range[0]) >= 0 && Cmp(field, range[1]) <= 0,
    "like" => field != null && Regex.IsMatch(Str(field)!, "^" + Regex.Escape(Str(value) ?? "").Replace("%", ".*").Replace("_", ".") + "$",
        RegexOptions.IgnoreCase | RegexOptions.Singleline),
    _ => throw new BadHttpRequestException($"Неизвестная операция '{operation}'")
};

// Booleans equal 1/0 (objectType is asked for isUsedForTestReport = 1); text compares ignoring case.
static bool Eq(JsonNode? a, JsonNode? b) => string.Equals(Norm(a), Norm(b), StringComparison.OrdinalIgnoreCase);

static string? Norm(JsonNode? node) => node?.GetValueKind() switch
{
    JsonValueKind.True => "1",
    JsonValueKind.False => "0",
    _ => Str(node)
};

// Numbers compare as numbers, dates (dd.MM.yyyy or ISO) as dates, anything else as text.
static int Cmp(JsonNode? a, JsonNode? b)
{
    if (a?.GetValueKind() == JsonValueKind.Number && decimal.TryParse(Str(b), NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
        return decimal.Parse(a.ToJsonString(), NumberStyles.Float, CultureInfo.InvariantCulture).CompareTo(number);
    if (Day(a) is { } x && Day(b) is { } y)
        return x.CompareTo(y);
    return string.CompareOrdinal(Str(a), Str(b));
}

static DateTime? Day(JsonNode? node) =>
    DateTime.TryParseExact(Str(node), ["dd.MM.yyyy", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.fff'Z'", "yyyy-MM-ddTHH:mm:ss.fff"],
        CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d) ? d.Date : null;

static string? Str(JsonNode? node) =>
    node == null ? null : node.GetValueKind() == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();

static List<JsonObject> List(JsonNode? node) => node?.AsArray().OfType<JsonObject>().ToList() ?? [];

static List<string> Strings(JsonNode? node) => node?.AsArray().Select(Str).OfType<string>().ToList() ?? [];

static JsonArray Array(IEnumerable<JsonNode> nodes) => new(nodes.Select(n => n.Parent == null ? n : n.DeepClone()).ToArray());

static string AddressKey(string? address) => string.Join(" ", Regex.Matches((address ?? "").ToLowerInvariant(), @"\w+")
    .Select(m => m.Value).Where(w => w is not ("г" or "город" or "обл" or "область" or "ул" or "улица" or "д" or "дом" or "стр" or "строение" or "кв")));
