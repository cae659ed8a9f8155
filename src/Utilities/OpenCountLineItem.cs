/*
 * One line of an open count. stock, counted and cost_price are strings, and line_index is the only
 * numeric field.
 */
namespace Utilities
{
    public class OpenCountLineItem
    {
        public string id { get; set; }
        public string product_id { get; set; }
        public string product_variant_id { get; set; }
        public string user_id { get; set; }
        public string name { get; set; }
        public string stock { get; set; }
        public string counted { get; set; }
        public int line_index { get; set; }
        public string cost_price { get; set; }

    }
}
