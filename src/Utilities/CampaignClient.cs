/*
 * Looks up a campaign by number with one GET and returns the Svar field of the reply. The
 * constructor builds a URL prefix ending in "para1=", and LookupCampaign appends the number with
 * its spaces removed. Unlike the other clients here, nothing is caught: a network failure, a
 * malformed URI or invalid JSON propagates to the caller. Only an ERROR body or a non-200 status
 * gives "".
 */
using System;
using System.Text;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace Utilities
{
    /// <summary>
    /// Reply holding a single Svar field, which is the text LookupCampaign returns.
    /// </summary>
    public class CampaignDescription
    {
        public string Svar { get; set; }
    }
    public class CampaignClient
    {
        private string mServer = "server.example";
        private string mUserName;
        private string mPassword;
        private string mStore;
        private string mCompany;
        private string mRouterUser = "";
        private string mRouterPassword = "";
        private string mDeviceID = "";
        private bool isLocallyInstalled;
        private System.Net.Http.HttpClient mClient;

        private string mLookupCampaignURL;
        private CheckPoint.SettingService mSettings = new CheckPoint.SettingService();
        public CampaignClient( string CSBase, string user, string password, string store, string company, string routerUser, string routerPassword, bool local)
        {
            // The device GUID is read or created under DeviceGUID, but this client's URL does not
            // include it.
            mDeviceID = mSettings.getSetting("DeviceGUID", "");
            if (mDeviceID == "")
            {
                mDeviceID = System.Guid.NewGuid().ToString();
                mSettings.saveSetting("DeviceGUID", mDeviceID);

            }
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
                // The campaign number is appended to this prefix in LookupCampaign.
                mLookupCampaignURL = serverBase + "/Run/RESTAPI?company=" + mCompany + "&store=" + mStore + "&prog=KAMP-IMP-INIT&para1=";
            }
            else
            {
                mLookupCampaignURL = serverBase + "/restapi/serviceapi.php?company=" + mCompany + "&store=" + mStore + "&prog=KAMP-IMP-INIT&para1="  ;

            }

            mClient = new System.Net.Http.HttpClient();
           
        }
        public async System.Threading.Tasks.Task<String> LookupCampaign( String number)
        {
            // Spaces are dropped from the number: "12 34" becomes "1234". A null number throws
            // here.
            string url = mLookupCampaignURL + number.Replace(" ", "");

            System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage
            {
                RequestUri = new Uri(url),
                Method = System.Net.Http.HttpMethod.Get,
            };

            // Sets the Basic header once on the shared client; it is skipped if either router
            // credential is empty.
            if(mRouterUser !="" && mRouterPassword != "" && mClient.DefaultRequestHeaders.Authorization == null)
            {
                string authHeaderValue = mRouterUser + ":" + mRouterPassword; 
                var plainTextBytes = System.Text.Encoding.ASCII.GetBytes(authHeaderValue);              
                mClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(plainTextBytes));
            }
            System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> responseTask = mClient.SendAsync(request);
            // With no try around it, a failed request throws out of LookupCampaign.
            System.Net.Http.HttpResponseMessage response = await responseTask;
            byte[] dataBuffer = await response.Content.ReadAsByteArrayAsync();
            string responseText = System.Text.Encoding.UTF8.GetString(dataBuffer);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // A body containing {"ERROR": gives "" without parsing.
                if (responseText.Contains("{\"ERROR\":"))
                    return "";
                CampaignDescription description = JsonConvert.DeserializeObject<CampaignDescription>(responseText);
               
                // A missing Svar returns null. A body of "null" makes description null, and the
                // dereference throws to the caller.
                return description.Svar;
            }
            else
            {
                return "";
            }
        }
    }
}
