/*
 * Settings screen that labels its controls with localized text, loads stored options into two
 * checkboxes each time it appears, writes every checkbox change back to the setting service as a
 * "true" or "false" string, and opens the language, printer and archive pages on top of the
 * navigation stack.
 */
using BrimeRia.Resources.Strings;

namespace BrimeRia;

public partial class SettingsPage : ContentPage
{
	CheckPoint.SettingService mSettings = new CheckPoint.SettingService();
	public SettingsPage()
	{
		InitializeComponent();
		Title = AppResources.Settings;
		InstructionsLabel.Text = AppResources.Settings_ChooseYourOptions;
		UseZebraScannerLabel.Text = AppResources.Settings_UseZebraScanner;
		UseTestServerLabel.Text = AppResources.Settings_UseTestServerAPI;
		PrinterButton.Text = AppResources.Settings_PrinterSettings;
		ArchiveButton.Text = AppResources.Settings_ManageArchivedSets;
	}

    protected override void OnAppearing()
    {
        base.OnAppearing();

		// A missing scanner value counts as "true", so only a stored "false" unchecks the box. Any
		// other value leaves the checkbox's current state untouched.
		if (mSettings.getSetting("useZebraScanner", "true") == "false") { useZebraScanner.IsChecked = false; }
		if (mSettings.getSetting("useTestServerAPI", "false") == "true") { useTestServer.IsChecked = true; }
		// The printer button is disabled when the stored value is "false" or missing; any other
		// value leaves it enabled, and it is never re-enabled here.
		if (mSettings.getSetting("PrintingAllowed", "false") == "false") { PrinterButton.IsEnabled = false; }
	}

    private void useZebraScanner_CheckedChanged(object sender, CheckedChangedEventArgs e)
	{
		// Writes the same "true"/"false" strings that OnAppearing compares against.
		if (useZebraScanner.IsChecked) { mSettings.saveSetting("useZebraScanner", "true"); }
		else { mSettings.saveSetting("useZebraScanner", "false"); }
	}
	private void useTestServer_CheckedChanged(object sender, CheckedChangedEventArgs e)
	{
		if (useTestServer.IsChecked) { mSettings.saveSetting("useTestServerAPI", "true"); }
		else { mSettings.saveSetting("useTestServerAPI", "false"); }
	}
	private async void SelectLanguageButton_Pressed(object sender, EventArgs e)
	{		
		// Each press creates a new page and pushes it.
		LanguagePage pageToOpen = new LanguagePage();
		await Navigation.PushAsync(pageToOpen);
	}
	private async void PrinterButton_Pressed(object sender, EventArgs e)
	{
		PrinterPage pageToOpen = new PrinterPage();
		await Navigation.PushAsync(pageToOpen);
	}

	private async void ArchiveButton_Pressed(object sender, EventArgs e)
	{
		ArchivesPage pageToOpen = new ArchivesPage();
		await Navigation.PushAsync(pageToOpen);
	}
}
