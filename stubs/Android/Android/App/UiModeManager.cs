// Stands in for Android.App.UiModeManager (Mono.Android). Nothing here is themed, so the night
// mode the app asks for changes nothing.
namespace Android.App;

public sealed class UiModeManager
{
    internal static readonly UiModeManager Instance = new();

    UiModeManager() { }

    public void SetApplicationNightMode(int mode)
    {
    }
}
