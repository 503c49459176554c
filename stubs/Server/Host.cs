// The server's stand-in: its hosting. Program runs it from the command line; tests start it in-process with
// `using var server = Server.Host.Start("http://127.0.0.1:0");` and point the app at `server.ServiceUrl`.
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace Server;

public sealed class Host : IDisposable
{
    readonly WebApplication app;

    /// <summary>The address it listens on, with the port it got (e.g. http://127.0.0.1:5080).</summary>
    public string Url { get; }

    /// <summary>The app's service address: Url plus the optional /api prefix.</summary>
    public string ServiceUrl => Url + "/api";

    /// <summary>The data and everything the app has sent, for tests to read or change.</summary>
    public Api Api { get; }

    Host(WebApplication app)
    {
        this.app = app;
        Api = app.Services.GetRequiredService<Api>();
        app.StartAsync().GetAwaiter().GetResult();
        Url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
    }

    /// <summary>Starts on the url (port 0 picks a free port) with data.json beside the assembly, or dataFile.</summary>
    public static Host Start(string url = "http://127.0.0.1:0", string dataFile = null)
        => new Host(Build(new[] { "--urls", url }, dataFile));

    public static WebApplication Build(string[] args, string dataFile = null)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5080");
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.AddSingleton(new Api(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json")));
        var app = builder.Build();
        app.UsePathBase("/api");
        var api = app.Services.GetRequiredService<Api>();
        app.Run(api.Handle);
        return app;
    }

    public void Dispose()
    {
        app.StopAsync().GetAwaiter().GetResult();
        ((IDisposable)app).Dispose();
    }
}
