/*
 * Defines the raw shapes of two item sources and CheckPointJsonItem, the single item form the rest
 * of the code works with. setFromSmartStoreJSON copies in a SmartStore item together with its
 * per-barcode EAN list. setFromBrimeRia copies in a catalogue product, and
 * setFromPurchaseOrderLine runs it first and then overlays the chosen variant. setFromBrimeRia
 * picks price entries by the price region from settings, turns amounts in hundredths into "0.00"
 * text, and calls setReferencePrice for the product and, through a temporary item, for each
 * variant. expandForVariants turns a generic dictionary into one CheckPointItem per EAN, and every
 * fill method writes the same instance fields, so later calls overwrite earlier ones wherever they
 * assign.
 */
using CheckPoint;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

using BrimeRia.Resources.Strings;
using static CheckPoint.CheckPointJsonItem;
using Newtonsoft.Json;
using System.Xml.Linq;
using System.Web;

namespace CheckPoint
{
    /// <summary>
    /// Per-barcode values of a SmartStoreItem. The constructor gives numeric fields zero-like text
    /// and the others empty text, so fields absent from the JSON keep these defaults, while
    /// OriginalPrice and ActiveCampaignNames stay null.
    /// </summary>
    public class EAN
    {
        public EAN()
        {
            Barcode = "";
            CostPrice = "0.0";
            Price = "0.0";
            PriceFromDate = "";
            PriceToDate = "";
            AvailableStock = "0";
            StockLocation = "";
            UtgaatLev = "0";
            BesPunkt = "";
            BesMax = "";
        }
        public string Barcode { get; set; }
        public string CostPrice { get; set; }
        public string Price { get; set; }
        public string PriceFromDate { get; set; }
        public string PriceToDate { get; set; }
        public string OriginalPrice { get; set; }
        public string ActiveCampaignNames { get; set; }
        public string AvailableStock { get; set; }
        public string StockLocation { get; set; }
        public string UtgaatLev { get; set; }
        public string BesPunkt { get; set; }
        public string BesMax { get; set; }
    }

    /// <summary>
    /// Wraps an error text under the key ERROR; both a CheckPointItem and a whole result set carry
    /// one.
    /// </summary>
    public class CheckPointErrorMessage
    {
        public string ERROR { get; set; }
    }

    /// <summary>
    /// Raw item from the SmartStore source, read by setFromSmartStoreJSON. orderingUnits and EANs
    /// start as empty lists, so an item whose JSON lacks those keys still has lists to read.
    /// </summary>
    public class SmartStoreItem
    {
        public string ArticleName { get; set; }
        public string ArticleName2 { get; set; }
        public string ArticleHierarchyId { get; set; }
        public string ArticleHierarchyName { get; set; }
        public string BrandId { get; set; }
        public string BrandName { get; set; }
        public string SupplierName { get; set; }
        public string ArticleId { get; set; }
        public string ArticleExternalId { get; set; }
        public string ItemNumber { get; set; }
        public string OrderingNumber { get; set; }
        public string ImageURL { get; set; }
        public string VatRate { get; set; }
        public string Enhet { get; set; }
        public string AntPrEnhet { get; set; }
        public string MinBesAnt { get; set; }
        [Newtonsoft.Json.JsonProperty("AEnhet")]
        public List<OrderingUnit> orderingUnits = new List<OrderingUnit>();
        public string responsId { get; set; }
        [Newtonsoft.Json.JsonProperty("ResponsEnhet")]
        public string responsUnit { get; set; }
        [Newtonsoft.Json.JsonProperty("ResponsEnhetAntall")]
        public string responsNumberInUnit { get; set; }
        public string responsPrice { get; set; }
        public string depositAmount { get; set; }
        public string Price { get; set; }
        public string CostPrice { get; set; }
        public string ActiveCampaignNames { get; set; }
        public string AvailableStock { get; set; }
        public string StockLocation { get; set; }
        public string UtgaatLev { get; set; }
        public string BesPunkt { get; set; }
        public string BesMax { get; set; }
        public string PriceFromDate { get; set; }
        public string PriceToDate { get; set; }
        public string OriginalPrice { get; set; }
        [Newtonsoft.Json.JsonProperty("EAN")]
        public List<EAN> EANs = new List<EAN>();
    }

    /// <summary>
    /// The unified item, filled by setFromSmartStoreJSON, setFromBrimeRia or
    /// setFromPurchaseOrderLine. Each fill writes directly into these fields, so a second fill
    /// replaces the first only where it assigns.
    /// </summary>
    public class CheckPointJsonItem
    {
        /// <summary>
        /// Read for the price region: the ShopPriceRegion setting, falling back to
        /// DefaultPriceRegion and then to an empty string.
        /// </summary>
        private SettingService mSettings = new SettingService();
        public string ArticleName { get; set; }
        public string ArticleName2 { get; set; }
        public string Description { get; set; }
        public string ArticleHierarchyId { get; set; }
        public string WebDescription { get; set; }
        public string ArticleHierarchyName { get; set; }
        public string BrandId { get; set; }
        public string BrandName { get; set; }
        public string DepositAmount { get; set; }
        public string SupplierName { get; set; }
        public string SupplierId { get; set; }
        public string ArticleId { get; set; }
        public string ArticleExternalId { get; set; }
        public string VariantId { get; set; }
        public string Barcode { get; set; }
        public string ItemNumber { get; set; }
        /// <summary>
        /// Stays 1 unless a fill method reads a minimum order amount; a failed parse there sets it
        /// to 0.
        /// </summary>
        public float minimumorderamount = 1;
        public string OrderingNumber { get; set; }
        public string ImageURL { get; set; }
        public string Price { get; set; }
        public string PriceFromDate { get; set; }
        public string PriceToDate { get; set; }
        public string CostPrice { get; set; }
        public string RecommendedSalesPrice { get; set; }
        public string VatRate { get; set; }
        public string OriginalPrice { get; set; }
        public string ActiveCampaignNames { get; set; }
        public string AvailableStock { get; set; }
        public string StockLocation { get; set; }
        public List<StockValueOtherStore> StockValuesOtherStores { get; set; }
        public List<Variant> Variants { get; set; }
        public string DineoutPrice { get; set; }
        public Dictionary<string, string> ExtraInfo { get; set; }
        public Dictionary<string, string> Attributes { get; set; }
        public List<VariantDimensions> VariantDimensions { get; set; }
        /// <summary>
        /// setFromSmartStoreJSON assigns the source's own list here, so both then refer to the same
        /// list object.
        /// </summary>
        public List<OrderingUnit> alternativeunits = new List<OrderingUnit>();
        public List<ExtraInfo> extrainfos = new List<ExtraInfo>();

        public string unitId {
            get; set; }
        public string unittype
        {
            get; set; }
        public string numberinunit
        {
            get; set; }

        /// <summary>
        /// The selected* fields hold the unit chosen for ordering. They come from the respons
        /// values when those are present, otherwise from the item's own unit with a count of "1.0".
        /// </summary>
        public string selectedunittype { get; set; }
        public string selectedunitdescription { get; set; }
        public string selectednumberinunit { get; set; }
        public string orderingstatus { get; set; }
        public string minStock { get; set; }
        public string maxStock { get; set; }
        public string responsId { get; set; }
        public string responsUnit { get; set; }
        public string responsNumberInUnit { get; set; }
        public string responsPrice { get; set; }
        public string depositAmount { get; set; }
        public string referenceAmount { get; set; }
        /// <summary>
        /// Inputs and output of setReferencePrice: baseUnit, actualUnit and referenceAmount come
        /// from product attributes, and referencePrice receives the formatted unit price.
        /// </summary>
        public string baseUnit { get; set; }
        public string actualUnit { get; set; }
        public string referencePrice { get; set; }

        /// <summary>
        /// Copies a SmartStoreItem into this item and settles the selected unit, price, deposit
        /// text, stock and ordering limits. The EAN list then overrides barcode, price dates,
        /// campaign, cost price and stock. Number texts may use a comma or a point, so they are
        /// parsed after swapping ',' for '.' under the invariant culture.
        /// </summary>
        public void setFromSmartStoreJSON(SmartStoreItem item)
        {
            ArticleName = item.ArticleName;
            ArticleName2 = item.ArticleName2;
            ArticleId = item.ArticleId;
            ArticleExternalId = item.ArticleExternalId;
            // ItemNumber loses all spaces while Barcode keeps the raw value: "123 456" gives
            // ItemNumber "123456" and Barcode "123 456". ItemNumber must not be null, since
            // Replace is called on it.
            ItemNumber = item.ItemNumber.Replace(" ", "");
            Barcode = item.ItemNumber;
            OrderingNumber = item.OrderingNumber;
            ArticleHierarchyId = item.ArticleHierarchyId;
            ArticleHierarchyName = item.ArticleHierarchyName;
            unittype = item.Enhet;
            // Only an empty unit becomes "STK"; a null unit stays null.
            if (unittype == "")
            {
                unittype = "STK";
            }
            selectedunittype = unittype;
            selectedunitdescription = unittype;
            BrandId = item.BrandId;
            BrandName = item.BrandName;
            SupplierName = item.SupplierName;
            ImageURL = item.ImageURL;
            numberinunit = item.responsNumberInUnit;
            responsNumberInUnit = item.responsNumberInUnit;
            responsUnit = item.responsUnit;
            responsId = item.responsId;
            selectednumberinunit = numberinunit;
            alternativeunits = item.orderingUnits;
            // Stock shows "?" until the source supplies a value further down.
            AvailableStock = "?";

            // Without a respons id, the raw barcode is used as the id.
            if(responsId == null)
            {
                responsId = Barcode;
            }

            // A non-empty respons unit wins over the item's unit. For example, responsUnit "BOX"
            // with responsNumberInUnit "24" selects BOX × 24; otherwise the item's unit is
            // selected with a count of "1.0".
            if ((responsUnit != null) && (responsUnit != "")) {

                selectedunittype = responsUnit;
                selectednumberinunit = responsNumberInUnit;
                selectedunitdescription = responsUnit;
            } else if (unittype != "") {
                selectedunittype = unittype;
                selectedunitdescription = unittype;
                selectednumberinunit = "1.0";
            }
            else
            {
                selectedunittype = "STK";
                selectedunitdescription = "STK";
                selectednumberinunit = "1.0";
            }

            // Any respons price other than the exact text "0,00" is taken, null included. On
            // "0,00" the plain Price is used if it is non-empty, and if neither applies Price
            // keeps its current value.
            if (item.responsPrice != "0,00")
            {
                responsPrice = item.responsPrice;
                Price = item.responsPrice;
            }
            else if ((item.Price != null) && (item.Price != ""))
            {
                Price = item.Price;
                responsPrice = item.Price;
            }

            PriceFromDate = item.PriceFromDate;
            PriceToDate = item.PriceToDate;
            ActiveCampaignNames = item.ActiveCampaignNames;
            // A campaign name gets its date range appended: "Summer" with from "A" and to "B"
            // gives "Summer (A - B)".
            if ((ActiveCampaignNames != null) && (ActiveCampaignNames != ""))
            {
                ActiveCampaignNames = ActiveCampaignNames + " (" + PriceFromDate + " - " + PriceToDate + ")";
            }

            OriginalPrice = item.OriginalPrice;
            CostPrice = item.CostPrice;

            // The per-unit deposit is multiplied by the selected count: depositAmount "2,50" with
            // selectednumberinunit "24" gives 60.00. Only the exact text "0.0" skips this. An
            // unparseable number counts as 0, because TryParse zeroes its out value on failure.
            if (item.depositAmount != null)
            {
                if(item.depositAmount != "0.0")
                {
                    float depositAmountFloat = 0;
                    float.TryParse(item.depositAmount.Replace(",","."),System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out depositAmountFloat);

                    float selectednumberinunitFloat = 0;
                    float.TryParse(selectednumberinunit.Replace(",","."), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out selectednumberinunitFloat);
                    float DepAmount = depositAmountFloat * selectednumberinunitFloat;
                    // ToString("0.00") uses the current culture's decimal separator, so the text
                    // may read "60.00" or "60,00".
                    DepositAmount = DepAmount.ToString("0.00");
                    // The deposit text becomes ArticleName2 when that is empty, otherwise it is
                    // appended after ", ".
                    if(ArticleName2 == "")
                    {
                        ArticleName2 = "+ pant: " + DepositAmount;
                    }
                    else
                    {
                        ArticleName2 = ArticleName2 + ", + pant: " + DepositAmount;
                    }
                }
            }

            // A stock value such as "12.000" becomes "12"; a null or empty value keeps the "?".
            if ((item.AvailableStock != null) && (item.AvailableStock.Length > 0))
            {
                AvailableStock = item.AvailableStock.Replace(".000", "");
            }
            StockLocation = item.StockLocation;
            orderingstatus = item.UtgaatLev;
            minStock = item.BesPunkt;
            maxStock = item.BesMax;
            // MinBesAnt "2,5" gives 2.5; a value that is present but unparseable gives 0, and an
            // absent one keeps the default 1.
            if(item.MinBesAnt != null)
            {
                float minimunOrderAmountFloat = 0;
                float.TryParse(item.MinBesAnt.Replace(",", "."), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out minimunOrderAmountFloat);
                minimumorderamount = minimunOrderAmountFloat;
            }


            // EAN data overrides the item-level values set above. With exactly one EAN, a barcode
            // of "0" falls back to ItemNumber and ".000" is stripped from the stock.
            if (item.EANs != null)
            {
                if(item.EANs.Count > 0)
                {
                    if (item.EANs.Count == 1)
                    {
                        EAN ean = item.EANs[0];
                        Barcode = ean.Barcode;
                        if (Barcode == "0")
                        {
                            Barcode = ItemNumber;
                        }
                        PriceFromDate = ean.PriceFromDate;
                        PriceToDate = ean.PriceToDate;
                        ActiveCampaignNames = ean.ActiveCampaignNames;
                        if ((ActiveCampaignNames != null) && (ActiveCampaignNames != ""))
                        {
                            ActiveCampaignNames = ActiveCampaignNames + " (" + PriceFromDate + " - " + PriceToDate + ")";
                        }
                        CostPrice = ean.CostPrice;
                        OriginalPrice = ean.OriginalPrice;
                        AvailableStock = ean.AvailableStock.Replace(".000", "");
                        StockLocation = ean.StockLocation;
                        orderingstatus = ean.UtgaatLev;
                        minStock = ean.BesPunkt;
                        maxStock = ean.BesMax;
                    }
                    else if (item.EANs.Count > 1)
                    {
                        // With several EANs only the first is read. Here a "0" barcode falls back
                        // to ArticleId, and the stock text is taken as it is.
                        EAN ean = item.EANs[0];
                        Barcode = ean.Barcode;
                        if (Barcode == "0")
                        {
                            Barcode = ArticleId;
                        }
                        PriceFromDate = ean.PriceFromDate;
                        PriceToDate = ean.PriceToDate;
                        OriginalPrice = ean.OriginalPrice;
                        ActiveCampaignNames = ean.ActiveCampaignNames;
                        if ((ActiveCampaignNames != null) && (ActiveCampaignNames != ""))
                        {
                            ActiveCampaignNames = ActiveCampaignNames + " (" + PriceFromDate + " - " + PriceToDate + ")";
                        }
                        CostPrice = ean.CostPrice;
                        AvailableStock = ean.AvailableStock;
                        StockLocation = ean.StockLocation;
                        orderingstatus = ean.UtgaatLev;
                        minStock = ean.BesPunkt;
                        maxStock = ean.BesMax;
                    }
                }
                

            }
            
        }

        /// <summary>
        /// Fills the item from the line's product through setFromBrimeRia. When the line names a
        /// variant, it then overlays that variant's name, SKU and region prices. Variant ids are
        /// matched by string equality, so an id not found among product_variants leaves only
        /// VariantId set on top of the product values.
        /// </summary>
        public void setFromPurchaseOrderLine(Utilities.LineItemWithProduct line)
        {
            setFromBrimeRia(line.product);

            if ((line.product_variant_id != null) && (line.product_variant_id != "")) 
            { 
                VariantId = line.product_variant_id;
                if(line.product.product_variants != null)
                {
                    foreach(ProductVariant pv in line.product.product_variants)
                    {
                        if(pv.id == VariantId)
                        {
                            // The variant's name goes into ArticleName2 and its sku replaces the
                            // product's barcode.
                            ArticleName2 = pv.product_variant_name;
                            Barcode = pv.sku;
                            foreach (ProductData productData in pv.product_data)
                            {
                                // Only entries for the shop's price region apply, and the settings
                                // are read again for each entry. A null entry is skipped.
                                if ((productData != null) && (productData.price_region_id == mSettings.getSetting("ShopPriceRegion", mSettings.getSetting("DefaultPriceRegion", ""))))
                                {
                                    //Cost price
                                    if (productData.cost_price != null)
                                    {
                                        // Catalogue amounts are whole hundredths: cost_price
                                        // "12950" gives 129.50, shown as "129.50". float.Parse
                                        // uses the current culture and throws on text it cannot
                                        // read.
                                        float cprice = float.Parse(productData.cost_price) / 100;
                                        CostPrice = cprice.ToString("0.00");
                                    }

                                    //Price
                                    if (productData.type_id == "524")
                                    {
                                        // type_id "524" feeds DineoutPrice, while null, "523" and
                                        // "525" feed Price; other type ids change neither. A null
                                        // retail price counts as 0, and a later matching entry
                                        // overwrites an earlier one.
                                        string rp = productData.retail_price;
                                        if (rp == null)
                                        {
                                            rp = "0";
                                        }

                                        float dinout = float.Parse(rp) / 100;
                                        DineoutPrice = dinout.ToString("0.00");
                                    }
                                    else if (productData.type_id == null)
                                    {
                                        string rp = productData.retail_price;
                                        if (rp == null)
                                        {
                                            rp = "0";
                                        }

                                        float rprice = float.Parse(rp) / 100;
                                        Price = rprice.ToString("0.00");
                                    }
                                    else if ((productData.type_id == "523") || (productData.type_id == "525"))
                                    {
                                        string rp = productData.retail_price;
                                        if (rp == null)
                                        {
                                            rp = "0";
                                        }

                                        float sprice = float.Parse(rp)/100;
                                        Price = sprice.ToString("0.00");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns Price into a price per base unit by dividing it by referenceAmount times
        /// showAmount, where showAmount is how many baseUnits one actualUnit holds. Example: Price
        /// "30,00", referenceAmount "500", actualUnit "g" and baseUnit "kg" give 30 / (500 × 0.001)
        /// = 60, so referencePrice becomes "60.00 pr. kg".
        /// </summary>
        public void setReferencePrice()
        {

            // Any unit pair not listed below keeps showAmount at 1.
            float showPrice = 0;
            float showAmount = 1;
            float referenceBaseAmount = 0;
            float actualPriceFloat = 0;
            // Price must not be null, since Replace is called on it; a price that cannot be parsed
            // counts as 0.
            float.TryParse(Price.Replace(",", "."), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out actualPriceFloat);
            // The amount is read the same way, so "0.5" and "0,5" are both a half on any device.
            float.TryParse(referenceAmount?.Replace(",", "."), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out referenceBaseAmount);
            //Convert other units to standard enhetsprispris
            if (baseUnit == actualUnit)
            {
                // With the same unit, only the amount divides: Price 25 with referenceAmount 0.5 l
                // gives "50.00 pr. l".
                showAmount = 1;
            }
            else if (baseUnit == "l")
            {
                // Litre base: 1 cl is 0.01 l, so 33 cl at 10.00 gives 10 / (33 × 0.01) ≈ 30.30 per
                // l. Likewise 1 ml is 0.001 l, 1 hl is 100 l and 1 m3 is 1000 l.
                if (actualUnit == "m3")
                {
                    showAmount = 1000;
                }
                if (actualUnit == "cl")
                {
                    showAmount = 0.01f;
                }
                if (actualUnit == "ml")
                {
                    showAmount = 0.001f;
                }
                if (actualUnit == "hl")
                {
                    showAmount = 100;
                }
            }
            else if (baseUnit == "cl")
            {
                // Centilitre base: 1 l is 100 cl, 1 ml is 0.1 cl, 1 hl is 10000 cl and 1 m3 is
                // 100000 cl.
                if (actualUnit == "l")
                {
                    showAmount = 100;
                }
                if (actualUnit == "m3")
                {
                    showAmount = 100000;
                }
                if (actualUnit == "ml")
                {
                    showAmount = 0.1f;
                }
                if (actualUnit == "hl")
                {
                    showAmount = 10000;
                }
            }
            else if (baseUnit == "ml")
            {
                if (actualUnit == "l")
                {
                    showAmount = 1000;
                }
                if (actualUnit == "cl")
                {
                    showAmount = 10;
                }
                if (actualUnit == "m3")
                {
                    showAmount = 1000000;
                }
                if (actualUnit == "hl")
                {
                    showAmount = 100000;
                }
            }
            else if (baseUnit == "hl")
            {
                if (actualUnit == "l")
                {
                    showAmount = 0.01f;
                }
                if (actualUnit == "cl")
                {
                    showAmount = 0.0001f;
                }
                if (actualUnit == "ml")
                {
                    showAmount = 0.00001f;
                }
                if (actualUnit == "m3")
                {
                    showAmount = 10;
                }
            }
            else if (baseUnit == "m3")
            {
                if (actualUnit == "l")
                {
                    showAmount = 0.001f;
                }
                if (actualUnit == "cl")
                {
                    showAmount = 0.00001f;
                }
                if (actualUnit == "ml")
                {
                    showAmount = 0.000001f;
                }
                if (actualUnit == "hl")
                {
                    showAmount = 0.1f;
                }
            }
            else if (baseUnit == "kg")
            {
                // Kilogram base: 1 g is 0.001 kg, 1 hg is 0.1 kg and 1 tonne is 1000 kg.
                if (actualUnit == "g")
                {
                    showAmount = 0.001f;
                }
                if (actualUnit == "hg")
                {
                    showAmount = 0.1f;
                }
                if (actualUnit == "tonne")
                {
                    showAmount = 1000;
                }
            }
            else if (baseUnit == "g")
            {
                if (actualUnit == "tonne")
                {
                    showAmount = 1000000;
                }
                if (actualUnit == "hg")
                {
                    showAmount = 100;
                }
                if (actualUnit == "kg")
                {
                    showAmount = 1000;
                }
            }
            else if (baseUnit == "hg")
            {
                if (actualUnit == "g")
                {
                    showAmount = 0.01f;
                }
                if (actualUnit == "tonne")
                {
                    showAmount = 10000;
                }
                if (actualUnit == "kg")
                {
                    showAmount = 10;
                }
            }
            else if (baseUnit == "tonne")
            {
                if (actualUnit == "g")
                {
                    showAmount = 0.000001f;
                }
                if (actualUnit == "hg")
                {
                    showAmount = 0.0001f;
                }
                if (actualUnit == "kg")
                {
                    showAmount = 0.001f;
                }
            }
            else if (baseUnit == "cm")
            {
                // Length converts only between cm and m.
                if (actualUnit == "m")
                {
                    showAmount = 100;
                }
            }
            else if (baseUnit == "m")
            {
                if (actualUnit == "cm")
                {
                    showAmount = 0.01f;
                }
            }
            else
            {
                // Base units not handled above use the amount as given.
                showAmount = 1;
            }

            // A referenceAmount of 0, or one that fails to parse, divides by zero. With float this
            // gives Infinity, or NaN when the price is also 0, instead of an exception, and that
            // value is what gets formatted.
            showPrice = actualPriceFloat / (referenceBaseAmount * showAmount);


            // The number uses the current culture's decimal separator and the base unit is
            // lower-cased, as in "60.00 pr. kg".
            referencePrice = showPrice.ToString("0.00") + " pr. " + baseUnit.ToLower();



        }

        /// <summary>
        /// Fills this item from a cloud catalogue product. All fields are reset first so nothing
        /// from an earlier fill remains; prices start at 0.00 (no dine-out price) and stock at "?".
        /// </summary>
        public void setFromBrimeRia(DalviliaProduct product)
        {
            // Used only to format the starting prices as "0.00" in the current culture.
            float ZERO = 0;
            ItemNumber = product.id;
            baseUnit = "";
            actualUnit = "";
            referenceAmount = "";
            referencePrice = "";
            ArticleName = product.name;
            ArticleName2 = "";
            Description = product.description;
            ImageURL = product.image;
            Barcode = product.sku;
            ArticleId = product.id;
            ActiveCampaignNames = "";
            DineoutPrice = "";
            ArticleHierarchyId = "";
            ArticleHierarchyName = "";
            responsId = product.id;
            responsNumberInUnit = "1";
            responsUnit = "pc";
            BrandId = "";
            BrandName = "";
            DineoutPrice = "";
            orderingstatus = "0";
            AvailableStock = "?";
            minStock = "?";
            unittype = "pc";
            selectedunittype = "pc";
            selectednumberinunit = "1.0";
            selectedunitdescription = "pc";
            Price = ZERO.ToString("0.00");
            CostPrice = ZERO.ToString("0.00");
            OriginalPrice = "";

            // The region is read once here for the product-level prices; the variant loop further
            // down reads it again for each entry.
            string shopPriceregion = mSettings.getSetting("ShopPriceRegion", mSettings.getSetting("DefaultPriceRegion", ""));
            foreach (ProductData productData in product.product_data)
            {
                // An entry applies when its region matches or when it is the product's only entry.
                // If several apply, the later one overwrites unit and prices.
                if(productData.price_region_id == shopPriceregion || product.product_data.Count == 1)
                {
                    unittype = productData.unit_id;
                    selectedunittype = productData.unit_id;
                    selectednumberinunit = "1.0";
                    selectedunitdescription = productData.unit_id;

                    // Variable pricing puts localized text from AppResources into Price instead of
                    // a number and prefixes the description with a notice. Each applying
                    // variable-priced entry adds another prefix.
                    if(productData.variable_price == "1")
                    {
                        CostPrice = "0.00";
                        DineoutPrice = "0.00";
                        OriginalPrice = "";
                        Price = BrimeRia.Resources.Strings.AppResources.VariablePrice;
                        Description = BrimeRia.Resources.Strings.AppResources.VariablePricedItem + "\n" + Description;
                    }
                    else
                    {
                        //Cost price
                        if (productData.cost_price != null)
                        {
                            string price = productData.cost_price;
                            // Amounts are hundredths: "4990" gives 49.90.
                            float cprice = float.Parse(price) / 100;
                            CostPrice = cprice.ToString("0.00");
                        }

                        //Price
                        if (productData.type_id == "524")
                        {
                            // As in the variant path, a null retail price counts as 0.
                            float dinout = float.Parse(productData.retail_price ?? "0") / 100;
                            DineoutPrice = dinout.ToString("0.00");
                        }
                        else if (productData.type_id == null)
                        {
                            // retail_price is parsed directly here, so it must be present for this
                            // type id.
                            float rprice = float.Parse(productData.retail_price) / 100;
                            Price = rprice.ToString("0.00");
                        }
                        else if ((productData.type_id == "523") || (productData.type_id == "525"))
                        {
                            float sprice = float.Parse(productData.retail_price) / 100;
                            Price = sprice.ToString("0.00");
                        }

                        //Original Price
                        string opl = productData.original_price;
                        // Without an original price, OriginalPrice keeps the "" set above.
                        if (opl != null)
                        {
                            float oprice = float.Parse(opl) / 100;
                            OriginalPrice = oprice.ToString("0.00");
                        }
                    }
                }
            }

            // Category names are joined with ", " and the trailing separator is cut off, so
            // "Drinks" and "Beer" give "Drinks, Beer". Null categories are skipped.
            foreach(ProductCategory pc in product.product_categories)
            {
                if(pc != null)
                {
                    ArticleHierarchyName = ArticleHierarchyName + pc.name + ", ";
                }
            }

            // The length test keeps Remove off the empty text when no category was added. A lone
            // category with an empty name leaves ", " unchanged.
            if(ArticleHierarchyName.Length > 2)
            {
                ArticleHierarchyName = ArticleHierarchyName.Remove(ArticleHierarchyName.Length - 2);
            }

            // With more than three categories, a path is put before the description, followed by a
            // blank line. An id containing an underscore contributes its part before the first
            // underscore, capitalised, as a label: id "brand_12" named "Acme" gives "Brand: Acme".
            // The entries are joined with " - ".
            if(product.product_categories.Count > 3)
            {
                bool first = true;
                string cat = "";
                foreach (ProductCategory pc in product.product_categories)
                {
                    if (first)
                    {
                        if (pc.id.Contains("_"))
                        {
                            string[] parts = pc.id.Split('_');
                            cat = UppercaseFirst(parts[0]) + ": " + pc.name;
                        }
                        else
                        {
                            cat = pc.name;
                        }
                        first = false;
                    }
                    else
                    {
                        if (pc.id.Contains("_"))
                        {
                            string[] parts = pc.id.Split('_');
                            cat = cat + " - " + UppercaseFirst(parts[0]) + ": " + pc.name;
                        }
                        else
                        {
                            cat = cat + " - " + pc.name;
                        }
                    }
                }

                Description = cat + "\n" + "\n" + Description;
            }

            // Each attribute dictionary starts a new Attributes map, so after the loop it holds
            // only the last dictionary's entries. orderingstatus and the unit fields keep whatever
            // any dictionary set.
            if(product.Attributes != null)
            {
                foreach(Dictionary<string, string> dict in product.Attributes)
                {
                    Attributes = new Dictionary<string, string>();
                    foreach (string key in dict.Keys)
                    {
                        // "1" gives orderingstatus "2"; any other value gives "0".
                        if (key == "exclude_from_ordering_suggestion")
                        {
                            if(dict[key] == "1")
                            {
                                orderingstatus = "2";
                            }
                            else
                            {
                                orderingstatus = "0";
                            }
                        }

                        // Keys within one dictionary are unique, so Add cannot meet a duplicate
                        // inside this map.
                        Attributes.Add(key, dict[key]);
                        
                        if (key == "unit_id_base")
                        {
                            baseUnit = dict[key];
                        }
                        if (key == "unit_id_actual")
                        {
                            actualUnit = dict[key];
                        }
                        if (key == "unit_amount")
                        {
                            referenceAmount = dict[key];
                        }
                    }
                }
            }

            //Calculate display price
            if((baseUnit != "") && (actualUnit != "") && (referenceAmount != ""))
            {
                // Computed only when all three unit attributes were found; otherwise
                // referencePrice keeps the "" set at the start.
                setReferencePrice();
            }

            // Each variant starts with the product's cost price and price as just computed; the
            // variant's region entries override them on the Variant only.
            Variants = new List<Variant>();
            if (product.product_variants != null)
            {
                foreach (ProductVariant pv in product.product_variants)
                {
                    Variant v = new Variant();
                    v.VariantName = pv.product_variant_name;
                    v.VariantID = pv.id;
                    v.CostPrice = CostPrice;
                    v.Price = Price;
                    foreach (ProductData productData in pv.product_data)
                    {
                        // The unit fields set here belong to the product item, so the last
                        // applying variant entry decides the product's unit. A variable-priced
                        // entry likewise changes the product's prices and description, not the
                        // Variant's.
                        if (productData.price_region_id == mSettings.getSetting("ShopPriceRegion", mSettings.getSetting("DefaultPriceRegion", "")))
                        {
                            unittype = productData.unit_id;
                            selectedunittype = productData.unit_id;
                            selectednumberinunit = "1.0";
                            selectedunitdescription = productData.unit_id;

                            if (productData.variable_price == "1")
                            {
                                CostPrice = "0.00";
                                DineoutPrice = "0.00";
                                OriginalPrice = "";
                                Price = BrimeRia.Resources.Strings.AppResources.VariablePrice;
                                Description = BrimeRia.Resources.Strings.AppResources.VariablePricedItem + "\n" + Description;
                            }
                            else
                            {
                                //Cost price
                                if (productData.cost_price != null)
                                {
                                    string price = productData.cost_price;
                                    float cprice = float.Parse(price) / 100;
                                    // Hundredths again, so "1500" gives a variant cost price of
                                    // "15.00".
                                    v.CostPrice = cprice.ToString("0.00");
                                }

                                //Price
                                if (productData.type_id == "524")
                                {
                                    string rp = productData.retail_price;
                                    if (rp == null)
                                    {
                                        rp = "0";
                                    }

                                    float dinout = float.Parse(rp) / 100;
                                    v.DineoutPrice = dinout.ToString("0.00");
                                }
                                else if (productData.type_id == null)
                                {
                                    string rp = productData.retail_price;
                                    if (rp == null)
                                    {
                                        rp = "0";
                                    }

                                    float rprice = float.Parse(rp) / 100;
                                    v.Price = rprice.ToString("0.00");
                                }
                                else if ((productData.type_id == "523") || (productData.type_id == "525"))
                                {
                                    string rp = productData.retail_price;
                                    if (rp == null)
                                    {
                                        rp = "0";
                                    }
                                    float sprice = float.Parse(rp) / 100;
                                    v.Price = sprice.ToString("0.00");
                                }

                                //Original Price
                                string opl = productData.original_price;
                                if (opl != null)
                                {
                                    float oprice = float.Parse(opl) / 100;
                                    // The original price becomes the variant's BeforePrice.
                                    v.BeforePrice = oprice.ToString("0.00");
                                }
                            }
                        }
                    }

                    //Attributes
                    if (pv.Attributes != null)
                    {
                        // As with the product, each dictionary replaces the item's Attributes map,
                        // so variant attributes also replace the product's. The unit attributes
                        // are stored on the ProductVariant for the reference price below.
                        foreach (Dictionary<string, string> dict in pv.Attributes)
                        {
                            Attributes = new Dictionary<string, string>();
                            foreach (string key in dict.Keys)
                            {
                                Attributes.Add(key, dict[key]);

                                if (key == "unit_id_base")
                                {
                                    pv.baseUnit = dict[key];
                                }
                                if (key == "unit_id_actual")
                                {
                                    pv.actualUnit = dict[key];
                                }
                                if (key == "unit_amount")
                                {
                                    pv.referenceAmount = dict[key];
                                }
                            }
                        }
                    }

                    // The variant is added before its ReferencePrice is set. Because v is the same
                    // object that sits in the list, the value set afterwards shows there too.
                    Variants.Add(v);

                    //Calculate display price from the variant's own units and price, kept with the
                    //variant so the product's stays as it is
                    if (!string.IsNullOrEmpty(pv.baseUnit) && !string.IsNullOrEmpty(pv.actualUnit) && !string.IsNullOrEmpty(pv.referenceAmount))
                    {
                        // Only Price, baseUnit, actualUnit and referenceAmount are copied, because
                        // setReferencePrice reads nothing else. The variant price "12.00" with 0.5
                        // l per unit then gives "24.00 pr. l".
                        CheckPointJsonItem variantUnits = new CheckPointJsonItem() { Price = v.Price, baseUnit = pv.baseUnit, actualUnit = pv.actualUnit, referenceAmount = pv.referenceAmount };
                        variantUnits.setReferencePrice();
                        v.ReferencePrice = variantUnits.referencePrice;
                    }

                }
            }
            

            // When a supplier id is present, supplier is read for its name, so it must also be
            // set. A supplier reference, when present, replaces OrderingNumber.
            if(product.supplier_id != null)
            {
                SupplierId = product.supplier_id;
                SupplierName = product.supplier.name;
                if(product.supplier_reference_id != null)
                {
                    OrderingNumber = product.supplier_reference_id;
                }
            }
                
        }

        /// <summary>
        /// "BRAND" and "brand" both give "Brand", and null or empty gives "". ToUpper and ToLower
        /// use the current culture.
        /// </summary>
        private string UppercaseFirst(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return string.Empty;
            }
            return char.ToUpper(str[0]) + str.Substring(1).ToLower();
        }

        /// <summary>
        /// Builds one CheckPointItem per entry of the item's "EAN" list. Item-level fields are set
        /// first, then the EAN's barcode, prices, dates, stock and before-price replace them. Every
        /// key read must exist, since the Dictionary indexer throws KeyNotFoundException, and "EAN"
        /// must hold a List&lt;Dictionary&lt;string, object&gt;&gt; or the as cast yields null. An
        /// empty list gives an empty result.
        /// </summary>
        public List<CheckPointItem> expandForVariants(Dictionary<string, object> item)
        {
            List<CheckPointItem> result = new List<CheckPointItem>();
            foreach(Dictionary<string, Object> EAN in item["EAN"] as List<Dictionary<string,object>>)
            {
                CheckPointItem cpi = new CheckPointItem();
                cpi.errorMessage = null;
                cpi.item = new CheckPointJsonItem();
                // Values that are not strings become null through the as cast.
                cpi.item.ArticleName = item["ArticleName"] as string;
                cpi.item.ArticleName2 = item["ArticleName2"] as string;
                cpi.item.Description = item["Description"] as string;
                cpi.item.ArticleId = item["ArticleID"] as string;
                cpi.item.ArticleExternalId = item["ArticleExternalId"] as string;
                cpi.item.ArticleHierarchyId = item["ArticleHierarchyId"] as string;
                cpi.item.ArticleHierarchyName = item["ArticleHierarchyName"] as string;
                cpi.item.unittype = item["Enhet"] as string;
                cpi.item.BrandId = item["BrandId"] as string;
                cpi.item.BrandName = item["BrandName"] as string;
                cpi.item.SupplierName = item["SupplierName"] as string;
                cpi.item.ActiveCampaignNames = item["ActiveCampaignNames"] as string;
                cpi.item.ImageURL = item["ImageURL"] as string;
                cpi.item.numberinunit = item["AntPrEnhet"] as string;
                cpi.item.orderingstatus = item["UtgaatLev"] as string;
                // The item-level barcode and prices are set here and then overwritten from the EAN
                // below; a "0" barcode falls back to ArticleId both times.
                cpi.item.Barcode = item["Barcode"] as string;
                if(cpi.item.Barcode == "0")
                {
                    cpi.item.Barcode = cpi.item.ArticleId;
                }
                cpi.item.Price = item["Price"] as string;
                cpi.item.PriceFromDate = item["PriceFromDate"] as string;
                cpi.item.PriceToDate = item["PriceToDate"] as string;
                cpi.item.CostPrice = item["CostPrice"] as string;
                cpi.item.AvailableStock = item["AvailableStock"] as string;
                cpi.item.StockLocation = item["StockLocation"] as string;
                // TryParse uses the current culture and sets the out value to 0 on failure, so the
                // starting 1 never survives: a null or unreadable MinBesAnt gives 0.
                float minimunOrderAmountFloat = 1;
                float.TryParse(item["MinBesAnt"] as string, out minimunOrderAmountFloat);
                cpi.item.minimumorderamount = minimunOrderAmountFloat;

                cpi.item.Barcode = EAN["Barcode"] as string;
                if (cpi.item.Barcode == "0")
                {
                    cpi.item.Barcode = cpi.item.ArticleId;
                }
                cpi.item.Price = EAN["Price"] as string;
                cpi.item.PriceFromDate = EAN["PriceFromDate"] as string;
                cpi.item.PriceToDate = EAN["PriceToDate"] as string;
                cpi.item.CostPrice = EAN["CostPrice"] as string;
                cpi.item.AvailableStock = EAN["AvailableStock"] as string;
                cpi.item.StockLocation = EAN["StockLocation"] as string;
                cpi.item.OriginalPrice = EAN["BeforePrice"] as string;
                result.Add(cpi);
            }
            return result;
        }

        /// <summary>
        /// Sets ArticleExternalId to ArticleId unless that is "", otherwise to Barcode unless that
        /// is "". When both are "", the field keeps its value. A null ArticleId is not "" and is
        /// copied as null.
        /// </summary>
        public void updateItemWithExtraInfo(string extrainfo)
        {
            if (ArticleId != "")
            {
                ArticleExternalId = ArticleId;
            }
            else if (Barcode != "")
            {
                ArticleExternalId = Barcode;
            }
            
        }
    }

    /// <summary>
    /// Stock quantity of one other store, as listed in StockValuesOtherStores.
    /// </summary>
    public class StockValueOtherStore
    {
        public string inStockQty { get; set; }
        public string storeNo { get; set; }
        public string storeName { get; set; }
    }
}
