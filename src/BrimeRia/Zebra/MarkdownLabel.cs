/*
 * Carries one markdown label's text values: item and variant names, old and new price, qrcode,
 * promotion text and quantity, all strings.
 */
namespace BrimeRia.Zebra
{
    public class MarkdownLabel
    {
        public string itemName { get; set; }
        public string variantName { get; set; }
        public string price { get; set; }
        public string newPrice { get; set; }
        public string qrcode { get; set; }
        public string promotiontext { get; set; }
        public string quantity { get; set; }
    }
}
