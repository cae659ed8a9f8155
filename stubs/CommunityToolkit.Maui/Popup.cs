// Stands in for CommunityToolkit.Maui's Popup (CommunityToolkit.Maui.Views) and the
// ShowPopupAsync extension on Page. There is no screen to float a popup over, so here showing a
// popup attaches it to the page that shows it (the page becomes its Parent, so the popup and its
// content sit under the page's window, and its x:Name'd views, handlers and bindings work as
// usual) and records it as open. Popup.Current (the latest open popup) and Popup.OpenPopups let
// the host print and tap it; DismissByTappingOutside() is the host's tap outside the popup.
// ShowPopupAsync completes when the popup closes, with the popup's result.
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Views
{
    [ContentProperty(nameof(Content))]
    public class Popup : Element
    {
        private static readonly object Gate = new();
        private static readonly List<Popup> Open = new();

        private TaskCompletionSource<object?>? mResult;

        public static readonly BindableProperty ContentProperty = BindableProperty.Create(
            nameof(Content), typeof(View), typeof(Popup), null, propertyChanged: OnContentChanged);

        /// <summary>The view the popup shows.</summary>
        public View? Content
        {
            get => (View?)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        /// <summary>Requested size of the popup; kept as data only.</summary>
        public Size Size { get; set; }

        /// <summary>Placement of the popup; kept as data only.</summary>
        public LayoutOptions HorizontalOptions { get; set; } = LayoutOptions.Center;

        /// <summary>Placement of the popup; kept as data only.</summary>
        public LayoutOptions VerticalOptions { get; set; } = LayoutOptions.Center;

        /// <summary>Whether a tap outside the popup closes it (see DismissByTappingOutside).</summary>
        public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;

        /// <summary>The result the popup closes with when the user taps outside it.</summary>
        public object? ResultWhenUserTapsOutsideOfPopup { get; set; }

        /// <summary>True from ShowPopupAsync until the popup closes.</summary>
        public bool IsOpen => mResult is not null;

        /// <summary>Host side: the most recently shown popup that is still open, or null.</summary>
        public static Popup? Current
        {
            get
            {
                lock (Gate)
                {
                    return Open.Count == 0 ? null : Open[^1];
                }
            }
        }

        /// <summary>Host side: all open popups, oldest first.</summary>
        public static IReadOnlyList<Popup> OpenPopups
        {
            get
            {
                lock (Gate)
                {
                    return new ReadOnlyCollection<Popup>(Open.ToList());
                }
            }
        }

        /// <summary>Host side: raised after a popup opens or closes.</summary>
        public static event EventHandler? OpenPopupsChanged;

        /// <summary>Closes the popup with the given result (null for none).</summary>
        public void Close(object? result = null) => Finish(result);

        /// <summary>Closes the popup with the given result; completes once it is closed.</summary>
        public Task CloseAsync(object? result = null)
        {
            Finish(result);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Host side: a tap outside the popup. When CanBeDismissedByTappingOutsideOfPopup is true
        /// the popup closes with ResultWhenUserTapsOutsideOfPopup and this returns true.
        /// </summary>
        public bool DismissByTappingOutside()
        {
            if (!IsOpen || !CanBeDismissedByTappingOutsideOfPopup)
            {
                return false;
            }

            Finish(ResultWhenUserTapsOutsideOfPopup);
            return true;
        }

        internal Task<object?> Show(Page page)
        {
            ArgumentNullException.ThrowIfNull(page);
            TaskCompletionSource<object?> result = new();
            lock (Gate)
            {
                if (mResult is not null)
                {
                    throw new InvalidOperationException("The popup is already shown.");
                }

                mResult = result;
                Open.Add(this);
            }

            Parent = page;
            OpenPopupsChanged?.Invoke(this, EventArgs.Empty);
            return result.Task;
        }

        private void Finish(object? result)
        {
            TaskCompletionSource<object?>? pending;
            lock (Gate)
            {
                pending = mResult;
                mResult = null;
                Open.Remove(this);
            }

            if (pending is null)
            {
                return;
            }

            // Detached first, so whatever the caller does on the result sees the popup gone.
            Parent = null;
            OpenPopupsChanged?.Invoke(this, EventArgs.Empty);
            pending.TrySetResult(result);
        }

        private static void OnContentChanged(BindableObject bindable, object? oldValue, object? newValue)
        {
            Popup popup = (Popup)bindable;
            if (oldValue is View oldView)
            {
                popup.RemoveLogicalChild(oldView);
            }

            if (newValue is View newView)
            {
                popup.AddLogicalChild(newView);
            }
        }
    }

    public static class PopupExtensions
    {
        /// <summary>
        /// Shows the popup on the page and completes with its result when it closes.
        /// </summary>
        public static Task<object?> ShowPopupAsync<TPopup>(this Page page, TPopup popup)
            where TPopup : Popup
        {
            ArgumentNullException.ThrowIfNull(popup);
            return popup.Show(page);
        }
    }
}
