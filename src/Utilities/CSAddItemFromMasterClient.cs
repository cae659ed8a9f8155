/*
 * Calls a remote REST service with GET requests whose query strings carry user, password, company
 * and store. The calls add an item by barcode, update its price, list label formats and order
 * labels. The constructor builds four URL prefixes once, choosing "/Run/RESTAPI" for local
 * installs and "/restapi/serviceapi.php" otherwise, and each method appends its own parameters.
 * Basic authentication built from the router credentials goes onto the shared HttpClient's default
 * headers on the first call that finds none there. Failures are returned rather than thrown: the
 * item methods give an AddItemResponse whose error holds the status name or the exception message,
 * and LookupLabelFormats gives an empty list.
 */
using System;
using System.Text;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace Utilities
{
    /// <summary>
    /// One entry of the label-format list; the JsonProperty attributes map the service's field
    /// names onto these properties.
    /// </summary>
    public class LabelFormat
    { [JsonProperty("Etikett Format")]
        public string format { get; set; }
        [JsonProperty("Beskrivelse")]
        public string description { get; set; }
        [JsonProperty("Type Skriver")]
        public string printer { get; set; }
    }

    /// <summary>
    /// Reply of the format lookup; labels stays null after deserializing if the JSON has no Etikett
    /// field.
    /// </summary>
    public class LabelFormatList
    { [JsonProperty("Butikk")]
        public string shop { get; set; }
        [JsonProperty("Etikett")]
        public System.Collections.Generic.List<LabelFormat> labels {get; set;}
    }

    /// <summary>
    /// Reply of the item, price and label calls; the same methods also build one locally to report
    /// a failure in error.
    /// </summary>
    public class AddItemResponse
    {
        [JsonProperty("ERROR")]
        public string error { get; set;}
        [JsonProperty("MELDING")]
        public string message { get; set; }
    }
    public class CSAddItemFromMasterClient

    {
        /// <summary>
        /// The constructor replaces this value with CSBase.
        /// </summary>
        private string mServer = "server.example";
        private string mItemURL;
        private string mLabelURL;
        private string mFormatsURL;
        private string mPriceURL;
        private string mUserName;
        private string mPassword;
        private string mStore;
        private string mCompany;
        private string mRouterUser = "";
        private string mRouterPassword = "";
        private string mDeviceID = "";
        private bool isLocallyInstalled;
        private System.Net.Http.HttpClient mClient;


        private CheckPoint.SettingService mSettings = new CheckPoint.SettingService();
        public CSAddItemFromMasterClient(string CSBase, string user, string password, string store, string company, string routerUser, string routerPassword, bool local)
        {

            // Reads or creates the device GUID under the DeviceGUID setting, the same key the
            // transfer and campaign clients use.
            mDeviceID = mSettings.getSetting("DeviceGUID", "");
            if (mDeviceID == "")
            {
                mDeviceID = System.Guid.NewGuid().ToString();
                mSettings.saveSetting("DeviceGUID", mDeviceID);

            }
            mServer = CSBase;
            // Strips one trailing slash so the appended paths do not produce "//"; an input ending
            // in "//" keeps one slash.
            if (mServer.EndsWith("/"))
                mServer = mServer.Remove(mServer.Length - 1);
            mUserName = user;
            mPassword = password;
            mStore = store;
            mCompany = company;
            mRouterUser = routerUser;
            mRouterPassword = routerPassword;
            isLocallyInstalled = local;
            String serverBase = mServer;
            if (!serverBase.Contains("://"))
            {
                if (isLocallyInstalled)
                    serverBase = "http://" + serverBase;
                else
                    serverBase = "https://" + serverBase;
            }
            if (isLocallyInstalled)
            {
                // Values are concatenated as they are, without URL encoding; the para values are
                // appended later by each call.
                mItemURL = serverBase + "/Run/RESTAPI?uid=" + mUserName + "&pwd=" + mPassword + "&company=" + mCompany + "&store=" + mStore + "&prog=ITEM-HK&para1=";
                mLabelURL = serverBase + "/Run/RESTAPI?uid=" + mUserName + "&pwd=" + mPassword + "&company=" + mCompany + "&store=" + mStore + "&prog=OPPRETT-ETIKETT&para1=1&para2=";
                mFormatsURL = serverBase + "/Run/RESTAPI?uid=" + mUserName + "&pwd=" + mPassword + "&company=" + mCompany + "&store=" + mStore + "&prog=ETIKETT-FORMAT";
                mPriceURL = serverBase + "/Run/RESTAPI?uid=" + mUserName + "&pwd=" + mPassword + "&company=" + mCompany + "&store=" + mStore + "&prog=OPPDATER-UTPRIS&para1=";

            }
            else
            {
                mItemURL = serverBase + "/restapi/serviceapi.php?uid=" + mUserName + "&pwd=" + mPassword + "&company=" + mCompany + "&store=" + mStore + "&prog=ITEM-HK&para1=";
                mLabelURL = serverBase + "/restapi/serviceapi.php?uid=" + mUserName + "&pwd=" + mPassword + "&company=" + mCompany + "&store=" + mStore + "&prog=OPPRETT-ETIKETT&para1=1&para2=";
                mFormatsURL = serverBase + "/restapi/serviceapi.php?uid=" + mUserName + "&pwd=" + mPassword + "&company=" + mCompany + "&store=" + mStore + "&prog=ETIKETT-FORMAT";
                // The remote price URL fixes para1 to a GUID made once per client, so the barcode
                // lands in para2. The local URL puts the barcode in para1 and has no para2.
                mPriceURL = serverBase + "/restapi/serviceapi.php?uid=" + mUserName + "&pwd=" + mPassword + "&company=" + mCompany + "&store=" + mStore + "&prog=OPPDATER-UTPRIS&para1=" + System.Guid.NewGuid().ToString()+ "&para2=" ;

            }
            // Removes every space from the prefixes, including spaces inside the user, password,
            // company or store values; text appended later is not stripped.
            mItemURL = mItemURL.Replace(" ", "");
            mLabelURL = mLabelURL.Replace(" ", "");
            mFormatsURL = mFormatsURL.Replace(" ", "");
            mPriceURL = mPriceURL.Replace(" ", "");

            System.Net.Http.HttpClientHandler handler = new System.Net.Http.HttpClientHandler();

            mClient = new System.Net.Http.HttpClient(handler);
        }
        /// <summary>
        /// Appends the barcode to the item URL and returns the service's ERROR/MELDING reply, or an
        /// error built from the status or the exception.
        /// </summary>
        public async System.Threading.Tasks.Task<AddItemResponse> AddItem(string barcode)
        {
            string url = mItemURL + barcode;

            // new Uri runs outside the try, so a malformed URL throws to the caller instead of
            // becoming an error response.
            System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage
            {
                RequestUri = new Uri(url),
                Method = System.Net.Http.HttpMethod.Get,
            };

            // The header is set once on the shared client and reused by every later call. If
            // either router credential is empty, no header is sent.
            if (mRouterUser != "" && mRouterPassword != "" && mClient.DefaultRequestHeaders.Authorization == null)
            {
                string authHeaderValue = mRouterUser + ":" + mRouterPassword;
                var plainTextBytes = System.Text.Encoding.ASCII.GetBytes(authHeaderValue);
                mClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(plainTextBytes));
            }
            System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> responseTask = mClient.SendAsync(request);
            try
            {
                System.Net.Http.HttpResponseMessage response = await responseTask;
                byte[] dataBuffer = await response.Content.ReadAsByteArrayAsync();
                string responseText = System.Text.Encoding.UTF8.GetString(dataBuffer);

                // A non-200 status becomes error set to the status name, such as "NotFound". An
                // unparsable 200 body throws here and is caught as an error message.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    AddItemResponse itemresponse = JsonConvert.DeserializeObject<AddItemResponse>(responseText);
                    return itemresponse;
                }
                else
                {
                    return new AddItemResponse() { error = response.StatusCode.ToString() };
                }
            }
            catch (Exception x)
            {
               
                return new AddItemResponse() { error = x.Message };
            }
        }
        public async System.Threading.Tasks.Task<AddItemResponse> UpdateItemPrice(string barcode, string newPrice)
        {
            // Local example: barcode "123" and price "9.90" give "...&para1=123&para3=9.90". The
            // remote prefix already holds para1 and para2=, so "123" becomes para2.
            string url = mPriceURL + barcode + "&para3=" + newPrice;

            System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage
            {
                RequestUri = new Uri(url),
                Method = System.Net.Http.HttpMethod.Get,
            };

            // Sets the Basic header only once per client, as in AddItem.
            if (mRouterUser != "" && mRouterPassword != "" && mClient.DefaultRequestHeaders.Authorization == null)
            {
                string authHeaderValue = mRouterUser + ":" + mRouterPassword;
                var plainTextBytes = System.Text.Encoding.ASCII.GetBytes(authHeaderValue);
                mClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(plainTextBytes));
            }
            System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> responseTask = mClient.SendAsync(request);

            try
            {
                System.Net.Http.HttpResponseMessage response = await responseTask;
                byte[] dataBuffer = await response.Content.ReadAsByteArrayAsync();
                string responseText = System.Text.Encoding.UTF8.GetString(dataBuffer);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {

                    // A bare {"OK"} is not a valid JSON object. It is rewritten only on an exact
                    // match, so that message becomes "OK" and error stays null.
                    if(responseText == "{\"OK\"}")
                    {
                        responseText = "{\"MELDING\" : \"OK\"}";
                    }
                    AddItemResponse itemresponse = JsonConvert.DeserializeObject<AddItemResponse>(responseText);
                    return itemresponse;
                }
                else
                {
                    return new AddItemResponse() { error = response.StatusCode.ToString() };
                }
            }
            catch (Exception x)
            {
                return new AddItemResponse() { error = x.Message };
            }
        }
        /// <summary>
        /// Starts from a list with a non-null, empty labels, so every failure path returns an
        /// object callers can iterate.
        /// </summary>
        public async System.Threading.Tasks.Task<LabelFormatList> LookupLabelFormats()
        {
            LabelFormatList labels = new LabelFormatList();
            labels.labels = new System.Collections.Generic.List<LabelFormat>();
          
            string url = mFormatsURL;

            System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage
            {
                RequestUri = new Uri(url),
                Method = System.Net.Http.HttpMethod.Get,
            };

            if (mRouterUser != "" && mRouterPassword != "" && mClient.DefaultRequestHeaders.Authorization == null)
            {
                string authHeaderValue = mRouterUser + ":" + mRouterPassword;
                var plainTextBytes = System.Text.Encoding.ASCII.GetBytes(authHeaderValue);
                mClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(plainTextBytes));
            }
            System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> responseTask = mClient.SendAsync(request);
            try
            {
                System.Net.Http.HttpResponseMessage response = await responseTask;
                byte[] dataBuffer = await response.Content.ReadAsByteArrayAsync();
                string responseText = System.Text.Encoding.UTF8.GetString(dataBuffer);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // A body containing {"ERROR": (no space after the colon) returns the empty
                    // list without parsing.
                    if (responseText.Contains("{\"ERROR\":"))
                        return labels;
                    // The parsed object replaces the prepared one, so labels is null if the reply
                    // lacks Etikett.
                    labels = JsonConvert.DeserializeObject<LabelFormatList>(responseText);

                    return labels;
                }
                else
                {
                    return labels;
                }
            }
            catch (Exception)
            {
                return labels;
            }
        }

        public async System.Threading.Tasks.Task<AddItemResponse> OrderLabels(string barcode, string format, string numberOfLabels)
        {
            // The prefix already ends in "para1=1&para2=", so para2 appears twice. User "ab",
            // barcode "123", format "F1" and count "2" give
            // "...&para1=1&para2=ab&para2=123&para3=F1&para4=2".
            string url = mLabelURL + mUserName + "&para2=" + barcode + "&para3=" + format + "&para4=" + numberOfLabels;

            System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage
            {
                RequestUri = new Uri(url),
                Method = System.Net.Http.HttpMethod.Get,
            };

            if (mRouterUser != "" && mRouterPassword != "" && mClient.DefaultRequestHeaders.Authorization == null)
            {
                string authHeaderValue = mRouterUser + ":" + mRouterPassword;
                var plainTextBytes = System.Text.Encoding.ASCII.GetBytes(authHeaderValue);
                mClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(plainTextBytes));
            }
            System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> responseTask = mClient.SendAsync(request);
            try
            {
                System.Net.Http.HttpResponseMessage response = await responseTask;
                byte[] dataBuffer = await response.Content.ReadAsByteArrayAsync();
                string responseText = System.Text.Encoding.UTF8.GetString(dataBuffer);

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The same exact-match rewrite of {"OK"} as in UpdateItemPrice, turning it
                    // into message "OK".
                    if (responseText == "{\"OK\"}")
                    {
                        responseText = "{\"MELDING\" : \"OK\"}";
                    }
                    AddItemResponse itemresponse = JsonConvert.DeserializeObject<AddItemResponse>(responseText);
                    return itemresponse;
                }
                else
                {
                    return new AddItemResponse() { error = response.StatusCode.ToString() };
                }
            }
            catch (Exception x)
            {
                return new AddItemResponse() { error = x.Message };
            }
        }
    }
}
