using CameraScanner.Maui;
using CommunityToolkit.Maui;
using Microcharts.Maui;

namespace BrimeRia
{
    public static class MauiProgram
    {
        /// <summary>
        /// The app with the toolkit's toasts and popups, the sales charts, the camera scanner and
        /// version tracking (DalviliaTokenClient's User-Agent).
        /// </summary>
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .UseMauiCommunityToolkit()
                .UseMicrocharts()
                .UseCameraScanner()
                .ConfigureEssentials(essentials => essentials.UseVersionTracking());

            return builder.Build();
        }
    }
}
