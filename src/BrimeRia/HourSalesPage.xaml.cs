/*
 * Shows one day's hourly sales, either as a list or as a bar chart, chosen once in the constructor
 * from the "showSalesAsTables" setting. Each time the page appears, setParameters reads the
 * connection settings and builds a SmartStore or Dalvilia turnover client, and the hourly rows for
 * mStoreID and date are fetched into turnovers. A non-empty result goes to LoadTable or
 * LoadCharts. Both shift each hour by the shop time zone's UTC offset and toggle ChartScroll,
 * SalesGraph and SalesTable so that only one view is visible. Any exception raised while fetching
 * or building a view is shown in an alert.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microcharts;
using SkiaSharp;
using BrimeRia.Resources.Strings;
using Utilities;
using CheckPoint;

namespace BrimeRia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HourSalesPage : ContentPage
    {
        /// <summary>
        /// SalesTable's ItemsSource; it returns the same collection instance that LoadTable clears
        /// and fills.
        /// </summary>
        public ObservableCollection<ListTurnover> TurnoverList { get { return turnoverList; } }

        SettingService mSettings = new SettingService();
        TurnoverClient turnoverClient;
        List<Turnover> turnovers = new List<Turnover>();
        /// <summary>
        /// The day to report on, used for both the page title and the fetch request; it defaults to
        /// the moment the page was constructed.
        /// </summary>
        public DateTime date = DateTime.Now;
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
        private bool mShowTables = true;

        ObservableCollection<ListTurnover> turnoverList = new ObservableCollection<ListTurnover>();

        public HourSalesPage()
        {
            InitializeComponent();

            // Only the exact string "1" selects the table; any other stored value, including the
            // default "0", selects the chart.
            if (mSettings.getSetting("showSalesAsTables", "0") == "1")
            {
                mShowTables = true;
            }
            else
            {
                mShowTables = false;
            }

        }

        /// <summary>
        /// setParameters must run before the fetch, because it builds turnoverClient from the
        /// current settings; an ItemSourceType other than SmartStore or Dalvilia leaves the client
        /// unset, and the resulting exception is shown in the alert.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            setParameters();


            try
            {
                turnovers = await turnoverClient.GetHourlySales(mStoreID, date);
                // When no rows come back, neither view is toggled or filled, so the page keeps
                // whatever it showed before.
                if (turnovers.Count > 0)
                {
                    if (mShowTables)
                    {
                        LoadTable();
                    }
                    else
                    {
                        LoadCharts();
                    }
                }

            }
            catch (Exception ex)
            {
                await DisplayAlert(AppResources.AnErrorOccured, ex.Message, AppResources.OK);
                Console.WriteLine(ex.Message);
            }
        }

        void LoadTable()
        {
            //Get timezone for shop
            TimeZoneInfo shopTimeZone = TimeZoneInfo.Local;
            try
            {
                // FindSystemTimeZoneById throws when the ID can't be resolved, and the empty catch
                // then keeps TimeZoneInfo.Local.
                shopTimeZone = TimeZoneInfo.FindSystemTimeZoneById(mSettings.getSetting("ShopTimeZone", TimeZoneInfo.Local.StandardName));
            }
            catch (Exception)
            {
            }


            ChartScroll.IsVisible = false;
            SalesGraph.IsVisible = false;
            SalesTable.IsVisible = true;
            // Cleared first, so a page that appears again lists each hour once.
            turnoverList.Clear();
            foreach (var row in turnovers)
            {
                // Hours with neither sales nor transactions are left out of the table, whereas the
                // chart keeps zero hours that fall between sales.
                if (row.amount > 0 || row.numberOfTransactions > 0)
                {
                    ListTurnover l = new ListTurnover();

                    // Under a culture that uses '.' as its decimal separator, 12.5 becomes "12.50"
                    // and then "€12.50" for EUR, while 12 becomes "12.00" and then "€12".
                    l.Amount = setPriceText(row.amount.ToString("0.00"));
                    l.Customers = row.numberOfTransactions.ToString();
                    l.Mean = setPriceText(row.mean.ToString("0.00"));
                    // The offset is taken at each row's own time, so a daylight-saving change
                    // within the day applies per hour. For example, 09:00 with an offset of +02:00
                    // gives "11.00". row.date is overwritten with the shifted time.
                    TimeSpan offset = shopTimeZone.GetUtcOffset(row.date);
                    row.date = row.date + offset;
                    l.Date = row.date.ToString("HH.mm");

                    // Rows are appended to the list already bound, emptied above.
                    turnoverList.Add(l);
                }
            }
            SalesTable.ItemsSource = TurnoverList;
        }
        /// <summary>
        /// The EUR, GBP and USD codes put a symbol in front of the amount; any other code,
        /// including the empty default, is appended after a space. The Replace removes every ".00"
        /// in the text, so whole amounts lose their decimals.
        /// </summary>
        private string setPriceText(string itemPrice)
        {
            //Currency
            string currency = mSettings.getSetting("Currency", "");

            string priceText = "";

            if (currency == "EUR")
            {

                priceText = "€" + itemPrice.Replace(".00", "");

            }
            else if (currency == "GBP")
            {
                priceText = "£" + itemPrice.Replace(".00", "");
            }
            else if (currency == "USD")
            {
                priceText = "$" + itemPrice.Replace(".00", "");

            }
            else
            {
                priceText = itemPrice.Replace(".00", "") + " " + currency;
            }

            return priceText;
        }

        void setParameters()
        {
            // The title shows the report date as day.month.year.
            Title = AppResources.HourlySalesTitle+ " " + date.ToString("dd.MM.yyyy");

            mItemSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");
            mServerIP = mSettings.getSetting("ItemServerAddress", "");
            mSubUserName = mSettings.getSetting("SubUserName", "");
            mStoreID = mSettings.getSetting("ItemStoreNumber", "");
            mUserName = mSettings.getSetting("ItemUserName", "");
            mPassword = mSettings.getSetting("ItemPassword", "");
            mLoginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");

            // When ItemSourceType is unset it counts as SmartStore. Only SmartStore uses the
            // server address, store number, company, router credentials and local-install flag;
            // Dalvilia uses the sub user and login type instead.
            if (mItemSourceType == "SmartStore")
            {
                mCompany = mSettings.getSetting("ItemCompany", "");
                mRouterUser = mSettings.getSetting("UserNameForRouter", "");
                mRouterPassword = mSettings.getSetting("PasswordForRouter", "");

                bool locallyInstalled = false;
                if (mSettings.getSetting("SmartStoreIsLocallyInstalled", "0") == "1")
                {
                    locallyInstalled = true;
                }

                // The flag is true only when the stored value is exactly "1".
                turnoverClient = new SmartStoreTurnoverClient(mServerIP, mUserName, mPassword, mCompany, mStoreID, mRouterUser, mRouterPassword, locallyInstalled);
            }
            else if (mItemSourceType == "Dalvilia")
            {
                turnoverClient = new DalviliaTurnoverClient(mUserName, mSubUserName, mPassword, AppResources.DalviliaAllShops, mLoginType);
            }
        }

        void LoadCharts()
        {
            ChartScroll.IsVisible = true;
            SalesGraph.IsVisible = true;
            SalesTable.IsVisible = false;
            var entries = new List<ChartEntry>();
            bool firstPosEntry = false; //Sets to true after encountering first none-zero entry

            // The hours are labelled in the shop's time, as in the table.
            TimeZoneInfo shopTimeZone = TimeZoneInfo.Local;
            try
            {
                shopTimeZone = TimeZoneInfo.FindSystemTimeZoneById(mSettings.getSetting("ShopTimeZone", TimeZoneInfo.Local.StandardName));
            }
            catch (Exception)
            {
            }

            foreach (Turnover row in turnovers)
            {

                //Don't add 0 enteries until there has been a sale
                if (row.amount == 0)
                {
                    if (firstPosEntry)
                    {
                        ChartEntry en = new ChartEntry(((float)row.amount))
                        {
                            // The same shop-zone shift as in the table, but computed for the label
                            // only, so row.date is left unchanged here.
                            Label = (row.date + shopTimeZone.GetUtcOffset(row.date)).ToString("HH.mm"),
                            ValueLabel = row.amount.ToString("0") + "(" + row.numberOfTransactions.ToString() + ")",
                            Color = SKColor.Parse("#F231CA"),
                            TextColor = SKColor.Parse("#000000")
                        };
                        entries.Add(en);
                    }
                }
                else
                {
                    // After the first non-zero hour, every following zero hour is added to the
                    // chart.
                    firstPosEntry = true;

                    ChartEntry en = new ChartEntry(((float)row.amount))
                    {
                        Label = (row.date + shopTimeZone.GetUtcOffset(row.date)).ToString("HH.mm"),
                        ValueLabel = row.amount.ToString("0") + "(" + row.numberOfTransactions.ToString() + ")",
                        Color = SKColor.Parse("#F231CA"),
                        TextColor = SKColor.Parse("#000000")
                    };
                    entries.Add(en);
                }
            }

            //Remove 0 enteries at the end
            bool done = false;
            // Walks back from the last entry, removing zero-valued entries until it reaches a
            // non-zero one. For example, values [5,0,3,0,0] become [5,0,3]. Leading zeros never
            // get here, so trailing hours without sales are trimmed.
            int r = entries.Count - 1;
            while (!done && r >= 0)
            {
                if (entries[r].Value == 0)
                {
                    entries.RemoveAt(r--);
                }
                else
                {
                    done = true;
                }
            }

            // BarAreaAlpha 0 hides the shaded area behind the bars, and horizontal orientation
            // keeps the hour labels and value labels level.
            var chart1 = new BarChart
            {
                Entries = entries,
                LabelTextSize = 20,
                BarAreaAlpha = 0,
                LabelColor = SKColor.Parse("#000000"),
                LabelOrientation = Orientation.Horizontal,
                ValueLabelOrientation = Orientation.Horizontal,
                BackgroundColor = SKColor.Parse("#FFFFFF")
            };

            // Assigning a new chart replaces any chart drawn on an earlier appearance of the page.
            SalesGraph.Chart = chart1;
        }
    }
}
