// Stands in for Android.Locations.LocationManager (Mono.Android). This machine has no GPS, so no
// provider is enabled.
namespace Android.Locations;

public sealed class LocationManager
{
    public const string GpsProvider = "gps";

    internal static readonly LocationManager Instance = new();

    LocationManager() { }

    public bool IsProviderEnabled(string provider) => false;
}
