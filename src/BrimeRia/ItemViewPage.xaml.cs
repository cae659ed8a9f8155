/*
 * Shows the details of one scanned item on a page. The constructor reads stored settings and picks
 * a back-office client by the ItemSourceType setting. OnAppearing looks up the barcode through
 * that client, lets the user choose when several items match, then fills the labels in
 * displayItemData. The found item is kept in mItem, so coming back from a pushed sub-page redraws
 * it without a new lookup. While the page is visible it listens for scan messages and, on a
 * different barcode, hands that barcode to mParent and closes itself. Toolbar buttons are found by
 * their Text and removed or enabled after the lookup, and the print handler builds one label from
 * mItem and sends it to the configured printer.
 */
using CheckPoint;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Devices;
using System.Collections.Generic;
using System.Linq;
using BrimeRia.Resources.Strings;
using Utilities;
using LorvoTixMaui.Utilities;

namespace BrimeRia;

[global::Microsoft.Maui.Controls.Xaml.XamlCompilation(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
public partial class ItemViewPage : ContentPage
{
	/// <summary>
	/// Scanned code searched in OnAppearing. It is also used to fetch extra info and appears in the
	/// not-found alerts.
	/// </summary>
	public string Barcode;
	/// <summary>
	/// When not null, the main price is computed from this code by calculatePriceFromPriceCode, and
	/// the item's stored price moves to DiscountPrice. It must have at least 13 characters.
	/// </summary>
	public string PriceCode;
	/// <summary>
	/// Current item. It stays null until a lookup picks one, and it is reused on later appearances
	/// instead of searching again. Sub-pages receive this same reference.
	/// </summary>
	public CheckPointItem mItem;
	/// <summary>
	/// Created in the constructor only for the two ItemSourceType values it checks. Lookups, extra
	/// info and the stock queries all go through it.
	/// </summary>
	private BOSearchClient mItemClient;
	private string mServerIP;
	private string mStoreID;
	private string mUserName;
	private string mPassword;
	private string mCompany;
	/// <summary>
	/// Receives a newly scanned barcode, plus the flag that tells it to handle that barcode after
	/// this page pops.
	/// </summary>
	public ItemSearchPage mParent;
	private LicenseSettings mLicenseSettings;
	/// <summary>
	/// Only created for the Dalvilia source. It is used for the last count date while
	/// LastCountFrame is visible.
	/// </summary>
	private DalviliaStockEventClient mStockEventClient;
	private string mItemSourceType;
	private SettingService mSettings = new SettingService();
	/// <summary>
	/// Refilled on each appearance and copied into ExtraInfoPage. When it is empty, the extra info
	/// button is removed.
	/// </summary>
	private List<ExtraInfo> extraInfos = new List<ExtraInfo>();
	private bool mShowImages = true;
	/// <summary>
	/// Turned off only when the useZebraScanner setting is exactly "false". It gates both
	/// subscribing to and unsubscribing from scan messages.
	/// </summary>
	private bool mEnableZebraScanner = true;

	/// <summary>
	/// Reads the settings once. The chosen client and source type stay fixed for the life of the
	/// page.
	/// </summary>
	public ItemViewPage()
	{
		InitializeComponent();
		Title = AppResources.ItemDetails;

		if (mSettings.getSetting("useZebraScanner", "true") == "false") {
			mEnableZebraScanner = false;
		}

		mLicenseSettings = new LicenseSettings(null);
		mItemSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");

		mServerIP = mSettings.getSetting("ItemServerAddress", "");
		mStoreID = mSettings.getSetting("ItemStoreNumber", "");
		mUserName = mSettings.getSetting("ItemUserName", "");
		mPassword = mSettings.getSetting("ItemPassword", "");

		// Any value other than "1" hides images, including an empty setting.
		if (mSettings.getSetting("ShowProductImages", "1") != "1")
		{
			mShowImages = false;
		}

		if (mItemSourceType == "SmartStore")
		{
			// Toolbar items are matched by their Text value. The loop breaks right after Remove
			// because changing the collection while enumerating it would throw on the next step.
			foreach (var item in ToolbarItems)
			{
				if (item.Text == "StockEventsButton")
				{
					ToolbarItems.Remove(item);
					break;
				}
			}
			// This source gets no stock event client, so the last count row is hidden.
			// displayItemData checks this visibility before it calls mStockEventClient.
			LastCountFrame.IsVisible = false;
			mCompany = mSettings.getSetting("ItemCompany", "");
			string routerUserName = mSettings.getSetting("UserNameForRouter", "");
			string routerPassword = mSettings.getSetting("PasswordForRouter", "");

			bool cscoreIsInstalled = false;
			// Only the exact value "1" counts as locally installed.
			if (mSettings.getSetting("SmartStoreIsLocallyInstalled", "0") == "1")
			{
				cscoreIsInstalled = true;
			}
			mItemClient = new CSRestClient(mServerIP, mUserName, mPassword, mStoreID, mCompany, routerUserName, routerPassword, cscoreIsInstalled);
		}
		else if (mItemSourceType == "Dalvilia")
		{
			string stockLocation = mSettings.getSetting("ItemStockLocation", "");
			string dalviliaLoginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");
			string subuserName = mSettings.getSetting("SubUserName", "");
			// The Dalvilia client takes the login type and sub-user in addition to the shared
			// credentials. Brand and campaigns are hidden because this source does not use them.
			mItemClient = new DalviliaRestClient(dalviliaLoginType, mUserName, subuserName, mPassword, stockLocation, mStoreID, AppResources.DalviliaAllShops);
			BrandFrame.IsVisible = false;
			CampaignFrame.IsVisible = false;
			
			// Initialize stock event client for dalvilia
			mStockEventClient = new DalviliaStockEventClient();
		}
	}


	/// <summary>
	/// Formats a price string for display. Null gives an empty string, and the variable price text
	/// passes through unchanged. Otherwise ".00" and ",00" are removed and the Currency setting is
	/// added: "12,00" with EUR becomes "€12", "12,50" with SEK becomes "12,50 SEK", and an empty
	/// currency leaves a trailing space.
	/// </summary>
	private string setPriceText(string itemPrice)
	{
		if (itemPrice != null)
		{
			if (itemPrice != AppResources.VariablePrice)
			{
				string currency = mSettings.getSetting("Currency", "");
				string priceText = itemPrice.Replace(".00", "").Replace(",00", "");
				if (currency == "EUR")
				{
					priceText = "€" + priceText;
				}
				else if (currency == "GBP")
				{
					priceText = "£" + priceText;
				}
				else if (currency == "USD")
				{
					priceText = "$" + priceText;
				}
				else
				{
					priceText = priceText + " " + currency;
				}
				return priceText;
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

	/// <summary>
	/// Runs on every appearance, including returns from pushed pages, so scanning is re-enabled and
	/// the toolbar state rebuilt each time. Any exception from the lookup, the price code or the
	/// clients is shown in one alert.
	/// </summary>
	protected override async void OnAppearing()
	{
		base.OnAppearing();
		EnableZebraScanner();

		// Printing stays disabled until the lookup below has finished and a printer is known.
		foreach (var item in ToolbarItems)
		{
			if (item.Text == "PrintButton")
				item.IsEnabled = false;
		}
		try
		{
			// Back from a sub-page, the item already found (or chosen) is shown again without a
			// second lookup.
			var result = mItem != null ? new CheckPointSearchResults { items = new List<CheckPointItem> { mItem } } : await mItemClient.SearchForScannedItem(Barcode);
			// A null items list skips selection and leaves mItem as it was. When mItem is null,
			// the error or not-found alert follows.
			if (result.items != null)
			{
				if (result.items.Count == 0)
				{
					mItem = null;
				}
				else if (result.items.Count == 1)
				{
					mItem = result.items[0];
				}
				else
				{
					// Several matches: each one becomes a label in an action sheet, and the label
					// is mapped back to its item.
					string[] choices = new string[result.items.Count];
					Dictionary<string, CheckPointItem> items = new Dictionary<string, CheckPointItem>();
					int productCount = 0;
					foreach (var item in result.items)
					{
						// Item numbers longer than 8 characters are left out of the label. Shorter
						// ones are shown in brackets, for example "(1234) Name - Second name".
						if (item.item.ItemNumber.Count() > 8)
						{
							if (item.item.ArticleName2 != null && item.item.ArticleName2 != "")
							{
								choices[productCount] = item.item.ArticleName + " - " + item.item.ArticleName2;
							}
							else
							{
								choices[productCount] = item.item.ArticleName;
							}
						}
						else
						{
							string itemNo = item.item.ItemNumber;
							if (itemNo.Length > 8)
							{
								itemNo = itemNo.Substring(0, 8);
							}
							if (item.item.ArticleName2 != null && item.item.ArticleName2 != "")
							{
								choices[productCount] = "(" + itemNo + ") " + item.item.ArticleName + " - " + item.item.ArticleName2;
							}
							else
							{
								choices[productCount] = "(" + itemNo + ") " + item.item.ArticleName;
							}
						}
						// Items with identical labels share one key, so the later item replaces
						// the earlier one in the map.
						items[choices[productCount]] = item;
						productCount++;
					}
					string selectedValue = await DisplayActionSheet(AppResources.MoreThanOneProductWasFound, AppResources.Cancel, null, choices);
					// Cancel or dismissing the sheet leaves mItem null, which leads to the
					// not-found alert below.
					if (selectedValue != null && selectedValue != AppResources.Cancel)
					{
						mItem = items[selectedValue];
					}
				}
			}
			// An item that carries its own errorMessage is treated as not found. Then
			// result.errorMessage decides which alert is shown before the page pops.
			if (mItem != null && mItem.errorMessage == null)
			{
				await displayItemData();
			}
			else
			{
				if (result.errorMessage != null)
				{
					await DisplayAlert(AppResources.AnErrorOccured, result.errorMessage.ERROR + ": " + Barcode, AppResources.ScanAgain);
					await Navigation.PopAsync();
				}
				else
				{
					await DisplayAlert(AppResources.UnknownBarcode, AppResources.BarcodeNotFound + ": " + Barcode, AppResources.ScanAgain);
					await Navigation.PopAsync();
				}
			}

			// Extra info is fetched by the scanned barcode, not by the chosen item.
			extraInfos = await mItemClient.GetItemExtraInfo(Barcode);
			if (extraInfos.Count == 0)
			{
				foreach (var item in ToolbarItems)
				{
					if (item.Text == "ExtraInfoButton")
					{
						ToolbarItems.Remove(item);
						break;
					}
				}
			}

			string currentSelectedPrinter = mSettings.getSetting("SelectedPrinter", "");

			// With no printer chosen the print button is removed. Otherwise it is enabled again.
			if (currentSelectedPrinter == "")
			{
				foreach (var item in ToolbarItems)
				{
					if (item.Text == "PrintButton")
					{
						ToolbarItems.Remove(item);
						break;
					}
				}
			}
			else
			{
				foreach (var item in ToolbarItems)
				{
					if (item.Text == "PrintButton")
					{
						item.IsEnabled = true;
						break;
					}
				}
			}
		}
		catch (Exception ex)
		{
			await DisplayAlert(AppResources.AnErrorOccured, ex.Message, AppResources.OK);
		}
	}

	/// <summary>
	/// Stops the scanner and drops this page's scan subscription. It is called from OnDisappearing
	/// so a hidden page does not react to scans.
	/// </summary>
	private void DisableZebraScanner()
	{
		if (mEnableZebraScanner)
		{
			WeakReferenceMessenger.Default.Send(new DisableZebraMessage("Zebra disabled"));
			WeakReferenceMessenger.Default.Unregister<BarcodeScannedMessage>(this);
		}
	}

	private void EnableZebraScanner()
	{
		if (mEnableZebraScanner)
		{
			// Errors here are swallowed, for example the messenger refusing a second registration
			// while this page is still subscribed.
			try
			{
				WeakReferenceMessenger.Default.Send(new EnableZebraMessage("Zebra enabled"));
				WeakReferenceMessenger.Default.Register<BarcodeScannedMessage>(this, (r, m) =>
				{
					// A scan equal to the shown item's responsId is ignored. Any other barcode is
					// handed to mParent, which is flagged to process it, and this page pops.
					// Nothing happens before an item is loaded or when mParent is null.
					if (mItem != null && mItem.item.responsId != m.Value)
					{
						if (mParent != null)
						{
							mParent.mNewBarcodeScannedFromItemPage = true;
							mParent.mBarcode = m.Value;
							Navigation.PopAsync(true);
							// Unsubscribing at once keeps further scans from popping again while
							// the page is closing.
							WeakReferenceMessenger.Default.Unregister<BarcodeScannedMessage>(this);
						}
					}
				});
			}
			catch (Exception) { }
		}
	}

	protected override void OnDisappearing()
	{
		base.OnDisappearing();
		DisableZebraScanner();
	}

	/// <summary>
	/// Opens the stock event page with the item's ids, its stock and the configured stock location.
	/// The variant id is passed only when present.
	/// </summary>
	private async void StockEventsButton_Clicked(object sender, EventArgs e)
	{
		StockEventPage page = new StockEventPage();
		page.product_id = mItem.item.ArticleId;
		page.currentStock = mItem.item.AvailableStock;
		if (mItem.item.VariantId != null && mItem.item.VariantId != "")
        {
			page.product_variant_id = mItem.item.VariantId;
		}
		page.stockLocationId = mSettings.getSetting("ItemStockLocation", "");

		await Navigation.PushAsync(page);
	}

	/// <summary>
	/// Derives a price from PriceCode. The first two characters pick the rule, and characters 8 to
	/// 12 give a number that is scaled, in three cases also times the item's own price. Digits
	/// "01250" give 1250.00 with "22", 125.00 with "21" and 12.50 with "20". With "25", an item
	/// price of 2.00 and digits "00500", the result is 100.00. Any other prefix gives 0.00.
	/// </summary>
	private string calculatePriceFromPriceCode()
	{
		float price = 0;
		try
		{
			string pricecode = PriceCode.Substring(0, 2);
			// A code shorter than 13 characters throws here, and the exception reaches
			// OnAppearing's alert. Digits that fail to parse count as 0.
			float.TryParse(PriceCode.Substring(8, 5), out float scannedPrice);
			// The item price is read with a comma turned into a point under the invariant culture,
			// so "2,00" and "2.00" both give 2.
			float.TryParse(mItem.item.Price?.Replace(",", "."), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out float itemPrice);
			if (pricecode == "22")
			{
				price = scannedPrice;
			}
			else if (pricecode == "21")
			{
				price = (scannedPrice * 0.1f);
			}
			else if (pricecode == "20")
			{
				price = (scannedPrice * 0.01f);
			}
			else if (pricecode == "25")
			{
				price = (scannedPrice * itemPrice * 0.1f);
			}
			else if (pricecode == "24")
			{
				price = (scannedPrice * itemPrice * 0.01f);
			}
			else if (pricecode == "23")
			{
				price = (scannedPrice * itemPrice * 0.001f);
			}
		}
		catch (Exception)
		{
			throw;
		}
		// Formatted with the current culture, so the separator may be a comma. setPriceText then
		// drops a zero fraction either way.
		return price.ToString("0.00");
	}
	/// <summary>
	/// Fills every label from mItem.item and the display settings. For sources other than
	/// SmartStore it also awaits a separate stock query, and while LastCountFrame is visible it
	/// awaits the last count date. It expects mItem to be set and free of errorMessage, as
	/// OnAppearing checks.
	/// </summary>
	private async Task displayItemData()
	{
		DiscountPrice.Text = "";
		var jsonItem = mItem.item;
		if (jsonItem.ImageURL != null && jsonItem.ImageURL != "" && mShowImages)
		{			
			ProductImage.Source = jsonItem.ImageURL;			
		}
		ArticleName.Text = jsonItem.ArticleName;
		if (PriceCode == null)
		{
			if (jsonItem.Price != null)
			{
				// The price gets a comma decimal and loses a zero fraction before formatting.
				// "12.00" becomes "12", then for example "€12/" followed by the selected unit
				// type.
				Price.Text = setPriceText(jsonItem.Price.Replace(".", ",").Replace(",00", "")) + "/" + jsonItem.selectedunittype;
			}
			else
			{
				Price.Text = "0,00/" + jsonItem.selectedunittype;
			}
		}
		else
		{
			// With a price code, the computed price is the main price and the stored price is
			// shown beside it.
			Price.Text = setPriceText(calculatePriceFromPriceCode());
			if (jsonItem.Price != null)
			{
				DiscountPrice.Text = setPriceText(jsonItem.Price.Replace(".", ",").Replace(",00", "")) + "/" + jsonItem.selectedunittype;
			}
			else
			{
				DiscountPrice.Text = "0,00/" + jsonItem.selectedunittype;
			}
		}

		string showCostPricePreference = mSettings.getSetting("ShowCostPrice", "false");
		// Both "1" and "true" enable the cost price row.
		if (showCostPricePreference == "1" || showCostPricePreference == "true")
		{
			if (jsonItem.CostPrice != null)
			{
				CostPrice.Text = setPriceText(jsonItem.CostPrice.Replace(".", ",").Replace(",00", ""));
			}
			else
			{
				CostPrice.Text = "0,00";
			}
			CostPriceFrame.IsVisible = true;
		}
		else
		{
			CostPriceFrame.IsVisible = false;
		}

		// The button is shown only when HideMinMaxButton holds something other than "1". Later
		// branches can still hide it.
		if (mSettings.getSetting("HideMinMaxButton", "1") == "1")
		{
			MinMaxStockButton.IsVisible = false;
		}
		else
		{
			MinMaxStockButton.IsVisible = true;
		}
		

		// The second line falls back from the second name, to an item number shorter than 13
		// characters, then to the barcode.
		if (jsonItem.ArticleName2 != null && jsonItem.ArticleName2 != "")
		{
			Text2.Text = jsonItem.ArticleName2;
		}
		else if (jsonItem.ItemNumber != null && jsonItem.ItemNumber.Length < 13)
		{
			Text2.Text = jsonItem.ItemNumber;
		}
		else
		{
			Text2.Text = jsonItem.Barcode;
		}

		// A dine-out price, or else an original price, replaces whatever DiscountPrice got above,
		// including the stored price shown for a price code.
		if (jsonItem.DineoutPrice != null && jsonItem.DineoutPrice != "")
		{
			DiscountPrice.Text = setPriceText(jsonItem.DineoutPrice.Replace(".", ",").Replace(",00", ""));
		}
		else if (jsonItem.OriginalPrice != null && jsonItem.OriginalPrice != "")
		{
			DiscountPrice.Text = setPriceText(jsonItem.OriginalPrice.Replace(".", ",").Replace(",00", ""));
		}

		if (jsonItem.ArticleHierarchyId != null && jsonItem.ArticleHierarchyId != "")
		{
			Category.Text = jsonItem.ArticleHierarchyId + ": " + jsonItem.ArticleHierarchyName;
		}
		else
		{
			Category.Text = jsonItem.ArticleHierarchyName;
		}
		if (mItemSourceType == "SmartStore")
		{
			if (jsonItem.BrandName != "")
			{
				Brand.Text = jsonItem.BrandName;
			}
		}
		else
		{
			BrandFrame.IsVisible = false;
		}
		// Only the value "0" counts as OK. Anything else, null included, is shown in red as
		// expired.
		if (jsonItem.orderingstatus == "0")
		{
			OrderingStatus.Text = "OK";
			OrderingStatus.TextColor = Colors.Black;
		}
		else
		{
			OrderingStatus.Text = AppResources.Expired;
			OrderingStatus.TextColor = Colors.Red;
		}
		StockQuantity.Text = jsonItem.AvailableStock;
		if (jsonItem.StockLocation != null && jsonItem.StockLocation != "")
		{
			StockQuantity.Text += " (" + jsonItem.StockLocation + ")";
		}
		if (mItemSourceType != "SmartStore")
		{
			// With exactly one licensed store, the other stock button is hidden.
			if (mLicenseSettings.Stores.Count == 1)
			{
				OtherStockButton.IsVisible = false;
			}
		}
		if (jsonItem.SupplierName != null && jsonItem.SupplierName != "")
		{
			Supplier.Text = jsonItem.SupplierName;
			SupplierRef.Text = jsonItem.OrderingNumber;
		}
		else
		{
			SupplierFrame.IsVisible = false;
		}

		if (mItemSourceType == "SmartStore")
		{
			CampaignFrame.IsVisible = true;
			if (jsonItem.ActiveCampaignNames != null && jsonItem.ActiveCampaignNames.Trim() != "")
			{
				Campaigns.Text = jsonItem.ActiveCampaignNames;
			}
		}
		else
		{
			CampaignFrame.IsVisible = false;
			// Dalvilia stock is fetched separately, by variant when the item has one and by article
			// otherwise. It replaces the stock text set above.
			var stockValue = new DalviliaCurrentStock();
			if (!string.IsNullOrEmpty(mItem.item.VariantId))
			{
				stockValue = await mItemClient.GetVariantStock(mItem.item.VariantId);
			}
			else
            {
				stockValue = await mItemClient.GetStockValue(mItem.item.ArticleId);
			}
			// The fetched values are written back into mItem, so the min/max page and the print
			// handler's label count use them.
			mItem.item.AvailableStock = stockValue.currentStock;
			mItem.item.minStock = stockValue.minStock;
			StockQuantity.Text = stockValue.currentStock;
			MinMaxStock.Text = stockValue.minStock;
			if (stockValue.Shelf != null)
			{
				StockQuantity.Text = StockQuantity.Text + " (" + stockValue.Shelf + ")";
			}
		}

		if (jsonItem.Description != null && jsonItem.Description != "")
		{
			Description.Text = jsonItem.Description;
		}
		else
		{
			Description.Text = AppResources.NoDescriptionGiven;
		}
		if (jsonItem.Variants != null)
		{
			string variants = AppResources.Variants;
			// Variant names are joined after the Variants text with " - ", and the last three
			// characters drop the trailing separator, so names A and B end in "A - B". If no name
			// adds text, the line is skipped.
			foreach (var variant in jsonItem.Variants)
			{
				variants = variants + variant.VariantName + " - ";
			}
			if (variants.Length > AppResources.Variants.Length)
			{
				variants = variants.Remove(variants.Length - 3);
				Description.Text = variants + "\n\n" + Description.Text;
			}
		}
		UnitType.Text = jsonItem.unittype;
		// For SmartStore, both limits give "min/max". If either is empty, only the minimum is
		// shown and the button is hidden. Other sources show just the minimum under a different
		// label.
		if (mItemSourceType == "SmartStore")
		{
			if (jsonItem.minStock != "" && jsonItem.maxStock != "")
			{
				MinMaxStock.Text = jsonItem.minStock + "/" + jsonItem.maxStock;
			}
			else
			{
				MinMaxStockButton.IsVisible = false;
				MinMaxStock.Text = jsonItem.minStock;
			}
		}
		else
		{
			MinMaxStockButton.IsVisible = false;
			MinMaxStock.Text = jsonItem.minStock;
			MinMaxStockLabel.Text = AppResources.MinMaxMinStock;
		}
		// Only sources that keep this frame visible reach the stock event client, which is created
		// only for Dalvilia.
		if (LastCountFrame.IsVisible)
		{
			string stockLocation = mSettings.getSetting("ItemStockLocation", "");
			string lastcountdate = null;
			if (!string.IsNullOrEmpty(mItem.item.VariantId)) {
				lastcountdate = await mStockEventClient.GetLastVariantCountDate(stockLocation, mItem.item.ArticleId, mItem.item.VariantId);
			}
			else {
				lastcountdate = await mStockEventClient.GetLastCountDate(stockLocation, mItem.item.ArticleId);
			}
			if (lastcountdate != null)
			{
				// The value is parsed as Unix seconds. A non-numeric string throws, and when
				// called from OnAppearing it ends in that method's alert.
				long dateInSeconds = long.Parse(lastcountdate);
				TimeZoneInfo shopTimeZone = TimeZoneInfo.Local;
				try
				{
					// An unknown ShopTimeZone id makes FindSystemTimeZoneById throw, and the local
					// zone is kept.
					string timeZonePreference = mSettings.getSetting("ShopTimeZone", TimeZoneInfo.Local.StandardName);
					shopTimeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZonePreference);
				}
				catch (Exception) { }

				DateTimeOffset lastCountUTC = DateTimeOffset.FromUnixTimeSeconds(dateInSeconds);
				DateTime lastCountUTCDateTime = lastCountUTC.DateTime;
				// The zone offset valid at that instant is added to the UTC time. With a one hour
				// offset, 10:00 UTC is shown as 11:00.
				TimeSpan offsetFromUtc = shopTimeZone.GetUtcOffset(lastCountUTCDateTime);
				lastCountUTCDateTime = lastCountUTCDateTime + offsetFromUtc;
				LastCountDate.Text = lastCountUTCDateTime.ToString("dd.MM.yy HH:mm");
			}
			else
			{
				LastCountDate.Text = AppResources.NeverCounted;
			}
		}
	}

	/// <summary>
	/// Passes the current item to the stock levels page.
	/// </summary>
	private async void OtherStockButton_Pressed(object sender, EventArgs e)
	{
		StockLevelsPage page = new StockLevelsPage();
		page.mItem = mItem;
		await Navigation.PushAsync(page);
	}

	/// <summary>
	/// Copies the extra info fetched in OnAppearing into the new page.
	/// </summary>
	private async void ExtraInfo_Clicked(object sender, EventArgs e)
	{
		ExtraInfoPage page = new ExtraInfoPage();
		foreach (var info in extraInfos)
		{
			page.ExtraInfos.Add(info);
		}
		await Navigation.PushAsync(page);
	}

	/// <summary>
	/// The redraw below starts as soon as the push finishes, not when the min/max page closes. The
	/// return from that page goes through OnAppearing, which redraws from mItem.
	/// </summary>
	private async void MinMaxStockButton_Pressed(object sender, EventArgs e)
	{
		MinMaxStockPage page = new MinMaxStockPage();
		page.mItem = mItem;
		page.mParent = this;
		await Navigation.PushAsync(page);
		displayItemData();
	}

	/// <summary>
	/// Prints labels for the current item. One label format skips the choice and prints shelf
	/// labels, and otherwise the user picks price or shelf labels. Each path asks for a count,
	/// fills a single PriceLabel and sends it with PrinterType.BT unless SelectedPrinterType is
	/// "Network".
	/// </summary>
	private async void PrintButton_Clicked(object sender, EventArgs e)
	{
		// Dalvilia labels carry the item barcode. Other back offices use responsId.
		string backoffice = mSettings.getSetting("BackofficeType", "Dalvilia");
		int labelcount = 1;
		// The default count follows the stock: "5.000" gives 5. A value that does not parse as a
		// whole number, or is not positive, gives 1.
		int.TryParse(mItem.item.AvailableStock.Replace(".000", ""), out labelcount);
		if (labelcount <= 0)
		{
			labelcount = 1;
		}
		string labelFormat = mSettings.getSetting("SelectedLabelFormat", "");
		BrimeRia.Zebra.LabelType selectedPrinterFormat = BrimeRia.Zebra.LabelType.QLN_1AndHalfBy2;
		// The stored format is an integer cast to LabelType. An unparsable value becomes 0.
		if (labelFormat != "")
		{
			int intFormat = 0;
			int.TryParse(labelFormat, out intFormat);
			selectedPrinterFormat = (BrimeRia.Zebra.LabelType)intFormat;
		}

		string selectedAction = AppResources.SelectPriceLabels;

		if (selectedPrinterFormat == BrimeRia.Zebra.LabelType.ZD_25By55mm)
		{
			// Shelf labels start the count at 1 instead of the stock. maxLength 2 limits the
			// answer to two digits.
			labelcount = 1;
			string input = await DisplayPromptAsync(AppResources.PrintShelfLabels, AppResources.PrintPriceLabelsMessage, AppResources.OK, AppResources.Cancel, placeholder: "", maxLength: 2, keyboard: Keyboard.Numeric, initialValue: labelcount.ToString());
			if (input != null)
			{
				// A blank or non-numeric answer gives a quantity of 0. Cancel returns null and
				// prints nothing.
				int.TryParse(input, out labelcount);
				BrimeRia.Zebra.ZebraPrintController printer = new BrimeRia.Zebra.ZebraPrintController();
				BrimeRia.Zebra.PriceLabel label = new BrimeRia.Zebra.PriceLabel();
				label.itemName = mItem.item.ArticleName;
				label.variantName = mItem.item.ArticleName2;
				label.articleNumber = mItem.item.ItemNumber;
				label.unitType = mItem.item.selectedunittype;
				if (backoffice == "Dalvilia")
				{
					label.barcode = mItem.item.Barcode;
				}
				else
				{
					label.barcode = mItem.item.responsId;
				}
				label.price = mItem.item.Price;
				label.referencePrice = mItem.item.referencePrice;
				label.quantity = labelcount.ToString();
				List<BrimeRia.Zebra.PriceLabel> labels = new List<BrimeRia.Zebra.PriceLabel>();
				labels.Add(label);
				BrimeRia.Zebra.PrinterType type = BrimeRia.Zebra.PrinterType.BT;
				string printerType = mSettings.getSetting("SelectedPrinterType", "");
				if (printerType == "Network") { type = BrimeRia.Zebra.PrinterType.Network; }
				// With no printer type stored, only the printer-not-selected alert is shown.
				if (printerType != "")
				{
					try
					{
						printer.sendShelfLabelsToPrinter(labels, selectedPrinterFormat, type);
					}
					catch (Exception ex)
					{
						await DisplayAlert("Error", ex.Message, AppResources.OK);
					}
				}
				else
				{
					await DisplayAlert(AppResources.PrinterNotSelectedTitle, AppResources.PrinterNotSelectedMessage, AppResources.OK);
				}
			}
		}
		else
		{
			selectedAction = await DisplayActionSheet(
				AppResources.SelectLabelFormat,
				AppResources.Cancel,
				null,
				AppResources.SelectPriceLabels,
				AppResources.SelectShelfLabels);
			// Dismissing the sheet returns null, and choosing Cancel returns its text, so both end
			// without printing.
			if (selectedAction != null && selectedAction != AppResources.Cancel)
			{
				if (selectedAction == AppResources.SelectPriceLabels)
				{

					string input = await DisplayPromptAsync(AppResources.PrintPriceLabels, AppResources.PrintPriceLabelsMessage, AppResources.OK, AppResources.Cancel, placeholder: "", maxLength: 2, keyboard: Keyboard.Numeric, initialValue: labelcount.ToString());
					if (input != null)
					{
						int.TryParse(input, out labelcount);
						BrimeRia.Zebra.ZebraPrintController printer = new BrimeRia.Zebra.ZebraPrintController();
						BrimeRia.Zebra.PriceLabel label = new BrimeRia.Zebra.PriceLabel();
						label.itemName = mItem.item.ArticleName;
						label.variantName = mItem.item.ArticleName2;
						label.articleNumber = mItem.item.ItemNumber;
						label.unitType = mItem.item.selectedunittype;
						if (backoffice == "Dalvilia")
						{
							label.barcode = mItem.item.Barcode;
						}
						else
						{
							label.barcode = mItem.item.responsId;
						}
						label.price = mItem.item.Price;
						label.referencePrice = mItem.item.referencePrice;
						// Only price labels carry the original price as beforePrice.
						label.beforePrice = mItem.item.OriginalPrice;
						label.quantity = labelcount.ToString();
						List<BrimeRia.Zebra.PriceLabel> labels = new List<BrimeRia.Zebra.PriceLabel>();
						labels.Add(label);
						BrimeRia.Zebra.PrinterType type = BrimeRia.Zebra.PrinterType.BT;
						string printerType = mSettings.getSetting("SelectedPrinterType", "");
						if (printerType == "Network") { type = BrimeRia.Zebra.PrinterType.Network; }
						if (printerType != "")
						{
							try
							{
								printer.sendLabelsToPrinter(labels, selectedPrinterFormat, type);
							}
							catch (Exception ex)
							{
								await DisplayAlert("Error", ex.Message, AppResources.OK);
							}
						}
						else
						{
							await DisplayAlert(AppResources.PrinterNotSelectedTitle, AppResources.PrinterNotSelectedMessage, AppResources.OK);
						}
					}
				}
				else
				{
					// The shelf path again starts the count at 1 and builds the same label without
					// beforePrice.
					labelcount = 1;
					string input = await DisplayPromptAsync(AppResources.PrintShelfLabels, AppResources.PrintPriceLabelsMessage, AppResources.OK, AppResources.Cancel, placeholder: "", maxLength: 2, keyboard: Keyboard.Numeric, initialValue: labelcount.ToString());
					if (input != null)
					{
						int.TryParse(input, out labelcount);
						BrimeRia.Zebra.ZebraPrintController printer = new BrimeRia.Zebra.ZebraPrintController();
						BrimeRia.Zebra.PriceLabel label = new BrimeRia.Zebra.PriceLabel();
						label.itemName = mItem.item.ArticleName;
						label.variantName = mItem.item.ArticleName2;
						label.articleNumber = mItem.item.ItemNumber;
						label.unitType = mItem.item.selectedunittype;
						if (backoffice == "Dalvilia")
						{
							label.barcode = mItem.item.Barcode;
						}
						else
						{
							label.barcode = mItem.item.responsId;
						}
						label.price = mItem.item.Price;
						label.referencePrice = mItem.item.referencePrice;
						label.quantity = labelcount.ToString();
						List<BrimeRia.Zebra.PriceLabel> labels = new List<BrimeRia.Zebra.PriceLabel>();
						labels.Add(label);
						BrimeRia.Zebra.PrinterType type = BrimeRia.Zebra.PrinterType.BT;
						string printerType = mSettings.getSetting("SelectedPrinterType", "");
						if (printerType == "Network") { type = BrimeRia.Zebra.PrinterType.Network; }
						if (printerType != "")
						{
							try
							{
								printer.sendShelfLabelsToPrinter(labels, selectedPrinterFormat, type);
							}
							catch (Exception ex)
							{
								await DisplayAlert("Error", ex.Message, AppResources.OK);
							}
						}
						else
						{
							await DisplayAlert(AppResources.PrinterNotSelectedTitle, AppResources.PrinterNotSelectedMessage, AppResources.OK);
						}
					}
				}
			}
		}
	}
}
