// Stands in for Android.App.ActivityAttribute (Mono.Android): the manifest's <activity> settings.
// Here it only carries the values; nothing reads them.
using Android.Content.PM;

namespace Android.App;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public sealed class ActivityAttribute : Attribute
{
    public string? Theme { get; set; }
    public bool MainLauncher { get; set; }
    public LaunchMode LaunchMode { get; set; }
    public ConfigChanges ConfigurationChanges { get; set; }
    public bool ResizeableActivity { get; set; }
    public string? Label { get; set; }
}
