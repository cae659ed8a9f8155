// Stands in for Android.OS.Bundle (Mono.Android): the saved state handed to an activity. The host
// always starts fresh and passes null.
namespace Android.OS;

public sealed class Bundle
{
}
