/*
 * Contract for a barcode source that reports scans through an event.
 */
using System;
namespace BrimeRia
{
    public interface HIDScanner
    {
        event EventHandler<HIDScanEventArgs> OnBarcodeScanned;
    }
}
