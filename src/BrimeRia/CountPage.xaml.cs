/*
 * Edits one ItemCount document in the mode given by mCountMode. The caller sets mCount,
 * mCountMode, mCountStore and mAllowItemEditing before pushing the page. The first OnAppearing
 * shapes the header for the mode, and later appearances save what pushed pages (the row page and
 * the seller, project and shop lookups) changed in mCount in place. Items come from the scanner
 * messages, the search field, or a barcode handed back by CountRowPage. All of them pass through
 * chooseFromResults and addItem, which counts the item, saves, and opens the row page.
 * updateCountList redraws the list from mCount and links each list row to its document row by
 * GUID.
 */
using CheckPoint;
using BrimeRia.Resources.Strings;
using CommunityToolkit.Mvvm.Messaging;
using LorvoTixMaui.Utilities;
using System.Collections.ObjectModel;
using System.Globalization;
using Utilities;

namespace BrimeRia;

/// <summary>
/// The editor of one count document (every CountsPage mode, and OutgoingTransfersPage read-only):
/// scanned or searched items become rows, each row is edited in CountRowPage, and the document is
/// saved through the caller's store.
/// </summary>
public partial class CountPage : ContentPage
{
    /// <summary>
    /// These public fields are set by the caller before the page is pushed; mCount is edited in
    /// place and written through mCountStore.
    /// </summary>
    public ItemCount mCount;
    public CountMode mCountMode;
    public ItemCountStore mCountStore;
    public bool mAllowItemEditing = true;
    // Set by CountRowPage when another barcode was scanned there.
    public bool mNewBarcodeScannedFromItemPage = false;
    /// <summary>
    /// The barcode handed back together with mNewBarcodeScannedFromItemPage, handled on the next
    /// appearance.
    /// </summary>
    public string mBarcode;

    private SettingService mSettings = new SettingService();
    private BOSearchClient mItemClient;
    private CustomerOrderClient mCustomerClient;
    private CampaignClient mCampaignClient;
    private List<ReasonCode> mReasonCodes = new List<ReasonCode>();
    private ObservableCollection<ListItemCountRow> items = new ObservableCollection<ListItemCountRow>();
    public ObservableCollection<ListItemCountRow> Items => items;
    /// <summary>
    /// Tells the first appearance, which sets up the header, from returns from pushed pages, which
    /// save.
    /// </summary>
    private bool mIsFirstLoad = true;
    private bool mEnableZebraScanner = true;
    private bool mAddRowForEachItem = false;
    private bool mShowCostPrice = false;
    /// <summary>
    /// Decided on the first appearance. It selects floatItemCount instead of itemCount everywhere
    /// counts are read or raised.
    /// </summary>
    private bool useFloatOnReturns = false;

    public CountPage()
    {
        InitializeComponent();
        if (mSettings.getSetting("useZebraScanner", "true") == "false")
        {
            mEnableZebraScanner = false;
        }
        // Only "1" turns on a row per scan, while cost prices accept "true" or "1".
        mAddRowForEachItem = mSettings.getSetting("AddRowForEachItem", "") == "1";
        string showCostPrice = mSettings.getSetting("ShowCostPrice", "false");
        mShowCostPrice = showCostPrice == "true" || showCostPrice == "1";

        string itemSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");
        string serverIP = mSettings.getSetting("ItemServerAddress", "");
        string storeID = mSettings.getSetting("ItemStoreNumber", "");
        string userName = mSettings.getSetting("ItemUserName", "");
        string password = mSettings.getSetting("ItemPassword", "");
        if (itemSourceType == "SmartStore")
        {
            string company = mSettings.getSetting("ItemCompany", "");
            string routerUser = mSettings.getSetting("UserNameForRouter", "");
            string routerPassword = mSettings.getSetting("PasswordForRouter", "");
            bool local = mSettings.getSetting("SmartStoreIsLocallyInstalled", "0") == "1";
            // Customer and campaign clients exist only in this branch. Otherwise they stay null,
            // and their handlers test for null before use.
            mItemClient = new CSRestClient(serverIP, userName, password, storeID, company, routerUser, routerPassword, local);
            mCustomerClient = new CustomerOrderClient(serverIP, userName, password, storeID, company, routerUser, routerPassword, local);
            mCampaignClient = new CampaignClient(serverIP, userName, password, storeID, company, routerUser, routerPassword, local);
        }
        else if (itemSourceType == "Dalvilia")
        {
            string stockLocation = mSettings.getSetting("ItemStockLocation", "");
            string loginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");
            string subUser = mSettings.getSetting("SubUserName", "");
            mItemClient = new DalviliaRestClient(loginType, userName, subUser, password, stockLocation, storeID, AppResources.DalviliaAllShops);
        }
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (mIsFirstLoad)
        {
            mIsFirstLoad = false;
            // Decimal counts apply only to Return mode, and only when the setting is "1".
            useFloatOnReturns = mCountMode == CountMode.Return && mSettings.getSetting("useFloatOnReturns", "") == "1";
            TransferFrame.IsVisible = mCountMode == CountMode.StoreTransfer;
            CustomerFrame.IsVisible = mCountMode == CountMode.CustomerOrders;
            CampaignFrame.IsVisible = mCountMode == CountMode.Campaigns;
            ReferenceFrame.IsVisible = mCountMode != CountMode.Campaigns;
            TotalCostLabel.IsVisible = mShowCostPrice;
            TotalCost.IsVisible = mShowCostPrice;
            SearchField.IsVisible = mAllowItemEditing;
            ReferenceField.IsEnabled = mAllowItemEditing;
            CampaignNumberField.IsEnabled = mAllowItemEditing;
            CustomerSearchField.IsEnabled = mAllowItemEditing;
            SelectedShop.IsEnabled = mAllowItemEditing;
            SelectedSeller.IsEnabled = mAllowItemEditing;
            SelectedProject.IsEnabled = mAllowItemEditing;
        }
        else
        {
            // Back from a row page or a lookup page, which changed mCount in place.
            saveCount();
        }
        // Listening is restored on every appearance because OnDisappearing unregisters it.
        // Read-only documents never listen for scans.
        if (mAllowItemEditing)
        {
            EnableZebraScanner();
        }
        // The campaign number field shows the same reference, since a campaign's number is the
        // document's reference.
        ReferenceField.Text = mCount.reference;
        CampaignNumberField.Text = mCount.reference;
        CampaignDescriptionLabel.Text = mCount.description;
        Title = mCount.reference;
        updateHeader();
        updateCountList();

        // Reason codes are fetched once for the modes that show them. After a failure or an empty
        // reply, the list stays empty and is fetched again on the next appearance.
        if ((mCountMode == CountMode.Return || mCountMode == CountMode.StockAdjustments) && mReasonCodes.Count == 0)
        {
            try
            {
                mReasonCodes = await mItemClient.GetReasonCodes() ?? new List<ReasonCode>();
            }
            catch (Exception ex)
            {
                await DisplayAlert(AppResources.AnErrorOccured, ex.Message, AppResources.OK);
            }
        }
        // A barcode scanned on the row page is handled only once this page is back in front, so
        // the new row page is pushed on top of this one.
        if (mNewBarcodeScannedFromItemPage)
        {
            mNewBarcodeScannedFromItemPage = false;
            handleScan(mBarcode);
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        if (mEnableZebraScanner)
        {
            // While another page is in front, scans therefore don't reach this page.
            WeakReferenceMessenger.Default.Unregister<BarcodeScannedMessage>(this);
        }
    }

    private void EnableZebraScanner()
    {
        if (mEnableZebraScanner)
        {
            WeakReferenceMessenger.Default.Send(new EnableZebraMessage("Zebra enabled"));
            // The registration is checked first because appearing repeats and each appearance
            // calls this method.
            if (!WeakReferenceMessenger.Default.IsRegistered<BarcodeScannedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<BarcodeScannedMessage>(this, (r, m) => handleScan(m.Value));
            }
        }
    }

    /// <summary>
    /// Read-only documents (outgoing transfers) are never written back.
    /// </summary>
    private void saveCount()
    {
        if (mAllowItemEditing)
        {
            mCountStore.updateCount(mCount);
        }
    }

    private void updateHeader()
    {
        // A null or empty field shows the placeholder text instead. A customer is shown as "name
        // (number)".
        SelectedShop.Text = mCount.targetStore != null && mCount.targetStore != "" ? mCount.targetStore : AppResources.NoTargetShopSelected;
        SelectedCustomer.Text = mCount.customerName != null && mCount.customerName != "" ? mCount.customerName + " (" + mCount.customerNumber + ")" : AppResources.CustomerOrderNoCustomerSelected;
        SelectedSeller.Text = mCount.sellerName != null && mCount.sellerName != "" ? mCount.sellerName : AppResources.CustomerOrderSellerNotSelected;
        SelectedProject.Text = mCount.projectName != null && mCount.projectName != "" ? mCount.projectName : AppResources.CustomerOrderProjectNotSelected;
    }

    /// <summary>
    /// Rebuilds the rows and totals from mCount.items. Campaigns show no quantities.
    /// </summary>
    private void updateCountList()
    {
        // Totals add the count of each row, and count times price for value and cost. For example,
        // price "2,50" with count 4 adds 10.00 to the value.
        Items.Clear();
        float units = 0;
        float value = 0;
        float cost = 0;
        foreach (ItemCountRow icr in mCount.items)
        {
            float count = useFloatOnReturns ? icr.floatItemCount : icr.itemCount;
            units += count;
            value += parsePrice(icr.item.item.Price) * count;
            cost += parsePrice(icr.item.item.CostPrice) * count;
            ListItemCountRow row = new ListItemCountRow();
            row.ProductName = icr.item.item.ArticleName;
            row.GUID = icr.guid;
            if (mCountMode == CountMode.Return || mCountMode == CountMode.StockAdjustments)
            {
                row.Details = icr.reason;
            }
            else
            {
                row.Details = icr.item.item.Barcode;
            }
            // Campaign rows show no quantity. In decimal mode the count has two decimals, so 1.5
            // shows as "1.50".
            row.Quantity = mCountMode == CountMode.Campaigns ? "" : (useFloatOnReturns ? count.ToString("0.00") : count.ToString());
            Items.Add(row);
        }
        EmptyLabel.IsVisible = Items.Count == 0;
        ItemList.IsVisible = Items.Count > 0;
        // The list is cleared and refilled, then reassigned as the list's source.
        ItemList.ItemsSource = Items;
        Products.Text = Items.Count.ToString();
        Units.Text = useFloatOnReturns ? units.ToString("0.00") : units.ToString();
        TotalValue.Text = value.ToString("0.00");
        TotalCost.Text = cost.ToString("0.00");
        Units.IsVisible = mCountMode != CountMode.Campaigns;
        UnitsLabel.IsVisible = mCountMode != CountMode.Campaigns;
        ValueFrame.IsVisible = mCountMode != CountMode.Campaigns;
    }

    /// <summary>
    /// Commas become dots and the text is parsed with invariant culture, so "12,50" gives 12.5. A
    /// null or unparsable price gives 0.
    /// </summary>
    private float parsePrice(string price)
    {
        float result = 0;
        if (price != null)
        {
            float.TryParse(price.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }
        return result;
    }

    private void ReferenceField_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Skips when the text already equals the reference, as after OnAppearing copies the
        // reference into the field, so that setting the field doesn't save again. Read-only
        // documents never change.
        if (!mAllowItemEditing || ReferenceField.Text == null || ReferenceField.Text == mCount.reference)
        {
            return;
        }
        // References are kept to 19 characters, as on the other document pages.
        mCount.reference = ReferenceField.Text.Length < 20 ? ReferenceField.Text : ReferenceField.Text.Substring(0, 19);
        Title = mCount.reference;
        saveCount();
    }

    /// <summary>
    /// The campaign number is the document's reference; the server tells whether the campaign
    /// exists and what it is.
    /// </summary>
    private async void CampaignNumberField_Completed(object sender, EventArgs e)
    {
        // An empty number, or a missing campaign client, leaves description empty, so the field is
        // reset to the stored reference and the user is warned.
        string number = (CampaignNumberField.Text ?? "").Trim();
        string description = "";
        try
        {
            if (number != "" && mCampaignClient != null)
            {
                description = await mCampaignClient.LookupCampaign(number);
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert(AppResources.AnErrorOccured, ex.Message, AppResources.OK);
            return;
        }
        if (description == null || description == "")
        {
            CampaignNumberField.Text = mCount.reference;
            await DisplayAlert(AppResources.MissingCampaignNumberTitle, AppResources.MissingCampaignNumberMessage, AppResources.OK);
            return;
        }
        mCount.reference = number;
        mCount.description = description;
        CampaignDescriptionLabel.Text = description;
        Title = number;
        saveCount();
        await DisplayAlert(AppResources.ExistingCampaignTitle, AppResources.ExistingCampaignMessage, AppResources.OK);
    }

    /// <summary>
    /// A customer number is looked up directly; any other text searches the customers.
    /// </summary>
    private async void CustomerSearchField_Completed(object sender, EventArgs e)
    {
        // LookupCustomer is tried first with the text. Only when it returns null does a search
        // run, and several hits are offered in an action sheet.
        string text = (CustomerSearchField.Text ?? "").Trim();
        if (text == "" || mCustomerClient == null)
        {
            return;
        }
        try
        {
            Customer customer = await mCustomerClient.LookupCustomer(text);
            if (customer == null)
            {
                List<Customer> customers = await mCustomerClient.SearchForCustomers(text);
                if (customers == null || customers.Count == 0)
                {
                    await DisplayAlert(AppResources.CustomerOrderTitle, AppResources.CustomerOrderNoCustomersFound, AppResources.OK);
                    return;
                }
                customer = customers[0];
                if (customers.Count > 1)
                {
                    string[] names = customers.Select(c => c.name + " (" + c.number + ")").ToArray();
                    // The action sheet returns the chosen text. Cancel gives -1, and display names
                    // that occur twice map to their first customer.
                    int index = Array.IndexOf(names, await DisplayActionSheet(AppResources.CustomerOrderSearchForCustomerHeader, AppResources.Cancel, null, names));
                    if (index < 0)
                    {
                        return;
                    }
                    customer = customers[index];
                }
            }
            if (customer.number != mCount.customerNumber)
            {
                // A project belongs to one customer.
                mCount.projectName = "";
                mCount.projectNumber = "";
            }
            mCount.customerNumber = customer.number;
            mCount.customerName = customer.name;
            mCount.customerAddress = customer.addr1;
            mCount.customerPost = customer.post;
            // A project is required only when the server's flag is "1".
            mCount.projectRequired = customer.projectrequired == "1";
            CustomerSearchField.Text = "";
            saveCount();
            updateHeader();
        }
        catch (Exception ex)
        {
            await DisplayAlert(AppResources.AnErrorOccured, ex.Message, AppResources.OK);
        }
    }

    private async void SelectedSeller_Clicked(object sender, EventArgs e)
    {
        // The lookup pages edit mCount directly; OnAppearing saves those changes when this page
        // returns.
        SellerLookupPage page = new SellerLookupPage();
        page.mCount = mCount;
        await Navigation.PushAsync(page);
    }

    private async void SelectedProject_Clicked(object sender, EventArgs e)
    {
        // Projects are looked up per customer, so a customer must be chosen first.
        if (mCount.customerNumber == null || mCount.customerNumber == "")
        {
            await DisplayAlert(AppResources.CustomerOrderTitle, AppResources.CustomerOrderCustomerMustBeSelected, AppResources.OK);
            return;
        }
        ProjectLookupPage page = new ProjectLookupPage();
        page.mCount = mCount;
        await Navigation.PushAsync(page);
    }

    private async void SelectedShop_Clicked(object sender, EventArgs e)
    {
        SelectTransferShopPage page = new SelectTransferShopPage();
        page.mCount = mCount;
        await Navigation.PushAsync(page);
    }

    private async void SearchField_Completed(object sender, EventArgs e)
    {
        string text = (SearchField.Text ?? "").Trim();
        // Searches need at least two characters and ask for up to 200 articles, starting at 0.
        if (text.Length < 2)
        {
            return;
        }
        try
        {
            CheckPointSearchResults results = await mItemClient.SearchForArticles(text, 0, 200);
            // The field is cleared before any choice dialog, so the next search starts from an
            // empty field.
            SearchField.Text = "";
            await addFromResults(results, text, AppResources.MoreThanOneProductWasFound);
        }
        catch (Exception ex)
        {
            await DisplayAlert(AppResources.AnErrorOccured, ex.Message, AppResources.OK);
        }
    }

    private async void handleScan(string barcode)
    {
        try
        {
            // In campaign mode a scan is refused until a campaign number is set.
            if (mCountMode == CountMode.Campaigns && (mCount.reference == null || mCount.reference == ""))
            {
                await DisplayAlert(AppResources.MissingCampaignNumberTitle, AppResources.MissingCampaignNumberMessage, AppResources.OK);
                return;
            }
            CheckPointSearchResults results = await mItemClient.SearchForScannedItem(barcode);
            await addFromResults(results, barcode, AppResources.ScanProducedMoreThanOneProduct);
        }
        catch (Exception ex)
        {
            await DisplayAlert(AppResources.AnErrorOccured, ex.Message, AppResources.OK);
        }
    }

    /// <summary>
    /// One hit is added at once; several are offered to choose from.
    /// </summary>
    private async Task addFromResults(CheckPointSearchResults results, string code, string chooseTitle)
    {
        CheckPointItem item = await chooseFromResults(this, results, code, chooseTitle);
        if (item != null)
        {
            await addItem(item);
        }
    }

    /// <summary>
    /// The one item a search found, or the one the user picks of several; null after an error,
    /// no hit or a cancelled choice, each told to the user on the page.
    /// </summary>
    internal static async Task<CheckPointItem> chooseFromResults(Page page, CheckPointSearchResults results, string code, string chooseTitle)
    {
        // Shared by this page and others; page is only used to show the dialogs. A null item list
        // means the request failed.
        if (results.items == null)
        {
            await page.DisplayAlert(AppResources.AnErrorOccured, results.errorMessage?.ERROR + ": " + code, AppResources.OK);
            return null;
        }
        // Hits that carry an error message are dropped before counting.
        List<CheckPointItem> found = results.items.Where(i => i.errorMessage == null).ToList();
        if (found.Count == 0)
        {
            await page.DisplayAlert(AppResources.UnknownBarcode, AppResources.BarcodeNotFound + ": " + code, AppResources.ScanAgain);
            return null;
        }
        if (found.Count == 1)
        {
            return found[0];
        }
        // A choice is named "name - name2", or just "name". Identical names map to the first of
        // those items.
        string[] names = found.Select(i => i.item.ArticleName + (i.item.ArticleName2 != null && i.item.ArticleName2 != "" ? " - " + i.item.ArticleName2 : "")).ToArray();
        int index = Array.IndexOf(names, await page.DisplayActionSheet(chooseTitle, AppResources.Cancel, null, names));
        return index < 0 ? null : found[index];
    }

    /// <summary>
    /// Dalvilia items carry no stock: it is asked for, by the variant when the item has one.
    /// </summary>
    internal static async Task askStock(BOSearchClient client, CheckPointItem item)
    {
        // Only the Dalvilia client is asked. The variant id is used when present, otherwise the
        // article id. The reply overwrites the item's minStock and AvailableStock.
        if (client is DalviliaRestClient)
        {
            DalviliaCurrentStock stockInfo = item.item.VariantId != null && item.item.VariantId != "" ? await client.GetVariantStock(item.item.VariantId) : await client.GetStockValue(item.item.ArticleId);
            item.item.minStock = stockInfo.minStock;
            item.item.AvailableStock = stockInfo.currentStock;
        }
    }

    /// <summary>
    /// A scan counts one: a new row starts at 1, an item already in a row adds 1 to it, unless
    /// every scan gets its own row (AddRowForEachItem). The row then opens in CountRowPage.
    /// An item expired for ordering is refused in Ordering, as in SearchToTransferPage.
    /// </summary>
    private async Task addItem(CheckPointItem item)
    {
        // Status "2" refuses the item in Ordering mode; other modes accept it.
        if (mCountMode == CountMode.Ordering && item.item.orderingstatus == "2")
        {
            await DisplayAlert(AppResources.ExpiredProductTitle, AppResources.ExpiredProductMessageText, AppResources.OK);
            return;
        }
        // Rows are matched with the item's Equals. Two scans of one item give one row counting 2,
        // or two rows of 1 each when AddRowForEachItem is on.
        ItemCountRow row = mAddRowForEachItem ? null : mCount.items.FirstOrDefault(r => r.item.Equals(item));
        bool scannedBefore = row != null;
        if (row == null)
        {
            row = new ItemCountRow();
            row.guid = Guid.NewGuid().ToString();
            row.item = item;
            mCount.items.Add(row);
            // Stock is fetched only when a new row is created.
            await askStock(mItemClient, item);
        }
        if (useFloatOnReturns)
        {
            row.floatItemCount++;
        }
        else
        {
            row.itemCount++;
        }
        // The document is saved and redrawn before the row page opens.
        saveCount();
        updateCountList();
        await openRow(row, scannedBefore);
    }

    private async Task openRow(ItemCountRow row, bool scannedBefore)
    {
        CountRowPage page = new CountRowPage();
        page.mItem = row;
        page.mCountMode = mCountMode;
        page.mParent = this;
        page.mCountBlind = mCount.countBlind;
        page.mWarnPreviousScan = mAddRowForEachItem;
        // Counts the rows holding this item; after three scans with AddRowForEachItem on, it is 3.
        page.mShownInNumberOfRows = mCount.items.Count(r => r.item.Equals(row.item));
        page.mItemWasScannedBefore = scannedBefore;
        page.mReasonCodes = mReasonCodes;
        await Navigation.PushAsync(page);
    }

    /// <summary>
    /// Returns null when no document row has the list row's GUID.
    /// </summary>
    private ItemCountRow getCountRowFromList(ListItemCountRow listRow)
    {
        return mCount.items.FirstOrDefault(r => r.guid == listRow.GUID);
    }

    private async void ItemList_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        ItemCountRow row = getCountRowFromList((ListItemCountRow)e.Item);
        if (row != null && mAllowItemEditing)
        {
            await openRow(row, false);
        }
    }

    public async void OnShow(object sender, EventArgs e)
    {
        // The menu item's CommandParameter is expected to hold the list row.
        ItemCountRow row = getCountRowFromList((ListItemCountRow)((MenuItem)sender).CommandParameter);
        if (row != null && mAllowItemEditing)
        {
            await openRow(row, false);
        }
    }

    public async void OnDelete(object sender, EventArgs e)
    {
        ItemCountRow row = getCountRowFromList((ListItemCountRow)((MenuItem)sender).CommandParameter);
        // Deletion needs editing rights and the user's confirmation, and the list is redrawn
        // before the document is saved.
        if (row != null && mAllowItemEditing && await DisplayAlert(AppResources.DeleteProductTitle, AppResources.DeleteProductMessage, AppResources.Yes, AppResources.No))
        {
            mCount.items.Remove(row);
            updateCountList();
            saveCount();
        }
    }
}
