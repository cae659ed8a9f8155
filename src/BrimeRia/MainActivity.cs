using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using CommunityToolkit.Mvvm.Messaging;
using BrimeRia.Droid;
using LorvoTixMaui.Utilities;

namespace BrimeRia
{
    /// <summary>
    /// ConfigurationChanges lists rotation, size, density and UI mode, so these changes reach the
    /// running activity instead of recreating it, and the partly typed scan in mBarcodeScannedHere
    /// survives a rotation.
    /// </summary>
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density, ResizeableActivity = true, Label = "LORVOTIX")]
    public class MainActivity : MauiAppCompatActivity
    {
        /// <summary>
        /// Request codes pass through OnRequestPermissionsResult to tell the results apart. Each
        /// permission group needs its own distinct code.
        /// </summary>
        public const int AccessCoarseLocationPermissionRequestCode = 0;
        public const int AccessFineLocationPermissionRequestCode = 2;
        public const int BluetoothPermissionRequestCode = 1;
        private string mBarcodeScannedHere = "";

        Scanner_Android? mZebraScanner;

        /// <summary>
        /// async void means an exception thrown here cannot be awaited by the caller and goes to
        /// the synchronization context.
        /// </summary>
        protected override async void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // FullUser follows the user's rotation setting and allows all four orientations.
            RequestedOrientation = ScreenOrientation.FullUser;
            Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);

            mZebraScanner = new Scanner_Android();

            // On API 31 and above the night mode is set through UiModeManager, which applies
            // app-wide. Older versions fall back to the AppCompat default mode.
            if ((int)Build.VERSION.SdkInt >= 31)
            {
                UiModeManager uiModeManager = GetSystemService(Context.UiModeService) as UiModeManager;
                if (uiModeManager != null)
                {
                    uiModeManager.SetApplicationNightMode((int)UiModeNightMode.No);
                }
            }
            else
            {
                AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
            }
        }

        protected override void OnPostCreate(Bundle? savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);

            // Handlers are registered here, after OnCreate has created mZebraScanner. The
            // messenger holds this activity only weakly.
            WeakReferenceMessenger.Default.Register<DisableZebraMessage>(this, (r, li) =>
            {
                mZebraScanner.Disable();
            });
            WeakReferenceMessenger.Default.Register<EnableZebraMessage>(this, (r, li) =>
            {
                // The enable call is moved onto the main thread. The disable handler calls Disable
                // on whatever thread sends the message.
                Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
                {
                    mZebraScanner.Enable();
                });
            });

        }

        public override bool DispatchKeyEvent(global::Android.Views.KeyEvent e)
        {
            if (e.Action == KeyEventActions.Down)
            {
                if (e.KeyCode != Keycode.Enter)
                {
                    Char pressedKey = Convert.ToChar(e.UnicodeChar);
                    mBarcodeScannedHere += pressedKey;
                    // UnicodeChar is 0 for keys with no character, such as Shift, and that adds a
                    // '\0'. Removing it keeps only printable characters in the buffer.
                    mBarcodeScannedHere = mBarcodeScannedHere.Replace("\0", "");
                }
                else
                {
                    // Only input carrying the 999 prefix is sent on as a barcode. Any other
                    // keystrokes ending in Enter are dropped, and the key still goes to base
                    // dispatch as ordinary input.
                    if (mBarcodeScannedHere.StartsWith("999"))
                    {
                        mBarcodeScannedHere = mBarcodeScannedHere.Remove(0, 3);

                        // remove leading zero from UPC-A
                        if (mBarcodeScannedHere.Length == 13 && mBarcodeScannedHere.StartsWith("0"))
                        {
                            mBarcodeScannedHere = mBarcodeScannedHere.Substring(1, 12);
                        }

                        WeakReferenceMessenger.Default.Send(new BarcodeScannedMessage(mBarcodeScannedHere));
                    }

                    // The buffer is cleared on every Enter, whether or not a barcode was sent, so
                    // one scan never runs into the next.
                    mBarcodeScannedHere = "";
                }
            }

            // Every key event, scan keys included, still goes to base handling. Focused views may
            // see the scanned characters as well.
            return base.DispatchKeyEvent(e);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] global::Android.Content.PM.Permission[] grantResults)
        {
            // MAUI's Permissions API is forwarded the result first, so its pending RequestAsync
            // calls complete.
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        void GetAccessCoarseLocationPermission()
        {
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessCoarseLocation) == global::Android.Content.PM.Permission.Granted)
                return;

            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.AccessCoarseLocation))
            {
                // show alert requiring permission
                new Android.App.AlertDialog.Builder(this)
                    .SetTitle("Permission Required")
                    .SetMessage("BrimeRia requires permission to access your location in order to perform Bluetooth discovery. Please accept this permission to allow Bluetooth discovery to function properly.")
                    .SetPositiveButton("OK", OnPermissionRequiredDialogOkClicked)
                    .SetCancelable(false)
                    .Show();
                return;
            }

            RequestAccessCoarseLocationPermission();
        }

        void GetAccessFineLocationPermission()
        {
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.AccessFineLocation) == global::Android.Content.PM.Permission.Granted)
                return;

            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.AccessFineLocation))
            {
                // show alert requiring permission
                new Android.App.AlertDialog.Builder(this)
                    .SetTitle("Permission Required")
                    .SetMessage("BrimeRia requires permission to access your location in order to perform Bluetooth discovery. Please accept this permission to allow Bluetooth discovery to function properly.")
                    .SetPositiveButton("OK", (s, e) => RequestAccessFineLocationPermission())
                    .SetCancelable(false)
                    .Show();
                return;
            }

            RequestAccessFineLocationPermission();
        }

        /// <summary>
        /// The coarse rationale dialog's handler; the fine one asks for fine location.
        /// </summary>
        void OnPermissionRequiredDialogOkClicked(object sender, DialogClickEventArgs e)
        {
            RequestAccessCoarseLocationPermission();
        }

        void RequestAccessCoarseLocationPermission()
        {
            ActivityCompat.RequestPermissions(this, new[] { Android.Manifest.Permission.AccessCoarseLocation }, AccessCoarseLocationPermissionRequestCode);
        }

        void RequestAccessFineLocationPermission()
        {
            ActivityCompat.RequestPermissions(this, new[] { Android.Manifest.Permission.AccessFineLocation }, AccessFineLocationPermissionRequestCode);
        }

        void GetBluetoothPermission()
        {
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.BluetoothScan) == global::Android.Content.PM.Permission.Granted)
                return;

            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.BluetoothScan))
            {
                // show alert requiring permission
                new Android.App.AlertDialog.Builder(this)
                    .SetTitle("Permission Required")
                    .SetMessage("BrimeRia requires permission to scan for Bluetooth devices. Please accept this permission to allow Bluetooth discovery to function properly.")
                    .SetPositiveButton("OK", OnBluetoothPermissionRequiredDialogOkClicked)
                    .SetCancelable(false)
                    .Show();
                return;
            }

            RequestBluetoothPermission();
        }

        void RequestBluetoothPermission()
        {

            // Scan and connect are requested together under one request code, while only scan is
            // checked before asking.
            ActivityCompat.RequestPermissions(this, new[] { Android.Manifest.Permission.BluetoothScan, Android.Manifest.Permission.BluetoothConnect }, BluetoothPermissionRequestCode);
        }

        void OnBluetoothPermissionRequiredDialogOkClicked(object sender, DialogClickEventArgs e)
        {
            RequestBluetoothPermission();
        }
    }

    /// <summary>
    /// These are the Bluetooth runtime permissions for
    /// Permissions.RequestAsync&lt;BLEPermission&gt;().
    /// </summary>
    public class BLEPermission : Microsoft.Maui.ApplicationModel.Permissions.BasePlatformPermission
    {
#if ANDROID
        public override (string androidPermission, bool isRuntime)[] RequiredPermissions => new List<(string androidPermission, bool isRuntime)>
    {
        (Android.Manifest.Permission.BluetoothScan, true),
        (Android.Manifest.Permission.BluetoothConnect, true)
    }.ToArray();
#endif
    }
}
