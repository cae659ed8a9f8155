/*
 * Receives one purchase order. On the first appearance one count row is built per order line and
 * kept in mRows by line id. A tap, a row's menu or a scanned barcode opens CountRowPage on that
 * line's row object itself. On return, OnAppearing copies the row's count into the remembered
 * line, saves the order through mOrderStore and rebuilds the list. mOrder must be set before the
 * page appears, and mOrderStore before any line is saved; scanner messages are received only while
 * the page is shown.
 */
using BrimeRia.Resources.Strings;
using CheckPoint;
using CommunityToolkit.Mvvm.Messaging;
using LorvoTixMaui.Utilities;
using System.Collections.ObjectModel;
using Utilities;

namespace BrimeRia;

/// <summary>
/// Receiving one purchase order: each line's received quantity is recorded in CountRowPage and
/// the order is saved through mOrderStore; PurchaseOrdersPage closes it.
/// </summary>
public partial class PurchaseOrderPage : ContentPage
{
    public PurchaseOrderWithProducts mOrder;
    public CountMode mCountMode = CountMode.GoodsReceivedFromOrder;
    public PurchaseOrderStore mOrderStore;

    SettingService mSettings = new SettingService();
    bool mShowImages = true;
    bool mShowCostPrice = false;
    bool mEnableZebraScanner = true;
    /// <summary>
    /// One count row per order line (by line id), built on the first appearance.
    /// </summary>
    Dictionary<string, ItemCountRow> mRows;
    /// <summary>
    /// The line open in CountRowPage; OnAppearing uses it once and then clears it, so later
    /// appearances do not save the order again.
    /// </summary>
    LineItemWithProduct mShownLine;
    ObservableCollection<ListPurchaseOrderItem> items = new ObservableCollection<ListPurchaseOrderItem>();
    public ObservableCollection<ListPurchaseOrderItem> Items => items;

    public PurchaseOrderPage()
    {
        InitializeComponent();
        // Any stored value but "1", such as "0", hides the product images.
        if (mSettings.getSetting("ShowProductImages", "1") != "1")
        {
            mShowImages = false;
        }
        string showCostPrice = mSettings.getSetting("ShowCostPrice", "false");
        // Only "true" or "1" shows cost prices; any other value, "True" included, keeps them
        // hidden.
        mShowCostPrice = showCostPrice == "true" || showCostPrice == "1";
        // Only the exact value "false" turns the scanner off; any other value leaves it on.
        if (mSettings.getSetting("useZebraScanner", "true") == "false")
        {
            mEnableZebraScanner = false;
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        Title = AppResources.ReceiveOrder;
        OrderName.Text = mOrder.name;
        SupplierName.Text = mOrder.supplier?.name;
        // Rows are built only once, because CountRowPage changes the same ItemCountRow instances
        // and those counts must survive each return to this page.
        if (mRows == null)
        {
            mRows = new Dictionary<string, ItemCountRow>();
            foreach (LineItemWithProduct line in mOrder.line_items)
            {
                // If two lines share an id, the later line's row replaces the earlier one.
                mRows[line.id] = makeRow(line);
            }
        }
        // The quantity set on the row page is written back to its line and the order saved.
        if (mShownLine != null)
        {
            // The row's itemCount holds the count made in CountRowPage, since that page was given
            // this very row; the order is saved even if the count is unchanged.
            mShownLine.received_quantity = mRows[mShownLine.id].itemCount.ToString();
            mShownLine = null;
            mOrderStore.updateOrder(mOrder);
        }
        updateLineList();
        EnableZebraScanner();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        if (mEnableZebraScanner)
        {
            WeakReferenceMessenger.Default.Unregister<BarcodeScannedMessage>(this);
        }
    }

    void EnableZebraScanner()
    {
        if (mEnableZebraScanner)
        {
            WeakReferenceMessenger.Default.Send(new EnableZebraMessage("Zebra enabled"));
            // WeakReferenceMessenger throws if the same recipient registers twice for a message
            // type, so the check keeps repeated appearances from failing.
            if (!WeakReferenceMessenger.Default.IsRegistered<BarcodeScannedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<BarcodeScannedMessage>(this, (r, m) => handleScan(m.Value));
            }
        }
    }

    /// <summary>
    /// Quantities may come as "5.000"; anything else that is not a whole number counts as 0.
    /// </summary>
    static int quantity(string value)
    {
        int number = 0;
        // Example: "5.000" becomes "5" and parses to 5, "2.5" fails to parse and gives 0, and null
        // gives 0.
        if (value != null)
            int.TryParse(value.Replace(".000", ""), out number);
        return number;
    }

    ItemCountRow makeRow(LineItemWithProduct line)
    {
        CheckPointJsonItem item = new CheckPointJsonItem();
        try
        {
            item.setFromPurchaseOrderLine(line);
        }
        catch (Exception ex)
        {
            // If the line cannot be read, the error text becomes the article name, so the line
            // still shows in the list.
            item.ArticleName = ex.Message;
        }
        ItemCountRow row = new ItemCountRow();
        row.guid = line.id;
        row.item = new CheckPointItem() { item = item };
        row.itemCount = quantity(line.received_quantity);
        row.expectedCount = quantity(line.requested_quantity);
        row.costprice = line.cost_price;
        return row;
    }

    /// <summary>
    /// Rows show received/requested; Units is the same over all lines.
    /// </summary>
    void updateLineList()
    {
        Items.Clear();
        int received = 0;
        int requested = 0;
        foreach (LineItemWithProduct line in mOrder.line_items)
        {
            ItemCountRow row = mRows[line.id];
            received += row.itemCount;
            requested += row.expectedCount;
            ListPurchaseOrderItem listRow = new ListPurchaseOrderItem();
            listRow.GUID = line.id;
            listRow.ProductName = row.item.item.ArticleName;
            listRow.Details = row.item.item.ArticleName2 != null && row.item.item.ArticleName2 != "" ? row.item.item.ArticleName2 : row.item.item.Barcode;
            listRow.ImageURL = row.item.item.ImageURL != null && row.item.item.ImageURL != "" && mShowImages ? row.item.item.ImageURL : "noimage.png";
            // Example: 3 received of 5 requested shows as "3/5".
            listRow.Quantity = row.itemCount.ToString() + "/" + row.expectedCount.ToString();
            listRow.RequestedQuantity = row.expectedCount.ToString();
            if (mShowCostPrice && line.cost_price != null)
            {
                // cost_price is stored in hundredths, so "1250" shows as 12.50.
                listRow.CostPrice = AppResources.CostPriceInOrder + ": " + (float.Parse(line.cost_price) / 100).ToString("0.00");
            }
            // A line that is over-received, or that has nothing requested, also counts as fully
            // picked and is shown green by PickStatusBackgroundColorConverter.
            listRow.PickStatus = row.itemCount >= row.expectedCount ? 1 : 0;
            Items.Add(listRow);
        }
        if (Items.Count > 0)
        {
            EmptyLabel.IsVisible = false;
            ItemList.IsVisible = true;
            ItemList.ItemsSource = Items;
        }
        else
        {
            EmptyLabel.Text = AppResources.NoItemsInCount;
            EmptyLabel.IsVisible = true;
            ItemList.IsVisible = false;
        }
        // Counts the order lines, not the units.
        Products.Text = Items.Count.ToString();
        Units.Text = received.ToString() + "/" + requested.ToString();
    }

    async Task openLine(LineItemWithProduct line)
    {
        if (line == null)
        {
            return;
        }
        CountRowPage page = new CountRowPage();
        page.mItem = mRows[line.id];
        page.mCountMode = mCountMode;
        // Remembered before the push so that OnAppearing knows which line gets the count on
        // return.
        mShownLine = line;
        await Navigation.PushAsync(page);
    }

    LineItemWithProduct getLine(string id)
    {
        // Returns null for an unknown id, and openLine then does nothing.
        return mOrder.line_items.Find(l => l.id == id);
    }

    async void ItemList_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        await openLine(getLine(((ListPurchaseOrderItem)e.Item).GUID));
    }

    public async void OnShow(object sender, EventArgs e)
    {
        await openLine(getLine(((ListPurchaseOrderItem)((MenuItem)sender).CommandParameter).GUID));
    }

    /// <summary>
    /// A scanned barcode opens the order line of that item.
    /// </summary>
    async void handleScan(string barcode)
    {
        // The barcode must match exactly; if several lines carry the same barcode, only the first
        // one opens.
        LineItemWithProduct line = mOrder.line_items.Find(l => mRows[l.id].item.item.Barcode == barcode);
        if (line == null)
        {
            await DisplayAlert(AppResources.ItemNotFoundInPurchaseOrder, barcode, AppResources.OK);
            return;
        }
        await openLine(line);
    }

    /// <summary>
    /// After a confirm, every line is received in full and the order saved.
    /// </summary>
    async void ReceiveAllButton_Clicked(object sender, EventArgs e)
    {
        if (await DisplayAlert(AppResources.ReceiveAllTitle, AppResources.ReceiveAllMessage, AppResources.Yes, AppResources.No))
        {
            foreach (LineItemWithProduct line in mOrder.line_items)
            {
                // Example: with 5 requested, both 2 received and 7 received become 5.
                mRows[line.id].itemCount = mRows[line.id].expectedCount;
                line.received_quantity = mRows[line.id].itemCount.ToString();
            }
            mOrderStore.updateOrder(mOrder);
            updateLineList();
        }
    }
}
