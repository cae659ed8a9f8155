/*
 * Starts the MAUI app on Android by building it through MauiProgram.CreateMauiApp, with cleartext
 * HTTP traffic allowed app-wide.
 */
using Android.App;
using Android.Runtime;

namespace BrimeRia
{
    [Application(UsesCleartextTraffic = true)]
    public class MainApplication : MauiApplication
    {
        /// <summary>
        /// The Android runtime uses this handle constructor when it creates the managed application
        /// object.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected override Microsoft.Maui.Hosting.MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
