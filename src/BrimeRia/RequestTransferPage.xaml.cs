/*
 * Edits a stored transfer request held in mCount: its sending shop, its reference, and one row per
 * item with the requested quantity in expectedCount. Items come in from SearchToTransferPage
 * through itemsToAdd or from Zebra scans, and each row is changed in CountRowPage. Changes made
 * here are written at once through mCountStore.updateCount. Changes made on a pushed page are
 * saved when this page shows again, flagged by mCountWasShown. OnAppearing rebuilds the shown rows
 * from mCount.items every time. With mAllowItemEditing false, the search button is removed and
 * editing actions end in an alert.
 */
using CheckPoint;
using CommunityToolkit.Mvvm.Messaging;
using LorvoTixMaui.Utilities;
using System.Collections.ObjectModel;
using BrimeRia.Resources.Strings;
using Utilities;

namespace BrimeRia;

/// <summary>
/// One transfer request: the warehouse asked to send, the reference and the requested quantity
/// (expectedCount) of each row. Read-only when mAllowItemEditing is false.
/// </summary>
public partial class RequestTransferPage : ContentPage
{
    SettingService mSettings = new SettingService();
    bool mShowImages = true;
    bool mEnableZebraScanner = true;
    /// <summary>
    /// Built from the Dalvilia settings, whatever the item source setting is.
    /// </summary>
    DalviliaRestClient mItemClient;

    /// <summary>
    /// Must be set, together with mCountStore, before the page is shown, since OnAppearing reads it
    /// at once.
    /// </summary>
    public ItemCount mCount;
    public CountMode mCountMode = CountMode.RequestForTransfer;
    public ItemCountStore mCountStore;
    public bool mAllowItemEditing = true;
    /// <summary>
    /// Filled by SearchToTransferPage; the items become rows when this page shows again.
    /// </summary>
    public List<CheckPointItem> itemsToAdd = new List<CheckPointItem>();
    /// <summary>
    /// Set by CountRowPage when another barcode was scanned there.
    /// </summary>
    public bool mNewBarcodeScannedFromItemPage = false;
    public string mBarcode;
    private ObservableCollection<ListItemCountRow> items = new ObservableCollection<ListItemCountRow>();
    public ObservableCollection<ListItemCountRow> Items => items;
    /// <summary>
    /// Set when a page that can change mCount is pushed or when search items are added, so that the
    /// next OnAppearing saves once.
    /// </summary>
    bool mCountWasShown = false;

    public RequestTransferPage()
    {
        InitializeComponent();
        // Any value other than "1" hides product images, and only the exact value "false" turns
        // the scanner off.
        if (mSettings.getSetting("ShowProductImages", "1") != "1")
        {
            mShowImages = false;
        }
        if (mSettings.getSetting("useZebraScanner", "true") == "false")
        {
            mEnableZebraScanner = false;
        }
        string loginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");
        mItemClient = new DalviliaRestClient(loginType, mSettings.getSetting("ItemUserName", ""), mSettings.getSetting("SubUserName", ""), mSettings.getSetting("ItemPassword", ""),
            mSettings.getSetting("ItemStockLocation", ""), mSettings.getSetting("ItemStoreNumber", ""), AppResources.DalviliaAllShops);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        Title = AppResources.RequestTransferTitle;
        // A null or empty sending shop shows an orange prompt instead.
        if (mCount.sendingStore != null && mCount.sendingStore != "")
        {
            SelectedShop.Text = mCount.sendingStore;
            SelectedShop.TextColor = Colors.Black;
        }
        else
        {
            SelectedShop.Text = AppResources.NoTargetShopSelected;
            SelectedShop.TextColor = Colors.Orange;
        }
        // Items picked in the search become rows asking for one of each.
        foreach (CheckPointItem item in itemsToAdd)
        {
            mCount.items.Add(newRow(item));
            mCountWasShown = true;
        }
        // Cleared so that a later appearance doesn't add the same picks again.
        itemsToAdd.Clear();
        // Saved once on return from the shop, search or row page, after they may have changed it.
        if (mCountWasShown)
        {
            mCountStore.updateCount(mCount, true);
            mCountWasShown = false;
        }
        updateCountList();
        ReferenceField.Text = mCount.reference;
        ReferenceField.IsEnabled = mAllowItemEditing;
        // A read-only request loses the search button; the other editing paths check
        // editingAllowed.
        if (!mAllowItemEditing)
        {
            ToolbarItems.Remove(SearchButton);
        }
        EnableZebraScanner();
        // Handled after the scanner is enabled again, as if the barcode had been scanned on this
        // page.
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
            // Scans made on a pushed page must not also reach this handler; EnableZebraScanner
            // registers it again on return.
            WeakReferenceMessenger.Default.Unregister<BarcodeScannedMessage>(this);
        }
    }

    void EnableZebraScanner()
    {
        if (mEnableZebraScanner)
        {
            WeakReferenceMessenger.Default.Send(new EnableZebraMessage("Zebra enabled"));
            if (!WeakReferenceMessenger.Default.IsRegistered<BarcodeScannedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<BarcodeScannedMessage>(this, (r, m) => handleScan(m.Value));
            }
        }
    }

    ItemCountRow newRow(CheckPointItem item)
    {
        ItemCountRow row = new ItemCountRow();
        row.guid = Guid.NewGuid().ToString();
        row.item = item;
        row.expectedCount = 1;
        return row;
    }

    /// <summary>
    /// Rebuilds the rows and totals; Units is the total requested quantity.
    /// </summary>
    void updateCountList()
    {
        Items.Clear();
        int units = 0;
        foreach (ItemCountRow icr in mCount.items)
        {
            // For example, rows asking for 1 and 3 give Products 2 and Units 4.
            units += icr.expectedCount;
            ListItemCountRow row = new ListItemCountRow();
            // The row's guid links the list entry back to its ItemCountRow for tap, show and
            // delete.
            row.GUID = icr.guid;
            row.ProductName = icr.item.item.ArticleName;
            row.Details = icr.item.item.ArticleName2;
            // An item without an image URL shows noimage.png, and so does every item when images
            // are turned off.
            if (icr.item.item.ImageURL != null && icr.item.item.ImageURL != "" && mShowImages)
            {
                row.ImageURL = icr.item.item.ImageURL;
            }
            else
            {
                row.ImageURL = "noimage.png";
            }
            row.Quantity = icr.expectedCount.ToString();
            Items.Add(row);
        }
        if (Items.Count > 0)
        {
            EmptyLabel.IsVisible = false;
            ItemList.IsVisible = true;
            ItemList.ItemsSource = Items;
        }
        else
        {
            EmptyLabel.IsVisible = true;
            ItemList.IsVisible = false;
        }
        Products.Text = Items.Count.ToString();
        Units.Text = units.ToString();
    }

    /// <summary>
    /// Shows the edit-not-allowed alert and returns false on a read-only request.
    /// </summary>
    async Task<bool> editingAllowed()
    {
        if (!mAllowItemEditing)
        {
            await DisplayAlert(AppResources.RequestTransferTitle, AppResources.TransferRequestEditNotAllowed, AppResources.OK);
        }
        return mAllowItemEditing;
    }

    private void ReferenceField_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (!mAllowItemEditing || ReferenceField.Text == null)
        {
            return;
        }
        // References are capped at 19 characters, as on the other transfer pages.
        mCount.reference = ReferenceField.Text.Length < 20 ? ReferenceField.Text : ReferenceField.Text.Substring(0, 19);
        // Each keystroke saves the whole count. A 25-character entry is stored as its first 19
        // characters, while the field still shows all 25.
        mCountStore.updateCount(mCount, true);
    }

    async void SelectShop_Tapped(object sender, EventArgs e)
    {
        if (await editingAllowed())
        {
            SelectTransferShopPage page = new SelectTransferShopPage();
            page.mCount = mCount;
            // The shop page works on this same mCount, and mCountWasShown makes the next
            // OnAppearing save any shop chosen there.
            page.mRequestTransfer = true;
            mCountWasShown = true;
            await Navigation.PushAsync(page);
        }
    }

    async void SearchButton_Clicked(object sender, EventArgs e)
    {
        SearchToTransferPage page = new SearchToTransferPage();
        page.mCaller = this;
        itemsToAdd.Clear();
        await Navigation.PushAsync(page);
    }

    /// <summary>
    /// A scanned item opens its row (a new one asking for one) in CountRowPage.
    /// </summary>
    async void handleScan(string barcode)
    {
        // The read-only check comes first, so in that mode a scan only shows the alert.
        if (!await editingAllowed())
        {
            return;
        }
        CheckPointSearchResults result = await mItemClient.SearchForScannedItem(barcode);
        if (result.items == null || result.items.Count == 0)
        {
            await DisplayAlert(AppResources.UnknownBarcode, AppResources.BarcodeNotFound + ": " + barcode, AppResources.ScanAgain);
            return;
        }
        // When a barcode finds several items, only the first match is used.
        CheckPointItem item = result.items[0];
        // An existing row for the same item, matched by Equals, is reopened rather than
        // duplicated.
        ItemCountRow row = mCount.items.Find(r => r.item.Equals(item));
        bool scannedBefore = row != null;
        if (row == null)
        {
            row = newRow(item);
            mCount.items.Add(row);
            // A new row is saved and listed before CountRowPage opens, so it stays in the request,
            // asking for one, even if that page is left unchanged.
            mCountStore.updateCount(mCount, true);
            updateCountList();
        }
        await openRow(row, scannedBefore);
    }

    async Task openRow(ItemCountRow row, bool scannedBefore)
    {
        // A list entry without a matching row is ignored. In read-only mode, even viewing a row
        // shows the alert instead.
        if (row == null || !await editingAllowed())
        {
            return;
        }
        CountRowPage page = new CountRowPage();
        page.mItem = row;
        page.mCountMode = mCountMode;
        page.mCountBlind = mCount.countBlind;
        page.mItemWasScannedBefore = scannedBefore;
        page.mParentInTransferRequest = this;
        mCountWasShown = true;
        await Navigation.PushAsync(page);
    }

    ItemCountRow getCountRowFromList(ListItemCountRow listRow)
    {
        // Returns null when no row has that guid, and openRow then does nothing.
        return mCount.items.Find(r => r.guid == listRow.GUID);
    }

    async void ItemList_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        await openRow(getCountRowFromList((ListItemCountRow)e.Item), false);
    }

    public async void OnShow(object sender, EventArgs e)
    {
        await openRow(getCountRowFromList((ListItemCountRow)((MenuItem)sender).CommandParameter), false);
    }

    public async void OnDelete(object sender, EventArgs e)
    {
        var mi = ((MenuItem)sender);
        // The edit check runs before the confirmation, so a read-only request never asks.
        if (await editingAllowed() && await DisplayAlert(AppResources.DeleteProductTitle, AppResources.DeleteProductMessage, AppResources.Yes, AppResources.No))
        {
            mCount.items.Remove(getCountRowFromList((ListItemCountRow)mi.CommandParameter));
            updateCountList();
            mCountStore.updateCount(mCount, true);
        }
    }
}
