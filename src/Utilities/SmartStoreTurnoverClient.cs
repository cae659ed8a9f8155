/*
 * Fetches daily or hourly sales from a SmartStore REST service and turns each row into a Turnover
 * moved from shop-local time to UTC. The constructor fixes the service URL and an optional Basic
 * authorization header once. getProg appends the shop and program to that URL. Both Get methods
 * pass its answer through toUtc and then sort newest first. An HTTP error status or an ERROR
 * answer gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Utilities
{
    /// <summary>
    /// Daily and hourly sales from the SmartStore service (progs OMSETNING-DAG and OMSETNING-TIME),
    /// addressed and authenticated as MinMaxClient does. The store server gives local times; they
    /// are returned in UTC like the Dalvilia figures, since the sales pages add the shop's offset.
    /// </summary>
    public class SmartStoreTurnoverClient : TurnoverClient
    {
        /// <summary>
        /// Ends in "&amp;store=", so getProg appends the shop number straight after it.
        /// </summary>
        string mServiceURL;

        public SmartStoreTurnoverClient(string server, string user, string password, string company, string store, string routerUser, string routerPassword, bool local) : base(user, "", password, "")
        {
            string serverBase = server;
            // Removes one trailing slash so the path joined below does not start with a double
            // slash, e.g. "host/" becomes "host".
            if (serverBase.EndsWith("/"))
            {
                serverBase = serverBase.Remove(serverBase.Length - 1);
            }
            storeNumber = store;
            this.company = company;
            this.routerUser = routerUser;
            this.routerPassword = routerPassword;
            isLocallyInstalled = local;
            // Read by toUtc on every row; when the setting is missing it falls back to this
            // machine's standard time zone name.
            timeZoneIdentifier = mSettings.getSetting("ShopTimeZone", TimeZoneInfo.Local.StandardName);

            // A bare host name gets a scheme: http for a locally installed server, https
            // otherwise. An address that already contains "://" is kept as given.
            if (!serverBase.Contains("://"))
            {
                if (isLocallyInstalled)
                    serverBase = "http://" + serverBase;
                else
                    serverBase = "https://" + serverBase;
            }

            // Local installs use the /Run/RESTAPI path and remote ones the PHP service path. Both
            // carry the same query parameters.
            if (isLocallyInstalled)
            {
                mServiceURL = serverBase + "/Run/RESTAPI?uid=" + user + "&pwd=" + password + "&company=" + company + "&store=";
            }
            else
            {
                mServiceURL = serverBase + "/restapi/serviceapi.php?uid=" + user + "&pwd=" + password + "&company=" + company + "&store=";
            }

            // The header is added only when both router credentials are non-empty. It goes on
            // mClient's default headers, so it is sent with every request this client makes.
            if (routerUser != "" && routerPassword != "")
            {
                // The user and password are joined with a colon before Base64 encoding; "u" and
                // "p" become the Base64 of "u:p".
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes(routerUser + ":" + routerPassword);
                mClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytes));
            }
        }

        /// <summary>
        /// One row per day with sales from start to end, both days included, newest first.
        /// </summary>
        public override async Task<List<Turnover>> GetTurnover(string forShop, DateTime start, DateTime end)
        {
            List<Turnover> turnovers = new List<Turnover>();
            // Both days are sent as eight digits, yyyyMMdd, with no separators; para1 is the first
            // day and para2 the last.
            string responseBody = await getProg(forShop, "OMSETNING-DAG&para1=" + start.ToString("yyyyMMdd") + "&para2=" + end.ToString("yyyyMMdd"));
            // Null means an HTTP error or an ERROR answer, so the caller gets an empty list
            // instead of an exception.
            if (responseBody == null)
            {
                return turnovers;
            }
            foreach (SmartStoreTurnover t in JsonConvert.DeserializeObject<List<SmartStoreTurnover>>(responseBody))
            {
                Turnover turnover = new Turnover();
                turnover.startDate = start;
                turnover.setValuesFromSmartStore(t);
                turnovers.Add(toUtc(turnover));
            }
            // Sorting uses the dates after the UTC shift.
            return turnovers.OrderByDescending(x => x.date).ToList();
        }

        /// <summary>
        /// One row per hour of the day with sales, latest first.
        /// </summary>
        public override async Task<List<Turnover>> GetHourlySales(string forShop, DateTime date)
        {
            List<Turnover> turnovers = new List<Turnover>();
            string responseBody = await getProg(forShop, "OMSETNING-TIME&para1=" + date.ToString("yyyyMMdd"));
            if (responseBody == null)
            {
                return turnovers;
            }
            foreach (HourTurnover t in JsonConvert.DeserializeObject<List<HourTurnover>>(responseBody))
            {
                Turnover turnover = new Turnover();
                // startDate is midnight of the requested day; the full date goes to
                // setValuesFromSmartStoreHour.
                turnover.startDate = date.Date;
                turnover.setValuesFromSmartStoreHour(t, date);
                turnovers.Add(toUtc(turnover));
            }
            return turnovers.OrderByDescending(x => x.date).ToList();
        }

        /// <summary>
        /// The answer's body, or null for an HTTP error or an {"ERROR": ...} answer.
        /// </summary>
        async Task<string> getProg(string forShop, string prog)
        {
            var request = new HttpRequestMessage()
            {
                RequestUri = new Uri(mServiceURL + forShop + "&prog=" + prog),
                Method = HttpMethod.Get,
            };
            var response = await mClient.SendAsync(request);
            var responseBody = System.Text.Encoding.UTF8.GetString(await response.Content.ReadAsByteArrayAsync());

            // Any body that contains the text {"ERROR": counts as a failure, even when the status
            // is OK.
            if (response.StatusCode != System.Net.HttpStatusCode.OK || responseBody.Contains("{\"ERROR\":"))
            {
                return null;
            }
            return responseBody;
        }

        Turnover toUtc(Turnover turnover)
        {
            // If the configured id is unknown, FindSystemTimeZoneById throws, the catch swallows
            // it, and this machine's zone is used instead.
            TimeZoneInfo shopTimeZone = TimeZoneInfo.Local;
            try
            {
                shopTimeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneIdentifier);
            }
            catch (Exception)
            {
            }
            // The offset is looked up for the row's own date, so daylight saving follows that
            // date; 14:00 local at +01:00 becomes 13:00.
            turnover.date = turnover.date - shopTimeZone.GetUtcOffset(turnover.date);
            return turnover;
        }
    }
}
