// Stand-in of the backend server: entry point, settings and routes.
// Envelope API: POST {anything}/ObtabexApi.svc/ProcessJson     Delta API: POST {anything}/companies/{requestType}
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIn;

var builder = WebApplication.CreateBuilder(args);
var cfg = builder.Configuration;
if (!string.IsNullOrWhiteSpace(cfg["Port"])) builder.WebHost.UseUrls($"http://127.0.0.1:{cfg["Port"]}");
else if (string.IsNullOrWhiteSpace(cfg["Urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5199");

var app = builder.Build();
var log = app.Services.GetRequiredService<ILoggerFactory>().CreateLogger("StandIn");
string Resolve(string p) => Path.IsPathRooted(p) ? p : Path.Combine(app.Environment.ContentRootPath, p);
var seedFile = Resolve(cfg["SeedFile"] ?? "seed.json");
if (!File.Exists(seedFile)) seedFile = Path.Combine(AppContext.BaseDirectory, "seed.json");
var dataFile = Resolve(cfg["DataFile"] ?? "data/state.json");
var store = new Store(dataFile, seedFile);
var envelope = new Envelope(store, log);
var delta = new Delta(store);
log.LogInformation("State file {File}", Path.GetFullPath(dataFile));

static async Task Json(HttpContext ctx, int status, JToken body)
{
    ctx.Response.StatusCode = status;
    ctx.Response.ContentType = "application/json; charset=utf-8";
    await ctx.Response.WriteAsync(body.ToString(Formatting.None), Encoding.UTF8);
}

app.MapGet("/", () => Results.Text(
    "Stand-in backend server.\nEnvelope API: POST {base}/ObtabexApi.svc/ProcessJson\nDelta API: POST {base}/companies/{requestType} (e.g. /delta/companies/deltausers)\n"));

app.MapGet("/assets/{name}", (string name) =>
{
    lock (store.Gate)
    {
        var text = Store.Str(store.S["Assets"], name);
        return text == null ? Results.NotFound() : Results.Text(text, "text/plain");
    }
});

app.MapPost("/{**path}", async (HttpContext ctx, string path) =>
{
    path = "/" + (path ?? "").Trim('/');
    string text;
    using (var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8)) text = await reader.ReadToEndAsync();
    var auth = ctx.Request.Headers.Authorization.ToString();

    if (path.EndsWith("/ObtabexApi.svc/ProcessJson", StringComparison.OrdinalIgnoreCase))
    {
        JObject reply;
        string op = "?";
        try
        {
            var request = Envelope.ParseLenient(text);
            var cmd = (request["nXML"] ?? request)["Body"]?["Cmd"];
            op = $"{Store.Str(cmd, "@Type")}/{Store.Str(cmd, "@Command")}";
            reply = envelope.Handle(request, auth);
        }
        catch (ApiFail f) { reply = Envelope.Fail(f.Errors); }
        catch (JsonException e) { reply = Envelope.Fail(new List<Err> { new("2400", "The request is not valid JSON: " + e.Message, "") }); }
        catch (Exception e)
        {
            log.LogError(e, "Envelope {Op} failed", op);
            reply = Envelope.Fail(new List<Err> { new("2500", "Internal error: " + e.Message, op) });
        }
        var status = reply["ResponseMessage"]?["Status"];
        log.LogInformation("POST {Path} {Op} -> {Code} {Text}{Error}", path, op, Store.Str(status, "@Code"), Store.Str(status, "@Text"),
            reply["ResponseMessage"]?["Error"] is JObject err ? " " + Store.Str(err, "@ErrorMsg") : "");
        await Json(ctx, 200, reply);
        return;
    }

    // Delta: .../companies/{type}, .../companies//{type} or .../companies/{companyId}/{type}
    var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
    var at = Array.FindLastIndex(parts, p => p.Equals("companies", StringComparison.OrdinalIgnoreCase));
    if (at >= 0)
    {
        JObject body;
        try { body = string.IsNullOrWhiteSpace(text) ? new JObject() : Envelope.ParseLenient(text); }
        catch (JsonException) { await Json(ctx, 400, new JArray()); return; }
        foreach (var q in ctx.Request.Query) if (body.GetValue(q.Key, StringComparison.OrdinalIgnoreCase) == null) body[q.Key] = q.Value.ToString();
        if (at + 2 < parts.Length && body["companyId"] == null) body["companyId"] = parts[at + 1];
        var type = at + 1 < parts.Length ? parts[^1] : Store.Str(body, "RequestType") ?? "";
        var baseUrl = $"{ctx.Request.Scheme}://{ctx.Request.Host}";
        var (code, rows) = delta.Handle(type, body, auth, baseUrl);
        log.LogInformation("POST {Path} page {Page} -> {Code}, {Count} row(s)", path, Store.Str(body, "pageNumber"), code, rows.Count);
        await Json(ctx, code, rows);
        return;
    }
    await Json(ctx, 404, new JObject { ["error"] = $"No such endpoint: {path}" });
});

app.Run();
