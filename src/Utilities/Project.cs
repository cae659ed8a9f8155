/*
 * Maps the prj-navn and prj-nr JSON keys onto name and number.
 */
using Newtonsoft.Json;

namespace Utilities
{
	public class Project
	{
        [JsonProperty("prj-navn")]
        public string name { get; set; }
        [JsonProperty("prj-nr")]
        public string number { get; set; }
    }
}
