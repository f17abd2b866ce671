// Stand-in for the info server and the organisation's server (PeltaVex backend): builds the
// ASP.NET Core app. Tests start it in-process with StartAsync(0) on a free 127.0.0.1 port; the
// program starts it with Build(args).Run().
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace PeltaVex.Backend;

public static class BackendServer
{
    public const int DefaultPort = 5080;

    /// <summary>
    /// Command line: <c>[port] [seedPath]</c>, or <c>--port N</c>, <c>--seed PATH</c>. A
    /// <c>--urls</c> option replaces the default http://127.0.0.1:port address. Any other
    /// <c>--key value</c> goes to ASP.NET Core's configuration (e.g. --Logging:LogLevel:Default=Warning).
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        args ??= [];
        int port = DefaultPort;
        string seedPath = null;
        var rest = new List<string>();
        bool portSeen = false;
        for (int i = 0; i < args.Length; i++)
        {
            var a = args[i];
            if (a == "--port" && i + 1 < args.Length) { port = int.Parse(args[++i]); portSeen = true; }
            else if (a == "--seed" && i + 1 < args.Length) seedPath = args[++i];
            else if (a.StartsWith("--", StringComparison.Ordinal))
            {
                rest.Add(a);
                if (!a.Contains('=') && i + 1 < args.Length && !args[i + 1].StartsWith("--", StringComparison.Ordinal))
                    rest.Add(args[++i]);
            }
            else if (!portSeen && int.TryParse(a, out var p)) { port = p; portSeen = true; }
            else seedPath ??= a;
        }
        return Build(port, seedPath, rest.ToArray());
    }

    /// <summary>
    /// Port 0 lets the system choose a free port; read it back with <see cref="BaseAddress"/>
    /// after the app has started. seedPath defaults to seed.json next to the assembly; the
    /// documents the seed names are read from the documents/ folder beside the seed file.
    /// </summary>
    public static WebApplication Build(int port, string seedPath = null, string[] extraArgs = null)
    {
        extraArgs ??= [];
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = extraArgs,
            ContentRootPath = AppContext.BaseDirectory,
        });
        bool hasUrls = extraArgs.Any(a => a.StartsWith("--urls", StringComparison.OrdinalIgnoreCase));
        if (!hasUrls)
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");

        builder.Logging.ClearProviders();
        builder.Logging.AddSimpleConsole(o => { o.SingleLine = true; o.TimestampFormat = "HH:mm:ss "; });
        builder.Logging.AddFilter("Microsoft", LogLevel.Warning);

        var store = SeedLoader.Load(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
        builder.Services.AddSingleton(store);

        var app = builder.Build();
        var routes = new Routes(store, app.Logger);
        app.Run(routes.HandleAsync);
        return app;
    }

    /// <summary>Builds and starts the server; the caller stops it with StopAsync/DisposeAsync.</summary>
    public static async Task<WebApplication> StartAsync(int port = 0, string seedPath = null)
    {
        var app = Build(port, seedPath, ["--Logging:LogLevel:Default=Warning"]);
        await app.StartAsync();
        return app;
    }

    /// <summary>The address the server listens on, e.g. http://127.0.0.1:5080 (after start).</summary>
    public static string BaseAddress(this WebApplication app) => BaseAddress(app.Services);

    internal static string BaseAddress(IServiceProvider services)
    {
        var addresses = services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()?.Addresses;
        return addresses?.FirstOrDefault()?.TrimEnd('/');
    }

    /// <summary>The server's state, for tests that look at what the app uploaded.</summary>
    public static BackendStore Store(this WebApplication app) => app.Services.GetRequiredService<BackendStore>();
}
