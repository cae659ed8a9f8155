/*
 * Popup that asks the named user for a PIN, returning the typed text as its result on OK and no
 * result on cancel.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Views;
using BrimeRia.Resources.Strings;

namespace BrimeRia;

public partial class PasswordPrompt : Popup
{
	public PasswordPrompt(string user)
	{
		InitializeComponent();
        mUserName = user;
		PINLabel.Text = AppResources.DalviliaInputPIN + mUserName;
    }

    private string mUserName = "";

    private void CancelButton_Clicked(object sender, EventArgs e)
    {
        Close();
    }

    private void OKButton_Clicked(object sender, EventArgs e)
    {
        // The entered text becomes the result received by whoever showed this popup.
        CloseAsync(PIN.Text);
    }
}
