/*
 * A product or variant suggested for counting, with names, image, quantity and last count time as
 * strings and inStock as an int. Equality compares sku only, so two entries with the same sku but
 * different product ids count as the same item.
 */
using System;

namespace Utilities
{
    public class RecommendedCountItem : IEquatable<RecommendedCountItem>
    {
        public string product_id { get; set; }
        public string product_variant_id { get; set; }
        public string product_name { get; set; }
        public string variant_name { get; set; }
        public string sku { get; set; }
        public string displayId { get; set; }
        public string image { get; set; }
        public string quantity { get; set; }
        public int inStock { get; set; }
        public string last_count_timestamp { get; set; }

        public bool Equals(RecommendedCountItem other)
        {
            if (other == null)
            {
                return false;
            }
            // Two entries whose sku is null also compare equal.
            return this.sku == other.sku;
        }
    }
}
