/*
 * Shows one item row for counting, receiving, ordering, returning, adjusting or transferring, and
 * writes the quantity the user enters back into mItem. OnAppearing reads mItem, mCountMode and the
 * other public fields, so they must be set before the page appears. On each appearance it
 * subscribes to barcode messages, reads settings, fills the reason picker and calls
 * displayItemData; OnDisappearing stamps the row and unsubscribes. The plus and minus buttons and
 * the Completed event each parse CountField, adjust the count by mode, and refresh the value and
 * unit labels. A repeat scan of the shown item acts as a plus press, while any other barcode is
 * handed to the first parent reference that is set, and the page pops.
 */
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers; 

namespace BrimeRia;

public partial class CountRowPage : ContentPage

{
    /// <summary>
    /// The row this page reads and writes: counts, expected count, reason fields, delivery date and
    /// timestamp are stored here, and its nested item supplies names, prices, units and images.
    /// Every handler dereferences it, so it must be set before the page appears.
    /// </summary>
    public Utilities.ItemCountRow mItem;
    /// <summary>
    /// Selects the title, the visible frames and how counts are parsed and stored. It is read in
    /// OnAppearing and in every count handler, so changing it after the page appears leaves the
    /// display out of step until the next appearance.
    /// </summary>
    public Utilities.CountMode mCountMode = Utilities.CountMode.InventoryCount;
    /// <summary>
    /// The scan handler checks these three parent references in this order and hands a foreign
    /// barcode to the first one that is not null; if all are null, the scan changes nothing and the
    /// page stays open.
    /// </summary>
    public CountPage mParent = null;
    public RecommendedCountPage mParentInRecommendedCount = null; // And in RecommendedCountPage
    public RequestTransferPage mParentInTransferRequest = null; // And in RequestTransferPage

    /// <summary>
    /// Settings store read for the scanner, source type, currency, images, cost price, time zone
    /// and float returns; the reason picker also writes the last used index back through it.
    /// </summary>
    CheckPoint.SettingService mSettings = new CheckPoint.SettingService();
    /// <summary>
    /// When false, the "scanned before" label shows its default text whenever the item was scanned
    /// or counted earlier. When true, it shows only if the item appears in more than one row, with
    /// that row count filled into the text.
    /// </summary>
    public bool mWarnPreviousScan = false;
    public int mShownInNumberOfRows = 0;
    public bool mItemWasScannedBefore = false;
    
    /// <summary>
    /// Hides the stock frame, but only in the three counting modes.
    /// </summary>
    public bool mCountBlind = false;

    /// <summary>
    /// Set in OnAppearing from the ShowCostPrice setting. When true, every value calculation uses
    /// CostPrice instead of Price and the cost price frame stays visible.
    /// </summary>
    private bool showCostPrice = false;

    /// <summary>
    /// The picker entries are built from this list in order, so picker index i always refers to
    /// mReasonCodes[i]; ReasonCode_SelectedIndexChanged depends on that.
    /// </summary>
    public List<CheckPoint.ReasonCode> mReasonCodes = new List<CheckPoint.ReasonCode>(); // All reason codes
    public bool mIsCipherlabScanning = false;
    /// <summary>
    /// Only matters for Return rows. When true, the row's floatItemCount is used and shown with two
    /// decimals instead of itemCount.
    /// </summary>
    private bool useFloatOnReturns = false;
    /// <summary>
    /// Maps entity type keys to reason type values; only the neutral reason key is read from it.
    /// </summary>
    private Dictionary<string, string> mReasonTypes; // Used for stocktransactions
    /// <summary>
    /// Overwritten in the constructor by the ItemSourceType setting; "Dalvilia" switches on the
    /// last count frame and the stock event client.
    /// </summary>
    private string mSourceType = "SmartStore";
    /// <summary>
    /// Only created for the Dalvilia source type. displayItemData calls it only while
    /// LastCountFrame is visible, which happens only for that source type, so it is not null there.
    /// </summary>
    private Utilities.DalviliaStockEventClient mStockEventClient; // For stocktransactions from dalvilia

    public bool mIsZebraScanning = true;


    /// <summary>
    /// Display names in the same order as mReasonCodes, used as the picker's items source.
    /// </summary>
    List<string> reasonNames = new List<string>();
    /// <summary>
    /// Reason type that marks a reason as leaving stock unchanged; selecting such a reason zeroes
    /// the count and locks the count controls.
    /// </summary>
    private string mNeutralReasonType = ""; // Used for stocktransactions
    private bool mShowImages = true;
    private string mStockLocation = "";

    /// <summary>
    /// Taken from the useZebraScanner setting. When false, EnableZebraScanner and
    /// DisableZebraScanner both do nothing, so no barcode messages reach this page.
    /// </summary>
    private bool mEnableZebraScanner = true;

	/// <summary>
	/// Reads only settings that don't depend on mItem or mCountMode, because any assignment to
	/// those public fields happens after this constructor body has run; the mode-dependent settings
	/// are read later in OnAppearing.
	/// </summary>
	public CountRowPage()
    {
        InitializeComponent();

        // Only the exact text "false" disables scanning; any other stored value keeps it on.
        if (mSettings.getSetting("useZebraScanner", "true") == "false")
        {
            mEnableZebraScanner = false;
        }

        mSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");
        // The Dalvilia source type needs the stock event client for last count dates, hides the
        // brand frame and uses the configured stock location.
        if (mSourceType == "Dalvilia")
        {
            mStockEventClient = new Utilities.DalviliaStockEventClient();
            useFloatOnReturns = false; // To be removed when implemented in Dalvilia
            BrandFrame.IsVisible = false;
            mStockLocation = mSettings.getSetting("ItemStockLocation", "");
            string lsEntityTypes = mSettings.getSetting("EntityTypes", "");
            if (lsEntityTypes != "")
            {
                // The EntityTypes setting holds a JSON object of string pairs; a JSON null gives a
                // null dictionary, which takes the fallback branch below.
                mReasonTypes = JsonConvert.DeserializeObject<Dictionary<string, string>>(lsEntityTypes);
                if (mReasonTypes != null)
				{
                    // Precondition: the stored object must contain this key, because the
                    // dictionary indexer is used to read it.
                    mNeutralReasonType = mReasonTypes["ReasonCode.ReasonCode.NeutralReasonCode"];
                }
                else{
                    mNeutralReasonType = "786"; // Default neutral reason type from PDF file.
                    System.Diagnostics.Debug.WriteLine("Reasontypes from Settings - not found");
                }

            }
        }

        // Only "1" keeps images on; any other value makes displayItemData show the placeholder
        // image.
        if (mSettings.getSetting("ShowProductImages", "1") != "1")
        {
            mShowImages = false;
        }

    }

    /// <summary>
    /// Formats an amount string for display. The variable price text passes through unchanged and
    /// null gives an empty string. Whole-unit suffixes are dropped, then the currency from settings
    /// is added in front as a symbol for EUR, GBP and USD, or after the number as a code otherwise.
    /// </summary>
    private string setPriceText(string itemPrice)
    {
        if (itemPrice == null)
        {
            return "";
        }
        if (itemPrice == BrimeRia.Resources.Strings.AppResources.VariablePrice)
        {
            return BrimeRia.Resources.Strings.AppResources.VariablePrice;
        }

        string lsCurrency = mSettings.getSetting("Currency","");
        // Removes every ".00" and ",00", so "12.00" becomes "12" while "12,50" stays "12,50".
        string lsPrice = itemPrice.Replace(".00","").Replace(",00","");
        // With Currency "EUR", "12" becomes "€12"; with "SEK" the else branch gives "12 SEK".
        if (lsCurrency == "EUR")
        {
            lsPrice = "€" + lsPrice;
        }
        else if (lsCurrency == "GBP")
        {
            lsPrice = "£" + lsPrice;
        }
        else if (lsCurrency == "USD")
        {
            lsPrice = "$" + lsPrice;
        }
        else
        {
            lsPrice = lsPrice + " " + lsCurrency;
        }
        return lsPrice;
    }

	/// <summary>
	/// Stores the picked delivery date on the row as eight digits (year, month, day), the same
	/// format displayItemData parses back with ParseExact.
	/// </summary>
	private void DeliveryDate_DateSelected(object sender, DateChangedEventArgs e)
	{
		DateTime selectedDate = DeliveryDate.Date.Value;
		mItem.deliveryDate = selectedDate.ToString("yyyyMMdd");
	}

    /// <summary>
    /// Drops this page's barcode subscription while the page is hidden or gone; OnAppearing
    /// registers it again.
    /// </summary>
    private void DisableZebraScanner()
    {
        if (mEnableZebraScanner)
        {
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Unregister<LorvoTixMaui.Utilities.BarcodeScannedMessage>(this);
        }
    }

    /// <summary>
    /// Sends the enable message and registers the barcode handler. Registration is skipped when a
    /// handler already exists, so repeated appearances, such as returning from the alternative
    /// units page, don't add a second handler.
    /// </summary>
    private void EnableZebraScanner()
    {
        if (mEnableZebraScanner)
        {
            try
            {
                // Sent on every appearance before the registration check, so the enable message
                // goes out even when the handler is already registered.
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(new LorvoTixMaui.Utilities.EnableZebraMessage("Zebra enabled"));
                if (!CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.IsRegistered<LorvoTixMaui.Utilities.BarcodeScannedMessage>(this))
                {
                    // The handler runs for each scanned barcode while this page is registered;
                    // m.Value holds the scanned code.
                    CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Register<LorvoTixMaui.Utilities.BarcodeScannedMessage>(this, (r, m) =>
                    {
                        // Force entry field to lose focus (back colour won't change without this)
                        CountField.Unfocus();
                        // Toggling IsEnabled right after Unfocus is the same refresh step
                        // CountField_Unfocused performs.
                        CountField.IsEnabled = false;
                        CountField.IsEnabled = true;
                        // A scan that matches the shown item's responsId goes through the full
                        // plus logic. In AcceptTransfers mode that means a repeat scan jumps the
                        // count to the expected amount.
                        if (mItem.item.item.responsId == m.Value)
                        {
                            // Duplicated scan
                            PlusButton_Pressed(PlusButton, null);
                        }
                        else
                        {
                            // A different barcode is stored on the parent together with a flag and
                            // the page pops, leaving the parent to read them.
                            if (mParent != null)
                            {
                                mParent.mNewBarcodeScannedFromItemPage = true;
                                mParent.mBarcode = m.Value;
                                Navigation.PopAsync(true);
                            }
                            else if (mParentInRecommendedCount != null)
                            {
                                mParentInRecommendedCount.mNewBarcodeScannedFromItemPage = true;
                                mParentInRecommendedCount.mBarcode = m.Value;
                                Navigation.PopAsync(true);                               
                            }
                            else if (mParentInTransferRequest != null)
                            {
                                mParentInTransferRequest.mNewBarcodeScannedFromItemPage = true;
                                mParentInTransferRequest.mBarcode = m.Value;
                                Navigation.PopAsync(true);
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
        }
    }

    /// <summary>
    /// Stamps the row with milliseconds since the Unix epoch, computed from local time and stored
    /// as text, then unregisters scanning. This runs whenever the page is covered or popped,
    /// including when the alternative units page is pushed.
    /// </summary>
    protected override void OnDisappearing()
    {
        // Store changed count for later display in recentrows
        TimeSpan t = DateTime.Now.Subtract(new DateTime(1970, 1, 1));
        // TotalMilliseconds is a double, so the text can carry a fractional part.
        mItem.timestamp = t.TotalMilliseconds.ToString();

        base.OnDisappearing();
        DisableZebraScanner();
    }

    // Page can be used of several purposes, so need to set the context for display and behaviour
    private async Task displayItemData()
    {
        // Fills every label from mItem and the current mode. It is called on each appearance, so
        // values are always rebuilt from the row. An exception that escapes the inner try blocks
        // ends the fill early and writes its stack trace into Description.
        try
        {
            // Both are reset first because only some modes turn them back on below.
            AlternativeUnitsButton.IsVisible = false;
            LastCountFrame.IsVisible = false;
            // Each mode sets the page title. A few modes also show the last count frame, the
            // alternative units button or lock the entry; a mode not listed keeps the previous
            // title.
            switch (mCountMode)
            {
                case Utilities.CountMode.InventoryCount:
                case Utilities.CountMode.FullCount:
                case Utilities.CountMode.SupportedCount:
                    Title = BrimeRia.Resources.Strings.AppResources.CountAnItem;
                    if (mCountBlind)
                    {
                        StockFrame.IsVisible = false;
                    }
                    if (mSourceType == "Dalvilia")
                    {
                        LastCountFrame.IsVisible = true;
                    }
                    
                    break;
                case Utilities.CountMode.GoodsReceived:
                    Title = BrimeRia.Resources.Strings.AppResources.ReceiveAnItem;
                    break;
                case Utilities.CountMode.GoodsReceivedFromOrder:
                    Title = BrimeRia.Resources.Strings.AppResources.ReceiveAnItem;
                    break;
                case Utilities.CountMode.Campaigns:
                    Title = BrimeRia.Resources.Strings.AppResources.AddItemToCampaign;
                    break;
                case Utilities.CountMode.CustomerOrders:
                    Title = BrimeRia.Resources.Strings.AppResources.ItemForCustomerOrder;
                    break;
                case Utilities.CountMode.Ordering:
                    if (mItem.item.item.alternativeunits.Count > 0)
                    {
                        AlternativeUnitsButton.IsVisible = true;
                    }
                    Title = BrimeRia.Resources.Strings.AppResources.OrderAnItem;
                    if (mSourceType == "Dalvilia")
                    {
                        LastCountFrame.IsVisible = true;
                    }
                    // Ordering rows without a delivery date take the picker's current date, so an
                    // ordering row always carries one after this.
                    if (mItem.deliveryDate == "")
					{
						mItem.deliveryDate = DeliveryDate.Date.Value.ToString("yyyyMMdd");
					}
                    break;
                case Utilities.CountMode.Return:
                    Title = BrimeRia.Resources.Strings.AppResources.ReturnAnItem;
                    break;
                case Utilities.CountMode.StockAdjustments:
                    Title = BrimeRia.Resources.Strings.AppResources.AdjustStockOfItem;
                    if (mSourceType == "Dalvilia")
                    {
                        LastCountFrame.IsVisible = true;
                    }
                    break;
                case Utilities.CountMode.StoreTransfer:
                    Title = BrimeRia.Resources.Strings.AppResources.TransferAnItem;
                    break;
                case Utilities.CountMode.RequestForTransfer:
                    Title = BrimeRia.Resources.Strings.AppResources.TransferFromMainStoreToHere;
                    break;
                case Utilities.CountMode.AcceptTransfers:
                    Title = BrimeRia.Resources.Strings.AppResources.PickAnItem;
                    // The entry starts disabled in AcceptTransfers; the plus, minus and scan
                    // handlers set IsEnabled back to true when they finish.
                    CountField.IsEnabled = false;
                    break;
            }



            if (!mWarnPreviousScan)
            {
                // Counted rows are flagged even if they were not scanned before; AcceptTransfers
                // never shows the label.
                if ((mItemWasScannedBefore || mItem.hasBeenCounted) && ( mCountMode != Utilities.CountMode.AcceptTransfers))
                {
                    ItemScannedBefore.IsVisible = true;
                }
            }
            else
            {
                if (mShownInNumberOfRows > 1)
                {
                    // The X in the resource text is replaced with the row count, so three rows
                    // give the message with 3 in place of X.
                    string lsItemMessage = BrimeRia.Resources.Strings.AppResources.ItemAppearsXTimes.Replace("X", mShownInNumberOfRows.ToString());
                    ItemScannedBefore.Text = lsItemMessage;
                    ItemScannedBefore.IsVisible = true;
                }
            }
            ProductName.Text = mItem.item.item.ArticleName;

            // ArticleName2 wins. Otherwise the item number is shown only when it is shorter than
            // 14 characters, so a 13-character code appears while a 14-character one leaves Text2
            // unchanged.
            if (mItem.item.item.ArticleName2 != null && (mItem.item.item.ArticleName2 != ""))
            {
                Text2.Text = mItem.item.item.ArticleName2;
            }
            else {

                if (mItem.item.item.ItemNumber != null && mItem.item.item.ItemNumber.Length < 14)
                {
                    Text2.Text = mItem.item.item.ItemNumber; //Show EAN/barcode if short enough
                }

            }

            // The supplier frame is shown only when there is a non-empty ordering number.
            if (mItem.item.item.OrderingNumber != null && (mItem.item.item.OrderingNumber != ""))
            {
                SupplierFrame.IsVisible = true;

                SupplierRef.Text = mItem.item.item.OrderingNumber;
            }
            else
            {
                SupplierFrame.IsVisible = false;
            }



            Category.Text = mItem.item.item.ArticleHierarchyName;
            if (mItem.item.item.Description != null && (mItem.item.item.Description != ""))
            {
                Description.Text = mItem.item.item.Description;
            }

            UnitType.Text = mItem.item.item.selectedunitdescription;
            // Stock text swaps dots for commas, so "4.5" shows as "4,5". A null stock writes a
            // note into Description instead, and later null checks may append to that note.
            if (mItem.item.item.AvailableStock != null)
            {
                InStock.Text = mItem.item.item.AvailableStock.Replace(".", ",");
            }
            else
            {
                Description.Text = "Available stock is null";
            }

            // The location is appended in brackets, so stock "4,5" with location "A1" shows "4,5
            // (A1)".
            if (mItem.item.item.StockLocation != null && (mItem.item.item.StockLocation != ""))
            {
                InStock.Text += " (" + mItem.item.item.StockLocation + ")";
            }
            if (mItem.item.item.Price != null)
            {
                // The price goes through dot-to-comma, then strip ",00", then setPriceText:
                // "12.00" becomes "12,00", then "12", then "€12" with EUR.
                Price.Text = setPriceText(mItem.item.item.Price.Replace(".", ",").Replace(",00",""));
            }
            else
            {
                Description.Text += "Price is null";
            }

            // Cost price is formatted the same way when enabled; otherwise its frame is hidden.
            if (showCostPrice)
            {
                if (mItem.item.item.CostPrice != null)
                {
                    CostPrice.Text = setPriceText(mItem.item.item.CostPrice.Replace(".", ",").Replace(",00", ""));
                }
                else
                {
                    Description.Text += "Cost price is null";
                }
            }
            else
            {
                CostPriceFrame.IsVisible = false;
            }

            // Uses the stock event client to get the last count time, per variant when a variant
            // id exists and per article otherwise.
            if (LastCountFrame.IsVisible)
            {
                string? lsLastCountDate = null;
                try
                {
                    if (mItem.item.item.VariantId != null)
                    {
                        lsLastCountDate = await mStockEventClient.GetLastVariantCountDate(mStockLocation, mItem.item.item.ArticleId, mItem.item.item.VariantId);
                    }
                    else
                    {
                        lsLastCountDate = await mStockEventClient.GetLastCountDate(mStockLocation, mItem.item.item.ArticleId);
                    }

                    if (lsLastCountDate != null)
                    {
                        // The result is read as Unix seconds. A non-numeric value throws, and the
                        // empty catch below leaves LastCountDate as it was.
                        long timestampInSeconds = long.Parse(lsLastCountDate);
                        TimeZoneInfo shopTimeZone = TimeZoneInfo.Local; // Default to device's local time zone
                        try
                        {
                            // The ShopTimeZone setting names a system time zone and defaults to
                            // the device zone's standard name; if the lookup fails, the device
                            // zone is kept.
                            shopTimeZone = TimeZoneInfo.FindSystemTimeZoneById(mSettings.getSetting("ShopTimeZone", TimeZoneInfo.Local.StandardName));
                        }
                        catch (Exception ex)
                        {
							//Ignore. We have setup the timezone in the app settings.
						}

                        // Convert the Unix timestamp to a DateTimeOffset (UTC time)
                        DateTimeOffset utcDateTime = DateTimeOffset.FromUnixTimeSeconds(timestampInSeconds);

                        // Convert UTC time to shop's local time
                        DateTime localShopDateTime = utcDateTime.DateTime;
                        // The UTC wall time is shifted by the shop zone's offset at that moment,
                        // so 3600 seconds with a +02:00 offset shows 03:00 shop time.
                        TimeSpan utcOffset = shopTimeZone.GetUtcOffset(localShopDateTime); // Get the UTC offset for the shop's time zone
                        localShopDateTime = localShopDateTime + utcOffset; // Adjust the DateTime to the shop's time zone

                        // Format the date and time (or just the date)
                        LastCountDate.Text = localShopDateTime.ToString("dd.MM.yy HH:mm");
                    }
                    else
                    {
                        LastCountDate.Text = BrimeRia.Resources.Strings.AppResources.NeverCounted;
                    }
                }
                catch (Exception ex)
                {
                }
            }

            if (showCostPrice)
            {
                try
                {
                    // Total value is unit price times count, using cost price when showCostPrice
                    // is set and sale price otherwise. The count is floatItemCount when float
                    // returns are on, otherwise itemCount.
                    float lfCount = 0;
                    float lfValue = 0;
                    if (useFloatOnReturns)
                    {
                        lfCount = mItem.floatItemCount;
                    }
                    else
                    {
                        lfCount = mItem.itemCount;
                    }
                    if (mItem.item.item.CostPrice != null)
                    {
                        float lfPrice = 0;
                        // Commas become dots and the text is parsed with the invariant culture, so
                        // "2,50" reads as 2.5; an unparseable price leaves 0. With a count of 4
                        // the value is 10, formatted as 10.00 or 10,00 depending on the device
                        // culture, and setPriceText strips either suffix to give "€10".
                        float.TryParse(mItem.item.item.CostPrice.Replace(',','.'), NumberStyles.Float, CultureInfo.InvariantCulture, out lfPrice);
                        lfValue = lfPrice * lfCount;

                    }
                    Value.Text = setPriceText(lfValue.ToString("0.00"));
                }
                catch (Exception ex)
                {
                    Description.Text = "DisplayItemData - Showing cost price: " + ex.StackTrace;
                }

            }
            else
            {
                try
                {
                    float lfCount = 0;
                    float lfValue = 0;
                    if (useFloatOnReturns)
                    {
                        lfCount = mItem.floatItemCount;
                    }
                    else
                    {
                        lfCount = mItem.itemCount;
                    }
                    if (mItem.item.item.Price != null)
                    {
                        float lfPrice = 0;
                        float.TryParse(mItem.item.item.Price.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out lfPrice);
                        lfValue = lfPrice * lfCount;
                    }
                    // Same calculation with the sale price; the result also goes through
                    // setPriceText, so it carries the currency.
                    Value.Text = setPriceText(lfValue.ToString("0.00"));
                }
                catch (Exception ex)
                {
                    Description.Text = "DisplayItemData - Showing price: " + ex.Message;
                }

            }
            try
            {
                // A remote image is used only when a URL exists and images are enabled. Otherwise,
                // or if setting the source throws, the bundled placeholder is shown.
                if (mItem.item.item.ImageURL != null && (mItem.item.item.ImageURL != "") && mShowImages)
                {
                    RowImage.Source = mItem.item.item.ImageURL;
                }
                else
                {
                    RowImage.Source = "noimage.png";
                }
            }
            catch (Exception ex)
            {
                Description.Text = ex.Message;
                RowImage.Source = "noimage.png";
            }
            Brand.Text = mItem.item.item.BrandName;

            // Fills the count field by mode. RequestForTransfer edits expectedCount.
            // AcceptTransfers and GoodsReceivedFromOrder show "count/expected". Return uses two
            // decimals when float returns are on, and all other modes show itemCount.
            if (mCountMode == Utilities.CountMode.RequestForTransfer)
            {
                CountField.Text = mItem.expectedCount.ToString();
            }
            else if (mCountMode == Utilities.CountMode.AcceptTransfers || mCountMode == Utilities.CountMode.GoodsReceivedFromOrder)
            {
                CountField.Text = mItem.itemCount.ToString() + "/" + mItem.expectedCount.ToString();
                // The page turns green once the count reaches the expected amount, as with "5/5"
                // or "6/5"; "3/5" stays white. The plus, minus and Completed handlers repeat this
                // check.
                if (mItem.itemCount >= mItem.expectedCount)
                {
                    this.BackgroundColor = Colors.LightGreen; //Show green background when required quantity is met
                    CountFrame.BackgroundColor = Colors.LightGreen;
                }
                else
                {
                    this.BackgroundColor = Colors.White;
                    CountFrame.BackgroundColor = Colors.White; // Startup might have found earlier background, so set it white here.
                }
            }
            else if (mCountMode == Utilities.CountMode.Return)
            {
                if (useFloatOnReturns)
                {
                    CountField.Text = mItem.floatItemCount.ToString("0.00");
                }
                else
                {
                    CountField.Text = mItem.itemCount.ToString();
                }
            }
            else
            {
                //All other modes
                CountField.Text = mItem.itemCount.ToString();
            }

            //Special case for Ordering
            if (mCountMode == Utilities.CountMode.Ordering)
            {
                // Set minimum order amount
                if (mItem.item.item.minimumorderamount > mItem.itemCount)
                {
                    // Raises the ordered quantity to the item's minimum: a minimum of 6 with a
                    // count of 2 gives "6" and itemCount 6. This check ignores the selected unit,
                    // while the button and Completed handlers clamp only in the item's own unit.
                    CountField.Text = mItem.item.item.minimumorderamount.ToString("0");
                    mItem.itemCount = int.Parse(CountField.Text);
                }
                // Ordering specific delivery date
                if (mItem.deliveryDate != null && (mItem.deliveryDate != ""))
				{
					// Parses the eight-digit date stored by DeliveryDate_DateSelected or filled in
					// above; text in another format throws into the outer catch.
					DeliveryDate.Date = DateTime.ParseExact(mItem.deliveryDate, "yyyyMMdd", null);
                }
                DeliveryDate.IsVisible = true;
                DeliveryDateLabel.IsVisible = true;
                // Refreshes the unit line so it shows the base-unit total for the ordered
                // quantity.
                updateUnitscount(mItem.itemCount);
            }
            else
            {
                DeliveryDateLabel.IsVisible = false;
                DeliveryDate.IsVisible = false;
            }
            // If task is not wrapped, the entire application is waiting for this to finish before it displays the page :o (Releasemode)
            Task.Delay(200).ContinueWith(t => {
                // Focus is requested 200 ms later on the UI thread through the dispatcher. The
                // call is not awaited, so this method returns before focusing happens.
                Dispatcher.Dispatch(() => CountField.Focus());
            });

        }
        catch (Exception ex)
        {
            Description.Text = "General exception in displayItemData" + ex.StackTrace;
        }
    }

    /// <summary>
    /// Runs on each appearance. It re-enables scanning, reads the mode-dependent settings, prepares
    /// reasons for StockAdjustments and Return, then fills the page. Because the method is async
    /// void, exceptions are caught here and written to Description.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        EnableZebraScanner();
        try
        {
            // This runs after the constructor, so for a Return row the setting "1" turns float
            // counts on whatever the source type. Neither flag set here is ever set back to false
            // on this page.
            if (mCountMode == Utilities.CountMode.Return && mSettings.getSetting("useFloatOnReturns","")=="1")
            {
                useFloatOnReturns = true;
            }

            string? lsSettingValue = "";
            lsSettingValue = mSettings.getSetting("ShowCostPrice", "false");

            // Either "true" or "1" enables cost price.
            if (lsSettingValue == "true" || lsSettingValue == "1")
            {
                showCostPrice = true;
            }
            // Only stock adjustments and returns need a reason; other modes hide the picker frame.
            if (mCountMode == Utilities.CountMode.StockAdjustments || mCountMode == Utilities.CountMode.Return)
            {
                // Open reasoncodes up
                if (mReasonCodes != null && mReasonCodes.Count > 0)
                {
                    // Cleared first because OnAppearing runs again after returning from a pushed
                    // page.
                    reasonNames.Clear();
                    foreach (CheckPoint.ReasonCode rc in mReasonCodes)
                    {
                        reasonNames.Add(rc.reasonName); // Make a simple string list to use as itemssource for picker
                    }
                    ReasonCode.ItemsSource = reasonNames;
                    ReasonCode.Title = BrimeRia.Resources.Strings.AppResources.ReasonCode;
                    // A row with a stored reason code reselects the name that matches
                    // mItem.reason. A row without one gets the first reason, and the index change
                    // raises ReasonCode_SelectedIndexChanged, which writes that reason into the
                    // row.
                    if (mItem.reasoncode != null && (mItem.reasoncode != ""))
                    {
                        // Check for changed reasoncode in current row
                        foreach (CheckPoint.ReasonCode rc in mReasonCodes)
                        {
                            // A previously stored/auto-selected reason code
                            if (mItem.reason == rc.reasonName)
                            {
                                ReasonCode.SelectedItem = rc.reasonName;
                            }
                        }
                    }
                    else
                    {
                        ReasonCode.SelectedIndex = 0;
                    }
                }
                else
                {
                    // No reason codes retrieved
                    await DisplayAlert(BrimeRia.Resources.Strings.AppResources.NoReasonCodesTitle, BrimeRia.Resources.Strings.AppResources.NoReasonCodesMessage, BrimeRia.Resources.Strings.AppResources.OK);
                    // After the alert the page is popped.
                    await Navigation.PopAsync();
                }
            }
            else // No reason code needed for this count mode
            {
                ReasonCodeFrame.IsVisible = false;
            }
            await displayItemData();
        }
        catch (Exception ex)
        {
            Description.Text = ex.Message;
        }
    }

    /// <summary>
    /// Lowers the count by one and never goes below zero. Return uses float or integer counts with
    /// no floor. Other modes clamp ordering to the minimum and store request quantities in
    /// expectedCount.
    /// </summary>
    private void MinusButton_Pressed(object sender, EventArgs e)
    {
        // Stop processing new barcodes until finished
        CountField.IsEnabled = false;

        string lsNumberValue = CountField.Text;
        // In these modes the field shows "count/expected"; removing "/expected" leaves the count,
        // so "3/5" becomes "3".
        if (mCountMode == Utilities.CountMode.AcceptTransfers || mCountMode == Utilities.CountMode.GoodsReceivedFromOrder)
        {
            // Split away the requested amount bit
            string lsRequestedAmount = "/" + mItem.expectedCount.ToString();
            lsNumberValue = lsNumberValue.Replace(lsRequestedAmount, "");
        }
        else if (mCountMode == Utilities.CountMode.Return)
        {
            if (useFloatOnReturns)
            {
                // Support for decimals
                float lfCurrentCount = 0;
                float.TryParse(lsNumberValue.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out lfCurrentCount);
                // Only counts of 1 or more are reduced: 2.50 becomes 1.50, while 0.5 and 0 stay as
                // they are.
                if (lfCurrentCount >= 1)
                {
                    lfCurrentCount--;
                    mItem.floatItemCount = lfCurrentCount;
                    mItem.hasBeenCounted = true;
                    CountField.Text = lfCurrentCount.ToString("0.00");
                    // Prices here are parsed with a copy of the current culture whose currency
                    // decimal separator is a dot, and the value label gets the plain number
                    // without a currency.
                    CultureInfo numberprovider = (CultureInfo)CultureInfo.CurrentCulture.Clone();
                    numberprovider.NumberFormat.CurrencyDecimalSeparator = ".";
                    if (showCostPrice)
                    {
                        if (mItem.item.item.CostPrice != null)
                        {
                            try
                            {
                                float lfValue = float.Parse(mItem.item.item.CostPrice.Replace(',', '.'), NumberStyles.Any, numberprovider) * mItem.floatItemCount;
                                Value.Text = lfValue.ToString("0.00");
                            }
                            catch (Exception ex)
                            {
                                Description.Text = "Costprice is null in minus pressed";
                            }

                        }
                    }
                    else
                    {
                        if (mItem.item.item.Price != null)
                        {
                            try
                            {
                                float lfValue = float.Parse(mItem.item.item.Price.Replace(',', '.'), NumberStyles.Any, numberprovider) * mItem.floatItemCount;
                                Value.Text = lfValue.ToString("0.00");
                        }
                            catch (Exception ex)
                            {
                                Description.Text = "Price is null in minus pressed";
                            }
                        }
                    }
                }
                // Called even when nothing was subtracted, so the unit line always matches the
                // shown count.
                updateUnitscount(lfCurrentCount);
            }
            else
            {
                // Integers only
                int num = 1;
                // TryParse writes 0 on failure, so the initial 1 doesn't survive bad text and
                // nothing is subtracted. Negative text such as "-4" is made positive first, giving
                // 3.
                int.TryParse(lsNumberValue, out num);
                if (num < 0)
                {
                    num = num * -1;
                }
                if (num > 0)
                {
                    num--;
                    mItem.itemCount = num;
                    mItem.hasBeenCounted = true;
                    CountField.Text = num.ToString();

                    CultureInfo numberprovider = (CultureInfo)CultureInfo.CurrentCulture.Clone();
                    numberprovider.NumberFormat.CurrencyDecimalSeparator = ".";
                    if (showCostPrice)
                    {
                        if (mItem.item.item.CostPrice != null)
                        {
                            try
                            {
                                float lfValue = float.Parse(mItem.item.item.CostPrice.Replace(',', '.'), NumberStyles.Any, numberprovider) * mItem.itemCount;
                                Value.Text = lfValue.ToString("0.00");
                            }
                            catch (Exception ex)
                            {
                                Description.Text = "Costprice is null in Minus pressed";
                            }

                        }
                    }
                    else
                    {
                        if (mItem.item.item.Price != null)
                        {
                            try
                            {
                                float lfValue = float.Parse(mItem.item.item.Price.Replace(',', '.'), NumberStyles.Any, numberprovider) * mItem.itemCount;
                                Value.Text = lfValue.ToString("0.00");
                            }
                            catch (Exception ex)
                            {
                                Description.Text = "Price is null in minus pressed";
                            }
                        }

                    }
                }
                updateUnitscount(num);
            }
            // Allow again
            CountField.IsEnabled = true;
            return;
        }

        // Same parse as above: bad text becomes 0, and "-4" becomes 4 and then 3.
        int liCount = 1;
        int.TryParse(lsNumberValue, out liCount);
        if (liCount < 0)
        {
            liCount = liCount * -1;
        }
        if (liCount > 0)
        {
            liCount--;
            // Set minimum order amount
            if (mCountMode == Utilities.CountMode.Ordering && (mItem.item.item.unittype == mItem.item.item.selectedunittype)) // Only for item unit
            {
                // Ordering in the item's own unit can't go below the minimum: with a minimum of 6,
                // pressing minus at 6 gives 5, which is raised back to 6. In any other selected
                // unit there is no floor.
                int liMinimumOrderAmount = (int)mItem.item.item.minimumorderamount;
                if (liCount < liMinimumOrderAmount)
                {
                    liCount = liMinimumOrderAmount;
                }
            }
            // In RequestForTransfer the edited number is the requested quantity, so it goes to
            // expectedCount and itemCount is left alone.
            if (mCountMode == Utilities.CountMode.RequestForTransfer)
            {
                mItem.expectedCount = liCount;
            }
            else
            {
                mItem.itemCount = liCount;
            }
            mItem.hasBeenCounted = true;
            if (mCountMode == Utilities.CountMode.AcceptTransfers || mCountMode == Utilities.CountMode.GoodsReceivedFromOrder)
            {
                CountField.Text = liCount.ToString() + "/" + mItem.expectedCount.ToString();
                if (liCount >= mItem.expectedCount)
                {
                    this.BackgroundColor = Colors.LightGreen; //Show green background when required quantity is met
                    CountFrame.BackgroundColor = Colors.LightGreen;
                }
                else
                {
                    this.BackgroundColor = Colors.White;
                    CountFrame.BackgroundColor = Colors.White; // Startup might have found earlier background, so set it white here.
                }
            }
            else
            {
                CountField.Text = liCount.ToString();
            }

            // The value uses mItem.itemCount and a price parsed invariantly after comma-to-dot,
            // and is shown without a currency.
            if (showCostPrice)
            {
                if (mItem.item.item.CostPrice != null)
                {
                    try
                    {
                        float lfPrice = 0;
                        float.TryParse(mItem.item.item.CostPrice.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out lfPrice);
                        float lfValue = lfPrice * mItem.itemCount;
                        Value.Text = lfValue.ToString("0.00");
                    }
                    catch (Exception ex)
                    {
                        Description.Text = "Costprice is null in minus pressed";
                    }

                }
            }
            else
            {
                if (mItem.item.item.Price != null)
                {
                    try
                    {
                        float lfPrice = 0;
                        float.TryParse(mItem.item.item.Price.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out lfPrice);
                        float lfValue = lfPrice * mItem.itemCount;
                        Value.Text = lfValue.ToString("0.00");
                    }
                    catch (Exception ex)
                    {
                        Description.Text = "Price is null in minus pressed";
                    }
                }

            }
        }
        // Runs even at zero, so the unit line reflects the unchanged count.
        updateUnitscount(liCount);
        // Allow again
        CountField.IsEnabled = true;
    }

    /// <summary>
    /// Shows the selected unit, plus the total in base units when one selected unit holds more than
    /// one: 3 units of 12 give "description (36 unittype)". A missing size leaves the plain
    /// description.
    /// </summary>
    private void updateUnitscount(int currentCount)
    {
        try
        {
            int num = 1;
            if (mItem.item.item.selectednumberinunit != null)
            {
                // Text with a non-zero fraction or other unparseable text makes TryParse return
                // false and set 0, which also falls through to the plain description.
                int.TryParse(mItem.item.item.selectednumberinunit.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out num);
            }
            if (num > 1)
            {
                int count = currentCount * num;
                UnitType.Text = mItem.item.item.selectedunitdescription + " (" + count.ToString() + " " + mItem.item.item.unittype + ")";
            }
            else
            {
                UnitType.Text = mItem.item.item.selectedunitdescription;
            }
        }
        catch (Exception ex)
        {
            Description.Text = "updateUnitsCount: " + ex.StackTrace;
        }
    }


    /// <summary>
    /// Float overload used for decimal return counts. The rule is the same, but the size may be
    /// fractional and the total is shown with two decimals: 1.5 times 12 gives "18.00".
    /// </summary>
    private void updateUnitscount(float currentCount)
    {
        float num = 1;
        if (mItem.item.item.selectednumberinunit != null)
        {
            float.TryParse(mItem.item.item.selectednumberinunit.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out num);
        }
        // A size of 1 or less, including an unparseable one that left 0, shows only the
        // description.
        if (num > 1)
        {
            float count = currentCount * num;
            UnitType.Text = mItem.item.item.selectedunitdescription + " (" + count.ToString("0.00") + " " + mItem.item.item.unittype + ")";
        }
        else
        {
            UnitType.Text = mItem.item.item.selectedunitdescription;
        }
    }


    /// <summary>
    /// Raises the count by one, or in AcceptTransfers and GoodsReceivedFromOrder jumps straight to
    /// the expected quantity. Return uses float or integer counts, Ordering is clamped up to its
    /// minimum, and RequestForTransfer edits expectedCount. The scan handler also calls this when
    /// the same item is scanned again.
    /// </summary>
    private void PlusButton_Pressed(object sender, EventArgs e)
    {
        // Stop processing new barcodes until finished
        CountField.IsEnabled = false;
        string lsNumberValue = CountField.Text;
        // Text shorter than six characters after removing "/expected" is accepted, so "99999"
        // still increments to 100000. After that, presses change nothing except re-enabling the
        // field.
        if (lsNumberValue.Replace("/" + mItem.expectedCount.ToString(), "").Length < 6) // Shouldn't be more than 999 items at one time, though could be decimal at some point (weighted).
        {
            if (mCountMode == Utilities.CountMode.Return)
            {
                if (useFloatOnReturns)
                {
                    // Support for decimals
                    float lfCurrentCount = 0;
                    // Unparseable text counts as 0, so plus gives 1.00; "2,5" is read as 2.5 and
                    // becomes 3.50.
                    float.TryParse(lsNumberValue.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out lfCurrentCount);
                    lfCurrentCount++;
                    mItem.floatItemCount = lfCurrentCount;
                    mItem.hasBeenCounted = true;
                    CountField.Text = lfCurrentCount.ToString("0.00");
                    if (showCostPrice)
                    {
                        if (mItem.item.item.CostPrice != null)
                        {
                            try
                            {
                                float lfNumberPrice = 0;
                                float.TryParse(mItem.item.item.CostPrice.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out lfNumberPrice);
                                float lfValue = lfNumberPrice * mItem.floatItemCount;
                                Value.Text = setPriceText(lfValue.ToString("0.00"));
                            }
                            catch (Exception ex)
                            {
                                Description.Text = "Costprice is null in plus pressed";
                            }

                        }
                    }
                    else
                    {
                        if (mItem.item.item.Price != null)
                        {
                            try
                            {
                                float lfPrice = 0;
                                float.TryParse(mItem.item.item.Price.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out lfPrice);
                                float lfValue = lfPrice * mItem.floatItemCount;
                                Value.Text = setPriceText(lfValue.ToString("0.00"));
                            }
                            catch (Exception ex)
                            {
                                Description.Text = "Price is null in plus pressed";
                            }
                        }

                    }
                    updateUnitscount(lfCurrentCount);
                }
                else
                {
                    // Only support for integers
                    int num = 1;
                    // Bad text becomes 0 and then 1; "-4" becomes 4 and then 5.
                    int.TryParse(lsNumberValue, out num);
                    if (num < 0)
                    {
                        num = num * -1;
                    }
                    num++;
                    mItem.itemCount = num;
                    mItem.hasBeenCounted = true;
                    CountField.Text = num.ToString();
                    if (showCostPrice)
                    {
                        if (mItem.item.item.CostPrice != null)
                        {
                            try
                            {
                                float lfNum = 0;
                                float.TryParse(mItem.item.item.CostPrice.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out lfNum);
                                float lfValue = lfNum * mItem.itemCount;
                                Value.Text = setPriceText(lfValue.ToString("0.00"));
                            }
                            catch (Exception ex)
                            {
                                Description.Text = "Costprice is null in plus pressed";
                            }
                        }
                    }
                    else
                    {
                        if (mItem.item.item.Price != null)
                        {
                            try
                            {
                                float lfNum = 0;
                                float.TryParse(mItem.item.item.Price.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out lfNum);
                                float lfValue = lfNum * mItem.itemCount;
                                Value.Text = setPriceText(lfValue.ToString("0.00"));
                            }
                            catch (Exception ex)
                            {
                                Description.Text = "Price is null in plus pressed";
                            }
                        }
                    }
                    updateUnitscount(num);
                }
            }
            else
            {
                if (mCountMode == Utilities.CountMode.AcceptTransfers || mCountMode == Utilities.CountMode.GoodsReceivedFromOrder)
                {
                    // Split away the requested amount bit
                    string lsRequestedAmount = "/" + mItem.expectedCount.ToString();
                    lsNumberValue = lsNumberValue.Replace(lsRequestedAmount, "");
                }
                int num = 1;
                int.TryParse(lsNumberValue, out num);
                if (num < 0)
                {
                    num = num * -1;
                }
                if (mCountMode == Utilities.CountMode.AcceptTransfers || mCountMode == Utilities.CountMode.GoodsReceivedFromOrder)
                {
                    // One press fills the whole expected amount, so "2/5" becomes "5/5" and the
                    // page turns green.
                    num = mItem.expectedCount;
                }
                else
                {
                    num++;
                }

                // Set minimum order amount
                if (mCountMode == Utilities.CountMode.Ordering && (mItem.item.item.unittype == mItem.item.item.selectedunittype)) // Only for item unit
                {
                    // With a minimum of 6 and a count of 0, the first press gives 6 rather than 1;
                    // this applies only when ordering in the item's own unit.
                    int liMinimumOrderAmount = (int)mItem.item.item.minimumorderamount;
                    if (num < liMinimumOrderAmount)
                    {
                        num = liMinimumOrderAmount;
                    }
                }
                // As in the minus handler, request quantities go to expectedCount.
                if (mCountMode == Utilities.CountMode.RequestForTransfer)
                {
                    mItem.expectedCount = num;
                }
                else
                {
                    mItem.itemCount = num;
                }
                mItem.hasBeenCounted = true;
                if (mCountMode == Utilities.CountMode.AcceptTransfers || mCountMode == Utilities.CountMode.GoodsReceivedFromOrder)
                {
                    CountField.Text = num.ToString() + "/" + mItem.expectedCount.ToString();
                    if (num >= mItem.expectedCount)
                    {
                        this.BackgroundColor = Colors.LightGreen; //Show green background when required quantity is met
                        CountFrame.BackgroundColor = Colors.LightGreen;
                    }
                    else
                    {
                        this.BackgroundColor = Colors.White;
                        CountFrame.BackgroundColor = Colors.White; // Startup might have found earlier background, so set it white here.
                    }
                }
                else
                {
                    CountField.Text = num.ToString();
                }
                // The value text here goes through setPriceText, so unlike the minus and Completed
                // handlers it carries the currency.
                if (showCostPrice)
                {
                    if (mItem.item.item.CostPrice != null)
                    {
                        try
                        {
                            float lfNumberOfCostprice = 0;
                            float.TryParse(mItem.item.item.CostPrice.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out lfNumberOfCostprice);
                            float lfValue = lfNumberOfCostprice * mItem.itemCount;
                            Value.Text = setPriceText(lfValue.ToString("0.00"));
                        }
                        catch (Exception ex)
                        {
                            Description.Text = "Costprice is null in plus pressed";
                        }

                    }
                }
                else
                {
                    if (mItem.item.item.Price != null)
                    {
                        try
                        {
                            float lfPrice = 0;
                            float.TryParse(mItem.item.item.Price.Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture, out lfPrice);
                            float lfValue = lfPrice * mItem.itemCount;
                            Value.Text = setPriceText(lfValue.ToString("0.00"));
                        }
                        catch (Exception ex)
                        {
                            Description.Text = "Price is null in plus pressed";
                        }
                    }

                }
                // Refreshes the base-unit total for the new count.
                updateUnitscount(num);

            }
        }
        // Allow again
        CountField.IsEnabled = true;
    }

    /// <summary>
    /// Copies the picked reason into the row and saves its index as LastUsedReasonCode. The lookup
    /// relies on the picker order matching mReasonCodes.
    /// </summary>
    private void ReasonCode_SelectedIndexChanged(object sender, EventArgs e)
    {
        int reasonCodeIndex = ReasonCode.SelectedIndex;
        mSettings.saveIntSetting("LastUsedReasonCode", reasonCodeIndex);
        mItem.reasoncode = mReasonCodes[reasonCodeIndex].reasonCode;
        mItem.reason = mReasonCodes[reasonCodeIndex].reasonName;
        mItem.reasoncodetype = mReasonCodes[reasonCodeIndex].reasonType;

        // A neutral reason forces the count to 0 and disables plus, minus and the entry. Any other
        // reason enables them again, which restores editing but not the earlier count.
        if (mItem.reasoncodetype == mNeutralReasonType)
		{
			// If reasoncodetype equals the Neutral type, no changes should be made to stock.
			CountField.Text = "0";
			if (useFloatOnReturns) { 
				mItem.floatItemCount = 0;
			}
			else
			{
                mItem.itemCount = 0;
            }
			PlusButton.IsEnabled = false;
			MinusButton.IsEnabled=false;
            CountField.IsEnabled = false;
		}
		else
		{
			PlusButton.IsEnabled = true;
			MinusButton.IsEnabled = true;
            CountField.IsEnabled = true;
		}
    }

    /// <summary>
    /// Opens the alternative units page with the row's item. This page's OnDisappearing then stamps
    /// the row and unregisters scanning; on return, OnAppearing registers again and redraws from
    /// mItem.
    /// </summary>
    private async void AlternativeUnitsButton_Pressed(object sender, EventArgs e)
    {
        AlternativeUnitsPage alternativeunitspage = new AlternativeUnitsPage();
        alternativeunitspage.mItem = mItem.item; // Send the ItemCountRow.Item only
        await Navigation.PushAsync(alternativeunitspage);
    }
    /// <summary>
    /// Selects the whole entry text on focus so that typing replaces the count; the work is queued
    /// on the dispatcher rather than run inline.
    /// </summary>
    private void CountField_Focused(object sender, FocusEventArgs e)
    {
        Dispatcher.Dispatch(() =>
        {
            CountField.CursorPosition = 0;
            CountField.SelectionLength = (CountField.Text == null ? 0 : CountField.Text.Length);
            // In AcceptTransfers the "count/expected" text is replaced by the bare count for
            // editing; the selection length above was taken from the longer text.
            if (mCountMode == Utilities.CountMode.AcceptTransfers)
            {
                // Need to dig out the count when arriving in mode
                CountField.Text = mItem.itemCount.ToString();
            }
        });
    }

    /// <summary>
    /// Applies typed text: parses it by mode, makes negatives positive, clamps ordering, stores the
    /// number, refreshes the value and unit labels and pops the page. Empty, too long or
    /// unparseable text restores the stored count and keeps the page open.
    /// </summary>
    private async void CountField_Completed(object sender, EventArgs e)
    {
        // Stop processing new barcodes until finished
        CountField.IsEnabled = false;
        CountField.IsEnabled = true;
        // Fallback values shown when the text is rejected.
        int num = mItem.itemCount;
        float lfNum = mItem.floatItemCount;
        if (CountField.Text.Length > 0)
        {
            // Same length rule as the plus button: "12/5" becomes "12" and is accepted, while six
            // or more characters restore num.
            if (CountField.Text.Replace("/" + mItem.expectedCount.ToString(), "").Length < 6)
            {
                // Shouldn't be more than 999 items at one time, though could be decimal at some point (weighted).
                string lsNum = CountField.Text;
                if (mCountMode == Utilities.CountMode.Return)
                {
                    if (useFloatOnReturns)
                    {
                        // A comma is read as the decimal separator, so "2,5" stores 2.5 and shows
                        // "2.50".
                        if (!float.TryParse(lsNum.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out lfNum))
                        {
                            CountField.Text = mItem.floatItemCount.ToString("0.00"); // Not a number: keep the count
                            return;
                        }
                        if (lfNum < 0)
                        {
                            lfNum = lfNum * -1;
                        }
                        mItem.floatItemCount = lfNum;
                        mItem.hasBeenCounted = true;
                        CountField.Text = lfNum.ToString("0.00");
                        CultureInfo numberprovider = (CultureInfo)CultureInfo.CurrentCulture.Clone();
                        numberprovider.NumberFormat.CurrencyDecimalSeparator = ".";
                        if (showCostPrice)
                        {
                            if (mItem.item.item.CostPrice != null)
                            {
                                try
                                {
                                    float lfValue = float.Parse(mItem.item.item.CostPrice.Replace(',', '.'), NumberStyles.Any, numberprovider) * mItem.floatItemCount;
                                    Value.Text = lfValue.ToString("0.00");
                                }
                                catch (Exception ex)
                                {
                                    Description.Text = "Costprice is null in count set";
                                }

                            }
                        }
                        else
                        {
                            if (mItem.item.item.Price != null)
                            {
                                try
                                {
                                    float lfValue = float.Parse(mItem.item.item.Price.Replace(',', '.'), NumberStyles.Any, numberprovider) * mItem.floatItemCount;
                                    Value.Text = lfValue.ToString("0.00");
                                }
                                catch (Exception ex)
                                {
                                    Description.Text = "Price is null in count set";
                                }
                            }
                        }
                        updateUnitscount(lfNum);
                        // A valid entry finishes the row and returns to the parent page.
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        // Both separators are removed before integer parsing, so "1.000" and
                        // "1,000" both become 1000.
                        lsNum = lsNum.Replace(",", "").Replace(".", "");
                        if (!int.TryParse(lsNum, out num))
                        {
                            CountField.Text = mItem.itemCount.ToString(); // Not a number: keep the count
                            return;
                        }
                        if (num < 0)
                        {
                            num = num * -1;
                        }
                        mItem.itemCount = num;
                        mItem.hasBeenCounted = true;
                        CountField.Text = num.ToString();
                        CultureInfo numberprovider = (CultureInfo)CultureInfo.CurrentCulture.Clone();
                        numberprovider.NumberFormat.CurrencyDecimalSeparator = ".";
                        if (showCostPrice)
                        {
                            if (mItem.item.item.CostPrice != null)
                            {
                                try
                                {
                                    float lfValue = float.Parse(mItem.item.item.CostPrice.Replace(',', '.'), NumberStyles.Any, numberprovider) * mItem.itemCount;
                                    Value.Text = lfValue.ToString("0.00");
                                }
                                catch (Exception ex)
                                {
                                    Description.Text = "Costprice is null in count set";
                                }

                            }
                        }
                        else
                        {
                            if (mItem.item.item.Price != null)
                            {
                                try
                                {
                                    float lfValue = float.Parse(mItem.item.item.Price.Replace(',', '.'), NumberStyles.Any, numberprovider) * mItem.itemCount;
                                    Value.Text = lfValue.ToString("0.00");
                                }
                                catch (Exception ex)
                                {
                                    Description.Text = "Price is null in count set";
                                }
                            }
                        }
                        updateUnitscount(num);
                        await Navigation.PopAsync();
                    }
                }
                else
                {
                    // Separators are stripped before "/expected" is removed; with expected 5,
                    // "3/5" still becomes "3".
                    lsNum = lsNum.Replace(",", "").Replace(".", "");
                    if (mCountMode == Utilities.CountMode.AcceptTransfers || mCountMode == Utilities.CountMode.GoodsReceivedFromOrder)
                    {
                        // Split away the requested amount bit
                        string lsRequestedAmount = "/" + mItem.expectedCount.ToString();
                        lsNum = lsNum.Replace(lsRequestedAmount, "");
                    }
                    if (!int.TryParse(lsNum, out num))
                    {
                        CountField.Text = mItem.itemCount.ToString(); // Not a number: keep the count
                        return;
                    }
                    if (num < 0)
                    {
                        num = num * -1;
                    }
                    // Set minimum order amount
                    if (mCountMode == Utilities.CountMode.Ordering && (mItem.item.item.unittype == mItem.item.item.selectedunittype)) // Only for item unit
                    {
                        // Same floor as the buttons: typing 2 with a minimum of 6 stores 6.
                        int liMinimumOrderAmount = (int)mItem.item.item.minimumorderamount;
                        if (num < liMinimumOrderAmount)
                        {
                            num = liMinimumOrderAmount;
                        }
                    }
                    if (mCountMode == Utilities.CountMode.RequestForTransfer)
                    {
                        mItem.expectedCount = num;
                    }
                    else
                    {
                        mItem.itemCount = num;
                    }
                    mItem.hasBeenCounted = true;
                    // Same green rule as displayItemData and the buttons, checked against the
                    // number just stored.
                    if (mCountMode == Utilities.CountMode.AcceptTransfers || mCountMode == Utilities.CountMode.GoodsReceivedFromOrder)
                    {
                        CountField.Text = num.ToString() + "/" + mItem.expectedCount.ToString();
                        if (num >= mItem.expectedCount)
                        {
                            this.BackgroundColor = Colors.LightGreen; //Show green background when required quantity is met
                            CountFrame.BackgroundColor = Colors.LightGreen;
                        }
                        else
                        {
                            this.BackgroundColor = Colors.White;
                            CountFrame.BackgroundColor = Colors.White; // Startup might have found earlier background, so set it white here.
                        }
                    }
                    else
                    {
                        CountField.Text = num.ToString();
                    }

                    // The value label gets the plain number without a currency, as in the minus
                    // handler.
                    CultureInfo numberprovider = (CultureInfo)CultureInfo.CurrentCulture.Clone();
                    numberprovider.NumberFormat.CurrencyDecimalSeparator = ".";
                    if (showCostPrice)
                    {
                        if (mItem.item.item.CostPrice != null)
                        {
                            try
                            {
                                float lfValue = float.Parse(mItem.item.item.CostPrice.Replace(',', '.'), NumberStyles.Any, numberprovider) * mItem.itemCount;
                                Value.Text = lfValue.ToString("0.00");
                            }
                            catch (Exception ex)
                            {
                                Description.Text = "Costprice is null in count set";
                            }

                        }
                    }
                    else
                    {
                        if (mItem.item.item.Price != null)
                        {
                            try
                            {
                                float lfValue = float.Parse(mItem.item.item.Price.Replace(',', '.'), NumberStyles.Any, numberprovider) * mItem.itemCount;
                                Value.Text = lfValue.ToString("0.00");
                            }
                            catch (Exception ex)
                            {
                                Description.Text = "Price is null in count set";
                            }
                        }
                    }
                    updateUnitscount(num);
                    // Pops only after the row and labels are updated, so the parent sees the
                    // stored count.
                    await Navigation.PopAsync();
                }

            }
            else
            {
                // Over-long text is replaced by the stored itemCount.
                CountField.Text = num.ToString();
            }
        }
        else
        {
            // Empty text is replaced by the stored itemCount.
            CountField.Text = num.ToString();
        }
    }
    /// <summary>
    /// Toggles IsEnabled after the entry loses focus, the same step the scan handler takes after
    /// unfocusing.
    /// </summary>
    private void CountField_Unfocused(object sender, FocusEventArgs e)
    {
        CountField.IsEnabled = false;
        CountField.IsEnabled = true;
    }
}
