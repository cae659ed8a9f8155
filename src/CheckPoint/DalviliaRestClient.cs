using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using BrimeRia.Resources.Strings;
using Newtonsoft.Json;
using Utilities;

namespace CheckPoint
{
    /// <summary>
    /// The Dalvilia implementation of BOSearchClient: items, stock, reason codes, open and
    /// recommended counts, and the sending of every kind of count document. Stock and counts
    /// belong to stockLocationId, orders to shopId; a value equal to allShopsLabel means all.
    /// </summary>
    public class DalviliaRestClient : DalviliaTokenClient, BOSearchClient
    {
        string mStockLocationId;
        string mShopId;
        string mAllShopsLabel;
        Dictionary<string, string> mTypes = new Dictionary<string, string>();

        public DalviliaRestClient(string loginType, string user, string subUser, string pwd, string stockLocationId, string shopId, string allShopsLabel)
            : base(user, subUser, pwd, loginType)
        {
            mStockLocationId = stockLocationId;
            mShopId = shopId;
            mAllShopsLabel = allShopsLabel;
            string types = mSettings.getSetting("EntityTypes", "");
            if (types != "")
            {
                mTypes = JsonConvert.DeserializeObject<Dictionary<string, string>>(types) ?? mTypes;
            }
        }

        /// <summary>
        /// The id of an entity type ("context.label" as the sign-in stored them), else def.
        /// </summary>
        string entityType(string key, string def)
        {
            string id;
            if (mTypes.TryGetValue(key, out id) && id != null)
            {
                return id;
            }
            return def;
        }

        bool isAllShops(string shopOrLocation)
        {
            return shopOrLocation == mAllShopsLabel;
        }

        /// <summary>
        /// One API call with the Bearer token; gives the status and the body text.
        /// </summary>
        async Task<(HttpStatusCode status, string text)> send(HttpMethod method, string path, object body = null)
        {
            var request = new HttpRequestMessage
            {
                RequestUri = new Uri(mServerHostname + path),
                Method = method
            };
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await getToken());
            HttpResponseMessage response = await mClient.SendAsync(request);
            return (response.StatusCode, await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// The message of an error answer ({"message": ...}), else the status.
        /// </summary>
        internal static string errorText(HttpStatusCode status, string text)
        {
            try
            {
                var error = JsonConvert.DeserializeObject<Dictionary<string, object>>(text);
                if (error != null && error.ContainsKey("message") && error["message"] != null)
                {
                    return error["message"].ToString();
                }
            }
            catch (Exception) { }
            return ((int)status).ToString() + " " + status.ToString();
        }

        /// <summary>
        /// The filters parameter, URL-escaped, from property/value conditions.
        /// </summary>
        static string filters(params object[] conditions)
        {
            return "filters=" + Uri.EscapeDataString(JsonConvert.SerializeObject(conditions));
        }

        internal static decimal quantity(string text)
        {
            decimal d = 0;
            decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            return d;
        }

        /// <summary>
        /// A stock quantity as the pages show it: "21.000" gives "21", "2.500" gives "2.5".
        /// </summary>
        internal static string quantityText(decimal d)
        {
            return d.ToString("0.###", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// One item from a product, or from one of its variants: then the variant's name, barcode
        /// and prices for the shop's price region replace the product's.
        /// </summary>
        CheckPointItem makeItem(DalviliaProduct product, ProductVariant variant)
        {
            CheckPointJsonItem item = new CheckPointJsonItem();
            item.setFromBrimeRia(product);
            if (variant != null)
            {
                item.VariantId = variant.id;
                item.ArticleName2 = variant.product_variant_name;
                item.Barcode = variant.sku;
                foreach (Variant v in item.Variants)
                {
                    if (v.VariantID == variant.id && item.Price != AppResources.VariablePrice)
                    {
                        item.Price = v.Price;
                        item.CostPrice = v.CostPrice;
                        if (v.BeforePrice != null)
                        {
                            item.OriginalPrice = v.BeforePrice;
                        }
                        if (v.DineoutPrice != null)
                        {
                            item.DineoutPrice = v.DineoutPrice;
                        }
                        if (v.ReferencePrice != null)
                        {
                            item.referencePrice = v.ReferencePrice;
                        }
                    }
                }
            }
            return new CheckPointItem() { item = item, errorMessage = null };
        }

        /// <summary>
        /// One item per product, or per variant for a product that has variants.
        /// </summary>
        List<CheckPointItem> makeItems(List<DalviliaProduct> products)
        {
            List<CheckPointItem> items = new List<CheckPointItem>();
            foreach (DalviliaProduct product in products)
            {
                if (product.product_variants != null && product.product_variants.Count > 0)
                {
                    foreach (ProductVariant variant in product.product_variants)
                    {
                        items.Add(makeItem(product, variant));
                    }
                }
                else
                {
                    items.Add(makeItem(product, null));
                }
            }
            return items;
        }

        static CheckPointSearchResults failedSearch(string message)
        {
            return new CheckPointSearchResults() { items = null, hitCount = 0, errorMessage = new CheckPointErrorMessage() { ERROR = message } };
        }

        /// <summary>
        /// The first item the barcode finds; errorMessage set when there is none.
        /// </summary>
        public async Task<CheckPointItem> GetItem(string barcode)
        {
            CheckPointSearchResults results = await SearchForScannedItem(barcode);
            if (results.items != null && results.items.Count > 0)
            {
                return results.items[0];
            }
            return new CheckPointItem() { item = null, errorMessage = results.errorMessage ?? new CheckPointErrorMessage() { ERROR = AppResources.BarcodeNotFound } };
        }

        /// <summary>
        /// The product whose barcode (sku) or variant barcode is the one scanned: the product
        /// itself, or the variant that carries it. No hit gives an empty list.
        /// </summary>
        public async Task<CheckPointSearchResults> SearchForScannedItem(string barcode)
        {
            try
            {
                List<DalviliaProduct> products = await getList<DalviliaProduct>("/products?" + filters(
                    new { property = "sku", value = barcode, set = "code" },
                    new { property = "product_variants.sku", value = barcode, logical = "OR", set = "code" }));
                List<CheckPointItem> items = new List<CheckPointItem>();
                foreach (DalviliaProduct product in products)
                {
                    if (product.sku == barcode)
                    {
                        items.Add(makeItem(product, null));
                    }
                    if (product.product_variants != null)
                    {
                        foreach (ProductVariant variant in product.product_variants)
                        {
                            if (variant.sku == barcode)
                            {
                                items.Add(makeItem(product, variant));
                            }
                        }
                    }
                }
                return new CheckPointSearchResults() { items = items, hitCount = items.Count, errorMessage = null };
            }
            catch (Exception e)
            {
                return failedSearch(e.Message);
            }
        }

        /// <summary>
        /// Dalvilia products carry no extra information fields, so the list is always empty.
        /// </summary>
        public Task<List<ExtraInfo>> GetItemExtraInfo(string barcode)
        {
            return Task.FromResult(new List<ExtraInfo>());
        }

        public async Task<CheckPointItem> GetItemByID(string itemID)
        {
            try
            {
                var (status, text) = await send(HttpMethod.Get, "/products/" + Uri.EscapeDataString(itemID));
                if (status == HttpStatusCode.OK)
                {
                    return makeItem(JsonConvert.DeserializeObject<DalviliaProduct>(text), null);
                }
                return new CheckPointItem() { item = null, errorMessage = new CheckPointErrorMessage() { ERROR = errorText(status, text) } };
            }
            catch (Exception e)
            {
                return new CheckPointItem() { item = null, errorMessage = new CheckPointErrorMessage() { ERROR = e.Message } };
            }
        }

        /// <summary>
        /// Products whose name holds the text or whose barcode starts with it, one item per
        /// variant; skip and noOfItems page the products (0 items = all).
        /// </summary>
        public async Task<CheckPointSearchResults> SearchForArticles(string querystring, int skip = 0, int noOfItems = 0)
        {
            try
            {
                string path = "/products?" + filters(
                    new { property = "name", comparator = "LIKE", value = "%" + querystring + "%", set = "q" },
                    new { property = "sku", comparator = "LIKE", value = querystring + "%", logical = "OR", set = "q" },
                    new { property = "product_variants.sku", comparator = "LIKE", value = querystring + "%", logical = "OR", set = "q" });
                if (skip > 0 || noOfItems > 0)
                {
                    path += "&offset=" + skip + "&limit=" + noOfItems;
                }
                List<CheckPointItem> items = makeItems(await getList<DalviliaProduct>(path));
                return new CheckPointSearchResults() { items = items, hitCount = items.Count, errorMessage = null };
            }
            catch (Exception e)
            {
                return failedSearch(e.Message);
            }
        }

        /// <summary>
        /// The reason codes, also kept in the setting "allreasoncodes" for the pages that read
        /// them from there. A failure gives an empty list and leaves the setting.
        /// </summary>
        public async Task<List<ReasonCode>> GetReasonCodes()
        {
            List<ReasonCode> codes = new List<ReasonCode>();
            try
            {
                foreach (DalviliaReasonCode dalviliaCode in await getList<DalviliaReasonCode>("/reason_codes"))
                {
                    ReasonCode code = new ReasonCode();
                    code.setFromDalvilia(dalviliaCode);
                    codes.Add(code);
                }
                mSettings.saveSetting("allreasoncodes", JsonConvert.SerializeObject(codes));
            }
            catch (Exception)
            {
                return new List<ReasonCode>();
            }
            return codes;
        }

        /// <summary>
        /// The stock of a product (its variants summed) at the stock location, or at every
        /// location for all shops; "?" when it cannot be read.
        /// </summary>
        public Task<DalviliaCurrentStock> GetStockValue(string productID)
        {
            return getStock("filter-product_id=" + Uri.EscapeDataString(productID));
        }

        public Task<DalviliaCurrentStock> GetVariantStock(string productID)
        {
            return getStock("filter-product_variant_id=" + Uri.EscapeDataString(productID));
        }

        async Task<DalviliaCurrentStock> getStock(string filter)
        {
            DalviliaCurrentStock stock = new DalviliaCurrentStock() { currentStock = "?", minStock = "?" };
            try
            {
                string path = "/stock?" + filter;
                if (!isAllShops(mStockLocationId))
                {
                    path += "&filter-stock_location_id=" + Uri.EscapeDataString(mStockLocationId);
                }
                List<DalviliaStockRow> rows = await getList<DalviliaStockRow>(path);
                decimal current = 0, min = 0;
                bool hasMin = false;
                foreach (DalviliaStockRow row in rows)
                {
                    current += quantity(row.current_stock);
                    if (row.min_stock != null)
                    {
                        min += quantity(row.min_stock);
                        hasMin = true;
                    }
                    if (row.shelf != null && stock.Shelf == null)
                    {
                        stock.Shelf = row.shelf;
                    }
                }
                stock.currentStock = quantityText(current);
                stock.minStock = hasMin ? quantityText(min) : "";
            }
            catch (Exception) { }
            return stock;
        }

        /// <summary>
        /// The rows summed per product and variant, with the product of the first row.
        /// </summary>
        static List<(string productId, string variantId, decimal count, ItemCountRow row)> sumRows(IEnumerable<ItemCountRow> rows)
        {
            var sums = new List<(string productId, string variantId, decimal count, ItemCountRow row)>();
            foreach (ItemCountRow row in rows)
            {
                if (row == null || row.item == null || row.item.item == null)
                {
                    continue;
                }
                string productId = row.item.item.ArticleId;
                string variantId = string.IsNullOrEmpty(row.item.item.VariantId) ? null : row.item.item.VariantId;
                int i = sums.FindIndex(s => s.productId == productId && s.variantId == variantId);
                if (i < 0)
                {
                    sums.Add((productId, variantId, row.itemCount, row));
                }
                else
                {
                    sums[i] = (productId, variantId, sums[i].count + row.itemCount, sums[i].row);
                }
            }
            return sums;
        }

        /// <summary>
        /// A stock event for the rows: a count sets the stock to the counted quantity, the other
        /// types change it by sign times the quantity.
        /// </summary>
        object stockEvent(string type, string location, ItemCount count, string reasonCode, IEnumerable<ItemCountRow> rows, int sign)
        {
            bool isCount = type == entityType("StockEvent.StockEvent.CountStockEvent", "102");
            return new
            {
                type_id = type,
                stock_location_id = location,
                reference_id = count.reference,
                reason_code_id = reasonCode,
                description = count.description == "" ? null : count.description,
                user_id = mSettings.getSetting("DalviliaUserId", null),
                stock_event_lines = sumRows(rows).Select(s => isCount
                    ? (object)new { product_id = s.productId, product_variant_id = s.variantId, current_quantity = quantityText(s.count) }
                    : new { product_id = s.productId, product_variant_id = s.variantId, delta_quantity = quantityText(sign * s.count) }).ToList()
            };
        }

        /// <summary>
        /// Posts stock events (booked together, all or none).
        /// </summary>
        async Task<SendResult> postStockEvents(List<object> events)
        {
            SendResult result = new SendResult();
            var (status, text) = await send(HttpMethod.Post, "/stock_events", events);
            if (status != HttpStatusCode.OK)
            {
                result.result = false;
                result.message = errorText(status, text);
            }
            return result;
        }

        /// <summary>
        /// Sends a count document. Counts, goods received, returns and stock adjustments post
        /// stock events at the document's stock location; a full count completes the open count
        /// it came from; orders become draft purchase orders, one per supplier; store transfers
        /// and transfer requests go to the transfers service; an accepted transfer (incoming, or
        /// a request the warehouse closes) moves the stock from the sending to the target store.
        /// </summary>
        public async Task<SendResult> sendCount(CountMode mode, ItemCount countToSend)
        {
            SendResult result = new SendResult();
            string location = string.IsNullOrEmpty(countToSend.sendingStoreId) ? mStockLocationId : countToSend.sendingStoreId;
            try
            {
                switch (mode)
                {
                    case CountMode.InventoryCount:
                    case CountMode.SupportedCount:
                        return await postStockEvents(new List<object> { stockEvent(entityType("StockEvent.StockEvent.CountStockEvent", "102"), location, countToSend, null, countToSend.items, 1) });
                    case CountMode.GoodsReceived:
                    case CountMode.GoodsReceivedFromOrder:
                        return await postStockEvents(new List<object> { stockEvent(entityType("StockEvent.StockEvent.AddStockEvent", "100"), location, countToSend, null, countToSend.items, 1) });
                    case CountMode.Return:
                    case CountMode.StockAdjustments:
                        return await postStockEvents(adjustmentEvents(mode, location, countToSend));
                    case CountMode.FullCount:
                        return await sendFullCount(countToSend);
                    case CountMode.Ordering:
                        return await sendOrders(location, countToSend);
                    case CountMode.StoreTransfer:
                        return await new StoreTransfersClient().approveStoreTransfer(countToSend, mUserName, location);
                    case CountMode.RequestForTransfer:
                        return await new StoreTransfersClient().requestTransfer(countToSend, mUserName);
                    case CountMode.IncomingStoreTransfer:
                    case CountMode.AcceptTransfers:
                        if (countToSend.items.Count == 0)
                        {
                            // An empty document moves no stock, so nothing is posted.
                            return result;
                        }
                        return await postStockEvents(new List<object>
                        {
                            stockEvent(entityType("StockEvent.StockEvent.RemoveStockEvent", "101"), countToSend.sendingStoreId, countToSend, null, countToSend.items, -1),
                            stockEvent(entityType("StockEvent.StockEvent.AddStockEvent", "100"), countToSend.targetStoreId, countToSend, null, countToSend.items, 1)
                        });
                    default:
                        result.result = false;
                        result.message = mode.ToString() + " documents are not kept by Dalvilia";
                        return result;
                }
            }
            catch (Exception e)
            {
                result.result = false;
                result.message = e.Message;
                return result;
            }
        }

        /// <summary>
        /// One event per reason code: a positive code adds (a return as an order return), a
        /// negative one removes, a neutral one books its reason with no change to stock.
        /// </summary>
        List<object> adjustmentEvents(CountMode mode, string location, ItemCount count)
        {
            string positive = entityType("ReasonCode.ReasonCode.PositiveReasonCode", "784");
            string neutral = entityType("ReasonCode.ReasonCode.NeutralReasonCode", "786");
            List<object> events = new List<object>();
            foreach (var group in count.items.GroupBy(r => r.reasoncode))
            {
                string type = group.First().reasoncodetype;
                if (type == positive)
                {
                    string add = mode == CountMode.Return ? entityType("StockEvent.StockEvent.OrderAddStockEvent", "103") : entityType("StockEvent.StockEvent.AddStockEvent", "100");
                    events.Add(stockEvent(add, location, count, group.Key, group, 1));
                }
                else if (type == neutral)
                {
                    events.Add(stockEvent(entityType("StockEvent.StockEvent.AddStockEvent", "100"), location, count, group.Key, group, 0));
                }
                else
                {
                    events.Add(stockEvent(entityType("StockEvent.StockEvent.RemoveStockEvent", "101"), location, count, group.Key, group, -1));
                }
            }
            return events;
        }

        /// <summary>
        /// Completes the open count (its id is the document's guid) with the counted rows.
        /// </summary>
        async Task<SendResult> sendFullCount(ItemCount count)
        {
            SendResult result = new SendResult();
            string user = mSettings.getSetting("DalviliaUserId", null);
            OpenCountToSend toSend = new OpenCountToSend()
            {
                id = count.guid,
                line_items = sumRows(count.items).Select(s => new OpenCountLineItem()
                {
                    product_id = s.productId,
                    product_variant_id = s.variantId,
                    counted = quantityText(s.count),
                    user_id = user,
                    name = s.row.item.item.ArticleName
                }).ToList()
            };
            var (status, text) = await send(HttpMethod.Put, "/stock_counts/" + Uri.EscapeDataString(count.guid), toSend);
            if (status != HttpStatusCode.OK)
            {
                result.result = false;
                result.message = errorText(status, text);
            }
            return result;
        }

        /// <summary>
        /// The ordered rows as draft purchase orders, one per supplier, delivered on the earliest
        /// delivery date of its rows.
        /// </summary>
        async Task<SendResult> sendOrders(string location, ItemCount count)
        {
            SendResult result = new SendResult();
            List<object> orders = new List<object>();
            foreach (var group in count.items.Where(r => r.item != null && r.item.item != null).GroupBy(r => r.item.item.SupplierId))
            {
                long? delivery = null;
                foreach (ItemCountRow row in group)
                {
                    DateTime date;
                    if (DateTime.TryParseExact(row.deliveryDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out date))
                    {
                        long seconds = new DateTimeOffset(date, TimeSpan.Zero).ToUnixTimeSeconds();
                        delivery = delivery == null ? seconds : Math.Min(delivery.Value, seconds);
                    }
                }
                orders.Add(new
                {
                    name = count.reference,
                    supplier_id = group.Key,
                    stock_location_id = location,
                    shop_id = isAllShops(mShopId) ? null : mShopId,
                    expected_delivery_time = delivery?.ToString(CultureInfo.InvariantCulture),
                    line_items = sumRows(group).Select(s => new
                    {
                        product_id = s.productId,
                        product_variant_id = s.variantId,
                        requested_quantity = quantityText(s.count),
                        unit_id = s.row.item.item.unittype,
                        cost_price = quantityText(Math.Round(quantity(s.row.item.item.CostPrice) * 100))
                    }).ToList()
                });
            }
            var (status, text) = await send(HttpMethod.Post, "/purchase_orders", orders);
            if (status != HttpStatusCode.OK)
            {
                result.result = false;
                result.message = errorText(status, text);
            }
            return result;
        }

        /// <summary>
        /// The open counts of the stock location (every location for all shops) as full-count
        /// documents: guid = the count's id, one row per line with the line's stock and count.
        /// </summary>
        public async Task<List<ItemCount>> getOpenCounts(string stockLocation)
        {
            string path = "/stock_counts?filter-status=open";
            if (!isAllShops(stockLocation))
            {
                path += "&filter-stock_location_id=" + Uri.EscapeDataString(stockLocation);
            }
            List<OpenCount> openCounts = await getList<OpenCount>(path);
            List<string> ids = openCounts.SelectMany(c => c.line_items).Select(l => l.product_id).Distinct().ToList();
            Dictionary<string, DalviliaProduct> products = new Dictionary<string, DalviliaProduct>();
            if (ids.Count > 0)
            {
                foreach (DalviliaProduct p in await getList<DalviliaProduct>("/products?" + string.Join("&", ids.Select(id => "filter-id=" + Uri.EscapeDataString(id)))))
                {
                    products[p.id] = p;
                }
            }
            List<ItemCount> counts = new List<ItemCount>();
            foreach (OpenCount openCount in openCounts)
            {
                ItemCount count = new ItemCount();
                count.countMode = CountMode.FullCount;
                count.guid = openCount.id;
                count.reference = AppResources.InventoryCountReference + openCount.id;
                long seconds;
                if (long.TryParse(openCount.timestamp, out seconds))
                {
                    count.timeCreated = DateTimeOffset.FromUnixTimeSeconds(seconds).ToLocalTime().ToString("HH:mm:ss dd.MM");
                }
                count.sendingStoreId = openCount.stock_location_id;
                count.countBlind = openCount.is_blind_count == "1";
                foreach (OpenCountLineItem line in openCount.line_items.OrderBy(l => l.line_index))
                {
                    DalviliaProduct product;
                    if (line.product_id == null || !products.TryGetValue(line.product_id, out product))
                    {
                        continue;
                    }
                    ProductVariant variant = product.product_variants?.FirstOrDefault(v => v.id == line.product_variant_id);
                    ItemCountRow row = new ItemCountRow();
                    row.guid = line.id;
                    row.item = makeItem(product, variant);
                    row.item.item.AvailableStock = quantityText(quantity(line.stock));
                    row.itemCount = (int)quantity(line.counted);
                    row.hasBeenCounted = line.counted != null;
                    row.countedBy = line.user_id ?? "";
                    count.items.Add(row);
                }
                counts.Add(count);
            }
            return counts;
        }

        /// <summary>
        /// The items the back office recommends counting at the stock location, never counted
        /// first; an empty list when it cannot be read.
        /// </summary>
        public async Task<List<RecommendedCountItem>> getRecommendedCounts(string stockLocation)
        {
            try
            {
                string path = "/recommended_counts";
                if (!isAllShops(stockLocation))
                {
                    path += "?filter-stock_location_id=" + Uri.EscapeDataString(stockLocation);
                }
                return await getList<RecommendedCountItem>(path);
            }
            catch (Exception)
            {
                return new List<RecommendedCountItem>();
            }
        }

        /// <summary>
        /// The items of the products changed since from (one per variant) and the products
        /// deleted since then; with getStock each item's stock at the stock location.
        /// </summary>
        public async Task<CheckPointSearchResults> SearchForChanges(DateTime from, bool getStock = false)
        {
            try
            {
                string since = new DateTimeOffset(from).ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
                List<CheckPointItem> items = makeItems(await getList<DalviliaProduct>("/products?" + filters(new { property = "update_time", comparator = ">=", value = since })));
                List<DeletedObject> deleted = await getList<DeletedObject>("/deleted_products?" + filters(new { property = "delete_time", comparator = ">=", value = since }));
                if (getStock)
                {
                    string path = "/stock";
                    if (!isAllShops(mStockLocationId))
                    {
                        path += "?filter-stock_location_id=" + Uri.EscapeDataString(mStockLocationId);
                    }
                    List<DalviliaStockRow> rows = await getList<DalviliaStockRow>(path);
                    foreach (CheckPointItem item in items)
                    {
                        decimal sum = rows.Where(r => r.product_id == item.item.ArticleId && (item.item.VariantId == null || r.product_variant_id == item.item.VariantId)).Sum(r => quantity(r.current_stock));
                        item.item.AvailableStock = quantityText(sum);
                    }
                }
                return new CheckPointSearchResults() { items = items, deletedProducts = deleted, hitCount = items.Count, errorMessage = null };
            }
            catch (Exception e)
            {
                return failedSearch(e.Message);
            }
        }
    }

    /// <summary>
    /// The stock of one product (variant) at one stock location as the API sends it.
    /// </summary>
    public class DalviliaStockRow
    {
        public string stock_location_id { get; set; }
        public string product_id { get; set; }
        public string product_variant_id { get; set; }
        public string current_stock { get; set; }
        public string min_stock { get; set; }
        public string max_stock { get; set; }
        public string shelf { get; set; }
    }
}
