/*
 * Data object for one configuration entry. Every field is a string, and the property names match
 * the JSON keys directly because no JsonProperty attributes are set.
 */
using Newtonsoft.Json;
namespace Utilities
{
	public class Configuration
	{

        public string label { get; set; }
        public string identifier { get; set; }
        public string value { get; set; }
        public string is_internal { get; set; }
        public string is_multi { get; set; }
        public string update_time { get; set; }
        public string default_value { get; set; }
        public string comment { get; set; }
        public string configuration_value_type { get; set; }
        public string id { get; set; }
    }
}
