// The server's stand-in: check-in of a delivery. Data["CheckIn"] holds the packages and the quantity shipped of each item in
// them; for an order of a check-in type the items looked up or searched carry their package and shipped quantity.
using System.Text.Json.Nodes;

namespace Server;

public partial class Api
{
    void AddCheckInRoutes()
    {
        routes["/order/checkin/filter"] = CheckInFilter;
        foreach (var path in new[] { "/item/lookup", "/item/search" })
        {
            var route = routes[path];
            routes[path] = r => WithCheckIn(r, route(r));
        }
    }

    IEnumerable<JsonObject> Packages => Arr(Data["CheckIn"]["Packages"]);
    bool IsCheckIn(JsonObject request) => TypeSettings(request).Any(x => Eq(S(x["Parameters"]?["entry type"]), "checkin"));

    /// <summary>No package chosen yet (Previous missing or without a Value): the packages to pick from; a known package: no
    /// further level, its items are checked in on the order screen.</summary>
    JsonNode CheckInFilter(JsonObject request)
    {
        if (RefuseHeader(request) is { } error) return Fail(error);
        if (!IsCheckIn(request)) return Fail("The order type has no check-in.");
        string chosen = S(request["Previous"]?["Value"]);
        if (chosen == null) return Ok(new()
        {
            ["Populated"] = true,
            ["Filter"] = new JsonObject
            {
                ["Description"] = S(Data["CheckIn"]["Description"]),
                ["Items"] = new JsonArray(Packages.Select(p => (JsonNode)new JsonObject { ["Abbrev"] = S(p["Abbrev"]), ["Description"] = S(p["Description"]) }).ToArray()),
            }
        });
        return Packages.Any(p => Eq(S(p["Abbrev"]), chosen)) ? Ok(new() { ["Populated"] = false }) : Fail($"Package '{chosen}' was not found.");
    }

    /// <summary>Adds the package (CheckInFilter) and the quantity shipped (CheckInQty) to the items of a check-in order's reply.</summary>
    JsonNode WithCheckIn(JsonObject request, JsonNode reply)
    {
        if (!IsCheckIn(request)) return reply;
        foreach (var item in Arr(reply["ItemDetails"]))
            if (Packages.FirstOrDefault(p => p["Items"]?[S(item["Number"])] != null) is { } package)
            {
                item["CheckInFilter"] = S(package["Abbrev"]);
                item["CheckInQty"] = package["Items"][S(item["Number"])].GetValue<int>();
            }
        return reply;
    }
}
