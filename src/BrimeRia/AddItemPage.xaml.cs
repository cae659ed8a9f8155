/*
 * Shows the item found for a scanned barcode and lets the user change its price and order printed
 * labels for it. The constructor reads connection settings once and builds a search client and a
 * second client for price updates and labels. Each time the page appears, it registers for scanner
 * messages, searches for Barcode, asks the user to choose when there are several hits, fills the
 * view through displayItemData and loads label formats into the picker. A price edit flows from
 * UpdatePriceButton_Clicked, which turns the input into hundredths, to updatePrice, which sends it
 * and redisplays it through setPriceText. Barcode must be set before the page appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CheckPoint;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using BrimeRia.Resources.Strings;

using System.Web;
using Newtonsoft.Json;
using static System.Net.Mime.MediaTypeNames;
using Plugin.Maui.Audio;
using System.Diagnostics.Metrics;


using Utilities;
using System.Text.Json.Serialization;
using LorvoTixMaui.Utilities;
using CommunityToolkit.Mvvm.Messaging;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Text.Json;

namespace BrimeRia
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddItemPage : ContentPage
	{
		/// <summary>
		/// Used only for the barcode search in OnAppearing.
		/// </summary>
		private BOSearchClient mItemClient;
		/// <summary>
		/// Handles price updates, the label format lookup and label orders.
		/// </summary>
		private CSAddItemFromMasterClient mMasterClient;
		private string mServerIP;
		private string mStoreID;
		private string mUserName;
		private string mPassword;
		private string mCompany;
		public AddItemMainPage mParent;
		private CheckPoint.LicenseSettings mLicenseSettings;
		private string mItemSourceType;
		/// <summary>
		/// Searched for in OnAppearing and sent with every price update.
		/// </summary>
		public string Barcode = "";
		/// <summary>
		/// Starts as an empty item. It is replaced by the single or chosen hit, set to null when
		/// the search finds nothing, and left empty when the choice sheet is cancelled.
		/// </summary>
		private CheckPointItem mItem = new CheckPointItem();
		private SettingService mSettings = new SettingService();
		List<ExtraInfo> extraInfos = new List<ExtraInfo>();
		private bool mShowImages = true;
		LabelFormatList mLabelFormatList = new LabelFormatList();
		/// <summary>
		/// Set by the picker. It is null when nothing is selected, and PrintLabelsButton_Clicked
		/// then does nothing.
		/// </summary>
		LabelFormat mSelectedFormat = new LabelFormat();

		/// <summary>
		/// Settings are read only here, so a changed setting takes effect only on a newly created
		/// page.
		/// </summary>
		public AddItemPage (AddItemMainPage parent)
		{
			InitializeComponent ();
			this.mParent = parent;
			this.Title = AppResources.AddItemTitle;
			mLicenseSettings = new LicenseSettings (null);

			mItemSourceType = mSettings.getSetting ("ItemSourceType", "SmartStore");

			mServerIP = mSettings.getSetting ("ItemServerAddress","");
			mStoreID = mSettings.getSetting ("ItemStoreNumber","");
			
			mUserName = mSettings.getSetting ("ItemUserName","");
			mPassword = mSettings.getSetting ("ItemPassword","");
			
			if (mSettings.getSetting ("ShowProductImages", "1") != "1") {
				mShowImages = false;
			}
			
			mCompany = mSettings.getSetting ("ItemCompany","");
			
			String routerUserName = mSettings.getSetting ("UserNameForRouter","");
			String routerPassword = mSettings.getSetting ("PasswordForRouter","");
			
			bool isLocallyInstalled = false;
			if (mSettings.getSetting ("SmartStoreIsLocallyInstalled", "0") == "1") {
				isLocallyInstalled = true;
			}
			
			mItemClient = new CSRestClient (mServerIP, mUserName, mPassword, mStoreID, mCompany, routerUserName, routerPassword, isLocallyInstalled);
			mMasterClient = new CSAddItemFromMasterClient (mServerIP, mUserName, mPassword, mStoreID, mCompany, routerUserName, routerPassword, isLocallyInstalled);

		}
		
		
		/// <summary>
		/// Expects digits in hundredths, at least three long. The last two digits become the
		/// decimals after a comma, so "1250" is shown as "12,50" and "1200" as "12" once
		/// setPriceText drops ",00".
		/// </summary>
		async void updatePrice (String newPrice)
		{
			AddItemResponse result = await mMasterClient.UpdateItemPrice (this.Barcode, newPrice);
			
			if (result.error == null)
			{
				String priceWithDecimalpoint = newPrice.Substring(0, newPrice.Length-2) + "," +  newPrice.Substring(newPrice.Length-2);
				Price.Text = setPriceText(priceWithDecimalpoint);
			} else
			{
				await DisplayAlert (AppResources.PriceUpdateFailed, result.error, "OK");
			}
		}
		
		/// <summary>
		/// Turns what the user typed into a digits-only price in hundredths before sending it, e.g.
		/// "12" becomes "1200" and "12,5" becomes "1250".
		/// </summary>
		async void UpdatePriceButton_Clicked(System.Object sender, System.EventArgs e)
		{
			// The prompt is prefilled with the current price, with "." shown as ",".
			String result =  await DisplayPromptAsync (AppResources.UpdatePriceTitle,AppResources.UpdatePriceMessage + mItem.item.ArticleName,AppResources.OK,AppResources.Cancel,mItem.item.Price?.Replace(".", ","),-1,Keyboard.Numeric,null);
			String newPrice = "0,00";
            if (result != null && result != "")
			{
				// A whole number gets two zero decimals, so "12" is sent as "1200".
				if (result.Contains (",") == false && result.Contains (".") == false)
				{
					newPrice = result + "00";
				} else {
					// Separators are stripped, and the digits after the last one are padded or cut
					// to two hundredths, so "12,5" is sent as "1250".
					int separator = result.LastIndexOfAny (new char[] { ',', '.' });
					// Only the last separator counts, and decimals beyond two are cut: "1.234,567"
					// becomes "1234" plus "56", giving "123456".
					newPrice = result.Substring (0, separator).Replace (".","").Replace (",","") + (result.Substring (separator + 1) + "00").Substring (0, 2);
				}
				
				// Pads on the left to three digits so updatePrice can split off two decimals,
				// e.g. ",5" becomes "050".
				if (newPrice.Length < 3) {
					newPrice = newPrice.PadLeft (3, '0');	
				}
				// updatePrice is async void and not awaited, so this handler returns at its first
				// await.
				updatePrice (newPrice);
			} 
		}

		/// <summary>
		/// Returns "" for null and passes the VariablePrice text through unchanged. Otherwise it
		/// removes ".00" and ",00" and adds a symbol for EUR, GBP or USD; any other code is
		/// appended after a space, so "12,00" with SEK gives "12 SEK".
		/// </summary>
		private String setPriceText(String itemPrice)
		{
			if (itemPrice != null)
			{
				if (itemPrice != AppResources.VariablePrice)
				{
					String currency = mSettings.getSetting("Currency", "");
					String priceString = itemPrice.Replace(".00","").Replace(",00","");
					if (currency == "EUR")
					{
						priceString = "€" + priceString;
					} else if (currency == "GBP")
					{
						priceString = "£" + priceString;
					} else if (currency == "USD")
					{
						priceString = "$" + priceString;
					} else {
						// With no Currency setting, the result ends in a trailing space.
						priceString = priceString + " " + currency;
					}
					return priceString;
				} else {
					return AppResources.VariablePrice;
				}
			} else {
				return "";
			}
			
		}

        /// <summary>
        /// Counterpart of EnableZebraScanner: it sends the disable message and stops this page from
        /// receiving scans.
        /// </summary>
        private void DisableZebraScanner()
        {
            WeakReferenceMessenger.Default.Send(new DisableZebraMessage("Zebra disabled"));
            WeakReferenceMessenger.Default.Unregister<BarcodeScannedMessage>(this);
        }
        private void EnableZebraScanner()
        {
            try
            {
                // WeakReferenceMessenger throws when the same recipient registers twice for one
                // message type. The empty catch absorbs that, while the enable message above has
                // already been sent.
                WeakReferenceMessenger.Default.Send(new EnableZebraMessage("Zebra enabled"));
                WeakReferenceMessenger.Default.Register<BarcodeScannedMessage>(this, (r, m) =>
                {
                    // A rescan of the shown item is ignored. Any other barcode is handed to the
                    // parent, with its flag set, and the page is popped. Nothing happens while
                    // mItem is null.
                    if (mItem != null && mItem.item?.Barcode != m.Value)
                    {
                        if (mParent != null)
                        {
                            mParent.mNewBarcodeScannedFromItemPage = true;
                            mParent.mBarcode = m.Value;
                            Navigation.PopAsync(true);
                        }
                    }
                });
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Runs on every appearance: scanner hand-off, search, item display, then label formats.
        /// </summary>
        protected override async void OnAppearing()
		{
			base.OnAppearing();

			EnableZebraScanner();

			CheckPointSearchResults searchResult = await mItemClient.SearchForScannedItem(this.Barcode);
			
			// A null items list marks a failed search; its error text is shown and the page is
			// popped.
			if (searchResult.items != null) {
				if (searchResult.items.Count == 0) { 
					mItem = null;
				} else if (searchResult.items.Count == 1) {
					mItem = searchResult.items [0];
				} else {
					
					//Produktsökningen gav fler än ett svar.
					String[] items = new String[searchResult.items.Count];
					Dictionary<String, CheckPointItem> data = new Dictionary<String,CheckPointItem>();
					int i = 0;
					foreach (CheckPointItem item in searchResult.items)
					{
						// Items whose number is longer than 8 characters are listed by name only.
						// Others get the number in parentheses in front.
						if (item.item.ItemNumber.Count() > 8)
						{
							if (item.item.ArticleName2 != null && item.item.ArticleName2 != "")
							{
								items[i] = item.item.ArticleName + " - " + item.item.ArticleName2;
							} else {
								items[i] = item.item.ArticleName;
							}
						} else {
							String articleNumberToShow = item.item.ItemNumber;
							if (articleNumberToShow.Length > 8)
							{
								articleNumberToShow = articleNumberToShow.Substring(0, 8);
							}
							
							if (item.item.ArticleName2 != null && item.item.ArticleName2 != "")
							{
								items[i] = "(" + articleNumberToShow + ") " + item.item.ArticleName + " - " + item.item.ArticleName2;
							} else {
								items[i] = "(" + articleNumberToShow + ") " + item.item.ArticleName;
							}
						}
						// The display text is the key, so two hits with identical text map to the
						// later one.
						data[items[i]] = item;
						i++;
					}
					
					var action = await DisplayActionSheet(AppResources.MoreThanOneProductWasFound, AppResources.Cancel, null, items);
					// Cancelling the sheet leaves mItem as the empty item created with the page, which
					// is reported as an unknown barcode below.
					if (action != null && action != AppResources.Cancel)
					{
						// The chosen text is one of the keys built above, so the lookup finds its
						// item.
						mItem = data[action];
					}
					
					
				}
			} else {
				await DisplayAlert (AppResources.AnErrorOccured, searchResult.errorMessage.ERROR, AppResources.ScanAgain);
				await Navigation.PopAsync();
				return;
			}
			
			if (mItem != null && mItem.item != null && mItem.errorMessage == null) {
				displayItemData ();
			} else {
                await DisplayAlert (AppResources.UnknownBarcode, AppResources.BarcodeNotFound, AppResources.ScanAgain);
				await Navigation.PopAsync();
			}

			// Get a list of label formats for the buttons below
			mLabelFormatList = await mMasterClient.LookupLabelFormats();
			LabelFormatPicker.Title = AppResources.SelectLabelFormat;
			foreach (var format in mLabelFormatList.labels)
			{
				LabelFormatPicker.Items.Add(format.description + " (" + format.printer + ")" );
			}
			// Setting the index raises LabelFormatPicker_SelectedIndexChanged, which selects the
			// first format.
			LabelFormatPicker.SelectedIndex = 0; // Default to first printer

		}


		/// <summary>
		/// Stops the scanner hand-off so that scans go elsewhere once the page is covered or
		/// closed.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			DisableZebraScanner();
		}

		/// <summary>
		/// Selects the whole count so that typing replaces it.
		/// </summary>
		void NumberOfLabels_Focused(System.Object sender, Microsoft.Maui.Controls.FocusEventArgs e)
		{
			NumberOfLabels.CursorPosition = 0;
			NumberOfLabels.SelectionLength = NumberOfLabels.Text.Length;
		}

		/// <summary>
		/// Picker rows were added in the order of mLabelFormatList.labels, so the index addresses
		/// the same format.
		/// </summary>
		void LabelFormatPicker_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			if (LabelFormatPicker != null)
			{
				if (LabelFormatPicker.SelectedIndex == -1)
				{
					mSelectedFormat = null;
				} else {
					mSelectedFormat = mLabelFormatList.labels[LabelFormatPicker.SelectedIndex];
				}
			}
		}

		/// <summary>
		/// Strips separators so the count stays a whole number. Reassigning Text runs this handler
		/// once more with text that is already stripped, which ends the cycle.
		/// </summary>
		void NumberOfLabels_TextChanged(System.Object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
		{
			if (NumberOfLabels != null)
			{
				string numberOfLabels = NumberOfLabels.Text.Replace(",", "").Replace(".", "");
				NumberOfLabels.Text = numberOfLabels;
			}
		}

		/// <summary>
		/// Asks for confirmation, then orders labels for the item's responsId. An empty count
		/// becomes "1". XX, FF and PP in the message resource are replaced by the count, the format
		/// description and the printer.
		/// </summary>
		async void PrintLabelsButton_Clicked(System.Object sender, System.EventArgs e)
		{
			if (mSelectedFormat != null) // Verify that user actually selected a label
			{
				String format = mSelectedFormat.format;
				String formatDescription = mSelectedFormat.description;
				String printer = mSelectedFormat.printer;
				String numberOfLabels = NumberOfLabels.Text.Replace(",", "").Replace(".", "");
				if (numberOfLabels == "") {
					numberOfLabels = "1";
					NumberOfLabels.Text = "1";
				}
				var msg = AppResources.SendLabelJobMessage.Replace("XX", numberOfLabels).Replace("FF", formatDescription).Replace("PP", printer);
				bool answer = await DisplayAlert (AppResources.SendLabelJobTitle,msg, AppResources.Yes,AppResources.No);
				if (answer) 
				{
					var result = await mMasterClient.OrderLabels(mItem.item.responsId, format, numberOfLabels);
					if (result.error == null)
					{
						await DisplayAlert (AppResources.LabelJobOrderedTitle, AppResources.LabelJobOrderedMessage, "OK");
					} else {
						await DisplayAlert (AppResources.PriceUpdateFailed, result.error, "OK");
					}
				}
			}
		}

		/// <summary>
		/// Fills every field from mItem.item, so it must be called only when that item is non-null.
		/// </summary>
		private void displayItemData()
		{
			// Cleared first so the field stays empty when the item has neither a dineout price nor
			// an original price.
			DiscountPrice.Text = "";
			CheckPoint.CheckPointJsonItem item = mItem.item;
			
			if (item.ImageURL != null && item.ImageURL != "" && mShowImages) {
				ProductImage.Source = item.ImageURL;
			}
				
			//Grundinfo för artikeln
			ArticleName.Text = item.ArticleName;
				
			
			
			if (item.Price != null) {
				// Converts "12.00" to "12,00", then "12", then with EUR "€12/" plus the selected
				// unit type.
				Price.Text = setPriceText((item.Price).Replace(".",",").Replace(",00","")) + "/" + item.selectedunittype;
			} else {
				Price.Text = "0,00/" + item.selectedunittype;
			}
				
			// This setting is compared with "true", unlike ShowProductImages, which uses "1". When
			// it is off, the cost is masked as "***".
			if (mSettings.getSetting ("ShowCostPrice", "false") == "true") {
				if (item.CostPrice != null) {
					CostPrice.Text = setPriceText((item.CostPrice).Replace(".",",").Replace(",00",""));
				} else {
					CostPrice.Text = "0,00";
				}
			} else {
				CostPrice.Text = "***";
			}
				
			// Falls back from the second name to an item number shorter than 13 characters, then
			// to the barcode.
			if (item.ArticleName2 != null && item.ArticleName2 != "") {
				Text2.Text = item.ArticleName2;
			} else if (item.ItemNumber != null && item.ItemNumber.Length < 13) {
				Text2.Text = item.ItemNumber;
			} else {
				Text2.Text = item.Barcode;
			}
				
			//Rea eller extrapris
			if (item.DineoutPrice != null && item.DineoutPrice != "") {
				DiscountPrice.Text = setPriceText((item.DineoutPrice).Replace(".",",").Replace(",00",""));
			} else if (item.OriginalPrice != null && item.OriginalPrice != "") {
				DiscountPrice.Text = setPriceText((item.OriginalPrice).Replace(".",",").Replace(",00",""));
			}
				
			//Extra fälten

			if (item.ArticleHierarchyId != null && item.ArticleHierarchyId != "") {
				Category.Text = item.ArticleHierarchyId + ": " + item.ArticleHierarchyName;
			} else {
				Category.Text = item.ArticleHierarchyName;
			}
				
			if (item.BrandName != "") {
				Brand.Text = item.BrandName;
			} else {
				Brand.Text = "--";
			}
				
			// Only "0" counts as orderable. Any other value, null included, is shown as Expired in
			// red.
			if (item.orderingstatus == "0") {
				OrderingStatus.Text = "OK";
				OrderingStatus.TextColor = Colors.Black;
			} else {
				OrderingStatus.Text = AppResources.Expired;
				OrderingStatus.TextColor = Colors.Red;
			}
				
				
			StockQuantity.Text = item.AvailableStock;
				
				
			// The stock location is appended in parentheses after the quantity.
			if (item.StockLocation != null && item.StockLocation != "")
			{
				StockQuantity.Text = StockQuantity.Text + " (" + item.StockLocation + ")";
			}
				
			if (item.SupplierName != null && item.SupplierName != "") {
				Supplier.Text = item.SupplierName;
				SupplierRef.Text = item.OrderingNumber;
			} else {
				Supplier.Text = "--";
				SupplierRef.Text = item.OrderingNumber;
			}
				
				
			UnitType.Text = item.unittype;
				
			// Shows "min/max" only when both values are non-empty, otherwise only the minimum.
			if (item.minStock != "" && item.maxStock != "") {
				MinMaxStock.Text = item.minStock + "/" + item.maxStock;
			} else {
				MinMaxStock.Text = item.minStock;
			}
	
		}
		
	}
}
