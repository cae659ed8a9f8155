using CheckPoint;
using BrimeRia.Resources.Strings;

namespace BrimeRia;

/// <summary>
/// The Dalvilia sign-in hub: master user (or sub-user), then shop, then cashier with PIN. Shows how
/// far the sign-in has come and signs out from the level the user picks.
/// </summary>
public partial class DalviliaControllerPage : ContentPage
{
    LicenseSettings mLicenseSettings;
    SettingService mSettings = new SettingService();
    DalviliaLoginState mLoginState = DalviliaLoginState.LoggedOut;

    public DalviliaControllerPage()
    {
        InitializeComponent();

        Title = AppResources.DalviliaLoginTitle;
    }

    /// <summary>
    /// Read again on each appearance, as the pages this one opens change the stored sign-in.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        loadState();
    }

    /// <summary>
    /// A validated Dalvilia licence is the master user's sign-in, a stored shop number the shop's,
    /// a stored user name the cashier's.
    /// </summary>
    void loadState()
    {
        mLicenseSettings = new LicenseSettings(null);
        string shop = mSettings.getSetting("StoreName", "");
        string user = mSettings.getSetting("DalviliaUserName", "");

        if (mLicenseSettings.Settings.BackOfficeType != "Dalvilia" || mLicenseSettings.Settings.LicenseStatus != "OK")
        {
            mLoginState = DalviliaLoginState.LoggedOut;
        }
        else if (mSettings.getSetting("ItemStoreNumber", "") == "")
        {
            mLoginState = DalviliaLoginState.MasterUserLoggedIn;
        }
        else if (user == "")
        {
            mLoginState = DalviliaLoginState.ShopSelected;
        }
        else
        {
            mLoginState = DalviliaLoginState.UserSelected;
        }

        string masterUser = mLicenseSettings.Settings.LicenseKey;
        if (mLicenseSettings.Settings.DalviliaLoginType == "Subuser")
        {
            masterUser += " / " + mLicenseSettings.Settings.SubUserName;
        }

        SelectedMasterUser.Text = AppResources.DalviliaSelectedMasterUser + ": " + masterUser;
        SelectedMasterUser.IsVisible = mLoginState >= DalviliaLoginState.MasterUserLoggedIn;
        SelectedShop.Text = AppResources.DalviliaSelectedShop + ": " + shop;
        SelectedShop.IsVisible = mLoginState >= DalviliaLoginState.ShopSelected;
        SelectedCashier.Text = AppResources.DalviliaSelectedCashier + ": " + user;
        SelectedCashier.IsVisible = mLoginState == DalviliaLoginState.UserSelected;
        AllShopsFrame.IsVisible = mLoginState >= DalviliaLoginState.ShopSelected && shop == AppResources.DalviliaAllShops;

        ShopButton.IsEnabled = mLoginState >= DalviliaLoginState.MasterUserLoggedIn && mLicenseSettings.Stores.Count > 0;
        CashierButton.IsEnabled = mLoginState >= DalviliaLoginState.ShopSelected;
        LogoutButton.IsVisible = mLoginState != DalviliaLoginState.LoggedOut;
    }

    async void MasterUserButton_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new DalviliaLoginPage());
    }

    async void ShopButton_Clicked(object sender, EventArgs e)
    {
        var page = new ShopLoginPage();
        page.mStores = mLicenseSettings.Stores.ToList();
        await Navigation.PushAsync(page);
    }

    async void CashierButton_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new UserLoginPage());
    }

    async void SettingsButton_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new SettingsPage());
    }

    /// <summary>
    /// Each level signs out the levels below it too; the master user's sign-out removes the
    /// Dalvilia licence and returns to the back-office choice.
    /// </summary>
    async void LogoutButton_Clicked(object sender, EventArgs e)
    {
        List<string> levels = new List<string>();
        if (mLoginState == DalviliaLoginState.UserSelected)
        {
            levels.Add(AppResources.LogoutCashier);
        }
        if (mLoginState >= DalviliaLoginState.ShopSelected)
        {
            levels.Add(AppResources.LogoutFromShop);
        }
        levels.Add(AppResources.LogoutMasteruser);

        string level = await DisplayActionSheet(AppResources.LogoutLevel, AppResources.Cancel, null, levels.ToArray());

        if (level == AppResources.LogoutCashier)
        {
            string message = AppResources.DalviliaLogoutUserMessage.Replace("USERNAME", "\"" + mSettings.getSetting("DalviliaUserName", "") + "\"?");
            if (await DisplayAlert(AppResources.DalviliaLogoutUserTitle, message, AppResources.OK, AppResources.Cancel))
            {
                removeUser();
            }
        }
        else if (level == AppResources.LogoutFromShop)
        {
            if (await DisplayAlert(AppResources.DalviliaLogoutShopTitle, AppResources.DalviliaLogoutShopMessage, AppResources.OK, AppResources.Cancel))
            {
                removeShop();
            }
        }
        else if (level == AppResources.LogoutMasteruser)
        {
            if (await DisplayAlert(AppResources.DalviliaLogoutMasterUserTitle, AppResources.DalviliaLogoutMasterUserMessage, AppResources.OK, AppResources.Cancel))
            {
                removeShop();
                mLicenseSettings.RemoveLicenseSettingsForDalvilia();
                await Navigation.PopToRootAsync();
                return;
            }
        }

        loadState();
    }

    /// <summary>
    /// The licence's own removal keeps StoreName, ItemStockLocation and ShopTimeZone, so they go
    /// here.
    /// </summary>
    void removeShop()
    {
        mSettings.removeSetting("ItemStoreNumber");
        mSettings.removeSetting("ItemStockLocation");
        mSettings.removeSetting("StoreName");
        mSettings.removeSetting("ShopTimeZone");
        removeUser();
    }

    void removeUser()
    {
        mSettings.removeSetting("DalviliaUserName");
        mSettings.removeSetting("DalviliaUserId");
        // The modules are granted at the cashier's sign-in, so they go with the cashier.
        mLicenseSettings.resetLicense();
    }
}
