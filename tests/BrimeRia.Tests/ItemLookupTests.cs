/*
 * Runs the menu's item lookup, "Changes" and camera pages in a signed-in Dalvilia shop, and the
 * item pages of a SmartStore store. Scans come in through the test host as wedge scans, typed
 * entries or camera codes; tests then wait for the page the app pushes and read its text once it
 * has settled. The Changes test stands up a local TCP listener as the network printer and reads
 * the label the app sends. The SmartStore tests store the server settings themselves before
 * opening a page, because no licence validation stores them.
 */
using Android.App;
using System.Net;
using System.Net.Sockets;
using BrimeRia.Example;
using CheckPoint;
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
    /// <summary>
    /// Every Dalvilia test here starts signed in to Oslo Sentrum with the menu's modules.
    /// </summary>
    protected override Dictionary<string, string> StoredSettings => DalviliaSignIn();

    async Task<ItemSearchPage> OpenItemScan()
    {
        // Opened from the menu, as a user would.
        await Tap("Module name item scan");
        return await WaitFor<ItemSearchPage>();
    }

    /// <summary>The screen once it shows the text (the page's lookups are done).</summary>
    static async Task<string> ShownWith(string text)
    {
        // Polls up to 150 times at 100 ms, about 15 seconds, then lets the screen settle so later
        // lookups have filled in; the Assert fails with the last screen text if the text never
        // came.
        for (int i = 0; i < 150 && !(await ScreenText()).Contains(text); i++) await Task.Delay(100);
        await Screen.Settle();
        string screen = await ScreenText();
        Assert.Contains(text, screen);
        return screen;
    }

    [Fact]
    public async Task ScanOpensTheItemWithItsPriceAndStock()
    {
        await OpenItemScan();
        await Scan("7040000100273");
        string screen = await ShownWith("Kaffe 500 g");
        Assert.Contains("129 NOK/pc", screen);
        Assert.Contains("21 (B2)", screen);
        // The page's item model also holds the stock as text.
        Assert.Equal("21", (await WaitFor<ItemViewPage>()).mItem.item.AvailableStock);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task PriceCodeShowsThePriceFromTheCode()
    {
        // Seeds the weighed item Fenalar into the first account, the one the shop is signed in to,
        // at 399 per kg.
        lock (Dalvilia.Sync) Dalvilia.Accounts[0].Products.Add(new BackOffice.DvProduct { Id = "1099", Name = "Fenalar", Sku = "20123456",
            ProductData = { new BackOffice.DvProductData { Id = "3099", TypeId = "523", RetailPrice = "39900", PriceRegionId = "1", UnitId = "kg" } } });
        await OpenItemScan();
        await Type("BarcodeEntry", "2112345601250");   // item 20123456, 01250 x 0.1
        var page = await WaitFor<ItemViewPage>();
        // The page keeps the item's own Sku as Barcode and the full scanned code as PriceCode.
        Assert.Equal(("20123456", "2112345601250"), (page.Barcode, page.PriceCode));
        string screen = await ShownWith("Fenalar");
        Assert.Contains("125 NOK", screen);
        Assert.Contains("399 NOK/kg", screen);          // the item's own price beside it
    }

    [Fact]
    public async Task ScanOfAnotherItemOnTheItemPageOpensThatItem()
    {
        await OpenItemScan();
        await Scan("7040000100273");
        await ShownWith("Kaffe 500 g");
        // A scan on an item page opens the scanned item.
        await Scan("7040000100341");
        await ShownWith("Termokopp");
        // The code's second dot-separated part is Kaffe's barcode, so Kaffe opens again.
        await Scan("969.7040000100273.1.5000");     // a markdown label's QR code
        await ShownWith("Kaffe 500 g");
        await Do("back");
        // One Back reaches the search page, so the item pages opened by scans do not pile up on
        // the stack.
        Assert.IsType<ItemSearchPage>(Screen.Current);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task UnknownBarcodeSaysSoAndGoesBack()
    {
        await OpenItemScan();
        await Scan("7049999999999");
        // Waits for the alert before checking that the app is back on the search page.
        await Host.WaitUntil(() => Host.Dialogs.Any(d => d.Contains("Unknown barcode")));
        await Screen.Settle();
        Assert.IsType<ItemSearchPage>(Screen.Current);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task ChangesListsTheItemsChangedSinceTheChosenTimeAndPrintsTheirLabels()
    {
        // Port 0 lets the system pick a free port, which is then saved as the network printer's
        // port.
        var printer = new TcpListener(IPAddress.Loopback, 0);
        printer.Start();
        await Ui(() => { var s = new SettingService(); s.saveSetting("SelectedPrinterType", "Network"); s.saveSetting("PrinterAddress", "127.0.0.1"); s.saveSetting("PrinterPort", ((IPEndPoint)printer.LocalEndpoint).Port.ToString()); return 0; });
        await Tap("Module name changes");
        await WaitFor<ChangesPage>();
        // From three days ago at midnight, so an item changed four days ago is left out.
        await Type("FromDate", DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd"));
        await Type("FromTime", "00:00");
        await Tap("Changes get changes");
        string screen = await ShownWith("Termokopp");
        Assert.DoesNotContain("Lue", screen);                      // changed four days ago
        Assert.Contains("Changes deleted products found: 1", screen);
        Assert.Contains("Changes total changed: 2", screen);
        // Without the stock checkbox no stock was fetched, so there is nothing to print with
        // stock.
        await Tap("Changes print with stock");                     // the stock was not fetched
        Assert.Contains(Host.Dialogs, d => d.Contains("Changes no labels to print title"));

        await Tap("StockCheckBox");
        await Tap("Changes get changes");
        Assert.Contains("7040000100341 (12)", await ShownWith("Termokopp"));   // stock at location 101
        await Tap("Changes print with stock");
        // Both waits are capped at 10 seconds; ReadToEndAsync returns only once the app closes the
        // connection.
        using var connection = await printer.AcceptTcpClientAsync().WaitAsync(TimeSpan.FromSeconds(10));
        string label = await new StreamReader(connection.GetStream()).ReadToEndAsync().WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Contains("Termokopp", label);
        // ^PQ is the ZPL print quantity: 12 labels, one per unit in stock.
        Assert.Contains("^PQ12", label);
        printer.Stop();
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task CameraCodeInTheScannerPopUpReachesThePage()
    {
        var search = await OpenItemScan();
        await Tap("Scan");
        Assert.IsType<ScannerPopUp>(Popup.Current);
        // "00012" is refused, so the popup stays open.
        await Do("camera 00012");      // too few digits besides zeros: the popup stays open
        Assert.NotNull(Popup.Current);
        await Tap("Cancel");       // closes with no code: nothing opens
        Assert.Null(Popup.Current);
        // Cancel returns no code and leaves the search page on screen.
        Assert.Same(search, Screen.Current);

        await Tap("Scan");
        await Do("camera 7040000100273");
        Assert.Null(Popup.Current);
        // A valid camera code closes the popup and opens the item page with that barcode.
        Assert.Equal("7040000100273", (await WaitFor<ItemViewPage>()).Barcode);
    }

    [Fact]
    public async Task ScannerPageSendsTheCameraCodeAndCloses()
    {
        var scans = new List<string>();
        // The scans list itself is the recipient, so it stays alive as long as the test holds it.
        WeakReferenceMessenger.Default.Register<ZXingBarcodeScannedMessage>(scans, (r, m) => scans.Add(m.Value));
        var menu = Screen.Current;
        await Open(new ScannerPage());
        await Task.Delay(600);          // the page turns its camera on 500 ms after it appears
        await Do("camera 7040000100273");
        Assert.Equal(new[] { "7040000100273" }, scans);
        // After one code the page closes, leaving the page that was showing before it.
        Assert.Same(menu, Screen.Current);
    }
}

/// <summary>
/// The item pages on a SmartStore store (store 1 of company 10, user ola) behind the licence.
/// </summary>
public class ItemLookupSmartStoreTests : AppTest
{
    /// <summary>
    /// The start's refused licence takes the server settings away; a validated licence would have
    /// stored them again, so the test does.
    /// </summary>
    Task BehindTheLicence() => Ui(() =>
    {
        // Stores a SmartStore back office, item source, this test server's URL, store 1, user ola
        // of company 10, and the router credentials.
        var settings = new SettingService();
        foreach (var (key, value) in new[] { ("BackofficeType", "SmartStore"), ("ItemSourceType", "SmartStore"), ("ItemServerAddress", ServerUrl), ("ItemStoreNumber", "1"),
            ("ItemUserName", "ola"), ("ItemPassword", "ola123"), ("ItemCompany", "10"), ("UserNameForRouter", "router"), ("PasswordForRouter", "routerpw") })
            settings.saveSetting(key, value);
        return 0;
    });

    [Fact]
    public async Task ABarcodeOfTwoItemsAsksWhichOne()
    {
        await BehindTheLicence();
        await Open(new ItemSearchPage());
        // Answers the choice dialog with its second entry, item 1007.
        Host.Answers.Enqueue("2");
        await Scan("7041234100992");
        var page = await WaitFor<ItemViewPage>();
        await Screen.Settle();
        // The dialog lists both items sharing the barcode by item number and name.
        Assert.Contains(Host.Dialogs, d => d.Contains("(1006) T-skjorte hvit") && d.Contains("(1007) T-skjorte hvit"));
        Assert.Equal("1007", page.mItem.item.ItemNumber);
        await Tap("OtherStockButton");                  // back from it, the choice stands
        await WaitFor<StockLevelsPage>();
        await Do("back");
        // Still one choice dialog after returning from the stock page, so the page does not ask
        // again and keeps 1007.
        Assert.Single(Host.Dialogs, d => d.Contains("(1006) T-skjorte hvit"));
        Assert.Equal("1007", page.mItem.item.ItemNumber);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task AnotherBarcodeScannedOnAddItemPageIsCopiedAndOpened()
    {
        await BehindTheLicence();
        await Open(new AddItemMainPage());
        await Scan("7041234200012");
        await WaitFor<AddItemPage>();
        // A second barcode scanned on AddItemPage replaces the page's barcode, and that item is
        // then shown.
        await Scan("7041234200029");
        await Host.WaitUntil(() => Screen.Current is AddItemPage page && page.Barcode == "7041234200029");
        await Screen.Settle();
        Assert.Contains("Sparkel 250 ml", await ScreenText());
        Assert.Empty(Host.Errors);
    }
}
