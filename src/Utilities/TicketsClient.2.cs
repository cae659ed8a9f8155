using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace Utilities
{
    /// <summary>
    /// Ticket client over the shared token client; every request carries a bearer token from
    /// getToken and targets mServerHostname.
    /// </summary>
    public class TicketsClient : DalviliaTokenClient
    {
        public TicketsClient(string userName, string subuser, string password, string logintype):
        base(userName, subuser, password, logintype)
        {
        }
        public TicketsClient()
        {}

        /// <summary>
        /// Returns events whose end_date is now or later, or has no end date. On a non-OK status,
        /// null body or any exception the result is an empty list, never null.
        /// </summary>
        public async Task<List<TicketEvent>> GetTicketEvents()
        {
            // Read but not used in building the request.
            string loggedInAs = mSettings.getSetting("DalviliaLoginType", "Masteruser");
            List<TicketEvent> ticketevents = new List<TicketEvent>();

            // Use Unix timestamp
            var unixTime = DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            // Seconds since the Unix epoch, truncated to int. DateTime.Now is local time, so the
            // value is shifted by the device's UTC offset; e.g. at UTC+2 the cutoff lies two hours
            // later than true UTC now.
            int timestamp = (int)Math.Floor(unixTime.TotalSeconds);

            // The two conditions share set "end_date" and use OR, so either a future end date or a
            // null one matches. The filter JSON is placed in the URL as built, without escaping.
            string filters = "/ticket_events?filters=["
                + "{\"property\": \"end_date\", \"comparator\": \">=\", \"value\":\"" + timestamp.ToString() + "\",\"logical\":\"OR\",\"set\":\"end_date\"}" + ","
                + "{\"property\": \"end_date\", \"comparator\": \"IS\", \"null\",\"logical\":\"OR\",\"set\":\"end_date\"}" + "]"
                ;
            string url = mServerHostname +filters;

            try
            {
                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Get,

                };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer",await getToken());

                var response = await mClient.SendAsync(request);

                var jsonResponse = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var list = JsonConvert.DeserializeObject<List<TicketEvent>>(jsonResponse);
                    if (list is not null)
                        return list;
                }
            }
            catch (Exception)
            {
                return ticketevents;
            }

            return ticketevents;
        }

        /// <summary>
        /// Empty list, never null, on a non-OK status, null body or exception.
        /// </summary>
        public async Task<List<TicketType>> GetTicketTypes(string eventID)
        {
            List<TicketType> ticketTypes = new List<TicketType>();
            // eventID is appended unescaped; characters like '&' or '#' would change the query.
            string url = mServerHostname + "/ticket_types?filter-ticket_event_id="+eventID;

            try
            {
                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Get,

                };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await getToken());

                var response = await mClient.SendAsync(request);

                var jsonResponse = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var list = JsonConvert.DeserializeObject<List<TicketType>>(jsonResponse);
                    if (list is not null)
                        return list;
                }
            }
            catch (Exception)
            {
                return ticketTypes;
            }

            return ticketTypes;
        }

        /// <summary>
        /// Returns null on a non-OK status or null body; exceptions are rethrown to the caller.
        /// </summary>
        public async Task<Ticket> GetTicket(string id)
        {
            string url = mServerHostname + "/tickets/" + id;
            try
            {
                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Get,

                };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await getToken());

                var response = await mClient.SendAsync(request);

                var jsonResponse = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var list = JsonConvert.DeserializeObject<Ticket>(jsonResponse);
                    if (list is not null)
                        return list;
                }
            }
            catch (Exception e)
            {
                // "throw e" resets the stack trace to this line.
                throw e;
            }

            return null;
        }

        /// <summary>
        /// Null on a non-OK status; exceptions propagate. The LIKE comparator is sent with the
        /// email as given, so any wildcards must already be in it.
        /// </summary>
        public async Task<List<Ticket>> GetTicketsByEmail(string eventid, string email)
        {
            // eventid and email go into the JSON filter unescaped; a quote in either breaks the
            // filter.
            string url = mServerHostname + "/tickets?filters=["+"{\"property\":\"type.ticket_event_id\", \"value\":\"" + eventid + "\",\"comparator\":\"=\",\"logical\":\"AND\",\"set\":\"event\"}"+","
                + "{\"property\":\"email\",\"value\":\"" + email + "\",\"comparator\":\"LIKE\",\"logical\":\"AND\",\"set\":\"event\"}"+ "]";
            try
            {
                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Get,

                };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await getToken());

                var response = await mClient.SendAsync(request);

                var jsonResponse = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var list = JsonConvert.DeserializeObject<List<Ticket>>(jsonResponse);
                    if (list is not null)
                        return list;
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return null;
        }

        /// <summary>
        /// Unlike the event and type lookups, failures here give null rather than an empty list, so
        /// callers must check for null.
        /// </summary>
        public async Task<List<Ticket>> GetTicketsForOrder(string orderid)
        {
            string url = mServerHostname + "/tickets?filter-order_id=" + orderid;
            try
            {
                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Get,

                };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await getToken());

                var response = await mClient.SendAsync(request);

                var jsonResponse = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var list = JsonConvert.DeserializeObject<List<Ticket>>(jsonResponse);
                    if (list is not null)
                        return list;
                }
            }
            catch (Exception)
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Count comes back as the server's string. Any failure, including a network error, yields
        /// "0", so a failure reads the same as no tickets sold.
        /// </summary>
        public async Task<string> GetTicketsSold(string sessionid)
        {
             string url = mServerHostname + "/count/tickets?filter-ticket_event_session_id=" + sessionid;
            try
            {
                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Get,

                };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await getToken());

                var response = await mClient.SendAsync(request);

                var jsonResponse = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var list = JsonConvert.DeserializeObject<TicketCount>(jsonResponse);
                    if (list is not null)
                        return list.count;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return "0";
            }

            return "0";
        }

        /// <summary>
        /// Same as GetTicketsSold but counts across the whole event instead of one session.
        /// </summary>
        public async Task<string> GetTicketsSoldForEvent(string eventid)
        {
            string url = mServerHostname + "/count/tickets?filter-ticket_event_id=" + eventid;
            try
            {
                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Get,

                };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await getToken());

                var response = await mClient.SendAsync(request);

                var jsonResponse = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var list = JsonConvert.DeserializeObject<TicketCount>(jsonResponse);
                    if (list is not null)
                        return list.count;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                return "0";
            }

            return "0";
        }

        /// <summary>
        /// Scanned means is_active = 1, the same flag CheckinTicket sets. Failures give "0".
        /// </summary>
        public async Task<string> GetTicketsScanned(string sessionid)
        {
            string url = mServerHostname + "/count/tickets?filters=[" + "{\"property\":\"ticket_event_session_id\", \"value\":\"" + sessionid + "\",\"comparator\":\"=\",\"logical\":\"AND\",\"set\":\"event\"}," + "{\"property\":\"is_active\",\"value\":\"1\",\"comparator\":\"=\",\"logical\":\"AND\",\"set\":\"event\"}" + "]";
            try
            {
                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Get,

                };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await getToken());

                var response = await mClient.SendAsync(request);

                var jsonResponse = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var list = JsonConvert.DeserializeObject<TicketCount>(jsonResponse);
                    if (list is not null)
                        return list.count;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
                return "0";
            }

            return "0";
        }

        /// <summary>
        /// Event-wide scanned count; failures give "0".
        /// </summary>
        public async Task<string> GetTicketsScannedForEvent(string eventid)
        {
            string url = mServerHostname + "/count/tickets?filters=[" + "{\"property\":\"ticket_event_id\", \"value\":\"" + eventid + "\",\"comparator\":\"=\",\"logical\":\"AND\",\"set\":\"event\"}," + "{\"property\":\"is_active\",\"value\":\"1\",\"comparator\":\"=\",\"logical\":\"AND\",\"set\":\"event\"}" + "]";
            try
            {
                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Get,

                };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await getToken());

                var response = await mClient.SendAsync(request);

                var jsonResponse = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var list = JsonConvert.DeserializeObject<TicketCount>(jsonResponse);
                    if (list is not null)
                        return list.count;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
                return "0";
            }

            return "0";
        }

        /// <summary>
        /// True only on 200 OK; any other status or exception gives false.
        /// </summary>
        public async Task<bool> CheckinTicket(string id) 
        {
            string url = mServerHostname + "/tickets/" + id;
            try
            {
                // PATCH built by name, so only is_active is sent and other ticket fields are left
                // as they are.
                HttpMethod method = new HttpMethod("PATCH");

                // Value sent as the string "1", matching the "1" the scanned-count filters compare
                // against.
                var data = "{\"is_active\":\"1\"}";
                var request = new HttpRequestMessage(method, url)
                {
                    Method = method,
                    Content = new StringContent(data, Encoding.UTF8, "application/json"),
                    
                };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await getToken());

                var response = await mClient.SendAsync(request);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }


            return false;

        }
    }
}
