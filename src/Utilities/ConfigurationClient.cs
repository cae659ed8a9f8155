/*
 * Fetches all configuration entries with a bearer-token GET to /configurations. A non-200 status,
 * a null parse result or any exception, including a token failure, returns an empty list.
 */
using System;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace Utilities
{
    public class ConfigurationClient : DalviliaTokenClient
    {
        public ConfigurationClient()
        {
        }
        public async System.Threading.Tasks.Task<System.Collections.Generic.List<Utilities.Configuration>> GetConfigurations()
        {
            System.Collections.Generic.List<Utilities.Configuration> configurations = new System.Collections.Generic.List<Utilities.Configuration>();

            string url = mServerHostname + "/configurations";
            try
            {
                System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage
                {
                    RequestUri = new Uri(url),
                    Method = System.Net.Http.HttpMethod.Get,
                };
                // The token is requested on each call, inside the try, so a failure here is
                // caught.
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", await getToken());
                System.Net.Http.HttpResponseMessage response = await mClient.SendAsync(request);
                string responseText = await response.Content.ReadAsStringAsync();
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    System.Collections.Generic.List<Utilities.Configuration> result = JsonConvert.DeserializeObject<System.Collections.Generic.List<Utilities.Configuration>>(responseText);
                    // A body of "null" parses to null, so the empty list is returned instead.
                    if(result != null)
                        return result;
                }
            }
            catch (Exception)
            {
                return configurations;
            }
            return configurations;
        }

    }
}
