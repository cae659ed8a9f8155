/*
 * Shows the outgoing transfers for the user name and stock location saved in settings, as summary
 * rows in a list view. OnAppearing loads the localized texts and starts the fetch. Tapping a row,
 * or the show menu item, finds the matching transfer in mCounts by GUID and opens it in a
 * CountPage with item editing turned off. Delete asks for confirmation, deletes through the
 * transfers client and then reloads the list.
 */
using BrimeRia.Resources.Strings;
using System.Collections.ObjectModel;
using Utilities;
using CheckPoint;

namespace BrimeRia;

public partial class OutgoingTransfersPage : ContentPage
{
	private string SendMessageTitle;
	private string SendMessageText;
	/// <summary>
	/// Set in OnAppearing, so OnDelete relies on the page having appeared first.
	/// </summary>
	private string DeleteMessageTitle;
	private string DeleteMessageText;
	private string referencePrefix;

	public ObservableCollection<ListItemCount> DisplayCounts { get => displayCounts; }
	public CountMode mCountMode = CountMode.StoreTransfer;
	private SettingService mSettings = new SettingService();

	/// <summary>
	/// Raw transfers from the last fetch; getCount resolves list rows against this list, so both
	/// collections are rebuilt together.
	/// </summary>
	public List<ItemCount> mCounts = new List<ItemCount>();
	private ObservableCollection<ListItemCount> displayCounts = new ObservableCollection<ListItemCount>();
	private StoreTransfersClient mTransfersClient = new StoreTransfersClient();
		
	public OutgoingTransfersPage()
	{
		InitializeComponent();
	}

	private async void updateCountList()
	{
		// Cleared before the await, so the list stays empty while the fetch runs.
		DisplayCounts.Clear();
		string username = mSettings.getSetting("ItemUserName", "");
		string storeCode = mSettings.getSetting("ItemStockLocation", "");

		mCounts = await mTransfersClient.getOutgoingTransfers(username, storeCode);
		foreach (ItemCount c in mCounts)
		{
			ListItemCount item = new ListItemCount();
			item.GUID = c.guid;
			item.CountName = c.reference;
			// In StoreTransfer mode the target store is appended: reference "T1" with target "S5"
			// becomes "T1 -> S5", and a null or empty target gives "T1 -> ??".
			if (mCountMode == CountMode.StoreTransfer)
			{
				if (c.targetStore != null && c.targetStore != "")
				{
					item.CountName += " -> " + c.targetStore;
				}
				else
				{
					item.CountName += " -> ??";
				}
			}
			item.TimeStamp = c.timeCreated;
			int totalItems = 0;
			foreach (ItemCountRow row in c.items)
			{
				totalItems += row.itemCount;
			}
			// Gives the row count, then the summed itemCount; rows with counts 3 and 4 give
			// "2…7…".
			item.Details = c.items.Count.ToString() + AppResources.NumberOfProductsInCount + totalItems.ToString() + AppResources.NumberOfItemsInCount;
			item.TimeStamp = c.timeCreated;
			DisplayCounts.Add(item);
		}
		// Swaps the empty-state label and the list, depending on whether any transfers came back.
		if (DisplayCounts.Count > 0)
		{
			NoCountsLabel.IsVisible = false;
			CountList.IsVisible = true;
			CountList.ItemsSource = DisplayCounts;
		}
		else
		{
			NoCountsLabel.IsVisible = true;
			NoCountsLabel.Text = AppResources.NoOutgoingTransfersFound;
			CountList.IsVisible = false;
		}
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
		NoCountsLabel.Text = AppResources.LookingForOutgoingTransfers;
		DeleteMessageTitle = AppResources.TransferDeleteTitle;
		DeleteMessageText = AppResources.TransferDeleteMessage;
		SendMessageTitle = AppResources.TransferSendTitle;
		SendMessageText = AppResources.TransferSendMessage;
		referencePrefix = AppResources.TransferReference;

		Title = AppResources.OutgoingTransfersTitle;

        updateCountList();
	}

	public async void OnShow(object sender, EventArgs e)
	{
		var mi = ((MenuItem)sender);
		ListItemCount listCount = (ListItemCount)mi.CommandParameter;
		// Null when the GUID is not in mCounts, and then nothing opens.
		ItemCount count = getCount(listCount.GUID);
		if (count != null)
		{
			var page = new CountPage();
			page.mCount = count;
			page.mCountMode = this.mCountMode;
			page.mCountStore = new ItemCountStore(CountMode.NotDefined);
			page.mAllowItemEditing = false;
			await Navigation.PushAsync(page);
		}
	}

	public async void OnDelete(object sender, EventArgs e)
	{
		var mi = ((MenuItem)sender);
		bool delete = await DisplayAlert(DeleteMessageTitle, DeleteMessageText, AppResources.Yes, AppResources.No);
		if (delete) 
		{
			ListItemCount listCount = (ListItemCount)mi.CommandParameter;
			await mTransfersClient.deleteStoreTransfer(listCount.GUID);
			// Fetches again so the deleted transfer leaves the list.
			updateCountList();
		}
	}

	void SetInputEnabled(bool enabled)
	{
		// Marshals the change onto the UI thread, whatever thread calls this.
		MainThread.BeginInvokeOnMainThread(()  =>
		{
			CountList.IsEnabled = enabled;
		});
	}

	ItemCount getCount(string id)
	{
		// Returns the first transfer with an equal guid, or null if none matches.
		foreach (ItemCount itc in mCounts)
		{
			if (itc.guid == id)
			{
				return itc;
			}
		}
		return null;
	}

	public async void Count_Tapped(object sender, ItemTappedEventArgs e)
	{
		ListItemCount listCount = (ListItemCount)e.Item;
		ItemCount count = getCount(listCount.GUID);
		if (count != null)
		{
			var page = new CountPage();
			page.mCount = count;
			page.mCountMode = this.mCountMode;
			page.mCountStore = new ItemCountStore(CountMode.NotDefined);
			page.mAllowItemEditing = false;
			await Navigation.PushAsync(page);
		}
	}
}
