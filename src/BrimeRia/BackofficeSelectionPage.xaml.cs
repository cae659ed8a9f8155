/*
 * Lets the user choose a back office, saves that choice through SettingService and pushes the
 * matching page: LicensePage for SmartStore, DalviliaControllerPage for Dalvilia, or SettingsPage.
 * OnAppearing reloads LicenseSettings and may forward straight to the page for the saved type. The
 * transitToLoginPage flag, shared by OnAppearing and the button handlers, stops that forwarding
 * from repeating.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using CheckPoint;
using BrimeRia.Resources.Strings;

namespace BrimeRia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackofficeSelectionPage : ContentPage
    {
		/// <summary>
		/// Starts true so the first appearance may forward automatically.
		/// </summary>
		public bool transitToLoginPage = true;
		public StartPage mStartPage;
		public MenuPage mMenuPage;
		public TabbedPage mParent;
		public bool mLicenseRefreshed;
		bool printAllowed;

		/// <summary>
		/// Replaced on each OnAppearing, so checks read the latest saved values.
		/// </summary>
		LicenseSettings mLicenseSettings = new LicenseSettings(null);
		SettingService mSettings = new SettingService();

		public BackofficeSelectionPage()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Runs every time the page becomes visible, including on return from a pushed page. A
        /// licensed device with a saved choice is pushed forward on the first appearance only; the
        /// push and the buttons clear transitToLoginPage, so Back from the pushed page stays here.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
			Title = AppResources.BackofficeSelection;
			SelectLabel.Text = AppResources.SelectBackoffice;
            mLicenseSettings = new LicenseSettings(null);

			// The flag stays true only while the license lists at least one module and no earlier
			// push cleared it. With zero modules it becomes false and nothing is forwarded.
			if (mLicenseSettings.Modules.Count > 0 && transitToLoginPage)
			{
				transitToLoginPage = true;
			}
			else
			{
				transitToLoginPage = false;
			}

			if (mLicenseSettings.Settings.BackOfficeType == "SmartStore" && transitToLoginPage)
			{
				LicensePage p = new LicensePage();
				p.mBackofficePage = this;
				transitToLoginPage = false;
				await Navigation.PushAsync(p);
			}
			else if (mLicenseSettings.Settings.BackOfficeType == "Dalvilia" && transitToLoginPage)
			{

				DalviliaControllerPage p = new DalviliaControllerPage();
				transitToLoginPage = false;
				await Navigation.PushAsync(p);
            }
        }

        private async void LicenseButton_Clicked(object sender, EventArgs e)
        {
			// Saved before the push, so a later LicenseSettings load reports "SmartStore".
			mSettings.saveSetting("BackofficeType", "SmartStore");

			transitToLoginPage = false;

            LicensePage p = new LicensePage();
			p.mBackofficePage = this;

			await Navigation.PushAsync(p);
        }

        private async void DalviliaButton_Clicked(object sender, EventArgs e)
        {
			mSettings.saveSetting("BackofficeType", "Dalvilia");
            mSettings.saveSetting("DalviliaServer", "Dalvilia");

            // A fixed item server address is stored along with the Dalvilia choice.
            mSettings.saveSetting("ItemServerAddress", "https://pos-server.example");

            transitToLoginPage = false;

			DalviliaControllerPage p = new DalviliaControllerPage();

			await Navigation.PushAsync(p);
        }

        private async void SettingsButton_Clicked(object sender, EventArgs e)
        {
            // This push leaves transitToLoginPage unchanged, so on return OnAppearing can still
            // forward if the flag is set.
            SettingsPage settingsPage = new SettingsPage();
            await Navigation.PushAsync(settingsPage);
        }
    }
}
