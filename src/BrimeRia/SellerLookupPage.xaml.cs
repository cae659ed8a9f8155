/*
 * Shows a list of sellers fetched from the customer-order server and writes the tapped seller's
 * name and number back into the shared mCount object before leaving the page. The constructor
 * reads connection settings and builds the client. Each time the page appears, the list is cleared
 * and refilled from LookupSellers, marking the seller whose number matches mCount as selected.
 * Tapping a row clears every selection, marks that row, copies its fields into mCount and pops the
 * page. The caller must assign mCount before the page appears, because both loading and tapping
 * read it.
 */
using CheckPoint;
using BrimeRia.Resources.Strings;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Utilities;

namespace BrimeRia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SellerLookupPage : ContentPage
    {
        #region Private fields

        private string mServerIP;
        private string mStoreID;
        private string mUserName;
        private string mPassword;

        private SettingService mSettings = new SettingService();

        private string mCompany;

        private string mItemSourceType;

        /// <summary>
        /// Shared with the caller: the tap handler writes the chosen seller into it, so the caller
        /// sees the choice once navigation returns.
        /// </summary>
        public ItemCount mCount;

        private CustomerOrderClient mClient;

        private ObservableCollection<ListSeller> sellers = new ObservableCollection<ListSeller>();

        #endregion

        public SellerLookupPage()
        {
            InitializeComponent();

            //Load settings
            mItemSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");
            mServerIP = mSettings.getSetting("ItemServerAddress", "");
            mStoreID = mSettings.getSetting("ItemStoreNumber", "");
            mUserName = mSettings.getSetting("ItemUserName", "");
            mPassword = mSettings.getSetting("ItemPassword", "");

            // The client is only built for the SmartStore source type, which is also the default
            // when no setting is stored.
            if (mItemSourceType == "SmartStore")
            {
                mCompany = mSettings.getSetting("ItemCompany", "");
                string username = mSettings.getSetting("UserNameForRouter", "");
                string password = mSettings.getSetting("PasswordForRouter", "");
                bool localInstall = false;

                // The flag is stored as the text "1"; any other value, including the default "0",
                // leaves localInstall false.
                if (mSettings.getSetting("SmartStoreIsLocallyInstalled", "0") == "1")
                    localInstall = true;

                mClient = new CustomerOrderClient(mServerIP, mUserName, mPassword, mStoreID, mCompany, username, password, localInstall);
            }

        }

        /// <summary>
        /// Handle selecting a seller
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SellersList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            //First reset the whole list for selected sellers
            foreach (ListSeller seller in Sellers)
            {
                seller.IsSelected = false;
            }

            //Set the new selected seller
            ListSeller sel = Sellers[e.ItemIndex];
            sel.IsSelected = true;
            mCount.sellerName = sel.name;
            mCount.sellerNumber = sel.number;

            Navigation.PopAsync();
        }

        public ObservableCollection<ListSeller> Sellers
        {
            get { return sellers; }
        }

        /// <summary>
        /// When the page appears
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so returning to this page reloads the sellers from the
            // server.
            LoadSellersList();
        }

        /// <summary>
        /// Load sellers to a list
        /// </summary>
        private async void LoadSellersList()
        {
            // Clearing first stops repeated appearances from adding duplicate entries.
            Sellers.Clear();

            List<Seller> sellers = await mClient.LookupSellers();

            // A null result leaves the list empty.
            if (sellers != null)
            {
                foreach (Seller s in sellers)
                {
                    ListSeller seller = new ListSeller();
                    seller.name = s.name;
                    seller.number = s.number;

                    // Pre-selects the seller already recorded in mCount, so reopening the page
                    // shows the earlier choice highlighted.
                    if (seller.number == mCount.sellerNumber)
                        seller.IsSelected = true;
                    else
                        seller.IsSelected = false;

                    Sellers.Add(seller);
                }
            }

            if (SellersList != null)
                SellersList.ItemsSource = Sellers;
        }
    }
}
