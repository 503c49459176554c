// The server's stand-in: checking and finishing what the app sent (alerts and confirmation numbers computed from it),
// accounts receivable (open invoices less the payments finished) and the print formats.
using System.Text.Json.Nodes;

namespace Server;

public partial class Api
{
    public Dictionary<string, Sent> Receivables { get; } = new();
    /// <summary>Amounts paid on invoices by finished receivables, by invoice number.</summary>
    public Dictionary<string, double> Paid { get; } = new(StringComparer.OrdinalIgnoreCase);
    int confirmations;

    void AddSendingRoutes()
    {
        routes["/check/order"] = r => Check(r, Orders, "OrderKey", OrderAlerts);
        routes["/finish/order"] = r => Finish(r, Orders, "OrderKey", OrderAlerts);
        routes["/send/ar"] = r => SendHeader(r, Receivables, r["AR"]);
        routes["/delete/ar"] = r => DeleteHeader(r, Receivables, r["AR"]);
        routes["/send/payments"] = r => SendLines(r, Receivables, "ARKey", "Payments", true);
        routes["/delete/payments"] = r => SendLines(r, Receivables, "ARKey", "Payments", false);
        routes["/check/ar"] = r => Check(r, Receivables, "ARKey", ARAlerts);
        routes["/finish/ar"] = r => Finish(r, Receivables, "ARKey", ARAlerts);
        routes["/ar/get"] = ARGet;
        routes["/print/labels"] = r => Formats(r);
        routes["/print/receipts"] = r => Formats(r);
    }

    /// <summary>An alert the app shows before sending; its ID stays the same for the same problem, so a bypass sticks.</summary>
    static JsonObject Alert(string type, string problem, string message)
    {
        bool error = type == "error";
        return new JsonObject
        {
            ["AlertID"] = problem.Aggregate(17, (h, c) => (h * 31 + c) & 0x7fffffff), ["Type"] = type, ["Message"] = message, ["Active"] = true,
            ["OptionYes"] = error ? null : "Send anyway", ["OptionNo"] = error ? "Fix it" : "Go back",
            ["YesAction"] = new JsonObject { ["Action"] = "send", ["Bypass"] = true }, ["NoAction"] = new JsonObject { ["Action"] = "cart", ["Bypass"] = false },
        };
    }

    static double Num(JsonNode node) => double.TryParse(S(node), System.Globalization.CultureInfo.InvariantCulture, out double d) ? d : 0;

    /// <summary>An order's lines: an unknown item is an error; a quantity over the item's MaximumQty a warning.</summary>
    IEnumerable<JsonObject> OrderAlerts(Sent order) => order.Live.Select(line =>
    {
        string number = S(line["Number"]);
        double qty = Num(line["Qty"]), max = Num(FindItem(number)?["MaximumQty"]);
        return FindItem(number) == null ? Alert("error", "unknown " + number, $"Item {number} is not sold by us: remove it from the order.")
            : max > 0 && qty > max ? Alert("warning", $"over {number} {qty}", $"Item {number}: quantity {qty} is over the limit of {max}.") : null;
    }).Where(a => a != null);

    /// <summary>The customer's open invoices: data.json's less what finished receivables paid.</summary>
    IEnumerable<(JsonObject Invoice, double Open)> OpenInvoices(string customer) => Arr(Data["Invoices"])
        .Where(i => Eq(S(i["Customer"]), customer))
        .Select(i => (i, Math.Round(Num(i["Total"]) - Paid.GetValueOrDefault(S(i["Number"])), 2))).Where(x => x.Item2 > 0);

    /// <summary>A receivable's payments: one on an invoice not open is an error, one over the open amount or payments that
    /// differ from the cash and cheque collected are warnings.</summary>
    IEnumerable<JsonObject> ARAlerts(Sent ar)
    {
        var open = OpenInvoices(ar.Customer).ToDictionary(x => S(x.Invoice["Number"]), x => x.Open, StringComparer.OrdinalIgnoreCase);
        var payments = ar.Live.Where(p => Num(p["Paid"]) != 0).ToList();
        foreach (var p in payments)
        {
            string number = S(p["Number"]);
            if (!open.TryGetValue(number ?? "", out double due)) yield return Alert("error", "invoice " + number, $"Invoice {number} is not open.");
            else if (Num(p["Paid"]) > due + 0.005) yield return Alert("warning", $"over {number} {Num(p["Paid"])}", $"Invoice {number}: {Num(p["Paid"]):F2} is more than the {due:F2} due.");
        }
        double applied = payments.Sum(p => Num(p["Paid"])), collected = Num(ar.Header["Cash"]) + Num(ar.Header["Check"]);
        if (Math.Abs(applied - collected) > 0.005)
            yield return Alert("warning", $"applied {applied:F2} {collected:F2}", $"{applied:F2} is applied to invoices but {collected:F2} was collected.");
    }

    JsonNode Check(JsonObject request, Dictionary<string, Sent> store, string keyName, Func<Sent, IEnumerable<JsonObject>> alerts)
    {
        if (Refuse(request) is { } error) return Fail(error);
        string key = S(request[keyName]);
        return store.TryGetValue(key ?? "", out var sent) ? Ok(new() { ["Alerts"] = new JsonArray(alerts(sent).ToArray()) }) : Fail($"'{key}' was not found.");
    }

    /// <summary>Gives the next confirmation number (the same one again when already finished); refused while errors remain.
    /// A finished receivable's payments are taken off its invoices.</summary>
    JsonNode Finish(JsonObject request, Dictionary<string, Sent> store, string keyName, Func<Sent, IEnumerable<JsonObject>> alerts)
    {
        if (Refuse(request) is { } error) return Fail(error);
        string key = S(request[keyName]);
        if (!store.TryGetValue(key ?? "", out var sent)) return Fail($"'{key}' was not found.");
        if (sent.Confirmation == null)
        {
            if (alerts(sent).FirstOrDefault(a => S(a["Type"]) == "error") is { } problem) return Fail(S(problem["Message"]));
            sent.Confirmation = $"{S(Data["Supplier"]["Code"])}-{++confirmations:D6}";
            if (store == Receivables)
                foreach (var p in sent.Live) Paid[S(p["Number"])] = Paid.GetValueOrDefault(S(p["Number"])) + Num(p["Paid"]);
        }
        return Ok(new() { ["ConfirmationNumber"] = sent.Confirmation });
    }

    /// <summary>The account of the (last) customer: a few header lines and the open invoices.</summary>
    JsonNode ARGet(JsonObject request)
    {
        if (RefuseHeader(request) is { } error) return Fail(error);
        var customer = FindCustomer(Numbers(request).Last());
        var open = OpenInvoices(S(customer["Number"])).ToList();
        JsonNode Row(params (string Key, JsonNode Value)[] values) => new JsonObject { ["Values"] = new JsonObject(values.Select(v => KeyValuePair.Create(v.Key, v.Value))) };
        return Ok(new()
        {
            ["Headers"] = new JsonArray(Row(("label", "Customer"), ("value", S(customer["Name"]))), Row(("label", "Open invoices"), ("value", open.Count.ToString())),
                Row(("label", "Balance due"), ("value", open.Sum(x => x.Open).ToString("F2")))),
            ["Invoices"] = new JsonArray(open.Select(x => Row(("number", S(x.Invoice["Number"])), ("date", S(x.Invoice["Date"])), ("description", S(x.Invoice["Description"])), ("total", x.Open))).ToArray()),
        });
    }

    JsonNode Formats(JsonObject request) => Refuse(request) is { } error ? Fail(error)
        : Ok(new() { ["ReceiptFormats"] = Data["ReceiptFormats"].DeepClone(), ["LabelFormats"] = Data["LabelFormats"].DeepClone() });
}
