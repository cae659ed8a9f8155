// Stands in for the Android device around the app: the system that starts the application and
// its activity, the UI thread, the keyboard-wedge scanner's key events, the back button and a
// finger answering dialogs. The example program and the tests drive the app through it.
using System.Collections.Concurrent;
using Android.Runtime;
using Android.Views;
using Microsoft.Maui;

namespace Android.App;

public static class Host
{
    static readonly object s_errorsLock = new();
    static readonly List<Exception> s_errors = new();

    /// <summary>The activity started last by <see cref="Start{TApp, TActivity}"/>.</summary>
    public static Activity? Activity { get; private set; }

    /// <summary>The window of that activity.</summary>
    public static Microsoft.Maui.Controls.Window? Window => (Activity as MauiAppCompatActivity)?.MauiWindow;

    /// <summary>
    /// Starts the app as Android does: creates <typeparamref name="TApp"/> with
    /// (IntPtr.Zero, DoNotTransfer) and calls OnCreate, then on the UI thread creates
    /// <typeparamref name="TActivity"/> and calls OnCreate(null), OnPostCreate(null) and resumes it.
    /// May be called again in the same process (a fresh app and window).
    /// </summary>
    public static async Task<TActivity> Start<TApp, TActivity>()
        where TApp : MauiApplication
        where TActivity : Activity, new()
    {
        var app = (TApp)Activator.CreateInstance(typeof(TApp), IntPtr.Zero, JniHandleOwnership.DoNotTransfer)!;
        app.OnCreate();
        return await RunOnUi(() =>
        {
            var activity = new TActivity();
            activity.OnCreate(null);
            activity.OnPostCreate(null);
            (activity as MauiAppCompatActivity)?.OnResume();
            Activity = activity;
            return activity;
        });
    }

    /// <summary>Runs <paramref name="action"/> on the UI thread; completes when it has run, with its exception.</summary>
    public static Task RunOnUi(Action action) => RunOnUi(() => { action(); return true; });

    /// <summary>Runs <paramref name="func"/> on the UI thread; completes with its result or exception.</summary>
    public static Task<T> RunOnUi<T>(Func<T> func)
    {
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        UiLooper.Main.Post(() =>
        {
            try { done.SetResult(func()); }
            catch (Exception ex) { done.SetException(ex); }
        });
        return done.Task;
    }

    /// <summary>Starts <paramref name="func"/> on the UI thread; completes when its task does (its continuations run on the UI thread).</summary>
    public static Task RunOnUi(Func<Task> func) => RunOnUi(async () => { await func(); return true; });

    /// <summary>Starts <paramref name="func"/> on the UI thread; completes with its task's result.</summary>
    public static Task<T> RunOnUi<T>(Func<Task<T>> func)
    {
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        UiLooper.Main.Post(async () =>
        {
            try { done.SetResult(await func()); }
            catch (Exception ex) { done.SetException(ex); }
        });
        return done.Task;
    }

    /// <summary>Answers given in advance, taken one per dialog (alert, action sheet, prompt) in order.</summary>
    public static ConcurrentQueue<string> Answers => DialogCenter.Answers;

    /// <summary>
    /// When true, a dialog with no queued answer waits for <see cref="Answer"/>; when false (the
    /// default) it gets the default answer: accept / the first button / the prompt's initial text
    /// (empty unless the app gave one).
    /// </summary>
    public static bool WaitForAnswer
    {
        get => DialogCenter.WaitForAnswer;
        set => DialogCenter.WaitForAnswer = value;
    }

    /// <summary>True while a dialog waits for <see cref="Answer"/>.</summary>
    public static bool HasPendingDialog => DialogCenter.HasPending;

    /// <summary>
    /// Answers the oldest waiting dialog, or (none waiting) queues the answer for the next one.
    /// Alert: the cancel button's text, "no" or "n" is false, anything else true. Action sheet: a
    /// button's text or its number as printed (1-based). Prompt: the text.
    /// </summary>
    public static void Answer(string answer) => DialogCenter.Answer(answer);

    /// <summary>Every dialog shown so far, as printed.</summary>
    public static IReadOnlyList<string> Dialogs => DialogCenter.Shown;

    public static void ClearDialogs() => DialogCenter.ClearShown();

    /// <summary>Exceptions that escaped to the UI thread (on a phone they would end the app), e.g. from an async void handler.</summary>
    public static IReadOnlyList<Exception> Errors
    {
        get { lock (s_errorsLock) return s_errors.ToArray(); }
    }

    /// <summary>Between tests: clears answers, dialogs and errors, answers waiting dialogs by default and sets WaitForAnswer back to false.</summary>
    public static void Reset()
    {
        WaitForAnswer = false;
        Answers.Clear();
        DialogCenter.AnswerPendingByDefault();
        ClearDialogs();
        lock (s_errorsLock) s_errors.Clear();
    }

    /// <summary>
    /// The keyboard-wedge scanner: for each character of <paramref name="text"/> a key-down and a
    /// key-up KeyEvent go to the activity's DispatchKeyEvent ('\n' is the Enter key).
    /// </summary>
    public static Task SendKeys(string text)
    {
        var activity = Activity ?? throw new InvalidOperationException("No activity: call Host.Start first.");
        return RunOnUi(() =>
        {
            foreach (char c in text)
            {
                activity.DispatchKeyEvent(KeyEvent.ForChar(KeyEventActions.Down, c));
                activity.DispatchKeyEvent(KeyEvent.ForChar(KeyEventActions.Up, c));
            }
        });
    }

    /// <summary>The back button; completes with false when it left the app (nothing handled it).</summary>
    public static Task<bool> Back()
    {
        var activity = Activity ?? throw new InvalidOperationException("No activity: call Host.Start first.");
        return RunOnUi(() =>
        {
            activity.OnBackPressed();
            return !activity.IsFinishing;
        });
    }

    /// <summary>Waits until <paramref name="condition"/> (evaluated on the UI thread) is true; TimeoutException after <paramref name="timeout"/> (default 10 s).</summary>
    public static async Task WaitUntil(Func<bool> condition, TimeSpan? timeout = null)
    {
        var limit = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(10));
        while (!await RunOnUi(condition))
        {
            if (DateTime.UtcNow > limit)
                throw new TimeoutException("The condition did not become true in time.");
            await Task.Delay(20);
        }
    }

    /// <summary>
    /// Waits until the UI thread has had nothing to do for <paramref name="quiet"/> (default
    /// 200 ms) or a dialog waits for an answer; gives up after <paramref name="timeout"/>
    /// (default 10 s). Work off the UI thread (an HTTP call) is not seen.
    /// </summary>
    public static async Task Settle(TimeSpan? quiet = null, TimeSpan? timeout = null)
    {
        long quietMs = (long)(quiet ?? TimeSpan.FromMilliseconds(200)).TotalMilliseconds;
        var limit = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(10));
        while (UiLooper.Main.IdleMilliseconds < quietMs && !HasPendingDialog && DateTime.UtcNow < limit)
            await Task.Delay(20);
    }

    internal static void ReportUnhandled(Exception ex)
    {
        lock (s_errorsLock) s_errors.Add(ex);
        Console.Error.WriteLine($"Unhandled exception on the UI thread: {ex}");
    }
}
