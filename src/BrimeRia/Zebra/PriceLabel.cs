/*
 * Carries one price label's values as strings, including price, reference price, before price,
 * barcode, article number, unit type and quantity, with no validation or formatting here.
 */
namespace BrimeRia.Zebra
{
    public class PriceLabel
    {
        public string itemName { get; set; }
        public string variantName { get; set; }
        public string price { get; set; }
        public string barcode { get; set; }
        public string articleNumber { get; set; }
        public string unitType { get; set; }
        public string quantity { get; set; }
        public string referencePrice { get; set; }
        public string beforePrice { get; set; }
    }
}
