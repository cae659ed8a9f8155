/*
 * Sends new minimum and maximum values for an item to the order service, using the same two URL
 * layouts as CustomerOrderClient and one GET per update. The constructor builds a MINMAX prefix
 * once, with the user name and password as query values, and UpdateMinMaxValues appends the item,
 * min and max. The result is "OK" for a 200 reply without an error object and "" for any other
 * reply. MinMaxResponse is a one-property reply shape defined next to the client.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Utilities
{
    public class MinMaxResponse
    {
        public string Oppdatert { get; set; }
    }

    public class MinMaxClient
    {
        /// <summary>
        /// The constructor replaces this with the caller's base address, minus one trailing slash.
        /// </summary>
        string mServer = "server.example";
        string mUserName;
        string mPassword;
        string mStore;
        string mCompany;
        string mRouterUser = "";
        string mRouterPassword = "";
        HttpClient mClient;
        bool isLocallyInstalled = false;
        string mUpdateMinMaxURL;

        public MinMaxClient(string CSBase, string user, string password, string store, string company, string routerUser, string routerPassword, bool local)
        {
            mServer = CSBase;
            if (mServer.EndsWith("/"))
            {
                mServer = mServer.Remove(mServer.Length - 1);
            }
            mUserName = user;
            mPassword = password;
            mStore = store;
            mCompany = company;
            mRouterUser = routerUser;
            mRouterPassword = routerPassword;
            isLocallyInstalled = local;

            string serverBase = mServer;

            // A scheme is added only when the address has none: http for local installs and https
            // for others.
            if (!serverBase.Contains("://"))
            {
                if (isLocallyInstalled)
                {
                    serverBase = "http://" + serverBase;
                }
                else
                {
                    serverBase = "https://" + serverBase;
                }
            }

            if (isLocallyInstalled)
            {
                mUpdateMinMaxURL = serverBase + "/Run/RESTAPI?uid=" + mUserName + "&pwd=" + mPassword + "&company=" + mCompany + "&store=" + mStore + "&prog=MINMAX&para1=";
            }
            else
            {
                mUpdateMinMaxURL = serverBase + "/restapi/serviceapi.php?uid=" + mUserName + "&pwd=" + mPassword + "&company=" + mCompany + "&store=" + mStore + "&prog=MINMAX&para1=";
            }
           

            // Every space in the assembled prefix is removed, in every value it contains, so store
            // "S 1" ends up as "S1".
            mUpdateMinMaxURL = mUpdateMinMaxURL.Replace(" ", "");

            var handler = new HttpClientHandler();
            mClient = new HttpClient(handler);
        }

        /// <summary>
        /// Reports a service-side failure as "" instead of throwing. Exceptions from SendAsync
        /// still reach the caller.
        /// </summary>
        public async Task<string>UpdateMinMaxValues(string item, string min, string max)
        {
            // Spaces are removed from the item, while min and max are appended as they are. For
            // example, item "AB 1", min "2" and max "10" add "AB1&para2=2&para3=10".
            var url = mUpdateMinMaxURL + item.Replace(" ","") + "&para2=" + min + "&para3=" + max;

            var request = new HttpRequestMessage()
            {
                RequestUri = new Uri(url),
                Method = HttpMethod.Get,
            };
            
            // The Basic header is put on the client's default headers once, when both router
            // fields are non-empty, and then reused for later updates.
            if (mRouterUser != "" && mRouterPassword != "")
            {
                if (mClient.DefaultRequestHeaders.Authorization == null)
                {
                    string credentials = mRouterUser + ":" + mRouterPassword;
                    byte[] bytes = System.Text.Encoding.ASCII.GetBytes(credentials);
                    mClient.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytes));
                }
            }            

            var response = await mClient.SendAsync(request);
            var responseBodyAsByteArray = await response.Content.ReadAsByteArrayAsync();
            var responseBody = System.Text.Encoding.UTF8.GetString(responseBodyAsByteArray);
            
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // A 200 reply whose body contains {"ERROR": counts as a failure and yields "".
                if (responseBody.Contains("{\"ERROR\":"))
                {
                    return "";
                }
                return "OK";
            }
            return "";
        }
    }
}
