// Stands in for AndroidX.Core.Content.ContextCompat (AndroidX Core binding). No runtime
// permission is ever granted here (no Bluetooth, location or camera), so every check says Denied.
using Android.Content;
using Android.Content.PM;

namespace AndroidX.Core.Content;

public class ContextCompat
{
    public static Permission CheckSelfPermission(Context context, string permission) => Permission.Denied;
}
