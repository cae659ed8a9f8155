/*
 * A MAUI page that lists outgoing transfer requests, merging what the server reports with requests
 * kept in a local ItemCountStore and turning each one into a ListItemCount row. The constructor
 * reads connection settings and builds the REST client. OnAppearing loads the localized texts,
 * then starts updateCountList and fetches reason codes. Adding, showing or tapping a request opens
 * RequestTransferPage with the same ItemCount object and the same store, so edits made there are
 * seen here on the next refresh. Sending marks a request Sent before calling the server and rolls
 * back to New on failure, while deleting removes the server copy before the local one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using System.Collections.ObjectModel;
using CheckPoint;
using Utilities;

using Microsoft.Maui.Controls.Xaml;

namespace BrimeRia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestTransfersPage : ContentPage
    {
        /// <summary>
        /// Refreshes clear and refill this one collection rather than replacing it, so CountList
        /// keeps its binding to the same object.
        /// </summary>
        public ObservableCollection<ListItemCount> DisplayCounts
        {
            get
            {
                return this.displayCounts;
            }
        }

        /// <summary>
        /// The mode is used to open the store and is handed to every child page and to sendCount.
        /// </summary>
        public CountMode mCountMode = CountMode.RequestForTransfer;
        private SettingService mSettings = new SettingService();
        /// <summary>
        /// Holds the requests from the last refresh. getCount searches only this list, so a request
        /// can be shown or tapped only once updateCountList has loaded it or AddCount_Clicked has
        /// appended it.
        /// </summary>
        public List<ItemCount> mCounts = new List<ItemCount>();
        /// <summary>
        /// Created in the constructor for mCountMode. Child pages get this same instance.
        /// </summary>
        private ItemCountStore mCountStore;
        private ObservableCollection<ListItemCount> displayCounts = new ObservableCollection<ListItemCount>();
        private StoreTransfersClient mTransfersClient = new StoreTransfersClient();

        private DalviliaRestClient mItemClient;

        private string mServerIP;
        private string mStoreID;
        private string mUserName;
        private string mPassword;
        private string mStockLocation;

        /// <summary>
        /// These dialog texts stay empty until OnAppearing fills them.
        /// </summary>
        private String SendMessageTitle = "";
        private String SendMessageText = "";
        private String DeleteMessageTitle = "";
        private String DeleteMessageText = "";

        /// <summary>
        /// Set in OnAppearing and used by AddCount_Clicked to build new references.
        /// </summary>
        private string referencePrefix;

        public RequestTransfersPage()
        {
            InitializeComponent();

            mCountStore = new ItemCountStore(this.mCountMode);

            // These settings are read once, so later changes don't reach mItemClient.
            // updateCountList re-reads the user name and stock location on each call.
            this.mServerIP = this.mSettings.getSetting("ItemServerAddress", "");
            this.mStoreID = this.mSettings.getSetting("ItemStoreNumber", "");
            this.mStockLocation = this.mSettings.getSetting("ItemStockLocation", "");
            this.mUserName = this.mSettings.getSetting("ItemUserName", "");
            this.mPassword = this.mSettings.getSetting("ItemPassword", "");

            var loginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");
            var subUser = this.mSettings.getSetting("SubUserName", "");
            mItemClient = new DalviliaRestClient(loginType, mUserName, subUser, mPassword, mStockLocation, this.mStoreID, 
                BrimeRia.Resources.Strings.AppResources.DalviliaAllShops);
        }

        /// <summary>
        /// This method is async void, so no caller awaits it. The rows are cleared first, so the
        /// list stays empty while the server call is pending. After the fetch it merges the server
        /// data into the store, prunes stale local requests and then rebuilds the rows.
        /// </summary>
        private async void updateCountList()
        {
            this.DisplayCounts.Clear();

            var userName = mSettings.getSetting("ItemUserName", "");
            var stockLocation = mSettings.getSetting("ItemStockLocation", "");

            // Get outgoing transfers from server
            List<ItemCount> serverCounts = await mTransfersClient.getOutgoingTransferRequests(userName, stockLocation);

            // Add new requests
            foreach (ItemCount count in serverCounts)
            {
                // A request the server reports and the store already has gets only its status
                // copied while that status is below Closed. Otherwise the request is removed
                // locally. For example, a stored request that the server now reports as Closed is
                // dropped.
                ItemCount storedCount = mCountStore.getCount(count.guid);
                if (storedCount != null)
                {
                    if (count.transferRequestStatus < (int)TransferRequestStatus.Closed)
                    {
                        storedCount.transferRequestStatus = count.transferRequestStatus;
                        mCountStore.updateCount(storedCount, true);
                    }
                    else
                    {
                        mCountStore.removeCount(storedCount.guid);
                    }
                }
                else if (count.transferRequestStatus < (int)TransferRequestStatus.Closed)
                {
                    mCountStore.addCount(count);
                }
            }

            // Remove local request that have been closed or denied
            List<string> cToRemove = new List<string>();
            // Local requests past New that the server no longer reports are removed. New requests
            // are kept because they were never sent, so the server can't list them.
            foreach (ItemCount count in mCountStore.getCounts())
            {
                if (count.transferRequestStatus > (int)TransferRequestStatus.New) {
                    bool found = false;
                    foreach (var serverCount in serverCounts)
                    {
                        if (serverCount.guid == count.guid)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        cToRemove.Add(count.guid);
                    }
                }

            }
            // The guids are collected in the loop above and removed here, keeping removal apart
            // from the enumeration of getCounts().
            foreach (string gUID in cToRemove)
            {
                mCountStore.removeCount(gUID);
            }


            // mCounts is replaced with the store's current contents, and later getCount lookups
            // find these objects.
            this.mCounts = mCountStore.getCounts();

            foreach (ItemCount itemCount in this.mCounts)
            {
                ListItemCount listItemCount = new ListItemCount();
                listItemCount.GUID = itemCount.guid;
                listItemCount.CountName = itemCount.reference;

                // The row name is "reference <- sending store", with "??" when no sending store is
                // set.
                if (itemCount.sendingStore != null && itemCount.sendingStore != "")
                {
                    listItemCount.CountName += " <- " + itemCount.sendingStore;
                }
                else
                {
                    listItemCount.CountName += " <- ??";
                }

                DateTime d;
                // The parse result is ignored. If deliveryDate isn't in yyyyMMdd form, d keeps
                // default(DateTime) and shows as 01.01.0001. Otherwise the date is reformatted as
                // dd.MM.yyyy.
                DateTime.TryParseExact(itemCount.deliveryDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.AssumeLocal, out d);
                listItemCount.TimeStamp = d.ToString("dd.MM.yyyy");

                // This sums the expected quantities across rows. Two rows expecting 3 and 5 give
                // 8, so Details reads "2" + products text + "8" + items text.
                int itemCounter = 0;
                foreach (ItemCountRow row in itemCount.items)
                {
                    itemCounter += row.expectedCount;
                }
                listItemCount.Status = itemCount.transferRequestStatus;
                // A status matching no case leaves StatusText unset.
                switch (listItemCount.Status)
                {
                    case (int)TransferRequestStatus.New:
                        listItemCount.StatusText = BrimeRia.Resources.Strings.AppResources.TransferStatusNewRequest;
                        break;
                    case (int)TransferRequestStatus.Sent:
                        listItemCount.StatusText = BrimeRia.Resources.Strings.AppResources.TransferStatusSent;
                        break;
                    case (int)TransferRequestStatus.Picking:
                        listItemCount.StatusText = BrimeRia.Resources.Strings.AppResources.TransferStatusPicking;
                        break;
                    case (int)TransferRequestStatus.ReadyForPickup:
                        listItemCount.StatusText = BrimeRia.Resources.Strings.AppResources.TransferStatusReadyForPickup;
                        break;
                    case (int)TransferRequestStatus.Closed:
                        listItemCount.StatusText = BrimeRia.Resources.Strings.AppResources.TransferStatusClosed;
                        break;
                }
                listItemCount.Details = itemCount.items.Count + BrimeRia.Resources.Strings.AppResources.NumberOfProductsInCount + itemCounter + BrimeRia.Resources.Strings.AppResources.NumberOfItemsInCount;

                this.DisplayCounts.Add(listItemCount);
            }

            // Exactly one of the list and the empty-state label is visible after each refresh.
            if (this.DisplayCounts.Count > 0)
            {
                NoCountsLabel.IsVisible = false;
                CountList.IsVisible = true;
                CountList.ItemsSource = this.DisplayCounts;
            }
            else
            {
                NoCountsLabel.IsVisible = true;
                CountList.IsVisible = false;
                NoCountsLabel.Text = BrimeRia.Resources.Strings.AppResources.NoTransferRequestsFound; 
            }
        }


        /// <summary>
        /// This runs every time the page appears, including on return from RequestTransferPage, so
        /// the list reflects changes made there. The texts are loaded before the refresh because
        /// the rows and the empty label use them.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // This placeholder shows while the server call runs. It is replaced if no requests
            // come back.
            NoCountsLabel.Text = BrimeRia.Resources.Strings.AppResources.LookingForOutgoingTransfers;

            DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.TransferDeleteTitle;
            DeleteMessageText = BrimeRia.Resources.Strings.AppResources.TransferDeleteMessage;
            SendMessageTitle = BrimeRia.Resources.Strings.AppResources.SendTransferRequestTitle;
            SendMessageText = BrimeRia.Resources.Strings.AppResources.SendTransferRequestMessage;

            referencePrefix = BrimeRia.Resources.Strings.AppResources.OrderReference;

            Title = BrimeRia.Resources.Strings.AppResources.RequestTransfersTitle;

            // This call is not awaited, so GetReasonCodes starts while the list is still loading.
            this.updateCountList();

            await mItemClient.GetReasonCodes();
        }

        /// <summary>
        /// Builds a new request, stores it, refreshes the list and opens it for editing.
        /// </summary>
        private async void AddCount_Clicked(object sender, EventArgs e)
        {
            ItemCount nCount = new ItemCount();
            nCount.countMode = this.mCountMode;
            nCount.guid = Guid.NewGuid().ToString();
            // The reference suffix is the current millisecond, a value from 0 to 999. For example,
            // a press at millisecond 437 gives the prefix followed by "437".
            nCount.reference = referencePrefix + DateTime.Now.Millisecond.ToString();
            nCount.timeCreated = DateTime.Now.ToString("HH:mm:ss dd.MM");
            nCount.targetStoreId = mStockLocation;
            nCount.targetStore = mSettings.getSetting("StoreName", "");
            // The sending store is filled in only when a TransferRequestsShopId setting exists.
            // Without it, OnSend refuses to send the request.
            String sendingShopID = mSettings.getSetting("TransferRequestsShopId", null);
            if (sendingShopID != null) {
                String sendingShopName = mSettings.getSetting("TransferRequestsShopName", "None selected");
                nCount.sendingStoreId = sendingShopID;
                nCount.sendingStore = sendingShopName;
            }
            nCount.transferStatus = (int)TransferStatus.New;

            this.mCounts.Add(nCount);
            mCountStore.addCount(nCount);
            this.updateCountList();

            // The child page receives the same ItemCount object and store, so its changes apply to
            // this page's data directly.
            RequestTransferPage newPage = new RequestTransferPage();
            newPage.mCount = nCount;
            newPage.mCountMode = this.mCountMode;
            newPage.mCountStore = this.mCountStore;

            await Navigation.PushAsync(newPage);
        }

        /// <summary>
        /// Opens a request read-only by setting mAllowItemEditing to false. A GUID that is missing
        /// from mCounts does nothing.
        /// </summary>
        public async void OnShow(Object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            ListItemCount clickedCount = (ListItemCount)mi.CommandParameter;
            ItemCount nCount = this.getCount(clickedCount.GUID);
            if (nCount != null)
            {
                RequestTransferPage newPage = new RequestTransferPage();
                newPage.mCount = nCount;
                newPage.mCountMode = this.mCountMode;
                newPage.mCountStore = this.mCountStore;
                newPage.mAllowItemEditing = false;
                await Navigation.PushAsync(newPage);
            }
        }

        /// <summary>
        /// Sends a stored request to the server after the user confirms.
        /// </summary>
        public async void OnSend(Object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            ListItemCount clickedCount = (ListItemCount)mi.CommandParameter;
            ItemCount toSend = mCountStore.getCount(clickedCount.GUID);

            // Statuses are compared as ordered numbers. Anything above Sent is refused, so a Sent
            // request can be sent again.
            if (toSend.transferRequestStatus > (int)TransferRequestStatus.Sent)
            {
                await DisplayAlert(BrimeRia.Resources.Strings.AppResources.TransferRequestAlreadySentTitle, BrimeRia.Resources.Strings.AppResources.TransferRequestAlreadySentMessage, BrimeRia.Resources.Strings.AppResources.OK);
                return;
            }
            // Without a sending store id, the server call is never made.
            if (toSend.sendingStoreId == null || toSend.sendingStoreId == "") {
                await DisplayAlert(BrimeRia.Resources.Strings.AppResources.TransferRequestCantBeSentTitle, BrimeRia.Resources.Strings.AppResources.TransferRequestCantBeSentMessage, BrimeRia.Resources.Strings.AppResources.OK);
                return;
            }

            // The placeholder SENDINGSTORE in the confirmation text is replaced by the store's
            // name.
            String sendMessage = SendMessageText.Replace("SENDINGSTORE", toSend.sendingStore);

            if (await DisplayAlert(SendMessageTitle, sendMessage, BrimeRia.Resources.Strings.AppResources.Yes, BrimeRia.Resources.Strings.AppResources.No))
            {
                SendResult sendResult = new SendResult();

                // The status is set to Sent and persisted before the call. A false result or an
                // exception reverts it to New and persists that, so a failed send can be retried.
                toSend.transferRequestStatus = (int)TransferRequestStatus.Sent;
                mCountStore.updateCount(toSend, true);

                try
                {
                    // The list is disabled during the call and re-enabled both after it and in the
                    // catch block.
                    this.SetInputEnabled(false);
                    Console.WriteLine("Transfers: Sending transfer request - " + this.mCountMode);
                    sendResult = await this.mItemClient.sendCount(this.mCountMode, toSend);
                    this.SetInputEnabled(true);

                    if (sendResult.result)
                    {
                        await DisplayAlert(BrimeRia.Resources.Strings.AppResources.SendingSucceededTitle, BrimeRia.Resources.Strings.AppResources.SendingTransferRequestSucceededMessage, BrimeRia.Resources.Strings.AppResources.OK);
                        // The list refreshes only after success. On failure the row keeps its old
                        // StatusText until the next refresh.
                        updateCountList();
                    }
                    else {
                        toSend.transferRequestStatus = (int)TransferRequestStatus.New;
                        mCountStore.updateCount(toSend, true);

                        await DisplayAlert(BrimeRia.Resources.Strings.AppResources.SendingFailedTitle, BrimeRia.Resources.Strings.AppResources.SendingFailedMessage + ": " + sendResult.message, BrimeRia.Resources.Strings.AppResources.OK);
                    }
                }
                catch (Exception ex)
                {
                    this.SetInputEnabled(true);
                    toSend.transferRequestStatus = (int)TransferRequestStatus.New;
                    mCountStore.updateCount(toSend, true);
                    await DisplayAlert(BrimeRia.Resources.Strings.AppResources.SendingFailedTitle, ex.Message, BrimeRia.Resources.Strings.AppResources.OK);
                }
            }
        }


        /// <summary>
        /// Deletes a request whose status is below Picking after the user confirms.
        /// </summary>
        public async void OnDelete(Object sender, EventArgs e)
        {
            MenuItem itemButton = (MenuItem)sender;
            ListItemCount count = (ListItemCount)itemButton.CommandParameter;
            ItemCount toDelete = mCountStore.getCount(count.GUID);
            if (toDelete.transferRequestStatus < (int)TransferRequestStatus.Picking)
            {
                if (await DisplayAlert(DeleteMessageTitle, DeleteMessageText, BrimeRia.Resources.Strings.AppResources.Yes, BrimeRia.Resources.Strings.AppResources.No))
                {
                    try
                    {
                        // The server copy is deleted first. A sent request that the server could
                        // not delete is kept here too, and the user is told; a new one was never
                        // on the server.
                        SendResult deleted = await mTransfersClient.deleteTransferRequest(count.GUID);
                        // A failed server delete stops the removal only for a request past New.
                        // For a New request the result is ignored.
                        if (!deleted.result && toDelete.transferRequestStatus > (int)TransferRequestStatus.New)
                        {
                            await DisplayAlert(BrimeRia.Resources.Strings.AppResources.AnErrorOccured, deleted.message, BrimeRia.Resources.Strings.AppResources.OK);
                            return;
                        }
                        // The request is removed from the store and from mCounts before the
                        // rebuild, so the same GUID can't be found again before updateCountList
                        // finishes.
                        mCountStore.removeCount(count.GUID);
                        this.mCounts.Remove(toDelete);
                        updateCountList();
                    }
                    catch (Exception ex)
                    {
                        // An exception is only logged. The local copy stays and no alert is shown.
                        Console.WriteLine(ex.Message);
                    }
                }
            } else
            {
                await DisplayAlert(BrimeRia.Resources.Strings.AppResources.TransferRequestCantDeleteTitle, BrimeRia.Resources.Strings.AppResources.TransferRequestCantDeleteMessage, BrimeRia.Resources.Strings.AppResources.OK);
            }
        }

        /// <summary>
        /// The change is queued on the main thread, so it may take effect after this method
        /// returns.
        /// </summary>
        private void SetInputEnabled(bool enabled)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                CountList.IsEnabled = enabled;
            });
        }

        /// <summary>
        /// Searches mCounts linearly for a matching guid and returns null when none matches.
        /// </summary>
        ItemCount getCount(String id)
        {
            foreach (ItemCount c in this.mCounts)
            {
                if (c.guid == id)
                {
                    return c;
                }
            }

            return null;
        }

        /// <summary>
        /// Opens the tapped request like OnShow, but doesn't set mAllowItemEditing, leaving
        /// RequestTransferPage's own starting value.
        /// </summary>
        public async void Count_Tapped(Object sender, ItemTappedEventArgs e)
        {
            ListItemCount itemCount = (ListItemCount)e.Item;
            ItemCount nCount = this.getCount(itemCount.GUID);

            if (nCount != null)
            {
                RequestTransferPage newPage = new RequestTransferPage();
                newPage.mCount = nCount;
                newPage.mCountMode = this.mCountMode;
                newPage.mCountStore = this.mCountStore;
                await Navigation.PushAsync(newPage);
            }
        }
    }
}
