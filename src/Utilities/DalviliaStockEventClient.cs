/*
 * Queries a stock event endpoint for one product or product variant at one stock location. It
 * either returns every matching event or only the timestamp of the latest count event. The
 * constructor reads an EntityTypes setting to decide which type id counts as a count event, and
 * the two date lookups add that id as a filter. Each method builds a filter query string, attaches
 * a bearer token from getToken, sends the request through the shared mClient, and deserializes the
 * body into StringStockEvent records. A non-OK status gives an empty list or null rather than an
 * exception, while transport, parse and token errors are rethrown.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Newtonsoft.Json;


namespace Utilities
{
    public class DalviliaStockEventClient : DalviliaTokenClient
    {
        /// <summary>
        /// Maps type names to type ids and is filled from the EntityTypes setting; it stays null
        /// when the setting is empty or deserializes to null.
        /// </summary>
        Dictionary<string, string> mTypes;
        public string storeNumber = "";
        /// <summary>
        /// The type id placed in the type_id filter of both count-date lookups; only the
        /// constructor changes it.
        /// </summary>
        string mCountEventType = "102";
        public DalviliaStockEventClient()
        {
            // The setting must hold a JSON object with string keys and string values; any other
            // shape makes DeserializeObject throw out of the constructor.
            string types = mSettings.getSetting("EntityTypes", "");
            if (types != "")
            {
                mTypes = JsonConvert.DeserializeObject<Dictionary<string, string>>(types);

                if (mTypes != null)
                {
                    // A dictionary that lacks this key keeps the default type id.
                    mCountEventType = mTypes.GetValueOrDefault("StockEvent.StockEvent.CountStockEvent", mCountEventType);
                }
            }
        }

        public async Task<List<StockEvent>> GetProductStockEvents(string stockLocation,string productID)
        {
            List<StockEvent> events = new List<StockEvent>();
            // Two filters, product id and stock location, are sent as a JSON array. The with
            // parameter asks for stock_event_lines to be embedded, so toStockEvent has lines to
            // convert.
            string url = mServerHostname + "/stock_events?filters=[" +
                "{\"property\":\"stock_event_lines.product_id\",\"value\":\"" + productID + "\"}" + "," +
                "{\"property\":\"stock_location_id\", \"value\":\"" + stockLocation + "\"}" + "]&with=" + "[\"stock_event_lines\"]"
                ;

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
                // Any status other than 200 leaves the list empty; the body is still read but is
                // ignored.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // A body of JSON null gives a null list, which is handled the same as no
                    // events.
                    var list = JsonConvert.DeserializeObject<List<StringStockEvent>>(jsonResponse);
                    if (list is not null)
                    {
                        foreach (StringStockEvent ev in list)
                        {
                            // Converts each event to integer quantities; toStockEvent needs
                            // stock_event_lines to be present in the response.
                            events.Add(ev.toStockEvent());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return events;
        }

        public async Task<string> GetLastCountDate(string stockLocation, string productID)
        {
            // DateTime.MinValue.Ticks is 0, so only timestamps above 0 can be picked; if none
            // qualify, the method returns null.
            long lastTick = DateTime.MinValue.Ticks;
            string lastCountedDate = null;
            // Uses the same filters as GetProductStockEvents plus type_id, so only count events
            // come back.
            string url = mServerHostname + "/stock_events?filters=[" +
                "{\"property\":\"stock_event_lines.product_id\",\"value\":\"" + productID + "\"}" + "," +
                "{\"property\":\"stock_location_id\", \"value\":\"" + stockLocation + "\"}" + "," +
                "{\"property\":\"type_id\",\"value\":\"" + mCountEventType + "\"}" + "]&with=" + "[\"stock_event_lines\"]"
                ;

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
                    var list = JsonConvert.DeserializeObject<List<StringStockEvent>>(jsonResponse);
                    if (list is not null)
                    {
                        foreach (StringStockEvent ev in list)
                        {
                            // Timestamps are compared as integers, not as text, so "1700000000"
                            // beats "999999999" even though it sorts first as a string. long.Parse
                            // throws on a null or non-numeric timestamp, and that exception leaves
                            // through the catch below.
                            long lineTimest = long.Parse(ev.timestamp);
                            if (lineTimest > lastTick)
                            {
                                lastTick = lineTimest;
                                // Returns the raw string of the largest value, not a converted
                                // date.
                                lastCountedDate = ev.timestamp;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return lastCountedDate;
        }


        public async Task<string> GetLastVariantCountDate(string stockLocation, string productID, string productVariantID)
        {
            // As in GetLastCountDate, 0 is the floor, and null means no count event had a positive
            // timestamp.
            long lastTick = DateTime.MinValue.Ticks;
            string lastCountedDate = null;
            // Adds the variant id filter to the product, location and count-type filters.
            string url = mServerHostname + "/stock_events?filters=[" +
                "{\"property\":\"stock_event_lines.product_id\",\"value\":\"" + productID + "\"}" + "," +
                "{\"property\":\"stock_event_lines.product_variant_id\",\"value\":\"" + productVariantID + "\"}" + "," +
                "{\"property\":\"stock_location_id\", \"value\":\"" + stockLocation + "\"}" + "," +
                "{\"property\":\"type_id\",\"value\":\"" + mCountEventType + "\"}" + "]&with=" + "[\"stock_event_lines\"]"
                ;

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
                    var list = JsonConvert.DeserializeObject<List<StringStockEvent>>(jsonResponse);
                    if (list is not null)
                    {
                        foreach (StringStockEvent ev in list)
                        {
                            long lineTimest = long.Parse(ev.timestamp);
                            if (lineTimest > lastTick)
                            {
                                lastTick = lineTimest;
                                lastCountedDate = ev.timestamp;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return lastCountedDate;
        }

        public async Task<List<StockEvent>> GetVariantStockEvents(string stockLocation, string productID, string productVariantID)
        {
            List<StockEvent> events = new List<StockEvent>();
            // Filters on product, variant and location with no type filter, so every event type is
            // returned.
            string url = mServerHostname + "/stock_events?filters=[" +
                 "{\"property\":\"stock_event_lines.product_id\",\"value\":\"" + productID + "\"}" + "," +
                 "{\"property\":\"stock_event_lines.product_variant_id\",\"value\":\"" + productVariantID + "\"}" + "," +
                "{\"property\":\"stock_location_id\", \"value\":\"" + stockLocation + "\"}" + "]&with=" + "[\"stock_event_lines\"]"
                ;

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
                    var list = JsonConvert.DeserializeObject<List<StringStockEvent>>(jsonResponse);
                    if (list is not null)
                    {
                        foreach (StringStockEvent ev in list)
                        {
                            events.Add(ev.toStockEvent());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }

            return events;
        }
    }
}
