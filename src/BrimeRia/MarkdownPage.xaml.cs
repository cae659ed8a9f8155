using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.ApplicationModel;
using CheckPoint;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using LorvoTixMaui;
using LorvoTixMaui.Utilities;
using BrimeRia.Zebra;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using BrimeRia.Resources.Strings;
namespace BrimeRia;

[XamlCompilation(XamlCompilationOptions.Compile)]

public partial class MarkdownPage : ContentPage
{
    private CheckPoint.CheckPointItem mScannedItem = null;
    private SettingService mSettings = new SettingService();
    public CheckPointItem mItem = null;
    private CheckPoint.BOSearchClient mItemClient;
    public string mBarcode = "";
    string mServerIP;
    string mStoreID;
    string mUserName;
    string mPassword;
    string mCompany;
    string mItemSourceType;
    protected System.Timers.Timer mAutoFocusTimer;
    private bool mIsScanningWithHardwareScanner;
    private bool mScanAlertIsShowing;
    private string mPriceCode = "";
    private string mNewPrice = "";
    private bool mShowImages = true;
    private bool mEnableZebraScanner = true;

    /// <summary>
    /// Loads the xaml-page, and retrieve the settings needed for the itemlookup
    /// </summary>
    public MarkdownPage()
    {
        InitializeComponent();
        // Only the exact text "false" turns the hardware scanner off.
        if(mSettings.getSetting("useZebraScanner", "true") == "false")
        {
            mEnableZebraScanner = false;
        }
        mItemSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");
        mServerIP = mSettings.getSetting("ItemServerAddress", "");
        mStoreID = mSettings.getSetting("ItemStoreNumber", "");
        mUserName = mSettings.getSetting("ItemUserName", "");
        mPassword = mSettings.getSetting("ItemPassword", "");
        if(mSettings.getSetting("ShowProductImages", "1") != "1")
        {
            mShowImages = false;
        }

        // The item client is only built for SmartStore or Dalvilia. With any other source
        // mItemClient stays null and a scan fails on the search call.
        if (mItemSourceType == "SmartStore")
        {
            mCompany = mSettings.getSetting("ItemCompany", "");
            string UserNameForRouter = mSettings.getSetting("UserNameForRouter", "");
            string PasswordForRouter = mSettings.getSetting("PasswordForRouter", "");
            bool isLocallyInstalled = false;
            if(mSettings.getSetting("SmartStoreIsLocallyInstalled", "0") == "1")
            {
                isLocallyInstalled = true;
            }
            mItemClient = new CheckPoint.CSRestClient(mServerIP, mUserName, mPassword, mStoreID, mCompany, UserNameForRouter, PasswordForRouter, isLocallyInstalled);
        }
        else if (mItemSourceType == "Dalvilia")
        {
            string location = mSettings.getSetting("ItemStockLocation", "");
            string loginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");
            string subUser = mSettings.getSetting("SubUserName", "");
            mItemClient = new CheckPoint.DalviliaRestClient(loginType, mUserName, subUser, mPassword, location, mStoreID, AppResources.DalviliaAllShops);
        }
    }
    /// <summary>
    /// Sends a message to the LorvoTixMaui (in MainPage.xaml.cs) that it should disregard scanner input, then unregister the handler
    /// </summary>
    private void DisableZebraScanner()
    {
        // The enable and disable paths both check the same flag, so a page that never registered
        // never unregisters.
        if(mEnableZebraScanner)
        {
            WeakReferenceMessenger.Default.Send(new DisableZebraMessage("Zebra disabled"));
            WeakReferenceMessenger.Default.Unregister<BarcodeScannedMessage>(this);
        }
    }
    /// <summary>
    /// Sends a message to the LorvoTixMaui (in MainPage.xaml.cs) that it should accept scanner input, then register the handler locally
    /// </summary>
    private void EnableZebraScanner()
    {
        if (mEnableZebraScanner)
        {
            try
            {
                WeakReferenceMessenger.Default.Send(new EnableZebraMessage("Zebra enabled"));
                WeakReferenceMessenger.Default.Register<BarcodeScannedMessage>(this, (r, m) =>
                {
                    handleScan(m.Value);
                });
            }
            catch(Exception)
            {
            }
        }
    }
    /// <summary>
    /// Disables the scanner when the page disappears
    /// </summary>
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        DisableZebraScanner();
    }
    /// <summary>
    /// Enables Zebra Scanner and initializes the default picker value, and contents of the picker, also sets the selected item if one has already been selected
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        EnableZebraScanner();
        // The camera scan button is enabled only when the setting is something other than "No".
        if (mSettings.getSetting("UseCameraScanner", "No") == "No")
        {
            ScanButton.IsEnabled = false;
        }
        if (mItem != null)
        {
            string currency = " " + mSettings.getSetting("Currency", "EUR");
            SelectedProduct.Text = mItem.item.ArticleName;
            SelectedProductPrice.Text = mItem.item.Price?.Replace(".", ",") + currency;
            SelectedProductText2.Text = mItem.item.ArticleName2;
            restrictDiscountValue();
            updateResultingPrice();
            PrintButton.IsEnabled = true;
        }
        // The picker options are rebuilt and reset to percent every time the page appears. The
        // price computed above used the earlier index.
        var markdownOptions = new List<string>();
        markdownOptions.Add(AppResources.Markdown_MarkdownValuePercent);
        markdownOptions.Add(AppResources.Markdown_MarkdownValueAmount);
        markdownOptions.Add(AppResources.Markdown_MarkdownValueNewPrice);
        TypePicker.ItemsSource = markdownOptions;
        TypePicker.SelectedIndex = 0;
    }
    /// <summary>
    /// Invoked by the SearchButton in the xaml file when it is pressed, opens a search page, and passes a reference to this page as the caller which will be used to set the
    /// page's item from the search page.
    /// </summary>
    async void SearchButton_Pressed(System.Object sender, System.EventArgs e)
    {
        // An item chosen in the search has no price code.
        mPriceCode = "";
        SearchToMarkdownPage tempPage = new SearchToMarkdownPage();
        tempPage.mCaller = this;
        await Navigation.PushAsync(tempPage);
    }
    /// <summary>
    /// Invoked by the ProductSelectButton in the xaml file when it is pressed, opens a search page, and passes a reference to this page as the caller which will be used to set the
    /// page's item from the search page.
    /// </summary>
    async void ProductSelectButton_Pressed(System.Object sender, System.EventArgs e)
    {
        // An item chosen in the search has no price code.
        mPriceCode = "";
        SearchToMarkdownPage tempPage = new SearchToMarkdownPage();
        tempPage.mCaller = this;
        await Navigation.PushAsync(tempPage);
    }
    /// <summary>
    /// Invoked by the picker's selectedindex event, ensures that the discount value is within bounds for the specific type of discount, and recalculates the new price
    /// </summary>
    void TypePicker_SelectedIndexChanged(System.Object sender, System.EventArgs e)
    {
        restrictDiscountValue();
        updateResultingPrice();
    }
    /// <summary>
    /// Invoked by the discounts comleted method (when "enter/return" button is pressed add soft-keyboard) ensures that the discount value is within bounds, and recalculates
    /// the new price
    /// </summary>
    void DiscountValue_Completed(System.Object sender, System.EventArgs e)
    {
        restrictDiscountValue();
        updateResultingPrice();
    }
    /// <summary>
    /// checks that the number entered in the count entry is an integer, and sets the entry's value to the last non-empty, non-unintelligeible value if needed
    /// </summary>
    void OnCountChanged(System.Object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
    {
        // An empty count is allowed while typing. LabelCount_Completed later turns it into 1.
        if(e.NewTextValue == "")
        {
            return;
        }
        if (!int.TryParse(e.NewTextValue, out int temp))
        {
            ((Entry)sender).Text = e.OldTextValue;
        }
    }
    /// <summary>
    /// calculates a new price from a pricecode if one has been scanned
    /// </summary>
    string calculatePriceFromPriceCode()
    {
        float newPrice = 0;
        // The price code must be at least 13 characters. Characters 0 and 1 give the type and
        // characters 8 to 12 give the value. Types 22, 21 and 20 give an absolute price with 0, 1
        // or 2 decimals, so a value of 01250 under 21 gives 125.00. Types 25, 24 and 23 scale the
        // item price instead. Any other prefix yields 0.00.
        string priceCode = mPriceCode.Substring(0, 2);
        float.TryParse(mPriceCode.Substring(8, 5), out float codeValue);
        // A comma in the item price is turned into a dot and read with the invariant culture, so
        // the device culture does not change it. A failed parse leaves the price at 0.
        float.TryParse(mItem.item.Price?.Replace(",", "."), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out float itemPrice);
        if (priceCode == "22")
        {
            newPrice = codeValue;
        }
        else if (priceCode == "21")
        {
            newPrice = codeValue * 0.1f;
        }
        else if (priceCode == "20")
        {
            newPrice = codeValue * 0.01f;
        }
        else if (priceCode == "25")
        {
            newPrice = codeValue * itemPrice * 0.1f;
        }
        else if (priceCode == "24")
        {
            newPrice = codeValue * itemPrice * 0.01f;
        }
        else if (priceCode == "23")
        {
            newPrice = codeValue * itemPrice * 0.001f;
        }
        return newPrice.ToString("0.00");
    }
    /// <summary>
    /// Gets the current currency from settings and formats the selected item's price
    /// </summary>
    string setPriceText(string itemPrice)
    {
        if (itemPrice != null)
        {
            if (itemPrice != AppResources.VariablePrice)
            {
                string currency = mSettings.getSetting("Currency", "");
                // Whole prices drop their ".00" or ",00", so 12.00 is shown as €12. EUR, GBP and
                // USD get a leading symbol. Any other currency code goes after the price.
                string price = itemPrice.Replace(".00", "").Replace(",00", "");
                if (currency == "EUR")
                {
                    price = "€" + price;
                }
                else if (currency == "GBP")
                {
                    price = "£" + price;
                }
                else if (currency == "USD")
                {
                    price = "$" + price;
                }
                else
                {
                    price = price + " " + currency;
                }
                return price;
            }
            else
            {
                return AppResources.VariablePrice;
            }
        }
        else
        {
            return "";
        }
    }
    /// <summary>
    /// Invoked by search page, sets the selected item, and updates the displayed information on this page to reflect the selected item and what has been set earlier
    /// on this page in regards to markdown type, markdown value, and number of markdown labels to print.
    /// </summary>
    public void setItem(CheckPointItem item)
    {
        mItem = item;
        SelectedProduct.Text = mItem.item.ArticleName;
        SelectedProductText2.Text = mItem.item.ArticleName2;
        if (mPriceCode == "")
        {
            SelectedProductPrice.Text = setPriceText(mItem.item.Price);
        }
        else
        {
            SelectedProductPrice.Text = calculatePriceFromPriceCode();
        }
        if (mItem.item.ImageURL != null && mItem.item.ImageURL != "" && mShowImages)
        {
            ProductImage.Source = mItem.item.ImageURL;
        }
        else
        {
            ProductImage.Source = "productselected.png";
        }
        restrictDiscountValue();
        updateResultingPrice();
        PrintButton.IsEnabled = true;
    }
    /// <summary>
    /// Restricts the value entered in the discount value based on the current picker's index 
    /// </summary>
    private void restrictDiscountValue(bool whileTyping = false)
    {
        // Commas are turned into dots and parsed with a cloned current culture. Text that does not
        // parse becomes 0, so the entry is reset to "0,00" (once typing is done).
        var ci = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
        ci.NumberFormat.CurrencyDecimalSeparator = ".";
        float.TryParse(DiscountValue.Text.Replace(",", "."), System.Globalization.NumberStyles.Any, ci, out float discount);
        float typed = discount;
        if (TypePicker.SelectedIndex > -1)
        {
            if (TypePicker.SelectedIndex == 0)
            {
                // A percent markdown is held between 0 and 99.9, so the resulting price never
                // reaches zero. A value of 150 becomes 99,90.
                if (discount > 99.9)
                {
                    discount = 99.9f;
                }
                else if (discount < 0)
                {
                    discount = 0;
                }
            }
            else if (mItem != null
                     && float.TryParse(mItem.item.Price?.Replace(',', '.'), System.Globalization.NumberStyles.Any, ci, out float itemPrice)
                     && discount > itemPrice)
            {
                discount = itemPrice;
            }

        }
        // The entry holds two decimals with a comma as the decimal separator. The QR and the label
        // text are both built from this format. While typing, the text is only set back when the
        // value was past its bounds, so the digits still to come are read as typed.
        string number = discount.ToString("0.00").Replace(".", ",");
        if (!whileTyping || discount != typed)
        {
            DiscountValue.Text = number;
        }
    }
    /// <summary>
    /// Updates the new price based on the current markdown type, markdown value and selected item's price
    /// </summary>
    private void updateResultingPrice()
    {
        if (mItem != null)
        {
            var ci = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.CurrentCulture.Clone();
            ci.NumberFormat.CurrencyDecimalSeparator = ".";
            float.TryParse(DiscountValue.Text.Replace(",", "."), System.Globalization.NumberStyles.Any, ci, out float discount);
            if (float.TryParse(mItem.item.Price?.Replace(",", "."), System.Globalization.NumberStyles.Any, ci, out float itemPrice))
            {
                float newPrice = 0;
                switch (TypePicker.SelectedIndex)
                {
                    case 0:
                        // For a percent markdown, 20 off a price of 100 gives (100 - 20) * 100 /
                        // 100 = 80.00. An amount markdown subtracts the amount, and a new-price
                        // markdown uses the entered value directly.
                        newPrice = (100f - discount) * itemPrice / 100f;
                        break;
                    case 1:
                        newPrice = itemPrice - discount;
                        break;
                    case 2:
                        newPrice = discount;
                        break;
                }
                // mNewPrice keeps the raw two-decimal value for the label, while ResultingPrice
                // shows it with the currency added.
                mNewPrice = newPrice.ToString("0.00");
                ResultingPrice.Text = setPriceText(newPrice.ToString("0.00"));
            }
        }
    }
    /// <summary>
    /// Invoked by the discount value field when it has changed, checks if the new value is within allowed bounds
    /// </summary>
    void OnDiscountChanged(System.Object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
    {
        restrictDiscountValue(true);
    }
    /// <summary>
    /// Invoked by the label count field completed event (when "enter/return" button is pressed add soft-keyboard) sets the text of the print button (plural or singular version)
    /// depending on the current value in the label count field.
    /// </summary>
    void LabelCount_Completed(System.Object sender, System.EventArgs e)
    {
        if (int.TryParse(LabelCount.Text, out int number))
        {
            if (number > 1)
            {
                PrintButton.Text = AppResources.Markdown_PrintLabels;
            }
            else
            {
                PrintButton.Text = AppResources.Markdown_PrintLabel;
                // A count of 0 becomes 1. Negative counts are kept as typed.
                if (number == 0)
                {
                    LabelCount.Text = "1";
                }
            }
        }
        else
        {
            LabelCount.Text = "1";
            PrintButton.Text = AppResources.Markdown_PrintLabel;
        }
    }
    /// <summary>
    /// Prints the specified number of markdown labels based on the current selected item, markdown type, markdown value and number of labels.
    /// </summary>
    async void PrintButton_Pressed(System.Object sender, System.EventArgs e)
    {
        // A missing label setting falls back to the QLN 1.5x2 format, and unparseable text falls
        // back to enum value 0. No label is printed for the ZD 12x55mm format.
        string selectedLabelSize = mSettings.getSetting("SelectedLabelFormat", "");
        LabelType tempSize = LabelType.QLN_1AndHalfBy2;
        if (selectedLabelSize != "")
        {
            int.TryParse(selectedLabelSize, out int selectedInt);
            tempSize = (LabelType)selectedInt;
        }
        if (tempSize == LabelType.ZD_12By55mm)
        {
            return;
        }
        List<MarkdownLabel> labels = new List<MarkdownLabel>();
        MarkdownLabel label = new MarkdownLabel();
        // mItem is only set by setItem, but the print button stays disabled until then.
        label.itemName = mItem.item.ArticleName;
        label.variantName = mItem.item.ArticleName2;
        label.newPrice = mNewPrice;
        // The markdown type in the QR is 1-based: 1 is percent, 2 is amount and 3 is new price.
        int checkPointType = TypePicker.SelectedIndex + 1;
        string typeString = checkPointType.ToString();
        // The comma is removed from the discount rather than replaced, so "50,00" is encoded as
        // 5000, in hundredths.
        var discount = DiscountValue.Text.Replace(",", "");
        // SmartStore items are identified by responsId, and other sources by barcode. handleScan
        // reads this field back out of the QR.
        if (mItemSourceType == "SmartStore")
        {
            label.qrcode = "969." + mItem.item.responsId + "." + typeString + "." + discount;
        }
        else
        {
            label.qrcode = "969." + mItem.item.Barcode + "." + typeString + "." + discount;
        }
        label.price = mItem.item.Price;


        // The label count is passed as text and is not checked again here.
        label.quantity = LabelCount.Text;
        string priceString = "";
        string unitText = "%";
        switch (TypePicker.SelectedIndex)
        {
            case 0:
                priceString = "- " + DiscountValue.Text;
                unitText = "%";
                break;
            case 1:
                priceString = "- " + DiscountValue.Text;
                unitText = ",-";
                break;
            case 2:
                priceString = "";
                unitText = "";
                break;

        }
        label.promotiontext = priceString + unitText;

        labels.Add(label);

        ZebraPrintController printController = new ZebraPrintController();
        PrinterType printerType = PrinterType.BT;
        string printerTypeSetting = mSettings.getSetting("SelectedPrinterType", "");
        // An empty setting means no printer has been chosen, so nothing is sent. Any other value
        // except "Network" means Bluetooth.
        if (printerTypeSetting == "Network")
        {
            printerType = PrinterType.Network;
        }
        if (printerTypeSetting != "")
        {
            try
            {
                printController.sendMarkdownLabelsToPrinter(labels, tempSize, printerType);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, AppResources.OK);
            }
        }
        else
        {
            await DisplayAlert(AppResources.PrinterNotSelectedTitle, AppResources.PrinterNotSelectedMessage, AppResources.OK);
        }
    }
    /// <summary>
    /// Opens the camera popup for scanning and passes the result to handleScan(), needed since it is invoked as by a control, and not by its own
    /// </summary>
    public async void ScanButtonPressed(object sender, EventArgs e)
    {
        try
        {
            var popupResult = await this.ShowPopupAsync(new ScannerPopUp()) as string;
            if (popupResult != null)
            {
                handleScan(popupResult);
            }
        }
        catch (Exception)
        {
        }
    }
    /// <summary>
    /// Handles what happens when a barcode is scanned/entered, extracts the item number from markdown QR codes and price codes, searches for the item number
    /// and opens a popup to show the results if the search for the extracted item number returns more than one result
    /// </summary>
    public void handleScan(string barcode)
    {
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            mBarcode = barcode;
            if (mBarcode.StartsWith("969."))
            {
                // A backslash-escaped dot inside a markdown QR field is swapped for a
                // placeholder so the split on '.' keeps it in one field; the placeholder is
                // turned back into a dot afterwards. The QR layout is
                // "969.<id>.<type>.<discount>", so index 1 is the item id or barcode written
                // by PrintButton_Pressed.
                mBarcode = mBarcode.Replace("\\.", "ESCAPED");
                string[] QR = mBarcode.Split('.');
                mBarcode = QR[1];
                mBarcode = mBarcode.Replace("ESCAPED", ".");
            }
            // 13-character barcodes starting 20 to 25 are kept whole as the price code, and the
            // lookup barcode becomes "20" plus characters 2 to 7. Any other code clears an
            // earlier price code.
            mPriceCode = "";
            if (mBarcode.Length == 13 && (mBarcode.StartsWith("20") || mBarcode.StartsWith("21") || mBarcode.StartsWith("22") || mBarcode.StartsWith("23") || mBarcode.StartsWith("24") || mBarcode.StartsWith("25")))
            {
                mPriceCode = mBarcode;
                mBarcode = "20" + mBarcode.Substring(2, 6);
            }
            // A 13-digit code with a leading zero is shortened to its last 12 digits before
            // the search.
            if (mBarcode.Length == 13 && mBarcode.StartsWith("0"))
            {
                mBarcode = mBarcode.Substring(1, 12);
            }
            CheckPointSearchResults results = await mItemClient.SearchForScannedItem(mBarcode);
            // A null item list means the search failed; the page shows the error and pops back
            // to the previous page.
            if (results.items != null)
            {
                // A search with no hits clears mScannedItem, so the unknown-barcode alert below is
                // shown.
                if (results.items.Count == 0)
                {
                    mScannedItem = null;
                }
                else if (results.items.Count == 1)
                {
                    mScannedItem = results.items[0];
                }
                else
                {
                    String[] productArray = new String[results.items.Count];
                    Dictionary<String, CheckPointItem> items = new Dictionary<string, CheckPointItem>();
                    int counter = 0;
                    foreach (CheckPointItem item in results.items)
                    {
                        // Long item numbers are left out of the display text. Shorter ones are
                        // shown in brackets in front of the name.
                        if (item.item.ItemNumber.Count() > 8)
                        {
                            if (item.item.ArticleName2 != null && item.item.ArticleName2 != "")
                            {
                                productArray[counter] = item.item.ArticleName + " - " + item.item.ArticleName2;
                            }
                            else
                            {
                                productArray[counter] = item.item.ArticleName;
                            }
                        }
                        else
                        {
                            String itemNumberString = item.item.ItemNumber;
                            if (itemNumberString.Length > 8)
                            {
                                itemNumberString = itemNumberString.Substring(0, 8);
                            }
                            if (item.item.ArticleName2 != null && item.item.ArticleName2 != "")
                            {
                                productArray[counter] = "(" + itemNumberString + ") " + item.item.ArticleName + " - " + item.item.ArticleName2;
                            }
                            else
                            {
                                productArray[counter] = "(" + itemNumberString + ") " + item.item.ArticleName;
                            }

                        }
                        // The display text is the key used to map the chosen entry back to its
                        // item. Two items with the same text share one key, so the later one wins.
                        items[productArray[counter]] = item;
                        counter += 1;
                    }
                    String productResult = await DisplayActionSheet(AppResources.MoreThanOneProductWasFound, AppResources.Cancel, null, productArray);
                    // Cancelling or dismissing the sheet leaves mScannedItem as it was, which can
                    // be the item from an earlier scan.
                    if (productResult != null && productResult != AppResources.Cancel)
                    {
                        mScannedItem = items[productResult];
                    }
                }
            }
            else
            {
                await DisplayAlert(AppResources.AnErrorOccured, results.errorMessage.ERROR + ": " + barcode, AppResources.ScanAgain);
                // Error occured - go back
                await Navigation.PopAsync();
            }
            if (mScannedItem != null && mScannedItem.errorMessage == null)
            {
                setItem(mScannedItem);
            }
            else if (!mScanAlertIsShowing)
            {
                mScanAlertIsShowing = true;
                await DisplayAlert(AppResources.UnknownBarcode, AppResources.BarcodeNotFound + ": " + barcode, AppResources.ScanAgain);
                mScanAlertIsShowing = false;
            }
        });
    }
}
