/*
 * Lists the locally stored work sets (counts, orders, transfers, returns and the like) for one
 * count mode, and lets the user create, open, delete and send them. In full-count mode it also
 * fetches open counts from the server. The caller sets mCountMode before the page appears. The
 * first OnAppearing then uses it to choose toolbar buttons, empty-list text, dialog texts and the
 * reference prefix, and opens the ItemCountStore for that mode. mCounts, mCountStore and the bound
 * DisplayCounts are kept in step: each add or removal touches the store and mCounts, then
 * updateCountList rebuilds the rows. Opening a set hands the same store to a new CountPage, and
 * sending goes through the item client built in the constructor from saved settings.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.ApplicationModel;
using System.Collections.ObjectModel;
using CheckPoint;
using Utilities;
using BrimeRia;

namespace BrimeRia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CountsPage : ContentPage
	{
		/// <summary>
		/// Server client built in the constructor. This page uses it to fetch reason codes, to send
		/// sets and to fetch open full counts.
		/// </summary>
		private CheckPoint.BOSearchClient mItemClient;

		/// <summary>
		/// Connection values are read once in the constructor, so settings changed while this page
		/// instance exists are not picked up.
		/// </summary>
		private string mServerIP;
		private string mStoreID;
        private string mUserName;
        private string mPassword;
        private string mCompany;
		private string mItemSourceType;
        /// <summary>
        /// These dialog texts and the reference prefix are filled in by the first OnAppearing
        /// according to mCountMode, and stay null until then.
        /// </summary>
        private string SendMessageTitle;
		private string SendMessageText;
		private string DeleteMessageTitle;
		private string DeleteMessageText;
        private string referencePrefix;
        /// <summary>
        /// Turned on in OnAppearing only in Return mode when the "useFloatOnReturns" setting is
        /// "1". When on, the per-set total shows the fractional quantity instead of the whole one.
        /// </summary>
        private bool useFloatOnReturns = false;

        public ObservableCollection<Utilities.ListItemCount> DisplayCounts { get { return displayCounts; } }
		/// <summary>
		/// Must be set by whoever creates the page before it is shown, because the first
		/// OnAppearing reads it to configure the page and open the store. A page left at NotDefined
		/// gets the inventory-count texts and title.
		/// </summary>
		public Utilities.CountMode mCountMode = Utilities.CountMode.NotDefined;

        /// <summary>
        /// Starts as a store for NotDefined because the real mode is not known when fields are
        /// initialised. The first OnAppearing replaces it with a store for mCountMode.
        /// </summary>
        private Utilities.ItemCountStore mCountStore = new Utilities.ItemCountStore(Utilities.CountMode.NotDefined);
        private CheckPoint.SettingService mSettings = new CheckPoint.SettingService();
		/// <summary>
		/// Guards the one-time setup in OnAppearing, which also runs on return from a CountPage.
		/// This stops toolbar items being removed again and the store being recreated.
		/// </summary>
		private bool mIsFirstLoad = true;
		/// <summary>
		/// In-memory list of this mode's sets. updateCountList reloads it from the store, and the
		/// add, delete, send and lookup code keeps it matched to the store in between.
		/// </summary>
		public List<Utilities.ItemCount> mCounts = new List<Utilities.ItemCount>();
		
		/// <summary>
		/// Shown through CountList. updateCountList clears and refills this same collection rather
		/// than replacing it.
		/// </summary>
		private ObservableCollection<Utilities.ListItemCount> displayCounts = new ObservableCollection<Utilities.ListItemCount>();
		
		/// <summary>
		/// The item client is chosen from the ItemSourceType setting. If the setting is neither
		/// "SmartStore" nor "Dalvilia", mItemClient stays null and every server call on this page
		/// fails.
		/// </summary>
		public CountsPage()
		{
			InitializeComponent ();
			// When no source has been saved, the client defaults to SmartStore.
			mItemSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");
            mServerIP = mSettings.getSetting("ItemServerAddress", "");
            mStoreID = mSettings.getSetting("ItemStoreNumber", "");
            mUserName = mSettings.getSetting("ItemUserName", "");
            mPassword = mSettings.getSetting("ItemPassword", "");
			if (mItemSourceType == "SmartStore")
			{
                mCompany = mSettings.getSetting("ItemCompany", "");
                string routerUsername = mSettings.getSetting("UserNameForRouter", "");
                string routerPassword = mSettings.getSetting("PasswordForRouter", "");
                bool ssIsLocallyInstalled = false;
                // The flag is stored as a string; only the value "1" counts as locally installed,
                // anything else leaves it false.
                if (mSettings.getSetting("SmartStoreIsLocallyInstalled", "0") == "1")
                {
                    ssIsLocallyInstalled = true;
                }
				mItemClient = new CheckPoint.CSRestClient(mServerIP, mUserName, mPassword, mStoreID, mCompany, routerUsername, routerPassword, ssIsLocallyInstalled);
			}
			else if (mItemSourceType == "Dalvilia")
			{
                string stockLocation = mSettings.getSetting("ItemStockLocation", "");
                string usernametype = mSettings.getSetting("DalviliaLoginType", "Masteruser");
                string subname = mSettings.getSetting("SubUserName", "");

                // Besides the common connection values, the Dalvilia client gets a login type
                // (default "Masteruser"), a sub-user name, the stock location and the localised
                // "all shops" text.
                mItemClient = new CheckPoint.DalviliaRestClient(usernametype, mUserName, subname, mPassword, stockLocation, mStoreID, BrimeRia.Resources.Strings.AppResources.DalviliaAllShops);
            }
		}
		

		/// <summary>
		/// Rebuilds the visible rows from the store. Each ItemCount becomes a ListItemCount holding
		/// its GUID, which the menu and tap handlers use to find the set again, along with its
		/// reference as the name, a details line and its creation time. Afterwards either the list
		/// or the empty-state label is shown.
		/// </summary>
		private void updateCountList()
		{			
			DisplayCounts.Clear ();
			// Reloading here means mCounts always ends up equal to what the store returns,
			// whatever was added to or removed from the list before.
			mCounts = mCountStore.getCounts ();
			foreach (Utilities.ItemCount count in mCounts) {
				Utilities.ListItemCount LIC = new Utilities.ListItemCount ();
				LIC.GUID = count.guid;
				LIC.CountName = count.reference;
				// In transfer mode the name also shows the destination, e.g. reference "T5" with
				// target "Store 2" becomes "T5 -> Store 2". With no target store chosen yet it
				// becomes "T5 -> ??".
				if (mCountMode == Utilities.CountMode.StoreTransfer) {
					if (count.targetStore != null && count.targetStore != "") {
						LIC.CountName = LIC.CountName + " -> " + count.targetStore;
					} else {
						LIC.CountName += " -> ??";
					}
				}
				// Both totals are summed for every set, and the flag below picks which one is
				// shown. Example: two rows with itemCount 2 and 3 give details of "2" + products
				// text + "5" + items text. With floatItemCount 1.5 and 0.25, the float branch
				// shows "1.75", using the current culture's decimal separator.
				int antall = 0;
                float floatAntall = 0;
				foreach (Utilities.ItemCountRow itm in count.items) {
					antall += itm.itemCount;
					floatAntall += itm.floatItemCount;
				}
                if (useFloatOnReturns == true)
                {
                    LIC.Details = count.items.Count.ToString() + BrimeRia.Resources.Strings.AppResources.NumberOfProductsInCount +
                        floatAntall.ToString("0.00") + BrimeRia.Resources.Strings.AppResources.NumberOfItemsInCount;
                }
                else
                {
                    LIC.Details = count.items.Count.ToString() + BrimeRia.Resources.Strings.AppResources.NumberOfProductsInCount +
                        antall.ToString() + BrimeRia.Resources.Strings.AppResources.NumberOfItemsInCount;

                }
				LIC.TimeStamp = count.timeCreated;

				DisplayCounts.Add (LIC);
			}
			// An empty store hides the list and shows the mode-specific NoCountsLabel text set in
			// OnAppearing.
			if (DisplayCounts.Count > 0) {
				NoCountsLabel.IsVisible = false;
				CountList.IsVisible = true;
				CountList.ItemsSource = DisplayCounts; 
			} else {
				NoCountsLabel.IsVisible = true;
				CountList.IsVisible = false;
			}
		}


		/// <summary>
		/// Runs on every appearance, including on return from a CountPage. The first time, it
		/// configures the page for the mode and creates the store. Every time, it refreshes the
		/// list and asks the server for reason codes.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();

            // Checked on every appearance, but it can only turn the flag on, never off.
            if (mCountMode == Utilities.CountMode.Return)
            {
                if (mSettings.getSetting("useFloatOnReturns", "") == "1")
                {
                    useFloatOnReturns = true;
                }
            }
			
			if (mIsFirstLoad) 
			{
				mIsFirstLoad = false;
				// Each mode removes the toolbar buttons it does not use, then sets the empty-list
				// text, the delete and send dialog texts, the reference prefix used by
				// AddCount_Clicked, and the page title.
				switch (mCountMode)
				{
					case Utilities.CountMode.InventoryCount:
                        ToolbarItems.Remove(LookupTransfersButton);
                        NoCountsLabel.Text = BrimeRia.Resources.Strings.AppResources.NoCountsStarted;
						DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.InventoryCountDeleteTitle;
						DeleteMessageText = BrimeRia.Resources.Strings.AppResources.InventoryCountDeleteMessage;
						SendMessageTitle = BrimeRia.Resources.Strings.AppResources.InventoryCountSendTitle;
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.InventoryCountSendMessage;
                        referencePrefix = BrimeRia.Resources.Strings.AppResources.InventoryCountReference;
                        Title = BrimeRia.Resources.Strings.AppResources.ModuleName_InventoryCount;
						break;
					// Full counts cannot be created on the device, so the add button is removed
					// and sets come from the server for the saved stock location. LookupOpenCounts
					// is not awaited, so OnAppearing carries on and the list is filled in whenever
					// the lookup finishes.
					case Utilities.CountMode.FullCount:
                        ToolbarItems.Remove(LookupTransfersButton);
                        ToolbarItems.Remove(AddCountButton);
                        NoCountsLabel.Text = BrimeRia.Resources.Strings.AppResources.FullCountLookingForOpenCounts;
						DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.InventoryCountDeleteTitle;
						DeleteMessageText = BrimeRia.Resources.Strings.AppResources.InventoryCountDeleteMessage;
						SendMessageTitle = BrimeRia.Resources.Strings.AppResources.FullCountSendTitle;
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.FullCountSendMessage;
                        referencePrefix = BrimeRia.Resources.Strings.AppResources.InventoryCountReference;
                        Title = BrimeRia.Resources.Strings.AppResources.ModuleName_FullCount;
						string stockLocation = mSettings.getSetting("ItemStockLocation", "");
						LookupOpenCounts(stockLocation);
						break;
					case Utilities.CountMode.GoodsReceived:
                        ToolbarItems.Remove(LookupTransfersButton);
                        NoCountsLabel.Text = BrimeRia.Resources.Strings.AppResources.NoNotesStarted;
						DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.GoodsReceivedDeleteTitle;
						DeleteMessageText = BrimeRia.Resources.Strings.AppResources.GoodsReceivedDeleteMessage;
						SendMessageTitle = BrimeRia.Resources.Strings.AppResources.GoodsReceivedSendTitle;
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.GoodsReceivedSendMessage;
                        referencePrefix = BrimeRia.Resources.Strings.AppResources.GoodsReceivedReference;
                        Title = BrimeRia.Resources.Strings.AppResources.ModuleName_GoodsReceived;
						break;
					case Utilities.CountMode.Campaigns:
                        ToolbarItems.Remove(LookupTransfersButton);
                        NoCountsLabel.Text = BrimeRia.Resources.Strings.AppResources.NoCampaignsStarted;
						DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.CampaignDeleteTitle;
						DeleteMessageText = BrimeRia.Resources.Strings.AppResources.CampaignDeleteMessage;
						SendMessageTitle = BrimeRia.Resources.Strings.AppResources.CampaignSendTitle;
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.CampaignSendMessage;
                        referencePrefix = BrimeRia.Resources.Strings.AppResources.CampaignReference;
                        Title = BrimeRia.Resources.Strings.AppResources.ModuleName_Campaigns;
						break;
					case Utilities.CountMode.CustomerOrders:
                        ToolbarItems.Remove(LookupTransfersButton);
                        NoCountsLabel.Text = BrimeRia.Resources.Strings.AppResources.NoCustomerOrdersStarted;
						DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.CustomerOrderDeleteTitle;
						DeleteMessageText = BrimeRia.Resources.Strings.AppResources.CustomerOrderDeleteMessage;
						SendMessageTitle = BrimeRia.Resources.Strings.AppResources.CustomerOrderSendTitle;
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.CustomerOrderSendMessage;
                        referencePrefix = BrimeRia.Resources.Strings.AppResources.CustomerOrderReference;
                        Title = BrimeRia.Resources.Strings.AppResources.ModuleName_CustomerOrders;
                        break;
                    case Utilities.CountMode.Ordering:
                        ToolbarItems.Remove(LookupTransfersButton);
                        NoCountsLabel.Text = BrimeRia.Resources.Strings.AppResources.NoOrdersStarted;
                        DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.OrderDeleteTitle;
                        DeleteMessageText = BrimeRia.Resources.Strings.AppResources.OrderDeleteMessage;
                        SendMessageTitle = BrimeRia.Resources.Strings.AppResources.OrderSendTitle;
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.OrderSendMessage;
                        referencePrefix = BrimeRia.Resources.Strings.AppResources.OrderReference;
                        Title = BrimeRia.Resources.Strings.AppResources.ModuleName_Ordering;
                        break;
                    case Utilities.CountMode.Return:
                        ToolbarItems.Remove(LookupTransfersButton);
                        NoCountsLabel.Text = BrimeRia.Resources.Strings.AppResources.NoReturnsStarted;
                        DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.ReturnDeleteTitle;
						DeleteMessageText = BrimeRia.Resources.Strings.AppResources.ReturnDeleteMessage;
                        SendMessageTitle = BrimeRia.Resources.Strings.AppResources.ReturnSendTitle;
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.ReturnSendMessage;
                        referencePrefix = BrimeRia.Resources.Strings.AppResources.ReturnReference;
                        Title = BrimeRia.Resources.Strings.AppResources.ModuleName_Returns;
						break;
					case Utilities.CountMode.StockAdjustments:
                        ToolbarItems.Remove(LookupTransfersButton);
                        NoCountsLabel.Text = BrimeRia.Resources.Strings.AppResources.NoAdjustmentsStarted;
						DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.StockAdjustmentDeleteTitle;
						DeleteMessageText = BrimeRia.Resources.Strings.AppResources.StockAdjustmentDeleteMessage;
						SendMessageTitle = BrimeRia.Resources.Strings.AppResources.StockAdjustmentSendTitle;
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.StockAdjustmentSendMessage;
                        referencePrefix = BrimeRia.Resources.Strings.AppResources.AdjustmentReference;
                        Title = BrimeRia.Resources.Strings.AppResources.ModuleName_StockAdjustments;
                        break;
					// For transfers the send text is only the first half of the question. OnSend
					// appends the target store name and "?".
					case Utilities.CountMode.StoreTransfer:
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.TransferSendMessage;
                        // Only the Dalvilia source keeps the outgoing-transfers button. Other
                        // sources remove it, as the other modes do.
                        if (mItemSourceType == "SmartStore")
                        {
                            ToolbarItems.Remove(LookupTransfersButton);
                            NoCountsLabel.Text = BrimeRia.Resources.Strings.AppResources.NoTransfersStarted;
                        }
                        else //Dalvilia
                        {
                            NoCountsLabel.Text = BrimeRia.Resources.Strings.AppResources.NoOutgoingTransfersStarted;
						}
						DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.TransferDeleteTitle;
						DeleteMessageText = BrimeRia.Resources.Strings.AppResources.TransferDeleteMessage;
						SendMessageTitle = BrimeRia.Resources.Strings.AppResources.TransferSendTitle;
                        referencePrefix = BrimeRia.Resources.Strings.AppResources.TransferReference;
                        Title = BrimeRia.Resources.Strings.AppResources.ModuleName_StoreTransfers;
						break;
					// GoodsReceivedFromOrder and NotDefined both fall back to the inventory-count
					// texts, prefix and title.
					case Utilities.CountMode.GoodsReceivedFromOrder:
                    case Utilities.CountMode.NotDefined:
                        ToolbarItems.Remove(LookupTransfersButton);
                        NoCountsLabel.Text = BrimeRia.Resources.Strings.AppResources.NoCountsStarted;
                        DeleteMessageTitle = BrimeRia.Resources.Strings.AppResources.InventoryCountDeleteTitle;
                        DeleteMessageText = BrimeRia.Resources.Strings.AppResources.InventoryCountDeleteMessage;
                        SendMessageTitle = BrimeRia.Resources.Strings.AppResources.InventoryCountSendTitle;
                        SendMessageText = BrimeRia.Resources.Strings.AppResources.InventoryCountSendMessage;
                        referencePrefix = BrimeRia.Resources.Strings.AppResources.InventoryCountReference;
                        Title = BrimeRia.Resources.Strings.AppResources.ModuleName_InventoryCount;
                        break;

                }
                // The store for the real mode is created only here, once mCountMode is known, and
                // its saved sets are loaded into mCounts.
                mCountStore = new Utilities.ItemCountStore(mCountMode);
                mCounts = mCountStore.getCounts();
			}


			// Runs on every appearance, so edits made in a CountPage are visible on return.
			updateCountList();
			try
			{
				// The reason codes returned are not used on this page. Any exception from the call
				// is turned into an alert with its message, so it does not escape this async void
				// handler.
				await mItemClient.GetReasonCodes();
			}
			catch (Exception ex)
			{
                await DisplayAlert(BrimeRia.Resources.Strings.AppResources.AnErrorOccured, ex.Message, BrimeRia.Resources.Strings.AppResources.OK);
			}
		}


		/// <summary>
		/// Creates a new set, saves it to the store at once, refreshes the list, then opens it in a
		/// CountPage that shares the same store.
		/// </summary>
		private async void AddCount_Clicked(object sender, EventArgs e) 
		{		
			Utilities.ItemCount count = new Utilities.ItemCount ();
			count.countMode = mCountMode;
			count.guid = System.Guid.NewGuid ().ToString ();
			// Campaigns get no automatic reference. Every other mode uses a running number kept in
			// settings under "Next" plus the mode name. Example: in Ordering mode the key is
			// "NextOrdering". If it is missing (-1), the set gets prefix + "1" and 1 is saved; the
			// next set gets prefix + "2".
			if (mCountMode != Utilities.CountMode.Campaigns)
			{
                string countmoderef = "Next" + mCountMode.ToString();
                int nextRef = mSettings.getIntSetting(countmoderef, -1);
                if (nextRef == -1)
                {
                    nextRef = 1;
                }
                else
                {
                    nextRef++;
                }
                count.reference = referencePrefix + nextRef.ToString();
                // The counter is saved before the set is edited or sent, so a set that is later
                // deleted still uses up its number.
                mSettings.saveIntSetting(countmoderef, nextRef);
			}
			// The timestamp holds time, day and month but no year, e.g. "14:05:09 03.11".
			count.timeCreated = System.DateTime.Now.ToString ("HH:mm:ss dd.MM");
			// The sending store's id comes from the ItemStockLocation setting and its name from
			// StoreName.
			count.sendingStoreId = mSettings.getSetting("ItemStockLocation", "");
            count.sendingStore = mSettings.getSetting("StoreName", "");

			// Added to both the list and the store; updateCountList then reloads mCounts from the
			// store anyway.
			mCounts.Add (count);
			mCountStore.addCount (count);
			updateCountList ();
            // The CountPage receives the same store instance, so its edits are saved to the store
            // this page reads from.
            CountPage cp = new CountPage();
            cp.mCount = count;
			cp.mCountMode = mCountMode;
			cp.mCountStore = mCountStore;
			await Navigation.PushAsync(cp);
		}


		/// <summary>
		/// Context-menu handler. The MenuItem's CommandParameter is the bound ListItemCount, and
		/// its GUID looks up the stored set, which opens in a CountPage as Count_Tapped does.
		/// </summary>
		public async void OnShow(object sender, System.EventArgs e)
		{			
			MenuItem mi = ((MenuItem)sender);
			ListItemCount LIC = (ListItemCount)mi.CommandParameter;
			Utilities.ItemCount count = mCountStore.getCount (LIC.GUID);
            CountPage cp = new CountPage();
            cp.mCount = count;
			cp.mCountMode = mCountMode;
			cp.mCountStore = mCountStore;
			await Navigation.PushAsync(cp);
		}


		/// <summary>
		/// Asks for confirmation using the mode's delete texts. On Yes it removes the set from the
		/// store by GUID and from mCounts, then rebuilds the list.
		/// </summary>
		public async void OnDelete(object sender, System.EventArgs e)
		{
			MenuItem mi = ((MenuItem)sender);
			if (await DisplayAlert (DeleteMessageTitle, DeleteMessageText, BrimeRia.Resources.Strings.AppResources.Yes, BrimeRia.Resources.Strings.AppResources.No)) 
			{			
				ListItemCount LIC = (ListItemCount)mi.CommandParameter;
				Utilities.ItemCount count = mCountStore.getCount (LIC.GUID);
				mCountStore.removeCount (LIC.GUID);
				mCounts.Remove (count);
				updateCountList ();
			}
		}


		/// <summary>
		/// Reachable only in StoreTransfer mode with a non-SmartStore source, because every other
		/// branch in OnAppearing removes this button.
		/// </summary>
		private async void LookupTransfersButton_Clicked(object sender, EventArgs e)
        {
			OutgoingTransfersPage transferPage = new OutgoingTransfersPage();
			await Navigation.PushAsync(transferPage);
        }


		/// <summary>
		/// Checks the set against the current mode's rules before asking for confirmation. A failed
		/// check shows an alert and returns without contacting the server. After confirmation it
		/// sends through mItemClient and removes the set locally on success. In full-count mode a
		/// rejected send can be retried as an inventory count.
		/// </summary>
		public async void OnSend(object sender, System.EventArgs e)
		{			
			MenuItem mi = ((MenuItem)sender);
			ListItemCount LIC = (ListItemCount)mi.CommandParameter;
			Utilities.ItemCount toSend = mCountStore.getCount (LIC.GUID);

            // A transfer cannot be sent until a target store id is set; the display name alone is
            // not enough.
            if (mCountMode == Utilities.CountMode.StoreTransfer)
            {
                if (toSend.targetStoreId == null || toSend.targetStoreId == "")
                {
                    await DisplayAlert(BrimeRia.Resources.Strings.AppResources.TransferCantBeSentTitle, BrimeRia.Resources.Strings.AppResources.TransferCantBeSentMessage, BrimeRia.Resources.Strings.AppResources.OK);
                    return;
                }
            }
			// Returns and stock adjustments need a reason code on every row. The scan stops at the
			// first row with a null or empty code.
			if (mCountMode == Utilities.CountMode.Return || mCountMode == Utilities.CountMode.StockAdjustments)
			{
				bool allReasonCodesSet = true;
				foreach (Utilities.ItemCountRow itm in toSend.items)
				{
					if (itm.reasoncode == null || itm.reasoncode == "")
					{
						allReasonCodesSet = false;
						break;
					}
				}
				if (allReasonCodesSet == false)
				{
					await DisplayAlert(BrimeRia.Resources.Strings.AppResources.ReasoncodesNotSetTitle, BrimeRia.Resources.Strings.AppResources.ReasoncodesNotSetMessage, BrimeRia.Resources.Strings.AppResources.OK);
					return;
				}
			}
            // Customer orders gather every problem into one comma-separated message. For example,
            // a missing customer and no rows give "<no customer>, <no items>". The project is
            // checked only when projectRequired is true.
            if (mCountMode == Utilities.CountMode.CustomerOrders)
            {
                bool isValid = true;
                string errorString = "";
                if (toSend.customerName == null || toSend.customerName == "")
                {
                    errorString = BrimeRia.Resources.Strings.AppResources.CustomerOrderNoCustomerSelected;
                    isValid = false;
                }
                if (toSend.sellerName == null || toSend.sellerName == "")
                {
                    if (isValid)
                    {
                        errorString = BrimeRia.Resources.Strings.AppResources.CustomerOrderSellerNotSelected;
                    }
                    else
                    {
                        errorString = errorString + ", " + BrimeRia.Resources.Strings.AppResources.CustomerOrderSellerNotSelected;
                    }
                    isValid = false;
                }
                if(toSend.projectRequired)
                {
                    if (toSend.projectName == null || toSend.projectName == "")
                    {
                        if (isValid)
                        {
                            errorString = BrimeRia.Resources.Strings.AppResources.CustomerOrderProjectNotSelected;
                        }
                        else
                        {
                            errorString = errorString + ", " + BrimeRia.Resources.Strings.AppResources.CustomerOrderProjectNotSelected;
                        }
                        isValid = false;
                    }
                }
                // Only customer orders reject a set with no rows here; the other modes can be sent
                // empty.
                if(toSend.items.Count == 0)
                {
                    if (isValid)
                    {
                        errorString = BrimeRia.Resources.Strings.AppResources.NoItemsInCount;
                    }
                    else
                    {
                        errorString = errorString + ", " + BrimeRia.Resources.Strings.AppResources.NoItemsInCount;
                    }
                    isValid = false;
                }
                if (isValid == false)
                {
                    await DisplayAlert(BrimeRia.Resources.Strings.AppResources.CustomerOrderSendTitle, errorString, BrimeRia.Resources.Strings.AppResources.OK);
                    return;
                }
            }

            // For transfers the confirmation becomes the mode text followed by the target store
            // name and "?".
            string sendMessageText = SendMessageText;
            if (mCountMode == Utilities.CountMode.StoreTransfer)
            {
                sendMessageText = SendMessageText + toSend.targetStore + "?";
            }
            if (await DisplayAlert(SendMessageTitle, sendMessageText, BrimeRia.Resources.Strings.AppResources.Yes, BrimeRia.Resources.Strings.AppResources.No)) 
			{				
				SendResult sendResult = new SendResult ();
				try 
				{
					// Input is disabled while waiting for the server, then re-enabled after the
					// reply or in the catch block, so both paths leave the list and the add button
					// usable again.
					SetInputEnabled(false);
					sendResult = await mItemClient.sendCount (mCountMode, toSend);
                    SetInputEnabled(true);
					if (sendResult.result) 
					{
						await DisplayAlert (BrimeRia.Resources.Strings.AppResources.SendingSucceededTitle, BrimeRia.Resources.Strings.AppResources.SendingSucceededMessage, BrimeRia.Resources.Strings.AppResources.OK);
						// The data has already reached the server at this point. If removeCount
						// returns false, the set stays in the list and the user is told to delete
						// it by hand.
						if (mCountStore.removeCount (toSend.guid)) 
						{
							mCounts.Remove (toSend);
							updateCountList ();
						} 
						else 
						{
							await DisplayAlert ("Count set was not removed!", "The data has been sent to the server, but the data was not removed locally on your phone. Please delete the set from the list manually", BrimeRia.Resources.Strings.AppResources.OK);
						}
					} else 
					{
						// A full count the server rejected can be resent as an inventory count of
						// the same set. That result is handled the same way: success removes the
						// set locally, and failure shows the server's message.
						if(mCountMode == Utilities.CountMode.FullCount)
						{
							if (await DisplayAlert(BrimeRia.Resources.Strings.AppResources.SendAsCountTitle, BrimeRia.Resources.Strings.AppResources.SendAsCountMessage, BrimeRia.Resources.Strings.AppResources.Yes, BrimeRia.Resources.Strings.AppResources.No)) 
							{
                                SendResult sendAsInv = new SendResult();
                                try
                                {
                                    SetInputEnabled(false);
                                    sendAsInv = await mItemClient.sendCount(Utilities.CountMode.InventoryCount, toSend);
                                    SetInputEnabled(true);
                                    if (sendAsInv.result)
                                    {
                                        await DisplayAlert(BrimeRia.Resources.Strings.AppResources.SendingSucceededTitle, BrimeRia.Resources.Strings.AppResources.SendingSucceededMessage, BrimeRia.Resources.Strings.AppResources.OK);
                                        if (mCountStore.removeCount(toSend.guid))
                                        {
                                            mCounts.Remove(toSend);
                                            updateCountList();
                                        }
                                        else
                                        {
                                            await DisplayAlert("Count set was not removed!", "The data has been sent to the server, but the data was not removed locally on your phone. Please delete the set from the list manually", BrimeRia.Resources.Strings.AppResources.OK);
                                        }
                                    }
                                    else
                                    {
                                        // The server's message is appended after ": " to the
                                        // localised failure text.
                                        await DisplayAlert(BrimeRia.Resources.Strings.AppResources.SendingFailedTitle, BrimeRia.Resources.Strings.AppResources.SendingFailedMessage + ": " + sendAsInv.message, BrimeRia.Resources.Strings.AppResources.OK);
                                    }
                                }
                                catch (Exception innerEx)
								{
                                    SetInputEnabled(true);
                                    await DisplayAlert(BrimeRia.Resources.Strings.AppResources.SendingFailedTitle, innerEx.Message, BrimeRia.Resources.Strings.AppResources.OK);
                                }
                            }
							else
							{
                                await DisplayAlert(BrimeRia.Resources.Strings.AppResources.SendingFailedTitle, BrimeRia.Resources.Strings.AppResources.SendingFailedMessage + ": " + sendResult.message, BrimeRia.Resources.Strings.AppResources.OK);
                            }
						} 
						else
						{
                            await DisplayAlert(BrimeRia.Resources.Strings.AppResources.SendingFailedTitle, BrimeRia.Resources.Strings.AppResources.SendingFailedMessage +": "+ sendResult.message, BrimeRia.Resources.Strings.AppResources.OK);
                        }
					} 
                    
				} catch (Exception ex) 
				{
                    // Exceptions from the client, such as connection errors, land here. Input is
                    // re-enabled because the line after the send call was skipped.
                    SetInputEnabled(true);
					await DisplayAlert(BrimeRia.Resources.Strings.AppResources.SendingFailedTitle, ex.Message, BrimeRia.Resources.Strings.AppResources.OK);
				}
			}
		}


        /// <summary>
        /// Queues the change on the main thread, because it is called around awaited network calls.
        /// As BeginInvokeOnMainThread only queues the work, the change takes effect once the main
        /// thread runs it.
        /// </summary>
        private void SetInputEnabled(bool enabled)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                CountList.IsEnabled = enabled;
                AddCountButton.IsEnabled = enabled;
            });
        }

		/// <summary>
		/// Fetches open server-side counts for the stock location and adds any not already in
		/// mCounts, as judged by ItemCount equality, to both mCounts and the store. It then
		/// rebuilds the list. The empty-label text switches from "looking for counts" to "no counts
		/// found", and an alert is also shown when there are no sets at all. Any failure becomes an
		/// error alert.
		/// </summary>
		private async void LookupOpenCounts(string stockLocation)
		{
			try
			{
				List<Utilities.ItemCount> openCounts = await mItemClient.getOpenCounts(stockLocation);
				foreach(Utilities.ItemCount count in openCounts)
				{
					if(!mCounts.Contains(count))
					{
						mCounts.Add(count);
						mCountStore.addCount(count);
					}
				}
				updateCountList();
				NoCountsLabel.Text = BrimeRia.Resources.Strings.AppResources.FullCountNoCountsFound;
				if (mCounts.Count == 0)
                {
                    await DisplayAlert(BrimeRia.Resources.Strings.AppResources.FullCountTitle, BrimeRia.Resources.Strings.AppResources.FullCountNoCountsFound, BrimeRia.Resources.Strings.AppResources.OK);
                }
            
			}
            catch (Exception e)
            {
                await DisplayAlert(BrimeRia.Resources.Strings.AppResources.AnErrorOccured, e.Message, BrimeRia.Resources.Strings.AppResources.OK);
            }
		}

		/// <summary>
		/// Tapping a row opens its set in a CountPage sharing this store, as the Show menu item
		/// does.
		/// </summary>
		public async void Count_Tapped(object sender, ItemTappedEventArgs e)
		{
			ListItemCount LIC = (ListItemCount)e.Item;
			Utilities.ItemCount count = mCountStore.getCount(LIC.GUID);
            CountPage cp = new CountPage();
            cp.mCount = count;
			cp.mCountMode = mCountMode;
			cp.mCountStore = mCountStore;
			await Navigation.PushAsync(cp);
		}

	}
}
