using Android.App;
using Android.Content;

namespace BrimeRia.Droid
{
    /// <summary>
    /// The handheld's built-in Zebra scanner, driven through the DataWedge intent API: reads
    /// reach the app as keystrokes (MainActivity.DispatchKeyEvent), and Enable/Disable switch the
    /// scanner input plug-in on and off.
    /// </summary>
    public class Scanner_Android : Scanner
    {
        const string DataWedgeAction = "com.symbol.datawedge.api.ACTION";
        const string ScannerInputPlugin = "com.symbol.datawedge.api.SCANNER_INPUT_PLUGIN";
        const string SoftScanTrigger = "com.symbol.datawedge.api.SOFT_SCAN_TRIGGER";

        ScannerConfig mConfig = new ScannerConfig();

        public bool IsEnabled { get; private set; }

        public void Read()
        {
            if (mConfig.Trigger == TriggerType.SOFT)
            {
                send(SoftScanTrigger, "START_SCANNING");
            }
        }

        public void Enable()
        {
            send(ScannerInputPlugin, "ENABLE_PLUGIN");
            IsEnabled = true;
        }

        public void Disable()
        {
            send(ScannerInputPlugin, "DISABLE_PLUGIN");
            IsEnabled = false;
        }

        public void SetConfig(ScannerConfig a_config)
        {
            mConfig = a_config;
        }

        void send(string extra, string value)
        {
            Intent intent = new Intent(DataWedgeAction);
            intent.PutExtra(extra, value);
            Android.App.Application.Context.SendBroadcast(intent);
        }
    }
}
