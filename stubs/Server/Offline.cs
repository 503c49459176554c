// The server's stand-in: offline data. /offline/request builds each asked-for user's package from data.json: a zip of
// offline.sql (a SQLite database of the user's customers and their groups, the types, parameters, categories, items and
// invoices) and the procedure scripts the app's SQLiteProcedure runs on it; GET (or HEAD) {offline url}/{UserId}.zip
// serves it with the time it was built as Last-Modified. /offline/complete and /offline/log keep what the app reports.
using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Data.Sqlite;

namespace Server;

public partial class Api
{
    /// <summary>The packages built, by user ID: the zip and when it was built (whole seconds, UTC).</summary>
    public Dictionary<string, (byte[] Zip, DateTime Built)> OfflinePackages { get; } = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>The users whose download was reported complete, in order; the log lines the app sent.</summary>
    public List<string> OfflineDownloads { get; } = new();
    public List<string> OfflineLog { get; } = new();

    void AddOfflineRoutes()
    {
        routes["/offline/request"] = OfflineRequest;
        routes["/offline/complete"] = r => Note(r, OfflineDownloads, [UserOf(r)]);
        routes["/offline/log"] = r => Note(r, OfflineLog, (r["Entries"] as JsonArray ?? []).Select(S));
    }

    JsonNode Note(JsonObject request, List<string> list, IEnumerable<string> lines)
    {
        if (Refuse(request) is { } error) return Fail(error);
        list.AddRange(lines);
        return Ok(new());
    }

    /// <summary>Builds the package of each user given (the request's Customers holds user IDs; the sender when none).
    /// A rebuild is dated at least a second after the one it replaces, so the app can tell them apart.</summary>
    JsonNode OfflineRequest(JsonObject request)
    {
        if (Refuse(request) is { } error) return Fail(error);
        var users = (request["Customers"] as JsonArray ?? []).Select(S).Where(u => !string.IsNullOrWhiteSpace(u)).DefaultIfEmpty(UserOf(request)).ToList();
        if (users.FirstOrDefault(u => FindUser(u) == null) is { } unknown) return Fail($"User '{unknown}' was not found.");
        foreach (var user in users)
        {
            var now = DateTime.UtcNow;
            var built = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
            if (OfflinePackages.TryGetValue(user, out var old) && built <= old.Built) built = old.Built.AddSeconds(1);
            OfflinePackages[S(FindUser(user)["Id"])] = (OfflineZip(user), built);
        }
        return Ok(new());
    }

    /// <summary>GET or HEAD /offline/{UserId}.zip: sets the headers and gives the package, or null when there is none.</summary>
    public byte[] OfflineFile(HttpContext context, string path)
    {
        string name = path.StartsWith("/offline/") && path.EndsWith(".zip") ? path["/offline/".Length..^4] : null;
        if (name == null || !OfflinePackages.TryGetValue(name, out var package)) return null;
        context.Response.ContentType = "application/zip";
        context.Response.ContentLength = package.Zip.Length;
        context.Response.Headers.LastModified = new DateTimeOffset(package.Built).ToString("R");
        return package.Zip;
    }

    /// <summary>The zip of offline.sql and the scripts for the user: customers of theirs or of no rep, the groups holding them
    /// and their invoices; every type, parameter, category, item and format.</summary>
    byte[] OfflineZip(string user)
    {
        string folder = Path.Combine(Path.GetTempPath(), "bellabex-offline-" + Guid.NewGuid().ToString("N")), file = Path.Combine(folder, "offline.sql");
        Directory.CreateDirectory(folder);
        var groups = Arr(Data["Groups"]).Select(g => (Group: g, Customers: Arr(g["Customers"]).Where(c => S(c["Rep"]) is not { } rep || Eq(rep, user)).ToList()))
            .Where(g => g.Customers.Count > 0).ToList();
        var numbers = groups.SelectMany(g => g.Customers).Select(c => S(c["Number"])).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var settings = Data["OrderParameters"].AsObject().Select(e => (Type: e.Key, Entry: e.Value.AsObject())).ToList();
        string[] lists = ["Totals", "Startups", "Shortcuts", "DashboardItems", "Instructions"];
        JsonObject With(JsonObject row, params (string Key, string Value)[] values)
        {
            row = (JsonObject)row.DeepClone();
            foreach (var (key, value) in values) row[key] = value;
            return row;
        }
        using (var db = new SqliteConnection($"Data Source={file};Pooling=False"))
        {
            db.Open();
            Table(db, "GroupSet", [Data["GroupSet"].AsObject()]);
            Table(db, "CustomerSet", [Data["CustomerSet"].AsObject()]);
            Table(db, "Groups", groups.Select(g => g.Group), "ID", "Description");
            Table(db, "Customers", groups.SelectMany(g => g.Customers.Select(c => With(c, ("GroupID", S(g.Group["ID"]))))), "GroupID", "Number", "Extra1");
            Table(db, "TypePrompts", Arr(Data["TypePrompts"]), "Key", "Parent", "Extra1");
            Table(db, "TypePromptItems", Arr(Data["TypePrompts"]).SelectMany(p => Arr(p["Items"]).Select(i => With(i, ("PromptKey", S(p["Key"]))))), "PromptKey");
            Table(db, "OrderParameters", settings.SelectMany(s => (s.Entry["Parameters"]?.AsObject() ?? []).Select(p => new JsonObject { ["TypeValue"] = s.Type, ["Key"] = p.Key, ["Value"] = S(p.Value) })), "TypeValue", "Key", "Value");
            Table(db, "TypeLists", settings.SelectMany(s => lists.Where(l => s.Entry[l] != null).Select(l => new JsonObject { ["TypeValue"] = s.Type, ["List"] = l })), "TypeValue", "List");
            foreach (var list in lists)
                Table(db, list, settings.SelectMany(s => Arr(s.Entry[list]).Select(x => With(x, ("TypeValue", s.Type)))), "TypeValue");
            Table(db, "InstructionItems", settings.SelectMany(s => Arr(s.Entry["Instructions"]).SelectMany(x => Arr(x["Items"]).Select(i => With(i, ("TypeValue", s.Type), ("ParentKey", S(x["Key"])))))), "TypeValue", "ParentKey");
            Table(db, "Categories", Arr(Data["Categories"]), "ID", "Parent");
            Table(db, "Items", Arr(Data["Items"]).Select(i => With(Merge(ItemDefaults, i), ("ItemLookupId", S(i["Number"])))), "ItemLookupId", "Number", "Description", "UPC1", "UPC2", "UPC3", "UPC4", "CategoryId1", "CategoryId2");
            Table(db, "Invoices", Arr(Data["Invoices"]).Where(i => numbers.Contains(S(i["Customer"]) ?? "")), "Customer", "Number", "Date", "Description", "Total");
            Table(db, "ReceiptFormats", Arr(Data["ReceiptFormats"]), "Name", "Format");
            Table(db, "BrowseFilters", Arr(Data["Browse"]?["Filters"]), "Id");
            Table(db, "BrowseSorts", Arr(Data["Browse"]?["Sorts"]), "Id");
            Table(db, "BrowseParameters", Arr(Data["Browse"]?["Parameters"]), "Key", "Value");
        }
        using var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        {
            archive.CreateEntryFromFile(file, "offline.sql");
            foreach (var (name, script) in OfflineScripts)
                using (var writer = new StreamWriter(archive.CreateEntry(name).Open())) writer.Write(script);
        }
        Directory.Delete(folder, true);
        return zip.ToArray();
    }

    /// <summary>
    /// The numbers of an item that the online answer may leave out, as the app then takes them (its item detail's own
    /// values); the package's item rows carry them, since the app reads a missing column as -1.
    /// </summary>
    static readonly JsonObject ItemDefaults = JsonNode.Parse("""
        { "DefaultUOM": 1, "RetailCount1": 1, "RetailCount2": 1, "RetailCount3": 1, "DefaultQty": 1, "ParDivisor": 1,
          "MinimumQty1": 0, "MinimumQty2": 0, "MinimumQty3": 0, "MaximumQty": 0, "ParQty": 0, "CheckInQty": 0, "HtmlFontSize": 0,
          "Cost1": 0, "Cost2": 0, "Cost3": 0, "SRP1": 0, "SRP2": 0, "SRP3": 0, "Savings1": 0, "Savings2": 0, "Savings3": 0 }
        """).AsObject();

    /// <summary>A copy of the first object with the second's members over it.</summary>
    static JsonObject Merge(JsonObject under, JsonObject over)
    {
        var row = (JsonObject)under.DeepClone();
        foreach (var (key, value) in over) row[key] = value?.DeepClone();
        return row;
    }

    /// <summary>A table of the rows' plain values (the columns given first, then every other one met) and their Sort order.</summary>
    static void Table(SqliteConnection db, string name, IEnumerable<JsonObject> rows, params string[] columns)
    {
        var list = rows.ToList();
        var names = columns.Concat(list.SelectMany(r => r.Where(p => p.Value is JsonValue).Select(p => p.Key)))
            .Where(c => !Eq(c, "Sort")).Distinct(StringComparer.OrdinalIgnoreCase).Append("Sort").ToList();
        using var command = db.CreateCommand();
        command.CommandText = $"CREATE TABLE [{name}] ({string.Join(", ", names.Select(c => $"[{c}]"))})";
        command.ExecuteNonQuery();
        command.CommandText = $"INSERT INTO [{name}] VALUES ({string.Join(", ", names.Select((_, i) => "$p" + i))})";
        for (int row = 0; row < list.Count; row++)
        {
            command.Parameters.Clear();
            for (int i = 0; i < names.Count; i++)
            {
                object value = names[i] == "Sort" ? row : list[row].FirstOrDefault(p => Eq(p.Key, names[i])).Value as JsonValue;
                command.Parameters.AddWithValue("$p" + i, value switch
                {
                    int sort => sort,
                    JsonValue v when v.GetValueKind() == JsonValueKind.Number => v.GetValue<double>(),
                    JsonValue v when v.GetValueKind() is JsonValueKind.True or JsonValueKind.False => v.GetValue<bool>() ? 1 : 0,
                    JsonValue v => S(v),
                    _ => DBNull.Value,
                });
            }
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// The procedure scripts, as Shared.WebApi.Offline.DB reads them: statements end with ';', '--' lines are skipped, PARAM
    /// names the values the app passes (JSON text of the request's parts, put in as quoted strings), and each SELECT gives
    /// one result set. "Chosen" is the order's types with their place, after "*" (the last place wins, as online).
    /// </summary>
    const string Chosen = "CREATE TEMP TABLE Chosen AS SELECT '*' AS V, -1 AS Pos UNION ALL SELECT json_extract(value, '$.Value'), key FROM json_each(@ordertype);\n";
    const string ItemText = "(TRIM({0}) = '' OR instr(lower(i.Number), lower(TRIM({0}))) > 0 OR instr(lower(IFNULL(i.Description, '')), lower(TRIM({0}))) > 0 OR instr(lower(IFNULL(i.UPC1, '')), lower(TRIM({0}))) > 0)";
    const string InCategory = "(IFNULL({0}, '*') = '*' OR i.CategoryId1 IN (SELECT ID FROM Categories WHERE ID = {0} OR Parent = {0}) OR i.CategoryId2 IN (SELECT ID FROM Categories WHERE ID = {0} OR Parent = {0}))";

    static string ListOf(string list, string owner = null) => $"SELECT * FROM {list} WHERE TypeValue = (SELECT c.V FROM Chosen c JOIN TypeLists l ON l.TypeValue = c.V AND l.List = '{owner ?? list}' ORDER BY c.Pos DESC LIMIT 1) ORDER BY Sort;\n";

    static readonly Dictionary<string, string> OfflineScripts = new()
    {
        ["customer_groups"] = "-- The groups of the user's customers\nPARAM @user, @group;\nSELECT * FROM GroupSet;\nSELECT ID, Description FROM Groups ORDER BY Sort;\n",
        ["customer_list"] = "-- The customers of the groups asked for, or of every group\nPARAM @user, @groups;\nSELECT * FROM CustomerSet;\n" +
            "SELECT c.* FROM Customers c JOIN Groups g ON g.ID = c.GroupID WHERE json_array_length(@groups) = 0\n\tOR c.GroupID IN (SELECT json_extract(value, '$.ID') FROM json_each(@groups)) ORDER BY g.Sort, c.Sort;\n",
        ["order_types"] = "-- The next type prompt: the root one of the customer's kind (Extra1), else the one under a chosen item\nPARAM @user, @customers, @ordertype;\n" +
            "CREATE TEMP TABLE Answered AS SELECT json_extract(value, '$.Key') AS K, json_extract(value, '$.Value') AS V FROM json_each(@ordertype);\n" +
            "CREATE TEMP TABLE NextPrompt AS SELECT p.* FROM TypePrompts p WHERE p.[Key] NOT IN (SELECT IFNULL(K, '') FROM Answered) AND (p.Parent IN (SELECT V FROM Answered)\n" +
            "\tOR p.Parent IS NULL AND IFNULL(p.Extra1, '') = IFNULL((SELECT Extra1 FROM Customers WHERE Number = json_extract(@customers, '$[#-1].Number')), '')) ORDER BY p.Sort LIMIT 1;\n" +
            "SELECT * FROM NextPrompt;\nSELECT i.* FROM TypePromptItems i JOIN NextPrompt p ON p.[Key] = i.PromptKey ORDER BY i.Sort;\n",
        ["order_parameters"] = "-- Parameters of \"*\" and the chosen types, the last place winning; each list from the last that has it\nPARAM @user, @customers, @ordertype;\n" + Chosen +
            "SELECT p.[Key], p.Value FROM OrderParameters p JOIN Chosen c ON c.V = p.TypeValue\n\tWHERE NOT EXISTS (SELECT 1 FROM OrderParameters q JOIN Chosen d ON d.V = q.TypeValue WHERE q.[Key] = p.[Key] AND d.Pos > c.Pos) ORDER BY p.Sort;\n" +
            ListOf("Totals") + ListOf("Startups") + ListOf("Shortcuts") + ListOf("DashboardItems"),
        ["order_meta_data"] = "-- The instructions of the last of \"*\" and the chosen types that has them, then their items\nPARAM @user, @customers, @ordertype;\n" + Chosen +
            ListOf("Instructions") + ListOf("InstructionItems", "Instructions"),
        ["item_lookup"] = "-- The item of that number or UPC\nPARAM @user, @customers, @ordertype, @value, @props;\n" +
            "SELECT i.* FROM Items i WHERE TRIM(@value) <> '' AND lower(TRIM(@value)) IN (lower(i.Number), lower(IFNULL(i.UPC1, '')), lower(IFNULL(i.UPC2, '')), lower(IFNULL(i.UPC3, '')), lower(IFNULL(i.UPC4, ''))) ORDER BY i.Sort;\n",
        ["item_search"] = "-- The items given, or those of the last category (\"*\" or none: all), narrowed by the text\nPARAM @user, @customers, @ordertype, @filter, @searchvalue;\n" +
            "CREATE TEMP TABLE Wanted AS SELECT json_extract(@filter, '$.Categories[#-1].ID') AS Category, IFNULL(json_array_length(@filter, '$.Items'), 0) AS Given;\n" +
            "SELECT i.* FROM Items i, Wanted w WHERE (w.Given > 0 AND i.Number IN (SELECT value FROM json_each(@filter, '$.Items')) OR w.Given = 0 AND " + string.Format(InCategory, "w.Category") + ")\n" +
            "\tAND " + string.Format(ItemText, "@searchvalue") + " ORDER BY i.Sort;\n",
        ["item_browse"] = "-- The items of the last keyword (a category) narrowed by the text; the browse filters, sorts and parameters\nPARAM @user, @customers, @ordertype, @filter;\n" +
            "CREATE TEMP TABLE Wanted AS SELECT json_extract(@filter, '$.Keywords[#-1]') AS Category, IFNULL(json_extract(@filter, '$.Text'), '') AS Text;\n" +
            "SELECT i.* FROM Items i, Wanted w WHERE " + string.Format(InCategory, "w.Category") + " AND " + string.Format(ItemText, "w.Text") + " ORDER BY i.Sort;\n" +
            "SELECT Id AS offlinefilterid, * FROM BrowseFilters ORDER BY Sort;\nSELECT Id AS offlinesortid, * FROM BrowseSorts ORDER BY Sort;\nSELECT Sort AS offlineparamid, [Key], Value FROM BrowseParameters ORDER BY Sort;\n",
        ["lists"] = "-- The lists under the last one asked for (the top ones when none)\nPARAM @user, @customers, @ordertype, @lists;\n" +
            "CREATE TEMP TABLE Last AS SELECT json_extract(@lists, '$[#-1].ID') AS ID;\n" +
            "SELECT CASE WHEN l.ID IS NULL THEN 'Lists' ELSE IFNULL((SELECT Description FROM Categories WHERE ID = l.ID), l.ID) END AS Description FROM Last l;\n" +
            "SELECT c.* FROM Categories c, Last l WHERE IFNULL(c.Parent, '') = IFNULL(l.ID, '') ORDER BY c.Sort;\n",
        ["receipt_formats"] = "-- The receipt formats\nPARAM @user, @customers, @ordertype;\nSELECT Name, Format FROM ReceiptFormats ORDER BY Sort;\n",
        ["ar_detail"] = "-- The account of the (last) customer: a few header lines, then its invoices\nPARAM @user, @customers, @ordertype;\n" +
            "CREATE TEMP TABLE Account AS SELECT Number, Name FROM Customers WHERE Number = json_extract(@customers, '$[#-1].Number') LIMIT 1;\n" +
            "SELECT 'Customer' AS label, Name AS value FROM Account UNION ALL SELECT 'Open invoices', COUNT(*) FROM Invoices WHERE Customer IN (SELECT Number FROM Account)\n" +
            "\tUNION ALL SELECT 'Balance due', printf('%.2f', IFNULL(SUM(Total), 0)) FROM Invoices WHERE Customer IN (SELECT Number FROM Account);\n" +
            "SELECT Number AS number, Date AS date, Description AS description, Total AS total FROM Invoices WHERE Customer IN (SELECT Number FROM Account) ORDER BY Sort;\n",
    };
}
