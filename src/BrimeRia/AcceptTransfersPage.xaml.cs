#pragma warning disable CS0108 // Member hides inherited member; missing new keyword

using System;
using System.Collections.Generic;
using CheckPoint;
using BrimeRia.Resources.Strings;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Utilities;

namespace BrimeRia;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AcceptTransfersPage : ContentPage
{
	private ItemCountStore mCountStore;
	private BOSearchClient mItemClient;
	private string mStoreID;
	private string mUserName;
	private string mPassword;
	private string mStockLocation;

	string SendMessageTitle;
	string SendMessageText;
	string DeleteMessageTitle;
	string DeleteMessageText;
	string referencePrefix;

	public CountMode mCountMode = CountMode.AcceptTransfers;
	private SettingService mSettings = new();
	public List<ItemCount> mCounts = new List<ItemCount>();
	private System.Collections.ObjectModel.ObservableCollection<ListItemCount> displayCounts = new System.Collections.ObjectModel.ObservableCollection<ListItemCount>();
	private StoreTransfersClient mTransfersClient = new StoreTransfersClient();

	public System.Collections.ObjectModel.ObservableCollection<ListItemCount> DisplayCounts 
	{ 
		get 
		{
			return displayCounts;
		}
		set 
		{ 
			displayCounts = value;
		}
	}

	//====================
	// Constructor
	//====================
	public AcceptTransfersPage()
	{
		InitializeComponent();

		Title = AppResources.AcceptTransfersTitle;

		// create data store for lists
		mCountStore = new ItemCountStore(CountMode.AcceptTransfers);
		mCounts = mCountStore.getCounts();

		// get settings
		mStoreID		= mSettings.getSetting("ItemStoreNumber", "");
		mUserName 		= mSettings.getSetting("ItemUserName", "");
		mPassword 		= mSettings.getSetting("ItemPassword", "");
		mStockLocation 	= mSettings.getSetting("ItemStockLocation", "");

		var dalviliaLoginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");
		var subUserName 	= mSettings.getSetting("SubUserName", "");

		// create http handler
		mItemClient = new DalviliaRestClient(dalviliaLoginType, mUserName, subUserName, mPassword, mStockLocation, mStoreID, AppResources.DalviliaAllShops);
	}

	//====================
	// Helpers
	//====================
	private async void updateCountList()
	{
		try
		{
			DisplayCounts.Clear();

			// Create temporary collection of formated information to show in list
			List<ListItemCount> lCounts = new List<ListItemCount>();

			// From the transfers service (only executes if there is a network connection and it has succeeded)
			string userName = mSettings.getSetting("ItemUserName", "");
			
			System.Console.WriteLine("Accept: Looking up transfer requests to stock location " + mStockLocation);
			// Asks the transfers service for requests waiting at this store's stock location. Only
			// requests whose guid the local store does not already hold are added below, so local
			// edits to a known transfer are kept and never overwritten by the server copy.
			List<ItemCount> requests = await mTransfersClient.getTransferRequests(userName, mStockLocation);
			System.Console.WriteLine("Accept: Got " + requests.Count + " waiting requests");
			
			foreach (ItemCount item in requests)
			{
				// Look up count in store by id
				if (mCountStore.getCount(item.guid) == null)
				{
					// Transfer request not in store, save it as item count
					System.Console.WriteLine("Accept: Saving count with id " + item.guid);
					mCountStore.addCount(item);
				}
			}

			// Re-read after adding so the list, and getCount used by the row actions, see the
			// newly saved requests.
			mCounts = mCountStore.getCounts();

			// List all stored counts
			System.Console.WriteLine("Accept: mCounts has " + mCounts.Count + " counts");
			
			foreach (ItemCount count in mCounts)
			{
				ListItemCount item = new ListItemCount();

				// Store guid
				item.GUID = count.guid;

				// Reference
				item.CountName = count.reference;
				if (count.targetStore != null && count.targetStore != "")
				{
					item.CountName += " -> " + count.targetStore;
				}
				else
				{
					item.CountName += " -> ??";
				}

				// Parse delivery date as timestamp
				System.DateTime theDate = DateTime.Now;
				// If the date is missing or not in yyyyMMdd form, TryParseExact sets theDate to
				// DateTime.MinValue rather than keeping Now, so the row shows 01.01.0001 and sorts
				// first. Example: "20240315" becomes 15.03.2024.
				System.DateTime.TryParseExact(count.deliveryDate, "yyyyMMdd", null, System.Globalization.DateTimeStyles.AssumeLocal, out theDate);

				item.TimeStamp = theDate.ToString("dd.MM.yyyy"); // theDate is in local time here

				// Counts
				int countQuantity = 0;
				int itemQuantity = 0;
				item.Status = count.transferRequestStatus;
				
				// Loop count to total up counted(goods in) and expected
				foreach (ItemCountRow row in count.items)
				{
					// itemCount is the quantity received and expectedCount the quantity sent, so
					// the row shows received/expected. Example: rows (2 of 3) and (0 of 5) give "2
					// ... 2/8 ...".
					itemQuantity 	+= row.itemCount;
					countQuantity 	+= row.expectedCount;
				}
				
				item.Details = count.items.Count.ToString() + 
							   AppResources.NumberOfProductsInCount + 
							   itemQuantity.ToString() + "/" + countQuantity.ToString() + 
							   AppResources.NumberOfItemsInCount;

				// Finished editing temporary count
				lCounts.Add(item);
			} // foreach (ItemCount count in mCounts)

			// Present counts found
			if (lCounts.Count > 0)
			{
				NoCountsLabel.IsVisible = false;
				CountList.IsVisible = true;
				// Sort counts according to timestamp, ascending
				lCounts.Sort(delegate(ListItemCount p, ListItemCount q)
				{
					// The sort key is the formatted display string parsed back, so the order is by
					// day only, and rows on the same day have no fixed order because List.Sort is
					// not stable.
					System.DateTime.TryParseExact(p.TimeStamp, "dd.MM.yyyy", null, System.Globalization.DateTimeStyles.None, out DateTime pDate);
					System.DateTime.TryParseExact(q.TimeStamp, "dd.MM.yyyy", null, System.Globalization.DateTimeStyles.None, out DateTime qDate);
					return pDate.CompareTo(qDate);
				});

				// A new collection is assigned and bound again, so the Clear above only empties
				// the old one until this point.
				DisplayCounts = new System.Collections.ObjectModel.ObservableCollection<ListItemCount>(lCounts);
				CountList.ItemsSource = DisplayCounts;
			}
			else
			{
				NoCountsLabel.IsVisible = true;
				NoCountsLabel.Text = AppResources.NoTransferOrdersFound;
				CountList.IsVisible = false;
			}
		} 
		catch (Exception ex) // Error 
		{
			await DisplayAlert(	AppResources.AnErrorOccured, 
								ex.Message, 
								AppResources.OK);
		}
	}

	//================
	// Event Handlers
	//================

	protected override async void OnAppearing()
	{
		base.OnAppearing();

		NoCountsLabel.Text = AppResources.LookingForIncomingTransfers;
		
		DeleteMessageTitle 	= AppResources.TransferDeleteTitle;
		DeleteMessageText 	= AppResources.TransferDeleteMessage;
		SendMessageTitle 	= AppResources.TransferAcceptTitle;
		SendMessageText 	= AppResources.TransferAcceptMessage;
		referencePrefix 	= AppResources.TransferReference;
		
		Title				= AppResources.AcceptTransfersTitle;

		// Not awaited: the list loads in the background while reason codes are fetched, and any
		// error from the load is shown by updateCountList's own catch.
		updateCountList();
		
		// get reason codes from dalvilia for store transfer
		await mItemClient.GetReasonCodes();
	} // OnAppearing

	// Accept transfer when holding down - contextaction
	public async void OnAccept(object sender, EventArgs e)
	{
		MenuItem mi 		= ((MenuItem)sender);
		ListItemCount count = (ListItemCount)mi.CommandParameter;

		ItemCount? c = getCount(count.GUID);

		if (c != null)
		{
			// tempC is a copy read from the store, so this suffix goes out with the sent count only
			// and never onto c or the stored count.
			ItemCount tempC = mCountStore.getCount(c.guid);
			tempC.reference += " (" + c.sendingStore + " -> " + c.targetStore + ")";

			string sendMessage = SendMessageText + c.sendingStore + "?";
			
			if (await DisplayAlert(	SendMessageTitle,
									sendMessage,
									AppResources.Yes,
									AppResources.No))
			{
				SendResult r = new SendResult();
				try
				{
					// Turns off the list while sending so the same transfer cannot be accepted
					// twice at once. It is turned back on in both the success and exception paths.
					SetInputEnabled(false);

					// 1 marks the transfer as accepted. It is set before sending so that both the
					// back-office send and the status update below carry it. A stored count that has
					// it already was sent by an earlier accept whose status update failed.
					bool sent = tempC.transferStatus == (int)TransferStatus.Accepted;
					c.transferStatus = tempC.transferStatus = (int)TransferStatus.Accepted;
					if (!sent)
						r = await mItemClient.sendCount(mCountMode, tempC);
					
					SetInputEnabled(true);
					
					if (r.result)
					{
						// Success, stored as accepted first so nothing that fails below sends it again
						mCountStore.updateCount(c, false);
						await DisplayAlert(	AppResources.SendingSucceededTitle, 
											AppResources.SendingSucceededMessage, 
											AppResources.OK);
						
						// Update store transfer status
						r = await mTransfersClient.updateStoreTransfer(c.guid, c.transferStatus);
						
						// Remove count from store once the status is updated, don't use count anymore, fetch new later
						if (r.result)
							mCountStore.removeCount(c.guid);
						else
							await DisplayAlert(	AppResources.SendingFailedTitle, 
												AppResources.SendingFailedMessage + ": " + r.message, 
												AppResources.OK);

						updateCountList();
					}
					else
					{
						c.transferStatus = (int)TransferStatus.New;
						await DisplayAlert(	AppResources.SendingFailedTitle, 
											AppResources.SendingFailedMessage + ": " + r.message, 
											AppResources.OK);
					}
				} // try
				catch (Exception ex) // Error or timeout
				{
					SetInputEnabled(true);

					await DisplayAlert(	AppResources.SendingFailedTitle, 
										ex.Message, 
										AppResources.OK);
				}
			} // if user pressed Yes (not No)
		} // if (c != null)
	}

	// Display header - contextaction
	public async void OnShow(object sender, EventArgs e)
	{
		MenuItem mi 		= ((MenuItem)sender);
		ListItemCount count = (ListItemCount)mi.CommandParameter;

		ItemCount? c = getCount(count.GUID);

		if (c != null)
		{
			AcceptTransferPage addPage = new AcceptTransferPage();

			addPage.mCount = c;
			addPage.mCountMode = mCountMode;

			// Use same store instance in both places for our relation with count in list
			addPage.mCountStore = mCountStore;

			// The shown page gets the same store instance, so changes made there are seen in this
			// list when it reloads on OnAppearing.
			await Navigation.PushAsync(addPage);
		}
	}

	// Delete transfer in list - contextaction
	public async void OnDelete(object sender, EventArgs e)
	{
		MenuItem mi = ((MenuItem)sender);
		if (await DisplayAlert(	DeleteMessageTitle, 
								DeleteMessageText,
								AppResources.Yes,
								AppResources.No))
		{
			ListItemCount count = (ListItemCount)(mi.CommandParameter);

			// Delete count
			await mTransfersClient.deleteTransferRequest(count.GUID);
			mCountStore.removeCount(count.GUID);

			updateCountList();
		}
	}

	//==============
	// Helpers
	//==============
	// Called with true/false from different threads, run on main thread
	private void SetInputEnabled(bool enabled)
	{
		// Event handlers can resume off the UI thread after awaits, and the control may only be
		// changed on the main thread.
		MainThread.BeginInvokeOnMainThread(() =>
		{
			CountList.IsEnabled = enabled;

			return;
		});
	}

	// Find count by id
	private ItemCount? getCount(string id)
	{
		// Looks only in mCounts as last loaded, so a GUID from a row built before a reload gives
		// null and the action does nothing.
		foreach (ItemCount count in mCounts)
		{
			if (count.guid == id)
			{
				return count;
			}
		}
		return null;
	}

	// Tapped on message
	public async void Count_Tapped(object sender, ItemTappedEventArgs e)
	{
		ListItemCount count = (ListItemCount)e.Item;

		ItemCount? c = getCount(count.GUID);

		if (c != null)
		{
			// Pass count to next page
			AcceptTransferPage addPage = new AcceptTransferPage();

			addPage.mCount = c;
			addPage.mCountMode = mCountMode;

			// Use same store instance in both places for our relation with count in list
			addPage.mCountStore = mCountStore;

			await Navigation.PushAsync(addPage);
		}
	}
} // public partial class AcceptTransfersPage : ContentPage
