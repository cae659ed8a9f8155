// Stands in for the back-office services the app talks to: the Dalvilia POS API's purchase
// orders (PurchaseOrdersClient; DalviliaRestClient.sendCount for Ordering documents).
//
//   GET /purchase_orders?filter-status=1&filter-stock_location_id=L
//       -> [PurchaseOrder{id,name,email,revision_number,status ("0" draft, "1" sent = open for
//            receiving, "3" received),supplier_id,stock_location_id,shop_id,
//            expected_delivery_time,delivery_time,delivery_type,invoice_time,invoice_reference
//            (Unix s / text),line_items:[{id,purchase_order_id,product_id,product_variant_id,
//            requested_quantity,received_quantity ("5.000"),unit_id,cost_price,
//            product:Product (as GET /products)|null}],shop|null,stock_location|null,
//            supplier|null}]
//   GET /purchase_orders/{id}   -> one order, 404 when unknown.
//   POST /purchase_orders  one order, or a JSON array of orders made together (all or none):
//        {"name":..,"supplier_id":S|null,"stock_location_id":L,"shop_id":..,
//         "expected_delivery_time":T|null,"line_items":[{"product_id":P,"product_variant_id":V|null,
//         "requested_quantity":"4","unit_id":"pc","cost_price":"6000"|null}]}
//        -> 200 the new order(s), status "0" (a draft for the back office to send).
//   POST /purchase_orders/{id}/receive  {..the order.., "line_items":[{"id":LINE,
//        "received_quantity":"24"},..], "invoice_reference":..}
//        receives a sent order: each line takes its received quantity (a line left out keeps
//        its own), the received quantities are added to the stock at the order's location by
//        one add event (100, reference_id = the order id), and the order becomes "3" (received,
//        delivery_time = now), so it is no longer open.
//        -> 200 the order; 404 unknown; 409 when it is not sent; 400 a bad line.
using System.Globalization;
using System.Text.Json.Nodes;

namespace BackOffice;

public static partial class DalviliaApi
{
    [DalviliaPart]
    private static void MapPurchaseOrders(RouteGroupBuilder api, DalviliaState state)
    {
        api.MapGet("/purchase_orders", (HttpContext http) =>
        {
            var caller = Caller(http);
            List<JsonObject> rows;
            lock (state.Sync)
                rows = caller.Account.PurchaseOrders.Select(o => PurchaseOrderView(caller.Account, o)).ToList();
            return FilteredList(http.Request, rows);
        });

        api.MapGet("/purchase_orders/{id}", (HttpContext http, string id) =>
        {
            var caller = Caller(http);
            lock (state.Sync)
            {
                var order = caller.Account.PurchaseOrders.FirstOrDefault(o => o.Id == id);
                return order == null ? Error(404, "not_found", $"Purchase order {id} not found") : Ok(PurchaseOrderView(caller.Account, order));
            }
        });

        api.MapPost("/purchase_orders", async (HttpContext http) =>
        {
            var caller = Caller(http);
            var (orders, isArray) = await ReadObjects(http.Request);
            lock (state.Sync)
            {
                var account = caller.Account;
                foreach (var order in orders)
                {
                    string? location = Text(order, "stock_location_id");
                    string? supplier = NullIfEmpty(Text(order, "supplier_id"));
                    if (account.StockLocations.All(l => l.Id != location))
                        return Error(400, "bad_request", $"Stock location {location} not found");
                    if (supplier != null && account.Suppliers.All(s => s.Id != supplier))
                        return Error(400, "bad_request", $"Supplier {supplier} not found");
                    if (order["line_items"] is not JsonArray lines || lines.Count == 0 || lines.Any(l => l is not JsonObject))
                        return Error(400, "bad_request", "line_items must be a non-empty list of lines");
                    foreach (JsonObject line in lines.Cast<JsonObject>())
                    {
                        string? why = CheckProductLine(account, Text(line, "product_id"), Text(line, "product_variant_id"));
                        if (why == null && (ParseQuantity(Text(line, "requested_quantity")) ?? 0) <= 0)
                            why = "A line's requested_quantity must be a positive number";
                        if (why != null)
                            return Error(400, "bad_request", why);
                    }
                }
                var made = new List<JsonNode>();
                foreach (var order in orders)
                {
                    var po = new DvPurchaseOrder
                    {
                        Id = state.NewId(), Name = Text(order, "name"), Email = Text(order, "email"), RevisionNumber = "1", Status = "0",
                        SupplierId = NullIfEmpty(Text(order, "supplier_id")), StockLocationId = Text(order, "stock_location_id"),
                        ShopId = NullIfEmpty(Text(order, "shop_id")), ExpectedDeliveryTime = NullIfEmpty(Text(order, "expected_delivery_time")),
                        DeliveryType = Text(order, "delivery_type") ?? "delivery",
                    };
                    po.Email ??= account.Suppliers.FirstOrDefault(s => s.Id == po.SupplierId)?.Email;
                    foreach (JsonObject line in ((JsonArray)order["line_items"]!).Cast<JsonObject>())
                        po.LineItems.Add(new DvPurchaseOrderLine
                        {
                            Id = state.NewId(), PurchaseOrderId = po.Id, ProductId = Text(line, "product_id"),
                            ProductVariantId = NullIfEmpty(Text(line, "product_variant_id")),
                            RequestedQuantity = Quantity(ParseQuantity(Text(line, "requested_quantity"))!.Value),
                            ReceivedQuantity = Quantity(0), UnitId = Text(line, "unit_id"), CostPrice = Text(line, "cost_price"),
                        });
                    account.PurchaseOrders.Add(po);
                    made.Add(PurchaseOrderView(account, po));
                }
                return Ok(isArray ? new JsonArray(made.ToArray()) : made[0]);
            }
        });

        api.MapPost("/purchase_orders/{id}/receive", async (HttpContext http, string id) =>
        {
            var caller = Caller(http);
            var body = await ReadObject(http.Request);
            var lines = body["line_items"] as JsonArray ?? new JsonArray();
            lock (state.Sync)
            {
                var account = caller.Account;
                var order = account.PurchaseOrders.FirstOrDefault(o => o.Id == id);
                if (order == null)
                    return Error(404, "not_found", $"Purchase order {id} not found");
                if (order.Status != "1")
                    return Error(409, "conflict", $"Purchase order {id} has status {order.Status}; only a sent order (1) can be received");
                var received = new Dictionary<DvPurchaseOrderLine, decimal>();
                foreach (var line in lines.OfType<JsonObject>())
                {
                    var orderLine = order.LineItems.FirstOrDefault(l => l.Id == Text(line, "id"));
                    decimal? quantity = ParseQuantity(Text(line, "received_quantity") ?? "0");
                    if (orderLine == null || quantity == null || quantity < 0)
                        return Error(400, "bad_request", $"Line {Text(line, "id")} is not a line of order {id} with a received_quantity");
                    received[orderLine] = quantity.Value;
                }
                var stockLines = new JsonArray();
                foreach (var orderLine in order.LineItems)
                {
                    decimal quantity = received.TryGetValue(orderLine, out var q) ? q : ParseQuantity(orderLine.ReceivedQuantity) ?? 0;
                    orderLine.ReceivedQuantity = Quantity(quantity);
                    if (quantity != 0 && CheckProductLine(account, orderLine.ProductId, orderLine.ProductVariantId) == null)
                        stockLines.Add(new JsonObject { ["product_id"] = orderLine.ProductId, ["product_variant_id"] = orderLine.ProductVariantId, ["delta_quantity"] = Quantity(quantity) });
                }
                if (stockLines.Count > 0)
                {
                    var ev = new JsonObject
                    {
                        ["type_id"] = EntityTypeId(state, "StockEvent.StockEvent", "AddStockEvent"),
                        ["stock_location_id"] = order.StockLocationId,
                        ["reference_id"] = order.Id,
                        ["description"] = "Varemottak innkjøpsordre " + order.Id,
                        ["user_id"] = Text(body, "user_id"),
                        ["stock_event_lines"] = stockLines,
                    };
                    string? why = CheckStockEvent(state, account, ev);
                    if (why != null)
                        return Error(400, "bad_request", why);
                    BookStockEvent(state, account, ev);
                }
                if (!string.IsNullOrEmpty(Text(body, "invoice_reference")))
                    order.InvoiceReference = Text(body, "invoice_reference");
                order.Status = "3";
                order.DeliveryTime = state.Clock().ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
                return Ok(PurchaseOrderView(account, order));
            }
        });
    }

    /// <summary>An order with its shop, stock location, supplier and each line's product embedded.</summary>
    public static JsonObject PurchaseOrderView(DvAccount account, DvPurchaseOrder order)
    {
        var node = DalviliaState.ToNode(order);
        if (node["line_items"] is JsonArray lines)
            foreach (var line in lines.OfType<JsonObject>())
            {
                var product = account.Products.FirstOrDefault(p => p.Id == Text(line, "product_id"));
                line["product"] = product == null ? null : ProductView(account, product);
            }
        var shop = account.Shops.FirstOrDefault(s => s.Id == order.ShopId);
        node["shop"] = shop == null ? null : DalviliaState.ToNode(shop);
        var location = account.StockLocations.FirstOrDefault(l => l.Id == order.StockLocationId);
        node["stock_location"] = location == null ? null : DalviliaState.ToNode(location);
        var supplier = account.Suppliers.FirstOrDefault(s => s.Id == order.SupplierId);
        node["supplier"] = supplier == null ? null : DalviliaState.ToNode(supplier);
        return node;
    }
}
