using Android.App;
using BackOffice;
using BrimeRia.Example;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrimeRia.Tests;

/// <summary>
/// Each test starts the BackOffice stand-in, writes the settings that point the app at it into
/// a fresh preferences file, and starts the app as the example does: MainApplication, then
/// MainActivity. The test then works the screen like a user (tap, type, scan, camera).
/// </summary>
public abstract class AppTest : IAsyncLifetime
{
    protected WebApplication Server = null!;
    protected string ServerUrl = "";

    protected DalviliaState Dalvilia => Server.Services.GetRequiredService<DalviliaState>();

    /// <summary>
    /// Settings stored before the app starts, beside the server addresses.
    /// </summary>
    protected virtual Dictionary<string, string> StoredSettings => new();

    protected static readonly string[] DalviliaModules = { "Item scan", "Changes", "Raffles", "Ordering", "Transfers", "Inventory count", "Receive purchase orders", "Full count", "Recommended count", "Goods received", "Stock adjustments", "KPI figures", "Markdown" };

    /// <summary>
    /// What signing in stores (DalviliaLoginPage, ShopLoginPage, UserLoginPage with Kari's PIN,
    /// then LicenseSettings.SetLicenseForDalvilia): master user nordlys, shop 11.
    /// </summary>
    protected Dictionary<string, string> DalviliaSignIn() => new()
    {
        ["BackofficeType"] = "Dalvilia", ["DalviliaServer"] = "Dalvilia", ["ItemSourceType"] = "Dalvilia",
        ["ItemServerAddress"] = "https://pos-etail.dalvilia.com", ["DalviliaLoginType"] = "Masteruser",
        ["LicenseKey"] = "nordlys", ["LicensePassword"] = "Nordlys-2024", ["SubUserName"] = "",
        ["ItemUserName"] = "nordlys", ["ItemPassword"] = "Nordlys-2024", ["LicenseName"] = "nordlys", ["LicenseStatus"] = "OK",
        ["EntityTypes"] = JsonConvert.SerializeObject(Dalvilia.EntityTypes.ToDictionary(t => t.Context + "." + t.Label, t => t.Id)),
        ["Shops"] = JsonConvert.SerializeObject(Dalvilia.Accounts[0].Shops.Select(s => new { s.Id, s.StockLocationId, s.Name, s.Timezone })),
        ["Currency"] = "NOK", ["DefaultPriceRegion"] = "1",
        ["ItemStockLocation"] = "101", ["ItemStoreNumber"] = "11", ["StoreName"] = "Nordlys Oslo Sentrum", ["ShopTimeZone"] = "Europe/Oslo",
        ["DalviliaUserId"] = "301", ["DalviliaUserName"] = "Kari Nordmann", ["ShowCostPrice"] = "true", ["ShowProductImages"] = "1",
        ["Modules"] = JsonConvert.SerializeObject(DalviliaModules.Select(m => new { ModuleName = m, ModuleParameters = new[] { new { ParameterName = "Enabled", ParameterValue = "1" } } })),
    };

    public async Task InitializeAsync()
    {
        Server = await BackOfficeServer.StartAsync();
        ServerUrl = Server.BaseAddress();
        string data = Directory.CreateTempSubdirectory("brimeria-test").FullName;
        Environment.SetEnvironmentVariable("BRIMERIA_DATA", data);
        var settings = new Dictionary<string, string>
        {
            ["useTestServerAPI"] = "true",
            ["TestServerAddress"] = ServerUrl,
            ["TransfersServerAddress"] = ServerUrl,
            ["LicenseServerAddress"] = ServerUrl,
        };
        foreach (var setting in StoredSettings) settings[setting.Key] = setting.Value;
        File.WriteAllText(Path.Combine(data, "preferences.json"), JsonConvert.SerializeObject(settings));
        await Restart();
    }

    public async Task DisposeAsync()
    {
        await Screen.Settle();
        Host.Reset();
        await Server.StopAsync();
    }

    /// <summary>
    /// Starts the app again over the same preferences, as after the user closed it.
    /// </summary>
    protected static async Task Restart()
    {
        Host.Reset();
        WeakReferenceMessenger.Default.Reset();
        await Host.Start<MainApplication, MainActivity>();
        await Screen.Settle();
    }

    protected static async Task Do(string command)
    {
        await Screen.Command(command);
        await Screen.Settle();
    }

    protected static Task Tap(string text) => Do("tap " + text);

    protected static Task Type(string name, string text) => Do("type " + name + " " + text);

    protected static Task Scan(string code) => Do("scan " + code);

    protected static Task<string> ScreenText() => Screen.Render();

    protected static Task<T> Ui<T>(Func<T> func) => Host.RunOnUi(func);

    /// <summary>
    /// The page in front, once it is of type T.
    /// </summary>
    protected static async Task<T> WaitFor<T>() where T : Page
    {
        await Host.WaitUntil(() => Screen.Current is T, TimeSpan.FromSeconds(15));
        return (T)await Ui(() => Screen.Current);
    }

    /// <summary>
    /// Opens a page on the current tab's navigation stack, as the app's own pages do.
    /// </summary>
    protected static async Task Open(Page page)
    {
        await Host.RunOnUi(() => Screen.Current.Navigation.PushAsync(page));
        await Screen.Settle();
    }
}
