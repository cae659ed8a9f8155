// Stands in for Android.App.ApplicationAttribute (Mono.Android): the manifest's <application> settings.
// Here it only carries the values; nothing reads them.
namespace Android.App;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
public sealed class ApplicationAttribute : Attribute
{
    public bool UsesCleartextTraffic { get; set; }
}
