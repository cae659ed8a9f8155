/*
 * Lets the user look up a scanned barcode and open an item page for it. Codes come from a camera
 * popup, from a hardware scanner through WeakReferenceMessenger, or from mBarcode handed back by
 * the item page. Each code passes through handleScan, which rewrites it and sends it to the client
 * built from saved settings. The scanner listener is enabled in OnAppearing and disabled in
 * OnDisappearing.
 */
using CheckPoint;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Maui.Views;
using LorvoTixMaui;
using LorvoTixMaui.Utilities;
using System;
using BrimeRia.Resources.Strings;
using Microsoft.Maui.Controls;

namespace BrimeRia;

public partial class AddItemMainPage : ContentPage
{
	/// <summary>
	/// Built once in the constructor, so changes to saved settings apply only to a new page.
	/// </summary>
	Utilities.CSAddItemFromMasterClient mMasterClient;
	string mServerIP;
	string mStoreID;
	string mUserName;
	string mSubUserName;
	string mPassword;
	string mCompany;
	string mItemSourceType;

    SettingService mSettings = new SettingService();
    public string mBarcode;
	bool mIsScanningWithHardwareScanner;
    /// <summary>
    /// When this is set before the page reappears, OnAppearing looks up mBarcode once and clears
    /// the flag.
    /// </summary>
    public bool mNewBarcodeScannedFromItemPage;
    public AddItemMainPage()
	{

		InitializeComponent();
		mItemSourceType = mSettings.getSetting("ItemSourceType", "SmartStore");
		mServerIP = mSettings.getSetting("ItemServerAddress", "");
		mStoreID = mSettings.getSetting("ItemStoreNumber", "");
		mUserName = mSettings.getSetting("ItemUserName", "");
		mSubUserName = mSettings.getSetting("SubUserName", "");
		mPassword = mSettings.getSetting("ItemPassword", "");
		mCompany = mSettings.getSetting("ItemCompany", "");
		string routerUserName = mSettings.getSetting("UserNameForRouter", "");
		string routerPassword = mSettings.getSetting("PasswordForRouter", "");
		bool isLocallyInstalled = false;
		// Only the exact value "1" counts as locally installed; a missing setting falls back to
		// "0".
		if(mSettings.getSetting("SmartStoreIsLocallyInstalled", "0") == "1")
		{
			isLocallyInstalled = true;
		}
		mMasterClient = new Utilities.CSAddItemFromMasterClient(mServerIP, mUserName, mPassword, mStoreID, mCompany, routerUserName, routerPassword, isLocallyInstalled);

        InstructionsLabel.Text = AppResources.AddItems_Instructions;
        Title = AppResources.AddItemsTitle;
	}
    private async void ScanButton_Clicked(object sender, EventArgs e)
    {
		try
		{
            var result = await this.ShowPopupAsync<ScannerPopUp>(new ScannerPopUp()) as string;
            // A null result skips the lookup.
            if (result != null)
            {
                handleScan(result);
            }
            
        }
        catch(Exception ex)
        {

        }
    }

	protected override void OnDisappearing()
	{
		base.OnDisappearing();

        // Stops scans from reaching handleScan while another page, such as the item page, is on
        // top.
        DisableZebraScanner();
    }
    private void DisableZebraScanner()
    {
        WeakReferenceMessenger.Default.Send(new DisableZebraMessage("Zebra disabled"));
        WeakReferenceMessenger.Default.Unregister<BarcodeScannedMessage>(this);
    }
    private void EnableZebraScanner()
    {
        try
        {
            WeakReferenceMessenger.Default.Send(new EnableZebraMessage("Zebra enabled"));

            // OnDisappearing unregisters this handler, so each appearance registers it again.
            WeakReferenceMessenger.Default.Register<BarcodeScannedMessage>(this, (r, m) =>
            {
                handleScan(m.Value);

            }); 
        }
        catch(Exception ex)
        {
        }

    }

    protected override void OnAppearing()
	{
		// Attach the default Zebra scanner to the UI
		base.OnAppearing();

		LookupLabel.Text = "";

        EnableZebraScanner();

        if (mNewBarcodeScannedFromItemPage)
        {
            mNewBarcodeScannedFromItemPage = false;
            handleScan(mBarcode);
        }
    }
    private async void handleScan(string barcode)
    {
		LookupLabel.Text = "";
        
        // mBarcode is public so the item page opened below can hand back a code scanned there.
        mBarcode = barcode;
        if (mBarcode.Length == 13)
        {
            // A 13-character code starting 20 to 25 keeps six characters after the prefix under
            // "20", so "2212345678901" becomes "20123456".
            if (mBarcode.StartsWith("20") || mBarcode.StartsWith("21") || mBarcode.StartsWith("22") || mBarcode.StartsWith("23") || mBarcode.StartsWith("24") || mBarcode.StartsWith("25"))
            {
                mBarcode = "20" + mBarcode.Substring(2, 6);
            }
        }

        Utilities.AddItemResponse response;
        // "969.ABC.1" becomes "ABC", the part after the first dot.
        if (mBarcode.StartsWith("969."))
        {
            string[] nums = mBarcode.Split('.');
            mBarcode = nums[1];
        }

        // The first rule's output has 8 characters, so this applies only to other codes:
        // "0123456789012" becomes "123456789012".
        if(mBarcode.Length == 13)
        {
            if (mBarcode.StartsWith("0"))
            {
                mBarcode = mBarcode.Substring(1,12);
            }
        }

        // A non-null error is shown and no page opens. Otherwise the message is shown and an item
        // page opens, holding this page and the rewritten barcode.
        response = await mMasterClient.AddItem(mBarcode);
        if(response.error != null)
        {
            LookupLabel.Text = response.error;
        }
        else
        {
            LookupLabel.Text = response.message;
            try
            {
                AddItemPage page = new AddItemPage(this);
                page.Barcode = mBarcode;
                await Navigation.PushAsync(page);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
