// Stands in for the back-office services the app talks to: the Dalvilia POS API's stock changes
// (DalviliaRestClient.sendCount, getOpenCounts, getRecommendedCounts): posted stock events that
// change the stock, open stock counts and their completion, and the items recommended to count.
//
//   POST /stock_events   one event, or a JSON array of events booked together (all or none):
//        {"type_id":T,"stock_location_id":L,"reference_id":R,"reason_code_id":C|null,
//         "description":D|null,"user_id":U|null,"stock_event_lines":[{"product_id":P,
//         "product_variant_id":V|null, "delta_quantity":"-2"}]}
//        T is a StockEvent.StockEvent entity type: 100 add, 101 remove, 103 order-add (return),
//        104 order-remove (sale) take the signed "delta_quantity"; 102 count takes the counted
//        "current_quantity" instead and the delta is worked out. A product with variants needs
//        the variant. The stock at L changes by each line and the event is kept (GET
//        /stock_events shows it, timestamp = now).
//        -> 200 the booked event(s) with their lines (delta_quantity, current_quantity "5.000",
//           name, sku); 400 with the reason when one of them is refused (nothing booked).
//   GET /stock_counts?filter-status=open&filter-stock_location_id=L
//        -> [StockCount{id,shop_id,stock_location_id,type_id (110 full, 111 partial),status
//           ("open"/"completed"),currency,value_of_adjusted_stock,value_of_previous_stock,
//           timestamp,is_blind_count ("1" = hide the stock),line_items:[{id,product_id,
//           product_variant_id,user_id,name,stock,counted,line_index,cost_price}]}]
//   PUT /stock_counts/{id}  {"id":..,"line_items":[{"product_id":P,"product_variant_id":V|null,
//        "counted":"5","user_id":U}]}  completes an open count: each line takes its counted
//        quantity (matched by product and variant; a product the count lacks becomes a new
//        line), a line left uncounted counts 0. The stock at the count's location is set to the
//        counted quantities by one count event (102, reference_id = the count id), and the
//        count is "completed" (gone from the open ones).
//        -> 200 the count; 404 unknown; 409 when it is not open; 400 a bad line.
//   GET /recommended_counts?filter-stock_location_id=L[&limit=N]
//        -> [{stock_location_id,product_id,product_variant_id,product_name,variant_name,sku,
//           displayId,image,quantity (the stock, "4.000"),inStock (the stock, a whole number),
//           last_count_timestamp (Unix s of its last count event there, null = never)}]
//           every stocked product (variant), never counted first, then the longest uncounted.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BackOffice;

public static partial class DalviliaApi
{
    [DalviliaPart]
    private static void MapCounts(RouteGroupBuilder api, DalviliaState state)
    {
        api.MapPost("/stock_events", async (HttpContext http) =>
        {
            var caller = Caller(http);
            var (events, isArray) = await ReadObjects(http.Request);
            lock (state.Sync)
            {
                foreach (var ev in events)
                {
                    string? why = CheckStockEvent(state, caller.Account, ev);
                    if (why != null)
                        return Error(400, "bad_request", why);
                }
                var booked = events.Select(ev => (JsonNode)DalviliaState.ToNode(BookStockEvent(state, caller.Account, ev))).ToArray();
                return Ok(isArray ? new JsonArray(booked) : booked[0]);
            }
        });

        api.MapGet("/stock_counts", (HttpContext http) =>
        {
            var caller = Caller(http);
            List<JsonObject> rows;
            lock (state.Sync)
                rows = caller.Account.OpenCounts.Select(DalviliaState.ToNode).ToList();
            return FilteredList(http.Request, rows);
        });

        api.MapPut("/stock_counts/{id}", async (HttpContext http, string id) =>
        {
            var caller = Caller(http);
            var body = await ReadObject(http.Request);
            if (body["line_items"] is not JsonArray lines || lines.Any(l => l is not JsonObject))
                return Error(400, "bad_request", "line_items must be a list of lines");
            lock (state.Sync)
            {
                var account = caller.Account;
                var count = account.OpenCounts.FirstOrDefault(c => c.Id == id);
                if (count == null)
                    return Error(404, "not_found", $"Stock count {id} not found");
                if (count.Status != "open")
                    return Error(409, "conflict", $"Stock count {id} is {count.Status}, not open");
                foreach (JsonObject line in lines.Cast<JsonObject>())
                {
                    string? why = CheckProductLine(account, Text(line, "product_id"), Text(line, "product_variant_id"));
                    if (why == null && ParseQuantity(Text(line, "counted")) == null)
                        why = "A line's counted quantity is missing or not a number";
                    if (why != null)
                        return Error(400, "bad_request", why);
                }
                foreach (JsonObject line in lines.Cast<JsonObject>())
                {
                    string productId = Text(line, "product_id")!;
                    string? variantId = NullIfEmpty(Text(line, "product_variant_id"));
                    var countLine = count.LineItems.FirstOrDefault(l => l.ProductId == productId && NullIfEmpty(l.ProductVariantId) == variantId);
                    if (countLine == null)
                    {
                        var (product, variant) = FindProduct(account, productId, variantId);
                        var stock = account.Stock.FirstOrDefault(s => s.StockLocationId == count.StockLocationId && s.ProductId == productId && NullIfEmpty(s.ProductVariantId) == variantId);
                        countLine = new DvOpenCountLine
                        {
                            Id = state.NewId(), ProductId = productId, ProductVariantId = variantId,
                            Name = LineName(product!, variant), Stock = stock?.CurrentStock ?? Quantity(0),
                            LineIndex = count.LineItems.Count == 0 ? 0 : count.LineItems.Max(l => l.LineIndex) + 1,
                            CostPrice = (variant?.ProductData ?? product!.ProductData).FirstOrDefault()?.CostPrice,
                        };
                        count.LineItems.Add(countLine);
                    }
                    countLine.Counted = Quantity(ParseQuantity(Text(line, "counted"))!.Value);
                    countLine.UserId = Text(line, "user_id") ?? countLine.UserId;
                }
                var ev = new JsonObject
                {
                    ["type_id"] = EntityTypeId(state, "StockEvent.StockEvent", "CountStockEvent"),
                    ["stock_location_id"] = count.StockLocationId,
                    ["reference_id"] = count.Id,
                    ["description"] = state.EntityTypes.FirstOrDefault(t => t.Id == count.TypeId)?.Description,
                    ["user_id"] = count.LineItems.Select(l => l.UserId).LastOrDefault(u => u != null),
                    ["stock_event_lines"] = new JsonArray(count.LineItems.Select(l =>
                    {
                        l.Counted ??= Quantity(0);
                        return (JsonNode)new JsonObject { ["product_id"] = l.ProductId, ["product_variant_id"] = l.ProductVariantId, ["current_quantity"] = l.Counted };
                    }).ToArray()),
                };
                string? refused = CheckStockEvent(state, account, ev);
                if (refused != null)
                    return Error(400, "bad_request", refused);
                BookStockEvent(state, account, ev);
                count.Status = "completed";
                return Ok(DalviliaState.ToNode(count));
            }
        });

        api.MapGet("/recommended_counts", (HttpContext http) =>
        {
            var caller = Caller(http);
            int limit = 0;
            string? limitText = http.Request.Query["limit"];
            if (!string.IsNullOrEmpty(limitText) && !int.TryParse(limitText, NumberStyles.Integer, CultureInfo.InvariantCulture, out limit))
                return Error(400, "bad_request", "limit must be a whole number");
            var rows = new List<(long? Last, JsonObject Row)>();
            lock (state.Sync)
            {
                var account = caller.Account;
                string? countType = EntityTypeId(state, "StockEvent.StockEvent", "CountStockEvent");
                foreach (var stock in account.Stock)
                {
                    var (product, variant) = FindProduct(account, stock.ProductId, NullIfEmpty(stock.ProductVariantId));
                    if (product == null)
                        continue;
                    long? last = account.StockEvents
                        .Where(e => e.TypeId == countType && e.StockLocationId == stock.StockLocationId
                            && e.StockEventLines.Any(l => l.ProductId == stock.ProductId && NullIfEmpty(l.ProductVariantId) == NullIfEmpty(stock.ProductVariantId)))
                        .Select(e => long.TryParse(e.Timestamp, out long t) ? t : (long?)null).Max();
                    decimal current = ParseQuantity(stock.CurrentStock) ?? 0;
                    rows.Add((last, new JsonObject
                    {
                        ["stock_location_id"] = stock.StockLocationId,
                        ["product_id"] = product.Id,
                        ["product_variant_id"] = variant?.Id,
                        ["product_name"] = product.Name,
                        ["variant_name"] = variant?.ProductVariantName,
                        ["sku"] = variant?.Sku ?? product.Sku,
                        ["displayId"] = product.Id,
                        ["image"] = product.Image,
                        ["quantity"] = stock.CurrentStock,
                        ["inStock"] = (int)decimal.Truncate(current),
                        ["last_count_timestamp"] = last?.ToString(CultureInfo.InvariantCulture),
                    }));
                }
            }
            var query = DalviliaQuery.Parse(http.Request);
            var found = query.Apply(rows.OrderBy(r => r.Last.HasValue).ThenBy(r => r.Last ?? 0).Select(r => r.Row));
            if (limit > 0)
                found = found.Take(limit);
            return Ok(new JsonArray(found.Select(r => (JsonNode)r).ToArray()));
        });
    }

    /// <summary>The body as a list of objects: one object, or an array of them (isArray).</summary>
    public static async Task<(List<JsonObject> Objects, bool IsArray)> ReadObjects(HttpRequest request)
    {
        string text;
        using (var reader = new StreamReader(request.Body))
            text = await reader.ReadToEndAsync();
        JsonNode? node;
        try
        {
            node = JsonNode.Parse(text);
        }
        catch (JsonException e)
        {
            throw new DalviliaBadRequest("The body is not valid JSON: " + e.Message);
        }
        if (node is JsonObject single)
            return (new List<JsonObject> { single }, false);
        if (node is JsonArray array && array.Count > 0 && array.All(n => n is JsonObject))
            return (array.Cast<JsonObject>().ToList(), true);
        throw new DalviliaBadRequest("The body must be an object or a non-empty array of objects");
    }

    /// <summary>The id of the entity type context.label (null when the seed lacks it).</summary>
    public static string? EntityTypeId(DalviliaState state, string context, string label) =>
        state.EntityTypes.FirstOrDefault(t => t.Context == context && t.Label == label)?.Id;

    private static string? NullIfEmpty(string? s) => string.IsNullOrEmpty(s) ? null : s;

    /// <summary>The product and (when named) its variant; either may be null when unknown.</summary>
    public static (DvProduct? Product, DvProductVariant? Variant) FindProduct(DvAccount account, string? productId, string? variantId)
    {
        var product = account.Products.FirstOrDefault(p => p.Id == productId);
        var variant = variantId == null ? null : product?.ProductVariants.FirstOrDefault(v => v.Id == variantId);
        return (product, variant);
    }

    /// <summary>Why a stock line's product (variant) cannot be booked, or null.</summary>
    private static string? CheckProductLine(DvAccount account, string? productId, string? variantId)
    {
        variantId = NullIfEmpty(variantId);
        var (product, variant) = FindProduct(account, productId, variantId);
        if (product == null)
            return $"Product {productId} not found";
        if (variantId != null && variant == null)
            return $"Product {productId} has no variant {variantId}";
        if (variantId == null && product.ProductVariants.Count > 0)
            return $"Product {productId} has variants; name the product_variant_id";
        return null;
    }

    private static string LineName(DvProduct product, DvProductVariant? variant) =>
        variant == null ? product.Name : product.Name + " " + variant.ProductVariantName;

    /// <summary>Why this stock event cannot be booked, or null when it can.</summary>
    public static string? CheckStockEvent(DalviliaState state, DvAccount account, JsonObject ev)
    {
        string? type = Text(ev, "type_id");
        var entity = state.EntityTypes.FirstOrDefault(t => t.Id == type && t.Context == "StockEvent.StockEvent");
        if (entity == null)
            return $"type_id {type} is not a stock event type";
        string? location = Text(ev, "stock_location_id");
        if (account.StockLocations.All(l => l.Id != location))
            return $"Stock location {location} not found";
        string? reason = NullIfEmpty(Text(ev, "reason_code_id"));
        if (reason != null && account.ReasonCodes.All(r => r.Id != reason))
            return $"Reason code {reason} not found";
        if (ev["stock_event_lines"] is not JsonArray lines || lines.Count == 0 || lines.Any(l => l is not JsonObject))
            return "stock_event_lines must be a non-empty list of lines";
        string field = entity.Label == "CountStockEvent" ? "current_quantity" : "delta_quantity";
        foreach (JsonObject line in lines.Cast<JsonObject>())
        {
            string? why = CheckProductLine(account, Text(line, "product_id"), Text(line, "product_variant_id"));
            if (why != null)
                return why;
            if (ParseQuantity(Text(line, field)) == null)
                return $"A line of a {entity.Label} needs a numeric {field}";
        }
        return null;
    }

    /// <summary>Books a checked stock event: changes the stock and keeps the event.</summary>
    public static DvStockEvent BookStockEvent(DalviliaState state, DvAccount account, JsonObject ev)
    {
        string type = Text(ev, "type_id")!;
        bool isCount = state.EntityTypes.First(t => t.Id == type && t.Context == "StockEvent.StockEvent").Label == "CountStockEvent";
        var booked = new DvStockEvent
        {
            Id = state.NewId(),
            TypeId = type,
            Description = Text(ev, "description"),
            Timestamp = state.Clock().ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture),
            ReferenceId = Text(ev, "reference_id"),
            ReasonCodeId = NullIfEmpty(Text(ev, "reason_code_id")),
            StockLocationId = Text(ev, "stock_location_id")!,
            UserId = Text(ev, "user_id"),
        };
        foreach (JsonObject line in ((JsonArray)ev["stock_event_lines"]!).Cast<JsonObject>())
        {
            string productId = Text(line, "product_id")!;
            string? variantId = NullIfEmpty(Text(line, "product_variant_id"));
            var (product, variant) = FindProduct(account, productId, variantId);
            var stock = account.Stock.FirstOrDefault(s => s.StockLocationId == booked.StockLocationId && s.ProductId == productId && NullIfEmpty(s.ProductVariantId) == variantId);
            if (stock == null)
            {
                stock = new DvStock { StockLocationId = booked.StockLocationId, ProductId = productId, ProductVariantId = variantId, CurrentStock = Quantity(0) };
                account.Stock.Add(stock);
            }
            decimal before = ParseQuantity(stock.CurrentStock) ?? 0;
            decimal after = isCount ? ParseQuantity(Text(line, "current_quantity"))!.Value : before + ParseQuantity(Text(line, "delta_quantity"))!.Value;
            stock.CurrentStock = Quantity(after);
            booked.StockEventLines.Add(new DvStockEventLine
            {
                Id = state.NewId(),
                DeltaQuantity = Quantity(after - before),
                CurrentQuantity = Quantity(after),
                ProductId = productId,
                ProductVariantId = variantId,
                Name = LineName(product!, variant),
                Sku = variant?.Sku ?? product!.Sku,
            });
        }
        account.StockEvents.Add(booked);
        return booked;
    }
}
