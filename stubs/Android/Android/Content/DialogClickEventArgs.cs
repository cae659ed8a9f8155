// Stands in for Android.Content.DialogClickEventArgs (Mono.Android): which button of a native
// AlertDialog was clicked.
namespace Android.Content;

public class DialogClickEventArgs : EventArgs
{
    /// <summary>Android's DialogInterface.BUTTON_POSITIVE.</summary>
    public const int ButtonPositive = -1;

    public DialogClickEventArgs(int which) => Which = which;

    public int Which { get; }
}
