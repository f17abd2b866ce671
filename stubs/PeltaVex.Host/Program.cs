// The device stand-in: it does the platform's part for the MAUI app and no more.
// Usage: dotnet run --project stubs/PeltaVex.Host [-- dataDir]
// It installs the platform services, starts the app, opens its window and shows the current page as
// text with numbered controls; commands on stdin act on them (type `help`).
using Microsoft.Maui.Hosting;
using PeltaVex.Host;

Func<MauiApp> createApp = PeltaVex.MauiProgram.CreateMauiApp;

return await HostConsole.RunAsync(args, createApp);
