/*
 * Lets a user pick themselves from a list and confirm with a PIN. The constructor reads the
 * server, shop and credential settings once and builds a UserClient from them. Each time the page
 * appears, a stored user name leads to a logout question; if confirmed, or if no name is stored,
 * users are fetched and the active ones of the current shop fill Users. A correct PIN stores the
 * user, refreshes the license, broadcasts a LicenseUpdatedMessage, flags mParent and pops the
 * page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BrimeRia.Resources.Strings;
using Utilities;
using CheckPoint;
using CommunityToolkit.Mvvm.Messaging;
using LorvoTixMaui.Utilities;

namespace BrimeRia;

/// <summary>
/// Gives false for null or "" and true for any other text, so "3" gives true; a non-string value
/// makes the cast throw.
/// </summary>
public class TransfersWaitingConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        string count = (string)value;
        if (count == null || count == "")
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// One-way only: binding back throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

public partial class UserLoginPage : ContentPage
{
    SettingService mSettings;
    UserClient mUserClient;

    /// <summary>
    /// These values are read once in the constructor, so later changes to the stored settings need
    /// a new page instance.
    /// </summary>
    string mServerIP;
    string mStoreID;
    string mUserName;
    string subUserName;
    string mPassword;
    string mLoginType;

    /// <summary>
    /// Raw result of the last getUsers call, before any filtering.
    /// </summary>
    public List<User> mUsers = new List<User>();

    public ObservableCollection<ListUser> Users { get { return users; } }
    ObservableCollection<ListUser> users = new ObservableCollection<ListUser>();

    /// <summary>
    /// Set by the opening page and may stay null; then a chosen user only pops this page.
    /// </summary>
    public ShopLoginPage mParent = null;
    
    public UserLoginPage()
	{
		InitializeComponent();

        mSettings = new SettingService();

        // The login type falls back to "Masteruser" when not stored; the other settings fall back
        // to "".
        mLoginType = mSettings.getSetting("DalviliaLoginType", "Masteruser");
        mServerIP = mSettings.getSetting("ItemServerAddress", "");
        mStoreID = mSettings.getSetting("ItemStoreNumber", "");
        mUserName = mSettings.getSetting("ItemUserName", "");
        subUserName = mSettings.getSetting("SubUserName", "");
        mPassword = mSettings.getSetting("ItemPassword", "");

        mUserClient = new UserClient(mLoginType, mUserName, subUserName, mPassword);
    }

    /// <summary>
    /// If a user is stored and the alert is cancelled, no reload happens and the list keeps its
    /// earlier rows, or none on first show.
    /// </summary>
    protected override async void OnAppearing()
    {
        base.OnAppearing();

        string user = mSettings.getSetting("DalviliaUserName", "");
        if (user == "") {
            loadUsers();
        } else {
            // The USERNAME placeholder becomes the name in double quotes followed by "?".
            string message = AppResources.DalviliaLogoutUserMessage.Replace("USERNAME", "\"" + user + "\"?");
            if (await DisplayAlert(AppResources.DalviliaLogoutUserTitle, message, AppResources.OK, AppResources.Cancel)) {
                mSettings.removeSetting("DalviliaUserName");
                mSettings.removeSetting("DalviliaUserId");
                loadUsers();
            }
        }
    }

    private async void loadUsers()
    {
        mUsers = await mUserClient.getUsers();
        // Emptied once the answer is in, so a page shown again lists each user once.
        users.Clear();

        if (mUsers.Count > 0)
        {
            EmptyLabel.IsVisible = false;
            foreach (User user in mUsers)
            {
                // A row is kept only if type_id is one of these two values, active is "1" and the
                // shop test below passes.
                if ((user.type_id == "793") || (user.type_id == "1020"))
                {
                    if (user.active == "1")
                    {
                        bool usershop = false;
                        // An empty shop list counts as every shop; otherwise one id must equal
                        // mStoreID, or mStoreID must be the all-shops resource text.
                        if (user.shops.Count == 0)
                        {
                            usershop = true;
                        }
                        else
                        {
                            foreach (string shopId in user.shops)
                            {
                                if ((shopId == mStoreID) || (mStoreID == AppResources.DalviliaAllShops))
                                {
                                    usershop = true;
                                    break;
                                }
                            }
                        }

                        if (usershop)
                        {
                            var u = new ListUser();
                            u.id = user.id;
                            u.name = user.full_name;
                            u.pin = user.pincode;
                            // A null or empty image falls back to the bundled userhead.png.
                            if ((user.image != null) && (user.image != ""))
                            {
                                u.image = user.image;
                            }
                            else
                            {
                                u.image = "userhead.png";
                            }
                            users.Add(u);
                        }
                    }
                }
            }

            UserList.ItemsSource = Users;
        }
        else
        {
            UserList.IsVisible = false;
            EmptyLabel.IsVisible = true;
        }
    }

    async void UserList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        // Clearing every row first leaves at most one row marked after a match.
        foreach(ListUser row in Users)
        {
            row.IsSelected = false;
        }

        ListUser user = (ListUser)e.SelectedItem;
        // Rows without a PIN cannot be chosen; the handler does nothing for them.
        if (user != null && user.pin != null)
        {
            // The prompt allows four characters on a numeric keyboard; Cancel returns null, which
            // fails the compare and shows the wrong-PIN alert.
            string result = await DisplayPromptAsync(AppResources.DalviliaSelectUser, AppResources.DalviliaInputPIN,
                                                AppResources.OK, AppResources.Cancel, null, 4, Keyboard.Numeric, null);

            if (user.pin == result)
            {
                // These are the keys OnAppearing reads and removes on logout.
                mSettings.saveSetting("DalviliaUserId", user.id);
                mSettings.saveSetting("DalviliaUserName", user.name);

                LicenseSettings mSetting = new LicenseSettings(null);
                await mSetting.SetLicenseForDalvilia();
                WeakReferenceMessenger.Default.Send(new LicenseUpdatedMessage("License Changed"));

                user.IsSelected = true;

                if (mParent != null)
                {
                    mParent.mUserWasSelected = true;
                }
                await Navigation.PopAsync();
            }
            else
            {
                await DisplayAlert(AppResources.DalviliaWrongPINTitle, AppResources.DalviliaWrongPIN, AppResources.OK);
                // Clearing the selection lets the same row be tapped again; the resulting null
                // selection is ignored by the check above.
                UserList.SelectedItem = null;
            }
        }
    }

}
