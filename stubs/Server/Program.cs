// The server's stand-in: `dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080`
// (127.0.0.1:5080 when no --urls is given); the app's service address is then http://127.0.0.1:5080/api.
var app = Server.Host.Build(args);
app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("Server stand-in listening on " + string.Join(", ", app.Urls)));
app.Run();
