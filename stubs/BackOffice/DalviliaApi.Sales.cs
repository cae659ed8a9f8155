// Stands in for the back-office services the app talks to: the Dalvilia POS API's turnover
// figures (DalviliaTurnoverClient), computed from the seed's sales.
//
//   GET /turnover?[shop_id=S&]starttime=T0&endtime=T1&interval_grouping=86400|3600
//       T0, T1: Unix seconds; a sale counts when T0 <= its time < T1. No shop_id = every shop the
//       caller may see (a sub-user: its shops). Unknown shop 404, a shop the sub-user may not see
//       403.
//       -> one row per interval from T0, empty ones included, in order:
//          [{"intervals_since_start":"0","order_count":"3","turnover":"74700","mean":"24900"}, ...]
//          turnover = sum of the sales in minor units (cents); mean = turnover / order_count
//          (rounded, "0" without orders). Number of rows = ceil((T1 - T0) / interval_grouping).
using System.Globalization;
using System.Text.Json.Nodes;

namespace BackOffice;

public static partial class DalviliaApi
{
    [DalviliaPart]
    private static void MapSales(RouteGroupBuilder api, DalviliaState state)
    {
        api.MapGet("/turnover", (HttpContext http) =>
        {
            var caller = Caller(http);
            var q = http.Request.Query;
            if (!long.TryParse(q["starttime"], NumberStyles.Integer, CultureInfo.InvariantCulture, out long start))
                return Error(400, "bad_request", "starttime (Unix seconds) is required");
            if (!long.TryParse(q["endtime"], NumberStyles.Integer, CultureInfo.InvariantCulture, out long end))
                return Error(400, "bad_request", "endtime (Unix seconds) is required");
            long grouping = 86400;
            if (!string.IsNullOrEmpty(q["interval_grouping"])
                && (!long.TryParse(q["interval_grouping"], NumberStyles.Integer, CultureInfo.InvariantCulture, out grouping) || grouping <= 0))
                return Error(400, "bad_request", "interval_grouping must be a positive number of seconds");
            if (end <= start)
                return Error(400, "bad_request", "endtime must be after starttime");
            long intervals = (end - start + grouping - 1) / grouping;
            if (intervals > 10000)
                return Error(400, "bad_request", "Too many intervals; use a larger interval_grouping");

            string? shopId = q["shop_id"];
            long[] counts = new long[intervals];
            long[] sums = new long[intervals];
            lock (state.Sync)
            {
                if (!string.IsNullOrEmpty(shopId))
                {
                    if (caller.Account.Shops.All(s => s.Id != shopId))
                        return Error(404, "not_found", $"Shop {shopId} not found");
                    if (!caller.CanSeeShop(shopId))
                        return Error(403, "forbidden", $"This user may not see shop {shopId}");
                }
                foreach (var sale in caller.Account.Sales)
                {
                    if (!string.IsNullOrEmpty(shopId) ? sale.ShopId != shopId : !caller.CanSeeShop(sale.ShopId))
                        continue;
                    long t = sale.UnixTime;
                    if (t < start || t >= end)
                        continue;
                    long i = (t - start) / grouping;
                    counts[i]++;
                    sums[i] += sale.Total;
                }
            }

            var rows = new JsonArray();
            for (long i = 0; i < intervals; i++)
            {
                long mean = counts[i] == 0 ? 0 : (long)Math.Round((double)sums[i] / counts[i], MidpointRounding.AwayFromZero);
                rows.Add(new JsonObject
                {
                    ["intervals_since_start"] = i.ToString(CultureInfo.InvariantCulture),
                    ["order_count"] = counts[i].ToString(CultureInfo.InvariantCulture),
                    ["turnover"] = sums[i].ToString(CultureInfo.InvariantCulture),
                    ["mean"] = mean.ToString(CultureInfo.InvariantCulture),
                });
            }
            return Ok(rows);
        });
    }
}
