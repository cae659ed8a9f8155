// Stands in for Android.App.Application (Mono.Android): the process-wide application object and
// its static Context.
using Android.Content;

namespace Android.App;

public class Application : Context
{
    static Context? s_context;

    /// <summary>The application's context: the running MauiApplication once it is created.</summary>
    public static Context Context => s_context ?? ProcessContext.Instance;

    internal static void SetContext(Context context) => s_context = context;

    sealed class ProcessContext : Context
    {
        internal static readonly ProcessContext Instance = new();
    }
}
