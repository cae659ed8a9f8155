/*
 * A login page that collects a master user, a password and an optional sub-user, has
 * LicenseSettings fetch license settings from Dalvilia with them, and shows the resulting license
 * name, image and message. Each appearance, validation or logout ends in loadSettings, which
 * builds a fresh LicenseSettings and refills the fields from it, so mSettings is replaced rather
 * than updated. The login-strategy switch decides which fields are required, and it is persisted
 * through SettingService. The shop and user labels are read from that same service.
 */
using CheckPoint;
using BrimeRia.Resources.Strings;
using System.Text.Json;

namespace BrimeRia;

public partial class DalviliaLoginPage : ContentPage
{
    /// <summary>
    /// Rebuilt by each loadSettings call. Values set on it between reloads last only until the next
    /// reload.
    /// </summary>
    LicenseSettings mSettings;
    SettingService mSettingsAdapter;
    private License mLicense;
    public BackofficeSelectionPage mBackofficePage;
    /// <summary>
    /// Lets loadSettings set the login-strategy switch from stored settings only once, so later
    /// reloads keep the user's current choice.
    /// </summary>
    private bool isFirstLoad = true;

    public DalviliaLoginPage()
    {
        InitializeComponent();

        mLicense = new License();
        mSettings = new LicenseSettings(null);
        mSettingsAdapter = new SettingService();

    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        Title = AppResources.DalviliaLoginTitle;
        // Reads the constructor-built settings before loadSettings replaces them. loadSettings can
        // also show the button, based on stores.
        if (mSettings.Modules.Count >0 )
        {
            LogoutButton.IsVisible = true;
        }
        loadSettings();

        //Get extended settings
        String shop = mSettingsAdapter.getSetting("StoreName", "");
        if (shop != "")
        {
            SelectedShop.Text ="Shop: "+shop;
        }
        else
        {
            SelectedShop.Text = "No shop selected...";
        }

        String user = mSettingsAdapter.getSetting("DalviliaUserName", "");
        if (user != "")
        {
            SelectedUser.Text = "User: " + user; 
        }
        else
        {
            SelectedUser.Text = "No user selected...";
        }
    }

    private void ValidateButton_Clicked(object sender, EventArgs e)
    {
        bool validData = false;
        // Switch on means sub-user login, which also needs a user name. Off means master user,
        // which needs only the master user and the password.
        if (DalviliaLoginType.IsToggled)
        {
            //Subuser has been chosen as login strategy
            if (MasterUser.Text != "" && Password.Text != "" && UserName.Text != "")
            {
                validData = true;
            }
        }
        else
        {
            //Mastersuser has been chosen as login strategy
            if (MasterUser.Text != "" && Password.Text != "" )
            {
                validData = true;
            }
        }

        if (validData)
        {
            ValidateButton.IsEnabled = false;
            //Loader
            ValidationImage.Source = "validating.png";
            ValidationMessage.Text = AppResources.Validating;
            SaveSettings();
            ValidateButton.IsEnabled = true;
        }
        else{
            ValidationMessage.Text = AppResources.MissingLicenseFields;
        }
    }

    /// <summary>
    /// Copies the entered credentials into the settings and awaits the Dalvilia request. It then
    /// stores the back-office type and the credentials through SettingService and reloads the page
    /// from the stored settings.
    /// </summary>
    private async void SaveSettings()
    {

        mSettings.Settings.LicenseKey = MasterUser.Text;
        mSettings.Settings.LicensePassword = Password.Text;
        mSettings.Settings.SubUserName = UserName.Text;

        await mSettings.ExecuteGetLicenseSettingsFromDalvilia();
        // A refusal is not stored, so its message is taken from this instance before the reload.
        string message = mSettings.Settings.LicenseMessage;

        //Set Back office type
        mSettings.Settings.BackOfficeType="Dalvilia";

        mSettingsAdapter.saveSetting("ItemSourceType", "Dalvilia");
        mSettingsAdapter.saveSetting("ItemUserName", MasterUser.Text);
        mSettingsAdapter.saveSetting("SubUserName", UserName.Text);
        mSettingsAdapter.saveSetting("ItemPassword", Password.Text);


        loadSettings();
        // loadSettings has just overwritten the message with the stored one, so the message
        // captured from the request is written back over it.
        ValidationMessage.Text = message;
    }

    void loadSettings()
    {
        mSettings = new LicenseSettings(null);
        if (isFirstLoad)
        {
            isFirstLoad = false;
            //Select with deciding login strategy
            if (mSettings.Settings.DalviliaLoginType == "Masteruser")
            {
                this.DalviliaLoginType.IsToggled = false;

            }
            else
            {
                this.DalviliaLoginType.IsToggled = true;
            }

        }

        //Master user and password
        MasterUser.Text = mSettings.Settings.LicenseKey;
        UserName.Text = mSettings.Settings.SubUserName;
        Password.Text = mSettings.Settings.LicensePassword;

        ValidationImage.Source = mSettings.Settings.LicenseKeyImage;

        LicenseName.Text = mSettings.Settings.LicenseName;
        ValidationMessage.Text = mSettings.Settings.LicenseMessage;
        ValidationResultFrame.IsVisible = true;

        //Logout
        if (mSettings.Stores.Count > 0)
        {
            LogoutButton.IsVisible = true;
        }

    }

    private void PrinterButton_Clicked(object sender, EventArgs e)
    {
        PrinterPage page = new PrinterPage();
        Navigation.PushAsync(page);
    }

    private void LogoutButton_Clicked(object sender, EventArgs e)
    {
        // Deletes the stored license and reloads the fields from what remains stored. It then
        // flags the back-office page, if one was set, and returns to the root without awaiting the
        // navigation.
        mSettings.deleteCurrentLicense();
        loadSettings();

        if (mBackofficePage != null)
        {
            mBackofficePage.mLicenseRefreshed = true;
        }
        Navigation.PopToRootAsync();
    }

    private void DalviliaLoginType_Toggled(object sender, ToggledEventArgs e)
    {

        // Records the strategy both on the current settings object and through SettingService. The
        // sub-user field is shown only for sub-user login, and the matching label is bolded.
        if (DalviliaLoginType.IsToggled)
        {
            //Save which login strategy
            mSettings.Settings.DalviliaLoginType = "Subuser";
            mSettingsAdapter.saveSetting("DalviliaLoginType", "Subuser");

            //Hide and show SubUser
            SubUserFrame.IsVisible = true;
            //Textify and bolden
            SubUserLogin.FontAttributes = FontAttributes.Bold;
            MasterUserLogin.FontAttributes = FontAttributes.None;
        }
        else
        {
            mSettings.Settings.DalviliaLoginType = "Masteruser";
            mSettingsAdapter.saveSetting("DalviliaLoginType", "Masteruser");
            SubUserFrame.IsVisible = false;
            //Textify and bolden
            SubUserLogin.FontAttributes = FontAttributes.None;
            MasterUserLogin.FontAttributes = FontAttributes.Bold;
        }



    }

    async private void ShopSelectButton_Pressed(object sender, EventArgs e)
    {
        // With no stores loaded the button does nothing; the shop page receives a copy of the
        // list.
        if (mSettings.Stores.Count > 0)
        {
            var page = new ShopLoginPage();
            page.mStores = mSettings.Stores.ToList();
            await Navigation.PushAsync(page);
        }
  
    }
}
