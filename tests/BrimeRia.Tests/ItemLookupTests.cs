using Android.App;
using BrimeRia.Example;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using LorvoTixMaui.Utilities;
using Newtonsoft.Json;

namespace BrimeRia.Tests;

/// <summary>
/// Item lookup in a Dalvilia shop (nordlys, Oslo Sentrum, location 101), opened from the menu:
/// the "Item scan" module (ItemSearchPage, ItemViewPage, the camera popup), "Changes", and the
/// full-screen camera page.
/// </summary>
public class ItemLookupTests : AppTest
{
    static readonly string[] DalviliaModules = { "Item scan", "Changes", "Raffles", "Ordering", "Transfers", "Inventory count", "Receive purchase orders", "Full count", "Recommended count", "Goods received", "Stock adjustments", "KPI figures", "Markdown" };

    /// <summary>
    /// What signing in stores (DalviliaLoginPage, ShopLoginPage, UserLoginPage with Kari's PIN,
    /// then LicenseSettings.SetLicenseForDalvilia): master user nordlys, shop 11.
    /// </summary>
    protected override Dictionary<string, string> StoredSettings => new()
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

    async Task<ItemSearchPage> OpenItemScan()
    {
        await Tap("Module name item scan");
        return await WaitFor<ItemSearchPage>();
    }

    /// <summary>The screen once it shows the text (the page's lookups are done).</summary>
    static async Task<string> ShownWith(string text)
    {
        for (int i = 0; i < 150 && !(await ScreenText()).Contains(text); i++) await Task.Delay(100);
        await Screen.Settle();
        string screen = await ScreenText();
        Assert.Contains(text, screen);
        return screen;
    }

    [Fact]
    public async Task CameraCodeInTheScannerPopUpReachesThePage()
    {
        var search = await OpenItemScan();
        await Tap("Scan");
        Assert.IsType<ScannerPopUp>(Popup.Current);
        await Do("camera 00012");      // too few digits besides zeros: the popup stays open
        Assert.NotNull(Popup.Current);
        await Tap("Cancel");       // closes with no code: nothing opens
        Assert.Null(Popup.Current);
        Assert.Same(search, Screen.Current);

        await Tap("Scan");
        await Do("camera 7040000100273");
        Assert.Null(Popup.Current);
        Assert.Equal("7040000100273", (await WaitFor<ItemViewPage>()).Barcode);
    }

    [Fact]
    public async Task ScannerPageSendsTheCameraCodeAndCloses()
    {
        var scans = new List<string>();
        WeakReferenceMessenger.Default.Register<ZXingBarcodeScannedMessage>(scans, (r, m) => scans.Add(m.Value));
        var menu = Screen.Current;
        await Open(new ScannerPage());
        await Task.Delay(600);          // the page turns its camera on 500 ms after it appears
        await Do("camera 7040000100273");
        Assert.Equal(new[] { "7040000100273" }, scans);
        Assert.Same(menu, Screen.Current);
    }
}
