// Stands in for the SmartStore service API: the store server's REST gateway that the app's
// SmartStore clients call (MinMaxClient, CustomerOrderClient, CampaignClient, CSTransferClient,
// CSAddItemFromMasterClient, and the SmartStore clients still to be written: CSRestClient,
// CSStockLevelClient, SmartStoreTurnoverClient). State lives in memory, fresh per
// MapSmartStore call, seeded from Seed/smartstore.json.
//
// THE CONTRACT (client writers: follow this)
//
// Paths: GET (and POST for TELLING-SEND) on
//   /Run/RESTAPI             the locally installed server (SmartStoreIsLocallyInstalled == "1", http://)
//   /restapi/serviceapi.php  the hosted service (https:// when the address has no scheme)
// Both serve the same progs. A path listed under "routerAuth" in the seed (here the service
// path, user "router", password "routerpw") needs `Authorization: Basic b64(user:password)`;
// without it, or with other credentials, the answer is HTTP 401. The local path needs none.
//
// Query: company (always; must be the seed's company), store (every prog but INT-OVF-FILIAL),
// uid and pwd (required where marked [login]; when sent to any other prog they are checked
// too; the user must have access to the store), prog, para1, para2, ... Values arrive
// URL-decoded; codes (barcodes, item numbers) are compared with spaces removed. A parameter
// given twice counts with its last value, as a PHP gateway reads it (OPPRETT-ETIKETT's para2 is
// the one exception, see there).
//
// Errors: HTTP 200 with {"ERROR":"<text>"} (written without spaces, so a client's
// Contains("{\"ERROR\":") test finds it). Unknown prog, wrong company/store/user, unknown item
// and bad parameters all answer this way.
//
// Shapes used below:
//   Item = the SmartStoreItem that CheckPointJsonItem.setFromSmartStoreJSON reads:
//     {"ArticleName","ArticleName2","ArticleHierarchyId","ArticleHierarchyName","BrandId",
//      "BrandName","SupplierName","ArticleId","ArticleExternalId","ItemNumber","OrderingNumber",
//      "ImageURL","VatRate","Enhet","AntPrEnhet","MinBesAnt",
//      "AEnhet":[{"Enhet","Enhet-beskr","Antall-i-enhet"}],"responsId","ResponsEnhet",
//      "ResponsEnhetAntall","responsPrice","depositAmount" ("0.0" = no deposit),"Price",
//      "CostPrice","ActiveCampaignNames","AvailableStock","StockLocation","UtgaatLev" ("0" ok,
//      "1" expired at supplier),"BesPunkt" (min),"BesMax" (max),"PriceFromDate","PriceToDate"
//      (dd.MM.yyyy, only while a campaign runs),"OriginalPrice" (normal price during a campaign),
//      "EAN":[{"Barcode","CostPrice","Price","PriceFromDate","PriceToDate","OriginalPrice",
//              "ActiveCampaignNames","AvailableStock","StockLocation","UtgaatLev","BesPunkt",
//              "BesMax"}]}   one EAN row per barcode, never empty.
//     Money is "69,90" (comma, two decimals); stock is "24.000"; every field is a string, never null.
//   ItemList = {"Antall":"<total hits>","Varer":[Item,...]}
//
// Progs the existing clients call:
//   MINMAX [login]         para1=barcode, para2=min, para3=max -> {"Oppdatert":"1"}; sets the
//                          store item's BesPunkt/BesMax (min <= max unless max is 0).
//   KUNDE-ORDRE-KUN        para1=customer number -> {"kun-navn","kun-adr1","kun-adr2","kun-post",
//                          "kun-nr","kun-prosjekt" ("1" = a project must be chosen, else "0")}
//   KUNDE-ORDRE-KUN-LISTE  para1=text (every word must occur in name, number, address or post;
//                          empty = all) -> [customer,...]
//   KUNDE-ORDRE-SEL-LISTE  -> the store's sellers [{"sel-navn","sel-nr"}]
//   KUNDE-ORDRE-PRJ-LISTE  para1=customer number -> [{"prj-navn","prj-nr"}]
//   KAMP-IMP-INIT          para1=campaign number -> {"Svar":"<name> dd.MM.yyyy - dd.MM.yyyy, N varer"};
//                          ERROR when unknown, ended, or not for this store.
//   INT-OVF-INIT           para1=device GUID (registered) -> {"Svar":"<main store number>"}
//   INT-OVF-FILIAL         (no store) -> [{"Filial-Navn","Filial-Nr"}] every store of the company
//   ITEM-HK [login]        para1=barcode/item number -> {"MELDING":...}; copies the item from the
//                          head-office register into the store (price = head-office price,
//                          stock 0). Already in the store: MELDING too. Unknown: ERROR.
//   OPPDATER-UTPRIS [login] hosted: para1=request GUID, para2=barcode, para3=price in hundredths
//                          ("1250" = 12,50); local: para1=barcode, para3=price -> {"OK"}
//                          (the literal the client expects). Sets the store's normal price.
//   ETIKETT-FORMAT [login] -> {"Butikk":"<nr> <name>","Etikett":[{"Etikett Format","Beskrivelse","Type Skriver"}]}
//   OPPRETT-ETIKETT [login] para1=label type ("1" = shelf label), para2=user and para2=item
//                          (the client sends para2 twice: the first is the user, the last the
//                          responsId/barcode; with one para2 it is the item), para3=format,
//                          para4=number of labels -> {"OK"}; the order is kept (ETIKETT-ORDRE-LISTE).
//
// Progs for the clients still to be written (all [login], all need store):
//   VARE-INFO     para1=barcode, item number, ArticleId or responsId (a 12-digit code also
//                 matches its 13-digit form with a leading 0 and back) -> ItemList of the
//                 store's matches (one barcode may hit more than one item: 7041234100992).
//                 ERROR when nothing in the store matches (the text says whether the item is in
//                 the head-office register, where ITEM-HK can fetch it).        [GetItem, GetItemByID, SearchForScannedItem]
//   VARE-SOK      para1=text (>= 2 characters; every word must occur in name, name 2, brand,
//                 group, item number or a barcode), para2=skip (default 0), para3=max (0 or
//                 empty = all) -> ItemList ("Antall" = hits before paging), sorted by name.  [SearchForArticles]
//   VARE-EKSTRA   para1=code -> [{"fieldName","fieldValue"}] (may be empty)           [GetItemExtraInfo]
//   ARSAK-LISTE   -> [{"Kode","Tekst"}] for ReasonCode.setFromCS                     [GetReasonCodes]
//   LAGER-FILIAL  para1=code -> [{"Filial-Nr","Filial-Navn","Beholdning":"12.000"}], one row
//                 per store that carries the item                                   [CSStockLevelClient: ShopName, CurrentStock]
//   OMSETNING-DAG para1=from date, para2=to date (inclusive; yyyyMMdd, also yyyy-MM-dd,
//                 dd.MM.yyyy, dd/MM/yy) -> [{"Antall":"<customers>","Dato":"dd/MM/yy","Salg":"12345,50"}]
//                 one row per day with sales, oldest first                         [Turnover.setValuesFromSmartStore]
//   OMSETNING-TIME para1=date -> [{"Kunder":"14","Time":"9","Salg":"1905,40"}] one row per
//                 hour with sales (Time = hour after midnight)                      [Turnover.setValuesFromSmartStoreHour]
//   TELLING-SEND  POST, body = the Utilities.ItemCount as JsonConvert.SerializeObject writes it,
//                 Content-Type application/json; para1=CountMode name (e.g. "InventoryCount";
//                 a number is read as the enum value; missing = the body's countMode)
//                 -> {"MELDING":"Mottatt ...","Nr":"<number>"}. Each row's item is found by
//                 items[].item.item.Barcode (else ItemNumber, responsId, ArticleId); quantity =
//                 floatItemCount when not 0, else itemCount (RequestForTransfer: expectedCount).
//                 Checks: guid present and not sent before, at least one row, every item in
//                 the store; Return/StockAdjustments: every row has a known reasoncode;
//                 StoreTransfer: targetStoreId is another store; CustomerOrders: known
//                 customerNumber, a sellerNumber of this store, projectNumber of that customer
//                 (required when kun-prosjekt is "1"). Stock: InventoryCount/FullCount set the
//                 counted items' stock; GoodsReceived/GoodsReceivedFromOrder/
//                 IncomingStoreTransfer add; Return and AcceptTransfers subtract;
//                 StockAdjustments add the signed quantity; StoreTransfer moves stock from this
//                 store to targetStoreId (transferFromMainStore: from targetStoreId to this
//                 store); Ordering, CustomerOrders, Campaigns, RequestForTransfer and
//                 SupportedCount are kept without a stock change.                  [sendCount]
//   ENDRINGER     para1=since (yyyyMMddHHmmss, local time; also yyyyMMdd or ISO), para2="1" to
//                 count stock changes too -> {"Antall","Tidspunkt":"<now, yyyyMMddHHmmss, for the
//                 next call>","Varer":[Item,...]}: store items added, repriced, min/max changed,
//                 whose campaign started or ended since then (and, with para2=1, whose stock moved).  [SearchForChanges]
//   TELLING-LISTE para1=CountMode name (optional) -> the counts received for the store:
//                 [{"Nr","Type","Guid","Referanse","Butikk","Til-Butikk","Kunde-Nr","Selger-Nr",
//                   "Prosjekt-Nr","Bruker","Tidspunkt","Linjer":[{"ArticleId","Strekkode","Antall","Aarsak"}]}]
//   ETIKETT-ORDRE-LISTE -> the store's label orders [{"Nr","Bruker","ArticleId","Strekkode",
//                 "Format","Antall","Type","Tidspunkt"}]
#nullable enable
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace BackOffice;

public static class SmartStoreApi
{
    public const string LocalPath = "/Run/RESTAPI";
    public const string ServicePath = "/restapi/serviceapi.php";

    /// <summary>
    /// Maps both SmartStore paths onto one fresh state loaded from seedDir/smartstore.json.
    /// </summary>
    public static void MapSmartStore(this IEndpointRouteBuilder app, string seedDir)
    {
        var state = new State(Path.Combine(seedDir, "smartstore.json"));
        foreach (var path in new[] { LocalPath, ServicePath })
        {
            string p = path;
            app.MapMethods(p, new[] { "GET", "POST" }, (HttpContext ctx) => state.Handle(ctx, p));
        }
    }

    static readonly JsonSerializerOptions sJson = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    static readonly string[] sCountModes = { "InventoryCount", "GoodsReceived", "Ordering", "Return", "StoreTransfer",
        "Campaigns", "CustomerOrders", "StockAdjustments", "FullCount", "GoodsReceivedFromOrder", "SupportedCount",
        "IncomingStoreTransfer", "RequestForTransfer", "AcceptTransfers", "NotDefined" };

    sealed record Reply(int Status, string Body);

    sealed class User { public string Uid = "", Pwd = "", Name = ""; public HashSet<string> Stores = new(); }
    sealed class Seller { public string Number = "", Name = ""; }
    sealed class LabelFormat { public string Format = "", Description = "", Printer = ""; }
    sealed class HourSale { public int Hour, Customers; public decimal Amount; }
    sealed class StoreItem
    {
        public decimal Price, Stock, Min, Max;
        public string Location = "", Status = "0";
        public DateTime Changed, StockChanged;
    }
    sealed class Store
    {
        public string Number = "", Name = "";
        public List<Seller> Sellers = new();
        public List<LabelFormat> LabelFormats = new();
        public Dictionary<string, StoreItem> Items = new();
        public SortedDictionary<DateTime, List<HourSale>> Sales = new();
    }
    sealed class Unit { public string Code = "", Description = ""; public decimal NumberInUnit; }
    sealed class Article
    {
        public string Id = "", ItemNumber = "", ResponsId = "", Name = "", Name2 = "", HierarchyId = "", HierarchyName = "",
            BrandId = "", BrandName = "", Supplier = "", OrderingNumber = "", Vat = "", Unit = "STK";
        public decimal MinOrder = 1, Deposit, CostPrice, HkPrice;
        public List<Unit> Units = new();
        public List<string> Barcodes = new();
        public List<KeyValuePair<string, string>> Extra = new();
    }
    sealed class Campaign
    {
        public string Number = "", Name = "";
        public DateTime From, To;
        public HashSet<string> Stores = new();
        public Dictionary<string, decimal> Prices = new();
        public bool AppliesTo(string store) => Stores.Count == 0 || Stores.Contains(store);
    }
    sealed class Customer
    {
        public string Number = "", Name = "", Addr1 = "", Addr2 = "", Post = "";
        public bool ProjectRequired;
        public List<Seller> Projects = new();
    }
    sealed class CountLine { public string ArticleId = "", Barcode = "", Reason = ""; public decimal Qty; }
    sealed class CountRecord
    {
        public int Nr;
        public string Mode = "", Guid = "", Reference = "", Store = "", Target = "", Customer = "", Seller = "", Project = "", User = "";
        public DateTime Time;
        public List<CountLine> Lines = new();
    }
    sealed class LabelOrder
    {
        public int Nr, Count;
        public string Store = "", User = "", ArticleId = "", Barcode = "", Format = "", Type = "";
        public DateTime Time;
    }
    sealed class Call
    {
        public IQueryCollection Query = null!;
        public User? User;
        public Store Store = null!;
        public string? Body;
        // A repeated parameter gives its last value, as the PHP gateway does.
        public string Para(int n) => Last(Query, "para" + n);
        public string[] Paras(int n) => Query["para" + n].Select(v => (v ?? "").Trim()).ToArray();
    }
    sealed record Prog(bool NeedsLogin, bool NeedsStore, Func<Call, Reply> Run);

    sealed class State
    {
        readonly object mLock = new();
        readonly string mCompany, mCompanyName, mMainStore;
        readonly Dictionary<string, (string User, string Password)> mRouterAuth = new(StringComparer.OrdinalIgnoreCase);
        readonly List<User> mUsers = new();
        readonly SortedDictionary<string, Store> mStores = new(StringComparer.Ordinal);
        readonly List<KeyValuePair<string, string>> mReasonCodes = new();
        readonly List<Customer> mCustomers = new();
        readonly List<Campaign> mCampaigns = new();
        readonly List<Article> mArticles = new();
        readonly List<CountRecord> mCounts = new();
        readonly List<LabelOrder> mLabelOrders = new();
        readonly Dictionary<string, string> mDevices = new();
        readonly Dictionary<string, Prog> mProgs;
        int mNextCount = 1, mNextLabel = 1;

        public State(string seedFile)
        {
            var seed = JsonNode.Parse(File.ReadAllText(seedFile))!.AsObject();
            var now = DateTime.Now;
            var today = DateTime.Today;

            mCompany = S(seed["company"], "number");
            mCompanyName = S(seed["company"], "name");
            mMainStore = S(seed, "mainStore");
            if (seed["routerAuth"] is JsonObject ra)
                foreach (var kv in ra)
                    mRouterAuth[kv.Key] = (S(kv.Value, "user"), S(kv.Value, "password"));
            foreach (var u in Arr(seed["users"]))
                mUsers.Add(new User { Uid = S(u, "uid"), Pwd = S(u, "pwd"), Name = S(u, "name"), Stores = Arr(u!["stores"]).Select(x => x!.ToString()).ToHashSet() });
            foreach (var r in Arr(seed["reasonCodes"]))
                mReasonCodes.Add(new(S(r, "Kode"), S(r, "Tekst")));
            foreach (var c in Arr(seed["customers"]))
                mCustomers.Add(new Customer
                {
                    Number = S(c, "number"), Name = S(c, "name"), Addr1 = S(c, "addr1"), Addr2 = S(c, "addr2"), Post = S(c, "post"),
                    ProjectRequired = c!["projectRequired"]?.GetValue<bool>() ?? false,
                    Projects = Arr(c["projects"]).Select(p => new Seller { Number = S(p, "number"), Name = S(p, "name") }).ToList()
                });
            foreach (var c in Arr(seed["campaigns"]))
                mCampaigns.Add(new Campaign
                {
                    Number = S(c, "number"), Name = S(c, "name"),
                    From = today.AddDays(I(c, "fromDay")), To = today.AddDays(I(c, "toDay")),
                    Stores = Arr(c!["stores"]).Select(x => x!.ToString()).ToHashSet(),
                    Prices = (c["prices"] as JsonObject ?? new JsonObject()).ToDictionary(kv => kv.Key, kv => kv.Value!.GetValue<decimal>())
                });
            foreach (var s in Arr(seed["stores"]))
            {
                var store = new Store { Number = S(s, "number"), Name = S(s, "name") };
                store.Sellers = Arr(s!["sellers"]).Select(x => new Seller { Number = S(x, "number"), Name = S(x, "name") }).ToList();
                store.LabelFormats = Arr(s["labelFormats"]).Select(x => new LabelFormat { Format = S(x, "format"), Description = S(x, "description"), Printer = S(x, "printer") }).ToList();
                if (s["sales"] is JsonObject sales)
                    GenerateSales(store, sales, now);
                mStores[store.Number] = store;
            }
            foreach (var a in Arr(seed["articles"]))
            {
                var art = new Article
                {
                    Id = S(a, "id"), ItemNumber = S(a, "itemNumber"), ResponsId = S(a, "responsId"), Name = S(a, "name"), Name2 = S(a, "name2"),
                    HierarchyId = S(a, "hierarchyId"), HierarchyName = S(a, "hierarchyName"), BrandId = S(a, "brandId"), BrandName = S(a, "brandName"),
                    Supplier = S(a, "supplier"), OrderingNumber = S(a, "orderingNumber"), Vat = S(a, "vat"), Unit = S(a, "unit", "STK"),
                    MinOrder = D(a, "minOrder", 1), Deposit = D(a, "deposit"), CostPrice = D(a, "costPrice"), HkPrice = D(a, "hkPrice"),
                    Units = Arr(a!["units"]).Select(u => new Unit { Code = S(u, "unit"), Description = S(u, "description"), NumberInUnit = D(u, "numberInUnit", 1) }).ToList(),
                    Barcodes = Arr(a["barcodes"]).Select(x => x!.ToString()).ToList(),
                    Extra = (a["extra"] as JsonObject ?? new JsonObject()).Select(kv => new KeyValuePair<string, string>(kv.Key, kv.Value?.ToString() ?? "")).ToList()
                };
                mArticles.Add(art);
                if (a["stores"] is JsonObject perStore)
                    foreach (var kv in perStore)
                    {
                        if (!mStores.TryGetValue(kv.Key, out var st))
                            throw new InvalidDataException($"smartstore.json: article {art.Id} names unknown store {kv.Key}");
                        var changed = now.AddDays(-I(kv.Value, "changedDaysAgo"));
                        st.Items[art.Id] = new StoreItem
                        {
                            Price = D(kv.Value, "price", art.HkPrice), Stock = D(kv.Value, "stock"), Min = D(kv.Value, "min"), Max = D(kv.Value, "max"),
                            Location = S(kv.Value, "location"), Status = S(kv.Value, "status", "0"), Changed = changed, StockChanged = changed
                        };
                    }
            }

            mProgs = new(StringComparer.OrdinalIgnoreCase)
            {
                ["MINMAX"] = new(true, true, MinMax),
                ["KUNDE-ORDRE-KUN"] = new(false, true, LookupCustomer),
                ["KUNDE-ORDRE-KUN-LISTE"] = new(false, true, SearchCustomers),
                ["KUNDE-ORDRE-SEL-LISTE"] = new(false, true, Sellers),
                ["KUNDE-ORDRE-PRJ-LISTE"] = new(false, true, Projects),
                ["KAMP-IMP-INIT"] = new(false, true, CampaignInit),
                ["INT-OVF-INIT"] = new(false, true, TransferInit),
                ["INT-OVF-FILIAL"] = new(false, false, TransferStores),
                ["ITEM-HK"] = new(true, true, ItemFromHeadOffice),
                ["OPPDATER-UTPRIS"] = new(true, true, UpdatePrice),
                ["ETIKETT-FORMAT"] = new(true, true, LabelFormats),
                ["OPPRETT-ETIKETT"] = new(true, true, OrderLabels),
                ["VARE-INFO"] = new(true, true, ItemInfo),
                ["VARE-SOK"] = new(true, true, ItemSearch),
                ["VARE-EKSTRA"] = new(true, true, ItemExtra),
                ["ARSAK-LISTE"] = new(true, true, ReasonCodes),
                ["LAGER-FILIAL"] = new(true, true, StockPerStore),
                ["OMSETNING-DAG"] = new(true, true, DailyTurnover),
                ["OMSETNING-TIME"] = new(true, true, HourlyTurnover),
                ["TELLING-SEND"] = new(true, true, ReceiveCount),
                ["TELLING-LISTE"] = new(true, true, ListCounts),
                ["ETIKETT-ORDRE-LISTE"] = new(true, true, ListLabelOrders),
                ["ENDRINGER"] = new(true, true, Changes),
            };
        }

        /// <summary>
        /// Hourly sales for the last 30 days and today's finished hours: the store's hour profile
        /// times its weekday factor, with a small fixed variation per day and hour.
        /// </summary>
        static void GenerateSales(Store store, JsonObject sales, DateTime now)
        {
            var factors = Arr(sales["weekdayFactors"]).Select(f => f!.GetValue<decimal>()).ToArray();
            var hours = Arr(sales["hours"]).Select(h => new HourSale { Hour = I(h, "hour"), Customers = I(h, "customers"), Amount = D(h, "amount") }).ToList();
            int storeSeed = store.Number.Sum(ch => ch);
            for (int offset = 0; offset <= 30; offset++)
            {
                var day = now.Date.AddDays(-offset);
                decimal factor = factors.Length == 7 ? factors[((int)day.DayOfWeek + 6) % 7] : 1;
                if (factor <= 0) continue;
                var rows = new List<HourSale>();
                foreach (var h in hours)
                {
                    if (offset == 0 && h.Hour >= now.Hour) continue;
                    decimal variation = 1 + ((offset * 37 + h.Hour * 11 + storeSeed) % 21 - 10) / 100m;
                    int customers = (int)Math.Round(h.Customers * factor * variation);
                    if (customers <= 0) continue;
                    rows.Add(new HourSale { Hour = h.Hour, Customers = customers, Amount = Math.Round(h.Amount * factor * variation, 2) });
                }
                if (rows.Count > 0) store.Sales[day] = rows;
            }
        }

        public async Task Handle(HttpContext ctx, string path)
        {
            string? body = null;
            if (HttpMethods.IsPost(ctx.Request.Method))
            {
                using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
                body = await reader.ReadToEndAsync();
            }
            Reply reply;
            lock (mLock)
            {
                reply = Dispatch(ctx, path, body);
            }
            ctx.Response.StatusCode = reply.Status;
            if (reply.Status == StatusCodes.Status401Unauthorized)
                ctx.Response.Headers.WWWAuthenticate = "Basic realm=\"SmartStore\"";
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(reply.Body, Encoding.UTF8);
        }

        Reply Dispatch(HttpContext ctx, string path, string? body)
        {
            if (mRouterAuth.TryGetValue(path, out var router) && !BasicMatches(ctx.Request.Headers.Authorization.ToString(), router))
                return new Reply(StatusCodes.Status401Unauthorized, Json(new JsonObject { ["ERROR"] = "Ingen tilgang til ruteren" }));

            var q = ctx.Request.Query;
            string prog = Last(q, "prog");
            if (prog == "") return Error("Mangler prog");
            string company = Last(q, "company");
            if (company != mCompany) return Error($"Ukjent firma: {company}");
            if (!mProgs.TryGetValue(prog, out var def)) return Error($"Ukjent program: {prog}");

            string uid = q["uid"].LastOrDefault() ?? "", pwd = q["pwd"].LastOrDefault() ?? "";
            User? user = null;
            if (def.NeedsLogin || uid != "" || pwd != "")
            {
                if (uid == "") return Error("Mangler brukernavn");
                user = mUsers.FirstOrDefault(u => u.Uid == uid && u.Pwd == pwd);
                if (user == null) return Error("Feil brukernavn eller passord");
            }
            var call = new Call { Query = q, User = user, Body = body };
            if (def.NeedsStore)
            {
                string storeNo = Last(q, "store");
                if (!mStores.TryGetValue(storeNo, out var store)) return Error($"Ukjent butikk: {storeNo}");
                if (user != null && !user.Stores.Contains(storeNo)) return Error($"Brukeren {user.Uid} har ikke tilgang til butikk {storeNo}");
                call.Store = store;
            }
            if (prog.Equals("TELLING-SEND", StringComparison.OrdinalIgnoreCase) && body == null)
                return Error("TELLING-SEND må sendes med POST");
            return def.Run(call);
        }

        static bool BasicMatches(string header, (string User, string Password) expected)
        {
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return false;
            try
            {
                string decoded = Encoding.ASCII.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                return decoded == expected.User + ":" + expected.Password;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        // ---------- existing clients' progs ----------

        Reply MinMax(Call c)
        {
            var (article, error) = UniqueInStore(c.Store, c.Para(1));
            if (article == null) return Error(error!);
            if (!TryDec(c.Para(2), out var min) || !TryDec(c.Para(3), out var max) || min < 0 || max < 0)
                return Error($"Ugyldig min/maks: '{c.Para(2)}' / '{c.Para(3)}'");
            if (max > 0 && min > max) return Error("Min kan ikke være større enn maks");
            var si = c.Store.Items[article.Id];
            si.Min = min;
            si.Max = max;
            si.Changed = DateTime.Now;
            return Ok(new JsonObject { ["Oppdatert"] = "1" });
        }

        Reply LookupCustomer(Call c)
        {
            string number = c.Para(1);
            var cust = mCustomers.FirstOrDefault(x => x.Number == number);
            return cust == null ? Error($"Ukjent kunde: {number}") : Ok(CustomerJson(cust));
        }

        Reply SearchCustomers(Call c)
        {
            var words = Words(c.Para(1));
            var hits = mCustomers.Where(x => words.All(w => Has(w, x.Name, x.Number, x.Addr1, x.Addr2, x.Post)))
                .OrderBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase);
            return Ok(new JsonArray(hits.Select(x => (JsonNode)CustomerJson(x)).ToArray()));
        }

        Reply Sellers(Call c) =>
            Ok(new JsonArray(c.Store.Sellers.Select(s => (JsonNode)new JsonObject { ["sel-navn"] = s.Name, ["sel-nr"] = s.Number }).ToArray()));

        Reply Projects(Call c)
        {
            string number = c.Para(1);
            var cust = mCustomers.FirstOrDefault(x => x.Number == number);
            if (cust == null) return Error($"Ukjent kunde: {number}");
            return Ok(new JsonArray(cust.Projects.Select(p => (JsonNode)new JsonObject { ["prj-navn"] = p.Name, ["prj-nr"] = p.Number }).ToArray()));
        }

        Reply CampaignInit(Call c)
        {
            string number = c.Para(1).Replace(" ", "");
            var camp = mCampaigns.FirstOrDefault(x => x.Number == number);
            if (camp == null) return Error($"Ukjent kampanje: {number}");
            if (!camp.AppliesTo(c.Store.Number)) return Error($"Kampanje {number} gjelder ikke butikk {c.Store.Number}");
            if (camp.To < DateTime.Today) return Error($"Kampanje {number} er avsluttet");
            return Ok(new JsonObject { ["Svar"] = $"{camp.Name} {camp.From:dd.MM.yyyy} - {camp.To:dd.MM.yyyy}, {camp.Prices.Count} varer" });
        }

        Reply TransferInit(Call c)
        {
            string device = c.Para(1);
            if (device == "") return Error("Mangler enhets-ID");
            mDevices[device] = c.Store.Number;
            return Ok(new JsonObject { ["Svar"] = mMainStore });
        }

        Reply TransferStores(Call c) =>
            Ok(new JsonArray(mStores.Values.Select(s => (JsonNode)new JsonObject { ["Filial-Navn"] = s.Name, ["Filial-Nr"] = s.Number }).ToArray()));

        Reply ItemFromHeadOffice(Call c)
        {
            string code = c.Para(1);
            var matches = Match(code).ToList();
            if (matches.Count == 0) return Error($"Finner ikke varen {code} i hovedregisteret");
            var missing = matches.Where(a => !c.Store.Items.ContainsKey(a.Id)).ToList();
            if (missing.Count == 0)
                return Ok(new JsonObject { ["MELDING"] = $"{matches[0].Name} finnes allerede i butikk {c.Store.Number}" });
            if (missing.Count > 1) return Error($"Strekkoden {code} er ikke entydig");
            var art = missing[0];
            var now = DateTime.Now;
            c.Store.Items[art.Id] = new StoreItem { Price = art.HkPrice, Stock = 0, Min = 0, Max = 0, Status = "0", Changed = now, StockChanged = now };
            return Ok(new JsonObject { ["MELDING"] = $"{art.Name} er hentet fra hovedregisteret til butikk {c.Store.Number}" });
        }

        Reply UpdatePrice(Call c)
        {
            // Hosted clients send a request GUID in para1 and the barcode in para2; local ones the barcode in para1.
            string code = c.Query.ContainsKey("para2") ? c.Para(2) : c.Para(1);
            var (article, error) = UniqueInStore(c.Store, code);
            if (article == null) return Error(error!);
            string hundredths = c.Para(3);
            if (hundredths == "" || !hundredths.All(char.IsDigit) || hundredths.Length > 9)
                return Error($"Ugyldig pris: '{hundredths}' (oppgis i øre, f.eks. 1250)");
            decimal price = decimal.Parse(hundredths, Inv) / 100m;
            if (price <= 0) return Error("Prisen må være større enn 0");
            var si = c.Store.Items[article.Id];
            si.Price = price;
            si.Changed = DateTime.Now;
            return new Reply(200, "{\"OK\"}");
        }

        Reply LabelFormats(Call c) => Ok(new JsonObject
        {
            ["Butikk"] = $"{c.Store.Number} {c.Store.Name}",
            ["Etikett"] = new JsonArray(c.Store.LabelFormats.Select(f => (JsonNode)new JsonObject
            {
                ["Etikett Format"] = f.Format, ["Beskrivelse"] = f.Description, ["Type Skriver"] = f.Printer
            }).ToArray())
        });

        Reply OrderLabels(Call c)
        {
            var p2 = c.Paras(2);
            if (p2.Length == 0 || p2[^1] == "") return Error("Mangler vare (para2)");
            string code = p2[^1];
            string user = p2.Length >= 2 && p2[0] != "" ? p2[0] : c.User!.Uid;
            var (article, error) = UniqueInStore(c.Store, code);
            if (article == null) return Error(error!);
            string format = c.Para(3);
            if (!c.Store.LabelFormats.Any(f => f.Format == format)) return Error($"Ukjent etikettformat: {format}");
            if (!int.TryParse(c.Para(4), NumberStyles.None, Inv, out int count) || count < 1 || count > 999)
                return Error($"Ugyldig antall etiketter: '{c.Para(4)}'");
            mLabelOrders.Add(new LabelOrder
            {
                Nr = mNextLabel++, Store = c.Store.Number, User = user, ArticleId = article.Id, Barcode = article.Barcodes.FirstOrDefault() ?? "",
                Format = format, Count = count, Type = c.Para(1), Time = DateTime.Now
            });
            return new Reply(200, "{\"OK\"}");
        }

        // ---------- progs for the clients still to be written ----------

        Reply ItemInfo(Call c)
        {
            string code = c.Para(1);
            // A code that the store doesn't hold is no error: it finds no items.
            var inStore = Match(code).Where(a => c.Store.Items.ContainsKey(a.Id)).ToList();
            return Ok(ItemList(inStore.Count, inStore, c.Store));
        }

        Reply ItemSearch(Call c)
        {
            string text = c.Para(1);
            if (text.Length < 2) return Error("Søketeksten må ha minst 2 tegn");
            int skip = 0, max = 0;
            if (c.Para(2) != "" && (!int.TryParse(c.Para(2), out skip) || skip < 0)) return Error($"Ugyldig para2 (hopp over): {c.Para(2)}");
            if (c.Para(3) != "" && (!int.TryParse(c.Para(3), out max) || max < 0)) return Error($"Ugyldig para3 (maks): {c.Para(3)}");
            var words = Words(text);
            var hits = mArticles.Where(a => c.Store.Items.ContainsKey(a.Id))
                .Where(a => words.All(w => Has(w, new[] { a.Name, a.Name2, a.BrandName, a.HierarchyName, a.ItemNumber }.Concat(a.Barcodes).ToArray())))
                .OrderBy(a => a.Name, StringComparer.CurrentCultureIgnoreCase).ThenBy(a => a.Name2, StringComparer.CurrentCultureIgnoreCase)
                .ToList();
            IEnumerable<Article> page = hits.Skip(skip);
            if (max > 0) page = page.Take(max);
            return Ok(ItemList(hits.Count, page, c.Store));
        }

        Reply ItemExtra(Call c)
        {
            var (article, error) = FirstInStore(c.Store, c.Para(1));
            if (article == null) return Error(error!);
            return Ok(new JsonArray(article.Extra.Select(kv => (JsonNode)new JsonObject { ["fieldName"] = kv.Key, ["fieldValue"] = kv.Value }).ToArray()));
        }

        Reply ReasonCodes(Call c) =>
            Ok(new JsonArray(mReasonCodes.Select(r => (JsonNode)new JsonObject { ["Kode"] = r.Key, ["Tekst"] = r.Value }).ToArray()));

        Reply StockPerStore(Call c)
        {
            string code = c.Para(1);
            var matches = Match(code).ToList();
            if (matches.Count == 0) return Error($"Ukjent strekkode eller varenummer: {code}");
            if (matches.Count > 1)
            {
                var own = matches.Where(a => c.Store.Items.ContainsKey(a.Id)).ToList();
                if (own.Count != 1) return Error($"Strekkoden {code} er ikke entydig");
                matches = own;
            }
            var art = matches[0];
            return Ok(new JsonArray(mStores.Values.Where(s => s.Items.ContainsKey(art.Id)).Select(s => (JsonNode)new JsonObject
            {
                ["Filial-Nr"] = s.Number, ["Filial-Navn"] = s.Name, ["Beholdning"] = Qty(s.Items[art.Id].Stock)
            }).ToArray()));
        }

        Reply DailyTurnover(Call c)
        {
            if (!TryDate(c.Para(1), out var from)) return Error($"Ugyldig fra-dato: '{c.Para(1)}' (yyyyMMdd)");
            var to = from;
            if (c.Para(2) != "" && !TryDate(c.Para(2), out to)) return Error($"Ugyldig til-dato: '{c.Para(2)}' (yyyyMMdd)");
            if (to < from) return Error("Til-dato er før fra-dato");
            var rows = c.Store.Sales.Where(kv => kv.Key >= from && kv.Key <= to).Select(kv => (JsonNode)new JsonObject
            {
                ["Antall"] = kv.Value.Sum(h => h.Customers).ToString(Inv),
                ["Dato"] = kv.Key.ToString("dd/MM/yy", Inv),
                ["Salg"] = Money(kv.Value.Sum(h => h.Amount))
            });
            return Ok(new JsonArray(rows.ToArray()));
        }

        Reply HourlyTurnover(Call c)
        {
            if (!TryDate(c.Para(1), out var date)) return Error($"Ugyldig dato: '{c.Para(1)}' (yyyyMMdd)");
            var rows = c.Store.Sales.TryGetValue(date, out var hours) ? hours : new List<HourSale>();
            return Ok(new JsonArray(rows.OrderBy(h => h.Hour).Select(h => (JsonNode)new JsonObject
            {
                ["Kunder"] = h.Customers.ToString(Inv), ["Time"] = h.Hour.ToString(Inv), ["Salg"] = Money(h.Amount)
            }).ToArray()));
        }

        Reply ReceiveCount(Call c)
        {
            JsonObject? doc;
            try { doc = JsonNode.Parse(c.Body ?? "") as JsonObject; }
            catch (JsonException) { doc = null; }
            if (doc == null) return Error("Ugyldig telling: kroppen må være et JSON-objekt (ItemCount)");

            string modeText = c.Para(1);
            if (modeText == "") modeText = doc["countMode"]?.ToString() ?? "";
            string? mode = ModeName(modeText);
            if (mode == null || mode == "NotDefined") return Error($"Ukjent telletype: '{modeText}'");

            string guid = S(doc, "guid");
            if (guid == "") return Error("Tellingen mangler guid");
            if (mCounts.Any(x => x.Guid == guid)) return Error($"Tellingen {guid} er allerede mottatt");
            var rows = doc["items"] as JsonArray;
            if (rows == null || rows.Count == 0) return Error("Tellingen har ingen linjer");

            var lines = new List<(Article Art, CountLine Line)>();
            var unknown = new List<string>();
            foreach (var row in rows)
            {
                var item = row?["item"]?["item"];
                string articleId = S(item, "ArticleId");
                string code = new[] { S(item, "Barcode"), S(item, "ItemNumber"), S(item, "responsId"), articleId }.FirstOrDefault(x => x != "") ?? "";
                var matches = Match(code).Where(a => c.Store.Items.ContainsKey(a.Id)).ToList();
                var art = matches.Count > 1 ? matches.FirstOrDefault(a => a.Id == articleId) ?? matches[0] : matches.FirstOrDefault();
                if (art == null) { unknown.Add(code == "" ? "(uten strekkode)" : code); continue; }
                decimal qty = mode == "RequestForTransfer" ? D(row, "expectedCount")
                    : D(row, "floatItemCount") != 0 ? D(row, "floatItemCount") : D(row, "itemCount");
                lines.Add((art, new CountLine { ArticleId = art.Id, Barcode = code, Qty = qty, Reason = S(row, "reasoncode") }));
            }
            if (unknown.Count > 0) return Error($"Ukjente varer i butikk {c.Store.Number}: {string.Join(", ", unknown)}");

            if (mode is "Return" or "StockAdjustments")
            {
                var bad = lines.FirstOrDefault(l => !mReasonCodes.Any(r => r.Key == l.Line.Reason));
                if (bad.Line != null)
                    return Error(bad.Line.Reason == "" ? $"Mangler årsakskode for {bad.Art.Name}" : $"Ukjent årsakskode '{bad.Line.Reason}' for {bad.Art.Name}");
            }
            string target = S(doc, "targetStoreId");
            Store? targetStore = null;
            if (mode == "StoreTransfer")
            {
                if (!mStores.TryGetValue(target, out targetStore)) return Error($"Ukjent mottakerbutikk: '{target}'");
                if (targetStore == c.Store) return Error("Kan ikke overføre til egen butikk");
            }
            string customerNo = S(doc, "customerNumber"), sellerNo = S(doc, "sellerNumber"), projectNo = S(doc, "projectNumber");
            if (mode == "CustomerOrders")
            {
                var cust = mCustomers.FirstOrDefault(x => x.Number == customerNo);
                if (cust == null) return Error($"Ukjent kunde: '{customerNo}'");
                if (!c.Store.Sellers.Any(s => s.Number == sellerNo)) return Error($"Ukjent selger i butikk {c.Store.Number}: '{sellerNo}'");
                if (projectNo == "" && cust.ProjectRequired) return Error($"Kunde {cust.Number} krever prosjekt");
                if (projectNo != "" && !cust.Projects.Any(p => p.Number == projectNo)) return Error($"Prosjekt {projectNo} tilhører ikke kunde {cust.Number}");
            }

            var now = DateTime.Now;
            bool fromMain = doc["transferFromMainStore"]?.GetValueKind() == JsonValueKind.True;
            switch (mode)
            {
                case "InventoryCount":
                case "FullCount":
                    foreach (var g in lines.GroupBy(l => l.Art.Id))
                        SetStock(c.Store, g.Key, g.Sum(l => l.Line.Qty), now);
                    break;
                case "GoodsReceived":
                case "GoodsReceivedFromOrder":
                case "IncomingStoreTransfer":
                case "StockAdjustments":
                    foreach (var l in lines) AddStock(c.Store, c.Store, l.Art.Id, l.Line.Qty, now);
                    break;
                case "Return":
                case "AcceptTransfers":
                    foreach (var l in lines) AddStock(c.Store, c.Store, l.Art.Id, -l.Line.Qty, now);
                    break;
                case "StoreTransfer":
                    foreach (var l in lines)
                    {
                        var (fromStore, toStore) = fromMain ? (targetStore!, c.Store) : (c.Store, targetStore!);
                        AddStock(c.Store, fromStore, l.Art.Id, -l.Line.Qty, now);
                        AddStock(c.Store, toStore, l.Art.Id, l.Line.Qty, now);
                    }
                    break;
            }
            var record = new CountRecord
            {
                Nr = mNextCount++, Mode = mode, Guid = guid, Reference = S(doc, "reference"), Store = c.Store.Number, Target = target,
                Customer = customerNo, Seller = sellerNo, Project = projectNo, User = c.User?.Uid ?? "", Time = now,
                Lines = lines.Select(l => l.Line).ToList()
            };
            mCounts.Add(record);
            return Ok(new JsonObject { ["MELDING"] = $"Mottatt {mode} med {lines.Count} linjer", ["Nr"] = record.Nr.ToString(Inv) });
        }

        Reply ListCounts(Call c)
        {
            string? mode = c.Para(1) == "" ? null : ModeName(c.Para(1));
            if (c.Para(1) != "" && mode == null) return Error($"Ukjent telletype: '{c.Para(1)}'");
            var rows = mCounts.Where(x => x.Store == c.Store.Number && (mode == null || x.Mode == mode)).Select(x => (JsonNode)new JsonObject
            {
                ["Nr"] = x.Nr.ToString(Inv), ["Type"] = x.Mode, ["Guid"] = x.Guid, ["Referanse"] = x.Reference, ["Butikk"] = x.Store,
                ["Til-Butikk"] = x.Target, ["Kunde-Nr"] = x.Customer, ["Selger-Nr"] = x.Seller, ["Prosjekt-Nr"] = x.Project,
                ["Bruker"] = x.User, ["Tidspunkt"] = x.Time.ToString("yyyyMMddHHmmss", Inv),
                ["Linjer"] = new JsonArray(x.Lines.Select(l => (JsonNode)new JsonObject
                {
                    ["ArticleId"] = l.ArticleId, ["Strekkode"] = l.Barcode, ["Antall"] = Qty(l.Qty), ["Aarsak"] = l.Reason
                }).ToArray())
            });
            return Ok(new JsonArray(rows.ToArray()));
        }

        Reply ListLabelOrders(Call c) =>
            Ok(new JsonArray(mLabelOrders.Where(o => o.Store == c.Store.Number).Select(o => (JsonNode)new JsonObject
            {
                ["Nr"] = o.Nr.ToString(Inv), ["Bruker"] = o.User, ["ArticleId"] = o.ArticleId, ["Strekkode"] = o.Barcode,
                ["Format"] = o.Format, ["Antall"] = o.Count.ToString(Inv), ["Type"] = o.Type, ["Tidspunkt"] = o.Time.ToString("yyyyMMddHHmmss", Inv)
            }).ToArray()));

        Reply Changes(Call c)
        {
            if (!TrySince(c.Para(1), out var since)) return Error($"Ugyldig tidspunkt: '{c.Para(1)}' (yyyyMMddHHmmss)");
            bool withStock = c.Para(2) == "1";
            var now = DateTime.Now;
            var changed = mArticles.Where(a => c.Store.Items.TryGetValue(a.Id, out var si) &&
                (si.Changed >= since || (withStock && si.StockChanged >= since) ||
                 mCampaigns.Any(k => k.AppliesTo(c.Store.Number) && k.Prices.ContainsKey(a.Id) &&
                    ((k.From >= since && k.From <= now) || (k.To.AddDays(1) >= since && k.To.AddDays(1) <= now)))))
                .ToList();
            var list = ItemList(changed.Count, changed, c.Store);
            list["Tidspunkt"] = now.ToString("yyyyMMddHHmmss", Inv);
            return Ok(list);
        }

        // ---------- helpers ----------

        static void SetStock(Store store, string articleId, decimal qty, DateTime now)
        {
            var si = store.Items[articleId];
            si.Stock = qty;
            si.StockChanged = now;
        }

        /// <summary>
        /// Adds qty to the item's stock in store; a store that does not carry the item yet gets
        /// it with the sending store's price.
        /// </summary>
        void AddStock(Store source, Store store, string articleId, decimal qty, DateTime now)
        {
            if (!store.Items.TryGetValue(articleId, out var si))
            {
                var art = mArticles.First(a => a.Id == articleId);
                decimal price = source.Items.TryGetValue(articleId, out var s) ? s.Price : art.HkPrice;
                si = store.Items[articleId] = new StoreItem { Price = price, Status = "0", Changed = now };
            }
            si.Stock += qty;
            si.StockChanged = now;
        }

        IEnumerable<Article> Match(string code)
        {
            code = (code ?? "").Replace(" ", "");
            if (code == "") yield break;
            var forms = new List<string> { code };
            if (code.Length == 12 && code.All(char.IsDigit)) forms.Add("0" + code);
            if (code.Length == 13 && code[0] == '0') forms.Add(code.Substring(1));
            foreach (var a in mArticles)
                if (a.Barcodes.Any(forms.Contains) ||
                    forms.Any(f => Eq(f, a.ItemNumber) || Eq(f, a.Id) || Eq(f, a.ResponsId)))
                    yield return a;
        }

        (Article? Article, string? Error) UniqueInStore(Store store, string code)
        {
            var matches = Match(code).Where(a => store.Items.ContainsKey(a.Id)).ToList();
            if (matches.Count == 0) return (null, $"Ukjent vare i butikk {store.Number}: {code}");
            if (matches.Count > 1) return (null, $"Strekkoden {code} er ikke entydig");
            return (matches[0], null);
        }

        (Article? Article, string? Error) FirstInStore(Store store, string code)
        {
            var art = Match(code).FirstOrDefault(a => store.Items.ContainsKey(a.Id));
            return art == null ? (null, $"Ukjent vare i butikk {store.Number}: {code}") : (art, null);
        }

        Campaign? ActiveCampaign(Article a, Store s)
        {
            var today = DateTime.Today;
            return mCampaigns.FirstOrDefault(k => k.From <= today && today <= k.To && k.AppliesTo(s.Number) && k.Prices.ContainsKey(a.Id));
        }

        JsonObject ItemList(int total, IEnumerable<Article> articles, Store store) => new()
        {
            ["Antall"] = total.ToString(Inv),
            ["Varer"] = new JsonArray(articles.Select(a => (JsonNode)ItemJson(a, store)).ToArray())
        };

        JsonObject ItemJson(Article a, Store s)
        {
            var si = s.Items[a.Id];
            var camp = ActiveCampaign(a, s);
            string price = Money(camp != null ? camp.Prices[a.Id] : si.Price);
            string original = camp != null ? Money(si.Price) : "";
            string campaignName = camp?.Name ?? "";
            string from = camp != null ? camp.From.ToString("dd.MM.yyyy", Inv) : "";
            string to = camp != null ? camp.To.ToString("dd.MM.yyyy", Inv) : "";
            string stock = Qty(si.Stock), cost = Money(a.CostPrice), min = Num(si.Min), max = Num(si.Max);

            var units = new JsonArray(new JsonObject { ["Enhet"] = a.Unit, ["Enhet-beskr"] = a.Unit == "STK" ? "Stykk" : a.Unit, ["Antall-i-enhet"] = "1" });
            foreach (var u in a.Units)
                units.Add(new JsonObject { ["Enhet"] = u.Code, ["Enhet-beskr"] = u.Description, ["Antall-i-enhet"] = Num(u.NumberInUnit) });
            var eans = new JsonArray();
            foreach (var b in a.Barcodes.DefaultIfEmpty("0"))
                eans.Add(new JsonObject
                {
                    ["Barcode"] = b, ["CostPrice"] = cost, ["Price"] = price, ["PriceFromDate"] = from, ["PriceToDate"] = to,
                    ["OriginalPrice"] = original, ["ActiveCampaignNames"] = campaignName, ["AvailableStock"] = stock,
                    ["StockLocation"] = si.Location, ["UtgaatLev"] = si.Status, ["BesPunkt"] = min, ["BesMax"] = max
                });
            return new JsonObject
            {
                ["ArticleName"] = a.Name, ["ArticleName2"] = a.Name2, ["ArticleHierarchyId"] = a.HierarchyId, ["ArticleHierarchyName"] = a.HierarchyName,
                ["BrandId"] = a.BrandId, ["BrandName"] = a.BrandName, ["SupplierName"] = a.Supplier, ["ArticleId"] = a.Id, ["ArticleExternalId"] = a.Id,
                ["ItemNumber"] = a.ItemNumber, ["OrderingNumber"] = a.OrderingNumber, ["ImageURL"] = "", ["VatRate"] = a.Vat, ["Enhet"] = a.Unit,
                ["AntPrEnhet"] = "1", ["MinBesAnt"] = Num(a.MinOrder), ["AEnhet"] = units, ["responsId"] = a.ResponsId, ["ResponsEnhet"] = a.Unit,
                ["ResponsEnhetAntall"] = "1", ["responsPrice"] = price, ["depositAmount"] = a.Deposit > 0 ? Money(a.Deposit) : "0.0",
                ["Price"] = price, ["CostPrice"] = cost, ["ActiveCampaignNames"] = campaignName, ["AvailableStock"] = stock,
                ["StockLocation"] = si.Location, ["UtgaatLev"] = si.Status, ["BesPunkt"] = min, ["BesMax"] = max,
                ["PriceFromDate"] = from, ["PriceToDate"] = to, ["OriginalPrice"] = original, ["EAN"] = eans
            };
        }

        static JsonObject CustomerJson(Customer c) => new()
        {
            ["kun-navn"] = c.Name, ["kun-adr1"] = c.Addr1, ["kun-adr2"] = c.Addr2, ["kun-post"] = c.Post, ["kun-nr"] = c.Number,
            ["kun-prosjekt"] = c.ProjectRequired ? "1" : "0"
        };

        static string? ModeName(string text)
        {
            text = text.Trim();
            if (int.TryParse(text, NumberStyles.None, Inv, out int n)) return n >= 0 && n < sCountModes.Length ? sCountModes[n] : null;
            return sCountModes.FirstOrDefault(m => m.Equals(text, StringComparison.OrdinalIgnoreCase));
        }
    }

    // ---------- shared static helpers ----------

    static Reply Ok(JsonNode node) => new(200, Json(node));
    static Reply Error(string message) => new(200, Json(new JsonObject { ["ERROR"] = message }));
    static string Json(JsonNode node) => node.ToJsonString(sJson);
    static string Last(IQueryCollection q, string key) => (q[key].LastOrDefault() ?? "").Trim();

    static string Money(decimal d) => d.ToString("0.00", Inv).Replace('.', ',');
    static string Qty(decimal d) => d.ToString("0.000", Inv);
    static string Num(decimal d) => d.ToString("0.###", Inv);
    static bool Eq(string a, string b) => b != "" && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    static string[] Words(string text) => text.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    static bool Has(string word, params string[] fields) => fields.Any(f => f != null && f.Contains(word, StringComparison.CurrentCultureIgnoreCase));

    static bool TryDec(string text, out decimal value) =>
        decimal.TryParse(text.Trim().Replace(',', '.'), NumberStyles.Number, Inv, out value);

    static bool TryDate(string text, out DateTime date) =>
        DateTime.TryParseExact(text.Trim(), new[] { "yyyyMMdd", "yyyy-MM-dd", "dd.MM.yyyy", "dd.MM.yy", "dd/MM/yy", "dd/MM/yyyy" },
            Inv, DateTimeStyles.None, out date);

    static bool TrySince(string text, out DateTime time)
    {
        text = text.Trim();
        if (DateTime.TryParseExact(text, new[] { "yyyyMMddHHmmss", "yyyyMMddHHmm", "yyyyMMdd" }, Inv, DateTimeStyles.None, out time)) return true;
        return text != "" && DateTime.TryParse(text, Inv, DateTimeStyles.None, out time);
    }

    static IEnumerable<JsonNode?> Arr(JsonNode? node) => node as JsonArray ?? new JsonArray();

    static string S(JsonNode? node, string key, string fallback = "")
    {
        if (node is not JsonObject o) return fallback;
        var v = o.FirstOrDefault(kv => string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase)).Value;
        if (v == null) return fallback;
        return v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString();
    }

    static decimal D(JsonNode? node, string key, decimal fallback = 0)
    {
        string s = S(node, key, "");
        return s != "" && TryDec(s, out var d) ? d : fallback;
    }

    static int I(JsonNode? node, string key) => (int)D(node, key);
}
