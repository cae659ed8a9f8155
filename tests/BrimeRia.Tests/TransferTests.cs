/*
 * Runs store transfers, transfer requests and purchase-order receiving against the back-office
 * server, moving the single handheld between shops by rewriting its shop settings and restarting.
 * StoredSettings describe a handheld signed in at Oslo. AtShop changes the shop, OnAnotherHandheld
 * starts from a fresh data directory, and TransfersService points the transfers address at a
 * closed port or back at ServerUrl. Screens are driven by the labels they show, with Row finding
 * generated references. Effects are checked on screen and in the server's stock and order data,
 * read under Dalvilia.Sync. Oslo's figures for location 101 and product 1002 agree across tests:
 * 18 + 3, 25 − 4 and 45 − 24 all give 21.
 */
using Android.App;
using CheckPoint;
using Newtonsoft.Json;

namespace BrimeRia.Tests;

/// <summary>
/// Store transfers, transfer requests and purchase orders in the shops of master user nordlys:
/// Oslo (shop 11, location 101), Bergen (12, 102) and the central warehouse (13, 103). One
/// handheld changes shop by storing another shop and starting again.
/// </summary>
public class TransferTests : AppTest
{
    /// <summary>
    /// Each module is stored as enabled through a single Enabled parameter.
    /// </summary>
    static readonly string[] DalviliaModules = { "Item scan", "Changes", "Raffles", "Ordering", "Transfers", "Inventory count", "Receive purchase orders", "Full count", "Recommended count", "Goods received", "Stock adjustments", "KPI figures", "Markdown" };

    /// <summary>
    /// What signing in as nordlys in Oslo stores (DalviliaLoginPage, ShopLoginPage, UserLoginPage
    /// with Ola's PIN, then LicenseSettings.SetLicenseForDalvilia).
    /// </summary>
    protected override Dictionary<string, string> StoredSettings => new()
    {
        ["BackofficeType"] = "Dalvilia", ["DalviliaServer"] = "Dalvilia", ["ItemSourceType"] = "Dalvilia",
        ["ItemServerAddress"] = "https://pos-etail.dalvilia.com", ["DalviliaLoginType"] = "Masteruser",
        ["LicenseKey"] = "nordlys", ["LicensePassword"] = "Nordlys-2024", ["SubUserName"] = "",
        ["ItemUserName"] = "nordlys", ["ItemPassword"] = "Nordlys-2024", ["LicenseName"] = "nordlys", ["LicenseStatus"] = "OK",
        ["EntityTypes"] = JsonConvert.SerializeObject(Dalvilia.EntityTypes.ToDictionary(t => t.Context + "." + t.Label, t => t.Id)),
        ["Shops"] = JsonConvert.SerializeObject(Dalvilia.Accounts[0].Shops.Select(s => new { s.Id, stock_location_id = s.StockLocationId, s.Name, s.Address, s.Timezone })),
        ["Currency"] = "NOK", ["DefaultPriceRegion"] = "1",
        ["ItemStockLocation"] = "101", ["ItemStoreNumber"] = "11", ["StoreName"] = "Nordlys Oslo Sentrum", ["ShopTimeZone"] = "Europe/Oslo",
        ["DalviliaUserId"] = "302", ["DalviliaUserName"] = "Ola Hansen", ["ShowCostPrice"] = "true",
        ["Modules"] = JsonConvert.SerializeObject(DalviliaModules.Select(m => new { ModuleName = m, ModuleParameters = new[] { new { ParameterName = "Enabled", ParameterValue = "1" } } })),
    };

    /// <summary>Stores the shop that picking shop id at sign-in stores, and starts the app again.</summary>
    async Task AtShop(string id)
    {
        // First throws if the id is not a shop of the first account.
        var shop = Dalvilia.Accounts[0].Shops.First(s => s.Id == id);
        await Ui(() =>
        {
            var settings = new SettingService();
            // Only the store number, stock location and store name change with the shop; every
            // other sign-in setting stays as it is.
            settings.saveSetting("ItemStoreNumber", shop.Id);
            settings.saveSetting("ItemStockLocation", shop.StockLocationId);
            settings.saveSetting("StoreName", shop.Name);
            return 0;
        });
        // Restarting lets the app read the new shop at start, as it would after a real sign-in.
        await Restart();
    }

    /// <summary>A second handheld, signed in to shop id: nothing stored but the sign-in.</summary>
    async Task OnAnotherHandheld(string id)
    {
        var shop = Dalvilia.Accounts[0].Shops.First(s => s.Id == id);
        // A new directory for each call means nothing from the first handheld's data is seen.
        string data = Directory.CreateTempSubdirectory("brimeria-test").FullName;
        // The sign-in settings are copied and then given the server addresses and the chosen shop.
        var settings = new Dictionary<string, string>(StoredSettings)
        {
            ["useTestServerAPI"] = "true", ["TestServerAddress"] = ServerUrl, ["TransfersServerAddress"] = ServerUrl, ["LicenseServerAddress"] = ServerUrl,
            ["ItemStoreNumber"] = shop.Id, ["ItemStockLocation"] = shop.StockLocationId, ["StoreName"] = shop.Name,
        };
        File.WriteAllText(Path.Combine(data, "preferences.json"), JsonConvert.SerializeObject(settings));
        // BRIMERIA_DATA points the app at the new directory, and the caller must put the old value
        // back.
        Environment.SetEnvironmentVariable("BRIMERIA_DATA", data);
        await Restart();
    }

    /// <summary>Menu, Transfers, then the module.</summary>
    static async Task OpenTransfers(string module)
    {
        await Tap("Module name transfers");
        // An empty module name stops at the transfers menu.
        if (module != "") await Tap(module);
    }

    /// <summary>The text of the list row on the screen that contains part.</summary>
    static async Task<string> Row(string part) =>
        (await ScreenText()).Split('\n').Where(l => l.StartsWith("- ")).SelectMany(l => l[2..].Split("  {")[0].Split(" | ")).First(p => p.Contains(part));

    string Stock(string location, string product)
    {
        // Finds the server-side stock record for a location and product; First throws if there is
        // none.
        lock (Dalvilia.Sync)
            return Dalvilia.Accounts[0].Stock.First(s => s.StockLocationId == location && s.ProductId == product).CurrentStock;
    }

    /// <summary>In Oslo: a new store transfer of 3 Kaffe 500 g to Bergen, sent.</summary>
    static async Task SendThreeKaffeToBergen()
    {
        await OpenTransfers("Module name store transfers");
        await Tap("AddCountButton");
        // The destination shop is picked before scanning, and the row label used for sending ends
        // with that shop's name.
        await Tap("SelectedShop");
        await Tap("Nordlys Bergen Outlet");
        await Scan("7040000100273");
        await Type("CountField", "3");
        await Do("back");
        await Tap("Action send Transfer reference1 -> Nordlys Bergen Outlet");
    }

    [Fact]
    public async Task OsloSendsAStoreTransferThatBergenAccepts()
    {
        await SendThreeKaffeToBergen();
        await Tap("LookupTransfersButton");
        Assert.Contains("- Transfer reference1 -> Nordlys Bergen Outlet", await ScreenText());
        await Tap("Transfer reference1 -> Nordlys Bergen Outlet");
        Assert.Contains("- Kaffe 500 g | 3", await ScreenText());

        await AtShop("12");
        await Tap("Module name transfers");
        // The trailing 1 is the number of incoming transfers waiting at Bergen.
        Assert.Contains("- Module name incoming store transfers | Module description incoming store transfers | 1", await ScreenText());
        await Tap("Module name incoming store transfers");
        await Tap("Action accept Transfer reference1 <- Nordlys Oslo Sentrum");

        Assert.Contains("No incoming transfers found", await ScreenText());
        // Three units left location 101 and arrived at location 102.
        Assert.Equal(("18.000", "11.000"), (Stock("101", "1002"), Stock("102", "1002")));
        await AtShop("11");
        await OpenTransfers("Module name store transfers");
        await Tap("LookupTransfersButton");
        // Once accepted, the transfer is also gone from Oslo's outgoing list.
        Assert.Contains("No outgoing transfers found", await ScreenText());
        Assert.Empty(Host.Errors);
    }

    /// <summary>Points the transfers service setting at a closed port (down) or back at the stand-in.</summary>
    async Task TransfersService(bool up) =>
        await Ui(() => { new SettingService().saveSetting("TransfersServerAddress", up ? ServerUrl : "http://127.0.0.1:9"); return 0; });

    [Fact]
    public async Task AnAcceptWhoseStatusUpdateFailsIsKeptAndDoesNotPostTheStockTwice()
    {
        await SendThreeKaffeToBergen();

        await AtShop("12");
        await OpenTransfers("Module name incoming store transfers");
        // The incoming list is opened once while the service is up; the next opening happens with
        // it down.
        await Do("back");
        await TransfersService(false);
        await Tap("Module name incoming store transfers");
        await Tap("Action accept Transfer reference1 <- Nordlys Oslo Sentrum");
        Assert.Contains("[alert] Sending failed title", Host.Dialogs.Last());
        // The failed accept leaves the transfer listed so it can be accepted again.
        Assert.Contains("- Transfer reference1 <- Nordlys Oslo Sentrum", await ScreenText());

        await TransfersService(true);
        await Do("back");
        await Tap("Module name incoming store transfers");
        await Tap("Action accept Transfer reference1 <- Nordlys Oslo Sentrum");
        Assert.Contains("No incoming transfers found", await ScreenText());
        // These are the figures a single accept gives, so the two attempts together moved the
        // three units only once.
        Assert.Equal(("18.000", "11.000"), (Stock("101", "1002"), Stock("102", "1002")));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task OsloRequestsFromTheWarehouseWhichPicksAndClosesIt()
    {
        await OpenTransfers("Module name transfer requests");
        await Tap("Search");
        // TransferBorder opens the choice of the warehouse the request is made to.
        await Tap("TransferBorder");
        await Tap("Nordlys Sentrallager");
        await Tap("Search");
        await Type("SearchField", "Kaffe");
        await Tap("Kaffe 500 g");
        await Do("back");
        // After the search hit is added, its row is opened again to type the amount.
        await Tap("Kaffe 500 g");
        await Type("CountField", "4");
        await Do("back");
        // The request's reference is generated, so Row finds its label by the source warehouse,
        // and the full label is reused in the action names.
        string request = await Row("<- Nordlys Sentrallager");
        await Tap("Action send " + request);
        Assert.Contains("Transfer status sent", await ScreenText());

        await AtShop("13");
        await OpenTransfers("Module name accept transfers");
        string order = await Row("-> Nordlys Oslo Sentrum");
        // Nothing is picked yet out of the four requested.
        Assert.Contains("1 number of products in count 0/4", await ScreenText());
        await Tap(order);
        await Tap("Kaffe 500 g");
        await Tap("+");
        await Do("back");
        Assert.Contains("Transfer status picking", await ScreenText());
        // Tapping the shown status moves the order to the next one.
        await Tap("Transfer status picking");
        Assert.Contains("Transfer status ready for pickup", await ScreenText());
        // Another handheld at the warehouse gets the request at its current status.
        string handheld = Environment.GetEnvironmentVariable("BRIMERIA_DATA")!;
        await OnAnotherHandheld("13");
        await OpenTransfers("Module name accept transfers");
        await Tap(order);
        Assert.Contains("Transfer status ready for pickup", await ScreenText());
        Environment.SetEnvironmentVariable("BRIMERIA_DATA", handheld);
        // Restarting on the restored directory brings back the first handheld at the warehouse.
        await Restart();

        await AtShop("11");
        await Tap("Module name transfers");
        Assert.Contains("- Module name transfer requests | Module description transfer requests | 1", await ScreenText());
        await Tap("Module name transfer requests");
        Assert.Contains(request + " | 1 number of products in count 4 number of items in count | Transfer status ready for pickup", await ScreenText());
        await Tap("Action delete " + request);
        // A request that is ready for pickup can no longer be deleted, and opening it shows it
        // without the search toolbar and refuses edits.
        Assert.Contains("[alert] Transfer request cant delete title", Host.Dialogs.Last());
        await Tap("Action show " + request);
        Assert.DoesNotContain("toolbar: [Search]", await ScreenText());
        await Tap("Kaffe 500 g");
        Assert.Contains("Transfer request edit not allowed", Host.Dialogs.Last());

        await AtShop("13");
        await OpenTransfers("Module name accept transfers");
        await Tap(order);
        await Tap("Transfer status ready for pickup");
        Assert.Contains("[alert] Sending succeeded title", Host.Dialogs.Last());
        // Closing the order posts the stock, moving four units from 103 to 101: 116 + 4 and 25 − 4
        // are the figures before.
        Assert.Equal(("116.000", "25.000"), (Stock("103", "1002"), Stock("101", "1002")));
        await AtShop("11");
        await OpenTransfers("Module name transfer requests");
        Assert.Contains("No transfer requests found", await ScreenText());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task WithTheServersDownTheTransfersOpenAndASentRequestIsNotDeleted()
    {
        // With the test server address on a closed port, the transfers menu must still open
        // without recording errors.
        await Ui(() => { new SettingService().saveSetting("TestServerAddress", "http://127.0.0.1:9"); return 0; });
        await Tap("Module name transfers");
        Assert.Contains("- Module name transfer requests", await ScreenText());
        Assert.Empty(Host.Errors);
        await Ui(() => { new SettingService().saveSetting("TestServerAddress", ServerUrl); return 0; });

        await Tap("Module name transfer requests");
        await Tap("Search");
        await Tap("TransferBorder");
        await Tap("Nordlys Sentrallager");
        await Do("back");
        string request = await Row("<- Nordlys Sentrallager");
        await Tap("Action send " + request);
        // The connection drops while the list is open.
        await TransfersService(false);
        var page = await WaitFor<RequestTransfersPage>();
        // The page keeps its client in the private field mTransfersClient; placing a new
        // StoreTransfersClient there makes the delete go out after the address change.
        await Ui(() => { typeof(RequestTransfersPage).GetField("mTransfersClient", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.SetValue(page, new Utilities.StoreTransfersClient()); return 0; });
        await Tap("Action delete " + request);
        // The failed delete raises an alert and leaves the request listed.
        Assert.Contains("[alert] An error occured", Host.Dialogs.Last());
        Assert.Contains(request, await ScreenText());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task AnEmptyRequestIsClosedWithoutAStockPost()
    {
        await OpenTransfers("Module name transfer requests");
        await Tap("Search");
        await Tap("TransferBorder");
        await Tap("Nordlys Sentrallager");
        await Do("back");
        await Tap("Action send " + await Row("<- Nordlys Sentrallager"));

        await AtShop("13");
        await OpenTransfers("Module name accept transfers");
        await Tap(await Row("-> Nordlys Oslo Sentrum"));
        // The empty request steps through each status in turn, and the last step closes it.
        foreach (string status in new[] { "new request", "picking", "ready for pickup" })
            await Tap("Transfer status " + status);
        Assert.Contains("[alert] Sending succeeded title", Host.Dialogs.Last());
        Assert.Contains("No transfer orders found", await ScreenText());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task ARequestTakesScannedItemsAndNeedsAWarehouse()
    {
        await OpenTransfers("Module name transfer requests");
        await Tap("Search");
        await Scan("7040000100273");
        await Scan("7040000100341");   // on Kaffe's row page: Termokopp gets its own
        await Type("CountField", "2");
        Assert.Contains("- Kaffe 500 g | 1", await ScreenText());
        Assert.Contains("- Termokopp | 2", await ScreenText());
        await Do("back");
        // A request with no warehouse shows "??" as its source, and sending it is refused.
        await Tap("Action send " + await Row("<- ??"));
        Assert.Contains("[alert] Transfer request cant be sent title", Host.Dialogs.Last());

        await Tap(await Row("<- ??"));
        await Tap("TransferBorder");
        await Tap("Nordlys Sentrallager");
        await Do("back");
        await Tap("Search");   // a new request asks the warehouse chosen last
        Assert.Contains("Nordlys Sentrallager", await ScreenText());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task APurchaseOrdersLinesAreReceivedAndTheOrderIsClosed()
    {
        await Tap("Module name receive purchase orders");
        await Tap("Kaffe uke 24");
        Assert.Contains("Cost price in order: 60.00", await ScreenText());
        await Tap("Kaffe 500 g");
        await Tap("+");
        await Do("back");
        await Tap("Smågodt løsvekt");
        await Type("CountField", "5");
        // Plus completes Kaffe to its ordered 24, and typing 5 fills Smågodt.
        Assert.Contains("- Kaffe 500 g | 24/24", await ScreenText());
        Assert.Contains("- Smågodt løsvekt | 5/5", await ScreenText());
        await Do("back");
        await Tap("Action accept Kaffe uke 24");

        // Accepting first asks for confirmation, which is the second-to-last dialog, before the
        // final one.
        Assert.Contains("Update the inventory with Kaffe uke 24", Host.Dialogs[^2]);
        Assert.DoesNotContain("Kaffe uke 24", await ScreenText());
        lock (Dalvilia.Sync)
            Assert.Equal("3", Dalvilia.Accounts[0].PurchaseOrders.First(o => o.Id == "8201").Status);
        // The 24 units received, added to Oslo's 21, give 45.
        Assert.Equal("45.000", Stock("101", "1002"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task AScanOpensItsOrderLineAndReceiveAllFillsEveryLine()
    {
        await Tap("Module name receive purchase orders");
        await Tap("Ullvarer høst");
        await Scan("7040000100341");
        // An item that is not on the order raises an alert and opens nothing.
        Assert.Contains("[alert] Item not found in purchase order", Host.Dialogs.Last());
        await Scan("7040000100655");
        // An item that is on the order opens its line with 0 of 10 received.
        Assert.Contains("CountField: 0/10_", await ScreenText());
        await Do("back");

        await Tap("Receive menu action");
        // Receive all sets every line to its ordered amount, 23 of 23 units, and the order list
        // shows the same total.
        Assert.Contains("Units in count\n23/23", await ScreenText());
        await Do("back");
        Assert.Contains("Ullvarer høst | 4 number of products in count 23/23", await ScreenText());
        Assert.Empty(Host.Errors);
    }
}
