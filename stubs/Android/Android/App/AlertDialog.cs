// Stands in for Android.App.AlertDialog and its Builder (Mono.Android): a native dialog. Show()
// prints and records it like the page dialogs (see Host) and answers it from the host: an
// accepting answer clicks the positive button.
using Android.Content;

namespace Android.App;

public class AlertDialog
{
    internal AlertDialog(string? title, string? message, string? positiveText)
    {
        Title = title;
        Message = message;
        PositiveText = positiveText;
    }

    public string? Title { get; }
    public string? Message { get; }
    public string? PositiveText { get; }

    public class Builder
    {
        readonly Context mContext;
        string? mTitle;
        string? mMessage;
        string? mPositiveText;
        EventHandler<DialogClickEventArgs>? mPositiveHandler;

        public Builder(Context context) => mContext = context;

        public Builder SetTitle(string? title)
        {
            mTitle = title;
            return this;
        }

        public Builder SetMessage(string? message)
        {
            mMessage = message;
            return this;
        }

        public Builder SetPositiveButton(string? text, EventHandler<DialogClickEventArgs>? handler)
        {
            mPositiveText = text;
            mPositiveHandler = handler;
            return this;
        }

        /// <summary>A dialog that is not cancelable cannot be dismissed without a button; nothing else changes here.</summary>
        public Builder SetCancelable(bool cancelable) => this;

        public AlertDialog Show()
        {
            var dialog = new AlertDialog(mTitle, mMessage, mPositiveText);
            var handler = mPositiveHandler;
            DialogCenter.ShowNative(dialog, accepted =>
            {
                if (accepted)
                    handler?.Invoke(dialog, new DialogClickEventArgs(DialogClickEventArgs.ButtonPositive));
            });
            return dialog;
        }
    }
}
