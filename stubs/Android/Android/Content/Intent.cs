// Stands in for Android.Content.Intent (Mono.Android): the broadcast intents Scanner_Android
// sends to Zebra's DataWedge service. No DataWedge runs here, so nothing reads them.
namespace Android.Content;

public class Intent
{
    public Intent(string? action)
    {
    }

    public Intent PutExtra(string? name, string? value) => this;
}
