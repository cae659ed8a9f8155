/*
 * Data classes that JsonConvert fills from Dalvilia product answers. A product holds
 * per-price-region data, categories and variants, and each variant carries its own barcode and
 * price data. DalviliaRestClient turns every variant into a separate item.
 */
using System.Collections.Generic;

namespace CheckPoint
{
    /// <summary>
    /// A product of the Dalvilia catalogue as the API returns it; prices are in minor units.
    /// </summary>
    public class DalviliaProduct
    {
        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string image { get; set; }
        public string sku { get; set; }
        public string supplier_id { get; set; }
        public string supplier_reference_id { get; set; }
        public Utilities.Supplier supplier { get; set; }
        /// <summary>
        /// These start as empty lists, so a product whose JSON omits these keys can still be
        /// iterated.
        /// </summary>
        public List<ProductData> product_data { get; set; } = new List<ProductData>();
        public List<ProductCategory> product_categories { get; set; } = new List<ProductCategory>();
        public List<Dictionary<string, string>> Attributes { get; set; }
        /// <summary>
        /// This is left null when absent, and the client checks both null and an empty list before
        /// treating a product as having variants.
        /// </summary>
        public List<ProductVariant> product_variants { get; set; }
    }

    /// <summary>
    /// The unit and prices of a product or variant in one price region.
    /// </summary>
    public class ProductData
    {
        public string price_region_id { get; set; }
        public string unit_id { get; set; }
        /// <summary>
        /// Prices stay strings as sent, and whoever reads them parses them.
        /// </summary>
        public string variable_price { get; set; }
        public string cost_price { get; set; }
        public string type_id { get; set; }
        public string retail_price { get; set; }
        public string original_price { get; set; }
    }

    public class ProductVariant
    {
        /// <summary>
        /// Open-count lines are matched to the variant by this id.
        /// </summary>
        public string id { get; set; }
        public string product_variant_name { get; set; }
        /// <summary>
        /// A scan matching this barcode yields an item for the variant rather than the product.
        /// </summary>
        public string sku { get; set; }
        public List<ProductData> product_data { get; set; } = new List<ProductData>();
        public List<Dictionary<string, string>> Attributes { get; set; }
        /// <summary>
        /// These default to empty strings, so they are never null when the JSON lacks them.
        /// </summary>
        public string baseUnit { get; set; } = "";
        public string actualUnit { get; set; } = "";
        public string referenceAmount { get; set; } = "";
    }

    public class ProductCategory
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}
