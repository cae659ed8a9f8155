/*
 * Checks the Sales screens against figures recomputed from the data the app's server answers with.
 * ShopClockTest sets TZ to Europe/Oslo for each test and restores the previous value in Dispose,
 * clearing the time zone cache both times so local dates follow the change. Its Shown and Chart
 * helpers poll the screen, because the figures arrive asynchronously. SalesTests rebuilds per-day
 * and per-hour totals from Dalvilia.Accounts under Dalvilia.Sync. SmartStoreSalesTests instead
 * asks the server directly with the same date parameters. Money, DayRows and ChartEntries format
 * the expected text exactly as the screens show it.
 */
using System.Globalization;
using System.Net.Http.Headers;
using System.Text.Json.Nodes;
using Android.App;
using BackOffice;
using BrimeRia.Example;
using CheckPoint;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace BrimeRia.Tests;

/// <summary>
/// The Sales tab: StartPage's seven-day figures, the daily list over a range and one day by the
/// hour. The handheld's clock runs in the shop's zone (Europe/Oslo), as in a Norwegian shop.
/// </summary>
public abstract class ShopClockTest : AppTest, IDisposable
{
    /// <summary>
    /// Keeps the previous TZ, possibly null, so Dispose can put it back.
    /// </summary>
    readonly string? mTz = Environment.GetEnvironmentVariable("TZ");
    protected static readonly TimeZoneInfo Oslo = TimeZoneInfo.FindSystemTimeZoneById("Europe/Oslo");

    protected ShopClockTest()
    {
        Environment.SetEnvironmentVariable("TZ", "Europe/Oslo");
        // The local time zone is cached; clearing it makes DateTime.Today and local conversions
        // follow the new TZ where the runtime reads that variable.
        TimeZoneInfo.ClearCachedData();
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("TZ", mTz);
        TimeZoneInfo.ClearCachedData();
    }

    protected static Task Save(IDictionary<string, string> settings) =>
        Ui(() => { foreach (var s in settings) new SettingService().saveSetting(s.Key, s.Value); return 0; });

    /// <summary>
    /// What the page in front shows in the named list (its rows) or label, once it shows
    /// <paramref name="expected"/> or after ten seconds: the figures come from the server.
    /// </summary>
    protected static async Task<string> Shown(string name, string expected)
    {
        string text = "";
        // Polls up to 100 times with 100 ms between tries, about ten seconds, and stops early on a
        // match. The last text is returned either way, so a failing Assert.Equal shows what was on
        // screen.
        for (int i = 0; i < 100 && text != expected; i++)
        {
            if (i > 0) await Task.Delay(100);
            // A list yields its rows' text joined by newlines and a label its text. Any other
            // element, or a name that finds nothing, yields an empty string.
            text = await Ui(() => Screen.Current.FindByName(name) switch
            {
                ListView list => string.Join("\n", Screen.Rows(list).Select(r => r.Text)),
                Label label => label.Text ?? "",
                _ => "",
            });
        }
        return text;
    }

    /// <summary>The bar chart's entries on the page in front, as "HH.mm: value(customers)".</summary>
    protected static async Task<string> Chart(string expected)
    {
        string text = "";
        for (int i = 0; i < 100 && text != expected; i++)
        {
            if (i > 0) await Task.Delay(100);
            // Chart entries are the screen lines that start with "# ", trimmed, with that prefix
            // cut off.
            text = string.Join("\n", (await ScreenText()).Split('\n').Where(l => l.StartsWith("# ")).Select(l => l.Trim()[2..]));
        }
        return text;
    }

    /// <summary>
    /// Formats with two decimals in the current culture and drops ".00". Where the separator is a
    /// dot, 129 gives "129 NOK" and 64.5 gives "64.50 NOK".
    /// </summary>
    protected static string Money(decimal amount) => amount.ToString("0.00").Replace(".00", "") + " NOK";

    /// <summary>Daily rows newest first: "dd.MM.yyyy | amount | customers | >".</summary>
    protected static string DayRows(IEnumerable<(DateTime Day, int Count, decimal Total)> days) =>
        string.Join("\n", days.OrderByDescending(d => d.Day).Select(d => $"{d.Day:dd.MM.yyyy} | {d.Total:0.00} | {d.Count} | >"));

    /// <summary>Chart entries from the last hour with sales back to the first, empty hours included.</summary>
    protected static string ChartEntries(Dictionary<int, (int Count, decimal Total)> hours)
    {
        var lines = new List<string>();
        // Walks from the latest hour down to the earliest, and missing hours default to (0, 0),
        // shown as "0(0)". Keys 10, 12 and 15 give six lines, 15.00 down to 10.00. An empty
        // dictionary makes Max throw, so callers need at least one hour with sales.
        for (int h = hours.Keys.Max(); h >= hours.Keys.Min(); h--)
        {
            var (count, total) = hours.GetValueOrDefault(h);
            // Totals are rounded to whole units in the chart text.
            lines.Add($"{h:00}.00: {total:0}({count})");
        }
        return string.Join("\n", lines);
    }
}

/// <summary>A Dalvilia shop (nordlys, shop 11 Oslo), signed in with the master user.</summary>
public class SalesTests : ShopClockTest
{
    protected override Dictionary<string, string> StoredSettings => DalviliaSignIn();

    /// <summary>
    /// The sale list of the account whose master user is nordlys. Tests read and change it under
    /// Dalvilia.Sync.
    /// </summary>
    List<DvSale> Sales => Dalvilia.Accounts.First(a => a.MasterUser.Identifier == "nordlys").Sales;

    /// <summary>
    /// Converts UnixTime to Europe/Oslo wall-clock time. A sale at 23:30 UTC in winter, an offset
    /// of one hour, falls at 00:30 on the next local day.
    /// </summary>
    static DateTime LocalTime(DvSale s) => TimeZoneInfo.ConvertTime(DateTimeOffset.FromUnixTimeSeconds(s.UnixTime), Oslo).DateTime;

    /// <summary>Shop 11's sales per local day from <paramref name="from"/> to <paramref name="to"/>, empty days included.</summary>
    List<(DateTime Day, int Count, decimal Total)> Days(DateTime from, DateTime to)
    {
        lock (Dalvilia.Sync)
        {
            // (to - from).Days + 1 counts both ends: day -6 to today gives seven days. A from
            // later than to gives a negative count, and Enumerable.Range throws.
            return Enumerable.Range(0, (to - from).Days + 1).Select(i => from.AddDays(i)).Select(day =>
            {
                var sales = Sales.Where(s => s.ShopId == "11" && LocalTime(s).Date == day).ToList();
                // Amounts are kept in hundredths, so a total of 12900 becomes 129.
                return (day, sales.Count, sales.Sum(s => s.Total) / 100m);
            }).ToList();
        }
    }

    /// <summary>Shop 11's hourly table rows for a local day: "HH.00 | amount | customers | mean".</summary>
    string HourRows(DateTime day)
    {
        lock (Dalvilia.Sync)
        {
            // Groups by local hour, newest hour first, and the mean per customer is rounded to two
            // decimals before formatting.
            return string.Join("\n", Sales.Where(s => s.ShopId == "11" && LocalTime(s).Date == day).GroupBy(s => LocalTime(s).Hour)
                .OrderByDescending(g => g.Key).Select(g => (g.Key, Count: g.Count(), Total: g.Sum(s => s.Total) / 100m))
                .Select(h => $"{h.Key:00}.00 | {Money(h.Total)} | {h.Count} | {Money(Math.Round(h.Total / h.Count, 2))}"));
        }
    }

    [Fact]
    public async Task StartPageShowsTheLastSevenDaysAndOpensTheDailySales()
    {
        // Today is taken in Europe/Oslo, since the constructor set TZ before this runs.
        var today = DateTime.Today;
        var week = Days(today.AddDays(-6), today);
        int customers = week.Sum(d => d.Count);
        decimal total = week.Sum(d => d.Total);

        await Tap("Sales");
        await WaitFor<StartPage>();
        Assert.Equal(Money(total), await Shown("TotalSale", Money(total)));
        Assert.Equal(customers.ToString(), await Shown("NumberOfCustomers", customers.ToString()));
        // The mean basket divides the week's total by its customers, so the week needs at least
        // one sale.
        Assert.Equal(Money(Math.Round(total / customers, 2)), await Shown("MeanBasket", Money(Math.Round(total / customers, 2))));

        await Tap("Check sales");
        await WaitFor<DailySalesPage>();
        // The daily page opens on 29 days: today and the 28 before it.
        var month = Days(today.AddDays(-28), today);
        Assert.Equal(DayRows(month), await Shown("DailySales", DayRows(month)));
        Assert.Equal(Money(month.Sum(d => d.Total)), await Shown("TotalSales", Money(month.Sum(d => d.Total))));
        Assert.Equal(month.Sum(d => d.Count).ToString(), await Shown("CustomersTotal", month.Sum(d => d.Count).ToString()));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task APickedRangeListsEveryDayAndADayShowsItsHoursAsChartOrTable()
    {
        var from = DateTime.Today.AddDays(-12);
        var to = DateTime.Today.AddDays(-5);
        await Tap("Sales");
        await Tap("Check sales");
        await WaitFor<DailySalesPage>();
        // Dates are typed in ISO form, and the page then lists every day of the range, empty days
        // included.
        await Type("FromDate", from.ToString("yyyy-MM-dd"));
        await Type("ToDate", to.ToString("yyyy-MM-dd"));
        var days = Days(from, to);
        Assert.Equal(DayRows(days), await Shown("DailySales", DayRows(days)));
        Assert.Equal(Money(days.Sum(d => d.Total)), await Shown("TotalSales", Money(days.Sum(d => d.Total))));

        // Day -6 has sales at 10:23, 12:09 and three from 15:16 to 15:51.
        var day = DateTime.Today.AddDays(-6);
        Dictionary<int, (int Count, decimal Total)> hours;
        lock (Dalvilia.Sync)
        {
            hours = Sales.Where(s => s.ShopId == "11" && LocalTime(s).Date == day).GroupBy(s => LocalTime(s).Hour)
                .ToDictionary(g => g.Key, g => (g.Count(), g.Sum(s => s.Total) / 100m));
        }
        await Tap(day.ToString("dd.MM.yyyy"));
        await WaitFor<HourSalesPage>();
        // The chart runs from the last hour with sales back to the first, with the empty hours
        // between shown as 0(0).
        Assert.Equal(ChartEntries(hours), await Chart(ChartEntries(hours)));

        await Do("back");
        // Saved while back on the daily page, so the next opening of the hour page shows a table
        // instead of the chart.
        await Save(new Dictionary<string, string> { ["showSalesAsTables"] = "1" });
        await Tap(day.ToString("dd.MM.yyyy"));
        await WaitFor<HourSalesPage>();
        string table = HourRows(day);
        Assert.Equal(table, await Shown("SalesTable", table));
        // Shown again, e.g. back from a page on top of it: each hour is listed once.
        await Open(await Ui(() => new ContentPage()));
        await Do("back");
        Assert.Equal(table, await Shown("SalesTable", table));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task AFromDateAfterTodayIsHeldAtTodayAndEachDayIsListedOnce()
    {
        await Tap("Sales");
        await Tap("Check sales");
        await WaitFor<DailySalesPage>();
        // A from date after today with a to date before it: the expected list holds today alone.
        await Type("FromDate", DateTime.Today.AddDays(3).ToString("yyyy-MM-dd"));
        await Type("ToDate", DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd"));
        var days = Days(DateTime.Today, DateTime.Today);
        Assert.Equal(DayRows(days), await Shown("DailySales", DayRows(days)));
    }

    [Fact]
    public async Task AnEarlierRangeThatAnswersLastLeavesTheLaterRangeListed()
    {
        // The app reaches the stand-in through a proxy that holds back the first turnover answer
        // asked for once Hold is set, until Release: the earlier range answers after the later.
        int hold = 0;
        // release lets the held request continue, and answered completes once its response has
        // been written back.
        var release = new TaskCompletionSource();
        var answered = new TaskCompletionSource();
        var builder = WebApplication.CreateBuilder();
        // Port 0 picks a free port; BaseAddress later gives the address to store.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        builder.Logging.ClearProviders();
        await using var proxy = builder.Build();
        using var http = new HttpClient();
        proxy.Run(async ctx =>
        {
            // Exchange also resets hold to 0, so each time the test sets it to 1, only one
            // /turnover request is held.
            bool held = ctx.Request.Path == "/turnover" && Interlocked.Exchange(ref hold, 0) == 1;
            if (held) await release.Task;
            // Forwards the method, path, query, body with its content type, and Authorization to
            // ServerUrl. The status, content type and body of the answer are copied back.
            var forward = new HttpRequestMessage(new HttpMethod(ctx.Request.Method), ServerUrl + ctx.Request.Path + ctx.Request.QueryString);
            if (ctx.Request.ContentType != null)
                forward.Content = new StreamContent(ctx.Request.Body) { Headers = { { "Content-Type", ctx.Request.ContentType } } };
            forward.Headers.TryAddWithoutValidation("Authorization", ctx.Request.Headers.Authorization.ToArray());
            var answer = await http.SendAsync(forward);
            ctx.Response.StatusCode = (int)answer.StatusCode;
            ctx.Response.ContentType = answer.Content.Headers.ContentType?.ToString();
            await answer.Content.CopyToAsync(ctx.Response.Body);
            if (held) answered.SetResult();
        });
        await proxy.StartAsync();
        // Storing the proxy as TestServerAddress routes the app's requests through it.
        await Save(new Dictionary<string, string> { ["TestServerAddress"] = proxy.BaseAddress() });

        await Tap("Sales");
        await Tap("Check sales");
        await WaitFor<DailySalesPage>();
        var month = Days(DateTime.Today.AddDays(-28), DateTime.Today);
        Assert.Equal(DayRows(month), await Shown("DailySales", DayRows(month)));

        // Set only after the first list has arrived, so the request for the day -12 range is the
        // one held.
        Interlocked.Exchange(ref hold, 1);
        await Type("FromDate", DateTime.Today.AddDays(-12).ToString("yyyy-MM-dd"));
        await Type("FromDate", DateTime.Today.AddDays(-20).ToString("yyyy-MM-dd"));
        var days = Days(DateTime.Today.AddDays(-20), DateTime.Today);
        // The later range, from day -20, is listed while the earlier answer is still held back.
        Assert.Equal(DayRows(days), await Shown("DailySales", DayRows(days)));

        release.SetResult();
        // Waits up to 15 seconds for the held answer to be delivered, then lets the screen settle,
        // so an overwrite by it would show in the checks below.
        await answered.Task.WaitAsync(TimeSpan.FromSeconds(15));
        await Screen.Settle();
        Assert.Equal(DayRows(days), await Shown("DailySales", DayRows(days)));
        Assert.Equal(Money(days.Sum(d => d.Total)), await Shown("TotalSales", Money(days.Sum(d => d.Total))));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task ASaleJustAfterMidnightCountsOnItsOwnDay()
    {
        var yesterday = DateTime.Today.AddDays(-1);
        lock (Dalvilia.Sync)
        {
            // The sale falls 40 minutes after yesterday's local midnight. With a one-hour offset
            // that is 23:40 UTC on the day before, so only local dates put it on yesterday.
            // UnitPrice 12900 is 129 in hundredths.
            Sales.Add(new DvSale
            {
                Id = "19999", ShopId = "11",
                Timestamp = new DateTimeOffset(yesterday.AddMinutes(40), Oslo.GetUtcOffset(yesterday)).ToUnixTimeSeconds().ToString(),
                Lines = { new DvSaleLine { Id = "29999", ProductId = "1002", UnitPrice = 12900 } }
            });
        }
        var days = Days(DateTime.Today.AddDays(-28), DateTime.Today);

        // The daily page is opened directly rather than through the tabs.
        await Open(await Ui(() => new DailySalesPage()));
        Assert.Equal(DayRows(days), await Shown("DailySales", DayRows(days)));

        // By the hour too: 00.00 holds the sale, and the next day's first hour is not in it.
        await Save(new Dictionary<string, string> { ["showSalesAsTables"] = "1" });
        await Tap(yesterday.ToString("dd.MM.yyyy"));
        await WaitFor<HourSalesPage>();
        Assert.Equal(HourRows(yesterday), await Shown("SalesTable", HourRows(yesterday)));
        // Rows run newest hour first, so the last row is midnight, holding the single 129 NOK
        // sale.
        Assert.StartsWith("00.00 | 129 NOK | 1", HourRows(yesterday).Split('\n')[^1]);
    }
}

/// <summary>
/// A SmartStore store (company 10, store 1, user ola) on the hosted service path with the
/// router's Basic authentication.
/// </summary>
public class SmartStoreSalesTests : ShopClockTest
{
    /// <summary>
    /// The settings a validated licence with the KPI module leaves, including the item service
    /// login and the router pair that Ask also uses.
    /// </summary>
    static readonly Dictionary<string, string> sLicence = new()
    {
        // What a validated SmartStore licence with the "KPI figures" module stores.
        ["BackofficeType"] = "SmartStore",
        ["ItemSourceType"] = "SmartStore",
        ["LicenseKey"] = "SS-1000-0001",
        ["LicensePassword"] = "sentrum",
        ["LicenseName"] = "Sentrum",
        ["LicenseStatus"] = "OK",
        ["ItemStoreNumber"] = "1",
        ["ItemUserName"] = "ola",
        ["ItemPassword"] = "ola123",
        ["ItemCompany"] = "10",
        ["UserNameForRouter"] = "router",
        ["PasswordForRouter"] = "routerpw",
        ["SmartStoreIsLocallyInstalled"] = "0",
        ["Currency"] = "NOK",
        ["UseKPI"] = "true",
        ["Modules"] = "[{\"ModuleName\":\"KPI figures\",\"ModuleParameters\":[{\"ParameterName\":\"Enabled\",\"ParameterValue\":\"1\"}]}]",
    };

    /// <summary>
    /// new(sLicence) copies the static dictionary, so adding ItemServerAddress per test never
    /// changes the shared one.
    /// </summary>
    protected override Dictionary<string, string> StoredSettings => new(sLicence) { ["ItemServerAddress"] = ServerUrl };

    /// <summary>The store's answer to a sales prog, asked directly of the stand-in.</summary>
    async Task<JsonArray> Ask(string prog)
    {
        using var client = new HttpClient();
        // Basic authentication with the router user and password from the licence settings.
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String("router:routerpw"u8.ToArray()));
        string url = ServerUrl.TrimEnd('/') + "/restapi/serviceapi.php?uid=ola&pwd=ola123&company=10&store=1&prog=" + prog;
        // The answer is a JSON array with one object per row.
        return (JsonArray)JsonNode.Parse(await client.GetStringAsync(url))!;
    }

    /// <summary>
    /// Amounts may use a comma as decimal separator. It is replaced before invariant parsing, so
    /// "129,50" reads as 129.50.
    /// </summary>
    static decimal Kroner(JsonNode? n) => decimal.Parse(n!.ToString().Replace(',', '.'), CultureInfo.InvariantCulture);

    [Fact]
    public async Task TheStartRefusesTheLicenceAndBehindItTheStoreShowsItsSales()
    {
        // At the start TopTabPage validates the licence again; the service refuses and every
        // stored licence setting is removed: the Sales tab shows the phrases, as with no back office.
        await Tap("Sales");
        await WaitFor<StartPage>();
        Assert.Contains(Host.Dialogs, d => d.Contains("No license loaded"));
        string screen = await ScreenText();
        Assert.Contains("Start page phrase 1", screen);
        Assert.DoesNotContain("Check sales", screen);

        // The start-up check has removed the licence, so it is saved again here. Leaving the tab
        // and coming back then shows the start page with sales.
        await Save(StoredSettings);
        await Tap("Menu");
        await Tap("Sales");
        var today = DateTime.Today;
        // para1 and para2 are the first and last day as yyyyMMdd. Salg is summed as the amount and
        // Antall as customers.
        var week = await Ask($"OMSETNING-DAG&para1={today.AddDays(-6):yyyyMMdd}&para2={today:yyyyMMdd}");
        decimal total = week.Sum(r => Kroner(r!["Salg"]));
        int customers = week.Sum(r => int.Parse(r!["Antall"]!.ToString()));
        Assert.Equal(Money(total), await Shown("TotalSale", Money(total)));
        Assert.Equal(customers.ToString(), await Shown("NumberOfCustomers", customers.ToString()));

        await Tap("Check sales");
        await WaitFor<DailySalesPage>();
        // Dato arrives as dd/MM/yy and becomes the DateTime that DayRows sorts and prints.
        var month = (await Ask($"OMSETNING-DAG&para1={today.AddDays(-28):yyyyMMdd}&para2={today:yyyyMMdd}"))
            .Select(r => (DateTime.ParseExact(r!["Dato"]!.ToString(), "dd/MM/yy", CultureInfo.InvariantCulture), int.Parse(r["Antall"]!.ToString()), Kroner(r["Salg"])));
        Assert.Equal(DayRows(month), await Shown("DailySales", DayRows(month)));
        Assert.Equal(Money(month.Sum(d => d.Item3)), await Shown("TotalSales", Money(month.Sum(d => d.Item3))));

        var yesterday = today.AddDays(-1);
        // Time is the hour key and Kunder the customer count; a repeated hour would make
        // ToDictionary throw.
        var hours = (await Ask($"OMSETNING-TIME&para1={yesterday:yyyyMMdd}"))
            .ToDictionary(r => int.Parse(r!["Time"]!.ToString()), r => (int.Parse(r!["Kunder"]!.ToString()), Kroner(r["Salg"])));
        await Tap(yesterday.ToString("dd.MM.yyyy"));
        await WaitFor<HourSalesPage>();
        Assert.Equal(ChartEntries(hours), await Chart(ChartEntries(hours)));
        Assert.Empty(Host.Errors);
    }
}
