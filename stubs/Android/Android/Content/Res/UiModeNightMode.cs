// Stands in for the night-mode values of Android's UiModeManager (MODE_NIGHT_*) that the app
// passes to UiModeManager.SetApplicationNightMode.
namespace Android.Content.Res;

public enum UiModeNightMode
{
    No = 1,
}
