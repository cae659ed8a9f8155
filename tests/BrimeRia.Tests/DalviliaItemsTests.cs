/*
 * Runs the item, stock, count and purchase-order screens of a Dalvilia shop against the Dalvilia
 * test server, whose account data for nordlys the tests seed, change and read back. Each test
 * starts from the stored Dalvilia sign-in settings, opens a page through the UI thread helpers and
 * checks either the rendered screen text or the server's stock, stock events and orders. Count
 * tests first store a document on the device with StoreCount and only then open CountsPage, which
 * sends it. Every read or write of the server's lists is done inside lock (Dalvilia.Sync).
 */
using Android.App;
using BackOffice;
using BrimeRia.Example;
using CheckPoint;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using Utilities;

namespace BrimeRia.Tests;

/// <summary>
/// Dalvilia items, stock, counts and purchase orders, signed in as master user nordlys at shop 11
/// (stock location 101) as the Dalvilia sign-in stores it.
/// </summary>
public class DalviliaItemsTests : AppTest
{
    /// <summary>
    /// Kaffe's barcode, used by most tests; the server resolves it to product 1002, with stock 21
    /// at location 101 before any test changes it.
    /// </summary>
    const string Kaffe = "7040000100273";

    /// <summary>
    /// Each test starts already signed in, so pages reach the server without a login step.
    /// </summary>
    protected override Dictionary<string, string> StoredSettings => DalviliaSignIn();

    /// <summary>
    /// The null-forgiving operator turns a missing account into a NullReferenceException at first
    /// use rather than a null stock list.
    /// </summary>
    DvAccount Nordlys => Dalvilia.FindAccount("nordlys")!;

    /// <summary>
    /// Reads the server's current stock text (three decimals, e.g. "20.000") for one product,
    /// optionally one variant. A null variant matches only rows whose ProductVariantId is null, and
    /// First throws if no row matches.
    /// </summary>
    string Stock(string location, string product, string? variant = null)
    {
        // The server's lists are shared with the requests the app sends, so they are read under
        // the same lock every test takes.
        lock (Dalvilia.Sync)
            return Nordlys.Stock.First(s => s.StockLocationId == location && s.ProductId == product && s.ProductVariantId == variant).CurrentStock;
    }

    /// <summary>The item page as the item search opens it for a scanned barcode.</summary>
    static async Task ViewItem(string barcode) => await Open(await Ui(() => new ItemViewPage { Barcode = barcode }));

    /// <summary>A count document as CountsPage and the count page store it: rows of scanned items.</summary>
    static Task StoreCount(CountMode mode, string reference, params (string barcode, int count, string reason)[] rows) => Host.RunOnUi(async () =>
    {
        // Uses the same master user, password, location 101 and shop 11 as the stored sign-in, so
        // rows are resolved against the same account.
        var client = new DalviliaRestClient("Masteruser", "nordlys", "", "Nordlys-2024", "101", "11", "Dalvilia all shops");
        // Only the header is set here; the item rows are added below, one per tuple.
        var count = new ItemCount { countMode = mode, guid = Guid.NewGuid().ToString(), reference = reference, sendingStoreId = "101" };
        // Fetched once and reused for every row.
        var reasons = await client.GetReasonCodes();
        foreach (var (barcode, n, reason) in rows)
        {
            // Takes the first search hit; an unknown barcode would throw here because items would
            // be empty.
            var item = (await client.SearchForScannedItem(barcode)).items[0];
            // An empty or unknown reason leaves code null, so the row gets empty reason strings
            // rather than failing.
            var code = reasons.FirstOrDefault(r => r.reasonCode == reason);
            // Each row gets its own guid, so a barcode given twice becomes two rows;
            // InventoryCountSentFromCountsPage relies on that to check the rows are added up.
            count.items.Add(new ItemCountRow { guid = Guid.NewGuid().ToString(), item = item, itemCount = n, hasBeenCounted = true,
                reasoncode = code?.reasonCode ?? "", reason = code?.reasonName ?? "", reasoncodetype = code?.reasonType ?? "" });
        }
        // Stored under its count mode, so only a CountsPage opened with the same mode lists it.
        new ItemCountStore(mode).addCount(count);
    });

    /// <summary>
    /// The last-count time comes from server stock event 7003: its Timestamp is Unix seconds, shown
    /// in Oslo time as dd.MM.yy HH:mm.
    /// </summary>
    [Fact]
    public async Task ScannedBarcodeShowsNamePriceStockAndLastCount()
    {
        await ViewItem(Kaffe);

        string screen = await ScreenText();
        long counted;
        lock (Dalvilia.Sync)
            counted = long.Parse(Nordlys.StockEvents.First(e => e.Id == "7003").Timestamp);
        // The expected text is built the same way, so the test does not depend on the machine's
        // own time zone.
        var oslo = TimeZoneInfo.FindSystemTimeZoneById("Europe/Oslo");
        Assert.Contains("Kaffe 500 g", screen);
        Assert.Contains("129 NOK/pc", screen);
        // Stock 21 is shown with its shelf place in brackets.
        Assert.Contains("21 (B2)", screen);
        Assert.Contains(TimeZoneInfo.ConvertTime(DateTimeOffset.FromUnixTimeSeconds(counted), oslo).ToString("dd.MM.yy HH:mm"), screen);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task VariantBarcodeShowsTheVariantWithItsOwnPriceAndStock()
    {
        // Price region 2 is chosen before the page opens, so the lookup uses it.
        await Ui(() => { new SettingService().saveSetting("DefaultPriceRegion", "2"); return 0; });
        await ViewItem("7040000501209");

        string screen = await ScreenText();
        Assert.Contains("Ullgenser", screen);
        // The variant name stands alone on its own screen line.
        Assert.Contains("\nM\n", screen);
        Assert.Contains("599 NOK/pc", screen);   // the outlet price region
        Assert.Contains("6 (A1)", screen);       // variant M only, not the product's 13
    }

    [Fact]
    public async Task UnknownBarcodeAndRefusedLoginGiveTheirOwnAnswers()
    {
        // A barcode the server does not know gives an alert naming it.
        await ViewItem("7040000999995");
        Assert.Contains(Host.Dialogs, d => d.StartsWith("[alert] Unknown barcode") && d.Contains("Barcode not found: 7040000999995"));

        await Ui(() =>
        {
            var settings = new SettingService();
            // The item password is made wrong and the stored token expiry is removed before the
            // next lookup.
            settings.saveSetting("ItemPassword", "wrong");
            settings.removeSetting("AccessTokenExpirationTime");
            return 0;
        });
        // Cleared so the assertions below see only the second lookup's dialogs.
        Host.ClearDialogs();
        await ViewItem(Kaffe);
        Assert.Contains(Host.Dialogs, d => d.StartsWith("[alert] An error occured") && d.Contains("access token"));
        // A failed login must not be reported as an unknown barcode.
        Assert.DoesNotContain(Host.Dialogs, d => d.Contains("Unknown barcode"));
    }

    [Fact]
    public async Task SearchByNameListsEveryMatchingVariant()
    {
        await Open(await Ui(() => new MarkdownPage()));
        await Tap("Search");
        await WaitFor<SearchToMarkdownPage>();
        // "ull" matches both wool products; each Ullgenser variant is listed as its name followed
        // by the product id 1001.
        await Type("SearchField", "ull");
        await Tap("SearchButton");

        string screen = await ScreenText();
        Assert.Contains("Ullgenser", screen);
        Assert.Contains("S - 1001", screen);
        Assert.Contains("L - 1001", screen);
        Assert.Contains("Ullsokker 3-pk", screen);
        Assert.DoesNotContain("Kaffe", screen);
    }

    [Fact]
    public async Task OtherStockListsTheItemsStockPerShop()
    {
        await ViewItem(Kaffe);
        await Tap("OtherStockButton");
        await WaitFor<StockLevelsPage>();

        string screen = await ScreenText();
        // Each row is shop name and its stock for Kaffe, one per shop of the account.
        Assert.Contains("Nordlys Oslo Sentrum | 21", screen);
        Assert.Contains("Nordlys Bergen Outlet | 8", screen);
        Assert.Contains("Nordlys Sentrallager | 120", screen);

        await Open(new ContentPage());            // away and back: the rows are not added again
        await Do("back");
        // Exactly one match proves returning to the page did not append the rows a second time.
        Assert.Single(Regex.Matches(await ScreenText(), "Nordlys Bergen Outlet"));

        await Do("back");                         // min/max is a SmartStore job: not updated, no crash
        var view = await WaitFor<ItemViewPage>();
        // The page is opened with the item and parent taken from the item page the test has just
        // returned to.
        await Open(await Ui(() => new MinMaxStockPage { mItem = view.mItem, mParent = view }));
        await Tap("UpdateButton");
        Assert.Contains("Values were not updated", await ScreenText());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task ACountDateThatIsNoNumberIsShownAsAnError()
    {
        // Adds a count event (type 102, the count type sign-in stores) for Kaffe at location 101
        // whose Timestamp is a date string rather than Unix seconds.
        lock (Dalvilia.Sync)
            Nordlys.StockEvents.Add(new DvStockEvent { Id = "7999", TypeId = "102", Timestamp = "2026-12-03 08:00", StockLocationId = "101",
                StockEventLines = { new DvStockEventLine { Id = "7999", ProductId = "1002", Sku = Kaffe } } });
        await ViewItem(Kaffe);
        // The page shows an alert, and Host.Errors stays empty because nothing goes unhandled.
        Assert.Contains(Host.Dialogs, d => d.StartsWith("[alert] An error occured"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task MarkdownPriceCodeCountsForItsOwnScanOnly()
    {
        // A weighed item: Sku 20123456, price 39900 in hundredths, i.e. 399 per kg.
        lock (Dalvilia.Sync) Nordlys.Products.Add(new DvProduct { Id = "1099", Name = "Fenalar", Sku = "20123456",
            ProductData = { new DvProductData { Id = "3099", TypeId = "523", RetailPrice = "39900", PriceRegionId = "1", UnitId = "kg" } } });
        await Open(await Ui(() => new MarkdownPage()));
        // The price in the code: its last five digits before the check digit, 01250, times 0.1
        // give 125.00.
        await Scan("2112345601250");              // Fenalar at 125,00
        // Either decimal separator is accepted, since the format follows the device culture; line
        // endings are unified first.
        Assert.Matches("Fenalar\n125[.,]00", (await ScreenText()).ReplaceLineEndings("\n"));
        await Scan(Kaffe);
        // A normal barcode scanned after the price code shows the item's own price, so the code's
        // price is not carried over.
        Assert.Contains("Kaffe 500 g\n129 NOK", (await ScreenText()).ReplaceLineEndings("\n"));
        await Scan("2001");                       // short codes starting 20 are no price codes
        await Scan("2012345678");
        // Both 20-prefixed codes, "2001" and the ten-digit one, fall through to an ordinary lookup
        // and are reported unknown.
        Assert.Equal(2, Host.Dialogs.Count(d => d.Contains("Unknown barcode")));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task AReferencePriceComesFromTheItemsOwnUnitsAndAmount()
    {
        // A variant with price 89.90 per piece holding 0.5 l.
        lock (Dalvilia.Sync) Nordlys.Products.Add(new DvProduct { Id = "1098", Name = "Olivenolje", ProductVariants = { new DvProductVariant { Id = "5098", ProductId = "1098",
            ProductVariantName = "0,5 l", Sku = "7040000509800", ProductData = { new DvProductData { Id = "3098", TypeId = "523", RetailPrice = "8990", PriceRegionId = "1", UnitId = "pc" } },
            Attributes = { new() { ["unit_id_base"] = "l", ["unit_id_actual"] = "l", ["unit_amount"] = "0.5" } } } } });
        lock (Dalvilia.Sync) Nordlys.Products.Add(new DvProduct { Id = "1097", Name = "Rapsolje", Sku = "7040000509701",
            ProductData = { new DvProductData { Id = "3097", TypeId = "523", RetailPrice = "5990", PriceRegionId = "1", UnitId = "pc" } },
            Attributes = { new() { ["unit_id_base"] = "l", ["unit_id_actual"] = "l", ["unit_amount"] = "0.5" } } });
        // The REST client is called directly, without a page, so only referencePrice is checked.
        var client = new DalviliaRestClient("Masteruser", "nordlys", "", "Nordlys-2024", "101", "11", "Dalvilia all shops");
        // 89.90 / 0.5 l = 179.80 per litre, formatted with a dot under the test's default culture.
        Assert.Equal("179.80 pr. l", await Host.RunOnUi(async () => (await client.SearchForScannedItem("7040000509800")).items[0].item.referencePrice));
        Assert.Equal("119,80 pr. l", await Host.RunOnUi(async () =>      // the dotted amount on a comma device
        {
            // The device culture is switched to Norwegian inside the UI call: 59.90 / 0.5 =
            // 119.80, shown as "119,80", although unit_amount is still "0.5".
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("nb-NO");
            return (await client.SearchForScannedItem("7040000509701")).items[0].item.referencePrice;
        }));
    }

    [Fact]
    public async Task ADineInPriceEntryWithoutAnAmountCountsAsZero()
    {
        // The second price entry has no RetailPrice at all; the page must still show the first
        // entry's 149 without an error.
        lock (Dalvilia.Sync) Nordlys.Products.Add(new DvProduct { Id = "1096", Name = "Pizza", Sku = "7040000509602", ProductData = {
            new DvProductData { Id = "3096", TypeId = "523", RetailPrice = "14900", PriceRegionId = "1" }, new DvProductData { Id = "3095", TypeId = "524", PriceRegionId = "1" } } });
        await ViewItem("7040000509602");
        Assert.Contains("149 NOK/pc", await ScreenText());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task StockEventsListReasonAndSignAndKeepTheReasonCodes()
    {
        await ViewItem(Kaffe);
        await Tap("StockEventsButton");
        await WaitFor<StockEventPage>();

        string screen = await ScreenText();
        // Each row reads id | reason | change | -> | stock after, or = for a count and + for an
        // intake.
        Assert.Contains("10090 | Retur fra kunde | 1 | -> | 21", screen);            // a non-system reason names the row
        Assert.Contains("Skadet vare | -1 | -> | 20", screen);
        Assert.Contains("8100 | Stock events count reason code | = | 21", screen);   // a system reason keeps the default
        Assert.Contains("10020 | Stock events sale reason code | -2 | -> | 22", screen);
        Assert.Contains("8204 | + | 24", screen);
        // The -2 to 8 movement is Bergen's, so events of other locations must not be listed.
        Assert.DoesNotContain("| -2 | -> | 8", screen);                                // Bergen's count is not Oslo's
        // The reason codes fetched for the page are also kept on the device as JSON under
        // "allreasoncodes"; seven are expected, and code 64 is flagged as a system code.
        var kept = JsonConvert.DeserializeObject<List<ReasonCode>>(await Ui(() => new SettingService().getSetting("allreasoncodes", "")))!;
        Assert.Equal(7, kept.Count);
        Assert.True(kept.Single(r => r.reasonCode == "64").isSystemCode);
    }

    [Fact]
    public async Task StockEventsReadDotDecimalsWhateverTheCulture()
    {
        lock (Dalvilia.Sync)
        {
            // Server event 7005 is given dot decimals that a comma culture would misread.
            var line = Nordlys.StockEvents.First(e => e.Id == "7005").StockEventLines[0];
            (line.DeltaQuantity, line.CurrentQuantity) = ("1.500", "21.500");
        }
        var culture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
        // DefaultThreadCurrentCulture is process-wide, so it is put back in finally or later tests
        // would run under German number formats.
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            await ViewItem(Kaffe);
            await Tap("StockEventsButton");
            await WaitFor<StockEventPage>();
            // Still 1 and 21: under de-DE, "1.500" read with the thread culture would become 1500.
            Assert.Contains("10090 | Retur fra kunde | 1 | -> | 21", await ScreenText());
        }
        finally { System.Globalization.CultureInfo.DefaultThreadCurrentCulture = culture; }
    }

    [Fact]
    public async Task ItemOpensWhenEntityTypesLackTheCountType()
    {
        // The stored entity-type map loses the count stock event type before the item opens.
        await Ui(() => { var settings = new SettingService(); var types = JsonConvert.DeserializeObject<Dictionary<string, string>>(settings.getSetting("EntityTypes", ""))!;
            types.Remove("StockEvent.StockEvent.CountStockEvent"); settings.saveSetting("EntityTypes", JsonConvert.SerializeObject(types)); return 0; });
        await ViewItem(Kaffe);
        Assert.Contains("Kaffe 500 g", await ScreenText());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task InventoryCountSentFromCountsPageSetsTheServersStock()
    {
        // Kaffe is counted in two rows, 17 + 3 = 20; variant 5011 of product 1001 is counted 5.
        await StoreCount(CountMode.InventoryCount, "Telling 1", (Kaffe, 17, ""), (Kaffe, 3, ""), ("7040000501100", 5, ""));
        await Open(await Ui(() => new CountsPage { mCountMode = CountMode.InventoryCount }));
        await Tap("Action send Telling 1");

        Assert.Contains(Host.Dialogs, d => d.StartsWith("[alert] Sending succeeded title"));
        // An inventory count sets the stock to the counted total rather than adding it to the old
        // 21.
        Assert.Equal("20.000", Stock("101", "1002"));          // two rows of one item add up
        Assert.Equal("5.000", Stock("101", "1001", "5011"));
        DvStockEvent count;
        lock (Dalvilia.Sync)
            count = Nordlys.StockEvents.Single(e => e.ReferenceId == "Telling 1");
        // One count event of type 102 for location 101, booked to user 301.
        Assert.Equal(("102", "101", "301"), (count.TypeId, count.StockLocationId, count.UserId));
        // The line records the change from the old stock: 20 - 21 = -1.
        Assert.Equal("-1.000", count.StockEventLines.Single(l => l.ProductId == "1002").DeltaQuantity);
        // A sent document is gone from the list.
        Assert.DoesNotContain("Telling 1", await ScreenText());
    }

    [Fact]
    public async Task StockAdjustmentsChangeTheStockBySignOfTheirReasonCode()
    {
        // Each row carries its own reason code: 61, 63 and 67.
        await StoreCount(CountMode.StockAdjustments, "Justering 1", (Kaffe, 2, "61"), ("7040000100341", 1, "63"), ("7040000100655", 4, "67"));
        await Open(await Ui(() => new CountsPage { mCountMode = CountMode.StockAdjustments }));
        await Tap("Action send Justering 1");

        // 21 - 2 = 19.
        Assert.Equal("19.000", Stock("101", "1002"));   // Svinn (negative) removes
        // 12 + 1 = 13.
        Assert.Equal("13.000", Stock("101", "1003"));   // Funnet vare (positive) adds
        Assert.Equal("15.000", Stock("101", "1006"));   // Korrigering (neutral) leaves it
        // One event per row, each with its reason code; the row with code 61 is filed under type
        // 101 and the other two under type 100.
        lock (Dalvilia.Sync)
            Assert.Equal(new[] { "61:101", "63:100", "67:100" },
                Nordlys.StockEvents.Where(e => e.ReferenceId == "Justering 1").Select(e => e.ReasonCodeId + ":" + e.TypeId).Order());
    }

    [Fact]
    public async Task FullCountListsTheOpenCountsAndSendingCompletesOne()
    {
        // FullCount mode lists the server's open counts rather than device documents.
        await Open(await Ui(() => new CountsPage { mCountMode = CountMode.FullCount }));

        string screen = await ScreenText();
        Assert.Contains("Inventory count reference8101", screen);
        // Count 8101 holds three products.
        Assert.Contains("3 number of products in count", screen);
        Assert.DoesNotContain("8102", screen);                  // Bergen's count

        await Tap("Action send Inventory count reference8101");

        lock (Dalvilia.Sync)
        {
            // Sending marks the server's count completed and books exactly one count event (type
            // 102) under its reference.
            Assert.Equal("completed", Nordlys.OpenCounts.Single(c => c.Id == "8101").Status);
            Assert.Single(Nordlys.StockEvents, e => e.ReferenceId == "8101" && e.TypeId == "102");
        }
        // Product 1003 had stock 12 and no counted quantity in the sent count, so it is set to 0.
        Assert.Equal("0.000", Stock("101", "1003"));            // uncounted lines count 0
        // Cleared so only the dialogs of reopening the page are checked.
        Host.ClearDialogs();
        await Do("back");
        await Open(await Ui(() => new CountsPage { mCountMode = CountMode.FullCount }));
        Assert.Contains(Host.Dialogs, d => d.Contains("Full count no counts found"));
    }

    [Fact]
    public async Task OrderingDocumentBecomesDraftPurchaseOrdersPerSupplier()
    {
        // Three items: Kaffe (product 1002), variant 5011 of product 1001, and product 1006.
        await StoreCount(CountMode.Ordering, "Bestilling 1", (Kaffe, 12, ""), ("7040000501100", 4, ""), ("7040000100655", 6, ""));
        await Open(await Ui(() => new CountsPage { mCountMode = CountMode.Ordering }));
        await Tap("Action send Bestilling 1");

        lock (Dalvilia.Sync)
        {
            // Orders are matched by the document's reference, which becomes each order's name.
            var orders = Nordlys.PurchaseOrders.Where(o => o.Name == "Bestilling 1").ToList();
            // Two suppliers give two orders, one each.
            Assert.Equal(new[] { "41", "42" }, orders.Select(o => o.SupplierId).Order());
            // Every order is status "0", at location 101 and shop 11.
            Assert.All(orders, o => Assert.Equal(("0", "101", "11"), (o.Status, o.StockLocationId, o.ShopId)));
            // Supplier 41 gets the 1001 variant (4) and product 1006 (6, with no variant id);
            // Kaffe's line is in supplier 42's order.
            Assert.Equal(new[] { "1001:5011:4.000", "1006::6.000" },
                orders.Single(o => o.SupplierId == "41").LineItems.Select(l => l.ProductId + ":" + l.ProductVariantId + ":" + l.RequestedQuantity).Order());
        }
    }

    [Fact]
    public async Task ReceivedPurchaseOrderAddsStockAndLeavesTheOpenOrders()
    {
        // What the order page keeps on the device while goods are received.
        await Host.RunOnUi(async () =>
        {
            // Open order 8201 is fetched from the server and saved on the device with 24 units of
            // Kaffe marked received, as the order page would have it mid-receipt.
            var order = (await new PurchaseOrdersClient().GetOpenOrders()).Single(o => o.id == "8201");
            order.line_items.Single(l => l.product_id == "1002").received_quantity = "24";
            new PurchaseOrderStore().addOrder(order);
        });
        await Open(await Ui(() => new PurchaseOrdersPage()));

        string screen = await ScreenText();
        // Only open orders of this location are listed; drafts, other shops' orders and received
        // ones are left out.
        Assert.Contains("Kaffe uke 24", screen);
        Assert.Contains("Ullvarer høst", screen);
        Assert.DoesNotContain("Termokopper Bergen", screen);   // a draft, and Bergen's
        Assert.DoesNotContain("Kaffe og kopper", screen);      // already received

        await Tap("Action accept Kaffe uke 24");

        // Accepting books the received 24 onto the old 21: 21 + 24 = 45.
        Assert.Equal("45.000", Stock("101", "1002"));
        lock (Dalvilia.Sync)
            Assert.Equal("3", Nordlys.PurchaseOrders.Single(o => o.Id == "8201").Status);
        Assert.DoesNotContain("Kaffe uke 24", await ScreenText());
        // The device copy is removed too, so getOrder finds nothing.
        Assert.Null(await Ui(() => new PurchaseOrderStore().getOrder("8201")));
    }
}
