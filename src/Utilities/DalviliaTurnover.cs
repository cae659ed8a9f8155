/*
 * Fetches turnover figures from the server's /turnover endpoint and turns them into Turnover
 * objects, either daily buckets over a range or hourly buckets for one day. DalviliaTurnover is
 * the JSON row shape, with every field held as a string. The client treats the caller's times as
 * shop-local, converts them to Unix seconds by subtracting the shop time zone's UTC offset, and
 * adds shop_id to the query unless the caller passed the all-stores label. It sends the request
 * with a bearer token from the inherited getToken. Rows from a 200 reply are converted by
 * Turnover's own methods and sorted by date, newest first, while any other status gives an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using CheckPoint;
using static System.Net.Mime.MediaTypeNames;

namespace Utilities
{
    /// <summary>
    /// Newtonsoft matches these property names to the JSON keys; the values stay strings and are
    /// parsed by the Turnover methods that receive each row.
    /// </summary>
    public class DalviliaTurnover
    {
        public string intervals_since_start { get; set; }
        public string order_count { get; set; }
        public string turnover { get; set; }
        public string mean { get; set; }

    }

    public class DalviliaTurnoverClient : TurnoverClient
    {
        /// <summary>
        /// Label that stands for "every shop"; a forShop equal to it drops shop_id from the query.
        /// The constructor replaces this default.
        /// </summary>
        private string mAllStoresString = "All stores";
        /// <summary>
        /// The all-stores label is kept here, and the other credentials and the login type go to
        /// the base constructor.
        /// </summary>
        public DalviliaTurnoverClient(string masteruser, string user, string pass, string allStores, string loginType) : base(masteruser, user, pass, loginType)
        {
            mAllStoresString = allStores;
            // The host is recomputed with the same settings and trailing-slash rule, replacing
            // whatever value it already held.
            mServerHostname = mSettings.getSetting("ItemServerAddress", "https://pos.example");
            if (mSettings.getSetting("useTestServerAPI", "false") == "true")
            {
                mServerHostname = mSettings.getSetting("TestServerAddress", "https://pos-test.example");
            }
            if (mServerHostname.EndsWith("/"))
            {
                mServerHostname = mServerHostname.Remove(mServerHostname.Length - 1);
            }
        }

        /// <summary>
        /// Requests daily buckets between start and end for one shop or for all shops.
        /// </summary>
        public override async Task<List<Turnover>> GetTurnover(string forShop, DateTime start, DateTime end)
        {
            string loginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");

            TimeZoneInfo shopTimeZone = TimeZoneInfo.Local;
            try
            {
                // ShopTimeZone holds a system time zone id; if the lookup throws, the device's
                // local zone stays in use.
                shopTimeZone = TimeZoneInfo.FindSystemTimeZoneById(mSettings.getSetting("ShopTimeZone", TimeZoneInfo.Local.StandardName));
            }
            catch (Exception exp)
            {
                // couldn't find the specific timezone, we will use the local device time zone
            }
            // The offset in force at start is applied to both ends of the range.
            var timeZoneOffset = shopTimeZone.GetUtcOffset(start);

            List<Turnover> turnovers = new List<Turnover>();

            string url = "";
            // Seconds since 1970-01-01 UTC of the shop's local times. For example, 2024-01-02
            // 00:00 at +01:00 gives 1704153600 - 3600 = 1704150000.
            var startTime = (start.Subtract(new DateTime(1970, 1, 1, 0, 0, 0)) - timeZoneOffset).TotalSeconds.ToString("0");
            var endTime = (end.Subtract(new DateTime(1970, 1, 1, 0, 0, 0)) - timeZoneOffset).TotalSeconds.ToString("0");
            // An exact string match against the all-stores label; any other value is put into the
            // query as the shop id.
            if (forShop == mAllStoresString)
            {
                // interval_grouping=86400 asks for one bucket per 86400 seconds, that is, per day.
                url = mServerHostname + "/turnover?starttime=" + startTime + "&endtime=" + endTime + "&interval_grouping=86400";
            }
            else
            {
                url = mServerHostname + "/turnover?shop_id=" + forShop + "&starttime=" + startTime + "&endtime=" + endTime + "&interval_grouping=86400";
            }


            try
            {
                var request = new HttpRequestMessage
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Get
                };
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", await getToken());

                var response = await mClient.SendAsync(request);

                string responseString = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var dalviliaResult = Newtonsoft.Json.JsonConvert.DeserializeObject<List<DalviliaTurnover>>(responseString);
                    if (dalviliaResult != null)
                    {
                        foreach (var t in dalviliaResult)
                        {
                            Turnover turnover = new Turnover();
                            // Every row gets the caller's unconverted start as its base date
                            // before setValuesFromDalvilia fills in the rest.
                            turnover.startDate = start;
                            turnover.setValuesFromDalvilia(t);
                            turnovers.Add(turnover);
                        }
                        // Sorting uses each Turnover's date, which the conversion step sets, so
                        // the newest bucket comes first.
                        turnovers = turnovers.OrderByDescending(x => x.date).ToList();
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            // A non-200 status returns an empty list, whereas getList throws with the server's
            // message.
            return turnovers;
        }


        /// <summary>
        /// Requests hourly buckets for the calendar day of date; its time of day is discarded
        /// through date.Date.
        /// </summary>
        public override async Task<List<Turnover>> GetHourlySales(string forShop, DateTime date)
        {
            string loginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");

            TimeZoneInfo shopTimeZone = TimeZoneInfo.Local;
            try
            {
                shopTimeZone = TimeZoneInfo.FindSystemTimeZoneById(mSettings.getSetting("ShopTimeZone", TimeZoneInfo.Local.StandardName));
            }
            catch (Exception exp)
            {
                // couldn't find the specific timezone, we will use the local device time zone
            }

            List<Turnover> turnovers = new List<Turnover>();

            string url = "";
            var startDate = date.Date;
            // As in GetTurnover, the shop's offset is subtracted, so the window is the shop's day
            // (local -> UTC); the offset at each end counts a daylight-saving change.
            var timeZoneOffset = shopTimeZone.GetUtcOffset(startDate);
            var startTime = (startDate.Subtract(new DateTime(1970, 1, 1, 0, 0, 0)) - timeZoneOffset).TotalSeconds.ToString("0");
            // The next midnight is used both for the end value and for looking up the offset that
            // applies at that end.
            var endDate = date.Date.AddDays(1);
            // The end is one tick before the next midnight, which formats to 86400 seconds after
            // the start, e.g. 1704150000 to 1704236400 at +01:00.
            var endTime = (endDate.AddTicks(-1).Subtract(new DateTime(1970, 1, 1, 0, 0, 0)) - shopTimeZone.GetUtcOffset(endDate)).TotalSeconds.ToString("0");
            if (forShop == mAllStoresString)
            {
                // interval_grouping=3600 gives one bucket per hour, about 24 for a normal day.
                url = mServerHostname + "/turnover?starttime=" + startTime + "&endtime=" + endTime + "&interval_grouping=3600";
            }
            else
            {
                url = mServerHostname + "/turnover?shop_id=" + forShop + "&starttime=" + startTime + "&endtime=" + endTime + "&interval_grouping=3600";
            }
            try
            {
                var request = new HttpRequestMessage
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Get
                };
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", await getToken());

                var response = await mClient.SendAsync(request);

                string responseString = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var dalviliaResult = Newtonsoft.Json.JsonConvert.DeserializeObject<List<DalviliaTurnover>>(responseString);
                    if (dalviliaResult != null)
                    {
                        foreach (var t in dalviliaResult)
                        {
                            Turnover turnover = new Turnover();
                            // The day's midnight in UTC is used as the base, and
                            // setValuesFromDalviliaHour is given each bucket; the page adds the
                            // shop's offset back.
                            turnover.startDate = startDate - timeZoneOffset;
                            turnover.setValuesFromDalviliaHour(t);
                            turnovers.Add(turnover);
                        }
                        // The buckets are returned latest hour first.
                        turnovers = turnovers.OrderByDescending(x => x.date).ToList();
                    }
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            // As in GetTurnover, a refused request gives an empty list rather than an exception.
            return turnovers;
        }




    }
}
