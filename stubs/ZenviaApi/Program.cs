// Stand-in for Zenvia's HTTP API (v2), which can't be had here; it does the work for real:
// - POST /v2/channels/{channel}/messages checks the X-API-TOKEN header and the body (from, to, contents),
//   gives the message a new id and answers 200 with the message as sent;
// - GET /v2/templates/{id} answers from the templates of its data file (templates.json);
// - GET /files/{name} serves the files of its files folder, the URLs that incoming messages' files point at.
// Every refusal has a status other than 200 and the body { code, message, details: [{ code, path, message }] }.
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.StaticFiles;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
var app = builder.Build();

var settings = app.Configuration.GetSection("ZenviaApi");
var token = settings["Token"] ?? throw new InvalidOperationException("ZenviaApi:Token is not set.");
var templates = ((JsonArray)JsonNode.Parse(File.ReadAllText(Path.GetFullPath(settings["TemplatesFile"], AppContext.BaseDirectory)),
        documentOptions: new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }))
    .OfType<JsonObject>().ToDictionary(t => (string)t["id"]);
var filesFolder = Path.GetFullPath(settings["FilesFolder"], AppContext.BaseDirectory);
var channels = new[] { "sms", "whatsapp", "facebook", "instagram", "telegram" };
var jsonOptions = new JsonSerializerOptions(JsonSerializerDefaults.Web) { DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull };

// Nothing is passed on to any channel or recipient here, unlike Zenvia's API, which delivers an
// accepted message. A valid request only gets its body echoed back, with id, direction, channel
// and timestamp added.
app.MapPost("/v2/channels/{channel}/messages", async (string channel, HttpRequest request) =>
{
    if (Unauthenticated(request) is { } refused)
        return refused;
    if (!channels.Contains(channel))
        return Error(404, "NOT_FOUND", $"Channel not found: {channel}.");

    JsonObject body;
    try
    {
        body = await JsonNode.ParseAsync(request.Body) as JsonObject;
    }
    catch (JsonException ex)
    {
        return Error(400, "INVALID_JSON", ex.Message);
    }
    if (body is null)
        return Error(400, "INVALID_JSON", "The body is not a JSON object.");

    var details = new List<Detail>();
    var from = Required(body, "from", "from", details);
    var to = Required(body, "to", "to", details);
    if (channel is "sms" or "whatsapp" && to != null && (to.Length is < 8 or > 15 || !to.All(char.IsAsciiDigit)))
        details.Add(new Detail("INVALID_VALUE", "to", "must be a phone number of 8 to 15 digits"));

    if (body["contents"] is not JsonArray contents || contents.Count == 0)
        details.Add(new Detail("REQUIRED", "contents", "must hold at least one content"));
    else
        for (var i = 0; i < contents.Count; i++)
            CheckContent(contents[i] as JsonObject, $"contents[{i}]", details);

    if (details.Count > 0)
        return Error(400, "VALIDATION_ERROR", "Validation error.", details);

    body["id"] = Guid.NewGuid().ToString();
    body["direction"] = "OUT";
    body["channel"] = channel;
    body["timestamp"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
    return Results.Text(body.ToJsonString(), "application/json", statusCode: 200);
});

app.MapGet("/v2/templates/{id}", (string id, HttpRequest request) =>
{
    if (Unauthenticated(request) is { } refused)
        return refused;
    return templates.TryGetValue(id, out var template)
        ? Results.Text(template.ToJsonString(), "application/json", statusCode: 200)
        : Error(404, "NOT_FOUND", $"Template not found: {id}.");
});

app.MapGet("/files/{name}", (string name) =>
{
    var path = Path.Combine(filesFolder, name);
    if (Path.GetFileName(name) != name || !File.Exists(path))
        return Error(404, "NOT_FOUND", $"File not found: {name}.");
    if (!new FileExtensionContentTypeProvider().TryGetContentType(name, out var contentType))
        contentType = "application/octet-stream";
    return Results.File(path, contentType);
});

app.Run();

IResult Unauthenticated(HttpRequest request)
{
    var given = request.Headers["X-API-TOKEN"].ToString();
    if (string.IsNullOrEmpty(given))
        return Error(401, "AUTHENTICATION_ERROR", "No authentication token was given (X-API-TOKEN).");
    return given == token ? null : Error(401, "AUTHENTICATION_ERROR", "The authentication token is not valid.");
}

IResult Error(int status, string code, string message, IList<Detail> details = null) =>
    Results.Json(new { code, message, details }, jsonOptions, statusCode: status);

// The string at key, or null with a detail when it is missing or blank.
string Required(JsonObject item, string key, string path, List<Detail> details)
{
    var value = item[key] is JsonValue v && v.TryGetValue(out string s) ? s : null;
    if (string.IsNullOrWhiteSpace(value))
    {
        details.Add(new Detail("REQUIRED", path, "is required"));
        return null;
    }
    return value;
}

void CheckContent(JsonObject content, string path, List<Detail> details)
{
    if (content is null)
    {
        details.Add(new Detail("INVALID_VALUE", path, "must be an object"));
        return;
    }

    switch (Required(content, "type", path + ".type", details))
    {
        case null:
            break;
        case "text":
            Required(content, "text", path + ".text", details);
            break;
        case "file":
            var url = Required(content, "fileUrl", path + ".fileUrl", details);
            if (url != null && !(Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.Scheme is "http" or "https"))
                details.Add(new Detail("INVALID_VALUE", path + ".fileUrl", "must be an absolute http or https URL"));
            break;
        case "template":
            var templateId = Required(content, "templateId", path + ".templateId", details);
            if (templateId == null)
                break;
            if (!templates.TryGetValue(templateId, out var template))
            {
                details.Add(new Detail("TEMPLATE_NOT_FOUND", path + ".templateId", $"template {templateId} not found"));
                break;
            }
            var fields = content["fields"] as JsonObject;
            foreach (var field in template["fields"]?.AsArray().Select(f => (string)f) ?? Enumerable.Empty<string>())
                if (fields?[field] is null)
                    details.Add(new Detail("REQUIRED", $"{path}.fields.{field}", "is required by the template"));
            break;
        case "location":
            foreach (var key in new[] { "latitude", "longitude" })
                if (content[key] is not JsonValue number || !number.TryGetValue(out double _))
                    details.Add(new Detail("REQUIRED", $"{path}.{key}", "must be a number"));
            break;
        case "contacts":
            if (content["contacts"] is not JsonArray { Count: > 0 })
                details.Add(new Detail("REQUIRED", path + ".contacts", "must hold at least one contact"));
            break;
        default:
            details.Add(new Detail("INVALID_VALUE", path + ".type", "is not a known content type"));
            break;
    }
}

record Detail(string Code, string Path, string Message);
