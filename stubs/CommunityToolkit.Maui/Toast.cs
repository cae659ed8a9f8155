// Stands in for CommunityToolkit.Maui's Toast (CommunityToolkit.Maui.Alerts) and ToastDuration
// (CommunityToolkit.Maui.Core). Here a toast has no screen to appear on: Show() prints its text to
// standard output, one line starting "Toast: ".
namespace CommunityToolkit.Maui.Core
{
    /// <summary>How long a toast stays up. Kept only as data here.</summary>
    public enum ToastDuration
    {
        Short,
        Long
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    using CommunityToolkit.Maui.Core;

    /// <summary>A short message; Show() writes it to standard output.</summary>
    public sealed class Toast
    {
        private Toast(string text, ToastDuration duration, double textSize)
        {
            Text = text;
            Duration = duration;
            TextSize = textSize;
        }

        public string Text { get; }

        public ToastDuration Duration { get; }

        public double TextSize { get; }

        public static Toast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14)
            => new(message ?? string.Empty, duration, textSize);

        public Task Show()
        {
            Console.Out.WriteLine("Toast: " + Text);
            Console.Out.Flush();
            return Task.CompletedTask;
        }
    }
}
