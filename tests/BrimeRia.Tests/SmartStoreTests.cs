/*
 * Exercises the app against the back-office server at ServerUrl, using a licence whose settings
 * the tests write themselves. Licence builds the stored settings from one set of server parameters
 * and copies them both into the module list JSON and into the flat item settings. The start-up
 * check removes those server settings, so BehindTheLicence writes them again; every test except
 * the first calls it before opening a page. Pages are driven through the shared AppTest helpers.
 * Results are checked on screen and also by querying the server's REST endpoint directly through
 * SmartStore, and Host.Errors must be empty at the end.
 */
using Android.App;
using CheckPoint;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Utilities;

namespace BrimeRia.Tests;

/// <summary>
/// The SmartStore back office (store 1 "Sentrum" of company 10, user ola) behind the licence.
/// </summary>
public class SmartStoreTests : AppTest
{
    /// <summary>
    /// What LicenseSettings.saveLicenseParameters stores for a validated SmartStore licence whose
    /// "SmartStore server parameters" module points at the stand-in.
    /// </summary>
    Dictionary<string, string> Licence(params (string Name, string Value)[] changed)
    {
        // These defaults match the credentials that SmartStore sends in its query string, so the
        // app and the direct queries see the same store.
        var parameters = new Dictionary<string, string>
        {
            ["ServerAddress"] = ServerUrl, ["Storenumber"] = "1", ["Username"] = "ola", ["Password"] = "ola123", ["Company"] = "10",
            ["RouterUser"] = "router", ["RouterPassword"] = "routerpw", ["IsLocallyInstalled"] = "0", ["HideMinMaxButton"] = "0",
        };
        // An override replaces or adds a parameter by name, and every other parameter keeps its
        // default; for example, ("Password", "wrong") changes only the password, both in the
        // module JSON and in ItemPassword.
        foreach (var (name, value) in changed) parameters[name] = value;
        // The three plain modules carry empty parameter lists; only the server-parameters module
        // added next holds values.
        var modules = new[] { "Item scan", "Add items", "Customer orders" }.Select(m => new ModuleConfiguration { ModuleName = m, ModuleParameters = new() }).ToList();
        modules.Add(new ModuleConfiguration { ModuleName = "SmartStore server parameters", ModuleParameters = parameters.Select(p => new ModuleParameter { ParameterName = p.Key, ParameterValue = p.Value }).ToList() });
        // The flat item, router and flag settings are read from the same dictionary as the module
        // JSON, so an override reaches both places and the two cannot disagree.
        return new()
        {
            ["BackofficeType"] = "SmartStore", ["ItemSourceType"] = "SmartStore", ["LicenseKey"] = "SS-1001", ["LicensePassword"] = "pw",
            ["LicenseName"] = "Sentrum", ["LicenseStatus"] = "OK", ["Shops"] = "[]", ["Modules"] = JsonConvert.SerializeObject(modules),
            ["ItemServerAddress"] = parameters["ServerAddress"], ["ItemStoreNumber"] = parameters["Storenumber"],
            ["ItemUserName"] = parameters["Username"], ["ItemPassword"] = parameters["Password"], ["ItemCompany"] = parameters["Company"],
            ["UserNameForRouter"] = parameters["RouterUser"], ["PasswordForRouter"] = parameters["RouterPassword"],
            ["SmartStoreIsLocallyInstalled"] = parameters["IsLocallyInstalled"], ["HideMinMaxButton"] = parameters["HideMinMaxButton"],
        };
    }

    /// <summary>
    /// Without overrides these are the settings the app finds when it starts.
    /// </summary>
    protected override Dictionary<string, string> StoredSettings => Licence();

    /// <summary>
    /// Every start re-validates a SmartStore licence; the stand-in refuses it and
    /// LicenseSettings.removeParameters removes the server settings. A validated licence would
    /// have stored them again, so the test does.
    /// </summary>
    async Task BehindTheLicence(params (string, string)[] changed)
    {
        // Each call writes the whole licence again from the defaults plus its own overrides, so
        // overrides from an earlier call do not carry over.
        var settings = new SettingService();
        // The saves run inside Ui; the lambda returns 0 only because Ui takes a function with a
        // result.
        await Ui(() => { foreach (var s in Licence(changed)) settings.saveSetting(s.Key, s.Value); return 0; });
    }

    /// <summary>
    /// The store's state as the service tells it (the local path, as user ola).
    /// </summary>
    async Task<JToken> SmartStore(string progAndParameters)
    {
        // A new client is made for each query; GetStringAsync throws on a non-success status, so a
        // refused query fails the test instead of returning an error body.
        using var http = new HttpClient();
        return JToken.Parse(await http.GetStringAsync(ServerUrl + "/Run/RESTAPI?uid=ola&pwd=ola123&company=10&store=1&prog=" + progAndParameters));
    }

    /// <summary>
    /// This test does not call BehindTheLicence, so it sees what the start-up check leaves: an
    /// alert about the missing licence and no item server address.
    /// </summary>
    [Fact]
    public async Task TheRefusedLicenceAtTheStartTakesTheServerSettingsAway()
    {
        Assert.Contains(Host.Dialogs, d => d.Contains("No license loaded"));
        Assert.Null(await Ui(() => new SettingService().getSetting("ItemServerAddress", null)));
    }

    [Fact]
    public async Task AScannedBarcodeShowsItsItemAndExtraInfo()
    {
        await BehindTheLicence();
        await Open(new ItemViewPage { Barcode = "7041234100015" });

        string screen = await ScreenText();
        Assert.Contains("Kaffe filtermalt 500 g", screen);
        Assert.Contains("59,90 /STK", screen);               // the running campaign's price
        Assert.Contains("Ukekampanje", screen);
        // The 24 here is the same figure StockLevelsPage lists for Sentrum in another test.
        Assert.Contains("24 (A-03-02)", screen);
        // Extra info is shown in a separate view, with its rows rendered as "name | value".
        await Tap("ExtraInfoButton");
        Assert.Contains("Opprinnelsesland | Brasil", await ScreenText());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task AnUnknownBarcodeIsNotFoundAndAnUnreachableServerAnError()
    {
        await BehindTheLicence();
        await Open(new MarkdownPage());
        // The first item has a second text line on the markdown page; scanning an item without one
        // must clear that line, not leave the old one showing.
        await Scan("7041234100046");
        Assert.Contains("Glassfiberskaft", await ScreenText());
        await Scan("7041234100039");                        // Cola has no second line
        Assert.DoesNotContain("Glassfiberskaft", await ScreenText());
        await Scan("7049999999999");
        // An unknown barcode only raises an alert, and the next line checks that the page stays
        // open.
        Assert.Contains("[alert] Unknown barcode", Host.Dialogs.Last());
        Assert.IsType<MarkdownPage>(await Ui(() => Example.Screen.Current));

        // With the server address on a closed local port, every item request fails to connect.
        await BehindTheLicence(("ServerAddress", "http://127.0.0.1:9"));
        await Open(new ItemViewPage { Barcode = "7041234100015" });
        Assert.Contains(Host.Dialogs, d => d.Contains("[alert] An error occured"));
        // Clearing the dialogs first makes the Single check below count only what opening
        // AddItemPage raised.
        Host.ClearDialogs();
        await Open(new AddItemPage(null!) { Barcode = "7041234200012" });   // one alert, one step back
        Assert.Single(Host.Dialogs);
        // Stepping back from the failed page lands on the markdown page opened in the first half
        // of the test.
        Assert.IsType<MarkdownPage>(await Ui(() => Example.Screen.Current));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task AMarkdownIsReckonedFromTheCommaPriceAndAnAmountIsHeldAtIt()
    {
        await BehindTheLicence();
        // The currency setting gives the unit shown in the resulting-price text checked below.
        await Ui(() => { new SettingService().saveSetting("Currency", "NOK"); return 0; });
        await Open(new MarkdownPage());
        await Scan("7041234100015");                        // 59,90 in the running campaign
        await Type("DiscountValue", "25");
        // 25 percent of 59.90 is 14.975, which leaves 44.925; it is shown as 44,93 or 44.93,
        // depending on the decimal separator.
        Assert.Matches("44[.,]93", await ScreenText());
        await Type("TypePicker", "Markdown markdown value amount");
        // An amount of 200 is more than the 59,90 price, so the field is held at 59,90 and the
        // resulting price drops to 0.
        await Type("DiscountValue", "200");
        Assert.Contains("DiscountValue: 59,90", await ScreenText());
        Assert.Contains("resulting price\n0 NOK", await ScreenText());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task AnItemCopiedFromTheMasterGetsANewPriceAndLabels()
    {
        await BehindTheLicence();
        await Open(new AddItemMainPage());
        await Scan("7041234200012");
        await WaitFor<AddItemPage>();
        Assert.Contains("Malingspensel 50 mm", await ScreenText());

        // Host.Answers queues the reply to the price prompt that the next tap opens.
        Host.Answers.Enqueue("65,50");
        await Tap("UpdatePriceButton");
        Assert.Contains("65,50", await ScreenText());
        // The price is read back from the server, not the screen, which shows that the update
        // reached the back office.
        Assert.Equal("65,50", (string)(await SmartStore("VARE-INFO&para1=7041234200012"))["Varer"]![0]!["Price"]!);
        Host.Answers.Enqueue("12,5");                       // one decimal: 12,50, not 1,25
        await Tap("UpdatePriceButton");
        Assert.Equal("12,50", (string)(await SmartStore("VARE-INFO&para1=7041234200012"))["Varer"]![0]!["Price"]!);

        // The picker is set by its visible entry, but the label order below records the format
        // under the server's code.
        await Type("LabelFormatPicker", "Hyllekant stor (Zebra ZD420)");
        await Type("NumberOfLabels", "3");
        await Tap("PrintLabelsButton");
        Assert.Contains(Host.Dialogs, d => d.Contains("Label job ordered title"));
        // Single fails unless exactly one label order exists, so the tap ordered one job for all
        // three labels.
        var order = (await SmartStore("ETIKETT-ORDRE-LISTE")).Single();
        // The order row holds the signed-in user, the item's article id, the format code and the
        // count typed above.
        Assert.Equal(("ola", "2001", "HK02", "3"), ((string)order["Bruker"]!, (string)order["ArticleId"]!, (string)order["Format"]!, (string)order["Antall"]!));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task MinMaxStockPageStoresNewValues()
    {
        await BehindTheLicence();
        await Open(new ItemViewPage { Barcode = "7041234100015" });
        await Tap("MinMaxStockButton");
        // WaitFor holds until MinMaxStockPage is the current page, so the fields below are typed
        // into it.
        await WaitFor<MinMaxStockPage>();
        await Type("MinStock", "12");
        await Type("MaxStock", "50");
        await Tap("UpdateButton");

        Assert.Contains("Values updated successfully", await ScreenText());
        // The server keeps the new minimum and maximum in BesPunkt and BesMax.
        var item = (await SmartStore("VARE-INFO&para1=7041234100015"))["Varer"]![0]!;
        Assert.Equal(("12", "50"), ((string)item["BesPunkt"]!, (string)item["BesMax"]!));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task StockLevelsPageListsTheStockOfEveryShop()
    {
        await BehindTheLicence();
        await Open(new ItemViewPage { Barcode = "7041234100015" });
        await Tap("OtherStockButton");
        await WaitFor<StockLevelsPage>();

        string screen = await ScreenText();
        // ReplaceLineEndings lets this multi-line check pass whatever line endings the screen text
        // uses.
        Assert.Contains("- Sentrum | 24\n- Storsenteret | 8\n- Sentrallager | 240", screen.ReplaceLineEndings("\n"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task SellersAndTheCustomersProjectsAreListedAndChosen()
    {
        await BehindTheLicence();
        // The same ItemCount instance goes to both lookup pages, so the choices made on each land
        // on it and can be checked together at the end.
        var order = new ItemCount { customerNumber = "10001" };
        await Open(new SellerLookupPage { mCount = order });
        Assert.Contains("- Per Olsen | 11\n- Lise Berg | 12", (await ScreenText()).ReplaceLineEndings("\n"));
        // Tapping a seller's row fills sellerNumber and sellerName on the shared count.
        await Tap("Lise Berg");

        await Open(new ProjectLookupPage { mCount = order });
        Assert.Contains("- Nybygg Løren | P-100\n- Rehab Tøyen skole | P-101", (await ScreenText()).ReplaceLineEndings("\n"));
        await Tap("Rehab Tøyen skole");

        Assert.Equal(("12", "Lise Berg", "P-101"), (order.sellerNumber, order.sellerName, order.projectNumber));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task TheLocalPathNeedsNoRouterWhileTheServiceRefusesAWrongOne()
    {
        // This licence is locally installed and has empty router credentials, and the item still
        // loads.
        await BehindTheLicence(("IsLocallyInstalled", "1"), ("RouterUser", ""), ("RouterPassword", ""));
        await Open(new ItemViewPage { Barcode = "7041234100015" });
        Assert.Contains("Kaffe filtermalt 500 g", await ScreenText());
        await Do("back");

        // IsLocallyInstalled is back at "0" because each call starts from the defaults, so this
        // request goes through the router with a wrong router password.
        await BehindTheLicence(("RouterPassword", "wrong"));
        await Open(new ItemViewPage { Barcode = "7041234100015" });
        // The router credentials are correct again, but the store password is wrong; the service
        // answers with its own message.
        await BehindTheLicence(("Password", "wrong"));
        await Open(new ItemViewPage { Barcode = "7041234100015" });

        // Each failure is reported as the server's message followed by the barcode.
        Assert.Contains(Host.Dialogs, d => d.Contains("Unauthorized: 7041234100015"));
        Assert.Contains(Host.Dialogs, d => d.Contains("Feil brukernavn eller passord: 7041234100015"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task ASentCountSetsTheStockAndARefusedOneShowsWhy()
    {
        await BehindTheLicence();
        // Builds one count row from a barcode and a counted quantity.
        var row = (string barcode, int counted) => new ItemCountRow { item = new CheckPointItem { item = new CheckPointJsonItem { Barcode = barcode } }, itemCount = counted };
        await Ui(() =>
        {
            // Both counts are stored before CountsPage opens, so the page lists them from the
            // store.
            var store = new ItemCountStore(CountMode.InventoryCount);
            store.addCount(new ItemCount { guid = "g-a", reference = "Hylle A", countMode = CountMode.InventoryCount, items = { row("7041234100015", 20) } });
            store.addCount(new ItemCount { guid = "g-b", reference = "Hylle B", countMode = CountMode.InventoryCount, items = { row("7041234100084", 5) } });
            return 0;
        });
        await Open(new CountsPage { mCountMode = CountMode.InventoryCount });
        await Tap("Action send Hylle A");
        await Tap("Action send Hylle B");

        // The accepted count sets available stock to the counted 20, which the server writes with
        // three decimals.
        Assert.Equal("20.000", (string)(await SmartStore("VARE-INFO&para1=7041234100015"))["Varer"]![0]!["AvailableStock"]!);
        // The second count's item is unknown in store 1, so the server refuses that count and
        // gives the reason.
        Assert.Contains(Host.Dialogs, d => d.Contains("Sending failed message: Ukjente varer i butikk 1: 7041234100084"));
        // A count that was sent leaves the list, while a refused one stays for another try.
        Assert.DoesNotContain("Hylle A", await ScreenText());
        Assert.Contains("Hylle B", await ScreenText());
        Assert.Empty(Host.Errors);
    }
}
