/*
 * Fetches the master-user record through the token-based base client. getMasterUser sends a GET to
 * "/master_users" on the base client's host with a Bearer token and returns the first record of
 * the JSON array. Every failure ends as null, whether it comes from getting the token, from
 * transport or from JSON parsing, because the whole body sits inside one try block.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Utilities
{
    class MasteruserClient : DalviliaTokenClient
    {
        public MasteruserClient(string userName, string subUserName, string licensePassword, string dalviliaLoginType) : base(userName, subUserName, licensePassword, dalviliaLoginType)
        {
        }

        public async Task<Masteruser> getMasterUser()
        {
            try
            {
                var url = mServerHostname + "/master_users";
                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Get,
                };
                // The token is set on this request only, not on the shared client's default
                // headers, and getToken is awaited on every call.
                request.Headers.Authorization =
                        new AuthenticationHeaderValue("Bearer", await getToken());
                var response = await mClient.SendAsync(request);
                var responseBody = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var masterUsers = JsonConvert.DeserializeObject<List<Masteruser>>(responseBody);
                    // An empty array or a "null" body gives null, just as a non-200 status does.
                    if (masterUsers == null || masterUsers.Count == 0)
                    {
                        return null;
                    }
                    return masterUsers[0];
                }
                return null;
            }
            catch (Exception e)
            {
                return null;
            }
        }
    }
}
