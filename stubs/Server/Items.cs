// The server's stand-in: item lookup, search and browse, lists (categories), and what the app sends of an order:
// its header, its lines, deletions and favourites, all kept in memory.
using System.Text.Json.Nodes;

namespace Server;

public partial class Api
{
    /// <summary>An order or receivable the app sent: its package, its lines (items or payments) by ID, its sender.</summary>
    public class Sent
    {
        public JsonObject Header;
        public Dictionary<string, JsonObject> Lines = new();
        public string UserId, Confirmation;
        public bool Hidden;
        public IEnumerable<JsonObject> Live => Lines.Values.Where(x => x["Deleted"]?.GetValue<bool>() != true);
        public string Customer => S(Arr(Header["Customers"]).FirstOrDefault()?["Number"]);
    }

    public Dictionary<string, Sent> Orders { get; } = new();
    /// <summary>Favourite item numbers by customer number.</summary>
    public Dictionary<string, HashSet<string>> Favorites { get; } = new(StringComparer.OrdinalIgnoreCase);
    const string FavoritesId = "M4.FAVORITES", HistoryId = "VIEW HISTORY", PreviousId = "PREVIOUS";

    void AddItemRoutes()
    {
        routes["/item/lookup"] = Lookup;
        routes["/item/search"] = Search;
        routes["/item/browse"] = Browse;
        routes["/categories/get"] = CategoriesGet;
        routes["/categories/delete"] = CategoriesDelete;
        routes["/send/order"] = r => SendHeader(r, Orders, r["Order"]);
        routes["/delete/order"] = r => DeleteHeader(r, Orders, r["Order"]);
        routes["/send/items"] = r => SendLines(r, Orders, "OrderKey", "Items", true);
        routes["/delete/items"] = r => SendLines(r, Orders, "OrderKey", "Items", false);
        routes["/send/favorites"] = SendFavorites;
    }

    /// <summary>An item of data.json by its number or one of its UPCs.</summary>
    JsonObject FindItem(string value) => FindItems(value).FirstOrDefault();
    /// <summary>Every item of data.json a code matches (a UPC may be shared).</summary>
    IEnumerable<JsonObject> FindItems(string value) => Arr(Data["Items"]).Where(i =>
        new[] { "Number", "UPC1", "UPC2", "UPC3", "UPC4" }.Any(k => !string.IsNullOrEmpty(S(i[k])) && Eq(S(i[k]), value)));
    JsonObject FindCategory(string id) => Arr(Data["Categories"]).FirstOrDefault(c => Eq(S(c["ID"]), id));
    string UserOf(JsonObject request) => Split(Prop(request, "UserId")).FirstOrDefault();
    HashSet<string> FavoritesOf(string customer) => Favorites.TryGetValue(customer ?? "", out var set) ? set : new();

    /// <summary>
    /// The items of a list: the numbers given, or the items of a category ("*" all, favourites, a sent order, a category of
    /// data.json with those under it), narrowed by text. Null when the category is unknown.
    /// </summary>
    IEnumerable<JsonObject> ItemsOf(JsonObject request, string category, IEnumerable<string> numbers, string text)
    {
        IEnumerable<JsonObject> items;
        if (numbers.Any()) items = numbers.Select(FindItem);
        else if (category == null || category == "*") items = Arr(Data["Items"]);
        else if (Eq(category, FavoritesId)) items = FavoritesOf(Numbers(request).FirstOrDefault()).Select(FindItem);
        else if (Orders.TryGetValue(category, out var order)) items = order.Live.Select(x => FindItem(S(x["Number"])));
        else if (FindCategory(category) != null)
        {
            var ids = Arr(Data["Categories"]).Where(c => Eq(S(c["Parent"]), category)).Select(c => S(c["ID"])).Append(category).ToList();
            items = Arr(Data["Items"]).Where(i => ids.Any(id => Eq(S(i["CategoryId1"]), id) || Eq(S(i["CategoryId2"]), id)));
        }
        else return null;
        return items.Where(i => i != null).Distinct().Where(i => string.IsNullOrWhiteSpace(text)
            || new[] { "Number", "Description", "UPC1" }.Any(k => S(i[k])?.Contains(text.Trim(), StringComparison.OrdinalIgnoreCase) == true));
    }

    JsonNode Lookup(JsonObject request)
    {
        if (Refuse(request) is { } error) return Fail(error);
        string value = S(request["Value"])?.Trim();
        var items = FindItems(value).ToList();
        return items.Count > 0 ? Ok(new() { ["ItemDetails"] = List(items), ["ItemSetDisplay"] = Data["ItemSetDisplay"].DeepClone() })
            : new JsonObject { ["Status"] = 2, ["Message"] = $"Item '{value}' was not found." };
    }

    JsonNode Search(JsonObject request)
    {
        if (Refuse(request) is { } error) return Fail(error);
        var filter = request["Filter"];
        string category = S(Arr(filter?["Categories"]).LastOrDefault()?["ID"]);
        var numbers = (filter?["Items"] as JsonArray ?? []).Select(S).Where(n => !string.IsNullOrEmpty(n)).ToList();
        var items = ItemsOf(request, category, numbers, S(request["Value"]));
        return items == null ? Fail($"Category '{category}' was not found.")
            : Ok(new() { ["ItemDetails"] = List(items), ["ItemSetDisplay"] = Data["ItemSetDisplay"].DeepClone() });
    }

    /// <summary>The items under the last keyword (a category), with the browse screen's parameters, filters and sorts.</summary>
    JsonNode Browse(JsonObject request)
    {
        if (Refuse(request) is { } error) return Fail(error);
        string category = S((request["Parameters"]?["Keywords"] as JsonArray ?? []).LastOrDefault());
        var items = ItemsOf(request, category, [], S(request["Parameters"]?["Text"]));
        if (items == null) return Fail($"Category '{category}' was not found.");
        var browse = Data["Browse"];
        return Ok(new()
        {
            ["BrowsableItems"] = new JsonObject
            {
                ["Items"] = List(items),
                ["Parameters"] = new JsonObject { ["Collection"] = browse["Parameters"].DeepClone() },
                ["Filters"] = new JsonObject { ["Collection"] = browse["Filters"].DeepClone() },
                ["Sorts"] = new JsonObject { ["Collection"] = browse["Sorts"].DeepClone() },
            }
        });
    }

    JsonNode OrderCategory(Sent order)
    {
        var customer = FindCustomer(order.Customer);
        return new JsonObject { ["ID"] = S(order.Header["Key"]), ["Description"] = $"#{order.Confirmation} {S(customer?["Name"])} {(S(order.Header["Created"]) ?? "").Split('T')[0]}", ["IsSelectable"] = true, ["IsDeletable"] = true };
    }

    /// <summary>
    /// The lists under the last category asked for. At the top: data.json's top categories, the customer's favourites and
    /// previous orders when there are any. "VIEW HISTORY" gives the user's finished orders.
    /// </summary>
    JsonNode CategoriesGet(JsonObject request)
    {
        if (Refuse(request) is { } error) return Fail(error);
        string last = S(Arr(request["Categories"]).LastOrDefault()?["ID"]), customer = Numbers(request).FirstOrDefault(), user = UserOf(request);
        var finished = Orders.Values.Where(o => o.Confirmation != null && !o.Hidden && Eq(o.UserId, user));
        var previous = finished.Where(o => Eq(o.Customer, customer)).ToList();
        List<JsonNode> list;
        if (last == null)
        {
            list = Arr(Data["Categories"]).Where(c => c["Parent"] == null).Select(c => (JsonNode)c.DeepClone()).ToList();
            if (FavoritesOf(customer).Count > 0) list.Add(new JsonObject { ["ID"] = FavoritesId, ["Description"] = "Favorites", ["IsSelectable"] = true, ["IsDeletable"] = true });
            if (previous.Count > 0) list.Add(new JsonObject { ["ID"] = PreviousId, ["Description"] = "Previous orders", ["HasSubcategories"] = true });
        }
        else if (Eq(last, HistoryId)) list = finished.Select(OrderCategory).ToList();
        else if (Eq(last, PreviousId)) list = previous.Select(OrderCategory).ToList();
        else if (FindCategory(last) != null || Eq(last, FavoritesId) || Orders.ContainsKey(last))
            list = Arr(Data["Categories"]).Where(c => Eq(S(c["Parent"]), last)).Select(c => (JsonNode)c.DeepClone()).ToList();
        else return Fail($"Category '{last}' was not found.");
        string title = last == null ? "Lists" : Eq(last, HistoryId) ? "Order history" : Eq(last, PreviousId) ? "Previous orders" : S(FindCategory(last)?["Description"]) ?? last;
        return Ok(new() { ["CategorySet"] = new JsonObject { ["Description"] = title }, ["Categories"] = new JsonArray(list.ToArray()) });
    }

    /// <summary>Deletes a deletable list: the customer's favourites, or a previous order (hidden from the lists).</summary>
    JsonNode CategoriesDelete(JsonObject request)
    {
        if (Refuse(request) is { } error) return Fail(error);
        string id = S(Arr(request["Categories"]).LastOrDefault()?["ID"]);
        if (Eq(id, FavoritesId)) Favorites.Remove(Numbers(request).FirstOrDefault() ?? "");
        else if (id != null && Orders.TryGetValue(id, out var order) && order.Confirmation != null) order.Hidden = true;
        else return Fail($"Category '{id}' cannot be deleted.");
        return Ok(new());
    }

    /// <summary>Keeps an order or receivable header; its customers and types must be known. A finished one stays finished.</summary>
    JsonNode SendHeader(JsonObject request, Dictionary<string, Sent> store, JsonNode package)
    {
        if (package is not JsonObject header || S(header["Key"]) is not { } key) return Fail("Nothing was sent.");
        if (RefuseHeader(new JsonObject { ["User"] = request["User"].DeepClone(), ["Customers"] = header["Customers"]?.DeepClone(), ["OrderTypes"] = header["Types"]?.DeepClone() }) is { } error)
            return Fail(error);
        if (!store.TryGetValue(key, out var sent)) store[key] = sent = new Sent { UserId = UserOf(request) };
        sent.Header = (JsonObject)header.DeepClone();
        return Ok(new());
    }

    /// <summary>Drops an order or receivable and its lines; dropping one that is not there succeeds too.</summary>
    JsonNode DeleteHeader(JsonObject request, Dictionary<string, Sent> store, JsonNode package)
    {
        if (Refuse(request) is { } error) return Fail(error);
        store.Remove(S(package?["Key"]) ?? "");
        return Ok(new());
    }

    /// <summary>Keeps (send) or drops (delete) lines of a sent header, by their ID; a line sent as Deleted is dropped.</summary>
    JsonNode SendLines(JsonObject request, Dictionary<string, Sent> store, string keyName, string listName, bool send)
    {
        if (Refuse(request) is { } error) return Fail(error);
        string key = S(request[keyName]);
        if (!store.TryGetValue(key ?? "", out var sent)) return send ? Fail($"'{key}' was not found: send its header first.") : Ok(new());
        foreach (var line in Arr(request[listName]))
        {
            string id = S(line["ID"]);
            if (send && line["Deleted"]?.GetValue<bool>() != true) sent.Lines[id] = (JsonObject)line.DeepClone();
            else sent.Lines.Remove(id);
        }
        return Ok(new());
    }

    JsonNode SendFavorites(JsonObject request)
    {
        if (Refuse(request) is { } error) return Fail(error);
        var favorites = Arr(request["Favorites"]).ToList();
        if (favorites.FirstOrDefault(f => FindCustomer(S(f["Customer"])) == null) is { } c) return Fail($"Customer '{S(c["Customer"])}' was not found.");
        if (favorites.FirstOrDefault(f => FindItem(S(f["Item"])) == null) is { } i) return Fail($"Item '{S(i["Item"])}' was not found.");
        foreach (var f in favorites)
        {
            string customer = S(FindCustomer(S(f["Customer"]))["Number"]), item = S(FindItem(S(f["Item"]))["Number"]);
            if (!Favorites.TryGetValue(customer, out var set)) Favorites[customer] = set = new(StringComparer.OrdinalIgnoreCase);
            if (f["IsFavorite"]?.GetValue<bool>() == true && f["Deleted"]?.GetValue<bool>() != true) set.Add(item); else set.Remove(item);
        }
        return Ok(new());
    }
}
