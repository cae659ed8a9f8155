/*
 * Fetches orderable stock locations with a bearer-token GET. The host, client and token come from
 * DalviliaTokenClient through mServerHostname, mClient and getToken. An empty list is returned on
 * a non-200 status, a null parse result or any exception.
 */
using System;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace Utilities
{
    public class CentralWarehouseClient : DalviliaTokenClient
    {
        public CentralWarehouseClient()
        {
        }
        public async System.Threading.Tasks.Task<System.Collections.Generic.List<Utilities.StockLocation>> GetCentralWarehouses()
        {
            System.Collections.Generic.List<Utilities.StockLocation> warehouses = new System.Collections.Generic.List<StockLocation>();

            // The query asks the server to filter on allow_ordering=1.
            string url = mServerHostname + "/stock_locations?filter-allow_ordering=1";
            try
            {
                System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage
                {
                    RequestUri = new Uri(url),
                    Method = System.Net.Http.HttpMethod.Get,
                };
                // A token is requested on each call, inside the try, so a token failure also ends
                // in the empty list.
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", await getToken());
                System.Net.Http.HttpResponseMessage response = await mClient.SendAsync(request);
                string responseText = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    System.Collections.Generic.List<Utilities.StockLocation> locations = JsonConvert.DeserializeObject<System.Collections.Generic.List<Utilities.StockLocation>>(responseText);
                    // A body of "null" parses to null and falls through to the empty list.
                    if(locations != null)
                        return locations;
                }
            }
            catch (Exception e)
            {
                // Unreachable or unreadable: no warehouses, as the callers' async void handlers have no catch
                Console.WriteLine(e.Message);
            }
            return warehouses;
        }

    }
}
