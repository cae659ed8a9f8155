/*
 * Lists the stores in mStores, marks the one saved in settings and, when a store is picked, saves
 * its id, stock location, name and time zone before pushing a user login page. OnAppearing either
 * rebuilds the list or, when mUserWasSelected is true, clears that flag and pops this page.
 * Picking a store whose name differs from the saved StoreName while a user name is saved asks
 * first whether to log that user out.
 */
using CheckPoint;
using Microcharts.Maui;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.ComponentModel;
using static System.Net.WebRequestMethods;
using BrimeRia.Resources.Strings;

namespace BrimeRia
{
    public partial class ShopLoginPage : ContentPage
    {
        private LicenseSettings mSettings;
        private SettingService mSettingsAdapter;
        private CheckPoint.License mLicense;

        /// <summary>
        /// Backing store for Shops; it is cleared and refilled on each load rather than replaced,
        /// so the list keeps the same collection instance.
        /// </summary>
        private ObservableCollection<ListStore> shops = new ObservableCollection<ListStore>();

        /// <summary>
        /// Must be filled before the page appears; if it is null the list stays empty.
        /// </summary>
        public List<Store> mStores = new List<Store>();


        public bool mUserWasSelected;

        public ObservableCollection<ListStore> Shops
        {
            get { return shops; }
        }


        public ShopLoginPage()
        {
            InitializeComponent();
            mLicense = new CheckPoint.License();
            mSettings = new LicenseSettings();
            mSettingsAdapter = new SettingService();

            Title = AppResources.DalviliaLoginTitle;
        }



        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The flag is reset first so that a later appearance rebuilds the list instead of
            // popping again.
            if (mUserWasSelected)
            {
                mUserWasSelected = false;
                await Navigation.PopAsync();
            }
            else
            {
                loadShops();
            }
        }



        private void loadShops()
        {
            // The empty default matches no real store id, so nothing is pre-marked until a store
            // has been saved.
            string selectedStore = mSettingsAdapter.getSetting("ItemStoreNumber", "");

            Shops.Clear();

            if (mStores != null)
            {
                // The extra entry uses the localized all-shops text as its name, id and stock
                // location. Choosing it saves that text as ItemStoreNumber, and that is why the
                // text is compared with selectedStore just below.
                if (mStores.Count > 1)  // Add show all shops if more than one store
                {
                    ListStore item = new ListStore();

                    if (selectedStore == AppResources.DalviliaAllShops)
                    {
                        item.IsSelected = true;
                    }

                    item.name = AppResources.DalviliaAllShops;
                    item.address = "";
                    item.id = AppResources.DalviliaAllShops;
                    item.stock_location_id = AppResources.DalviliaAllShops;
                    item.timezone = TimeZoneInfo.Local.StandardName;
                    Shops.Add(item);
                }

                foreach (Store store in mStores)
                {
                    ListStore item = new ListStore();

                    if (selectedStore == store.id)
                    {
                        item.IsSelected = true;
                    }

                    item.id = store.id;
                    item.stock_location_id = store.stock_location_id;
                    item.name = store.name;

                    if (store.address != null)
                    {
                        item.address = store.address;
                    }

                    // For example, address "Main 1", zipcode "1000" and city "Town" give "Main 1,
                    // 1000 Town". With a null address the result starts with the comma.
                    if (store.zipcode != null && store.city != null)
                    {
                        item.address += ", " + store.zipcode + " " + store.city;
                    }

                    item.timezone = store.timezone;
                    Shops.Add(item);
                }
            }
            ShopList.ItemsSource = Shops;
        }




        private async void ShopList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            string storedShop;

            string user;
            string displayMessage;

            // SelectedItem is null when the selection is cleared, which also raises this event.
            if (e.SelectedItem == null)
            {
                return;
            }

            // Every mark is cleared so that only the chosen store is marked afterwards.
            foreach (ListStore shop in Shops)
            {
                shop.IsSelected = false;
            }

            bool setStore = true;

            ListStore store = (ListStore)(e.SelectedItem);

            storedShop = mSettingsAdapter.getSetting("StoreName", "");

            // Stores are compared by name, not id. A first choice, or picking the same store
            // again, skips the logout prompt.
            if (storedShop != "" && storedShop != store.name)
            {
                setStore = false;

                user = mSettingsAdapter.getSetting("DalviliaUserName", "");

                if(user == "")
                {
                    setStore = true;
                }
                else
                {
                    displayMessage = AppResources.DalviliaLogoutUserMessage;                

                    // The USERNAME placeholder becomes the quoted user name followed by a question
                    // mark.
                    displayMessage = displayMessage.Replace("USERNAME", "\"" + user + "\"?");                

                    if (await DisplayAlert(AppResources.DalviliaLogoutUserTitle, displayMessage, AppResources.OK, AppResources.Cancel))
                    {
                        mSettingsAdapter.removeSetting("DalviliaUserName");
                        mSettingsAdapter.removeSetting("DalviliaUserId");
                        setStore = true;
                    }
                    else
                    {
                        // Declining leaves every setting unchanged and leaves all entries
                        // unmarked.
                        await Navigation.PopAsync(true);
                    }
                }                
            }

            if (setStore)
            {

                // These settings are written before the login page is pushed, so the store choice
                // stays saved even if the login is abandoned.
                mSettingsAdapter.saveSetting("ItemStockLocation", store.stock_location_id);
                mSettingsAdapter.saveSetting("ItemStoreNumber", store.id);
                mSettingsAdapter.saveSetting("StoreName", store.name);

                mSettingsAdapter.saveSetting("ShopTimeZone", store.timezone);

                store.IsSelected = true;

                UserLoginPage userloginPage = new UserLoginPage();
                // Gives the login page a reference back to this page.
                userloginPage.mParent = this;
                await Navigation.PushAsync(userloginPage);

            }

        }

    }
}
