/*
 * Maps customer JSON with kun-prefixed keys onto properties. Every value is a string, including
 * projectrequired, which holds kun-prosjekt.
 */
using Newtonsoft.Json;

namespace Utilities
{
    public class Customer
    {
        [JsonProperty("kun-navn")]
        public string name { get; set; }
        [JsonProperty("kun-adr1")]
        public string addr1 { get; set; }
        [JsonProperty("kun-adr2")]
        public string addr2 { get; set; }
        [JsonProperty("kun-post")]
        public string post { get; set; }
        [JsonProperty("kun-nr")]
        public string number { get; set; }
        [JsonProperty("kun-prosjekt")]
        public string projectrequired { get; set; }
    }
}
