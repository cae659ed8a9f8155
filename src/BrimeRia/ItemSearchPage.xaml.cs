using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using LorvoTixMaui.Utilities;
using System;
using Microsoft.Maui.Controls;

namespace BrimeRia;

/// <summary>
/// The "Item scan" module: a barcode from the handheld's scanner, the camera or the keyboard
/// opens the item in ItemViewPage.
/// </summary>
public partial class ItemSearchPage : ContentPage
{
	/// <summary>
	/// Set by ItemViewPage when another item is scanned there; that item opens on return.
	/// </summary>
	public bool mNewBarcodeScannedFromItemPage = false;
	public string mBarcode;

	public ItemSearchPage()
	{
		InitializeComponent();
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
		EnableZebraScanner();

		if (mNewBarcodeScannedFromItemPage)
		{
			mNewBarcodeScannedFromItemPage = false;
			handleScan(mBarcode);
		}
	}

	protected override void OnDisappearing()
	{
		base.OnDisappearing();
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
			WeakReferenceMessenger.Default.Register<BarcodeScannedMessage>(this, (r, m) =>
			{
				handleScan(m.Value);
			});
		}
		catch (Exception)
		{
		}
	}

	private async void ScanButton_Clicked(object sender, EventArgs e)
	{
		try
		{
			// The popup returns null when closed without a scan.
			var result = await this.ShowPopupAsync(new ScannerPopUp()) as string;
			if (result != null)
			{
				handleScan(result);
			}
		}
		catch (Exception)
		{
		}
	}

	private void BarcodeEntry_Completed(object sender, EventArgs e)
	{
		string barcode = BarcodeEntry.Text?.Trim();
		BarcodeEntry.Text = "";
		if (!string.IsNullOrEmpty(barcode))
		{
			handleScan(barcode);
		}
	}

	/// <summary>
	/// A markdown label's QR code "969.item.type.value" looks up its item. A 13-digit code
	/// starting 20-25 is a price code: its item is "20" plus the six digits after the prefix, and
	/// ItemViewPage computes the price from the whole code.
	/// </summary>
	private async void handleScan(string barcode)
	{
		if (barcode.StartsWith("969."))
		{
			barcode = barcode.Split('.')[1];
		}
		mBarcode = barcode;
		ItemViewPage page = new ItemViewPage();
		page.mParent = this;
		page.Barcode = barcode;
		if (barcode.Length == 13 && (barcode.StartsWith("20") || barcode.StartsWith("21") || barcode.StartsWith("22") || barcode.StartsWith("23") || barcode.StartsWith("24") || barcode.StartsWith("25")))
		{
			page.PriceCode = barcode;
			page.Barcode = "20" + barcode.Substring(2, 6);
		}
		await Navigation.PushAsync(page);
	}
}
