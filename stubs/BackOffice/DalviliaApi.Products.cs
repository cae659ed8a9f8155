// Stands in for the back-office services the app talks to: the Dalvilia POS API's catalogue and
// stock (DalviliaRestClient, DalviliaStockLevelClient): products with their variants, prices per
// price region, barcodes (sku), suppliers and categories; the stock per location; reason codes;
// the products deleted since a time.
//
//   GET /products?filters=[...][&offset=N&limit=M]
//       -> [Product{id,name,description,image,sku,active,type_id,supplier_id,
//            supplier_reference_id,update_time (Unix s of the last change, null = none),
//            supplier:{id,name,cvr,email,phone,address,contact_person}|null,
//            product_data:[{id,type_id (null/523 sales, 524 dine-in, 525 take-away),retail_price,
//              cost_price,original_price (minor units),price_region_id,unit_id,variable_price}],
//            product_categories:[{id,name}],shops:[ids],attributes:[{name:value,..}],
//            product_images:[..],product_variants:[{id,product_id,product_variant_name,sku,
//              supplier_reference_id,product_data:[..],attributes:[..]}]}]  ordered by name.
//          The filters run on this view, e.g. a barcode: [{"property":"sku","value":B,"set":"c"},
//          {"property":"product_variants.sku","value":B,"logical":"OR","set":"c"}]; a name:
//          {"property":"name","comparator":"LIKE","value":"%kaffe%"}; changes since T:
//          {"property":"update_time","comparator":">=","value":"T"}. offset/limit page the
//          filtered list (limit 0 or none = all).
//   GET /products/{id}          -> one product, 404 when unknown.
//   GET /deleted_products?filters=[{"property":"delete_time","comparator":">=","value":"T"}]
//       -> [{id,name,delete_time (Unix s)}]
//   GET /stock?filter-product_id=P|filter-product_variant_id=V|filter-stock_location_id=L
//       -> [{stock_location_id,product_id,product_variant_id,current_stock ("21.000"),min_stock,
//            max_stock,shelf}]  one row per product (variant) and location that has held stock;
//          a product with variants has rows for its variants only.
//   GET /reason_codes           -> [{id,name,type_id (784 positive, 785 negative, 786 neutral:
//                                   sets the stock),is_systemic (a number, 1 = system code)}]
using System.Globalization;
using System.Text.Json.Nodes;

namespace BackOffice;

public static partial class DalviliaApi
{
    [DalviliaPart]
    private static void MapProducts(RouteGroupBuilder api, DalviliaState state)
    {
        api.MapGet("/products", (HttpContext http) =>
        {
            var caller = Caller(http);
            var query = DalviliaQuery.Parse(http.Request);
            var q = http.Request.Query;
            int offset = 0, limit = 0;
            if ((!string.IsNullOrEmpty(q["offset"]) && !int.TryParse(q["offset"], NumberStyles.Integer, CultureInfo.InvariantCulture, out offset))
                || (!string.IsNullOrEmpty(q["limit"]) && !int.TryParse(q["limit"], NumberStyles.Integer, CultureInfo.InvariantCulture, out limit)))
                return Error(400, "bad_request", "offset and limit must be whole numbers");
            List<JsonObject> rows;
            lock (state.Sync)
                rows = caller.Account.Products.OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
                    .Select(p => ProductView(caller.Account, p)).ToList();
            var found = query.Apply(rows).Skip(Math.Max(offset, 0));
            if (limit > 0)
                found = found.Take(limit);
            return Ok(new JsonArray(found.Select(r => (JsonNode)r).ToArray()));
        });

        api.MapGet("/products/{id}", (HttpContext http, string id) =>
        {
            var caller = Caller(http);
            lock (state.Sync)
            {
                var product = caller.Account.Products.FirstOrDefault(p => p.Id == id);
                return product == null ? Error(404, "not_found", $"Product {id} not found") : Ok(ProductView(caller.Account, product));
            }
        });

        api.MapGet("/deleted_products", (HttpContext http) =>
        {
            var caller = Caller(http);
            List<JsonObject> rows;
            lock (state.Sync)
                rows = caller.Account.DeletedProducts.Select(DalviliaState.ToNode).ToList();
            return FilteredList(http.Request, rows);
        });

        api.MapGet("/stock", (HttpContext http) =>
        {
            var caller = Caller(http);
            List<JsonObject> rows;
            lock (state.Sync)
                rows = caller.Account.Stock.Select(DalviliaState.ToNode).ToList();
            return FilteredList(http.Request, rows);
        });

        api.MapGet("/reason_codes", (HttpContext http) =>
        {
            var caller = Caller(http);
            List<JsonObject> rows;
            lock (state.Sync)
                rows = caller.Account.ReasonCodes.Select(DalviliaState.ToNode).ToList();
            return FilteredList(http.Request, rows);
        });
    }

    /// <summary>A product as the catalogue shows it: categories and supplier embedded.</summary>
    public static JsonObject ProductView(DvAccount account, DvProduct product)
    {
        var node = DalviliaState.ToNode(product);
        node["product_categories"] = new JsonArray(product.ProductCategories
            .Select(id => account.Categories.FirstOrDefault(c => c.Id == id))
            .Where(c => c != null).Select(c => (JsonNode)DalviliaState.ToNode(c!)).ToArray());
        var supplier = account.Suppliers.FirstOrDefault(s => s.Id == product.SupplierId);
        node["supplier"] = supplier == null ? null : DalviliaState.ToNode(supplier);
        return node;
    }

    /// <summary>A quantity as the API writes it ("21.000").</summary>
    public static string Quantity(decimal value) => value.ToString("0.000", CultureInfo.InvariantCulture);

    /// <summary>A quantity from a body or a record; null when it is missing or not a number.</summary>
    public static decimal? ParseQuantity(string? text) =>
        decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal d) ? d : null;
}
