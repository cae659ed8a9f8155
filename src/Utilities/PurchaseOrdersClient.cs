using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Utilities
{
    /// <summary>
    /// The purchase orders sent to suppliers for the shop's stock location (every location for
    /// all shops), and their receiving.
    /// </summary>
    public class PurchaseOrdersClient : DalviliaTokenClient
    {
        public PurchaseOrdersClient()
        {
        }

        /// <summary>
        /// The sent orders (status 1) with each line's product. Throws with the server's message
        /// when the list cannot be read, so the caller keeps its own copies.
        /// </summary>
        public async Task<List<PurchaseOrderWithProducts>> GetOpenOrders()
        {
            string url = mServerHostname + "/purchase_orders?filter-status=1";
            string stockLocation = mSettings.getSetting("ItemStockLocation", "");
            if (stockLocation != BrimeRia.Resources.Strings.AppResources.DalviliaAllShops)
            {
                url += "&filter-stock_location_id=" + Uri.EscapeDataString(stockLocation);
            }
            var request = new HttpRequestMessage()
            {
                RequestUri = new Uri(url),
                Method = HttpMethod.Get,
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await getToken());
            var response = await mClient.SendAsync(request);
            string responseText = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                throw new Exception(CheckPoint.DalviliaRestClient.errorText(response.StatusCode, responseText));
            }
            List<PurchaseOrderWithProducts> orders = JsonConvert.DeserializeObject<List<PurchaseOrderWithProducts>>(responseText) ?? new List<PurchaseOrderWithProducts>();
            foreach (PurchaseOrderWithProducts order in orders)
            {
                if (order.line_items == null)
                {
                    order.line_items = new List<LineItemWithProduct>();
                }
            }
            return orders;
        }

        /// <summary>
        /// Receives the order with its lines' received quantities: the stock goes up and the order
        /// is no longer open. False when the server refuses it or cannot be reached.
        /// </summary>
        public async Task<bool> ClosePurchaseOrder(PurchaseOrder order)
        {
            try
            {
                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri(mServerHostname + "/purchase_orders/" + Uri.EscapeDataString(order.id) + "/receive"),
                    Method = HttpMethod.Post,
                    Content = new StringContent(JsonConvert.SerializeObject(order), Encoding.UTF8, "application/json")
                };
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await getToken());
                var response = await mClient.SendAsync(request);
                return response.StatusCode == System.Net.HttpStatusCode.OK;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
