/*
 * Shows the counts kept in the archive store, and lets the user send one again, restore it into
 * its module's working store, or delete one or all of them. Each archived entry holds an ItemCount
 * as Base64-encoded JSON, which is decoded separately for display, sending and restoring. The
 * constructor reads connection settings once and builds the item client that the send handler
 * uses. OnAppearing reloads mCounts and the bound DisplayCounts collection. The menu handlers find
 * an entry by GUID in that list, so they only see entries loaded by the most recent refresh.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Maui.Controls;
namespace BrimeRia;
[global::Microsoft.Maui.Controls.Xaml.XamlCompilation(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
public partial class ArchivesPage : global::Microsoft.Maui.Controls.ContentPage
{
    /// <summary>
    /// Bound as the list's ItemsSource; it is cleared and refilled in place on each refresh, so the
    /// same collection instance stays bound.
    /// </summary>
    public ObservableCollection<Utilities.ListItemCount> DisplayCounts { get { return displayCounts; } }
    CheckPoint.SettingService mSettings = new CheckPoint.SettingService();
    /// <summary>
    /// Raw archive entries from the last load, still in their encoded form; getCount and
    /// DeleteAllButton_Clicked read this list, not the store.
    /// </summary>
    public List<Utilities.ArchivedCount> mCounts = new List<Utilities.ArchivedCount>();
    Utilities.ArchiveStore? mStore;
    /// <summary>
    /// Replaced on each send or restore with a store for the selected count's CountMode, then used
    /// to check whether that module still holds the count.
    /// </summary>
    Utilities.ItemCountStore? mCountStore;
    CheckPoint.BOSearchClient? mItemClient;
    ObservableCollection<Utilities.ListItemCount> displayCounts = new ObservableCollection<Utilities.ListItemCount>();
    string mServerIP;
    string mStoreID;
    string mUserName;
    string mPassword;
    string mCompany;
    string SendMessageTitle = "";
    string SendMessageText = "";
    string DeleteMessageTitle = "";
    string DeleteMessageText = "";
    string mItemSourceType;
    public ArchivesPage()
    {
        InitializeComponent();
        mStore = new Utilities.ArchiveStore();
        // Sorted by the timestamp text ("HH:mm dd.MM.yy", so by time of day) here, but
        // updateCountList reloads without sorting, so after OnAppearing the order is whatever
        // getCounts returns.
        mCounts = mStore.getCounts().OrderBy(x => x.timestamp).ToList();
        // Default source type is "SmartStore", so with no setting saved a CSRestClient is built.
        mItemSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");
        mServerIP = mSettings.getSetting("ItemServerAddress", "");
        mStoreID = mSettings.getSetting("ItemStoreNumber", "");
        mUserName = mSettings.getSetting("ItemUserName", "");
        mPassword = mSettings.getSetting("ItemPassword", "");
        // Only the "SmartStore" and "Dalvilia" source types create a client; any other setting
        // leaves mItemClient null, and a later send then throws inside the try block and is shown
        // as a send failure.
        if (mItemSourceType == "SmartStore")
        {
            mCompany = mSettings.getSetting("ItemCompany", "");
            string UserNameForRouter = mSettings.getSetting("UserNameForRouter", "");
            string PasswordForRouter = mSettings.getSetting("PasswordForRouter", "");
            bool withTransaction = false;
            // Only the exact string "1" turns on transactions; any other stored value leaves it
            // false.
            if (mSettings.getSetting("SmartStoreIsLocallyInstalled", "0") == "1")
                withTransaction = true;
            mItemClient = new CheckPoint.CSRestClient(mServerIP, mUserName, mPassword, mStoreID, mCompany, UserNameForRouter, PasswordForRouter, withTransaction);
        }
        else if (mItemSourceType == "Dalvilia")
        {
            string itemStockLocation = mSettings.getSetting("ItemStockLocation", "");
            // The login type defaults to "Masteruser" when no setting is stored.
            string dalviliaLoginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");
            string SubUserName = mSettings.getSetting("SubUserName", "");
            mItemClient = new CheckPoint.DalviliaRestClient(dalviliaLoginType, mUserName, SubUserName, mPassword, itemStockLocation, mStoreID, BrimeRia.Resources.Strings.AppResources.DalviliaAllShops);
        }
    }
    /// <summary>
    /// Rebuilds the display rows from the archive store and switches between the list and the
    /// empty-archive label.
    /// </summary>
    void updateCountList()
    {
        DisplayCounts.Clear();
        // Hidden first so an error from an earlier refresh does not linger once every entry
        // decodes.
        ErrorLabel.IsVisible = false;
        mCounts = mStore.getCounts();
        foreach (Utilities.ArchivedCount count in mCounts)
        {
            // Each entry is decoded on its own, so one entry that fails is skipped and the rest
            // are still listed. The label then shows the message of the last failure.
            try
            {
                Utilities.ListItemCount currentItem = new Utilities.ListItemCount();
                currentItem.GUID = count.guid;
                Utilities.ItemCount currentCount = Newtonsoft.Json.JsonConvert.DeserializeObject<Utilities.ItemCount>(mStore.Base64Decode(count.countString));
                // The label is the CountMode enum name, a colon and the count's reference.
                currentItem.CountName = count.type.ToString() + ": " + currentCount.reference;
                currentItem.TimeStamp = count.timestamp;
                // Sums itemCount over all rows, while the product figure is the number of rows.
                // For example, rows with itemCount 2 and 3 give 2 products and 5 items.
                int numberOfItems = 0;
                foreach (Utilities.ItemCountRow row in currentCount.items)
                {
                    numberOfItems = numberOfItems + row.itemCount;
                }
                currentItem.Details = currentCount.items.Count.ToString() + BrimeRia.Resources.Strings.AppResources.NumberOfProductsInCount + numberOfItems.ToString() + BrimeRia.Resources.Strings.AppResources.NumberOfItemsInCount;
                DisplayCounts.Add(currentItem);
            }
            catch (Exception ex)
            {
                ErrorLabel.IsVisible = true;
                ErrorLabel.Text = ex.Message;
            }
        }
        if (DisplayCounts.Count > 0)
        {
            NoCountsLabel.IsVisible = false;
            CountList.IsVisible = true;
            CountList.ItemsSource = DisplayCounts;
        }
        else
        {
            NoCountsLabel.IsVisible = true;
            NoCountsLabel.Text = BrimeRia.Resources.Strings.AppResources.ArchiveIsEmpty;
            CountList.IsVisible = false;
        }
        // Uses mCounts.Count, which includes entries that failed to decode. With 3 archived
        // entries and one corrupt, the title says 3 while the list shows 2 rows.
        Title = BrimeRia.Resources.Strings.AppResources.Archive + " - " + mCounts.Count.ToString() + BrimeRia.Resources.Strings.AppResources.ArchiveNumberOfFiles;
    }
    /// <summary>
    /// Reloads on every appearance, so entries archived while another page was open show up when
    /// the user comes back.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        updateCountList();
    }
    /// <summary>
    /// Resends an archived count through mItemClient after confirmation, but only when the count's
    /// module store has no count with the same GUID. Otherwise it tells the user which module still
    /// holds it.
    /// </summary>
    public async void OnSendAgain(object sender, EventArgs e)
    {
        var menuItem = ((MenuItem)sender);
        // CommandParameter has to be the bound ListItemCount row, or the cast throws.
        Utilities.ListItemCount item = (Utilities.ListItemCount)menuItem.CommandParameter;
        Utilities.ArchivedCount count = getCount(item.GUID);
        // A null here means the GUID is not in the list from the last refresh, and the tap does
        // nothing.
        if (count != null)
        {
            mCountStore = new Utilities.ItemCountStore(count.type);
            if (mCountStore.getCount(count.guid) == null)
            {
                // Chooses the confirmation prompt for the mode. GoodsReceivedFromOrder and
                // NotDefined reuse the inventory-count prompt. A mode missing from the switch
                // keeps the prompt from the previous send, because these are fields.
                switch (count.type)
                {
                    case Utilities.CountMode.InventoryCount:
                        SendMessageTitle = BrimeRia.Resources.Strings.AppResources.InventoryCountSendTitle;
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.InventoryCountSendMessage;
                        break;
                    case Utilities.CountMode.FullCount:
                        SendMessageTitle = BrimeRia.Resources.Strings.AppResources.FullCountSendTitle;
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.FullCountSendMessage;
                        break;
                    case Utilities.CountMode.GoodsReceived:
                        SendMessageTitle = BrimeRia.Resources.Strings.AppResources.GoodsReceivedSendTitle;
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.GoodsReceivedSendMessage;
                        break;
                    case Utilities.CountMode.Campaigns:
                        SendMessageTitle = BrimeRia.Resources.Strings.AppResources.CampaignSendTitle;
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.CampaignSendMessage;
                        break;
                    case Utilities.CountMode.CustomerOrders:
                        SendMessageTitle = BrimeRia.Resources.Strings.AppResources.CustomerOrderSendTitle;
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.CustomerOrderSendMessage;
                        break;
                    case Utilities.CountMode.Ordering:
                        SendMessageTitle = BrimeRia.Resources.Strings.AppResources.OrderSendTitle;
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.OrderSendMessage;
                        break;
                    case Utilities.CountMode.Return:
                        SendMessageTitle = BrimeRia.Resources.Strings.AppResources.ReturnSendTitle;
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.ReturnSendMessage;
                        break;
                    case Utilities.CountMode.StockAdjustments:
                        SendMessageTitle = BrimeRia.Resources.Strings.AppResources.StockAdjustmentSendTitle;
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.StockAdjustmentSendMessage;
                        break;
                    case Utilities.CountMode.StoreTransfer:
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.TransferSendMessage;
                        SendMessageTitle = BrimeRia.Resources.Strings.AppResources.TransferSendTitle;
                        break;
                    case Utilities.CountMode.GoodsReceivedFromOrder:
                    case Utilities.CountMode.NotDefined:
                        SendMessageTitle = BrimeRia.Resources.Strings.AppResources.InventoryCountSendTitle;
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.InventoryCountSendMessage;
                        break;
                }
                bool answer = await DisplayAlert(SendMessageTitle, SendMessageText, BrimeRia.Resources.Strings.AppResources.Yes, BrimeRia.Resources.Strings.AppResources.No);
                if (answer)
                {
                    CheckPoint.SendResult result = new CheckPoint.SendResult();
                    try
                    {
                        // The list is disabled while the send is awaited, so the user cannot start
                        // another action on a row.
                        SetInputEnabled(false);
                        // Decoded again from the archive entry rather than taken from the display
                        // row, which only holds summary text.
                        Utilities.ItemCount? CountToSend = Newtonsoft.Json.JsonConvert.DeserializeObject<Utilities.ItemCount>(mStore.Base64Decode(count.countString));
                        result = await mItemClient.sendCount(count.type, CountToSend);
                        // This line is skipped if sendCount throws, so the catch block enables the
                        // list again.
                        SetInputEnabled(true);
                        // A failed send reported by the client is shown together with its message.
                        // The list is only reloaded after a success.
                        if (result.result == true)
                        {
                            await DisplayAlert(BrimeRia.Resources.Strings.AppResources.SendingSucceededTitle, BrimeRia.Resources.Strings.AppResources.ArchiveSendingSucceededMessage, BrimeRia.Resources.Strings.AppResources.OK);
                            updateCountList();
                        }
                        else
                            await DisplayAlert(BrimeRia.Resources.Strings.AppResources.SendingFailedTitle, BrimeRia.Resources.Strings.AppResources.SendingFailedMessage + ": " + result.message, BrimeRia.Resources.Strings.AppResources.OK);
                    }
                    catch (Exception ex)
                    {
                        SetInputEnabled(true);
                        await DisplayAlert(BrimeRia.Resources.Strings.AppResources.SendingFailedTitle, ex.Message, BrimeRia.Resources.Strings.AppResources.OK);
                    }
                }
            }
            else
            {
                string SendAgainName = "";
                // Maps the mode to its module name for the message. A mode missing from the switch
                // leaves the name empty.
                switch (count.type)
                {
                    case Utilities.CountMode.InventoryCount:
                        SendAgainName = BrimeRia.Resources.Strings.AppResources.ModuleName_InventoryCount;
                        break;
                    case Utilities.CountMode.FullCount:
                        SendAgainName = BrimeRia.Resources.Strings.AppResources.ModuleName_FullCount;
                        break;
                    case Utilities.CountMode.GoodsReceived:
                        SendAgainName = BrimeRia.Resources.Strings.AppResources.ModuleName_GoodsReceived;
                        break;
                    case Utilities.CountMode.Campaigns:
                        SendAgainName = BrimeRia.Resources.Strings.AppResources.ModuleName_Campaigns;
                        break;
                    case Utilities.CountMode.CustomerOrders:
                        SendAgainName = BrimeRia.Resources.Strings.AppResources.ModuleName_CustomerOrders;
                        break;
                    case Utilities.CountMode.Ordering:
                        SendAgainName = BrimeRia.Resources.Strings.AppResources.ModuleName_Ordering;
                        break;
                    case Utilities.CountMode.Return:
                        SendAgainName = BrimeRia.Resources.Strings.AppResources.ModuleName_Returns;
                        break;
                    case Utilities.CountMode.StockAdjustments:
                        SendAgainName = BrimeRia.Resources.Strings.AppResources.ModuleName_StockAdjustments;
                        break;
                    case Utilities.CountMode.StoreTransfer:
                        SendAgainName = BrimeRia.Resources.Strings.AppResources.ModuleName_StoreTransfers;
                        break;
                    case Utilities.CountMode.GoodsReceivedFromOrder:
                    case Utilities.CountMode.NotDefined:
                        SendAgainName = BrimeRia.Resources.Strings.AppResources.ModuleName_ReceivePurchaseOrders;
                        break;
                }
                // The resource text holds a literal "XX" placeholder, which is replaced with the
                // module name.
                string Message = BrimeRia.Resources.Strings.AppResources.ArchiveFileNotSentMessage.Replace("XX", SendAgainName);
                await DisplayAlert(BrimeRia.Resources.Strings.AppResources.ArchiveFileNotSentTitle, Message, BrimeRia.Resources.Strings.AppResources.OK);
            }
        }
    }
    /// <summary>
    /// Copies an archived count back into its module's working store when that store has no count
    /// with the same GUID, then leaves this page. The archive entry itself is not removed.
    /// </summary>
    public async void OnRestore(object sender, EventArgs e)
    {
        var menuItem = ((MenuItem)sender);
        Utilities.ListItemCount item = (Utilities.ListItemCount)menuItem.CommandParameter;
        Utilities.ArchivedCount count = getCount(item.GUID);
        if (count != null)
        {
            try
            {
                mCountStore = new Utilities.ItemCountStore(count.type);
                if (mCountStore.getCount(count.guid) == null)
                {
                    Utilities.ItemCount currentCount = Newtonsoft.Json.JsonConvert.DeserializeObject<Utilities.ItemCount>(mStore.Base64Decode(count.countString));
                    // The restored count's reference gets the restored tag appended, so it shows
                    // as restored in the module.
                    currentCount.reference = currentCount.reference + BrimeRia.Resources.Strings.AppResources.ArchiveFileRestoredTag;
                    // The count is written before the message is built, so the copy stays in the
                    // store even if the alert or navigation then throws.
                    mCountStore.updateCount(currentCount, false);
                    string RestoreName = "";
                    switch (count.type)
                    {
                        case Utilities.CountMode.InventoryCount:
                            RestoreName = BrimeRia.Resources.Strings.AppResources.ModuleName_InventoryCount;
                            break;
                        case Utilities.CountMode.FullCount:
                            RestoreName = BrimeRia.Resources.Strings.AppResources.ModuleName_FullCount;
                            break;
                        case Utilities.CountMode.GoodsReceived:
                            RestoreName = BrimeRia.Resources.Strings.AppResources.ModuleName_GoodsReceived;
                            break;
                        case Utilities.CountMode.Campaigns:
                            RestoreName = BrimeRia.Resources.Strings.AppResources.ModuleName_Campaigns;
                            break;
                        case Utilities.CountMode.CustomerOrders:
                            RestoreName = BrimeRia.Resources.Strings.AppResources.ModuleName_CustomerOrders;
                            break;
                        case Utilities.CountMode.Ordering:
                            RestoreName = BrimeRia.Resources.Strings.AppResources.ModuleName_Ordering;
                            break;
                        case Utilities.CountMode.Return:
                            RestoreName = BrimeRia.Resources.Strings.AppResources.ModuleName_Returns;
                            break;
                        case Utilities.CountMode.StockAdjustments:
                            RestoreName = BrimeRia.Resources.Strings.AppResources.ModuleName_StockAdjustments;
                            break;
                        case Utilities.CountMode.StoreTransfer:
                            RestoreName = BrimeRia.Resources.Strings.AppResources.ModuleName_StoreTransfers;
                            break;
                        case Utilities.CountMode.GoodsReceivedFromOrder:
                        case Utilities.CountMode.NotDefined:
                            RestoreName = BrimeRia.Resources.Strings.AppResources.ModuleName_ReceivePurchaseOrders;
                            break;
                    }
                    // Same "XX" substitution as in the send handler, naming the module where the
                    // restored count can now be found.
                    string Message = BrimeRia.Resources.Strings.AppResources.ArchiveOpenNamedModule.Replace("XX", RestoreName);
                    await DisplayAlert(BrimeRia.Resources.Strings.AppResources.ArchiveItemRestored, Message, BrimeRia.Resources.Strings.AppResources.OK);
                    // Returns to the previous page once the user has dismissed the alert.
                    await Navigation.PopAsync();
                }
                else
                    await DisplayAlert(BrimeRia.Resources.Strings.AppResources.ArchiveRestoreSkipped, BrimeRia.Resources.Strings.AppResources.ArchiveRestoreNotNeeded, BrimeRia.Resources.Strings.AppResources.OK);
            }
            catch (Exception ex)
            {
                // Restore failures go to the page's error label instead of an alert, unlike send
                // failures.
                ErrorLabel.IsVisible = true;
                ErrorLabel.Text = ex.Message;
            }
        }
    }
    /// <summary>
    /// Deletes one archived entry after a type-specific confirmation, then reloads the list.
    /// </summary>
    public async void OnDelete(object sender, EventArgs e)
    {
        var mi = ((MenuItem)sender);
        Utilities.ListItemCount item = (Utilities.ListItemCount)mi.CommandParameter;
        // Looks the entry up in the archive store directly instead of in mCounts, so the CountMode
        // comes from the stored record.
        var CountType = mStore.getCount(item.GUID).type;
        switch (CountType)
        {
            // FullCount and the two fallback modes reuse the inventory-count delete prompt.
            case Utilities.CountMode.InventoryCount:
                DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.InventoryCountDeleteTitle;
                DeleteMessageText = BrimeRia.Resources.Strings.AppResources.InventoryCountDeleteMessage;
                break;
            case Utilities.CountMode.FullCount:
                DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.InventoryCountDeleteTitle;
                DeleteMessageText = BrimeRia.Resources.Strings.AppResources.InventoryCountDeleteMessage;
                break;
            case Utilities.CountMode.GoodsReceived:
                DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.GoodsReceivedDeleteTitle;
                DeleteMessageText = BrimeRia.Resources.Strings.AppResources.GoodsReceivedDeleteMessage;
                break;
            case Utilities.CountMode.Campaigns:
                DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.CampaignDeleteTitle;
                DeleteMessageText = BrimeRia.Resources.Strings.AppResources.CampaignDeleteMessage;
                break;
            case Utilities.CountMode.CustomerOrders:
                DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.CustomerOrderDeleteTitle;
                DeleteMessageText = BrimeRia.Resources.Strings.AppResources.CustomerOrderDeleteMessage;
                break;
            case Utilities.CountMode.Ordering:
                DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.OrderDeleteTitle;
                DeleteMessageText = BrimeRia.Resources.Strings.AppResources.OrderDeleteMessage;
                break;
            case Utilities.CountMode.Return:
                DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.ReturnDeleteTitle;
                DeleteMessageText = BrimeRia.Resources.Strings.AppResources.ReturnDeleteMessage;
                break;
            case Utilities.CountMode.StockAdjustments:
                DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.StockAdjustmentDeleteTitle;
                DeleteMessageText = BrimeRia.Resources.Strings.AppResources.StockAdjustmentDeleteMessage;
                break;
            case Utilities.CountMode.StoreTransfer:
                DeleteMessageText = BrimeRia.Resources.Strings.AppResources.TransferDeleteMessage;
                DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.TransferDeleteTitle;
                break;
            case Utilities.CountMode.GoodsReceivedFromOrder:
            case Utilities.CountMode.NotDefined:
                DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.InventoryCountDeleteTitle;
                DeleteMessageText = BrimeRia.Resources.Strings.AppResources.InventoryCountDeleteMessage;
                break;
        }
        // The title and text are fields that keep their last values, so a CountMode not handled
        // by the switch reuses the prompt from the previous delete.
        var result = await DisplayAlert(DeleteMessageTitle, DeleteMessageText, BrimeRia.Resources.Strings.AppResources.Yes, BrimeRia.Resources.Strings.AppResources.No);
        if (result)
        {
            // Removal is by GUID in the store; the refresh then rebuilds mCounts and the display
            // rows from what remains.
            mStore.removeCount(item.GUID);
            updateCountList();
        }
    }
    /// <summary>
    /// Posts the change to the main thread so it can be called after an await on any thread. The
    /// change is queued, so it may apply after this method returns.
    /// </summary>
    void SetInputEnabled(bool enabled)
    {
        Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread
        (
            () =>
            {
                CountList.IsEnabled = enabled;
            }
        );
    }
    /// <summary>
    /// Asks for confirmation and clears the whole archive. It only asks when the last loaded list
    /// is not empty.
    /// </summary>
    async void DeleteAllButton_Clicked(object? sender, EventArgs e)
    {
        if (mCounts.Count > 0)
        {
            bool answer = await DisplayAlert(BrimeRia.Resources.Strings.AppResources.ArchiveDeleteAllFilesTitle, BrimeRia.Resources.Strings.AppResources.ArchiveDeleteAllFilesMessage, BrimeRia.Resources.Strings.AppResources.Yes, BrimeRia.Resources.Strings.AppResources.No);
            if (answer)
            {
                // Every entry is removed from the store, and the refresh then shows the
                // empty-archive label.
                mStore.removeCounts();
                updateCountList();
            }
        }
    }
    /// <summary>
    /// Linear search of mCounts that returns the first entry whose guid equals id. It returns null
    /// when there is no match, including entries added to the store after the last refresh.
    /// </summary>
    Utilities.ArchivedCount? getCount(string id)
    {
        foreach(Utilities.ArchivedCount count in mCounts)
        {
            if (count.guid == id)
                return count;
        }
        return null;
    }
}
