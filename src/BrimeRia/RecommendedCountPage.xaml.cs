/*
 * Fetches the items recommended for counting in the configured stock location and counts them one
 * at a time. A tap or a scan looks the item up, asks its stock and opens CountRowPage on a new row
 * held in mCountedRow. When the page shows again, or a different item is scanned, that pending row
 * is sent by itself. Each successful send raises the counted total and fetches the list again.
 * Zebra scans reach this page through WeakReferenceMessenger only while it is showing, and
 * CountRowPage hands back a barcode scanned there through mNewBarcodeScannedFromItemPage and
 * mBarcode.
 */
using CheckPoint;
using BrimeRia.Resources.Strings;
using CommunityToolkit.Mvvm.Messaging;
using LorvoTixMaui.Utilities;
using System.Collections.ObjectModel;
using Utilities;

namespace BrimeRia;

/// <summary>
/// The items the back office recommends counting in this shop's stock location. A tapped or
/// scanned item is counted in CountRowPage and sent at once as a SupportedCount; the list is then
/// asked for again.
/// </summary>
public partial class RecommendedCountPage : ContentPage
{
    // Set by CountRowPage when another barcode was scanned there.
    public bool mNewBarcodeScannedFromItemPage = false;
    public string mBarcode;

    private SettingService mSettings = new SettingService();
    private BOSearchClient mItemClient;
    private string mStockLocation;
    private List<RecommendedCountItem> mRecommendations = new List<RecommendedCountItem>();
    private ObservableCollection<ListItemCountRow> items = new ObservableCollection<ListItemCountRow>();
    public ObservableCollection<ListItemCountRow> Items => items;
    /// <summary>
    /// At most one row waits to be sent. Callers take it and set this to null before awaiting the
    /// send, so a later appearance or scan can't send it twice.
    /// </summary>
    private ItemCountRow mCountedRow;
    private int mCountedItems = 0;
    /// <summary>
    /// The list is fetched on the first appearance only. After that only a successful send
    /// refreshes it, so returning from CountRowPage without a send keeps the shown list.
    /// </summary>
    private bool mIsFirstLoad = true;
    private bool mEnableZebraScanner = true;

    public RecommendedCountPage()
    {
        InitializeComponent();
        if (mSettings.getSetting("useZebraScanner", "true") == "false")
        {
            mEnableZebraScanner = false;
        }
        string itemSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");
        string serverIP = mSettings.getSetting("ItemServerAddress", "");
        string storeID = mSettings.getSetting("ItemStoreNumber", "");
        string userName = mSettings.getSetting("ItemUserName", "");
        string password = mSettings.getSetting("ItemPassword", "");
        mStockLocation = mSettings.getSetting("ItemStockLocation", "");
        // Only the SmartStore and Dalvilia sources build a client. The stock location is also used
        // for the lookups and as sendingStoreId.
        if (itemSourceType == "SmartStore")
        {
            string company = mSettings.getSetting("ItemCompany", "");
            string routerUser = mSettings.getSetting("UserNameForRouter", "");
            string routerPassword = mSettings.getSetting("PasswordForRouter", "");
            bool local = mSettings.getSetting("SmartStoreIsLocallyInstalled", "0") == "1";
            mItemClient = new CSRestClient(serverIP, userName, password, storeID, company, routerUser, routerPassword, local);
        }
        else if (itemSourceType == "Dalvilia")
        {
            string loginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");
            string subUser = mSettings.getSetting("SubUserName", "");
            mItemClient = new DalviliaRestClient(loginType, userName, subUser, password, mStockLocation, storeID, AppResources.DalviliaAllShops);
        }
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (mEnableZebraScanner)
        {
            WeakReferenceMessenger.Default.Send(new EnableZebraMessage("Zebra enabled"));
            // OnDisappearing unregisters and each appearance registers again; the guard keeps a
            // repeated appearance from adding a second handler.
            if (!WeakReferenceMessenger.Default.IsRegistered<BarcodeScannedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<BarcodeScannedMessage>(this, (r, m) => handleScan(m.Value));
            }
        }
        if (mIsFirstLoad)
        {
            mIsFirstLoad = false;
            await lookupRecommendations();
        }
        // A barcode scanned in CountRowPage is looked up before the counted row is sent.
        if (mCountedRow != null && !mNewBarcodeScannedFromItemPage)
        {
            ItemCountRow row = mCountedRow;
            mCountedRow = null;
            // A row that was opened but left at zero and never marked counted is dropped without a
            // send.
            if (row.hasBeenCounted || row.itemCount > 0)
            {
                await sendRow(row);
            }
        }
        // The pending row is still set at this point, so handleScan either sends it or, for the
        // same item, carries its count over to the new row.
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
            // Unregistering while CountRowPage is on top keeps scans made there from also reaching
            // this page's handler.
            WeakReferenceMessenger.Default.Unregister<BarcodeScannedMessage>(this);
        }
    }

    private async Task lookupRecommendations()
    {
        try
        {
            EmptyLabel.Text = AppResources.RecommendedCountLooking;
            // A null answer becomes an empty list. On an exception the previous list stays in
            // mRecommendations and is listed again, with the error shown in EmptyLabel.
            mRecommendations = await mItemClient.getRecommendedCounts(mStockLocation) ?? new List<RecommendedCountItem>();
            EmptyLabel.Text = AppResources.NoItemsToShow;
        }
        catch (Exception ex)
        {
            EmptyLabel.Text = ex.Message;
        }
        Items.Clear();
        foreach (RecommendedCountItem rec in mRecommendations)
        {
            ListItemCountRow row = new ListItemCountRow();
            // For example, product "Shirt" with variant "Blue" shows as "Shirt - Blue"; a null or
            // empty variant adds nothing.
            row.ProductName = rec.product_name + (rec.variant_name != null && rec.variant_name != "" ? " - " + rec.variant_name : "");
            row.Details = rec.sku;
            row.Quantity = rec.inStock.ToString();
            row.GUID = rec.sku;
            Items.Add(row);
        }
        EmptyLabel.IsVisible = Items.Count == 0;
        ItemList.IsVisible = Items.Count > 0;
        ItemList.ItemsSource = Items;
        ItemsShown.Text = Items.Count.ToString();
    }

    /// <summary>
    /// The counted row goes to the back office alone, as one SupportedCount document.
    /// </summary>
    private async Task sendRow(ItemCountRow row)
    {
        ItemCount count = new ItemCount();
        count.countMode = CountMode.SupportedCount;
        count.guid = Guid.NewGuid().ToString();
        count.timeCreated = DateTime.Now.ToString("HH:mm:ss dd.MM");
        count.sendingStoreId = mStockLocation;
        count.sendingStore = mSettings.getSetting("StoreName", "");
        count.items.Add(row);
        try
        {
            SendResult result = await mItemClient.sendCount(CountMode.SupportedCount, count);
            // When the send is refused, the alert shows the back office's message and the counter
            // and list stay as they were.
            if (!result.result)
            {
                await DisplayAlert(AppResources.SendingFailedTitle, AppResources.SendingFailedMessage + ": " + result.message, AppResources.OK);
                return;
            }
            mCountedItems++;
            CountedItems.Text = mCountedItems.ToString();
            await lookupRecommendations();
        }
        catch (Exception ex)
        {
            await DisplayAlert(AppResources.SendingFailedTitle, ex.Message, AppResources.OK);
        }
    }

    private async void ItemList_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        string sku = ((ListItemCountRow)e.Item).GUID;
        try
        {
            CheckPointItem item = await mItemClient.GetItem(sku);
            if (item == null || item.errorMessage != null)
            {
                await DisplayAlert(AppResources.UnknownBarcode, AppResources.BarcodeNotFound + ": " + sku, AppResources.OK);
                return;
            }
            // A tapped item starts at zero, while a scanned one starts at one.
            await countItem(item, 0);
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
            CheckPointSearchResults results = await mItemClient.SearchForScannedItem(barcode);
            // When this gives a null item, only the pending row is handled.
            CheckPointItem item = await CountPage.chooseFromResults(this, results, barcode, AppResources.ScanProducedMoreThanOneProduct);
            ItemCountRow row = mCountedRow;
            mCountedRow = null;
            bool sameItem = row != null && item != null && row.item.Equals(item);
            // A different item sends the pending row first. The same item is not sent; its count
            // passes to the new row instead.
            if (row != null && !sameItem && (row.hasBeenCounted || row.itemCount > 0))
            {
                await sendRow(row);
            }
            // For example, a row at 3 that is scanned again opens a new pending row at 4, which
            // replaces the old one.
            if (item != null)
            {
                // A scan counts one, as in the count documents: a second scan of the item just counted adds one to it.
                await countItem(item, sameItem ? row.itemCount + 1 : 1);
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert(AppResources.AnErrorOccured, ex.Message, AppResources.OK);
        }
    }

    private async Task countItem(CheckPointItem item, int count)
    {
        // The stock is fetched before the row is made pending, so if this call throws, no row is
        // opened.
        await CountPage.askStock(mItemClient, item);
        ItemCountRow row = new ItemCountRow();
        row.guid = Guid.NewGuid().ToString();
        row.item = item;
        row.itemCount = count;
        // Stored before navigation, so the OnAppearing that follows CountRowPage finds it and
        // sends it.
        mCountedRow = row;
        CountRowPage page = new CountRowPage();
        page.mItem = row;
        page.mCountMode = CountMode.SupportedCount;
        page.mParentInRecommendedCount = this;
        await Navigation.PushAsync(page);
    }
}
