/*
 * Lists the purchase orders kept on the device, refreshes them from the server the first time the
 * page appears, and lets the user open an order or close it on the server. The constructor loads
 * the stored orders into mOrders and builds the clients from saved settings. On first appearance,
 * updateCountListFromServer merges the server's open orders into the PurchaseOrderStore, and
 * updateCountList then rebuilds the shown rows from that store. The row handlers find the full
 * order through getOrder, which searches mOrders. Closing an order removes it from the store, and
 * opening one hands the same store to PurchaseOrderPage.
 */
using BrimeRia.Resources.Strings;
using System.Collections.ObjectModel;
using Utilities;
using CommunityToolkit.Maui.Views;

namespace BrimeRia;

public partial class PurchaseOrdersPage : ContentPage
{
    /// <summary>
    /// Shared with every PurchaseOrderPage opened from this list, so edits made there are in the
    /// store when this page redraws.
    /// </summary>
    PurchaseOrderStore mOrderStore;

    CheckPoint.BOSearchClient mItemClient;
    PurchaseOrdersClient mOrdersClient;

    string mStoreID;
    string mUserName;
    string mPassword;
    string mStockLocation;

    string ReceiveGoodsTitle;
    string ReceiveGoodsMessage;

    /// <summary>
    /// updateCountList replaces this collection instead of editing it, so CountList.ItemsSource is
    /// reassigned after each rebuild.
    /// </summary>
    public ObservableCollection<ListPurchaseOrder> DisplayOrders   //shown in the list
    {
        get => displayOrders;
        set => displayOrders = value;
    }

    /// <summary>
    /// Copied onto each PurchaseOrderPage opened from this list.
    /// </summary>
    public CountMode mCountMode = CountMode.GoodsReceivedFromOrder;

    CheckPoint.SettingService mSettings = new CheckPoint.SettingService();
    /// <summary>
    /// In-memory copy of the store's orders. It is reloaded in updateCountList, and getOrder
    /// searches it to turn a tapped row back into its full order.
    /// </summary>
    public List<PurchaseOrderWithProducts> mOrders = new List<PurchaseOrderWithProducts>();  //all counts
    
    ObservableCollection<ListPurchaseOrder> displayOrders = new ObservableCollection<ListPurchaseOrder>();

    /// <summary>
    /// Limits the server refresh and input lock to the first appearance. Later appearances, such as
    /// returning from PurchaseOrderPage, only redraw from the store.
    /// </summary>
    bool mIsFirstRun = true;

    public PurchaseOrdersPage()
	{
		InitializeComponent();

        Title = AppResources.ReceiveOrderedGoodsTitle;
        ReceiveGoodsTitle = AppResources.UpdateInventoryTitle;
        ReceiveGoodsMessage = AppResources.UpdateInventoryMessage;

        mOrderStore = new PurchaseOrderStore();
        // Loaded here so that getOrder can resolve rows even before the first redraw.
        mOrders = mOrderStore.getOrders();

        mStoreID = mSettings.getSetting("ItemStoreNumber", "");
        mUserName = mSettings.getSetting("ItemUserName", "");
        mPassword = mSettings.getSetting("ItemPassword", "");
        mStockLocation = mSettings.getSetting("ItemStockLocation", "");
        // When these settings are missing, the login type falls back to "Masteruser" and the other
        // values to empty strings.
        string loginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");
        string subUserName = mSettings.getSetting("SubUserName", "");

        mItemClient = new CheckPoint.DalviliaRestClient(loginType, mUserName, subUserName, mPassword, mStockLocation, mStoreID, AppResources.DalviliaAllShops);
        mOrdersClient = new PurchaseOrdersClient();
    }

    //opdate count list with orders on device
    void updateCountList()
    {
        DisplayOrders.Clear();
        List<ListPurchaseOrder> orders = new List<ListPurchaseOrder>();

        // Reloads from the store so that the rows reflect server merges, closed orders and edits
        // made on child pages.
        mOrders = mOrderStore.getOrders();
        
        foreach (PurchaseOrderWithProducts a_order in mOrders)
        {
            // Each row's Details shows the line-item count followed by counted/expected. For
            // example, 4 line items with 7 of 10 items counted gives "4", the product text, "7/10"
            // and the item text.
            ListPurchaseOrder order = a_order.makeListOrder();

            //set details
            order.Details = a_order.line_items.Count.ToString() + AppResources.NumberOfProductsInCount + order.numberCounted.ToString() + "/" + order.numberExpected.ToString() + AppResources.NumberOfItemsInCount;
            
            orders.Add(order);
        }

        //show info messages or pre existing counts
        if (orders.Count > 0)
        {
            NoCountsLabel.IsVisible = false;
            CountList.IsVisible = true;

            //sort and show
            orders.Sort((p, q) => p.TimeStamp.CompareTo(q.TimeStamp));
            // Rows are sorted by TimeStamp in ascending order, so the oldest order comes first.
            DisplayOrders = new ObservableCollection<ListPurchaseOrder>(orders);
            CountList.ItemsSource = DisplayOrders;
        }
        else
        {
            NoCountsLabel.IsVisible = true;
            NoCountsLabel.Text = AppResources.NoActivePurchaseOrdersFound;
            CountList.IsVisible = false;
        }
    }

    //update list of counts based on server
    async Task<bool> updateCountListFromServer()
    {
        // Set for every server order, whether it is added or updated, and for every local order
        // that is removed. It stays false only when the server returns no orders and nothing local
        // is dropped.
        bool anyChanges = false;
        List<PurchaseOrderWithProducts> removeList = new List<PurchaseOrderWithProducts>();

        // The whole refresh depends on this call. If it throws, nothing is added, updated or
        // removed, and OnAppearing shows the error.
        List<PurchaseOrderWithProducts> newOrders = await mOrdersClient.GetOpenOrders();

        foreach (PurchaseOrderWithProducts new_order in newOrders)
        {
            //remove products that are not registered in engage system
            List<LineItemWithProduct> removeItemsList = new List<LineItemWithProduct>();
            // Line items with a null product are collected first and removed afterwards, because
            // removing from line_items while enumerating it would throw.
            foreach (LineItemWithProduct item in new_order.line_items)
            {
                if (item.product == null)
                {
                    removeItemsList.Add(item);
                }
            }
            foreach (var item in removeItemsList)
            {
                new_order.line_items.Remove(item);
            }

            // Orders are matched to stored ones by id. An order not yet on the device is stored as
            // it comes from the server.
            PurchaseOrderWithProducts local_order = mOrderStore.getOrder(new_order.id);
            if (local_order == null)
            {
                anyChanges = true;
                mOrderStore.addOrder(new_order);
            }
            else
            {
                //MTA #337
                anyChanges = true;
                //Handle invoice reference & received quantity
                if (new_order.invoice_reference != null && (new_order.invoice_reference != ""))
                    local_order.invoice_reference = new_order.invoice_reference;

                // For each local line item, the loop finds the server item with the same id. A
                // local received_quantity that is neither null nor "0" overrides the server's
                // value. For example, local "5" against server "0" is stored as "5", while local
                // "0" keeps the server's figure.
                foreach (LineItemWithProduct local_item in local_order.line_items)
                {
                    foreach (LineItemWithProduct new_item in new_order.line_items)
                    {
                        if (local_item.id == new_item.id) //Same line item
                        {
                            if (local_item.received_quantity != null && local_item.received_quantity != "0")
                                new_item.received_quantity = local_item.received_quantity;
                            if (new_item.cost_price != null)
                                local_item.cost_price = new_item.cost_price;
                            break;
                        }
                    }
                }

                // The stored order is replaced by the server version, which now carries the local
                // received quantities.
                mOrderStore.updateOrder(new_order);
            }
        }

        //check if any local orders are missing on server
        foreach (PurchaseOrderWithProducts local_order in mOrders)
        {
            // mOrders still holds the orders loaded before this refresh, so only orders that were
            // already on the device are checked for deletion.
            bool found = false;
            foreach (PurchaseOrderWithProducts new_order in newOrders)
            {
                if (new_order.id == local_order.id)
                {
                    found = true;
                    break;
                }
            }

            if (!found) //not found on server - delete
            {
                removeList.Add(local_order);
            }
        }

        // Removals are collected during the scan and applied only after it finishes.
        foreach (PurchaseOrderWithProducts remove_order in removeList)
        {
            anyChanges = true;
            mOrderStore.removeOrder(remove_order.id);
        }

        return anyChanges;
    }

    //update list when showing
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (mIsFirstRun)
        {
            mIsFirstRun = false;
            NoCountsLabel.Text = AppResources.LookingForActivePurchaseOrders;
            Title = AppResources.ReceiveOrderedGoodsTitle;

            LoadingIndicator.IsRunning = true;
            SetInputEnabled(false);
            aiLayout.IsVisible = true;

            try
            {
                await updateCountListFromServer();
            }
            catch (Exception ex)
            {
                // A failed refresh only shows the error. The list below is still drawn from
                // whatever the store already holds.
                await DisplayAlert(AppResources.AnErrorOccured, ex.Message, AppResources.OK);
            }
            // Runs on both the success and the error path, replacing the "looking for orders"
            // text.
            updateCountList();

            LoadingIndicator.IsRunning = false;
            SetInputEnabled(true);
            aiLayout.IsVisible = false;
        }
        else
        {
            //no need to lock stuff this time
            updateCountList();
        }
    }

    public async void OnAccept(object sender, EventArgs e)
    {
        ListPurchaseOrder list_order = ((ListPurchaseOrder)((MenuItem)sender).CommandParameter);
        PurchaseOrderWithProducts order = getOrder(list_order.GUID);
        if (order != null)
        {
            bool confirmed = false;
            // Status 3 gets a confirmation with the order name substituted for ORDERNAME. Any
            // other status shows the not-all-items-received message instead.
            if (list_order.Status == 3)
            {
                ReceiveGoodsMessage = AppResources.UpdateInventoryMessage.Replace("ORDERNAME", order.name);
                confirmed = await DisplayAlert(ReceiveGoodsTitle, ReceiveGoodsMessage, AppResources.Yes, AppResources.No);
            }
            else 
            {
                ReceiveGoodsMessage = AppResources.NotAllItemsReceived; 
                confirmed = await DisplayAlert(ReceiveGoodsTitle, ReceiveGoodsMessage, AppResources.Yes, AppResources.No);
            }

            if (confirmed)
            {
                try
                {
                    SetInputEnabled(false);
                    // If sent is false, a failure alert is shown and the order stays on the
                    // device.
                    bool sent = await mOrdersClient.ClosePurchaseOrder(order.makePurchaseOrder());

                    if (sent)
                    {
                        await DisplayAlert(AppResources.SendingSucceededTitle, AppResources.SendingSucceededMessage, AppResources.OK);
                        
                        //delete locally
                        mOrderStore.removeOrder(order.id);
                        // Redrawing reloads mOrders from the store, so the closed order disappears
                        // from the rows and from getOrder.
                        updateCountList();
                    }
                    else
                        await DisplayAlert(AppResources.SendingFailedTitle, AppResources.SendingFailedMessage, AppResources.OK);

                    SetInputEnabled(true);
                }

                catch (Exception ex)
                {
                    // Input is re-enabled on the exception path as well, so the list is not left
                    // locked.
                    SetInputEnabled(true);
                    await DisplayAlert(AppResources.SendingFailedTitle, ex.Message, AppResources.OK);

                }
            }
        }
    }

    /// <summary>
    /// Context-menu route to the same order page that Order_Tapped opens.
    /// </summary>
    public async void OnShow(object sender, EventArgs e)
    {
        ListPurchaseOrder list_order = ((ListPurchaseOrder)((MenuItem)sender).CommandParameter);
        PurchaseOrderWithProducts order = getOrder(list_order.GUID);
        if (order != null)
        {
            var page = new PurchaseOrderPage();
            page.mOrder = order;
            page.mCountMode = mCountMode;
            page.mOrderStore = mOrderStore;
            await Navigation.PushAsync(page);
        }
    }

    void SetInputEnabled(bool enabled)
    {
        // The change is queued on the UI thread, because this method is called around awaits in
        // the async handlers.
        MainThread.BeginInvokeOnMainThread(() => { CountList.IsEnabled = enabled; });
    }

    /// <summary>
    /// Linear search of mOrders that matches a row's GUID against the order id. It returns null
    /// when nothing matches, and each caller then does nothing.
    /// </summary>
    PurchaseOrderWithProducts getOrder(string id)     
    {
        foreach (var order in mOrders)
        {
            if (order.id == id)
            {
                return order;
            }
        }
        return null;
    }

    /// <summary>
    /// A tap on a row opens the order with the same store and count mode as OnShow does.
    /// </summary>
    public async void Order_Tapped(object sender, ItemTappedEventArgs e)
    {
        ListPurchaseOrder list_order = ((ListPurchaseOrder)e.Item);
        PurchaseOrderWithProducts order = getOrder(list_order.GUID);

        if (order != null)
        {
            var page = new PurchaseOrderPage();
            page.mOrder = order;
            page.mCountMode = mCountMode;
            page.mOrderStore = mOrderStore;
            
            await Navigation.PushAsync(page);
        }
    }
}
