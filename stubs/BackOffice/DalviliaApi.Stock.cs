// Stands in for the back-office services the app talks to: the Dalvilia POS API's stock
// locations and stock events (DalviliaStockEventClient, CentralWarehouseClient).
//
//   GET /stock_locations[?filter-allow_ordering=1]
//       -> [{id,name,country,city,zipcode,address,lat,lng,allow_ordering}]
//          allow_ordering "1" = a central warehouse.
//   GET /stock_events?filters=[...]&with=["stock_event_lines"]
//       -> [{id,type_id,description,timestamp (Unix s),reference_id,reason_code_id,
//            stock_location_id,user_id,stock_event_lines:[{id,delta_quantity,current_quantity
//            ("5.000"),product_id,product_variant_id,name,sku}]}]  newest first.
//          Filters may name line fields ("stock_event_lines.product_id"); conditions on the
//          lines hold for one and the same line. Every line is sent, not only matching ones.
//          Without with=stock_event_lines the lines are left out ("stock_event_lines":[]).
//   GET /stock_events/{id}  -> one event with its lines.
using System.Text.Json.Nodes;

namespace BackOffice;

public static partial class DalviliaApi
{
    [DalviliaPart]
    private static void MapStock(RouteGroupBuilder api, DalviliaState state)
    {
        api.MapGet("/stock_locations", (HttpContext http) =>
        {
            var caller = Caller(http);
            List<JsonObject> rows;
            lock (state.Sync)
                rows = caller.Account.StockLocations.Select(DalviliaState.ToNode).ToList();
            return FilteredList(http.Request, rows);
        });

        api.MapGet("/stock_locations/{id}", (HttpContext http, string id) =>
        {
            var caller = Caller(http);
            lock (state.Sync)
            {
                var location = caller.Account.StockLocations.FirstOrDefault(l => l.Id == id);
                return location == null ? Error(404, "not_found", $"Stock location {id} not found") : Ok(DalviliaState.ToNode(location));
            }
        });

        api.MapGet("/stock_events", (HttpContext http) =>
        {
            var caller = Caller(http);
            var query = DalviliaQuery.Parse(http.Request);
            bool withLines = query.With.Contains("stock_event_lines");
            List<JsonObject> rows;
            lock (state.Sync)
                rows = caller.Account.StockEvents
                    .OrderByDescending(e => long.TryParse(e.Timestamp, out long t) ? t : 0)
                    .ThenByDescending(e => e.Id, StringComparer.Ordinal)
                    .Select(DalviliaState.ToNode).ToList();
            var result = new JsonArray();
            foreach (var row in query.Apply(rows))
            {
                if (!withLines)
                    row["stock_event_lines"] = new JsonArray();
                result.Add(row);
            }
            return Ok(result);
        });

        api.MapGet("/stock_events/{id}", (HttpContext http, string id) =>
        {
            var caller = Caller(http);
            lock (state.Sync)
            {
                var ev = caller.Account.StockEvents.FirstOrDefault(e => e.Id == id);
                return ev == null ? Error(404, "not_found", $"Stock event {id} not found") : Ok(DalviliaState.ToNode(ev));
            }
        });
    }
}
