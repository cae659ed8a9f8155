// Stands in for Android's main Looper: the one UI thread that runs all UI work, with its
// SynchronizationContext (so async continuations of page handlers come back to it) and MAUI's
// IDispatcher / IDispatcherProvider bound to it (Android's MAUI dispatcher does the same).
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using Microsoft.Maui.Dispatching;

namespace Android.App;

internal sealed class UiLooper
{
    static readonly Lazy<UiLooper> s_main = new(() => new UiLooper(), LazyThreadSafetyMode.ExecutionAndPublication);

    /// <summary>The UI thread, started on first use.</summary>
    public static UiLooper Main => s_main.Value;

    readonly BlockingCollection<(SendOrPostCallback Callback, object? State)> mQueue = new();
    readonly Thread mThread;
    int mPending;
    long mLastActivity = Environment.TickCount64;

    UiLooper()
    {
        Context = new UiSynchronizationContext(this);
        mThread = new Thread(Loop) { IsBackground = true, Name = "main looper" };
        mThread.Start();
        DispatcherProvider.SetCurrent(UiDispatcherProvider.Instance);
    }

    public SynchronizationContext Context { get; }

    public bool IsCurrent => Thread.CurrentThread == mThread;

    /// <summary>Work queued or running on the UI thread.</summary>
    public int Pending => Volatile.Read(ref mPending);

    /// <summary>Milliseconds since the UI thread last finished a piece of work.</summary>
    public long IdleMilliseconds => Pending > 0 ? 0 : Environment.TickCount64 - Interlocked.Read(ref mLastActivity);

    public void Post(SendOrPostCallback callback, object? state)
    {
        Interlocked.Increment(ref mPending);
        mQueue.Add((callback, state));
    }

    public void Post(Action action) => Post(static s => ((Action)s!)(), action);

    /// <summary>Runs <paramref name="action"/> on the UI thread and waits for it; its exception is rethrown here.</summary>
    public void Invoke(Action action)
    {
        if (IsCurrent)
        {
            action();
            return;
        }
        using var done = new ManualResetEventSlim();
        ExceptionDispatchInfo? error = null;
        Post(() =>
        {
            try { action(); }
            catch (Exception ex) { error = ExceptionDispatchInfo.Capture(ex); }
            finally { done.Set(); }
        });
        done.Wait();
        error?.Throw();
    }

    void Loop()
    {
        SynchronizationContext.SetSynchronizationContext(Context);
        foreach (var (callback, state) in mQueue.GetConsumingEnumerable())
        {
            try
            {
                callback(state);
            }
            catch (Exception ex)
            {
                // On a phone an exception escaping to the looper ends the app; here it is printed
                // and kept (Host.Errors) so the UI thread keeps running.
                Host.ReportUnhandled(ex);
            }
            finally
            {
                Interlocked.Exchange(ref mLastActivity, Environment.TickCount64);
                Interlocked.Decrement(ref mPending);
            }
        }
    }
}

internal sealed class UiSynchronizationContext : SynchronizationContext
{
    readonly UiLooper mLooper;

    public UiSynchronizationContext(UiLooper looper) => mLooper = looper;

    public override void Post(SendOrPostCallback d, object? state) => mLooper.Post(d, state);

    public override void Send(SendOrPostCallback d, object? state) => mLooper.Invoke(() => d(state));

    public override SynchronizationContext CreateCopy() => this;
}

internal sealed class UiDispatcherProvider : IDispatcherProvider
{
    public static readonly UiDispatcherProvider Instance = new();

    /// <summary>The UI thread's dispatcher, from whatever thread asks: an element made off the UI thread still dispatches to it.</summary>
    public IDispatcher? GetForCurrentThread() => UiDispatcher.Instance;
}

internal sealed class UiDispatcher : IDispatcher
{
    public static readonly UiDispatcher Instance = new();

    static readonly ConcurrentDictionary<Timer, byte> s_delays = new();

    public bool IsDispatchRequired => !UiLooper.Main.IsCurrent;

    public bool Dispatch(Action action)
    {
        UiLooper.Main.Post(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Timer? timer = null;
        timer = new Timer(_ =>
        {
            if (timer != null && s_delays.TryRemove(timer, out byte _))
                timer.Dispose();
            UiLooper.Main.Post(action);
        });
        // Kept referenced until it fires, so it is not collected first.
        s_delays[timer] = 0;
        timer.Change(delay < TimeSpan.Zero ? TimeSpan.Zero : delay, Timeout.InfiniteTimeSpan);
        return true;
    }

    public IDispatcherTimer CreateTimer() => new UiDispatcherTimer();
}

internal sealed class UiDispatcherTimer : IDispatcherTimer
{
    readonly object mLock = new();
    Timer? mTimer;
    int mGeneration;

    public TimeSpan Interval { get; set; }

    public bool IsRepeating { get; set; } = true;

    public bool IsRunning { get; private set; }

    public event EventHandler? Tick;

    public void Start()
    {
        lock (mLock)
        {
            if (IsRunning)
                return;
            IsRunning = true;
            int generation = ++mGeneration;
            var interval = Interval < TimeSpan.FromMilliseconds(1) ? TimeSpan.FromMilliseconds(1) : Interval;
            mTimer = new Timer(_ => UiLooper.Main.Post(() => OnTick(generation)), null, interval, IsRepeating ? interval : Timeout.InfiniteTimeSpan);
        }
    }

    public void Stop()
    {
        lock (mLock)
        {
            if (!IsRunning)
                return;
            IsRunning = false;
            mGeneration++;
            mTimer?.Dispose();
            mTimer = null;
        }
    }

    void OnTick(int generation)
    {
        lock (mLock)
        {
            if (!IsRunning || generation != mGeneration)
                return;
        }
        if (!IsRepeating)
            Stop();
        Tick?.Invoke(this, EventArgs.Empty);
    }
}
