/*
 * Maps the sel-navn and sel-nr JSON keys onto name and number strings.
 */
using Newtonsoft.Json;

namespace Utilities
{
    public class Seller
	{
        [JsonProperty("sel-navn")]
        public string name { get; set; }
        [JsonProperty("sel-nr")]
        public string number { get; set; }
    }
}
