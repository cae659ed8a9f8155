/*
 * Defines the JSON shapes for ticket events, sessions, ticket types, products and tickets, plus a
 * client that reads and checks in tickets through a ticketing API. Each TicketsClient request
 * method appends a path or filter query to the inherited server hostname. It sends the request
 * through the inherited HTTP client with a Bearer token awaited from getToken and deserializes the
 * body only on 200 OK. Failures come back differently per method: event and type lists come back
 * empty, ticket lookups return null or rethrow, counts return "0", and check-in returns false.
 * CheckinTicket sets is_active to "1", the flag the scanned counts filter on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using CheckPoint;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics.Text;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Utilities
{
    /// <summary>
    /// Event row for a selectable list. IsSelected and number_of_sessions raise PropertyChanged so
    /// bound views refresh; the other properties are plain auto-properties and do not notify.
    /// </summary>
    public class ListTicketEvent: INotifyPropertyChanged
    {
        bool isSelected;
        string sessions;
        public event PropertyChangedEventHandler? PropertyChanged;
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // The comparison suppresses the notification when the same value is assigned
                // again, so repeated sets do not cause redundant refreshes.
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional invoke does nothing when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Uses the same compare-then-notify pattern as IsSelected, backed by the sessions field.
        /// The count is held as a string.
        /// </summary>
        public string number_of_sessions { get { return sessions; } set { if (sessions != value) { sessions = value; OnPropertyChanged(nameof(number_of_sessions)); } } }
        public string start_date { get; set; }
        public string end_date { get; set; }
    }
    /// <summary>
    /// Event as the API returns it, with its sessions nested. Dates and allow_rejoin are strings,
    /// and Newtonsoft converts JSON numbers into them during deserialization.
    /// </summary>
    public class TicketEvent
    {
        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }
        public string allow_rejoin { get; set; }
        public List<Session> sessions { get; set; }
    }
    /// <summary>
    /// One session of an event. ticket_event_id links back to the parent TicketEvent, and
    /// Ticket.ticket_event_session_id points at a session's id.
    /// </summary>
    public class Session
    {
        public string id { get; set; }
        public string ticket_event_id { get; set; }
        public string name { get; set; }
        public string sequence_number { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }
        public string is_active { get; set; }
    }
    public class Attribute
    {
        public string accounting_category_id { get; set; }
        public string accounting_category_name { get; set; }
        public string print_receipt { get; set; }
        public string hide_from_web { get; set; }
        public string requires_preparation { get; set; }
        public string block_in_self_checkout { get; set; }
        public string exclude_from_ordering_suggestion { get; set; }
        public string logo_url { get; set; }
    }
    /// <summary>
    /// Product record. Members typed object or List&lt;object&gt; accept whatever JSON value
    /// arrives, null included, without a type mismatch during deserialization.
    /// </summary>
    public class Product
    {
        public string id { get; set; }
        public string name { get; set; }
        public string sku { get; set; }
        public string image { get; set; }
        public string color { get; set; }
        public string subproduct_only { get; set; }
        public string offline_product { get; set; }
        public string active { get; set; }
        public string max_quantity_per_line_item { get; set; }
        public string description { get; set; }
        public string update_time { get; set; }
        public string type_id { get; set; }
        public string source { get; set; }
        public string supplier_id { get; set; }
        public string supplier_reference_id { get; set; }
        public string min_addons_quantity { get; set; }
        public string max_addons_quantity { get; set; }
        public List<ProductData> product_data { get; set; }
        public List<string> product_categories { get; set; }
        public List<object> grant_coupons { get; set; }
        public List<Shop> shops { get; set; }
        public List<ProductVariant> product_variants { get; set; }
        public List<object> shop_groups { get; set; }
        public List<object> addon_products { get; set; }
        public List<object> bundled_products { get; set; }
        public string supplier { get; set; }
        public List<string> product_images { get; set; }
        public List<Attribute> attributes { get; set; }
    }
    /// <summary>
    /// Same shape as Product except shops, which here is a list of strings instead of Shop objects.
    /// TicketType.product uses this form.
    /// </summary>
    public class TicketProduct
    {
        public string id { get; set; }
        public string name { get; set; }
        public string sku { get; set; }
        public string image { get; set; }
        public string color { get; set; }
        public string subproduct_only { get; set; }
        public string offline_product { get; set; }
        public string active { get; set; }
        public string max_quantity_per_line_item { get; set; }
        public string description { get; set; }
        public string update_time { get; set; }
        public string type_id { get; set; }
        public string source { get; set; }
        public string supplier_id { get; set; }
        public string supplier_reference_id { get; set; }
        public string min_addons_quantity { get; set; }
        public string max_addons_quantity { get; set; }
        public List<ProductData> product_data { get; set; }
        public List<string> product_categories { get; set; }
        public List<object> grant_coupons { get; set; }
        public List<string> shops { get; set; }
        public List<ProductVariant> product_variants { get; set; }
        public List<object> shop_groups { get; set; }
        public List<object> addon_products { get; set; }
        public List<object> bundled_products { get; set; }
        public string supplier { get; set; }
        public List<string> product_images { get; set; }
        public List<Attribute> attributes { get; set; }
    }
    /// <summary>
    /// Price row for a product or one of its variants. Prices stay strings, and loosely shaped
    /// fields such as vat_rate_id are typed object.
    /// </summary>
    public class ProductData
    {
        public string id { get; set; }
        public string type_id { get; set; }
        public string retail_price { get; set; }
        public string cost_price { get; set; }
        public string product_id { get; set; }
        public string product_variant_id { get; set; }
        public string price_region_id { get; set; }
        public object vat_rate_id { get; set; }
        public object least_quantity { get; set; }
        public string weekcover { get; set; }
        public object loyalty_points { get; set; }
        public string variable_price { get; set; }
        public object sales_tax_rate_id { get; set; }
        public string unit_id { get; set; }
    }
    public class ProductVariant
    {
        public string id { get; set; }
        public string product_id { get; set; }
        public object variant_id { get; set; }
        public string product_variant_name { get; set; }
        public object sku { get; set; }
        public object supplier_id { get; set; }
        public object supplier_reference_id { get; set; }
        public List<object> entity_attribute_relation { get; set; }
        public List<ProductData> product_data { get; set; }
        public object supplier { get; set; }
    }
    /// <summary>
    /// Ticket as returned by the tickets endpoints, with its session, type and variant nested.
    /// is_active is the field CheckinTicket sets to "1" and the scanned counts filter on.
    /// </summary>
    public class Ticket
    {
        public string id { get; set; }
        public string order_id { get; set; }
        public string order_line_item_id { get; set; }
        public string ticket_event_session_id { get; set; }
        public string ticket_event_id { get; set; }
        public string ticket_type_id { get; set; }
        public string product_id { get; set; }
        public string product_variant_id { get; set; }
        public string is_active { get; set; }
        public string expire_time { get; set; }
        public string email { get; set; }
        public Session session { get; set; }
        public TicketType type { get; set; }
        public ProductVariant product_variant { get; set; }
    }
    public class TicketType: IEquatable<TicketType>
    {
        public string id { get; set; }
        public string product_id { get; set; }
        public string ticket_event_id { get; set; }
        public string name { get; set; }
        public string max_tickets_count { get; set; }
        public string expire_interval { get; set; }
        public TicketProduct product { get; set; }
        /// <summary>
        /// The @ escapes the C# keyword, so the property still maps to the JSON key "event".
        /// </summary>
        public TicketEvent @event { get; set; }
        public string allow_all_sessions { get; set; }

        /// <summary>
        /// Two ticket types are equal when their id strings match, whatever their other fields
        /// hold. List&lt;T&gt;.Contains and IndexOf use this comparison through
        /// EqualityComparer&lt;T&gt;.Default.
        /// </summary>
        public bool Equals(TicketType? other)
        {
            if (this.id == other.id) return true;
            return false;
        }
    }
    /// <summary>
    /// Body of the count endpoints. The count is handed back to callers as the raw string.
    /// </summary>
    public class TicketCount
    {
        public string count { get; set; }
    }
    public class EmailTicket
    {
        public string id { get; set; }
        public string master_user_id { get; set; }
    }

    public class TicketsClient : DalviliaTokenClient
    {
        public TicketsClient(string userName, string subuser, string password, string logintype):
        base(userName, subuser, password, logintype)
        {
        }
        public TicketsClient()
        {}

        /// <summary>
        /// Fetches events that have not ended yet or have no end date. It returns an empty list on
        /// any failure.
        /// </summary>
        public async Task<List<TicketEvent>> GetTicketEvents()
        {
            List<TicketEvent> ticketevents = new List<TicketEvent>();

            // Use Unix timestamp
            var unixTime = DateTime.Now.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            // Math.Floor drops fractional seconds before the cast to int; for example, 1234.9
            // seconds gives 1234.
            int timestamp = (int)Math.Floor(unixTime.TotalSeconds);

            // Two filters in the same set "end_date", joined with OR: end_date at or after now, or
            // end_date IS null. The JSON array is built by hand and sent in the query string.
            string filters = "/ticket_events?filters=["
                + "{\"property\": \"end_date\", \"comparator\": \">=\", \"value\":\"" + timestamp.ToString() + "\",\"logical\":\"OR\",\"set\":\"end_date\"}" + ","
                + "{\"property\": \"end_date\", \"comparator\": \"IS\", \"value\": null,\"logical\":\"OR\",\"set\":\"end_date\"}" + "]"
                ;
            string url = mServerHostname +filters;

            try
            {
                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Get,

                };
                // A token is awaited for this request alone, and an exception from getToken lands
                // in the catch below.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer",await getToken());

                var response = await mClient.SendAsync(request);

                var jsonResponse = await response.Content.ReadAsStringAsync();
                // A non-200 status or a null body falls through to the empty list. Exceptions
                // return the same empty list, so callers cannot tell a failure from having no
                // events.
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

        public async Task<List<TicketType>> GetTicketTypes(string eventID)
        {
            List<TicketType> ticketTypes = new List<TicketType>();
            // Fetches the types for one event through the filter-ticket_event_id query. Failures
            // are handled as in GetTicketEvents.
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
        /// Fetches one ticket by id. It returns null on a non-200 status or a body that
        /// deserializes to null, but rethrows any exception, including token and network errors.
        /// Callers therefore need both a null check and a catch.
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
                    var ticket = JsonConvert.DeserializeObject<Ticket>(jsonResponse);
                    if (ticket is not null)
                        return ticket;
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return null;
        }

        public async Task<List<Ticket>> GetTicketsByEmail(string eventid, string email)
        {
            // Two filters joined with AND: the nested type.ticket_event_id must equal eventid, and
            // email is matched with LIKE. Both values are inserted directly into the JSON text.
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
                // As in GetTicket, a non-200 status leads to null, and exceptions are rethrown
                // below.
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

        public async Task<List<Ticket>> GetTicketsForOrder(string orderid)
        {
            // Fetches the tickets for one order. Unlike the two methods above, exceptions are
            // swallowed here too, so every failure path returns null.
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
        /// Counts all tickets in a session through the count endpoint and returns the service's
        /// string. Any failure returns "0", so an error reads as zero sold. A body without count
        /// returns null, not "0".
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
                    var ticketCount = JsonConvert.DeserializeObject<TicketCount>(jsonResponse);
                    if (ticketCount is not null)
                        return ticketCount.count;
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
        /// Same count for a whole event, filtered on ticket_event_id instead of the session.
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
                    var ticketCount = JsonConvert.DeserializeObject<TicketCount>(jsonResponse);
                    if (ticketCount is not null)
                        return ticketCount.count;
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
        /// Counts only tickets in the session with is_active equal to "1", the value CheckinTicket
        /// writes. Both conditions share set "event" and are joined with AND.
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
                    var ticketCount = JsonConvert.DeserializeObject<TicketCount>(jsonResponse);
                    if (ticketCount is not null)
                        return ticketCount.count;
                }
            }
            catch (Exception e)
            {
                // Logs the full exception, stack trace included, where the sold counts log only
                // the message.
                System.Console.WriteLine(e.ToString());
                return "0";
            }

            return "0";
        }

        /// <summary>
        /// Event-wide version of GetTicketsScanned: the ticket_event_id filter replaces the session
        /// filter, and is_active must still be "1".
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
                    var ticketCount = JsonConvert.DeserializeObject<TicketCount>(jsonResponse);
                    if (ticketCount is not null)
                        return ticketCount.count;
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
        /// Marks a ticket as checked in by sending a PATCH whose body carries only is_active set to
        /// "1". It returns true only on 200. Any other status or any exception returns false, and
        /// no detail about the failure is kept.
        /// </summary>
        public async Task<bool> CheckinTicket(string id) 
        {
            string url = mServerHostname + "/tickets/" + id;
            try
            {
                // The PATCH method is built from its name string and passed to the request
                // constructor together with the URL.
                HttpMethod method = new HttpMethod("PATCH");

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
