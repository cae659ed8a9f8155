using BrimeRia.Resources.Strings;
using CheckPoint;
using Utilities;

namespace BrimeRia
{
    /// <summary>
    /// The Sales tab. With the licence's "KPI figures" module (setting UseKPI) it shows the shop's
    /// sales of the last seven days, today included, and opens the daily sales; without it, as
    /// before any sign-in, it shows the start phrases.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartPage : ContentPage
    {
        TurnoverClient turnoverClient;

        private SettingService mSettings = new SettingService();
        private string mStoreID;

        public StartPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the settings on each appearance, since a sign-in or licence change after the start
        /// changes what the page shows.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            bool useKPI = mSettings.getSetting("UseKPI", "") == "true";
            PhrasesLayout.IsVisible = !useKPI;
            SalesLayout.IsVisible = useKPI;
            if (useKPI)
            {
                setParameters();
                getSalesForSevenDays();
            }
        }

        async private void CheckSalesButton_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new DailySalesPage());
        }

        /// <summary>
        /// Builds the back office's turnover client as DailySalesPage does.
        /// </summary>
        private void setParameters()
        {
            string itemSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");
            string serverIP = mSettings.getSetting("ItemServerAddress", "");
            mStoreID = mSettings.getSetting("ItemStoreNumber", "");
            string userName = mSettings.getSetting("ItemUserName", "");
            string subUserName = mSettings.getSetting("SubUserName", "");
            string password = mSettings.getSetting("ItemPassword", "");
            string loginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");

            turnoverClient = null;
            if (itemSourceType == "SmartStore")
            {
                bool local = mSettings.getSetting("SmartStoreIsLocallyInstalled", "0") == "1";
                turnoverClient = new SmartStoreTurnoverClient(serverIP, userName, password, mSettings.getSetting("ItemCompany", ""), mStoreID,
                    mSettings.getSetting("UserNameForRouter", ""), mSettings.getSetting("PasswordForRouter", ""), local);
            }
            else if (itemSourceType == "Dalvilia")
            {
                turnoverClient = new DalviliaTurnoverClient(userName, subUserName, password, AppResources.DalviliaAllShops, loginType);
            }
        }

        /// <summary>
        /// Async void: a failed fetch shows its message in place of the figures.
        /// </summary>
        async void getSalesForSevenDays()
        {
            TotalSale.Text = "";
            NumberOfCustomers.Text = "";
            MeanBasket.Text = "";
            ErrorLabel.IsVisible = false;
            try
            {
                List<Turnover> turnoverList = await turnoverClient.GetTurnover(mStoreID, DateTime.Now.Date.AddDays(-6), DateTime.Now);
                int numberOfCustomers = 0;
                double totalAmount = 0;
                foreach (Turnover turnover in turnoverList)
                {
                    numberOfCustomers += turnover.numberOfTransactions;
                    totalAmount += turnover.amount;
                }
                double meanBasket = numberOfCustomers > 0 ? totalAmount / numberOfCustomers : 0;

                TotalSale.Text = setPriceText(totalAmount.ToString("0.00"));
                NumberOfCustomers.Text = numberOfCustomers.ToString("0");
                MeanBasket.Text = setPriceText(meanBasket.ToString("0.00"));
            }
            catch (Exception ex)
            {
                ErrorLabel.Text = ex.Message;
                ErrorLabel.IsVisible = true;
            }
        }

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
                price = price + " " + currency;
            return price;
        }
    }
}
