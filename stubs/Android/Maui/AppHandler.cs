// Stands in for MAUI Android's ApplicationHandler and its Choreographer ticker. On a phone,
// MauiApplication gives the app a handler whose MauiContext serves the animation manager, and
// animations (ScaleTo and the like) of elements without a handler of their own find it there. Here
// the handler has no platform view, and the ticker fires on the UI thread at the frame rate.
using Microsoft.Maui.Animations;
using Microsoft.Maui.Handlers;

namespace Microsoft.Maui;

internal sealed class AppHandler : ElementHandler<IApplication, object>
{
    AppHandler(IMauiContext context) : base(new PropertyMapper<IApplication>())
    {
        SetMauiContext(context);
    }

    protected override object CreatePlatformElement() => new object();

    /// <summary>Gives <paramref name="application"/> its handler over <paramref name="services"/>, with a UI-thread animation manager.</summary>
    public static void Attach(IApplication application, IServiceProvider services)
    {
        var animations = new AnimationManager(new UiTicker());
        application.Handler = new AppHandler(new MauiContext(new AppServices(services, animations)));
    }

    sealed class AppServices(IServiceProvider inner, IAnimationManager animations) : IServiceProvider
    {
        public object? GetService(Type serviceType) =>
            serviceType == typeof(IAnimationManager) ? animations : inner.GetService(serviceType);
    }

    /// <summary>Fires once a frame on the UI thread while running, as Android's Choreographer does.</summary>
    sealed class UiTicker : ITicker
    {
        Timer? mTimer;
        int mQueued;

        public int MaxFps { get; set; } = 60;

        public Action? Fire { get; set; }

        public bool IsRunning => mTimer != null;

        public bool SystemEnabled => true;

        public void Start()
        {
            if (mTimer != null)
                return;
            var frame = TimeSpan.FromMilliseconds(1000.0 / MaxFps);
            mTimer = new Timer(_ =>
            {
                // One frame at a time: a busy UI thread drops frames instead of queueing them.
                if (Interlocked.Exchange(ref mQueued, 1) == 0)
                    Android.App.UiLooper.Main.Post(() =>
                    {
                        Volatile.Write(ref mQueued, 0);
                        if (mTimer != null)
                            Fire?.Invoke();
                    });
            }, null, frame, frame);
        }

        public void Stop()
        {
            mTimer?.Dispose();
            mTimer = null;
        }
    }
}
