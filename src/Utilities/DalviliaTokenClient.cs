/*
 * Gets OAuth bearer tokens from the server's /auth/token endpoint, keeps them in the settings
 * store and attaches them to authenticated GET requests. Both constructors choose the production
 * or test host, and the test path also swaps in the test client secret. They trim one trailing
 * slash and give one HttpClient the User-Agent and API version headers that every request then
 * carries. getToken returns the stored access token while its saved expiry lies in the future,
 * tries refreshToken once it has passed, and falls back to a password login in getAccessToken only
 * when no expiry is stored at all. The two token calls write the access token, the refresh token
 * and both expiry tick counts to settings, which is the state later calls read.
 */
using CheckPoint;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Utilities
{
    public class DalviliaTokenClient
    {

        protected string mUserName;
        protected string mSubUserName;
        protected string mPassword;
        /// <summary>
        /// Compared against the exact string "Masteruser" in getAccessToken to decide which
        /// credentials go into the password grant.
        /// </summary>
        protected string mLoginType;
        protected HttpClient mClient;
        /// <summary>
        /// Overwritten by both constructors, so this value is used only until one of them has run.
        /// </summary>
        protected string mServerHostname = "https://pos.example";

        protected SettingService mSettings = new SettingService();
        protected string mClientId = "YOUR_CLIENT_ID";
        protected string mClientSecret = "YOUR_CLIENT_SECRET";
        /// <summary>
        /// Replaces mClientSecret in both constructors when useTestServerAPI is "true", so
        /// test-host token requests use this secret.
        /// </summary>
        protected string mClientSecretTest = "YOUR_TEST_CLIENT_SECRET";
        protected string mScope = "api webservices";


        /// <summary>
        /// Takes the credentials from the caller, while the parameterless constructor reads the
        /// same four values from settings.
        /// </summary>
        public DalviliaTokenClient(string userName, string subUserName, string licensePassword, string dalviliaLoginType)
        {
            mServerHostname = mSettings.getSetting("ItemServerAddress", "https://pos.example");
            // Only the exact string "true" selects the test host; any other value, such as "True",
            // keeps the production address.
            if (mSettings.getSetting("useTestServerAPI", "false") == "true")
            {
                mServerHostname = mSettings.getSetting("TestServerAddress", "https://pos-test.example");
                mClientSecret = mClientSecretTest;
            }
            if (mServerHostname.EndsWith("/"))
            {
                mServerHostname = mServerHostname.Remove(mServerHostname.Length - 1);
            }

            mClient = new HttpClient();
            mUserName = userName;
            mSubUserName = subUserName;
            mPassword = licensePassword;
            mLoginType = dalviliaLoginType;

            // Adding versions to user-agent for dalvilia to see what versions are working.
            string appVersionString = VersionTracking.CurrentVersion + " (" + VersionTracking.CurrentBuild + ")";
            // Default headers are sent with every request from this client, the token requests
            // included.
            mClient.DefaultRequestHeaders.Add("User-Agent", "LORVOTIX_Android/" + appVersionString);

            // Force dalvilia to use version 3 of the API
            mClient.DefaultRequestHeaders.Add("Wm-Api-Version", "3");

        }

        /// <summary>
        /// Unset credentials come back as empty strings, and the login type falls back to
        /// "Masteruser".
        /// </summary>
        public DalviliaTokenClient()
        {
            mServerHostname = mSettings.getSetting("ItemServerAddress", "https://pos.example");
            if (mSettings.getSetting("useTestServerAPI", "false") == "true")
            {
                mServerHostname = mSettings.getSetting("TestServerAddress", "https://pos-test.example");
                mClientSecret = mClientSecretTest;
            }
            if (mServerHostname.EndsWith("/"))
            {
                mServerHostname = mServerHostname.Remove(mServerHostname.Length - 1);
            }

            mClient = new HttpClient();
            mUserName = mSettings.getSetting("ItemUserName", "");
            mSubUserName = mSettings.getSetting("SubUserName", "");
            mPassword = mSettings.getSetting("ItemPassword", "");
            mLoginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");
            // Adding versions to user-agent for dalvilia to see what versions are working.
            string appVersionString = VersionTracking.CurrentVersion + " (" + VersionTracking.CurrentBuild + ")";
            mClient.DefaultRequestHeaders.Add("User-Agent", "LORVOTIX_Android/" + appVersionString);

            // Force dalvilia to use version 3 of the API
            mClient.DefaultRequestHeaders.Add("Wm-Api-Version", "3");

        }

        /// <summary>
        /// Performs a password-grant login and, on success, stores the new token pair and their
        /// expiry times before returning the access token; it returns null on a non-200 response or
        /// a null body.
        /// </summary>
        async Task<string> getAccessToken()
        {
            var request = new OAuthRequest();
            var oAuthResponse = new OAuthResponse();
            request.grant_type = "password";
            request.client_id = mClientId;
            request.client_secret = mClientSecret;
            // Any other login type sends the sub user name as username and puts the master user
            // name in identifier, with the same password.
            if(mLoginType == "Masteruser")
            {
                request.username = mUserName;
                request.password = mPassword;
            } else
            {
                request.username = mSubUserName;
                request.password = mPassword; 
                request.identifier = mUserName;
            }

            try
            {
                string url = mServerHostname + "/auth/token";
                var contentString = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");

                var httpRequest = new HttpRequestMessage
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Post,
                    Content = contentString
                };

                HttpResponseMessage response = await mClient.SendAsync(httpRequest);
                string responseString;

                // Only 200 counts as success; other statuses return null and leave the stored
                // tokens untouched.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // We got an Access Token!
                    responseString = await response.Content.ReadAsStringAsync();
                    oAuthResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<OAuthResponse>(responseString);
                    if (oAuthResponse != null)
                    {
                        mSettings.saveSetting("AccessToken", oAuthResponse.access_token);
                        mSettings.saveSetting("RefreshToken", oAuthResponse.refresh_token);
                        int tokenExpiration = 3600;
                        // TryParse writes 0 to its out value when parsing fails, so the 3600
                        // default is lost: a missing or non-numeric expires_in makes the token
                        // count as already expired. With "3600" the limit is now plus 3600 ×
                        // 10,000,000 ticks, one hour.
                        Int32.TryParse(oAuthResponse.expires_in, out tokenExpiration);

                        // Local DateTime.Now ticks are stored because getToken compares against
                        // the same clock.
                        long access_time_limit_ticks = DateTime.Now.Ticks + tokenExpiration * TimeSpan.TicksPerSecond;
                        mSettings.saveSetting("AccessTokenExpirationTime", access_time_limit_ticks.ToString());
                        // Refresh tokens are set to expire after 1 year. Should be renewed regularly
                        long refresh_time_limit_ticks = DateTime.Now.AddYears(1).Ticks;
                        mSettings.saveSetting("RefreshTokenExpirationTime", refresh_time_limit_ticks.ToString());
                        return oAuthResponse.access_token;
                    }
                    return null;
                }
                return null;
            }
            catch (Exception exp)
            {
                // Callers receive a plain Exception that carries only the original message.
                throw new Exception(exp.Message);
            }
        }


        /// <summary>
        /// Decides between reusing, refreshing or freshly requesting a token, using the expiry
        /// ticks saved in settings.
        /// </summary>
        protected async Task<string> getToken()
        {

            string access_token = mSettings.getSetting("AccessToken", "");

            // The null default separates "never logged in" (no expiry stored) from a stored
            // expiry, which sends the code down the refresh path instead.
            string? accessTokenExpiration = mSettings.getSetting("AccessTokenExpirationTime", null);
            if (accessTokenExpiration != null)
            {
                // Check if access token has expired
                Int64 access_limit = DateTime.Now.Ticks;
                // An unparsable value makes TryParse set access_limit to 0, so the token is
                // treated as expired.
                Int64.TryParse(accessTokenExpiration, out access_limit);
                if (access_limit > DateTime.Now.Ticks)
                {
                    // Current token is still valid
                    return access_token;
                }
                // Current token is expired. Do refresh token
                access_token = await refreshToken();
                // refreshToken returns null on any failure, including a missing refresh expiry, a
                // non-200 reply or an exception.
                if (access_token != null)
                {
                    return access_token;
                }
                // Removing the expiry key makes the next getToken call skip the refresh branch and
                // do a full password login through getAccessToken.
                mSettings.removeSetting("AccessToken");
                mSettings.removeSetting("AccessTokenExpirationTime");

                throw new Exception("Token has expired. You need to log in to Galdatra Go POS again");

            }


            // Reached only when no expiry has been stored; the result may be null if the login was
            // refused.
            access_token = await getAccessToken();
            return access_token;
        }

        /// <summary>
        /// Exchanges the stored refresh token for a new pair, saving them as getAccessToken does;
        /// returns null when no refresh expiry is stored or the exchange fails.
        /// </summary>
        async Task<string> refreshToken()
        {
            string? refreshTokenExpiration = mSettings.getSetting("RefreshTokenExpirationTime", null);
            if (refreshTokenExpiration != null)
            {
                Int64 refresh_limit = 0;
                Int64.TryParse(refreshTokenExpiration, out refresh_limit);

                long now = DateTime.Now.Ticks;

                // An empty string is sent when no refresh token has been saved.
                string refresh_token = mSettings.getSetting("RefreshToken", "");

                var request = new OAuthRequest();
                var oAuthResponse = new OAuthResponse();
                request.grant_type = "refresh_token";
                request.client_id = mClientId;
                request.client_secret = mClientSecret;
                request.refresh_token = refresh_token;

                try
                {
                    string url = mServerHostname + "/auth/token";
                    var contentString = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");

                    var httpRequest = new HttpRequestMessage
                    {
                        RequestUri = new Uri(url),
                        Method = HttpMethod.Post,
                        Content = contentString
                    };

                    HttpResponseMessage response = await mClient.SendAsync(httpRequest);

                    string responseString;

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // We got an Access Token!
                        responseString = await response.Content.ReadAsStringAsync();
                        oAuthResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<OAuthResponse>(responseString);
                        // A 200 reply whose body deserializes to null clears all four stored token
                        // keys, as a refused refresh does.
                        if (oAuthResponse != null)
                        {
                            mSettings.saveSetting("AccessToken", oAuthResponse.access_token);
                            mSettings.saveSetting("RefreshToken", oAuthResponse.refresh_token);
                            int tokenExpiration = 3600;
                            Int32.TryParse(oAuthResponse.expires_in, out tokenExpiration);

                            long access_time_limit_ticks = DateTime.Now.Ticks + tokenExpiration * TimeSpan.TicksPerSecond;
                            mSettings.saveSetting("AccessTokenExpirationTime", access_time_limit_ticks.ToString());
                            // Refresh tokens are set to expire after 1 year. Should be renewed regularly
                            long refresh_time_limit_ticks = DateTime.Now.AddYears(1).Ticks;
                            mSettings.saveSetting("RefreshTokenExpirationTime", refresh_time_limit_ticks.ToString());
                            return oAuthResponse.access_token;
                        }
                        else
                        {
                            mSettings.removeSetting("AccessToken");
                            mSettings.removeSetting("RefreshToken");
                            mSettings.removeSetting("AccessTokenExpirationTime");
                            mSettings.removeSetting("RefreshTokenExpirationTime");
                        }
                        return null;
                    }
                    // After a refused refresh every token key is removed, so the next getToken
                    // call finds no expiry and performs a password login.
                    mSettings.removeSetting("AccessToken");
                    mSettings.removeSetting("RefreshToken");
                    mSettings.removeSetting("AccessTokenExpirationTime");
                    mSettings.removeSetting("RefreshTokenExpirationTime");
                    return null;
                }
                catch (Exception exp)
                {
                    // Network or parsing errors return null without clearing anything, and
                    // getToken then removes only the access token and its expiry before throwing.
                    return null;
                }


            }
            return null;
        }


        /// <summary>
        /// A GET of a list with the Bearer token; throws with the server's message when it is
        /// refused.
        /// </summary>
        protected async Task<List<T>> getList<T>(string path)
        {
            // The path must start with "/", because the host has had its trailing slash removed.
            var request = new HttpRequestMessage
            {
                RequestUri = new Uri(mServerHostname + path),
                Method = HttpMethod.Get
            };
            // The token is looked up for each request, so this call may trigger a refresh or a
            // login first.
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", await getToken());
            var response = await mClient.SendAsync(request);
            // The body is read before the status check so that it can be passed into the error
            // text.
            string text = await response.Content.ReadAsStringAsync();
            if (response.StatusCode != HttpStatusCode.OK)
            {
                throw new Exception(DalviliaRestClient.errorText(response.StatusCode, text));
            }
            // A body that deserializes to null, for example the literal null, yields an empty list
            // instead.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<T>>(text) ?? new List<T>();
        }
    }

}
