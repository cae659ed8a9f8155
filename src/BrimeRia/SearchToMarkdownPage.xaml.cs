/*
 * Searches items from the backend chosen in settings, lists them, and hands the tapped one back to
 * the calling MarkdownPage. loadParameters reads the settings and builds mItemClient: a
 * CSRestClient for "SmartStore" or a DalviliaRestClient for "Dalvilia". A search starts from the
 * button or from a 4-second timer that restarts on every text change. Both paths disable the
 * controls and call handleSearchResults, whose finally block turns them back on. items and
 * searchResults are filled in the same order, so a tapped row index also picks out the raw result.
 * mCaller must be set before a search or tap, because both use it without a check.
 */
using CheckPoint;
using BrimeRia.Resources.Strings;
using System.Collections.ObjectModel;

namespace BrimeRia;

public partial class SearchToMarkdownPage : ContentPage
{
    SettingService mSettings = new SettingService();
    /// <summary>
    /// Raw results of the last non-empty search, index-aligned with items; ItemList_ItemTapped
    /// relies on that alignment to pick the result for a tapped row.
    /// </summary>
    List<CheckPointItem> searchResults = new List<CheckPointItem>();
    private BOSearchClient mItemClient;
    private string mServerIP;
    private string mStoreID;
    private string mUserName;
    private string mPassword;
    private string mCompany;
    private string mItemSourceType;
    private bool mShowImages = true;
    protected System.Timers.Timer mTypingTimer;
    protected System.Timers.Timer mAutoFocusTimer;
    /// <summary>
    /// Page that receives the chosen item through setItem, and whose mItem is cleared when a new
    /// button search starts.
    /// </summary>
    public MarkdownPage mCaller;

    private ObservableCollection<Utilities.ListProduct> items = new ObservableCollection<Utilities.ListProduct>();
    public ObservableCollection<Utilities.ListProduct> Items { get { return items; } }

    public SearchToMarkdownPage()
	{
        InitializeComponent();
        // Runs again in OnAppearing, so the client and labels are rebuilt from current settings
        // each time the page is shown.
        loadParameters();

        // Images stay on only when the setting is exactly "1", its default; any other stored value
        // turns them off.
        if (mSettings.getSetting("ShowProductImages", "1") != "1")
        {
            mShowImages = false;
        }

        mTypingTimer = new System.Timers.Timer();

        //Not just typing, but also pasting in text and other string changing events
        mTypingTimer.Interval = 4000;
        // Elapsed fires on a worker thread, which is why the handler marshals to the main thread
        // before touching controls.
        mTypingTimer.Elapsed += MTypingTimer_Elapsed;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        //On Appearing
        SearchField.Focus();
        loadParameters();
    }

    private void MTypingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // A System.Timers.Timer repeats by default, so it is stopped here to make each pause
            // trigger a single search.
            mTypingTimer.Stop();
            //Get rid of the keyboard
            SearchField.Unfocus();
            SearchButton.Text = AppResources.Searching;
            SearchButton.IsEnabled = false;
            SearchField.IsEnabled = false;

            // No try here: handleSearchResults catches its own exceptions and shows them in
            // EmptyLabel.
            await handleSearchResults(SearchField.Text);
        });
    }


    private async void SearchButton_Pressed(object sender, EventArgs e)
    {
        // Stopping the timer keeps a pending typing delay from starting a second search right
        // after this one.
        mTypingTimer.Stop();

        Items.Clear();
        mCaller.mItem = null;

        //Get rid of the keyboard
        SearchField.Unfocus();
        SearchButton.Text = AppResources.Searching;
        SearchButton.IsEnabled = false;
        SearchField.IsEnabled = false;

        try
        {
            await handleSearchResults(SearchField.Text);
        }
        catch (Exception ee) { await DisplayAlert(AppResources.AnErrorOccured, ee.Message, AppResources.OK); }
    }

    /// <summary>
    /// Returns "" for a null price and passes VariablePrice through unchanged. Otherwise it strips
    /// ".00" and ",00" and adds the currency: "12.00" with EUR gives "€12", with "SEK" gives "12
    /// SEK", and with an empty currency gives "12 ".
    /// </summary>
    private string setPriceText(string itemPrice)
    {
        if (itemPrice != null)
        {
            if (itemPrice != AppResources.VariablePrice)
            {
                string lCurrency = mSettings.getSetting("Currency", "");
                string lPriceText = itemPrice.Replace(".00", "").Replace(",00", "");
                if (lCurrency == "EUR")
                {
                    lPriceText = "€" + lPriceText;
                }
                else if (lCurrency == "GBP")
                {
                    lPriceText = "£" + lPriceText;
                }
                else if (lCurrency == "USD")
                {
                    lPriceText = "$" + lPriceText;
                }
                else
                {
                    lPriceText = lPriceText + " " + lCurrency;
                }
                return lPriceText;
            }
            else
            {
                return AppResources.VariablePrice;
            }
        }
        return "";
    }

    async private void ItemList_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        var lListProduct = items[e.ItemIndex];
        var lProduct = searchResults[e.ItemIndex];
        // Tapping toggles selection. A newly selected row sends its raw result to the caller and
        // closes the page, and a deselected row clears the caller's item.
        items[e.ItemIndex].IsSelected = !items[e.ItemIndex].IsSelected;

        if (items[e.ItemIndex].IsSelected)
        {
            mCaller.setItem(lProduct);
            await Navigation.PopAsync(true);
        }
        else
        {
            mCaller.setItem(null);
        }
    }

    private void SearchField_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (mTypingTimer != null)
        {
            // Restarting on every change means the search runs 4 seconds after the last edit, not
            // after the first.
            mTypingTimer.Stop();
        }

        //Not just typing, but also pasting in text and other string changing events
        mTypingTimer.Start();
    }
    private async Task handleSearchResults(string queryString)
    {
        try
        {
            //Enough different letters to warrant a search?
            if (queryString != null && queryString.Length > 1)
            {
                // Null or one-character queries skip everything in this block and leave the list
                // as it was, but the finally block still re-enables the controls.
                items.Clear();
                CheckPointSearchResults lSearchResults = await searchForItems(queryString);
                // When items is null, an errorMessage is shown if present. If both are null,
                // nothing visible changes and the title keeps its old count.
                if (lSearchResults.items != null)
                {
                    if (lSearchResults.items.Count == 0)
                    {
                        EmptyLabel.IsVisible = true;
                        ItemList.IsVisible = false;
                    }
                    else
                    {
                        EmptyLabel.IsVisible = false;
                        ItemList.IsVisible = true;
                        //Update the view
                        //First save results for possible use
                        searchResults = lSearchResults.items;
                        //Update the grid
                        foreach (var item in lSearchResults.items)
                        {
                            var lProduct = new Utilities.ListProduct();
                            lProduct.ProductName = item.item.ArticleName;
                            if (item.item.ArticleName2 != null && item.item.ArticleName2 != "")
                            {
                                lProduct.Text2 = item.item.ArticleName2;
                            }
                            // Ids shorter than 14 characters are appended to the second line:
                            // ArticleName2 "Blue" and responsId "12345" give "Blue - 12345".
                            // Longer ids are left out.
                            if (item.item.responsId.Length < 14)
                            {
                                if (lProduct.Text2 == null || lProduct.Text2 == "")
                                {
                                    lProduct.Text2 = item.item.responsId;
                                }
                                else
                                {
                                    lProduct.Text2 = lProduct.Text2 + " - " + item.item.responsId;
                                }
                            }
                            // Only an exactly empty Text2 falls back to the category name. That
                            // happens when ArticleName2 is missing and responsId is the empty
                            // string.
                            if (lProduct.Text2 == "")
                            {
                                lProduct.Text2 = item.item.ArticleHierarchyName;
                            }
                            lProduct.Barcode = item.item.Barcode;
                            lProduct.ProductID = item.item.ArticleId;
                            // A null price stays null through ?. and setPriceText turns it into
                            // "".
                            lProduct.Price = setPriceText(item.item.Price?.Replace(",00", ""));
                            lProduct.CategoryID = item.item.ArticleHierarchyId;
                            lProduct.CategoryName = item.item.ArticleHierarchyName;

                            try
                            {
                                // The placeholder image is used when the URL is empty or the
                                // ShowProductImages setting is off.
                                if (item.item.ImageURL != null && item.item.ImageURL != "" && mShowImages == true)
                                {
                                    lProduct.ImageURL = item.item.ImageURL;
                                }
                                else
                                {
                                    lProduct.ImageURL = "noimage.png";
                                }
                            }
                            //In case the system does not allow for images to be null
                            catch (Exception)
                            {
                                lProduct.ImageURL = "noimage.png";
                            }
                            items.Add(lProduct);
                        }
                        ItemList.ItemsSource = Items;
                    }
                    // The hit count comes from Items, so zero results show a count of 0, and three
                    // results show the title, " (3", SearchHits and ")".
                    this.Title = AppResources.ItemSearchTitle + " (" + Items.Count.ToString() + AppResources.SearchHits + ")";
                }
                else if (lSearchResults.errorMessage != null)
                {
                    EmptyLabel.IsVisible = true;
                    ItemList.IsVisible = false;
                    // The backend error text replaces the empty-list message.
                    EmptyLabel.Text = lSearchResults.errorMessage.ERROR;
                }
            }
        }
        catch (Exception ef)
        {
            EmptyLabel.IsVisible = true;
            ItemList.IsVisible = false;
            // Exceptions from the client, including network failures, end up here as the
            // empty-list message.
            EmptyLabel.Text = ef.Message;
        }

        finally
        {
            // Runs on every path, including short queries and errors, restoring the controls that
            // both search triggers disabled.
            SearchButton.Text = AppResources.Search;
            SearchButton.IsEnabled = true;
            SearchButton.BackgroundColor = Color.FromRgb(242, 49, 202);
            SearchButton.TextColor = Colors.White;
            SearchField.IsEnabled = true;
        }
    }
    async Task<CheckPointSearchResults> searchForItems(string argQueryString)
    {
        //Return the search results
        return await mItemClient.SearchForArticles(argQueryString, 0, 200);
    }

    /// <summary>
    /// Resets the title and labels, then rebuilds mItemClient from the stored item-source settings.
    /// Server, store, user and password are shared by both source types.
    /// </summary>
    private void loadParameters()
    {
        this.Title = AppResources.ItemSearchTitle;
        SearchButton.Text = AppResources.Search;
        SearchLabel.Text = AppResources.SearchForItems;

        //Item search
        mItemSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");
        mServerIP = mSettings.getSetting("ItemServerAddress", "");
        mStoreID = mSettings.getSetting("ItemStoreNumber", "");
        mUserName = mSettings.getSetting("ItemUserName", "");
        mPassword = mSettings.getSetting("ItemPassword", "");
        if (mItemSourceType == "SmartStore")
        {
            mCompany = mSettings.getSetting("ItemCompany", "");
            string lUserNameRT = mSettings.getSetting("UserNameForRouter", "");
            string lPasswordRT = mSettings.getSetting("PasswordForRouter", "");
            bool lLocalInstall = false;
            // Only a stored "1" marks the install as local; a missing setting counts as "0".
            if (mSettings.getSetting("SmartStoreIsLocallyInstalled", "0") == "1")
            {
                lLocalInstall = true;
            }
            mItemClient = new CSRestClient(mServerIP, mUserName, mPassword, mStoreID, mCompany, lUserNameRT, lPasswordRT, lLocalInstall);
        }
        else if (mItemSourceType == "Dalvilia")
        {
            string lStockLocation = mSettings.getSetting("ItemStockLocation", "");
            // Login type defaults to "Masteruser". The sub-user name and stock location are read
            // only for this source type.
            string lLoginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");
            string lSubUserName = mSettings.getSetting("SubUserName", "");
            mItemClient = new DalviliaRestClient(lLoginType, mUserName, lSubUserName, mPassword, lStockLocation,
                mStoreID, AppResources.DalviliaAllShops);
        }
    }
}
