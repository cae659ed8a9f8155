// Stands in for the Android-only members of MAUI Essentials' Platform class:
// Platform.Init(Activity, Bundle?) and Platform.OnRequestPermissionsResult(...). net10.0's
// Essentials already has a Microsoft.Maui.ApplicationModel.Platform without them, so they are
// C# 14 static extension members, found through "using Android.App;".
using Android.Content.PM;
using Android.OS;

namespace Android.App;

public static class PlatformExtensions
{
    extension(Microsoft.Maui.ApplicationModel.Platform)
    {
        /// <summary>Installs the Essentials stand-ins (idempotent; the preferences file is read again).</summary>
        public static void Init(Activity activity, Bundle? bundle)
        {
            PlatformServices.Install();
        }

        /// <summary>Essentials' permission requests are not stood in: there is nothing to complete.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
