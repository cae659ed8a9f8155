/*
 * Shows one item count, a transfer from a sending store, as a list and keeps it saved through
 * mCountStore. The caller must set mCount, mCountStore and mCountMode before the page appears,
 * because OnAppearing reads them at once. On each appearance the header shows the sending store or
 * a warning, and the list is rebuilt from mCount.items into display rows. Reference edits and row
 * deletions change mCount directly and save through updateCount. Row taps and the Show action open
 * CountRowPage on the underlying ItemCountRow.
 */
using CheckPoint;
using System.Collections.ObjectModel;
using Utilities;

namespace BrimeRia;

public partial class IncomingTransferPage : ContentPage
{
    SettingService mSettings = new SettingService();
    /// <summary>
    /// Cleared in the constructor when the ShowProductImages setting is anything but "1"; the
    /// default "1" keeps images on when the setting is unset.
    /// </summary>
    bool mShowImages = true;

    public ItemCount mCount;
    public List<CheckPointItem> itemsToAdd = new List<CheckPointItem>();
    public ItemCountStore mCountStore;
    public CountMode mCountMode;
    private ObservableCollection<ListItemCountRow> items = new ObservableCollection<ListItemCountRow>();
    public ObservableCollection<ListItemCountRow> Items => items;
    public string mBarcode;
    string DeleteMessageTitle;
    string DeleteMessageText;
    /// <summary>
    /// Set when a CountRowPage is pushed, so that the next OnAppearing saves the count once,
    /// keeping edits made on that page, and then clears the flag.
    /// </summary>
    bool mCountWasShown = false;

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (mCount.sendingStore != null && mCount.sendingStore != "")
        {
            SelectedShop.Text = "<- " + mCount.sendingStore;
            SelectedShop.TextColor = Colors.Black;
        }
        else
        {
            SelectedShop.Text = BrimeRia.Resources.Strings.AppResources.NoTargetShopSelected;
            SelectedShop.TextColor = Colors.Orange;
        }
        if (mCountWasShown)
        {
            // Saved before the list is rebuilt, so the stored count matches what is about to be
            // shown.
            mCountStore.updateCount(mCount, true);
            mCountWasShown = false;
        }

        updateCountList();
        this.Title = mCount.reference;
        ReferenceField.Text = mCount.reference;
        DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.InventoryCountDeleteTitle;
        DeleteMessageText = BrimeRia.Resources.Strings.AppResources.InventoryCountDeleteMessage;
    }

    /// <summary>
    /// Builds one display row per entry in mCount.items, in the same order. Details shows the
    /// reason in Return and StockAdjustments modes and the barcode otherwise. Campaigns mode blanks
    /// quantities and hides the unit total.
    /// </summary>
    void updateCountList()
    {
        Items.Clear();
        int units = 0;
        foreach (ItemCountRow icr in mCount.items)
        {
            // Added before the try, so a row whose display fails still counts toward the unit
            // total.
            units += icr.itemCount;
            ListItemCountRow row = new ListItemCountRow();
            try
            {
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
                if (icr.item.item.ImageURL != null && icr.item.item.ImageURL != "" && mShowImages)
                {
                    row.ImageURL = icr.item.item.ImageURL;
                }
                else
                {
                    row.ImageURL = "noimage.png";
                }
                if (mCountMode == CountMode.Campaigns)
                {
                    row.Quantity = "";
                }
                else
                {
                    row.Quantity = icr.itemCount.ToString();
                }
            }
            catch (Exception ex)
            {
                // A row whose item data throws still appears, with the exception message as its
                // name and quantity "0". This keeps Items aligned one-to-one with mCount.items.
                row.ProductName = ex.Message;
                row.Quantity = "0";
            }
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
        if (mCountMode == CountMode.Campaigns)
        {
            Products.Text = Items.Count.ToString();
            Units.IsVisible = false;
            UnitsLabel.IsVisible = false;
        }
        else
        {
            Products.Text = Items.Count.ToString();
            Units.Text = units.ToString();
        }
    }

    public IncomingTransferPage()
    {
        InitializeComponent();
        if (mSettings.getSetting("ShowProductImages", "1") != "1")
        {
            mShowImages = false;
        }
    }

    private void ReferenceField_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Keeps the reference under 20 characters: a 25-character entry stores only its first 19.
        // The entry field itself still shows the full text, and every keystroke saves the count.
        if (ReferenceField.Text.Length < 20)
        {
            mCount.reference = ReferenceField.Text;
            this.Title = mCount.reference;
        }
        else
        {
            mCount.reference = ReferenceField.Text.Substring(0, 19);
            this.Title = mCount.reference;
        }
        mCountStore.updateCount(mCount, true);
    }

    async void ItemList_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // ItemIndex indexes mCount.items directly, which works only because updateCountList adds
        // exactly one row per count row, in the same order.
        ItemCountRow selected = mCount.items[e.ItemIndex];
        var rowPage = new CountRowPage();
        rowPage.mItem = selected;
        rowPage.mCountMode = mCountMode;
        rowPage.mCountBlind = mCount.countBlind;
        await Navigation.PushAsync(rowPage);
        mCountWasShown = true;
    }

    /// <summary>
    /// Finds the count row behind a display row by guid; returns null when no row matches.
    /// </summary>
    ItemCountRow getCountRowFromList(ListItemCountRow listRow)
    {
        foreach (ItemCountRow rw in mCount.items)
        {
            if (rw.guid == listRow.GUID)
            {
                return rw;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first row whose item barcode matches, or null.
    /// </summary>
    ItemCountRow getCountRowFromList(string barcode)
    {
        foreach (ItemCountRow rw in mCount.items)
        {
            if (rw.item.item.Barcode == barcode)
            {
                return rw;
            }
        }
        return null;
    }

    /// <summary>
    /// Handle tapping the context action Show
    /// </summary>
    public async void OnShow(object sender, EventArgs e)
    {
        var mi = ((MenuItem)sender);
        ListItemCountRow listRow = (ListItemCountRow)mi.CommandParameter;
        ItemCountRow countRow = getCountRowFromList(listRow);
        var rowPage = new CountRowPage();
        rowPage.mItem = countRow;
        rowPage.mCountMode = mCountMode;
        rowPage.mCountBlind = mCount.countBlind;
        mCountWasShown = true;
        await Navigation.PushAsync(rowPage);
    }

    public async void OnDelete(object sender, EventArgs e)
    {
        var mi = ((MenuItem)sender);
        if (await this.DisplayAlert(BrimeRia.Resources.Strings.AppResources.DeleteProductTitle, BrimeRia.Resources.Strings.AppResources.DeleteProductMessage, BrimeRia.Resources.Strings.AppResources.Yes, BrimeRia.Resources.Strings.AppResources.No))
        {
            ListItemCountRow listRow = (ListItemCountRow)mi.CommandParameter;
            // The row is removed, the list is rebuilt, and only then is the count saved.
            removeCountRow(listRow);
            updateCountList();
            mCountStore.updateCount(mCount, true);
        }
    }

    void removeCountRow(ListItemCountRow toDelete)
    {
        foreach (ItemCountRow icr in mCount.items)
        {
            if (icr.guid == toDelete.GUID)
            {
                mCount.items.Remove(icr);
                // Returning right after Remove stops the foreach from moving on over the changed
                // collection, which would throw. Only the first row with that guid is removed.
                return;
            }
        }
    }
}
