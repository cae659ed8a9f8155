// Stands in for Android.Content.Context (Mono.Android): the system services the app asks for.
using Android.App;
using Android.Locations;

namespace Android.Content;

public abstract class Context
{
    public const string UiModeService = "uimode";
    public const string LocationService = "location";

    /// <summary>
    /// Returns the stand-in service for the name (UiModeManager, LocationManager), or null for a
    /// service this machine does not have.
    /// </summary>
    public virtual object? GetSystemService(string name) => name switch
    {
        UiModeService => UiModeManager.Instance,
        LocationService => LocationManager.Instance,
        _ => null,
    };

    /// <summary>Sends a broadcast. No receiver (such as Zebra's DataWedge) runs here: it goes nowhere.</summary>
    public virtual void SendBroadcast(Intent intent)
    {
    }
}
