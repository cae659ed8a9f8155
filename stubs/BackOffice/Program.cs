// Stands in for the back-office services the app talks to (Dalvilia POS API, SmartStore service
// API, transfers service, licence service). Start it with
//   dotnet run --project stubs/BackOffice -- --urls http://127.0.0.1:5080
// (BACKOFFICE_LOG=1 prints each request; BACKOFFICE_TOKEN_LIFETIME=SECONDS shortens tokens.)
using BackOffice;

var app = BackOfficeServer.Build(args);
await app.StartAsync();
Console.WriteLine("BackOffice stand-in listening on " + string.Join(", ", app.Urls) + " (Ctrl+C stops it)");
await app.WaitForShutdownAsync();
