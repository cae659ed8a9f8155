// Stands in for CommunityToolkit.Maui's UseMauiCommunityToolkit(). The stand-in's toasts and
// popups need no handlers or services, so here it only returns the builder.
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}
