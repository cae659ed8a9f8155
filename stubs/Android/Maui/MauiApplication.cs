// Stands in for Microsoft.Maui.MauiApplication of MAUI's Android platform: the Android
// Application whose OnCreate builds the MauiApp (CreateMauiApp), keeps its services and the
// app's IApplication and gives that its handler (AppHandler). Here OnCreate also starts the UI thread and installs the Essentials
// stand-ins (on a phone Essentials works from the Application on, before any activity).
using Android.App;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui;

public abstract class MauiApplication : Android.App.Application, IPlatformApplication
{
    protected MauiApplication(IntPtr handle, JniHandleOwnership ownership)
    {
    }

    /// <summary>The application created last.</summary>
    public static MauiApplication Current { get; private set; } = null!;

    public IServiceProvider Services { get; protected set; } = null!;

    public IApplication Application { get; protected set; } = null!;

    protected abstract MauiApp CreateMauiApp();

    /// <summary>Builds the app on the UI thread (called from any thread; returns when done).</summary>
    public virtual void OnCreate()
    {
        UiLooper.Main.Invoke(() =>
        {
            Current = this;
            Android.App.Application.SetContext(this);
            PlatformServices.Install();

            var mauiApp = CreateMauiApp();
            Services = mauiApp.Services;
            IPlatformApplication.Current = this;
            Application = Services.GetRequiredService<IApplication>();
            AppHandler.Attach(Application, Services);
            if (Application is Microsoft.Maui.Controls.Application app)
                Microsoft.Maui.Controls.Application.Current = app;
        });
    }
}
