/*
 * Android implementation of the barcode scanner interface that turns each code passed to
 * barcodeScanned into an OnBarcodeScanned event, and nothing when no handler is subscribed.
 */
using Android.Content;
using Android.Content.Res;
using Android.OS;
using System;

namespace BrimeRia.Droid
{
    public class HIDScanner_Android : BrimeRia.HIDScanner
    {
		/// <summary>
		/// Each new instance replaces this shared reference.
		/// </summary>
		public static HIDScanner_Android Current;

		public HIDScanner_Android()
		{
			Current = this;
		}

		public event EventHandler<HIDScanEventArgs> OnBarcodeScanned;

		public void barcodeScanned(string codeScanned) {
			if (OnBarcodeScanned != null) OnBarcodeScanned(this, new HIDScanEventArgs(codeScanned));
		}
	}
}
