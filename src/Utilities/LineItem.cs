/*
 * Carries one purchase-order line, with snake_case property names that match JSON keys.
 * Quantities, unit and cost price are all kept as strings.
 */
namespace Utilities
{
    public class LineItem
    {
        public string id { get; set; }
        public string purchase_order_id { get; set; }
        public string product_id { get; set; }
        public string product_variant_id { get; set; }
        public string requested_quantity { get; set; }
        public string received_quantity { get; set; }
        public string unit_id { get; set; }
        public string cost_price { get; set; }
    }
}
