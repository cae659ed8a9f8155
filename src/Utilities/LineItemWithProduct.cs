/*
 * Pairs a purchase-order line with its DalviliaProduct, using the same eight fields as LineItem
 * plus the product object. getLineItem reduces it back to a plain LineItem.
 */
using CheckPoint;
using Utilities;

namespace Utilities
{
    public class LineItemWithProduct
    {
        public string id { get; set; }
        public string purchase_order_id { get; set; }
        public string product_id { get; set; }
        public string product_variant_id { get; set; }
        public string requested_quantity { get; set; }
        public string received_quantity { get; set; }
        public string unit_id { get; set; }
        public string cost_price { get; set; }

        public DalviliaProduct product { get; set; }

        /// <summary>
        /// Copies each of the eight scalar fields into a new LineItem and leaves out the product,
        /// so the result holds only the line's own values.
        /// </summary>
        public LineItem getLineItem()
        {
            return new LineItem()
            {
                id = this.id,
                product_id = this.product_id,
                product_variant_id = this.product_variant_id,
                purchase_order_id = this.purchase_order_id,
                received_quantity = this.received_quantity,
                requested_quantity = this.requested_quantity,
                unit_id = this.unit_id,
                cost_price = this.cost_price
            };
        }
    }
}
