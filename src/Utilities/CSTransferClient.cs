/*
 * Looks up, with GET calls to the same REST service, the main store for this device and the list
 * of target stores in the company. The constructor builds both URLs once. The main-store URL
 * carries company, store and the device GUID, while the store-list URL carries only company.
 * Neither URL carries user or password. Both methods return "" or an empty list instead of
 * throwing when the body reports ERROR, the status is not 200 or an exception occurs inside the
 * try.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Xml.Linq;

namespace Utilities
{
    /// <summary>
    /// Reply holding a single Svar field; LookupMainStore returns only that value.
    /// </summary>
    public class MasterStoreLookup
    {
        public string Svar { get; set; }
    }

    /// <summary>
    /// One store in the target list; the JsonProperty attributes map the service's hyphenated keys
    /// onto these properties.
    /// </summary>
    public class TargetStore
    { [JsonProperty("Filial-Navn")]
        public string FilialNavn { get; set; }
        [JsonProperty("Filial-Nr")]
        public string FilialNr { get; set; }
    }
    
    public class CSTransferClient
    {


        private string mServer = "server.example";
        private string mMainStoreURL;
        private string mLookupStoresURL;
        private string mUserName;
        private string mPassword;
        private string mStore;
        private string mCompany;
        private string mRouterUser = "";
        private string mRouterPassword = "";
        private string mDeviceID = "";
        private bool isLocallyInstalled;
        private System.Net.Http.HttpClient mClient;
        private CheckPoint.SettingService mSettings=new CheckPoint.SettingService();

        public CSTransferClient(string CSBase, string user, string password, string store, string company, string routerUser, string routerPassword, bool local)
        {
            // The device GUID is kept under DeviceGUID and sent as para1 of the main-store lookup,
            // so the server sees the same id on each run.
            mDeviceID = mSettings.getSetting("DeviceGUID", "");
            if (mDeviceID == "")
            {
                mDeviceID = System.Guid.NewGuid().ToString();
                mSettings.saveSetting("DeviceGUID",mDeviceID);

            }
            mServer = CSBase;
            // Strips one trailing slash so the appended paths do not produce "//".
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
            // A scheme is added only when none is present: http for local installs, https
            // otherwise.
            if (!serverBase.Contains("://"))
            {
                if (isLocallyInstalled)
                    serverBase = "http://" + serverBase;
                else
                    serverBase = "https://" + serverBase;
            }
            if (isLocallyInstalled)
            {
                // Unlike the item client, these URLs are not stripped of spaces.
                mMainStoreURL = serverBase + "/Run/RESTAPI?company=" + mCompany + "&store=" + mStore + "&prog=INT-OVF-INIT&para1=" + mDeviceID;
                mLookupStoresURL = serverBase + "/Run/RESTAPI?company=" + mCompany + "&prog=INT-OVF-FILIAL";
            }
            else
            {
                mMainStoreURL = serverBase + "/restapi/serviceapi.php?company=" + mCompany + "&store=" + mStore + "&prog=INT-OVF-INIT&para1=" + mDeviceID;
                mLookupStoresURL = serverBase + "/restapi/serviceapi.php?company=" + mCompany + "&prog=INT-OVF-FILIAL";

            }
            // A plain client with default settings; the auth header is added on the first request.
            mClient = new System.Net.Http.HttpClient(); 
        }
        public async System.Threading.Tasks.Task<String> LookupMainStore()

        {
            string url = mMainStoreURL;

            System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage
            {
                RequestUri = new Uri(url),
                Method = System.Net.Http.HttpMethod.Get,
            };

            // Sets the Basic header once on the shared client; it is skipped if either router
            // credential is empty.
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
                    // A body containing {"ERROR": yields "" without parsing.
                    if (responseText.Contains("{\"ERROR\":"))
                        return "";
                    MasterStoreLookup store = JsonConvert.DeserializeObject<MasterStoreLookup>(responseText);

                    // A missing Svar returns null. A body of "null" makes store null, and the
                    // resulting exception is caught and returns "".
                    return store.Svar;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Returns the company's stores, or an empty list on an ERROR body, a non-200 status or an
        /// exception.
        /// </summary>
        public async System.Threading.Tasks.Task<List<TargetStore>> LookupTargetStores()
        {
            List<TargetStore> stores = new List<TargetStore>();
          
            string url = mLookupStoresURL;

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
                    if (responseText.Contains("{\"ERROR\":"))
                        return stores;
                    // Replaces the empty list with the parsed one; a body of "null" would make
                    // this return null.
                    stores = JsonConvert.DeserializeObject<List<TargetStore>>(responseText);

                    return stores;
                }
                else
                {
                    return stores;
                }
            }
            catch (Exception)
            {
                return stores;
            }
        }
    }
}
