// Stands in for AndroidX.Core.App.ActivityCompat (AndroidX Core binding). A permission request
// is answered at once, as a user refusing it would: the activity's OnRequestPermissionsResult
// gets Denied for each permission, on the UI thread.
using Android.App;
using Android.Content.PM;

namespace AndroidX.Core.App;

public class ActivityCompat : AndroidX.Core.Content.ContextCompat
{
    public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;

    public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
    {
        var results = permissions.Select(_ => Permission.Denied).ToArray();
        UiLooper.Main.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
    }
}
