// Stands in for the back-office services the app talks to: the Dalvilia POS API, the SmartStore
// service API, the inter-store transfers service and the licence service. This file builds the
// one web server that serves them all, with fresh in-memory state seeded from Seed/*.json.
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace BackOffice;

/// <summary>
/// Builds, maps and starts the stand-in server. Every build loads the seed files again, so each
/// start has its own fresh state.
/// </summary>
public static class BackOfficeServer
{
    /// <summary>The address used when neither --urls nor a url argument is given.</summary>
    public const string DefaultUrl = "http://127.0.0.1:5080";

    /// <summary>The Seed folder beside the assembly (where the build copies it).</summary>
    public static string DefaultSeedDir
    {
        get
        {
            string baseDir = AppContext.BaseDirectory;
            string dir = Path.Combine(baseDir, "Seed");
            if (Directory.Exists(dir))
                return dir;
            string? asmDir = Path.GetDirectoryName(typeof(BackOfficeServer).Assembly.Location);
            if (!string.IsNullOrEmpty(asmDir) && Directory.Exists(Path.Combine(asmDir, "Seed")))
                return Path.Combine(asmDir, "Seed");
            return dir;
        }
    }

    /// <summary>
    /// Starts a server on <paramref name="url"/> (port 0 = a free port) and returns it once it
    /// listens; <c>app.Urls</c> (or <see cref="BaseAddress"/>) then holds the bound address.
    /// Stop it with <c>await app.StopAsync()</c> / <c>DisposeAsync()</c>.
    /// </summary>
    public static async Task<WebApplication> StartAsync(string url = "http://127.0.0.1:0", string? seedDir = null,
        Action<BackOfficeOptions>? configure = null)
    {
        var app = Build(Array.Empty<string>(), url, seedDir, configure);
        await app.StartAsync();
        return app;
    }

    /// <summary>
    /// Builds the server without starting it. <paramref name="args"/> are the usual host
    /// arguments (e.g. <c>--urls http://127.0.0.1:5080</c>); <paramref name="url"/>, when given,
    /// wins over them.
    /// </summary>
    public static WebApplication Build(string[] args, string? url = null, string? seedDir = null,
        Action<BackOfficeOptions>? configure = null)
    {
        var options = new BackOfficeOptions();
        string? lifetime = Environment.GetEnvironmentVariable("BACKOFFICE_TOKEN_LIFETIME");
        if (int.TryParse(lifetime, out int seconds) && seconds > 0)
            options.TokenLifetimeSeconds = seconds;
        configure?.Invoke(options);

        seedDir ??= DefaultSeedDir;

        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ApplicationName = typeof(BackOfficeServer).Assembly.GetName().Name,
            ContentRootPath = AppContext.BaseDirectory,
        });
        builder.Logging.ClearProviders();
        if (options.LogRequests)
            builder.Logging.AddSimpleConsole(o => o.SingleLine = true);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);

        if (url != null)
            builder.WebHost.UseUrls(url);
        else if (string.IsNullOrEmpty(builder.Configuration["urls"]) && string.IsNullOrEmpty(builder.Configuration["ASPNETCORE_URLS"]))
            builder.WebHost.UseUrls(DefaultUrl);

        var dalvilia = DalviliaState.Load(Path.Combine(seedDir, "dalvilia.json"), options);
        builder.Services.AddSingleton(options);
        builder.Services.AddSingleton(dalvilia);

        var app = builder.Build();

        if (options.LogRequests)
        {
            app.Use(async (ctx, next) =>
            {
                await next();
                Console.WriteLine($"[BackOffice] {ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
            });
        }

        app.MapDalvilia(dalvilia);
        app.MapLicense();
        app.MapSmartStore(seedDir);
        app.MapTransfers(seedDir);

        return app;
    }

    /// <summary>The first bound address without a trailing slash, e.g. http://127.0.0.1:41234.</summary>
    public static string BaseAddress(this WebApplication app)
    {
        var feature = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>();
        string? address = feature?.Addresses.FirstOrDefault() ?? app.Urls.FirstOrDefault();
        if (address == null)
            throw new InvalidOperationException("The BackOffice server has no bound address; start it first.");
        return address.TrimEnd('/');
    }
}

/// <summary>Knobs for a start; the defaults suit both the tests and a manual run.</summary>
public sealed class BackOfficeOptions
{
    /// <summary>Lifetime of an issued Dalvilia access token (env BACKOFFICE_TOKEN_LIFETIME).</summary>
    public int TokenLifetimeSeconds { get; set; } = 3600;

    /// <summary>Lifetime of a Dalvilia refresh token (each is good for one refresh).</summary>
    public int RefreshTokenLifetimeSeconds { get; set; } = 30 * 24 * 3600;

    /// <summary>Print one line per request to standard output.</summary>
    public bool LogRequests { get; set; } = Environment.GetEnvironmentVariable("BACKOFFICE_LOG") == "1";
}
