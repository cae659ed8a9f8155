// Stands in for Android.App.Activity (Mono.Android): the lifecycle calls, key dispatch, permission
// results and orientation that MainActivity overrides or sets. The host (Host.Start) calls
// OnCreate and OnPostCreate on the UI thread, as Android does.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App;

public class Activity : Context
{
    /// <summary>The orientation the activity asked for. Nothing rotates here.</summary>
    public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

    /// <summary>True once the activity has finished (the back button left the app).</summary>
    public bool IsFinishing { get; private set; }

    // protected internal: apps override them as "protected override" (as on Android); the host in
    // this assembly can call them.
    protected internal virtual void OnCreate(Bundle? savedInstanceState)
    {
    }

    protected internal virtual void OnPostCreate(Bundle? savedInstanceState)
    {
    }

    /// <summary>Called for each key event; true when it was handled.</summary>
    public virtual bool DispatchKeyEvent(KeyEvent e) => false;

    public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
    {
    }

    /// <summary>The device's back button.</summary>
    public virtual void OnBackPressed() => Finish();

    public virtual void Finish() => IsFinishing = true;
}
