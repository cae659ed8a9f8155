using Android.App;
using BrimeRia.Example;
using CheckPoint;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Utilities;

namespace BrimeRia.Tests;

/// <summary>
/// Count documents of every mode, from the Menu tab through CountsPage, CountPage and
/// CountRowPage to the back office, and the archive.
/// </summary>
public abstract class CountTestBase : AppTest
{
    /// <summary>
    /// Builds the same JSON shape as the Modules entry in DalviliaSignIn, with each name enabled by
    /// the parameter Enabled = 1; for example, Modules("Return") gives a one-entry array. Stored
    /// under "Modules", it decides which rows the Menu tab lists.
    /// </summary>
    protected static string Modules(params string[] names) => JsonConvert.SerializeObject(names.Select(n => new { ModuleName = n, ModuleParameters = new[] { new { ParameterName = "Enabled", ParameterValue = "1" } } }));

    /// <summary>Opens a menu module and starts a new document in it.</summary>
    protected static async Task<CountPage> NewDocument(string module)
    {
        // The module row is tapped by its shown text, and the wait holds for up to 15 seconds
        // until CountsPage is in front, so the add tap cannot land on the menu.
        await Tap(module);
        await WaitFor<CountsPage>();
        await Tap("AddCountButton");
        // Returns the editor of the new, empty document; later sends address it by its label, and
        // the first document in a module is named reference1.
        return await WaitFor<CountPage>();
    }

    /// <summary>Scans an item into the open document and sets its count in CountRowPage.</summary>
    protected static async Task ScanAndCount(string barcode, string count)
    {
        // Scanning on CountPage opens CountRowPage for the item, and typing into CountField stores
        // the count and returns to CountPage, which the last wait confirms. CountPage must already
        // be in front.
        await Scan(barcode);
        await WaitFor<CountRowPage>();
        await Type("CountField", count);
        await WaitFor<CountPage>();
    }

    /// <summary>
    /// The most recent dialog, because Host.Dialogs is indexed from its end; it throws when no
    /// dialog has been shown.
    /// </summary>
    protected static string LastDialog => Host.Dialogs[^1];
}

public class DalviliaCountTests : CountTestBase
{
    /// <summary>
    /// The app starts as if sign-in had already run, so the menu lists every name in
    /// DalviliaModules.
    /// </summary>
    protected override Dictionary<string, string> StoredSettings => DalviliaSignIn();

    string Stock(string product) => Dalvilia.FindAccount("nordlys")!.Stock.First(s => s.StockLocationId == "101" && s.ProductId == product).CurrentStock;

    [Fact]
    public async Task InventoryCountByScanChangesTheServersStockAndIsRemoved()
    {
        await NewDocument("Module name inventory count");
        await ScanAndCount("7040000100273", "6");
        // The count field then shows the typed 6 plus the rescan, which gives 7, and the row page
        // warns that the item was already scanned.
        await Scan("7040000100273");                   // the same item again adds one
        Assert.Contains("CountField: 7_", await ScreenText());
        Assert.Contains("Item has been scanned before", await ScreenText());
        await Scan("7040000100341");                   // another item, scanned on the row page
        await Type("CountField", "12");
        // Rows on CountPage render as name | count | barcode.
        Assert.Contains("Kaffe 500 g | 7 | 7040000100273", await ScreenText());
        Assert.Contains("Termokopp | 12", await ScreenText());

        // Back leaves the document for the list, where its send action is tapped by the label
        // "Action send" plus the document name.
        await Do("back");
        await Tap("Action send Inventory count reference1");

        Assert.Equal("7.000", Stock("1002"));
        Assert.Contains("No counts started", await ScreenText());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task FullCountShowsTheServersOpenCountsAndCompletesOne()
    {
        await Tap("Module name full count");
        await WaitFor<CountsPage>();
        // Only open count 8101 is listed and 8102 is not, with its product count beside the
        // reference.
        Assert.Contains("reference8101 | 3 number of products", await ScreenText());
        Assert.DoesNotContain("8102", await ScreenText());

        await Tap("Inventory count reference8101");
        await WaitFor<CountPage>();
        // Tapping a row by item name opens its CountRowPage.
        await Tap("Kaffe 500 g");
        await WaitFor<CountRowPage>();
        await Type("CountField", "20");
        await Do("back");
        await Tap("Action send Inventory count reference8101");

        Assert.Equal("20.000", Stock("1002"));
        Assert.Equal("completed", Dalvilia.FindAccount("nordlys")!.OpenCounts.First(c => c.Id == "8101").Status);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task RecommendedCountListsTheServersRecommendationsAndSendsACountedOne()
    {
        await Tap("Module name supported count");
        // This module opens RecommendedCountPage directly, without a document list.
        await WaitFor<RecommendedCountPage>();
        Assert.Contains("- Kaffe 500 g | 21 | 7040000100273", await ScreenText());

        await Tap("Kaffe 500 g");
        await WaitFor<CountRowPage>();
        Assert.Contains("In stock\n21", await ScreenText());
        await Type("CountField", "19");

        Assert.Equal("19.000", Stock("1002"));
        Assert.Contains("Recommended counted items\n1", await ScreenText());

        await Scan("7040000100341");
        await Scan("7040000100341");                   // the same item again adds one
        await Do("back");
        // The item scanned twice reaches the stock only after back, as 2.000, and the page's
        // counter of counted items rises from 1 to 2.
        Assert.Equal("2.000", Stock("1003"));
        Assert.Contains("Recommended counted items\n2", await ScreenText());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task OrderingRefusesAnItemExpiredForOrdering()
    {
        await NewDocument("Module name ordering");
        await Scan("7040000100655");
        // A refused item leaves only a dialog, and the store keeps no row for it in any ordering
        // document.
        Assert.Contains("Expired product title", LastDialog);
        Assert.Empty(await Ui(() => new ItemCountStore(CountMode.Ordering).getCounts().SelectMany(c => c.items).ToList()));
        // A valid item still opens its row page afterwards, so the refusal does not block later
        // scans.
        await Scan("7040000100273");
        await WaitFor<CountRowPage>();
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task StockAdjustmentTakesTheReasonCodesSign()
    {
        await NewDocument("Module name stock adjustments");
        await Scan("7040000100341");
        await WaitFor<CountRowPage>();
        // Stock starts at 12 and the adjustment count is a plain 2; the chosen reason code gives
        // it a negative sign, so the send leaves 12 − 2 = 10.
        Assert.Contains("In stock\n12", await ScreenText());
        await Type("ReasonCode", "Skadet vare");
        await Type("CountField", "2");
        await Do("back");
        await Tap("Action send Adjustment reference1");

        Assert.Equal("10.000", Stock("1003"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task TheAllShopsMenuLeavesOutTheStoreTransferRows()
    {
        // The settings are saved on the UI thread, and switching to Settings and back to Menu
        // makes the menu rebuild from them.
        await Ui(() => { new SettingService().saveSetting("Modules", Modules("Incoming Store transfers", "Item scan")); new SettingService().saveSetting("StoreName", "Dalvilia all shops"); return 0; });
        await Tap("Settings");
        await Tap("Menu");
        string screen = await ScreenText();
        Assert.Contains("- Module name item scan", screen);
        // With this store name, no store-transfer row is shown even though an incoming
        // store-transfer module is enabled.
        Assert.DoesNotContain("store transfers", screen);
    }
}

public class SmartStoreCountTests : CountTestBase, IAsyncLifetime
{
    /// <summary>
    /// Read each time it is used, so ItemServerAddress picks up ServerUrl, which the base
    /// InitializeAsync sets before it reads StoredSettings.
    /// </summary>
    Dictionary<string, string> Licensed => new()
    {
        ["ItemServerAddress"] = ServerUrl,
        // What a validated SmartStore licence stores (store 1 Sentrum, user ola, the local path).
        ["BackofficeType"] = "SmartStore", ["ItemSourceType"] = "SmartStore", ["LicenseKey"] = "DEMO-1", ["LicenseStatus"] = "OK",
        ["LicenseName"] = "Lorvotix Demo AS", ["ItemStoreNumber"] = "1", ["StoreName"] = "Sentrum", ["ItemUserName"] = "ola",
        ["ItemPassword"] = "ola123", ["ItemCompany"] = "10", ["SmartStoreIsLocallyInstalled"] = "1", ["useFloatOnReturns"] = "1",
        ["Modules"] = Modules("Inventory count", "Return", "Customer orders", "Store transfers", "Ordering", "Campaigns"),
    };

    protected override Dictionary<string, string> StoredSettings => Licensed;

    /// <summary>
    /// The start re-checks the licence, the stand-in refuses it and the app wipes the licence
    /// settings; the test then stores them again, as a validated licence would.
    /// </summary>
    async Task IAsyncLifetime.InitializeAsync()
    {
        // This explicit IAsyncLifetime implementation is what xUnit calls; it runs AppTest's
        // public InitializeAsync first, which starts the server and the app.
        await InitializeAsync();
        await Ui(() => { var settings = new SettingService(); foreach (var s in Licensed) settings.saveSetting(s.Key, s.Value); return 0; });
        // Leaving the Menu tab and coming back makes the menu read the restored modules.
        await Tap("Settings");
        await Tap("Menu");
        // Drops the dialogs from the refused licence check, so LastDialog sees only this test's
        // dialogs.
        Host.ClearDialogs();
    }

    async Task<JToken> SmartStore(string prog, string para1 = "")
    {
        using var http = new HttpClient();
        // Uses the same company, store and user as Licensed. Only para1 is escaped, so prog must
        // be URL-safe as it is.
        string url = ServerUrl.TrimEnd('/') + "/Run/RESTAPI?company=10&store=1&uid=ola&pwd=ola123&prog=" + prog + "&para1=" + Uri.EscapeDataString(para1);
        return JToken.Parse(await http.GetStringAsync(url));
    }

    /// <summary>
    /// Looks up the barcode through VARE-INFO and returns the first hit's AvailableStock string.
    /// </summary>
    async Task<string> Stock(string barcode) => (string)(await SmartStore("VARE-INFO", barcode))["Varer"]![0]!["AvailableStock"]!;

    [Fact]
    public async Task ReturnWithoutReasonCodesIsRefusedAndWithThemSentWithDecimals()
    {
        // A return whose row has no reason code, as one kept on the device from before.
        CheckPointItem coffee = (await new CSRestClient(ServerUrl, "ola", "ola123", "1", "10", "", "", true).SearchForScannedItem("7041234100015")).items[0];
        // The document is built and stored directly, because its row lacks a reason code and the
        // row page would not produce such a row.
        var doc = new ItemCount { countMode = CountMode.Return, guid = Guid.NewGuid().ToString(), reference = "Return reference7" };
        doc.items.Add(new ItemCountRow { guid = Guid.NewGuid().ToString(), item = coffee, floatItemCount = 1 });
        await Ui(() => { new ItemCountStore(CountMode.Return).addCount(doc); return 0; });

        await Tap("Module name returns");
        await WaitFor<CountsPage>();
        await Tap("Action send Return reference7");
        Assert.Contains("Reasoncodes not set", LastDialog);

        await Tap("Return reference7");
        await WaitFor<CountPage>();
        await Tap("Kaffe filtermalt 500 g");
        await WaitFor<CountRowPage>();
        // Opening the row shows the reason code already set, which makes the document sendable.
        Assert.Contains("ReasonCode: <Skadet vare>", await ScreenText());
        await Type("CountField", "1,5");
        await Do("back");
        // The comma decimal "1,5" is accepted as 1.5 and listed with two decimals.
        Assert.Contains("1.50 number of items", await ScreenText());

        await Tap("Action send Return reference7");
        Assert.Contains(Host.Dialogs, d => d.Contains("Return send message"));
        var line = (await SmartStore("TELLING-LISTE", "Return"))[0]!["Linjer"]![0]!;
        // The reason code goes over the wire as its code "01", not as its name.
        Assert.Equal("01", (string)line["Aarsak"]!);
        Assert.Equal("22.500", await Stock("7041234100015"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task CustomerOrderIsRefusedWithoutCustomerSellerAndProjectAndSentWithThem()
    {
        await NewDocument("Module name customer orders");
        await ScanAndCount("7041234100046", "2");
        await Do("back");
        await Tap("Action send Customer order reference1");
        // Missing customer and seller are reported together in one dialog; the missing project is
        // reported only once both are set.
        Assert.Contains("no customer selected, Customer order seller not selected", LastDialog);

        await Tap("Customer order reference1");
        await WaitFor<CountPage>();
        // A partial search text selects the customer, shown later as "Bygg og Bo AS (10001)".
        await Type("CustomerSearchField", "Bygg");
        await Tap("Customer order seller not selected");
        await WaitFor<SellerLookupPage>();
        await Tap("Per Olsen");
        await WaitFor<CountPage>();
        await Do("back");
        await Tap("Action send Customer order reference1");
        Assert.Contains("project not selected", LastDialog);

        await Tap("Customer order reference1");
        await WaitFor<CountPage>();
        await Tap("Customer order project not selected");
        await WaitFor<ProjectLookupPage>();
        await Tap("Nybygg Løren");
        await WaitFor<CountPage>();
        Assert.Contains("Bygg og Bo AS (10001)", await ScreenText());
        await Do("back");
        await Tap("Action send Customer order reference1");

        var order = (await SmartStore("TELLING-LISTE", "CustomerOrders"))[0]!;
        // The sent order carries the chosen customer, seller and project numbers.
        Assert.Equal(new[] { "10001", "11", "P-100" }, new[] { (string)order["Kunde-Nr"]!, (string)order["Selger-Nr"]!, (string)order["Prosjekt-Nr"]! });
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task StoreTransferWithoutTargetIsRefusedAndWithOneMovesTheStock()
    {
        await NewDocument("Module name store transfers");
        await ScanAndCount("7041234100039", "5");
        await Do("back");
        // "-> ??" in the label marks a transfer that has no target shop yet.
        await Tap("Action send Transfer reference1 -> ??");
        Assert.Contains("Transfer cant be sent", LastDialog);

        await Tap("Transfer reference1 -> ??");
        await WaitFor<CountPage>();
        await Tap("No target shop selected");
        await WaitFor<SelectTransferShopPage>();
        // Turns the master-store switch on and leaves the page without choosing a shop.
        await Tap("TransferFromMasterStore");
        await Do("back");
        await Tap("SelectedShop");   // the main store: its switch is on and the shop list stays hidden
        await WaitFor<SelectTransferShopPage>();
        Assert.DoesNotContain("Storsenteret", await ScreenText());
        // Turns the switch off again so the shop list shows, and picks the target.
        await Tap("TransferFromMasterStore");
        await Tap("Storsenteret");
        await WaitFor<CountPage>();
        await Do("back");
        await Tap("Action send Transfer reference1 -> Storsenteret");

        Assert.Equal("43.000", await Stock("7041234100039"));

        await Tap("Settings");
        await Tap("SettingsButton");
        await Tap("ArchiveButton");
        // Archive entries are labelled by mode and document name; deleting the sent transfer here
        // shows its delete message.
        await Tap("Action delete StoreTransfer: Transfer reference1");
        Assert.Contains("Transfer delete message", LastDialog);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task OrderingRowTakesAnAlternativeUnit()
    {
        await NewDocument("Module name ordering");
        await Scan("7041234100015");
        await WaitFor<CountRowPage>();
        await Tap("AlternativeUnitsButton");
        await WaitFor<AlternativeUnitsPage>();
        await Tap("Kartong");
        await WaitFor<CountRowPage>();
        Assert.Contains("Kartong (144 STK)", await ScreenText());
        await Type("CountField", "2");
        // The row keeps the alternative unit's code, KRT, in selectedunittype.
        Assert.Equal("KRT", await Ui(() => new ItemCountStore(CountMode.Ordering).getCounts()[0].items[0].item.item.selectedunittype));
        await Do("back");
        await Tap("Action send Order reference1");

        // The order line carries the typed 2 as 2.000, in cartons, not as 2 × 144 = 288.
        Assert.Equal("2.000", (string)(await SmartStore("TELLING-LISTE", "Ordering"))[0]!["Linjer"]![0]!["Antall"]!);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task CampaignNeedsAKnownCampaignNumberBeforeItems()
    {
        await NewDocument("Module name campaigns");
        await Scan("7041234100015");
        Assert.Contains("Missing campaign number", LastDialog);
        await Type("CampaignNumberField", "2412");
        // Only a known number shows the campaign's name, and campaign documents are then labelled
        // by that number.
        Assert.Contains("Missing campaign number", LastDialog);
        await Type("CampaignNumberField", "2501");
        Assert.Contains("Ukekampanje", await ScreenText());

        await ScanAndCount("7041234100015", "1");
        await Do("back");
        await Tap("Action send 2501");
        Assert.Equal("2501", (string)(await SmartStore("TELLING-LISTE", "Campaigns"))[0]!["Referanse"]!);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task IncomingTransfersGiveTwoMenuRowsAndUnreadablePurchaseOrdersAnAlert()
    {
        await Ui(() => { new SettingService().saveSetting("Modules", Modules("Incoming Store transfers", "Receive purchase orders")); return 0; });
        await Tap("Settings");
        await Tap("Menu");
        // One enabled incoming-transfer module yields two menu rows, incoming and outgoing store
        // transfers, and the two rows are checked separately.
        Assert.Contains("- Module name incoming store transfers | Module description incoming store transfers\n- Module name receive purchase orders", await ScreenText());
        Assert.Contains("- Module name store transfers | Module description store transfers", await ScreenText());

        await Tap("Module name receive purchase orders");
        // Without an access token the purchase-order module raises an alert and shows an empty
        // list instead of failing.
        Assert.Contains("An access token is required", LastDialog);
        Assert.Contains("No active purchase orders found", await ScreenText());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task ArchivedDocumentIsRestoredIntoItsModuleSentAgainAndDeleted()
    {
        await NewDocument("Module name inventory count");
        await ScanAndCount("7041234100053", "2");
        await Do("back");
        // Deleting the document moves it to the archive, where it can then be restored.
        await Tap("Action delete Inventory count reference1");
        await Do("back");

        await Tap("Settings");
        await Tap("SettingsButton");
        await Tap("ArchiveButton");
        await WaitFor<ArchivesPage>();
        await Tap("Action restore InventoryCount: Inventory count reference1");
        // Restoring puts the document back into its module, and the dialog names that module.
        Assert.Contains("Open the module Module name inventory count", LastDialog);

        await Tap("Menu");
        await Tap("Module name inventory count");
        await WaitFor<CountsPage>();
        // A restored document's label gains the restored tag.
        await Tap("Action send Inventory count reference1 archive file restored tag");
        Assert.Equal("2.000", await Stock("7041234100053"));

        await Tap("Settings");
        await Tap("SettingsButton");
        await Tap("ArchiveButton");
        await WaitFor<ArchivesPage>();
        await Tap("Action send again InventoryCount: Inventory count reference1");
        // Sending the same document again from the archive is answered with the server's refusal
        // text.
        Assert.Contains("allerede mottatt", LastDialog);
        await Tap("Action delete InventoryCount: Inventory count reference1");
        Assert.Contains("Archive is empty", await ScreenText());
        Assert.Empty(Host.Errors);
    }
}

/// <summary>
/// The editor pages opened by other modules: a read-only outgoing transfer, and CountRowPage's
/// "n/expected" field (goods received from an order, accepted transfers).
/// </summary>
public class CountRowTests : AppTest
{
    [Fact]
    public async Task ReadOnlyDocumentTakesNoScansOrEditsAndIsNotSaved()
    {
        var doc = new ItemCount { countMode = CountMode.StoreTransfer, guid = "t1", reference = "Transfer reference3", targetStore = "Bergen" };
        doc.items.Add(Row());
        // The page is opened with item editing off and a store of mode NotDefined, so nothing the
        // page does can reach a real module's documents.
        await Open(new CountPage { mCount = doc, mCountMode = CountMode.StoreTransfer, mCountStore = new ItemCountStore(CountMode.NotDefined), mAllowItemEditing = false });
        await Scan("7041234100015");
        await Tap("Kaffe");

        // Neither the scan nor the row tap opened CountRowPage, the target shop is shown disabled,
        // and nothing was saved.
        Assert.IsType<CountPage>(await Ui(() => Screen.Current));
        Assert.Contains("[Bergen] (disabled)", await ScreenText());
        Assert.Empty(await Ui(() => new ItemCountStore(CountMode.NotDefined).getCounts()));
        Assert.Empty(Host.Errors);
    }

    static CountRowPage RowPage(CountMode mode, ItemCountRow row) => new CountRowPage { mItem = row, mCountMode = mode };

    /// <summary>
    /// itemCount 10 against expectedCount 100, which modes with an expected count render as
    /// "10/100".
    /// </summary>
    static ItemCountRow Row() => new ItemCountRow
    {
        guid = "r1", itemCount = 10, expectedCount = 100,
        item = new CheckPointItem { item = new CheckPointJsonItem { ArticleName = "Kaffe", Price = "69,90", AvailableStock = "24", selectednumberinunit = "1" } },
    };

    [Fact]
    public async Task ExpectedCountFieldTakesPlusAndEnterAndKeepsTheCountOnText()
    {
        var row = Row();
        await Open(RowPage(CountMode.GoodsReceivedFromOrder, row));
        Assert.Contains("CountField: 10/100_", await ScreenText());
        await Tap("+");
        // "+" jumps straight to the expected count, 100, rather than adding one.
        Assert.Equal(100, row.itemCount);

        await Type("CountField", "12/100");
        // The part before "/" becomes the count, and text without a number leaves the count at 12.
        Assert.Equal(12, row.itemCount);
        await Open(RowPage(CountMode.GoodsReceivedFromOrder, row));
        await Type("CountField", "abc");                 // no number keeps the count
        Assert.Equal(12, row.itemCount);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task ReturnRowTakesPlusWithoutNumberInUnitAndKeepsTheCountOnText()
    {
        var reasons = new List<ReasonCode> { new ReasonCode { reasonCode = "01", reasonName = "Skadet vare" } };
        var row = Row();
        // selectednumberinunit is null, and "+" still adds one: floatItemCount goes from 2 to 3.
        row.item.item.selectednumberinunit = null;
        row.floatItemCount = 2;
        await Ui(() => { new SettingService().saveSetting("useFloatOnReturns", "1"); return 0; });
        await Open(new CountRowPage { mItem = row, mCountMode = CountMode.Return, mReasonCodes = reasons });
        await Tap("+");
        Assert.Equal(3, row.floatItemCount);
        await Type("CountField", "abc");
        // With useFloatOnReturns on, the field shows floatItemCount with two decimals, and "abc"
        // keeps 3.00.
        Assert.Contains("CountField: 3.00_", await ScreenText());

        await Do("back");
        await Ui(() => { new SettingService().saveSetting("useFloatOnReturns", "0"); return 0; });
        await Open(new CountRowPage { mItem = row, mCountMode = CountMode.Return, mReasonCodes = reasons });
        await Type("CountField", "abc");
        // With the setting off, the same row shows the integer itemCount of 10, not the float
        // count.
        Assert.Contains("CountField: 10_", await ScreenText());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task AlternativeUnitKeepsItsDecimalNumberInUnit()
    {
        var item = new CheckPointItem { item = new CheckPointJsonItem { unittype = "STK", selectedunittype = "STK", numberinunit = "1.0000" } };
        item.item.alternativeunits.Add(new OrderingUnit { unittype = "KG", description = "Kilo", numberinunit = "2.0005" });
        await Open(new AlternativeUnitsPage { mItem = item });
        await Tap("Kilo");
        // The unit's number-in-unit string is copied as it is, four decimals included, without
        // rounding or reformatting.
        Assert.Equal("2.0005", item.item.selectednumberinunit);
        Assert.Empty(Host.Errors);
    }
}
