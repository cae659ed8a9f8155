/*
 * Lets the user pick another shop for a stock transfer and writes the choice onto the shared
 * ItemCount held in mCount. The constructor reads connection settings and builds a
 * CSTransferClient for SmartStore or a CentralWarehouseClient for Dalvilia. On each appearance the
 * page resolves the main store (SmartStore) or, in request mode, the central warehouses, then
 * LoadShopList fills Shops. Tapping a row stores the shop as the sending or target store and pops
 * the page, while the main-store switch sets the target to the main store instead. Callers must
 * set mCount, and mRequestTransfer if wanted, before the page appears, since OnAppearing and
 * LoadShopList read both.
 */
namespace BrimeRia;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Newtonsoft.Json.Serialization;
using Utilities;
using CheckPoint;
using BrimeRia.Resources.Strings;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectTransferShopPage : ContentPage
{
	/// <summary>
	/// Shared transfer record read when the list is built and written by row selection and the
	/// main-store switch.
	/// </summary>
	public ItemCount mCount;

	private ObservableCollection<CheckPoint.ListStore> allShops = new ObservableCollection<ListStore>();
	private ObservableCollection<CheckPoint.ListStore> shops = new ObservableCollection<ListStore>();
    private SettingService mSettings = new SettingService();
	private CSTransferClient mClient;
	private string mServerIP;
	private string mStoreID;
    private string mUserName;
    private string mSubUserName;
    private string mPassword;
    private string mCompany;

    private string mItemSourceType;
    private CentralWarehouseClient centralWarehouseClient;
	private List<StockLocation> mWarehouses = new List<StockLocation>();
    private string mMainStore;
	private LicenseSettings mLicenseSettings = new LicenseSettings(null);

	/// <summary>
	/// When true, a tapped shop becomes the sending store and is saved to settings, and the list
	/// keeps only central warehouses.
	/// </summary>
	public bool mRequestTransfer = false;
    public ObservableCollection<CheckPoint.ListStore> Shops
	{
		get { return shops; }
	}

	/// <summary>
	/// Clears every IsSelected flag first so that only the tapped row stays marked.
	/// </summary>
	private void ShopsList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
	{
		foreach (CheckPoint.ListStore t in Shops)
		{
			t.IsSelected = false;
		}

		CheckPoint.ListStore store = (CheckPoint.ListStore)e.SelectedItem;
		store.IsSelected = true;
		
		if (mRequestTransfer)
		{
			// Request mode also persists the chosen shop under the TransferRequestsShopId and
			// TransferRequestsShopName settings keys.
			mSettings.saveSetting("TransferRequestsShopId", store.stock_location_id);
			mSettings.saveSetting("TransferRequestsShopName", store.name);
            
			mCount.sendingStore = store.name;
            mCount.sendingStoreId = store.stock_location_id;
        }
        else
		{
			mCount.targetStore = store.name;
			mCount.targetStoreId = store.stock_location_id;
		}
		// The returned task is not awaited, so the handler ends before the pop completes.
		Navigation.PopAsync(true);
    }
		
	public SelectTransferShopPage()
	{
		InitializeComponent();
        // The item source defaults to SmartStore. Only that source or Dalvilia creates a client.
        mItemSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");
        mServerIP = mSettings.getSetting("ItemServerAddress", "");
        mStoreID = mSettings.getSetting("ItemStoreNumber", "");
        mUserName = mSettings.getSetting("ItemUserName", "");
        mSubUserName = mSettings.getSetting("SubUserName", "");
        mPassword = mSettings.getSetting("ItemPassword", "");

        if (mItemSourceType == "SmartStore")
		{
            mCompany = mSettings.getSetting("ItemCompany", "");
            string routerUserName = mSettings.getSetting("UserNameForRouter", "");
            string routerPassword = mSettings.getSetting("PasswordForRouter", "");
            bool IsSmartStoreLocallyInstalled = false;
            if (mSettings.getSetting("SmartStoreIsLocallyInstalled", "0") == "1")
            {
                IsSmartStoreLocallyInstalled = true;
            }
            mClient = new CSTransferClient(mServerIP, mUserName, mPassword, mStoreID, mCompany, routerUserName, routerPassword, IsSmartStoreLocallyInstalled);
        }
        else if (mItemSourceType == "Dalvilia")
        {
            centralWarehouseClient = new CentralWarehouseClient();
        }
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        if (mItemSourceType == "SmartStore")
		{            
            // When the main store differs from this store, the switch frame is shown and starts on
            // if the current target already is the main store; with own store "3", main "1" and
            // target "1" the switch is on.
            mMainStore = await mClient.LookupMainStore();
			if (mMainStore != mStoreID) 
			{
				MasterStoreFrame.IsVisible = true;
				if (mCount.targetStoreId == mMainStore)
				{
					TransferFromMasterStore.IsToggled = true;
				}
				else
				{
					TransferFromMasterStore.IsToggled = false;
				}
			}
			else
			{
                TransferFromMasterStore.IsEnabled = false;
                TransferFromMasterStoreLabel.Text = AppResources.FromDate;
                OrSelectShopsLabel.IsVisible = false;
            }
		}
		else
		{
            MasterStoreFrame.IsVisible = false;
            if (mRequestTransfer)
            {
                // Warehouses must be loaded before LoadShopList, because isWareHouse checks this
                // list; outside request mode it stays empty.
                mWarehouses = await centralWarehouseClient.GetCentralWarehouses();
                SelectShopsLabel.Text = AppResources.SelectShopToTransferFrom;
                Title = AppResources.RequestTransferShopTitle;

            }
            else
            {
                Title = AppResources.ModuleName_StoreTransfers;
            }
        }

        // Async void and not awaited, so the list fills after OnAppearing has returned.
        LoadShopList();
    }

    private void ShopFilter_TextChanged(object sender, TextChangedEventArgs e)
    {
        filterShops(ShopFilter.Text);
    }

    /// <summary>
    /// A null filter changes nothing; an empty one restores the full list sorted by name.
    /// </summary>
    private void filterShops(string filter)
    {
        if (filter == null)
        {
            return;
        }

        if (filter.Length == 0)
        {
            //no filter.. reset the list
            shops = allShops;
            ShopsList.ItemsSource = Shops.OrderBy(x => x.name);
            ShopFilter.Unfocus();
            return;
        }

        //save a copy of the list if the user has not applied any filter yet
        allShops = shops;

        //filter based on user's filter
        var matchingShops = new ObservableCollection<ListStore>(from x in shops where x.name.ToLower().Contains(filter.ToLower()) select x);

        ShopsList.ItemsSource = matchingShops.OrderBy(x => x.name);
    }

    /// <summary>
    /// Linear scan comparing warehouse ids with the given stock location id; with no warehouses
    /// loaded it returns false.
    /// </summary>
    private bool isWareHouse(string location)
    {
		foreach (StockLocation store in mWarehouses)
		{
			if (store.id == location)
			{
				return true;
			}
		}
		return false;
	}

    private async void LoadShopList()
    {
		List<Store> stores = new List<Store>();
        if (mItemSourceType == "SmartStore")
        {
            List<TargetStore> targetStores = await mClient.LookupTargetStores();

            
            //Copy to shops
            foreach (TargetStore store in targetStores)
            {
                // FilialNr serves as both the id and the stock location id, so for SmartStore the
                // self check below compares against the branch number.
                Store lstore = new Store();
                lstore.id = store.FilialNr;
                lstore.stock_location_id = store.FilialNr;
                lstore.name = store.FilialNavn;
                stores.Add(lstore);
            }
        }
        else
        {
            // For other sources the stores come from the license settings.
            stores = new List<Store>(mLicenseSettings.Stores);
            
        }

		foreach (Store store in stores)
		{
			//Exclude self from list
			if (store.id != mStoreID)
			{
				bool includeShop = true;
				// In request mode, any store whose stock location is not a loaded central
				// warehouse is dropped.
				if (mRequestTransfer && !isWareHouse(store.stock_location_id))
				{
					includeShop = false;
				}
				if (includeShop)
				{
					CheckPoint.ListStore lstore = new CheckPoint.ListStore();
					lstore.name = store.name;
					// The list entry's id is the stock location id, not the store id, matching
					// what selection writes to mCount.
					lstore.id = store.stock_location_id;
					lstore.stock_location_id = store.stock_location_id;
					lstore.address = store.address;
				
					if (store.image != null && store.image != "")
					{
						lstore.image = store.image;
					}
					else
					{
						// Stores without an image get the bundled store.png.
						lstore.image = "store.png";
					}

					// The current target is preselected; targets are stock location ids.
					if (mCount.targetStoreId != null && mCount.targetStoreId == store.stock_location_id)
					{
						lstore.IsSelected = true;
					}
					else
					{
						lstore.IsSelected = false;
					}
					Shops.Add(lstore);
				}
			}
		}
		if (ShopsList != null)
		{
			ShopsList.ItemsSource = Shops;
		}
		if (Shops.Count > 0)
		{
            NoShopsAvailable.IsVisible = false;
            // A main-store switch already on keeps the list and its header hidden.
            ShopsList.IsVisible = !TransferFromMasterStore.IsToggled;
            SelectShopsLabel.IsVisible = !TransferFromMasterStore.IsToggled;
        }
		else
        {
            ShopsList.IsVisible = false;
            SelectShopsLabel.IsVisible = false;
			// Only request mode replaces the text of the empty-list message; otherwise its
			// existing text is shown.
			if (mRequestTransfer) 
			{
                NoShopsAvailable.Text = AppResources.TransferRequestsNoShopAvailableToRequestFrom;
            }
            NoShopsAvailable.IsVisible = true;
        }
	}
	
	/// <summary>
	/// Clears row selections in both directions, so switching never leaves a shop marked alongside
	/// the main store.
	/// </summary>
	private void TransferFromMasterStore_Toggled(object sender, ToggledEventArgs e)
	{
        foreach (CheckPoint.ListStore t in Shops)
        {
            t.IsSelected = false;
        }
        if (TransferFromMasterStore.IsToggled)
		{
			OrSelectShopsLabel.IsVisible = false;
            SelectShopsLabel.IsVisible = false;
			ShopsList.IsVisible = false;
			mCount.transferFromMainStore = true;
			// The target becomes the main store id found in OnAppearing, and its name comes from
			// the LicenseName setting.
			mCount.targetStoreId = mMainStore;
			mCount.targetStore = mSettings.getSetting("LicenseName", "");
        }
		else
		{
			OrSelectShopsLabel.IsVisible = true;
            // Turning the switch off shows the list only if it has entries; otherwise the no-shops
            // message reappears.
            if (Shops.Count > 0) 
			{
				SelectShopsLabel.IsVisible = true;
				ShopsList.IsVisible = true;
				NoShopsAvailable.IsVisible = false;
			}
			else
			{
                SelectShopsLabel.IsVisible = false;
                ShopsList.IsVisible = false;
                NoShopsAvailable.IsVisible = true;
            }
			mCount.transferFromMainStore = false;
			// Clearing the target means the user must pick a shop from the list again.
			mCount.targetStore = "";
			mCount.targetStoreId = "";
		}
	}
}
