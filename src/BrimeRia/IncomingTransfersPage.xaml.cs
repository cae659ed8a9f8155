/*
 * Lists the incoming store transfers for the configured user and stock location. Transfers fetched
 * from the transfers backend are merged into a local ItemCountStore, and the page shows one
 * summary row per stored transfer. Context menu actions open a transfer in IncomingTransferPage,
 * accept it, or delete it. Accepting first posts the count through the item client, then saves it
 * locally as accepted, then reports the status to the transfers backend, and only after that
 * removes it locally. mCounts is the list that getCount searches; the constructor and
 * updateCountList reload it from the store.
 */
using CheckPoint;
using System.Collections.ObjectModel;
using BrimeRia.Resources.Strings;
using Microsoft.Maui.Controls.Xaml;
using Newtonsoft.Json;
using Utilities;

namespace BrimeRia;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class IncomingTransfersPage : ContentPage
{
    /// <summary>
    /// Local store for incoming transfers. The same instance is handed to IncomingTransferPage, so
    /// both pages work on one store.
    /// </summary>
    private ItemCountStore mCountStore;
    private BOSearchClient mItemClient;
    private string mStoreID;
    private string mUserName;
    private string mPassword;

    // Constructors 

    public ObservableCollection<ListItemCount> DisplayCounts => displayCounts;

    private string SendMessageTitle;
    private string SendMessageText;
    private string DeleteMessageTitle;
    private string DeleteMessageText;
    private string referencePrefix;

    public CountMode mCountMode = CountMode.IncomingStoreTransfer;
    SettingService mSettings = new SettingService();

    /// <summary>
    /// Snapshot of the store's transfers. getCount searches only this list, so a transfer stored
    /// after the last reload is not found until updateCountList runs again.
    /// </summary>
    public List<ItemCount> mCounts = new List<ItemCount>();

    /// <summary>
    /// Backing list for DisplayCounts. Its rows are cleared and rebuilt on every updateCountList
    /// call.
    /// </summary>
    private ObservableCollection<ListItemCount> displayCounts = new ObservableCollection<ListItemCount>();

    private StoreTransfersClient mTransfersClient = new StoreTransfersClient();

    public IncomingTransfersPage()
    {
        InitializeComponent();

        // Load displayed counts 
        mCountStore = new ItemCountStore(CountMode.IncomingStoreTransfer);
        // Loaded here so that getCount can find stored transfers before the first remote refresh
        // finishes.
        mCounts = mCountStore.getCounts();

        mStoreID = mSettings.getSetting("ItemStoreNumber", "");
        mUserName = mSettings.getSetting("ItemUserName", "");
        mPassword = mSettings.getSetting("ItemPassword", "");

        string stockLocation = mSettings.getSetting("ItemStockLocation", "");
        string loginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");
        string subUserName = mSettings.getSetting("SubUserName", "");
        // Credentials and location are read once here, so setting changes made later do not reach
        // this client.
        mItemClient = new DalviliaRestClient(loginType, mUserName, subUserName, mPassword, stockLocation, mStoreID, BrimeRia.Resources.Strings.AppResources.DalviliaAllShops);

    }

    // Methods
    private async void updateCountList()
    {
        // Update displayed counts
        DisplayCounts.Clear();

        // Read fresh on every refresh, unlike the credential fields captured in the constructor.
        string userName = mSettings.getSetting("ItemUserName", "");
        string stockLocation = mSettings.getSetting("ItemStockLocation", "");
        // Read all counts from back office to get counts from other mobile devices
        List<ItemCount> remoteCounts = await mTransfersClient.getIncomingTransfers(userName, stockLocation);

        // Add all unknown counts
        foreach (ItemCount c in remoteCounts)
        {
            // Only transfers whose guid is not yet stored are added. Stored ones keep their local
            // state, for example an accepted status left by an earlier partial accept, and are not
            // overwritten by the remote copy.
            if (mCountStore.getCount(c.guid) == null)
            {
                mCountStore.addCount(c);
            }
        }
        mCounts = mCountStore.getCounts();

        foreach (ItemCount c in mCounts)
        {
            ListItemCount displayCount = new ListItemCount();
            displayCount.GUID = c.guid;
            displayCount.CountName = c.reference;
            // Reference "T-17" with sending store "S2" becomes "T-17 <- S2". A null or empty
            // sending store gives "T-17 <- ??".
            if (c.sendingStore != null && c.sendingStore != "")
            {
                displayCount.CountName = displayCount.CountName + " <- " + c.sendingStore;
            }
            else
            {
                displayCount.CountName = displayCount.CountName + " <- ??";
            }
            displayCount.TimeStamp = c.timeCreated;

            // Count total number of items
            int totalCount = 0;
            foreach (ItemCountRow item in c.items)
            {
                totalCount = totalCount + item.itemCount;
            }
            // Rows with item counts 2, 5 and 1 give "3", the products text, "8", then the items
            // text. The first number is the row count, the second the summed quantity.
            displayCount.Details = "" + c.items.Count + AppResources.NumberOfProductsInCount + totalCount + AppResources.NumberOfItemsInCount;

            displayCount.TimeStamp = c.timeCreated;
            DisplayCounts.Add(displayCount);
        }

        // Show/Hide no count text
        if (DisplayCounts.Count > 0)
        {
            NoCountsLabel.IsVisible = false;
            CountList.IsVisible = true;
            CountList.ItemsSource = DisplayCounts;
        }
        else
        {
            NoCountsLabel.IsVisible = true;
            NoCountsLabel.Text = AppResources.NoIncomingTransfersFound;
            CountList.IsVisible = false;
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Shown while the fetch runs. updateCountList replaces it with the not-found text when no
        // transfers exist.
        NoCountsLabel.Text = AppResources.LookingForIncomingTransfers;
        DeleteMessageTitle = AppResources.TransferDeleteTitle;
        DeleteMessageText = AppResources.TransferDeleteMessage;

        SendMessageTitle = AppResources.TransferAcceptTitle;
        SendMessageText = AppResources.TransferAcceptMessage;
        referencePrefix = AppResources.TransferReference;

        Title = AppResources.ModuleName_IncomingStoreTransfers;

        // updateCountList is async void and not awaited, so OnAppearing returns before the fetch
        // completes and does not catch its exceptions.
        updateCountList();
    }

    //
    // Context menu events 
    //
    public async void OnAccept(object sender, EventArgs e)
    {
        MenuItem mi = ((MenuItem)sender);
        ListItemCount count = (ListItemCount)mi.CommandParameter;

        ItemCount c = getCount(count.GUID);
        if (c != null)
        {
            // Confirm accept 
            string sendMessage = SendMessageText + c.sendingStore + "?";
            // The question is SendMessageText followed directly by the sending store and "?".
            bool answer = await DisplayAlert(SendMessageTitle, sendMessage, AppResources.Yes, AppResources.No);
            if (answer == true)
            {
                // Send to remote 
                SendResult result = new SendResult();
                try
                {
                    // Disables the list while the post runs. It is re-enabled before any alert,
                    // both on the normal path and in the catch.
                    SetInputEnabled(false);

                    // Update transfer status for accepted store transfer
                    c.transferStatus = (int)TransferStatus.Accepted;

                    // Post accepted count to off-site backend, unless the stored copy is already
                    // accepted: then an earlier accept posted the stock and only its status update failed
                    if (mCountStore.getCount(c.guid)?.transferStatus != (int)TransferStatus.Accepted)
                        result = await mItemClient.sendCount(mCountMode, c);

                    SetInputEnabled(true);

                    // When the post was skipped, result is still the freshly constructed
                    // SendResult, so this branch then depends on that type's default value.
                    if (result.result == true)
                    {
                        // Stored as accepted first, so nothing that fails below posts the stock again
                        mCountStore.updateCount(c, false);
                        await DisplayAlert(AppResources.SendingSucceededTitle, AppResources.SendingSucceededMessage, AppResources.OK);

                        // Send transfer status to transfers backend
                        result = await mTransfersClient.updateStoreTransfer(c.guid, c.transferStatus);

                        // Remove transfer once the backend has its status; else it stays, accepted, for another try
                        if (result.result == true)
                            mCountStore.removeCount(c.guid);
                        else
                            await DisplayAlert(AppResources.SendingFailedTitle, AppResources.SendingFailedMessage + ": " + result.message, AppResources.OK);

                        // Update display
                        updateCountList();
                    }
                    else
                    {
                        // Resets only the in-memory object. The store is not updated on this path,
                        // so the stored copy keeps whatever status it had before.
                        c.transferStatus = (int)TransferStatus.New;
                        await DisplayAlert(AppResources.SendingFailedTitle, AppResources.SendingFailedMessage + ": " + result.message, AppResources.OK);
                    }
                }
                catch (Exception ex)
                {
                    // Needed here because an exception can skip the re-enable after the post.
                    SetInputEnabled(true);
                    await DisplayAlert(AppResources.SendingFailedTitle, ex.Message, AppResources.OK);
                }
            }
        }
    }

    public async void OnShow(object sender, EventArgs e)
    {
        MenuItem mi = ((MenuItem)sender);
        ListItemCount count = (ListItemCount)mi.CommandParameter;
        ItemCount c = getCount(count.GUID);

        if (c != null)
        {
            // Navigate 
            IncomingTransferPage incomingTransferPage = new IncomingTransferPage();
            // Passes this page's ItemCount object and store, so edits in the detail page act on
            // these same instances.
            incomingTransferPage.mCount = c;
            incomingTransferPage.mCountMode = mCountMode;
            incomingTransferPage.mCountStore = mCountStore;
            await Navigation.PushAsync(incomingTransferPage);
        }
    }

    public async void OnDelete(object sender, EventArgs e)
    {
        MenuItem mi = ((MenuItem)sender);
        bool answer = await DisplayAlert(DeleteMessageTitle, DeleteMessageText, AppResources.Yes, AppResources.No);
        if (answer == true)
        {
            // The GUID comes straight from the row, without a lookup in mCounts. The remote delete
            // is awaited but its result is not checked, and the local copy is removed either way.
            ListItemCount count = (ListItemCount)mi.CommandParameter;

            // Delete from central backend
            await mTransfersClient.deleteStoreTransfer(count.GUID);

            // Delete from local backend
            mCountStore.removeCount(count.GUID);

            // Update display
            updateCountList();
        }
    }

    /// <summary>
    /// Enables/disables form input 
    /// </summary>
    /// <param name="enabled">True for enabled, false for disabled</param>
    private void SetInputEnabled(bool enabled)
    {
        // The list's enabled state is changed on the main thread. BeginInvokeOnMainThread queues
        // the change, so it may apply after this method returns.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            CountList.IsEnabled = enabled;
        });
    }



    /// <summary>
    /// Finds count with specified id
    /// </summary>
    /// <param name="id">Count id</param>
    /// <returns>Count or null if no matching count was found</returns>
    private ItemCount? getCount(string id)
    {
        // Linear search that returns the first transfer with a matching guid. It returns null when
        // the list is empty or nothing matches.
        foreach (ItemCount count in mCounts)
        {
            if (count.guid == id)
                return count;
        }
        return null;
    }

    /// <summary>
    /// Count tapped in list
    /// </summary>
    /// <param name="sender">Caller</param>
    /// <param name="e">Event arguments</param>
    public async void Count_Tapped(object sender, ItemTappedEventArgs e)
    {
        // Same navigation as OnShow, but the row comes from the tap event instead of a menu item's
        // CommandParameter.
        ListItemCount c = (ListItemCount)e.Item;
        ItemCount? count = getCount(c.GUID);

        if (count != null)
        {
            // Navigate 
            IncomingTransferPage incomingTransferPage = new IncomingTransferPage();
            incomingTransferPage.mCount = count;
            incomingTransferPage.mCountMode = mCountMode;
            incomingTransferPage.mCountStore = mCountStore;
            await Navigation.PushAsync(incomingTransferPage);

        }
    }
}
