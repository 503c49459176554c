// The server's stand-in: the help page of a screen (Data["HelpScreens"], one link per screen tag) and the latest
// app version (Data["Version"]), compared with the version the app sends.
using System.Text.Json.Nodes;

namespace Server;

public partial class Api
{
    void AddHelpRoutes()
    {
        routes["/help/get"] = HelpGet;
        routes["/version/get"] = VersionGet;
    }

    /// <summary>The screen's help link; the supplier's own help ("SUPPLIER") is asked for without a user.</summary>
    JsonNode HelpGet(JsonObject request)
    {
        string screen = S(request["Screen"]);
        if (!Eq(screen, "SUPPLIER") && Refuse(request) is { } error) return Fail(error);
        return Arr(Data["HelpScreens"]).FirstOrDefault(h => Eq(S(h["Screen"]), screen)) is { } help
            ? Ok(new() { ["HelpUrl"] = Link(help) }) : Fail($"There is no help for '{screen}'.");
    }

    JsonNode VersionGet(JsonObject request)
    {
        if (Refuse(request) is { } error) return Fail(error);
        string latest = S(Data["Version"]);
        bool newer = Version.TryParse(S(request["User"]?["Version"]), out var running) && Version.Parse(latest) > running;
        return Ok(new() { ["Version"] = new JsonObject { ["IsNewVersionAvailable"] = newer, ["FullVersion"] = latest } });
    }
}
