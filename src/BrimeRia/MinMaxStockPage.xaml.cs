/*
 * Shows and edits the minimum and maximum stock of one item. The constructor reads connection
 * settings and builds the client only for the SmartStore source. OnAppearing fills both entries
 * and the title from mItem, so mItem must be assigned before the page appears. Pressing update
 * sends the barcode and the entered text to the server. When the reply is "OK", the trimmed values
 * are written into the parent page's item.
 */
using CheckPoint;
using Utilities;

namespace BrimeRia;

public partial class MinMaxStockPage : ContentPage
{
	/// <summary>
	/// Page whose item receives the values after an accepted update; when null, only the server is
	/// updated.
	/// </summary>
	public ItemViewPage mParent;
	/// <summary>
	/// Item shown here; its barcode keys the update call.
	/// </summary>
	public CheckPoint.CheckPointItem mItem;
	SettingService mSettings = new SettingService();
	private MinMaxClient mClient;
	string mServerIP;
	string mStoreID;
	string mUserName;
	string mPassword;
	string mCompany;
	string mItemSourceType;

	public MinMaxStockPage()
	{
	    InitializeComponent();
        mItemSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");
        mServerIP = mSettings.getSetting("ItemServerAddress", "");
        mStoreID = mSettings.getSetting("ItemStoreNumber", "");
        mUserName = mSettings.getSetting("ItemUserName", "");
        mPassword = mSettings.getSetting("ItemPassword", "");
        // mClient is only created for the "SmartStore" source type; with any other setting
        // UpdateButton_Pressed reports the values as not updated.
        if (mItemSourceType == "SmartStore")
        {
            mCompany = mSettings.getSetting("ItemCompany", "");
            var UsernameForRouter = mSettings.getSetting("UserNameForRouter", "");
            var PasswordForRouter = mSettings.getSetting("PasswordForRouter", "");
            bool isLocallyInstalled = false;
            // Only the exact setting "1" marks a local install; any other value, including the
            // default "0", leaves it false.
            if (mSettings.getSetting("SmartStoreIsLocallyInstalled", "0") == "1")
            {
                isLocallyInstalled = true;
            }
            mClient = new MinMaxClient(mServerIP, mUserName, mPassword, mStoreID, mCompany, UsernameForRouter, PasswordForRouter, isLocallyInstalled);
        }

	}

    protected override void OnAppearing()
    {
        base.OnAppearing();
        MinStock.Text = mItem.item.minStock;
        MaxStock.Text = mItem.item.maxStock;
        this.Title = mItem.item.ArticleName;

    }

    private void MaxStock_Completed(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Typing leaves the shared item as it is; only an update that the server accepts stores the
    /// values in it (UpdateButton_Pressed).
    /// </summary>
    private void MaxStock_TextChanged(object sender, TextChangedEventArgs e)
    {
    }

    private void MinStock_TextChanged(object sender, TextChangedEventArgs e)
    {
    }

    private async void UpdateButton_Pressed(object sender, EventArgs e)
    {
        // Entries stay disabled while the request runs so the sent values cannot change; both
        // outcomes re-enable them below.
        MinStock.IsEnabled = false;
        MaxStock.IsEnabled = false;

        // Without a client the result is null, which fails the "OK" check and shows the failure
        // message.
        var serviceCallResult = mClient != null ? await mClient.UpdateMinMaxValues(mItem.item.Barcode, MinStock.Text, MaxStock.Text) : null;

        if (serviceCallResult == "OK")
        {
            ResultLabel.Text = "Values updated successfully";

            //Make sure to store updated Min/Max values in the local memory
            if (mParent != null)
            {
                // Values are trimmed here, while the call above passed the text as entered.
                mParent.mItem.item.minStock = MinStock.Text.Trim();
                mParent.mItem.item.maxStock = MaxStock.Text.Trim();
            }
        }
        else
        {
            ResultLabel.Text = "Values were not updated, please check the network and try again";
        }
        MinStock.IsEnabled = true;
        MaxStock.IsEnabled = true;
    }
}
