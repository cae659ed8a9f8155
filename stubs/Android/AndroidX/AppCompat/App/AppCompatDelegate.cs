// Stands in for AndroidX.AppCompat.App.AppCompatDelegate (AndroidX AppCompat binding): the
// app-wide default night mode. It is kept; nothing here is themed by it.
namespace AndroidX.AppCompat.App;

public abstract class AppCompatDelegate
{
    public const int ModeNightNo = 1;

    public static int DefaultNightMode { get; set; } = -1;
}
