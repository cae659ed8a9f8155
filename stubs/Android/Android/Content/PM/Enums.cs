// Stands in for the Android.Content.PM enums of Mono.Android that the app names
// (LaunchMode, ConfigChanges, ScreenOrientation, Permission), with Android's values.
namespace Android.Content.PM;

public enum LaunchMode
{
    SingleTask = 2,
}

[Flags]
public enum ConfigChanges
{
    Orientation = 0x80,
    ScreenLayout = 0x100,
    UiMode = 0x200,
    ScreenSize = 0x400,
    SmallestScreenSize = 0x800,
    Density = 0x1000,
}

public enum ScreenOrientation
{
    Unspecified = -1,
    FullUser = 13,
}

/// <summary>The result of a permission check: Android's PackageManager.PERMISSION_GRANTED / _DENIED.</summary>
public enum Permission
{
    Denied = -1,
    Granted = 0,
}
