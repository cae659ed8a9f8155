/*
 * A MAUI page that searches items through a backend client chosen from settings and lets the user
 * toggle results into the calling RequestTransferPage's itemsToAdd list. loadParameters builds the
 * client on construction and again each time the page appears. A search starts either from the
 * button or four seconds after the last keystroke, and both routes end in handleSearchResults,
 * which fills the Items collection shown by ItemList. A tap uses its row index in both items and
 * searchResults, so the two lists must stay in step. mCaller must be set before the user searches
 * with the button or taps a row, because both paths dereference it.
 */
using BrimeRia.Resources.Strings;
using BrimeRia;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System;
using Utilities;
using CheckPoint;

namespace BrimeRia;

public partial class SearchToTransferPage : ContentPage
{
	private BOSearchClient mItemClient;
	private SettingService mSettings = new SettingService();
	/// <summary>
	/// Raw backend results, index-aligned with items; they are replaced only when a search returns
	/// at least one item.
	/// </summary>
	private List<CheckPointItem> searchResults = new List<CheckPointItem>();
	private string mServerIP;
	private string mStoreID;
	private string mUserName;
	private string mPassword;
	private string mCompany;
	/// <summary>
	/// Set once in the constructor; any ShowProductImages value other than "1" makes every row use
	/// the placeholder image.
	/// </summary>
	private bool mShowImages = true;
	private string mItemSourceType;
	private ObservableCollection<ListProduct> items = new ObservableCollection<ListProduct>();
	public ObservableCollection<ListProduct> Items { get => items; }
	protected System.Timers.Timer mTypingTimer;
	protected System.Timers.Timer mAutoFocusTimer;
	public RequestTransferPage mCaller;

	//==============================================
	// Public methods
	//==============================================
	public SearchToTransferPage()
	{
		InitializeComponent();
		loadParameters();
		if (mSettings.getSetting("ShowProductImages", "1") != "1")
		{
			mShowImages = false;
		}

		//---------------------------------------------
		// Setup the typing timer
		//---------------------------------------------
		mTypingTimer = new System.Timers.Timer();
		// Debounce delay: each TextChanged restarts the timer, so a search fires 4 seconds after
		// the last keystroke, and the Elapsed handler stops the timer so it does not repeat.
		mTypingTimer.Interval = 4000;
		mTypingTimer.Elapsed += MTypingTimer_Elapsed;
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
		loadParameters();
	}

	//==============================================
	// Events methods
	//==============================================
	//---------------------------------------------
	// MTypingTimer_Elapsed
	//---------------------------------------------
	private void MTypingTimer_Elapsed(Object sender, System.Timers.ElapsedEventArgs e)
	{
		// Elapsed is raised off the UI thread, so all control updates are marshalled to the main
		// thread. Unlike the button path, this path does not clear mCaller.itemsToAdd, so earlier
		// selections stay in the caller.
		MainThread.BeginInvokeOnMainThread(async () =>
		{
			mTypingTimer.Stop();
			SearchField.Unfocus();
			SearchButton.Text = BrimeRia.Resources.Strings.AppResources.Searching;
			SearchButton.IsEnabled = false;
			SearchField.IsEnabled = false;
			await handleSearchResults(SearchField.Text);
		});
	}

	//---------------------------------------------
	// setPriceText
	//---------------------------------------------
	private string setPriceText(string itemPrice)
	{
		// Null gives an empty string and the variable-price text passes through unchanged.
		// Otherwise ".00" and ",00" are stripped and the currency is added: "12.00" with EUR gives
		// "€12", "12.50" with USD gives "$12.50", and "12.00" with SEK gives "12 SEK".
		if (itemPrice != null)
		{
			if (itemPrice != AppResources.VariablePrice)
			{
				string theCurrencyString = mSettings.getSetting("Currency", "");
				string thePrice = itemPrice.Replace(".00", "").Replace(",00", "");
				if (theCurrencyString == "EUR")
				{
					thePrice = "€" + thePrice;
				}
				else if (theCurrencyString == "GBP")
				{
					thePrice = "£" + thePrice;
				}
				else if (theCurrencyString == "USD")
				{
					thePrice = "$" + thePrice;
				}
				else
				{
					thePrice = thePrice + " " + theCurrencyString;
				}
				return thePrice;
			}
			else
			{
				return AppResources.VariablePrice;
			}
		}
		else
		{
			return "";
		}
	}

	private async void SearchButton_Pressed(System.Object sender, System.EventArgs e)
	{
		// The search is started by hand, so a pending typed search is cancelled to avoid running
		// it twice.
		mTypingTimer.Stop();
		Items.Clear();
		// Pressing Search discards every row already chosen for the caller, not just the visible
		// list.
		mCaller.itemsToAdd.Clear();
		SearchField.Unfocus();
		SearchButton.Text = BrimeRia.Resources.Strings.AppResources.Searching;
		SearchButton.IsEnabled = false;
		SearchField.IsEnabled = false;
		await handleSearchResults(SearchField.Text);
	}

	private async void ItemList_ItemTapped(System.Object sender, Microsoft.Maui.Controls.ItemTappedEventArgs e)
	{
		// e.ItemIndex selects both the raw result here and the display row below.
		var product = searchResults[e.ItemIndex];
		//---------------------------------------------
		// Check if the product is marked as expired
		//---------------------------------------------
		if (mCaller.mCountMode == CountMode.Ordering && product.item.orderingstatus == "2")
		{
			await DisplayAlert(AppResources.ExpiredProductTitle, AppResources.ExpiredProductMessageText, AppResources.OK);
			return;
		}
		items[e.ItemIndex].IsSelected = !items[e.ItemIndex].IsSelected;
		if (items[e.ItemIndex].IsSelected)
		{
			//---------------------------------------------
			// Update the stock values
			//---------------------------------------------
			if (mItemSourceType == "Dalvilia")
			{
				if (product.item.VariantId != null && product.item.VariantId != "")
				{
					DalviliaCurrentStock stockInfo = await mItemClient.GetVariantStock(product.item.VariantId);
					product.item.minStock = stockInfo.minStock;
					product.item.AvailableStock = stockInfo.currentStock;
				}
				else
				{
					DalviliaCurrentStock stockInfo = await mItemClient.GetStockValue(product.item.ArticleId);
					product.item.minStock = stockInfo.minStock;
					product.item.AvailableStock = stockInfo.currentStock;
				}
			}
			mCaller.itemsToAdd.Add(product);
		}
		else
		{
			// Deselecting removes the same CheckPointItem instance that was added on selection.
			mCaller.itemsToAdd.Remove(product);
		}
		Title = AppResources.ItemSearchTitle + " (" + Items.Count.ToString() + AppResources.SearchHits + ") - "  + mCaller.itemsToAdd.Count.ToString() + AppResources.SearchToCountRowsSelected;
	}

	//---------------------------------------------
	// Register the Text field changes
	//---------------------------------------------
	private void SearchField_TextChanged(object sender, TextChangedEventArgs e)
	{
		if (mTypingTimer != null)
		{
			mTypingTimer.Stop();
		}
		// Start after Stop restarts the full 4-second interval.
		mTypingTimer.Start();
	}

	//---------------------------------------------
	// handleSearchResults
	//---------------------------------------------
	private async Task handleSearchResults(string queryString)
	{
		try
		{
			if (queryString != null)
			{
				// Null or one-character queries make no request, and only the finally block runs.
				if (queryString.Length > 1)
				{
					items.Clear();
					CheckPointSearchResults theResults = await searchForItems(queryString);
					// A null items list means the request failed. In that case the error text is
					// shown if one is present, and the title is left as it was.
					if (theResults.items != null)
					{
						if (theResults.items.Count == 0)
						{
							EmptyLabel.IsVisible = true;
							ItemList.IsVisible = false;
						}
						else
						{
							EmptyLabel.IsVisible = false;
							ItemList.IsVisible = true;
							// Empty results leave the previous searchResults in place while items
							// is empty, so the two lists still line up for taps.
							searchResults = theResults.items;
							foreach (var product in theResults.items)
							{
								var newItem = new ListProduct();
								newItem.ProductName = product.item.ArticleName;
								newItem.Text2 = product.item.ArticleName2;
								newItem.Barcode = product.item.Barcode;
								newItem.ProductID = product.item.ArticleId;
								// A trailing ",00" is stripped here and setPriceText strips it
								// again. A null price becomes an empty string.
								newItem.Price = setPriceText(product.item.Price?.Replace(",00", ""));
								newItem.CategoryID = product.item.ArticleHierarchyId;
								newItem.CategoryName = product.item.ArticleHierarchyName;
								// The placeholder is used when the URL is empty or images are
								// turned off.
								if (product.item.ImageURL != null && product.item.ImageURL != "" && mShowImages == true)
								{
									newItem.ImageURL = product.item.ImageURL;
								}
								else
								{
									newItem.ImageURL = "noimage.png";
								}
								items.Add(newItem);
							}
							ItemList.ItemsSource = Items;
						}
						Title = AppResources.ItemSearchTitle + " (" + Items.Count.ToString() + AppResources.SearchHits + ")";
					}
					else
					{
						if (theResults.errorMessage != null)
						{
							EmptyLabel.IsVisible = true;
							ItemList.IsVisible = false;
							EmptyLabel.Text = theResults.errorMessage.ERROR;
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			// Any failure, including a missing client, is shown to the user as the exception
			// message in place of the list.
			EmptyLabel.IsVisible = true;
			ItemList.IsVisible = false;
			EmptyLabel.Text = ex.Message;
		}
		finally
		{
			// This runs on every path, so the button and field are always re-enabled after a
			// search attempt.
			SearchButton.Text = AppResources.Search;
			SearchButton.IsEnabled = true;
			SearchField.IsEnabled = true;
		}
	}

	//==============================================
	// Private methods
	//==============================================
	//---------------------------------------------
	// searchForItems
	//---------------------------------------------
	private async Task<CheckPointSearchResults> searchForItems(string queryString)
	{
		// Passes 0 and 200 to the client alongside the query string.
		return await mItemClient.SearchForArticles(queryString, 0, 200);
	}

	//---------------------------------------------
	// loadParameters
	//---------------------------------------------
	private void loadParameters()
	{
		//---------------------------------------------
		// The swapped Texts
		//---------------------------------------------
		Title = AppResources.ItemSearchTitle;
		SearchButton.Text = AppResources.Search;
		SearchLabel.Text = AppResources.SearchForItems;

		//---------------------------------------------
		// The server connection parameters
		//---------------------------------------------
		mItemSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");
		// These four values are read for both client types.
		mServerIP = mSettings.getSetting("ItemServerAddress", "");
		mStoreID = mSettings.getSetting("ItemStoreNumber", "");
		mUserName = mSettings.getSetting("ItemUserName", "");
		mPassword = mSettings.getSetting("ItemPassword", "");
		// Source types other than SmartStore and Dalvilia create no client here.
		if (mItemSourceType == "SmartStore")
		{
			//---------------------------------------------
			// SmartStore
			//---------------------------------------------
			mCompany = mSettings.getSetting("ItemCompany", "");
			string theRouterUserName = mSettings.getSetting("UserNameForRouter", "");
			string theRouterPassword = mSettings.getSetting("PasswordForRouter", "");
			bool boIsLocallyInstalled = false;
			// Only the value "1" marks SmartStore as locally installed.
			if (mSettings.getSetting("SmartStoreIsLocallyInstalled", "0") == "1")
			{
				boIsLocallyInstalled = true;
			}
			mItemClient = new CSRestClient(mServerIP, mUserName, mPassword, mStoreID, mCompany, theRouterUserName, theRouterPassword, boIsLocallyInstalled);
		}
		else if (mItemSourceType == "Dalvilia")
		{
			//---------------------------------------------
			// Dalvilia
			//---------------------------------------------
			string theStockLocation = mSettings.getSetting("ItemStockLocation", "");
			string theLoginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");
			string theSubuserName = mSettings.getSetting("SubUserName", "");
			// The localized "all shops" text is handed to the Dalvilia client as its last
			// constructor argument.
			mItemClient = new DalviliaRestClient(theLoginType, mUserName, theSubuserName, mPassword, theStockLocation, mStoreID, AppResources.DalviliaAllShops);
		}
	}
}
