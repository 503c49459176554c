// The server's stand-in: groups, customers, order types and their parameters and instructions.
using System.Text.Json.Nodes;

namespace Server;

public partial class Api
{
    void AddOrderRoutes()
    {
        routes["/customer/groups"] = Groups;
        routes["/customer/all"] = Customers;
        routes["/order/start/type"] = Types;
        routes["/order/start/parameters"] = Parameters;
        routes["/order/start/meta"] = Meta;
    }

    IEnumerable<JsonObject> AllCustomers => Arr(Data["Groups"]).SelectMany(g => Arr(g["Customers"]));
    JsonObject FindCustomer(string number) => AllCustomers.FirstOrDefault(c => Eq(S(c["Number"]), number));
    static IEnumerable<string> Numbers(JsonObject request) => Arr(request["Customers"]).Select(c => S(c["Number"]));
    static IEnumerable<JsonObject> TypesOf(JsonObject request) => Arr(request["OrderTypes"]);

    /// <summary>Why a header request is refused: an unknown user, customer or order type; null when all are known.</summary>
    string RefuseHeader(JsonObject request)
    {
        if (Refuse(request) is { } error) return error;
        if (!Numbers(request).Any()) return "No customer was given.";
        if (Numbers(request).FirstOrDefault(n => FindCustomer(n) == null) is { } number) return $"Customer '{number}' was not found.";
        var type = TypesOf(request).FirstOrDefault(t => !Arr(Data["TypePrompts"]).Any(p => Eq(S(p["Key"]), S(t["Key"])) && Arr(p["Items"]).Any(i => Eq(S(i["Abbrev"]), S(t["Value"])))));
        return type == null ? null : $"Order type '{S(type["Value"])}' was not found.";
    }

    JsonNode Groups(JsonObject request) => Refuse(request) is { } error ? Fail(error) : Ok(new()
    {
        ["GroupSet"] = Data["GroupSet"].DeepClone(),
        ["Groups"] = new JsonArray(Arr(Data["Groups"]).Select(g => (JsonNode)new JsonObject { ["ID"] = S(g["ID"]), ["Description"] = S(g["Description"]) }).ToArray()),
    });

    /// <summary>The customers of the groups asked for, or of every group when none is given.</summary>
    JsonNode Customers(JsonObject request)
    {
        if (Refuse(request) is { } error) return Fail(error);
        var ids = Arr(request["Groups"]).Select(g => S(g["ID"])).ToList();
        if (ids.FirstOrDefault(id => !Arr(Data["Groups"]).Any(g => Eq(S(g["ID"]), id))) is { } unknown) return Fail($"Group '{unknown}' was not found.");
        var groups = Arr(Data["Groups"]).Where(g => ids.Count == 0 || ids.Any(id => Eq(S(g["ID"]), id)));
        return Ok(new() { ["CustomerSet"] = Data["CustomerSet"].DeepClone(), ["Customers"] = List(groups.SelectMany(g => Arr(g["Customers"]))) });
    }

    /// <summary>
    /// The next type prompt: the root prompt for the customer's kind (its Extra1), then, for each answered prompt whose
    /// chosen item has children, the prompt under that item. None when every level is answered.
    /// </summary>
    JsonNode Types(JsonObject request)
    {
        if (RefuseHeader(request) is { } error) return Fail(error);
        string kind = S(FindCustomer(Numbers(request).Last())["Extra1"]) ?? "";
        var prompt = Arr(Data["TypePrompts"]).FirstOrDefault(p => p["Parent"] == null && (S(p["Extra1"]) ?? "") == kind);
        while (prompt != null)
        {
            var chosen = TypesOf(request).LastOrDefault(t => Eq(S(t["Key"]), S(prompt["Key"])));
            if (chosen == null) break;
            var item = Arr(prompt["Items"]).First(i => Eq(S(i["Abbrev"]), S(chosen["Value"])));
            prompt = item["HasChildren"]?.GetValue<bool>() == true ? Arr(Data["TypePrompts"]).FirstOrDefault(p => Eq(S(p["Parent"]), S(item["Abbrev"]))) : null;
        }
        var reply = prompt?.DeepClone();
        int n = 0;
        // An item without a tile layout of its own is a "type" tile of the dashboard's grid, two to a row.
        foreach (var item in Arr(reply?["Items"]).Where(i => i["Section"] == null))
        {
            (item["Section"], item["Row"], item["Column"], item["RowSpan"], item["ColumnSpan"], item["Height"]) = ("grid", n / 2, n++ % 2, 1, 1, 100);
            item["Action"] ??= "type";
        }
        return Ok(new() { ["OrderPrompt"] = reply });
    }

    /// <summary>The entries of Data["OrderParameters"] that apply: "*" first, then one per chosen type value.</summary>
    IEnumerable<JsonObject> TypeSettings(JsonObject request) => new[] { "*" }.Concat(TypesOf(request).Select(t => S(t["Value"])))
        .Select(v => Data["OrderParameters"][v] as JsonObject).Where(x => x != null);

    /// <summary>Parameters merged from "*" and the chosen types (the last one wins); each list from the last entry that has it.</summary>
    JsonNode Parameters(JsonObject request)
    {
        if (RefuseHeader(request) is { } error) return Fail(error);
        var parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var entry in TypeSettings(request))
            foreach (var (key, value) in entry["Parameters"]?.AsObject() ?? []) parameters[key] = S(value);
        var reply = new JsonObject { ["Parameters"] = new JsonArray(parameters.Select(p => (JsonNode)new JsonObject { ["Key"] = p.Key, ["Value"] = p.Value }).ToArray()) };
        foreach (var list in new[] { "Totals", "Startups", "Shortcuts", "DashboardItems" })
            reply[list] = TypeSettings(request).LastOrDefault(x => x[list] != null)?[list].DeepClone() ?? new JsonArray();
        return Ok(reply);
    }

    JsonNode Meta(JsonObject request) => RefuseHeader(request) is { } error ? Fail(error)
        : Ok(new() { ["Instructions"] = TypeSettings(request).LastOrDefault(x => x["Instructions"] != null)?["Instructions"].DeepClone() ?? new JsonArray() });
}
