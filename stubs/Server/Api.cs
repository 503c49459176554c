// The server's stand-in: answers the service calls of map/server.md from data.json and from what the app has
// sent. Requests are read without regard to case; replies use the app's member names (PascalCase).
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server;

public partial class Api
{
    static readonly JsonNodeOptions Options = new() { PropertyNameCaseInsensitive = true };
    static readonly JsonSerializerOptions Writing = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    readonly Dictionary<string, Func<JsonObject, JsonNode>> routes;
    string server; // the address of the request being answered, for links in the data ("{server}")

    /// <summary>data.json, read once; "Devices" (device id: Disabled, UpdateConfiguration) changes as tests ask.</summary>
    public JsonObject Data { get; }

    public Api(string dataFile)
    {
        Data = JsonNode.Parse(File.ReadAllText(dataFile), Options).AsObject();
        routes = new()
        {
            ["/user/supplier"] = Supplier, ["/user/activate"] = Activate, ["/user/iddescription"] = IdDescription,
            ["/user/configuration"] = Configuration, ["/user/status"] = UserStatus, ["/admin/device"] = AdminDevice,
        };
        AddOrderRoutes();
        AddItemRoutes();
        AddSendingRoutes();
        AddCheckInRoutes();
        AddHelpRoutes();
        AddOfflineRoutes();
    }

    /// <summary>GET /test/ping gives 1, GET /help/... a help page of the configuration; every other call is a JSON POST.</summary>
    public async Task Handle(HttpContext context)
    {
        var request = context.Request;
        string path = request.Path.Value.TrimEnd('/').ToLowerInvariant(), body = await new StreamReader(request.Body).ReadToEndAsync();
        string reply = null, type = "application/json";
        int status = 404;
        byte[] file = null;
        lock (this)
        {
            server = $"{request.Scheme}://{request.Host}{request.PathBase}";
            if (HttpMethods.IsGet(request.Method) && path == "/test/ping") (reply, type) = ("1", "text/plain");
            else if (HttpMethods.IsGet(request.Method) && path.StartsWith("/help/") && Arr(Data["Help"]).FirstOrDefault(x => Link(x).EndsWith(path)) is { } help)
                (reply, type) = ($"<html><body><h1>{S(help["Description"])}</h1></body></html>", "text/html");
            else if ((HttpMethods.IsGet(request.Method) || HttpMethods.IsHead(request.Method)) && OfflineFile(context, path) is { } zip) file = zip;
            else if (HttpMethods.IsPost(request.Method) && routes.TryGetValue(path, out var route))
            {
                JsonObject json = null;
                try { json = JsonNode.Parse(body, Options) as JsonObject; } catch (JsonException) { }
                if (json == null) status = 400; else reply = route(json).ToJsonString(Writing);
            }
        }
        if (file != null) { await context.Response.Body.WriteAsync(file); return; }
        if (reply == null) { context.Response.StatusCode = status; return; }
        context.Response.ContentType = type;
        await context.Response.WriteAsync(reply);
    }

    #region helpers
    static string S(JsonNode node) => node is JsonValue v ? (v.TryGetValue(out string s) ? s : v.ToJsonString()) : null;
    static IEnumerable<JsonObject> Arr(JsonNode node) => (node as JsonArray)?.OfType<JsonObject>() ?? [];
    static bool Eq(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
    static string[] Split(string s) => (s ?? "").Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
    static JsonArray List(IEnumerable<JsonNode> nodes) => new(nodes.Select(x => x?.DeepClone()).ToArray());
    static JsonObject Fail(string message) => new() { ["Status"] = 0, ["Message"] = message };
    static JsonObject Ok(JsonObject members) { members["Status"] = 1; return members; }
    string Link(JsonObject x) => S(x["Link"]).Replace("{server}", server);

    /// <summary>The user's property of that key (an activation answer or user info) and its value; null when absent.</summary>
    static JsonObject Property(JsonObject request, string key) => Arr(request["User"]?["Properties"]).FirstOrDefault(p => Eq(S(p["Key"]), key));
    static string Prop(JsonObject request, string key) => S(Property(request, key)?["Value"]);
    JsonObject FindUser(string id) => Arr(Data["Users"]).FirstOrDefault(u => Eq(S(u["Id"]), id));

    /// <summary>Why the request is refused (wrong supplier code, or with needUser a missing or unknown user), or null.</summary>
    string Refuse(JsonObject request, bool needUser = true)
    {
        string code = S(request["User"]?["SupplierCode"]);
        if (!Eq(code, S(Data["Supplier"]["Code"]))) return $"Supplier code '{code}' was not found.";
        if (!needUser) return null;
        string[] ids = Split(Prop(request, "UserId"));
        if (ids.Length == 0) return "This device has no user.";
        string unknown = ids.FirstOrDefault(id => FindUser(id) == null);
        return unknown == null ? null : $"User '{unknown}' was not found.";
    }
    #endregion

    #region activation
    JsonNode Supplier(JsonObject request) => Refuse(request, false) is { } error ? Fail(error)
        : Ok(new() { ["Supplier"] = Data["Supplier"].DeepClone() });

    /// <summary>
    /// Walks the prompts of data.json in order: each answered one is checked, and the first unanswered one is sent.
    /// No prompt means activation is done.
    /// </summary>
    JsonNode Activate(JsonObject request)
    {
        string error = Refuse(request, false);
        JsonObject next = null;
        foreach (var prompt in Arr(Data["Prompts"]))
        {
            if (error != null) break;
            var answer = Property(request, S(prompt["Key"]));
            if (answer == null) { next = prompt; break; }
            string value = S(answer["Value"]);
            error = S(prompt["Type"]).ToLowerInvariant() switch
            {
                "user" => Split(value).Length == 0 ? "Enter at least one user ID."
                    : Split(value).FirstOrDefault(id => FindUser(id) == null) is { } id ? $"User '{id}' was not found." : null,
                "list" => Arr(prompt["PromptItems"]).Any(x => Eq(S(x["Abbrev"]), value)) ? null : $"'{value}' is not one of the choices.",
                _ => prompt["Required"]?.GetValue<bool>() == true && string.IsNullOrWhiteSpace(value) ? $"{S(prompt["Description"])}: an answer is required." : null,
            };
        }
        if (error != null) return new JsonObject { ["Status"] = 0, ["Message"] = error, ["Result"] = new JsonObject { ["IsSuccessful"] = false, ["Message"] = error } };
        if (next != null)
        {
            next = next.DeepClone().AsObject();
            next["PromptItems"] ??= new JsonArray();
            next["Required"] ??= false;
        }
        return Ok(new() { ["Result"] = new JsonObject { ["IsSuccessful"] = true, ["Message"] = "" }, ["Prompt"] = next });
    }

    JsonNode IdDescription(JsonObject request)
    {
        string id = S(request["Id"]);
        if (Refuse(request, false) is { } error) return Fail(error);
        return FindUser(id) is { } user ? Ok(new() { ["Description"] = S(user["Name"]) }) : Fail($"User '{id}' was not found.");
    }

    /// <summary>The configuration: parameters, help links and the user's information (the supplier code first).</summary>
    JsonNode Configuration(JsonObject request)
    {
        if (Refuse(request) is { } error) return Fail(error);
        var user = FindUser(Split(Prop(request, "UserId"))[0]);
        var info = new JsonArray(new JsonObject { ["Key"] = "supplier", ["Value"] = S(Data["Supplier"]["Code"]) },
            new JsonObject { ["Key"] = "UserName", ["Value"] = S(user["Name"]) });
        foreach (var (key, value) in user["Info"]?.AsObject() ?? []) info.Add(new JsonObject { ["Key"] = key, ["Value"] = S(value) });
        Device(request)["UpdateConfiguration"] = false;
        return Ok(new()
        {
            ["Configuration"] = new JsonObject
            {
                ["Parameters"] = new JsonArray(Data["Parameters"].AsObject().Select(p => (JsonNode)new JsonObject { ["Key"] = p.Key, ["Value"] = S(p.Value).Replace("{server}", server) }).ToArray()),
                ["Assets"] = new JsonArray(),
                ["Help"] = new JsonArray(Arr(Data["Help"]).Select(h => (JsonNode)new JsonObject { ["Description"] = S(h["Description"]), ["Link"] = Link(h) }).ToArray()),
                ["UserInfo"] = info,
            }
        });
    }

    /// <summary>The device's entry in Data["Devices"], made when first asked for.</summary>
    JsonObject Device(JsonObject request)
    {
        var devices = (Data["Devices"] ??= new JsonObject()).AsObject();
        string id = S(request["User"]?["DeviceId"] ?? request["DeviceId"]) ?? "";
        return (devices[id] ??= new JsonObject { ["Disabled"] = false, ["UpdateConfiguration"] = false }).AsObject();
    }

    JsonNode UserStatus(JsonObject request)
    {
        if (Refuse(request, false) is { } error) return Fail(error);
        var device = Device(request);
        return Ok(new() { ["Disabled"] = device["Disabled"]?.GetValue<bool>() == true, ["UpdateConfiguration"] = device["UpdateConfiguration"]?.GetValue<bool>() == true });
    }

    /// <summary>For tests only: {DeviceId, Disabled, UpdateConfiguration} sets what /user/status answers that device.</summary>
    JsonNode AdminDevice(JsonObject request)
    {
        var device = Device(request);
        foreach (var key in new[] { "Disabled", "UpdateConfiguration" })
            if (request[key] != null) device[key] = request[key].GetValue<bool>();
        return Ok(new());
    }
    #endregion
}
