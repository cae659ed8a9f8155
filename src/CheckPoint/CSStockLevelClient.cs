using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;

namespace CheckPoint
{
    /// <summary>
    /// One store's stock of an item as the SmartStore service sends it.
    /// </summary>
    public class CSStoreStock
    {
        [JsonProperty("Filial-Nr")]
        public string storeNumber { get; set; }
        [JsonProperty("Filial-Navn")]
        public string storeName { get; set; }
        [JsonProperty("Beholdning")]
        public string stock { get; set; }
    }

    /// <summary>
    /// The stock of an item in every store of the company that carries it, from SmartStore.
    /// </summary>
    public class CSStockLevelClient : StockLevelClient
    {
        private string mServer = "server.example";
        private string mStockURL;
        private string mUserName;
        private string mPassword;
        private string mStore;
        private string mCompany;
        private string mRouterUser = "";
        private string mRouterPassword = "";
        private bool isLocallyInstalled;
        private HttpClient mClient;

        public CSStockLevelClient(string CSBase, string user, string password, string store, string company, string routerUser, string routerPassword, bool local)
        {
            mServer = CSBase;
            if (mServer.EndsWith("/"))
                mServer = mServer.Remove(mServer.Length - 1);
            mUserName = user;
            mPassword = password;
            mStore = store;
            mCompany = company;
            mRouterUser = routerUser;
            mRouterPassword = routerPassword;
            isLocallyInstalled = local;

            string serverBase = mServer;
            if (!serverBase.Contains("://"))
            {
                if (isLocallyInstalled)
                    serverBase = "http://" + serverBase;
                else
                    serverBase = "https://" + serverBase;
            }
            if (isLocallyInstalled)
                mStockURL = serverBase + "/Run/RESTAPI?uid=" + mUserName + "&pwd=" + mPassword + "&company=" + mCompany + "&store=" + mStore + "&prog=LAGER-FILIAL&para1=";
            else
                mStockURL = serverBase + "/restapi/serviceapi.php?uid=" + mUserName + "&pwd=" + mPassword + "&company=" + mCompany + "&store=" + mStore + "&prog=LAGER-FILIAL&para1=";

            mClient = new HttpClient();
        }

        /// <summary>
        /// One row per store, its name and stock ("12.000" shown as "12"); an empty list when the
        /// call fails.
        /// </summary>
        public async Task<List<StockLevel>> getStockLevels(string barcode)
        {
            List<StockLevel> levels = new List<StockLevel>();
            if (mRouterUser != "" && mRouterPassword != "" && mClient.DefaultRequestHeaders.Authorization == null)
            {
                var plainTextBytes = Encoding.ASCII.GetBytes(mRouterUser + ":" + mRouterPassword);
                mClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(plainTextBytes));
            }
            try
            {
                var request = new HttpRequestMessage
                {
                    RequestUri = new Uri(mStockURL + HttpUtility.UrlEncode((barcode ?? "").Replace(" ", ""))),
                    Method = HttpMethod.Get,
                };
                HttpResponseMessage response = await mClient.SendAsync(request);
                byte[] dataBuffer = await response.Content.ReadAsByteArrayAsync();
                string responseText = Encoding.UTF8.GetString(dataBuffer);

                if (response.StatusCode != System.Net.HttpStatusCode.OK || responseText.Contains("{\"ERROR\":"))
                    return levels;
                foreach (CSStoreStock storeStock in JsonConvert.DeserializeObject<List<CSStoreStock>>(responseText))
                {
                    levels.Add(new StockLevel { ShopName = storeStock.storeName, CurrentStock = storeStock.stock.Replace(".000", "") });
                }
                return levels;
            }
            catch (Exception)
            {
                return levels;
            }
        }

        /// <summary>
        /// SmartStore items have no variants: the code is looked up as in getStockLevels.
        /// </summary>
        public Task<List<StockLevel>> getVariantStockLevels(string variantId)
        {
            return getStockLevels(variantId);
        }
    }
}
