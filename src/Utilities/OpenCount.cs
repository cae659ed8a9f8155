/*
 * Stock-count shapes for JSON exchange. OpenCount mirrors a full count record with its line items,
 * and OpenCountToSend carries only the id and the line items.
 */
using System.Collections.Generic;

namespace Utilities
{
    public class OpenCountToSend
    {
        public string id { get; set; }
        public List<OpenCountLineItem> line_items { get; set; }
    }

    public class OpenCount
    {
        public string id { get; set; }
        public string shop_id { get; set; }
        public string stock_location_id { get; set; }
        public string type_id { get; set; }
        public string status { get; set; }
        public string currency { get; set; }
        /// <summary>
        /// Typed as object so any JSON value fits. Newtonsoft gives a primitive for scalars and a
        /// JToken for objects or arrays.
        /// </summary>
        public object value_of_adjusted_stock { get; set; }
        public object value_of_previous_stock { get; set; }
        public string timestamp { get; set; }
        public string is_blind_count { get; set; }
        public List<OpenCountLineItem> line_items { get; set; }
    }
}
