/*
 * Plain data shapes for a token exchange: OAuthRequest holds the fields a caller may send, and
 * OAuthResponse holds the fields read back. The property names are lowercase with underscores, so
 * default Json.NET mapping uses them as JSON keys unchanged.
 */
namespace Utilities
{
    public class OAuthRequest
    {
        public string grant_type { get; set; }

        public string scope { get; set; }

        public string client_id { get; set; }

        public string client_secret { get; set; }

        public string identifier { get; set; }

        public string username { get; set; }

        public string password { get; set; }

        public string master_user_id { get; set; }

        public string login_token { get; set; }

        public string refresh_token { get; set; }

    }

    public class OAuthResponse
    {
        public string token_type { get; set; }

        public string expires_in { get; set; }

        public string access_token { get; set; }

        public string refresh_token { get; set; }
    }


}
