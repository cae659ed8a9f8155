/*
 * Fetches the items changed since a chosen date and time, lists them, and prints price labels for
 * them. The constructor builds an item client from stored settings. GetChangesButton_Clicked fills
 * mChangedItems and mRows together from one search. The two print buttons are enabled only when
 * that search found items, and they turn mChangedItems into labels in printLabels. printLabels
 * sends the labels with the printer type and label format held in the settings.
 */
using CheckPoint;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BrimeRia.Resources.Strings;
using Microsoft.Maui.Controls;

namespace BrimeRia;

/// <summary>
/// The "Changes" module: lists the items the back office changed since a chosen time, and prints
/// new price labels for them.
/// </summary>
public partial class ChangesPage : ContentPage
{
	/// <summary>
	/// Created only for the two ItemSourceType values handled in the constructor; for any other
	/// value it stays null.
	/// </summary>
	private BOSearchClient mItemClient;
	private string mItemSourceType;
	private SettingService mSettings = new SettingService();
	/// <summary>
	/// Holds the full items for label printing, while mRows holds the list's display rows. Both are
	/// cleared together at each search.
	/// </summary>
	private List<CheckPointItem> mChangedItems = new List<CheckPointItem>();
	private ObservableCollection<Utilities.ListProduct> mRows = new ObservableCollection<Utilities.ListProduct>();
	/// <summary>
	/// Above this many labels the user is asked before printing.
	/// </summary>
	private const int mManyLabels = 50;

	public ChangesPage()
	{
		InitializeComponent();
		ChangesList.ItemsSource = mRows;
		FromDate.Date = DateTime.Today;
		FromTime.Time = TimeSpan.Zero;

		mItemSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");
		string serverIP = mSettings.getSetting("ItemServerAddress", "");
		string storeID = mSettings.getSetting("ItemStoreNumber", "");
		string userName = mSettings.getSetting("ItemUserName", "");
		string password = mSettings.getSetting("ItemPassword", "");
		if (mItemSourceType == "SmartStore")
		{
			string company = mSettings.getSetting("ItemCompany", "");
			string routerUserName = mSettings.getSetting("UserNameForRouter", "");
			string routerPassword = mSettings.getSetting("PasswordForRouter", "");
			bool cscoreIsInstalled = mSettings.getSetting("SmartStoreIsLocallyInstalled", "0") == "1";
			mItemClient = new CSRestClient(serverIP, userName, password, storeID, company, routerUserName, routerPassword, cscoreIsInstalled);
		}
		else if (mItemSourceType == "Dalvilia")
		{
			string stockLocation = mSettings.getSetting("ItemStockLocation", "");
			string dalviliaLoginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");
			string subuserName = mSettings.getSetting("SubUserName", "");
			mItemClient = new DalviliaRestClient(dalviliaLoginType, userName, subuserName, password, stockLocation, storeID, AppResources.DalviliaAllShops);
		}
	}

	private async void GetChangesButton_Clicked(object sender, EventArgs e)
	{
		// Keeps only the date part of FromDate and adds the time of day, with today and midnight
		// as fallbacks for null.
		DateTime from = (FromDate.Date ?? DateTime.Today).Date + (FromTime.Time ?? TimeSpan.Zero);
		// All three buttons stay disabled while the request runs. Only the search button is
		// re-enabled unconditionally at the end. The print buttons come back only after a search
		// that found items.
		GetChangesButton.IsEnabled = false;
		PrintWithStockButton.IsEnabled = false;
		PrintWithoutStockButton.IsEnabled = false;
		mChangedItems.Clear();
		mRows.Clear();
		SummaryLabel.Text = "";
		StatusLabel.Text = AppResources.Changes_LookingForChangesSince + " " + from.ToString("dd.MM.yyyy HH:mm");
		try
		{
			CheckPointSearchResults result = await mItemClient.SearchForChanges(from, StockCheckBox.IsChecked);
			// A null item list means the request failed, and the server's error text is shown
			// instead.
			if (result.items == null)
			{
				StatusLabel.Text = "";
				await DisplayAlert(AppResources.AnErrorOccured, result.errorMessage?.ERROR, AppResources.OK);
			}
			else
			{
				foreach (CheckPointItem item in result.items)
				{
					// Entries without an item or carrying an error are neither listed, counted nor
					// printed.
					if (item.item == null || item.errorMessage != null)
						continue;
					mChangedItems.Add(item);
					Utilities.ListProduct row = new Utilities.ListProduct();
					row.ProductName = item.item.ArticleName;
					// The second line is "name2 - barcode", or just the barcode when name2 is
					// empty. The stock is added in parentheses only when stock was requested.
					row.Text2 = (item.item.ArticleName2 != null && item.item.ArticleName2 != "") ? item.item.ArticleName2 + " - " + item.item.Barcode : item.item.Barcode;
					if (StockCheckBox.IsChecked && item.item.AvailableStock != null)
						row.Text2 = row.Text2 + " (" + item.item.AvailableStock + ")";
					row.Price = setPriceText(item.item.Price);
					row.Barcode = item.item.Barcode;
					row.ProductID = item.item.ArticleId;
					mRows.Add(row);
				}
				// Deleted products are only counted in the summary; they are not listed or
				// printed.
				int deleted = result.deletedProducts == null ? 0 : result.deletedProducts.Count;
				StatusLabel.Text = AppResources.Changes_ChangesFound + " " + from.ToString("dd.MM.yyyy HH:mm");
				SummaryLabel.Text = AppResources.Changes_ChangedProductsFound + ": " + mChangedItems.Count + "\n"
					+ AppResources.Changes_DeletedProductsFound + ": " + deleted + "\n"
					+ AppResources.Changes_TotalChanged + ": " + (mChangedItems.Count + deleted);
				// When nothing changed, status and summary are cleared and only the empty message
				// remains.
				if (mChangedItems.Count + deleted == 0)
				{
					StatusLabel.Text = "";
					SummaryLabel.Text = "";
					EmptyLabel.Text = AppResources.Changes_NoChangesFound;
				}
				PrintWithStockButton.IsEnabled = mChangedItems.Count > 0;
				PrintWithoutStockButton.IsEnabled = mChangedItems.Count > 0;
			}
		}
		catch (Exception ex)
		{
			StatusLabel.Text = "";
			await DisplayAlert(AppResources.AnErrorOccured, ex.Message, AppResources.OK);
		}
		// Runs after success and failure alike, so the empty label shows whenever no rows were
		// added.
		EmptyLabel.IsVisible = mRows.Count == 0;
		ChangesList.IsVisible = mRows.Count > 0;
		GetChangesButton.IsEnabled = true;
	}

	private void PrintWithStockButton_Clicked(object sender, EventArgs e)
	{
		printLabels(true);
	}

	private void PrintWithoutStockButton_Clicked(object sender, EventArgs e)
	{
		printLabels(false);
	}

	/// <summary>
	/// With stock, each item gets as many labels as it has in stock ("12.000" gives 12) and items
	/// without stock get none; without stock, each item gets one label.
	/// </summary>
	private async void printLabels(bool withStock)
	{
		List<BrimeRia.Zebra.PriceLabel> labels = new List<BrimeRia.Zebra.PriceLabel>();
		int total = 0;
		foreach (CheckPointItem item in mChangedItems)
		{
			// With stock, "12.000" becomes "12" and gives 12 labels. "12.500" fails to parse,
			// TryParse leaves 0, and the item is skipped, as is zero or negative stock.
			int labelcount = 1;
			if (withStock)
			{
				labelcount = 0;
				if (item.item.AvailableStock != null)
					int.TryParse(item.item.AvailableStock.Replace(".000", ""), out labelcount);
			}
			if (labelcount <= 0)
				continue;
			BrimeRia.Zebra.PriceLabel label = new BrimeRia.Zebra.PriceLabel();
			label.itemName = item.item.ArticleName;
			label.variantName = item.item.ArticleName2;
			label.articleNumber = item.item.ItemNumber;
			label.unitType = item.item.selectedunittype;
			// The barcode printed on the label depends on the item source type.
			label.barcode = mItemSourceType == "Dalvilia" ? item.item.Barcode : item.item.responsId;
			label.price = item.item.Price;
			label.referencePrice = item.item.referencePrice;
			label.beforePrice = item.item.OriginalPrice;
			label.quantity = labelcount.ToString();
			labels.Add(label);
			total += labelcount;
		}
		if (labels.Count == 0)
		{
			await DisplayAlert(AppResources.Changes_NoLabelsToPrintTitle, AppResources.Changes_NoLabelsToPrintMessage, AppResources.OK);
			return;
		}
		// total counts labels, not items. For example, three items with 20 in stock give 60, which
		// is above 50, so the user is asked first.
		if (total > mManyLabels)
		{
			if (!await DisplayAlert(AppResources.Changes_Title, AppResources.Changes_ManyLabelsWarning + " (" + total + ")", AppResources.Yes, AppResources.No))
				return;
		}
		string printerType = mSettings.getSetting("SelectedPrinterType", "");
		if (printerType == "")
		{
			await DisplayAlert(AppResources.PrinterNotSelectedTitle, AppResources.PrinterNotSelectedMessage, AppResources.OK);
			return;
		}
		// Every stored value except "Network" selects Bluetooth.
		BrimeRia.Zebra.PrinterType type = printerType == "Network" ? BrimeRia.Zebra.PrinterType.Network : BrimeRia.Zebra.PrinterType.BT;
		int intFormat = 0;
		// The stored number is cast to LabelType. An unparsable value leaves 0.
		int.TryParse(mSettings.getSetting("SelectedLabelFormat", "0"), out intFormat);
		BrimeRia.Zebra.LabelType labelType = (BrimeRia.Zebra.LabelType)intFormat;
		try
		{
			BrimeRia.Zebra.ZebraPrintController printer = new BrimeRia.Zebra.ZebraPrintController();
			// This format only prints shelf labels.
			if (labelType == BrimeRia.Zebra.LabelType.ZD_25By55mm)
				printer.sendShelfLabelsToPrinter(labels, labelType, type);
			else
				printer.sendLabelsToPrinter(labels, labelType, type);
		}
		catch (Exception ex)
		{
			await DisplayAlert("Error", ex.Message, AppResources.OK);
		}
	}

	/// <summary>
	/// Drops a zero fraction and adds the currency, as ItemViewPage shows prices.
	/// </summary>
	private string setPriceText(string itemPrice)
	{
		// "12.00" becomes "12" and "12.50" becomes "12,50". EUR, GBP and USD take a leading
		// symbol, so "€12,50". Any other currency code is appended after a space. The
		// variable-price text is returned unchanged.
		if (itemPrice == null)
			return "";
		if (itemPrice == AppResources.VariablePrice)
			return itemPrice;
		string currency = mSettings.getSetting("Currency", "");
		string priceText = itemPrice.Replace(".", ",").Replace(",00", "");
		if (currency == "EUR")
			return "€" + priceText;
		if (currency == "GBP")
			return "£" + priceText;
		if (currency == "USD")
			return "$" + priceText;
		return priceText + " " + currency;
	}
}
