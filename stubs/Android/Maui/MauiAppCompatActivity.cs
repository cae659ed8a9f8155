// Stands in for Microsoft.Maui.MauiAppCompatActivity of MAUI's Android platform: the activity
// whose OnCreate opens the app's window. Here the window has no platform view: its pages are
// marked platform-enabled as they join it and its dialogs go to the host (see Host).
using Android.App;
using Android.OS;
using Android.Views;

namespace Microsoft.Maui;

public class MauiAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
{
    /// <summary>The MAUI window this activity opened (Host.Window). Not Android's Activity.Window.</summary>
    internal Microsoft.Maui.Controls.Window? MauiWindow { get; private set; }

    protected internal override void OnCreate(Bundle? savedInstanceState)
    {
        if (!UiLooper.Main.IsCurrent)
            throw new InvalidOperationException("OnCreate must run on the UI thread: start the activity with Host.Start or Host.RunOnUi.");

        base.OnCreate(savedInstanceState);

        var platformApp = MauiApplication.Current
            ?? throw new InvalidOperationException("MauiApplication.OnCreate must run before the activity is created.");
        var application = platformApp.Application;
        if (application is Microsoft.Maui.Controls.Application app && Microsoft.Maui.Controls.Application.Current != app)
            Microsoft.Maui.Controls.Application.Current = app;

        var activationState = new ActivationState(new MauiContext(platformApp.Services));
        MauiWindow = (Microsoft.Maui.Controls.Window)application.CreateWindow(activationState);
        WindowHost.Attach(MauiWindow);
    }

    protected internal override void OnPostCreate(Bundle? savedInstanceState)
    {
        base.OnPostCreate(savedInstanceState);
        ((IWindow?)MauiWindow)?.Created();
    }

    /// <summary>What Android's onResume does for MAUI: the window becomes active.</summary>
    internal void OnResume()
    {
        ((IWindow?)MauiWindow)?.Activated();
    }

    /// <summary>Key events reach no platform view here; every one counts as handled.</summary>
    public override bool DispatchKeyEvent(KeyEvent e) => true;

    /// <summary>The back button goes to the window (the current page's OnBackButtonPressed, then navigation), and leaves the app when nothing handles it.</summary>
    public override void OnBackPressed()
    {
        if (MauiWindow is IWindow window && window.BackButtonClicked())
            return;
        base.OnBackPressed();
    }
}
