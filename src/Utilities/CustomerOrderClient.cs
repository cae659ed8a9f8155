/*
 * Looks up customers, sellers and projects from an order service over HTTP GET and turns the JSON
 * replies into Customer, Seller and Project objects. The constructor does its setup once: it makes
 * sure a device id exists in settings, normalises the base address, picks one of two URL layouts
 * and builds four query-string prefixes. Each lookup appends its argument to a prefix, adds a
 * Basic Authorization header to the shared HttpClient the first time it runs with non-empty router
 * credentials, sends the request and maps the reply. A 200 reply holding an error object gives
 * null, and so does any other status. Transport and JSON errors reach the caller as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;

using CheckPoint;
using System.Net;

namespace Utilities
{
    public class CustomerOrderClient
    {
        /// <summary>
        /// The constructor overwrites this with the caller's base address, minus one trailing
        /// slash.
        /// </summary>
        string mServer = "server.example";
        string mUserName;
        string mPassword;
        string mStore;
        string mCompany;
        string mRouterUser = "";
        string mRouterPassword = "";
        /// <summary>
        /// Device identifier that the constructor reads from settings, or creates and saves there
        /// if the setting is empty.
        /// </summary>
        string mDeviceID = "";

        /// <summary>
        /// One client serves every lookup. Once the Basic credentials are put in its default
        /// headers, they go with every later request from this instance.
        /// </summary>
        HttpClient mClient;
        /// <summary>
        /// Sets both the default scheme (http when true, https otherwise) and which URL layout the
        /// prefixes use.
        /// </summary>
        bool isLocallyInstalled = false;
        /// <summary>
        /// These prefixes are built once in the constructor. Three of them end in "para1=", so a
        /// lookup appends only its value. The sellers prefix takes no value and is sent as it is.
        /// </summary>
        string mLookupCustomersURL;
        string mCustomerSearchURL;
        string mLookupSellersURL;
        string mLookupProjectsURL;
        SettingService mSettings = new SettingService();

        /// <summary>
        /// The order matters here. The device id comes first, then the base address is trimmed and
        /// given a scheme, and only then are the prefixes built from the normalised address.
        /// </summary>
        public CustomerOrderClient(string CSBase, string user,string password, string store, string company, string routerUser, string routerPassword, bool local)
        {
            // When the setting is empty, a new GUID is generated and saved. Later instances then
            // read and reuse that same value.
            mDeviceID = mSettings.getSetting("DeviceGUID", "");
            if (mDeviceID == "")
            {
                mDeviceID = Guid.NewGuid().ToString();
                mSettings.saveSetting("DeviceGUID", mDeviceID);
            }
            mServer = CSBase;
            // Only one trailing slash is removed. "host/" becomes "host", but "host//" becomes
            // "host/", which later gives "host//restapi/...".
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
                mLookupCustomersURL = serverBase + "/Run/RESTAPI?company=" + mCompany + "&store=" + mStore + "&prog=KUNDE-ORDRE-KUN&para1=";
                mCustomerSearchURL = serverBase + "/Run/RESTAPI?company=" + mCompany + "&store=" + mStore + "&prog=KUNDE-ORDRE-KUN-LISTE&para1=";
                mLookupSellersURL = serverBase + "/Run/RESTAPI?company=" + mCompany + "&store=" + mStore + "&prog=KUNDE-ORDRE-SEL-LISTE";
                mLookupProjectsURL = serverBase + "/Run/RESTAPI?company=" + mCompany + "&store=" + mStore + "&prog=KUNDE-ORDRE-PRJ-LISTE&para1=";
            }
            else
            {
                mLookupCustomersURL = serverBase + "/restapi/serviceapi.php?company=" + mCompany + "&store=" + mStore + "&prog=KUNDE-ORDRE-KUN&para1=";
                mCustomerSearchURL = serverBase + "/restapi/serviceapi.php?company=" + mCompany + "&store=" + mStore + "&prog=KUNDE-ORDRE-KUN-LISTE&para1=";
                mLookupSellersURL = serverBase + "/restapi/serviceapi.php?company=" + mCompany + "&store=" + mStore + "&prog=KUNDE-ORDRE-SEL-LISTE";
                mLookupProjectsURL = serverBase + "/restapi/serviceapi.php?company=" + mCompany + "&store=" + mStore + "&prog=KUNDE-ORDRE-PRJ-LISTE&para1=";
            }

            mClient = new HttpClient();
        }

        /// <summary>
        /// Fetches one customer for the given value. It returns null when the service answers with
        /// a non-200 status or with a body that holds an error object.
        /// </summary>
        public async Task<Customer> LookupCustomer(string customer)
        {
            // UrlEncode makes the value query-safe, so for example "Ann Lee" is sent as "Ann+Lee".
            var url = mLookupCustomersURL + HttpUtility.UrlEncode(customer);

            var request = new HttpRequestMessage()
            {
                RequestUri = new Uri(url),
                Method = HttpMethod.Get,
            };

            // The header is built only when both router fields are non-empty. It is built once per
            // client, because it lives in the default headers and the null check skips rebuilding
            // it. The credentials are joined as "user:password", converted to ASCII bytes and
            // Base64-encoded, as HTTP Basic authentication expects.
            if (mRouterUser != "" && mRouterPassword != "")
            {
                if (mClient.DefaultRequestHeaders.Authorization == null)
                {
                    string credentials = mRouterUser + ":" + mRouterPassword;
                    byte[] bytes = Encoding.ASCII.GetBytes(credentials);
                    mClient.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytes));
                }
            }

            var response = await mClient.SendAsync(request);
            // The raw bytes are decoded as UTF-8 no matter what charset the response declares.
            var responseBodyAsByteArray = await response.Content.ReadAsByteArrayAsync();

            var responseBody = Encoding.UTF8.GetString(responseBodyAsByteArray);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // The service can report a failure inside a 200 reply. Any body that contains the
                // text {"ERROR": anywhere counts as a failed lookup and yields null.
                if (responseBody.Contains("{\"ERROR\":"))
                {
                    return null;
                }
                // If the body is not valid JSON for a Customer, JsonConvert throws, and the
                // exception is not caught here.
                var c = JsonConvert.DeserializeObject<Customer>(responseBody);

                return c;
            }
            return null;
        }

        /// <summary>
        /// Uses the same request and reply handling as LookupCustomer, but reads a JSON array. A
        /// 200 reply of "[]" gives an empty list, while failures give null, so callers must check
        /// for both.
        /// </summary>
        public async Task<List<Customer>> SearchForCustomers(string namePart)
        {
            var url = mCustomerSearchURL + HttpUtility.UrlEncode(namePart);

            var request = new HttpRequestMessage()
            {
                RequestUri = new Uri(url),
                Method = HttpMethod.Get,
            };

            if (mRouterUser != "" && mRouterPassword != "")
            {
                if (mClient.DefaultRequestHeaders.Authorization == null)
                {
                    string credentials = mRouterUser + ":" + mRouterPassword;
                    byte[] bytes = Encoding.ASCII.GetBytes(credentials);
                    mClient.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytes));
                }
            }

            var response = await mClient.SendAsync(request);
            var responseBodyAsByteArray = await response.Content.ReadAsByteArrayAsync();

            var responseBody = Encoding.UTF8.GetString(responseBodyAsByteArray);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                if (responseBody.Contains("{\"ERROR\":"))
                {
                    return null;
                }
                var c = JsonConvert.DeserializeObject<List<Customer>>(responseBody);

                return c;
            }
            return null;
        }


        /// <summary>
        /// Takes no argument, because the sellers prefix is already a complete URL. The reply is
        /// read as an array of sellers.
        /// </summary>
        public async Task<List<Seller>> LookupSellers()
        {
            var url = mLookupSellersURL;

            var request = new HttpRequestMessage()
            {
                RequestUri = new Uri(url),
                Method = HttpMethod.Get,
            };

            if (mRouterUser != "" && mRouterPassword != "")
            {
                if (mClient.DefaultRequestHeaders.Authorization == null)
                {
                    string credentials = mRouterUser + ":" + mRouterPassword;
                    byte[] bytes = Encoding.ASCII.GetBytes(credentials);
                    mClient.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytes));
                }
            }

            var response = await mClient.SendAsync(request);
            var responseBodyAsByteArray = await response.Content.ReadAsByteArrayAsync();

            var responseBody = Encoding.UTF8.GetString(responseBodyAsByteArray);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                if (responseBody.Contains("{\"ERROR\":"))
                {
                    return null;
                }
                var c = JsonConvert.DeserializeObject<List<Seller>>(responseBody);

                return c;
            }
            return null;
        }

        /// <summary>
        /// Returns the projects for a customer. The customer value is added after the projects
        /// prefix, and the header, status and error-object rules are the same as in the other
        /// lookups.
        /// </summary>
        public async Task<List<Project>> LookupProjects(string customer)
        {
            var url = mLookupProjectsURL + customer;

            var request = new HttpRequestMessage()
            {
                RequestUri = new Uri(url),
                Method = HttpMethod.Get,
            };

            if (mRouterUser != "" && mRouterPassword != "")
            {
                if (mClient.DefaultRequestHeaders.Authorization == null)
                {
                    string credentials = mRouterUser + ":" + mRouterPassword;
                    byte[] bytes = Encoding.ASCII.GetBytes(credentials);
                    mClient.DefaultRequestHeaders.Authorization =
                        new AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytes));
                }
            }

            var response = await mClient.SendAsync(request);
            var responseBodyAsByteArray = await response.Content.ReadAsByteArrayAsync();

            var responseBody = Encoding.UTF8.GetString(responseBodyAsByteArray);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                if (responseBody.Contains("{\"ERROR\":"))
                {
                    return null;
                }
                var c = JsonConvert.DeserializeObject<List<Project>>(responseBody);

                return c;
            }
            return null;
        }
    }
}
