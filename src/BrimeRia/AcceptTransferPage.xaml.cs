/*
 * Shows one transfer request, held in mCount, as a pick list where the user can open rows for
 * counting, delete rows, and move the request's status from sent to picking, ready for pickup and
 * closed. The caller must set mCount, mCountStore and mCountMode before the page appears, because
 * OnAppearing reads them right away. Each status step changes mCount first, reports it through
 * mTransfersClient, and reverts it if the server refuses; only after success are the labels
 * updated and the count saved through mCountStore. The mCountWasShown flag ties row navigation to
 * OnAppearing: after a CountRowPage closes, the edits are saved and a sent request is moved to
 * picking. Closing through the status tap then sends the count with mItemClient and, on success,
 * drops it from the store and leaves the page.
 */
using CheckPoint;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using BrimeRia.Resources.Strings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using Utilities;
using Colors = Microsoft.Maui.Graphics.Colors;
using Newtonsoft.Json;
using System.Web;

namespace BrimeRia
{
    public partial class AcceptTransferPage : ContentPage
    {
        /// <summary>
        /// Exposes the backing collection, which updateCountList clears and refills and which is
        /// bound as ItemList's source.
        /// </summary>
        public ObservableCollection<ListItemCountRow> Items { get { return items; } }
        /// <summary>
        /// The transfer request on screen; OnAppearing, the list builder and every status handler
        /// dereference it, so it must be assigned before the page is pushed.
        /// </summary>
        public ItemCount mCount;
        /// <summary>
        /// Local store where each change to mCount is saved; updateStocks also removes the count
        /// from it after a successful send.
        /// </summary>
        public ItemCountStore mCountStore;
        /// <summary>
        /// Rebuilt on every OnAppearing from the current settings; only updateStocks uses it, to
        /// send the count.
        /// </summary>
        private BOSearchClient mItemClient { get; set; }
        private string mStoreID { get; set; }
        private string mUserName { get; set; }
        private string mPassword { get; set; }
        /// <summary>
        /// Passed on to each CountRowPage and to sendCount.
        /// </summary>
        public CountMode mCountMode;
        public string mBarcode;
        private SettingService mSettings = new SettingService();
        private string DeleteMessageTitle { get; set; }
        private string DeleteMessageText { get; set; }
        /// <summary>
        /// When false, every row shows the placeholder image even if the article has an image URL.
        /// </summary>
        private bool mShowImages = true;
        public List<CheckPointItem> itemsToAdd = new List<CheckPointItem>();
        /// <summary>
        /// Set when a CountRowPage is pushed, so the next OnAppearing knows it is returning from
        /// row edits; cleared there once the count is saved.
        /// </summary>
        private bool mCountWasShown { get; set; } = false;
        /// <summary>
        /// Reports each status change for mCount.guid to the server; its result.result decides
        /// whether the change is kept.
        /// </summary>
        private StoreTransfersClient mTransfersClient { get; set; }
        private string masteruser { get; set; }
        private string sendingStore { get; set; }

        private ObservableCollection<ListItemCountRow> items = new ObservableCollection<ListItemCountRow>();
        /// <summary>
        /// Reads the user and store settings once here, while the credentials used for sending are
        /// read again on every appearance.
        /// </summary>
        public AcceptTransferPage()
        {
            InitializeComponent();
            mTransfersClient = new StoreTransfersClient();
            masteruser = mSettings.getSetting("ItemUserName", "");
            sendingStore = mSettings.getSetting("ItemStoreNumber", "");
            // Any value other than "1", such as "0" or an empty string, turns images off; a
            // missing setting defaults to "1", so images stay on.
            if (mSettings.getSetting("ShowProductImages", "1") != "1")
            {
                mShowImages = false;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Runs on first display and again each time a pushed CountRowPage is closed, so everything
        /// here must tolerate repeated calls.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            mStoreID = mSettings.getSetting("ItemStoreNumber", "");
            mUserName = mSettings.getSetting("ItemUserName", "");
            mPassword = mSettings.getSetting("ItemPassword", "");
            string stockLocationID = mSettings.getSetting("ItemStockLocation", "");
            string loginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");
            string subuser = mSettings.getSetting("SubUserName", "");
            // A new client on each appearance picks up changed credentials, store or stock
            // location; the login type defaults to "Masteruser".
            mItemClient = new DalviliaRestClient(loginType, mUserName, subuser, mPassword, stockLocationID, mStoreID, AppResources.DalviliaAllShops);
            // A null or empty target shop shows the warning text in orange instead of the shop
            // name in black.
            if (mCount.targetStore != null && mCount.targetStore != "") {
                OrderingShop.Text = mCount.targetStore;
                OrderingShop.TextColor = Colors.Black;
            }
            else
            {
                OrderingShop.Text = AppResources.NoTargetShopSelected;
                OrderingShop.TextColor = Colors.Orange;  
            }
            // Only after returning from a row page: the row edits are saved first, then a request
            // still in Sent is moved to Picking because picking has started.
            if (mCountWasShown)
            {
                mCountStore.updateCount(mCount, true);
                mCountWasShown = false;
                if (mCount.transferRequestStatus == (int)TransferRequestStatus.Sent)
                {
                    // Set before the server call and put back to Sent if the server refuses; the
                    // store keeps the state saved just above, which is still Sent.
                    mCount.transferRequestStatus = (int)TransferRequestStatus.Picking;
                    var result = await mTransfersClient.updateTransferRequest(mCount.guid, mCount.transferRequestStatus);
                    if (result.result)
                    {
                        Status.Text = AppResources.TransferStatusPicking;
                        StatusLight.BackgroundColor = Colors.Orange;
                        mCountStore.updateCount(mCount, true);
                    }
                    else
                    {
                        mCount.transferRequestStatus = (int)TransferRequestStatus.Sent;
                    }
                }
            }

            // Also refreshes the status labels for the first three states; the switch below runs
            // afterwards and covers Closed and unknown values too.
            updateCountList();
            Title = AppResources.TransferRequestPickOrder + mCount.reference;
            ReferenceField.Text = mCount.reference;

            DeleteMessageTitle = AppResources.InventoryCountDeleteTitle;
            DeleteMessageText = AppResources.InventoryCountDeleteMessage;

            // Any unknown status value is shown like a new request, in yellow.
            switch (mCount.transferRequestStatus)
            {
                case (int)TransferRequestStatus.Sent:
                    Status.Text = AppResources.TransferStatusNewRequest;
                    StatusLight.BackgroundColor = Colors.Yellow;
                    break;
                case (int)TransferRequestStatus.Picking:
                    Status.Text = AppResources.TransferStatusPicking;
                    StatusLight.BackgroundColor = Colors.Orange;
                    break;
                case (int)TransferRequestStatus.ReadyForPickup:
                    Status.Text = AppResources.TransferStatusReadyForPickup;
                    StatusLight.BackgroundColor = Colors.Green;
                    break;
                case (int)TransferRequestStatus.Closed:
                    Status.Text = AppResources.TransferStatusClosed;
                    StatusLight.BackgroundColor = Colors.Red;
                    break;
                default:
                    Status.Text = AppResources.TransferStatusNewRequest;
                    StatusLight.BackgroundColor = Colors.Yellow;
                    break;
            }
        }

        /// <summary>
        /// Offers the same status steps as TapGestureRecognizer_Tapped, except that closing here
        /// only updates the server and the store and does not call updateStocks.
        /// </summary>
        private async void OnLabelClicked()
        {
            string Message = AppResources.AcceptTransferChangeStatusMessage;

            // Each case asks the user to confirm the next status; the message is the resource text
            // followed by the next status name and "?".
            switch (mCount.transferRequestStatus)
            {
                case (int)TransferRequestStatus.Sent:
                    Message += AppResources.TransferStatusPicking + "?";
                    bool answer = await DisplayAlert(AppResources.AcceptTransferChangeStatusTitle, Message, AppResources.Yes, AppResources.No);
                    if (answer)
                    {
                        mCount.transferRequestStatus = (int)TransferRequestStatus.Picking;
                        var result = await mTransfersClient.updateTransferRequest(mCount.guid, mCount.transferRequestStatus);
                        if (!result.result)
                        {
                            // Restores the old status so mCount matches the server; the return
                            // skips the labels and the store save.
                            mCount.transferRequestStatus = (int)TransferRequestStatus.Sent;
                            return;
                        }
                        Status.Text = AppResources.TransferStatusPicking;
                        StatusLight.BackgroundColor = Colors.Orange;
                        mCountStore.updateCount(mCount, true);
                    }
                    break;
                case (int)TransferRequestStatus.Picking:
                    Message += AppResources.TransferStatusReadyForPickup + "?";
                    bool answer2 = await DisplayAlert(AppResources.AcceptTransferChangeStatusTitle, Message, AppResources.Yes, AppResources.No);
                    if (answer2)
                    {
                        mCount.transferRequestStatus = (int)TransferRequestStatus.ReadyForPickup;
                        var result = await mTransfersClient.updateTransferRequest(mCount.guid, mCount.transferRequestStatus);
                        if (!result.result)
                        {
                            mCount.transferRequestStatus = (int)TransferRequestStatus.Picking;
                            return;
                        }
                        Status.Text = AppResources.TransferStatusReadyForPickup;
                        StatusLight.BackgroundColor = Colors.Green;
                        mCountStore.updateCount(mCount, true);
                    }
                    break;
                case (int)TransferRequestStatus.ReadyForPickup:
                    // The close step replaces the message text completely instead of appending a
                    // status name.
                    Message = AppResources.AcceptTransferCloseMessage;
                    bool answer3 = await DisplayAlert(AppResources.AcceptTransferChangeStatusTitle, Message, AppResources.Yes, AppResources.No);
                    if (answer3)
                    {
                        mCount.transferRequestStatus = (int)TransferRequestStatus.Closed;
                        var result = await mTransfersClient.updateTransferRequest(mCount.guid, mCount.transferRequestStatus);
                        if (!result.result)
                        {
                            mCount.transferRequestStatus = (int)TransferRequestStatus.ReadyForPickup;
                            return;
                        }
                        Status.Text = AppResources.TransferStatusClosed;
                        StatusLight.BackgroundColor = Colors.Red;
                        mCountStore.updateCount(mCount, true);
                    }
                    break;
                // Every other status, Closed included, is offered Picking; this path sets it
                // locally and saves it without calling the transfers client.
                default:
                    Message += AppResources.TransferStatusPicking + "?";
                    bool answer5 = await DisplayAlert(AppResources.AcceptTransferChangeStatusTitle, Message, AppResources.Yes, AppResources.No);
                    if (answer5)
                    {
                        mCount.transferRequestStatus = (int)TransferRequestStatus.Picking;
                        Status.Text = AppResources.TransferStatusPicking;
                        StatusLight.BackgroundColor = Colors.Orange;
                        mCountStore.updateCount(mCount, true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the displayed rows from mCount.items, totals picked and expected units, and
        /// switches between the list and the empty label.
        /// </summary>
        private void updateCountList()
        {
            Items.Clear();

            int totalUnits = 0;
            int expectedUnits = 0;

            // Closed and unknown statuses leave the labels untouched here.
            switch (mCount.transferRequestStatus)
            {
                case (int)TransferRequestStatus.Sent:
                    Status.Text = AppResources.TransferStatusNewRequest;
                    StatusLight.BackgroundColor = Colors.Yellow;
                    break;
                case (int)TransferRequestStatus.Picking:
                    Status.Text = AppResources.TransferStatusPicking;
                    StatusLight.BackgroundColor = Colors.Orange;
                    break;
                case (int)TransferRequestStatus.ReadyForPickup:
                    Status.Text = AppResources.TransferStatusReadyForPickup;
                    StatusLight.BackgroundColor = Colors.Green;
                    break;
            }

            // Example: rows picked 3 of 5 and 2 of 2 give Products "2", Units "5/7", and pick
            // statuses 0 and 1.
            foreach (ItemCountRow row in mCount.items)
            {
                totalUnits += row.itemCount;
                expectedUnits += row.expectedCount;
                ListItemCountRow listRow = new ListItemCountRow();
                // Assumes each row carries a non-null row.item.item.
                listRow.ProductName = row.item.item.ArticleName;
                listRow.GUID = row.guid;
                listRow.Details = row.item.item.ArticleName2;
                if (row.item.item.ImageURL != null && row.item.item.ImageURL != "" && mShowImages)
                {
                    listRow.ImageURL = row.item.item.ImageURL;
                }
                else
                {
                    listRow.ImageURL = "noimage.png";
                }
                // Shows picked over expected, for example "3/5".
                listRow.Quantity = row.itemCount.ToString() + "/" + row.expectedCount.ToString();

                // A row counts as fully picked once the picked count reaches the expected count;
                // picking 6 of 5 also gives 1.
                if (row.expectedCount <= row.itemCount)
                {
                    listRow.PickStatus = 1;
                }
                else
                {
                    listRow.PickStatus = 0;
                }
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
                EmptyLabel.IsVisible = true;
                ItemList.IsVisible = false;
            }
            Products.Text = Items.Count.ToString();
            Units.Text = totalUnits.ToString() + "/" + expectedUnits.ToString();
        }

        /// <summary>
        /// Indexes mCount.items with the tapped position, which works because updateCountList adds
        /// exactly one list entry per count row, in the same order.
        /// </summary>
        private async void ItemList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ItemCountRow row = mCount.items[e.ItemIndex];
            CountRowPage page = new CountRowPage();
            page.mItem = row;
            page.mCountMode = mCountMode;
            page.mCountBlind = mCount.countBlind;
            await Navigation.PushAsync(page);
            // Set once PushAsync returns, before the page's OnAppearing runs again when the row
            // page closes.
            mCountWasShown = true;
        }

        /// <summary>
        /// Matches on GUID and returns the first hit, or null when no row has that GUID.
        /// </summary>
        private ItemCountRow getCountRowFromList(ListItemCountRow listRow)
        {
            foreach (ItemCountRow countRow in mCount.items)
            {
                if (countRow.guid == listRow.GUID)
                {
                    return countRow;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first row whose article barcode equals the given string exactly, or null
        /// when none matches.
        /// </summary>
        private ItemCountRow getCountRowFromList(string barcode)
        {
            foreach (ItemCountRow countRow in mCount.items)
            {
                if (countRow.item.item.Barcode == barcode)
                {
                    return countRow;
                }
            }
            return null;
        }

        /// <summary>
        /// Context menu "show" action; the menu item's CommandParameter must be the
        /// ListItemCountRow it belongs to.
        /// </summary>
        public async void OnShow(Object sender, EventArgs e)
        {
            ListItemCountRow listRow = (ListItemCountRow)((MenuItem)sender).CommandParameter;
            // When no GUID matches, the row page is given a null item.
            ItemCountRow countRow = getCountRowFromList(listRow);
            CountRowPage page = new CountRowPage();
            page.mItem = countRow;
            page.mCountMode = mCountMode;
            page.mCountBlind = mCount.countBlind;
            // Set before the push here, whereas ItemList_ItemTapped sets it afterwards; both
            // happen before the page appears again.
            mCountWasShown = true;
            await Navigation.PushAsync(page);

        }

        /// <summary>
        /// After confirmation, removes the matching row, rebuilds the list and saves the count; the
        /// transfers server is not told about the deletion.
        /// </summary>
        public async void OnDelete(Object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            bool answer = await DisplayAlert(AppResources.DeleteProductTitle, AppResources.DeleteProductMessage, AppResources.Yes, AppResources.No);
            if (answer)
            {
                ListItemCountRow listRow = (ListItemCountRow)mi.CommandParameter;
                removeCountRow(listRow);
                updateCountList();
                mCountStore.updateCount(mCount, true);
            }
        }

        /// <summary>
        /// Handler for tapping the status area; follows the same confirm, update, revert-on-failure
        /// pattern for each step, and closing also sends the count.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            string Message = AppResources.AcceptTransferChangeStatusMessage;
            switch (mCount.transferRequestStatus)
            {
                case (int)TransferRequestStatus.Sent:
                    Message += AppResources.TransferStatusPicking + "?";
                    bool answer = await DisplayAlert(AppResources.AcceptTransferChangeStatusTitle, Message, AppResources.Yes, AppResources.No);
                    if (answer)
                    {
                        mCount.transferRequestStatus = (int)TransferRequestStatus.Picking;
                        var result = await mTransfersClient.updateTransferRequest(mCount.guid, mCount.transferRequestStatus);
                        if (!result.result)
                        {
                            mCount.transferRequestStatus = (int)TransferRequestStatus.Sent;
                            return;
                        }
                        Status.Text = AppResources.TransferStatusPicking;
                        StatusLight.BackgroundColor = Colors.Orange;
                        mCountStore.updateCount(mCount, true);
                    }
                    break;
                case (int)TransferRequestStatus.Picking:
                    Message += AppResources.TransferStatusReadyForPickup + "?";
                    bool answer2 = await DisplayAlert(AppResources.AcceptTransferChangeStatusTitle, Message, AppResources.Yes, AppResources.No);
                    if (answer2)
                    {
                        mCount.transferRequestStatus = (int)TransferRequestStatus.ReadyForPickup;
                        var result = await mTransfersClient.updateTransferRequest(mCount.guid, mCount.transferRequestStatus);
                        if (!result.result)
                        {
                            mCount.transferRequestStatus = (int)TransferRequestStatus.Picking;
                            return;
                        }
                        Status.Text = AppResources.TransferStatusReadyForPickup;
                        StatusLight.BackgroundColor = Colors.Green;
                        mCountStore.updateCount(mCount, true);
                    }
                    break;
                case (int)TransferRequestStatus.ReadyForPickup:
                    Message = AppResources.AcceptTransferCloseMessage;
                    bool answer3 = await DisplayAlert(AppResources.AcceptTransferChangeStatusTitle, Message, AppResources.Yes, AppResources.No);
                    if (answer3)
                    {
                        mCount.transferRequestStatus = (int)TransferRequestStatus.Closed;
                        var result = await mTransfersClient.updateTransferRequest(mCount.guid, mCount.transferRequestStatus);
                        if (!result.result)
                        {
                            mCount.transferRequestStatus = (int)TransferRequestStatus.ReadyForPickup;
                            return;
                        }
                        Status.Text = AppResources.TransferStatusClosed;
                        StatusLight.BackgroundColor = Colors.Red;
                        mCountStore.updateCount(mCount, true);
                        // Runs only after the server has accepted Closed and the store has saved
                        // it; if the send then fails, the request stays closed while the count
                        // stays in the store.
                        await updateStocks();
                    }
                    break;
                default:
                    Message += AppResources.TransferStatusPicking + "?";
                    bool answer5 = await DisplayAlert(AppResources.AcceptTransferChangeStatusTitle, Message, AppResources.Yes, AppResources.No);
                    if (answer5)
                    {
                        mCount.transferRequestStatus = (int)TransferRequestStatus.Picking;
                        Status.Text = AppResources.TransferStatusPicking;
                        StatusLight.BackgroundColor = Colors.Orange;
                        mCountStore.updateCount(mCount, true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Disables input while mItemClient sends the count; a successful result is confirmed to
        /// the user, removes the count from the store and pops the page, while a failed result or
        /// an exception only shows an alert.
        /// </summary>
        private async Task updateStocks()
        {
            // Replaced by the result of sendCount; the initial instance is never read.
            SendResult sendResult = new SendResult();
            try
            {
                SetInputEnabled(false);
                sendResult = await mItemClient.sendCount(mCountMode, mCount);
                // Input is enabled again before the result is checked, so both the success and the
                // failure path leave the page usable.
                SetInputEnabled(true);
                if (sendResult.result)
                {
                    await DisplayAlert(AppResources.SendingSucceededTitle, AppResources.SendingSucceededMessage, AppResources.OK);
                    // The count is removed from the store only after a successful send, so a
                    // failed send keeps it for another try.
                    mCountStore.removeCount(mCount.guid);
                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert(AppResources.SendingFailedTitle, AppResources.SendingFailedMessage + ": " + sendResult.message, AppResources.OK);
                }
            }
            catch (Exception ex)
            {
                // Needed here because an exception from sendCount skips the re-enable after the
                // call.
                SetInputEnabled(true);
                await DisplayAlert(AppResources.SendingFailedTitle, ex.Message, AppResources.OK);
            }
        }

        /// <summary>
        /// Marshals to the UI thread because it is called around awaits; BeginInvokeOnMainThread
        /// queues the change, so it may apply after this method returns.
        /// </summary>
        private void SetInputEnabled(bool enabled)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                ItemList.IsEnabled = enabled;
                Status.IsEnabled = enabled;
            });
        }

        /// <summary>
        /// Removes the first row whose GUID matches and does nothing if none does.
        /// </summary>
        private void removeCountRow(ListItemCountRow toDelete)
        {
            foreach (ItemCountRow row in mCount.items)
            {
                if (row.guid == toDelete.GUID)
                {
                    mCount.items.Remove(row);
                    // Leaving the loop right after Remove is required, because continuing a
                    // foreach over a list that was just changed throws.
                    break;
                }
            }
        }
    }
}
