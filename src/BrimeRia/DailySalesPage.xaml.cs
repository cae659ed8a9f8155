/*
 * Shows sales totals per day for a chosen date range, fetched through a turnover client that is
 * built from saved settings. OnAppearing resets the labels and pickers, rebuilds the client and
 * starts a load. After the first appearance, each change to either date picker starts a new load.
 * Every load bumps a shared counter, and only the newest load may write its rows into the
 * collection or show its error. Tapping a day opens the hourly view for that date.
 */
using Utilities;
using CheckPoint;
using CommunityToolkit.Maui.Core.Extensions;
using System.Collections.ObjectModel;

namespace BrimeRia
{
	public partial class DailySalesPage : ContentPage
	{
        /// <summary>
        /// Set only by setParameters, for source type "SmartStore" or "Dalvilia"; any other type
        /// leaves the client as it was, and a null client makes GetTurnover throw inside the load's
        /// try, so the error text is shown.
        /// </summary>
        TurnoverClient turnoverClient;

        private SettingService mSettings = new SettingService();
        private string mServerIP;
        private string mStoreID;
        private string mUserName;
        private string mSubUserName;
        private string mPassword;
        private string mCompany;
        private string mRouterUser;
        private string mRouterPassword;
        private string mItemSourceType;
        private string mLoginType;

        /// <summary>
        /// Defaults to the last 28 days; the fields outlive the page's appearances, so a later
        /// OnAppearing restores the last range picked.
        /// </summary>
        DateTime startDate = DateTime.Now.AddDays(-28);
        DateTime endDate = DateTime.Now;
        /// <summary>
        /// Until the first OnAppearing has run, picker changes only update the range, because
        /// OnAppearing starts its own load.
        /// </summary>
        bool mIsFirstRun = true;
        /// <summary>
        /// Counts the loads begun; a load's answer is shown only while no later load has begun.
        /// </summary>
        int mLoadCount;

        /// <summary>
        /// Rows shown in the list; getSalesForPeriod fills them and LoadDayList binds them.
        /// </summary>
        private ObservableCollection<ListTurnover> turnovers = new ObservableCollection<ListTurnover>();
        public ObservableCollection<ListTurnover> Turnovers { get { return turnovers; } }


        public DailySalesPage()
        {
            InitializeComponent();

            // Called again in OnAppearing, so settings changed while the page was hidden take
            // effect on its next appearance.
            setParameters();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Emptied before the load so rows from a previous appearance are not shown while it
            // runs.
            Turnovers.Clear();

            FromDateLabel.Text = BrimeRia.Resources.Strings.AppResources.FromDate;
            ToDateLabel.Text = BrimeRia.Resources.Strings.AppResources.ToDate;
            TotalSalesLabel.Text = BrimeRia.Resources.Strings.AppResources.DailySalesTotal;
            CustomersTotalLabel.Text = BrimeRia.Resources.Strings.AppResources.TotalCustomers;
            NoSalesLabel.Text = BrimeRia.Resources.Strings.AppResources.NoSalesFound;
            NoSalesLabel.IsVisible = false;

            FromDate.Date = startDate;
            ToDate.Date = endDate;

            setParameters();

            getSalesForPeriod(startDate, endDate);
            mIsFirstRun = false;
        }



        private void ToDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The picked day is included: the range ends just before the next midnight.
            endDate = ToDate.Date.Value.AddDays(1).AddTicks(-1);

            // Keeps the start picker from moving past the chosen end.
            FromDate.MaximumDate = endDate;

            if (!mIsFirstRun)
            {
                getSalesForPeriod(startDate, endDate);
            }
        }

        async private void DailySales_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ListTurnover selectedDay = (ListTurnover)e.Item;

            HourSalesPage hourSales = new HourSalesPage();
            // Rows are written as "dd.MM.yyyy" in getSalesForPeriod, so the parse matches; a null
            // provider means the current culture is used.
            hourSales.date = DateTime.ParseExact(selectedDay.Date, "dd.MM.yyyy", null);
            await Navigation.PushAsync(hourSales);
        }

        private void FromDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            startDate = FromDate.Date.Value;
            // Keeps the end picker from going before the chosen start.
            ToDate.MinimumDate = startDate;

            if (!mIsFirstRun)
            {
                getSalesForPeriod(startDate, endDate);
            }
        }



        private void SalesList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        private void setParameters()
        {

            // Both pickers stop at today, and the start may go back at most 365 days.
            ToDate.MaximumDate = DateTime.Now.Date;
            FromDate.MaximumDate = DateTime.Now.Date;
            FromDate.MinimumDate = DateTime.Now.AddDays(-365);

            mItemSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");
            



            mServerIP = mSettings.getSetting("ItemServerAddress", "");
            mStoreID = mSettings.getSetting("ItemStoreNumber", "");
            mUserName = mSettings.getSetting("ItemUserName", "");
            mSubUserName = mSettings.getSetting("SubUserName", "");
            mPassword = mSettings.getSetting("ItemPassword", "");
            mLoginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");

            if (mItemSourceType == "SmartStore")
            {
                mCompany = mSettings.getSetting("ItemCompany", "");
                mRouterUser = mSettings.getSetting("UserNameForRouter", "");
                mRouterPassword = mSettings.getSetting("PasswordForRouter", "");
                bool locallyInstalled = false;
                // Only the exact value "1" counts as locally installed.
                if (mSettings.getSetting("SmartStoreIsLocallyInstalled", "0") == "1")
                {
                    locallyInstalled = true;
                }

                turnoverClient = new SmartStoreTurnoverClient(mServerIP, mUserName, mPassword, mCompany, mStoreID, mRouterUser, mRouterPassword, locallyInstalled);

            }
            else if(mItemSourceType == "Dalvilia")
            {
                turnoverClient = new DalviliaTurnoverClient(mUserName, mSubUserName, mPassword, BrimeRia.Resources.Strings.AppResources.DalviliaAllShops, mLoginType);
            }
        }


        /// <summary>
        /// "1234.00" with EUR gives "€1234"; "12.50" with SEK gives "12.50 SEK"; an empty currency
        /// leaves a trailing space.
        /// </summary>
        private string setPriceText(string itemPrice)
        {
            string currency = mSettings.getSetting("Currency", "");
            string price = itemPrice.Replace(".00", "");

            if (currency == "EUR")
                price = "€" + price;
            else if (currency == "GBP")
                price = "£" + price;
            else if (currency == "USD")
                price = "$" + price;
            else
            {
                price = price + " " + currency;
            }
            return price;
        }

        async void getSalesForPeriod(DateTime startDate, DateTime endDate)
        {
            // Taking the number before the await lets the check after it tell whether a newer load
            // has started meanwhile.
            int load = ++mLoadCount;
            // For 1 March to 28 March the title ends in "01.03-28.03".
            Title = BrimeRia.Resources.Strings.AppResources.DailySalesTitle + " " + startDate.ToString("dd.MM") + "-" + endDate.ToString("dd.MM");
            int numberOfCustomers = 0;
            double totalAmount = 0;

            TimeZoneInfo tz = TimeZoneInfo.Local;
            try
            {
                // If the saved id cannot be found, the lookup throws and tz stays the device's
                // local zone.
                string shopTimeZone = mSettings.getSetting("ShopTimeZone", TimeZoneInfo.Local.StandardName);
                tz = TimeZoneInfo.FindSystemTimeZoneById(shopTimeZone);
            }
            catch (Exception)
            {

            }
            try
            {
                List<Turnover> turnoverList = await turnoverClient.GetTurnover(mStoreID, startDate, endDate);
                // An older load that answers after a newer one has begun is dropped, and the rows
                // are cleared once the answer is in, so overlapping calls never mix ranges.
                if (load != mLoadCount)
                {
                    return;
                }
                Turnovers.Clear();
                // Rows are added one by one and the totals are summed across all returned days.
                if (turnoverList.Count > 0)
                {
                    NoSalesLabel.IsVisible = false;
                    DailySales.IsVisible = true;
                    foreach (Turnover turnover in turnoverList)
                    {
                        numberOfCustomers += turnover.numberOfTransactions;
                        totalAmount += turnover.amount;

                        ListTurnover newTurnover = new ListTurnover();
                        newTurnover.Amount = turnover.amount.ToString("0.00");
                        newTurnover.Customers = turnover.numberOfTransactions.ToString();
                        // Moves each date by the shop zone's offset at that moment; with a +2 hour
                        // offset, 23:00 becomes 01:00 the next day, so the row shows the later
                        // date.
                        turnover.date += tz.GetUtcOffset(turnover.date);
                        newTurnover.Date = turnover.date.ToString("dd.MM.yyyy");
                        turnovers.Add(newTurnover);
                    }
                    LoadDayList();
                }
                else
                {
                    NoSalesLabel.IsVisible = true;
                    DailySales.IsVisible = false;
                }
                // With no rows these show "0" and, for EUR, "€0", because "0.00" loses its ".00".
                CustomersTotal.Text = numberOfCustomers.ToString("0");
                TotalSales.Text = setPriceText(totalAmount.ToString("0.00"));


            }
            catch (Exception ex)
            {
                // Errors from an outdated load are dropped as well, so they cannot hide a newer
                // result.
                if (load != mLoadCount)
                {
                    return;
                }
                NoSalesLabel.IsVisible = true;
                // Replaces the "no sales" text with the error; OnAppearing puts the normal text
                // back.
                NoSalesLabel.Text = ex.Message;
                DailySales.IsVisible = false;
            }

        }

        // Load datas to view
        private void LoadDayList()
        {
            // Assigns the same collection each time; later changes to it reach the list through
            // its change events.
            if (DailySales != null)
            {
                DailySales.ItemsSource = Turnovers;
            }
        }
    }
}
