using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;

namespace CheckPoint
{
    /// <summary>
    /// Items as the SmartStore service lists them: the number of hits and one page of items.
    /// </summary>
    public class CSItemList
    {
        public string Antall { get; set; }
        public List<SmartStoreItem> Varer { get; set; }
    }

    /// <summary>
    /// The SmartStore back office: items, extra info, reason codes and counts through the service
    /// API of the store server.
    /// </summary>
    public class CSRestClient : BOSearchClient
    {
        private string mServer = "server.example";
        private string mServiceURL;
        private string mUserName;
        private string mPassword;
        private string mStore;
        private string mCompany;
        private string mRouterUser = "";
        private string mRouterPassword = "";
        private bool isLocallyInstalled;
        private HttpClient mClient;

        public CSRestClient(string CSBase, string user, string password, string store, string company, string routerUser, string routerPassword, bool local)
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
                mServiceURL = serverBase + "/Run/RESTAPI?uid=" + mUserName + "&pwd=" + mPassword + "&company=" + mCompany + "&store=" + mStore + "&prog=";
            else
                mServiceURL = serverBase + "/restapi/serviceapi.php?uid=" + mUserName + "&pwd=" + mPassword + "&company=" + mCompany + "&store=" + mStore + "&prog=";

            mClient = new HttpClient();
        }

        /// <summary>
        /// Sends one prog (POST when a body is given) and returns the answer's text. A failed call
        /// comes back as an {"ERROR":...} answer with the status or the exception's message.
        /// </summary>
        internal async Task<string> callProg(string progAndParameters, HttpContent body = null)
        {
            if (mRouterUser != "" && mRouterPassword != "" && mClient.DefaultRequestHeaders.Authorization == null)
            {
                var plainTextBytes = Encoding.ASCII.GetBytes(mRouterUser + ":" + mRouterPassword);
                mClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(plainTextBytes));
            }
            try
            {
                var request = new HttpRequestMessage
                {
                    RequestUri = new Uri(mServiceURL + progAndParameters),
                    Method = body == null ? HttpMethod.Get : HttpMethod.Post,
                    Content = body,
                };
                HttpResponseMessage response = await mClient.SendAsync(request);
                byte[] dataBuffer = await response.Content.ReadAsByteArrayAsync();
                string responseText = Encoding.UTF8.GetString(dataBuffer);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    return responseText;
                return JsonConvert.SerializeObject(new CheckPointErrorMessage { ERROR = response.StatusCode.ToString() });
            }
            catch (Exception x)
            {
                return JsonConvert.SerializeObject(new CheckPointErrorMessage { ERROR = x.Message });
            }
        }

        /// <summary>
        /// The error of an {"ERROR":...} answer, else null.
        /// </summary>
        private static CheckPointErrorMessage errorIn(string responseText)
        {
            if (responseText.Contains("{\"ERROR\":"))
                return JsonConvert.DeserializeObject<CheckPointErrorMessage>(responseText);
            return null;
        }

        /// <summary>
        /// A barcode or item number as the service compares it: without spaces, URL-encoded.
        /// </summary>
        internal static string code(string barcode)
        {
            return HttpUtility.UrlEncode((barcode ?? "").Replace(" ", ""));
        }

        /// <summary>
        /// Runs an item prog. On an error answer items is null and errorMessage holds the error.
        /// </summary>
        private async Task<CheckPointSearchResults> searchItems(string progAndParameters)
        {
            CheckPointSearchResults result = new CheckPointSearchResults();
            string responseText = await callProg(progAndParameters);
            result.errorMessage = errorIn(responseText);
            if (result.errorMessage != null)
                return result;
            try
            {
                CSItemList list = JsonConvert.DeserializeObject<CSItemList>(responseText);
                result.items = new List<CheckPointItem>();
                foreach (SmartStoreItem smartStoreItem in list.Varer)
                {
                    CheckPointJsonItem item = new CheckPointJsonItem();
                    item.setFromSmartStoreJSON(smartStoreItem);
                    result.items.Add(new CheckPointItem { item = item });
                }
                int.TryParse(list.Antall, out result.hitCount);
            }
            catch (Exception x)
            {
                result.items = null;
                result.errorMessage = new CheckPointErrorMessage { ERROR = x.Message };
            }
            return result;
        }

        public async Task<CheckPointItem> GetItem(string barcode)
        {
            CheckPointSearchResults result = await SearchForScannedItem(barcode);
            if (result.items != null && result.items.Count > 0)
                return result.items[0];
            return new CheckPointItem { errorMessage = result.errorMessage };
        }

        /// <summary>
        /// Every item in the store that the code is a barcode, item number, ArticleId or
        /// responsId of.
        /// </summary>
        public Task<CheckPointSearchResults> SearchForScannedItem(string barcode)
        {
            return searchItems("VARE-INFO&para1=" + code(barcode));
        }

        /// <summary>
        /// An empty list when the item has none or the call fails.
        /// </summary>
        public async Task<List<ExtraInfo>> GetItemExtraInfo(string barcode)
        {
            string responseText = await callProg("VARE-EKSTRA&para1=" + code(barcode));
            if (errorIn(responseText) != null)
                return new List<ExtraInfo>();
            try
            {
                return JsonConvert.DeserializeObject<List<ExtraInfo>>(responseText) ?? new List<ExtraInfo>();
            }
            catch (Exception)
            {
                return new List<ExtraInfo>();
            }
        }

        /// <summary>
        /// VARE-INFO finds an item by its ArticleId too.
        /// </summary>
        public Task<CheckPointItem> GetItemByID(string itemID)
        {
            return GetItem(itemID);
        }

        public Task<CheckPointSearchResults> SearchForArticles(string querystring, int skip = 0, int noOfItems = 0)
        {
            return searchItems("VARE-SOK&para1=" + HttpUtility.UrlEncode(querystring ?? "") + "&para2=" + skip + "&para3=" + noOfItems);
        }

        /// <summary>
        /// An empty list when the call fails.
        /// </summary>
        public async Task<List<ReasonCode>> GetReasonCodes()
        {
            List<ReasonCode> reasonCodes = new List<ReasonCode>();
            string responseText = await callProg("ARSAK-LISTE");
            if (errorIn(responseText) != null)
                return reasonCodes;
            try
            {
                foreach (CSReasonCode csCode in JsonConvert.DeserializeObject<List<CSReasonCode>>(responseText))
                {
                    ReasonCode reasonCode = new ReasonCode();
                    reasonCode.setFromCS(csCode);
                    reasonCodes.Add(reasonCode);
                }
            }
            catch (Exception)
            {
            }
            return reasonCodes;
        }

        /// <summary>
        /// Posts the count as JSON with its mode; the server's message or error comes back in
        /// message.
        /// </summary>
        public async Task<SendResult> sendCount(Utilities.CountMode mode, Utilities.ItemCount countToSend)
        {
            SendResult sendResult = new SendResult();
            var body = new StringContent(JsonConvert.SerializeObject(countToSend), Encoding.UTF8, "application/json");
            string responseText = await callProg("TELLING-SEND&para1=" + mode.ToString(), body);
            CheckPointErrorMessage error = errorIn(responseText);
            if (error != null)
            {
                sendResult.result = false;
                sendResult.message = error.ERROR;
                return sendResult;
            }
            try
            {
                Dictionary<string, string> receipt = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseText);
                sendResult.message = receipt.TryGetValue("MELDING", out string message) ? message : responseText;
            }
            catch (Exception)
            {
                sendResult.message = responseText;
            }
            return sendResult;
        }

        /// <summary>
        /// Dalvilia stock only: SmartStore items carry their stock, so this gives an empty value.
        /// </summary>
        public Task<DalviliaCurrentStock> GetStockValue(string productID)
        {
            return Task.FromResult(new DalviliaCurrentStock());
        }

        /// <summary>
        /// Dalvilia stock only: SmartStore items have no variants, so this gives an empty value.
        /// </summary>
        public Task<DalviliaCurrentStock> GetVariantStock(string productID)
        {
            return Task.FromResult(new DalviliaCurrentStock());
        }

        /// <summary>
        /// SmartStore hands out no open counts: always an empty list.
        /// </summary>
        public Task<List<Utilities.ItemCount>> getOpenCounts(string stockLocation)
        {
            return Task.FromResult(new List<Utilities.ItemCount>());
        }

        /// <summary>
        /// SmartStore recommends no counts: always an empty list.
        /// </summary>
        public Task<List<Utilities.RecommendedCountItem>> getRecommendedCounts(string stockLocation)
        {
            return Task.FromResult(new List<Utilities.RecommendedCountItem>());
        }

        /// <summary>
        /// The store's items changed since from (local time); with getStock also those whose
        /// stock moved.
        /// </summary>
        public Task<CheckPointSearchResults> SearchForChanges(DateTime from, bool getStock = false)
        {
            return searchItems("ENDRINGER&para1=" + from.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + "&para2=" + (getStock ? "1" : "0"));
        }
    }
}
