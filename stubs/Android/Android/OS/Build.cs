// Stands in for Android.OS.Build (Mono.Android): the Android version the stand-in reports
// (API 33, Android 13, as DeviceInfo says too).
namespace Android.OS;

public enum BuildVersionCodes
{
    Tiramisu = 33,
}

public static class Build
{
    public static class VERSION
    {
        public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
    }
}
