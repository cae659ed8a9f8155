// Stands in for the Android dialogs behind MAUI's DisplayAlert, DisplayActionSheet and
// DisplayPromptAsync (and Android's own AlertDialog): each dialog is printed to standard output,
// recorded (Host.Dialogs) and answered from the host (Host.Answers, Host.Answer), or given the
// default answer: accept / the first button / the prompt's initial (empty) text.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace Android.App;

internal static class DialogCenter
{
    static readonly object s_lock = new();
    static readonly List<string> s_shown = new();
    static readonly Queue<Action<string?>> s_pending = new();

    public static readonly ConcurrentQueue<string> Answers = new();

    public static bool WaitForAnswer { get; set; }

    public static bool HasPending
    {
        get { lock (s_lock) return s_pending.Count > 0; }
    }

    public static IReadOnlyList<string> Shown
    {
        get { lock (s_lock) return s_shown.ToArray(); }
    }

    public static void ClearShown()
    {
        lock (s_lock) s_shown.Clear();
    }

    /// <summary>Answers the oldest pending dialog, or keeps the answer for the next dialog.</summary>
    public static void Answer(string answer)
    {
        Action<string?>? complete = null;
        lock (s_lock)
        {
            if (s_pending.Count > 0)
                complete = s_pending.Dequeue();
            else
                Answers.Enqueue(answer);
        }
        complete?.Invoke(answer);
    }

    /// <summary>Gives every pending dialog its default answer.</summary>
    public static void AnswerPendingByDefault()
    {
        List<Action<string?>> pending;
        lock (s_lock)
        {
            pending = s_pending.ToList();
            s_pending.Clear();
        }
        foreach (var complete in pending)
            complete(null);
    }

    /// <summary>
    /// Prints and records <paramref name="text"/>, then answers it: <paramref name="resolve"/>
    /// turns the answer text (null for the default answer) into the result, which is printed and
    /// handed to <paramref name="apply"/> on the UI thread.
    /// </summary>
    static void Show<T>(string text, Func<string?, T> resolve, Func<T, string> describe, Action<T> apply)
    {
        void Complete(string? answer)
        {
            var result = resolve(answer);
            Console.WriteLine($"    -> {describe(result)}{(answer == null ? " (default answer)" : "")}");
            UiLooper.Main.Post(() => apply(result));
        }

        string? queued;
        lock (s_lock)
        {
            s_shown.Add(text);
            Console.WriteLine(text);
            // A real dialog waits for the user. Here, when no answer is queued and WaitForAnswer
            // is false, the dialog is completed at once with the default answer.
            if (!Answers.TryDequeue(out queued))
            {
                if (WaitForAnswer)
                {
                    s_pending.Enqueue(Complete);
                    return;
                }
                queued = null;
            }
        }
        Complete(queued);
    }

    static string Format(string kind, string? title, string? message, IEnumerable<string> lines)
    {
        var text = new StringBuilder();
        text.Append("[").Append(kind).Append("] ").Append(title ?? "");
        if (!string.IsNullOrEmpty(message))
            foreach (var line in message.Split('\n'))
                text.Append("\n    ").Append(line.TrimEnd('\r'));
        foreach (var line in lines)
            text.Append("\n    ").Append(line);
        return text.ToString();
    }

    static string Buttons(params string?[] buttons) =>
        string.Join(" ", buttons.Where(b => b != null).Select(b => $"[{b}]"));

    static bool AlertAnswer(string? answer, string? accept, string? cancel)
    {
        if (answer == null)
            return accept != null;
        answer = answer.Trim();
        return !(string.Equals(answer, cancel, StringComparison.OrdinalIgnoreCase)
            || string.Equals(answer, "no", StringComparison.OrdinalIgnoreCase)
            || string.Equals(answer, "n", StringComparison.OrdinalIgnoreCase));
    }

    public static void ShowAlert(AlertArguments args)
    {
        var text = Format("alert", args.Title, args.Message, new[] { Buttons(args.Accept, args.Cancel) });
        Show(text, answer => AlertAnswer(answer, args.Accept, args.Cancel),
            result => (result ? args.Accept : args.Cancel) ?? result.ToString(), args.SetResult);
    }

    public static void ShowNative(AlertDialog dialog, Action<bool> clicked)
    {
        var text = Format("alert", dialog.Title, dialog.Message, new[] { Buttons(dialog.PositiveText) });
        Show(text, answer => AlertAnswer(answer, dialog.PositiveText, null),
            result => result ? dialog.PositiveText ?? "OK" : "(dismissed)", clicked);
    }

    public static void ShowActionSheet(ActionSheetArguments args)
    {
        var options = new List<string>();
        if (args.Destruction != null)
            options.Add(args.Destruction);
        var buttons = (args.Buttons ?? Enumerable.Empty<string>()).Where(b => b != null).ToList();
        options.AddRange(buttons);
        if (args.Cancel != null)
            options.Add(args.Cancel);

        var text = Format("action sheet", args.Title, null, options.Select((o, i) => $"{i + 1}) {o}"));
        Show(text, answer =>
        {
            // With no answer, the sheet picks the first ordinary button, or the destruction or
            // cancel text when there are none.
            if (answer == null)
                return buttons.FirstOrDefault() ?? options.FirstOrDefault();
            var trimmed = answer.Trim();
            // An answer that matches neither a number nor an option is returned as typed. MAUI's
            // action sheet only ever returns a button's text.
            return int.TryParse(trimmed, out int n) && n >= 1 && n <= options.Count
                ? options[n - 1]
                : options.FirstOrDefault(o => string.Equals(o, trimmed, StringComparison.OrdinalIgnoreCase)) ?? answer;
        }, choice => choice ?? "(none)", choice => args.SetResult(choice!));
    }

    public static void ShowPrompt(PromptArguments args)
    {
        var lines = new List<string>();
        if (!string.IsNullOrEmpty(args.Placeholder))
            lines.Add($"placeholder: {args.Placeholder}");
        if (!string.IsNullOrEmpty(args.InitialValue))
            lines.Add($"initial text: {args.InitialValue}");
        lines.Add(Buttons(args.Accept, args.Cancel));
        var text = Format("prompt", args.Title, args.Message, lines);
        // With no answer, the prompt returns the initial text, or "" when there is none. The
        // cancel button is never chosen by default.
        Show(text, answer => answer ?? args.InitialValue ?? "", result => $"\"{result}\"", args.SetResult);
    }
}

/// <summary>
/// Implements MAUI's internal IAlertManagerSubscription (the platform's dialog presenter) for a
/// window; created with DispatchProxy.Create. Public only because DispatchProxy needs it.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public class DialogSubscriptionProxy : DispatchProxy
{
    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
    {
        switch (targetMethod?.Name)
        {
            case "OnAlertRequested":
                DialogCenter.ShowAlert((AlertArguments)args![1]!);
                break;
            case "OnActionSheetRequested":
                DialogCenter.ShowActionSheet((ActionSheetArguments)args![1]!);
                break;
            case "OnPromptRequested":
                DialogCenter.ShowPrompt((PromptArguments)args![1]!);
                break;
        }
        // OnPageBusy: no activity indicator here.
        return null;
    }
}
