using System;

namespace BrimeRia
{
    /// <summary>
    /// Carries the code that an HID scanner read.
    /// </summary>
    public class HIDScanEventArgs : EventArgs
    {
        public string Barcode { get; }

        public HIDScanEventArgs(string aBarcode)
        {
            Barcode = aBarcode;
        }
    }

    /// <summary>
    /// The settings handed to a Scanner; the trigger says whether the hardware key or the app
    /// starts a read.
    /// </summary>
    public class ScannerConfig
    {
        public TriggerType Trigger { get; set; } = TriggerType.HARD;
    }
}
