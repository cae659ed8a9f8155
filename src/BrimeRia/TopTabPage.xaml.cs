/*
 * Builds the app's root tab bar with three navigation stacks: sales, menu and settings. Before the
 * tabs are built, it applies a saved language. It opens the settings tab when the license lists no
 * modules and the menu tab otherwise, and jumps back to the menu whenever a license-updated
 * message arrives. Each time the page appears, it asks for Bluetooth, camera and storage
 * permissions and closes the app if any is refused. For one back office type, it then reloads the
 * license and reports a license error in an alert.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.Messaging;
using BrimeRia.Resources.Strings;
using LorvoTixMaui.Utilities;
using System.Globalization;

namespace BrimeRia;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TopTabPage : TabbedPage
{
    /// <summary>
    /// License state; the constructor reads its module count to choose the first tab, and
    /// OnAppearing refreshes it.
    /// </summary>
    CheckPoint.LicenseSettings licenseSettings = new(null);
    /// <summary>
    /// Key-value settings store, used here for the saved language and the camera scanner flag.
    /// </summary>
    CheckPoint.SettingService mSettings = new();

    public TopTabPage()
    {
        InitializeComponent();

        BarTextColor = Colors.White;
        BarBackgroundColor = Color.FromRgb(60, 51, 100);
        SelectedTabColor = Colors.White;
        UnselectedTabColor = Colors.DarkGray;

        // An empty default means no language was saved, so the device culture is kept.
        string SelectedLanguage = mSettings.getSetting("SelectedLanguage", "");

        // The culture is set before any tab is created, so the AppResources titles below resolve
        // in the chosen language.
        if (SelectedLanguage != "")
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(SelectedLanguage);
            Thread.CurrentThread.CurrentCulture = new CultureInfo(SelectedLanguage);
            AppResources.Culture = new CultureInfo(SelectedLanguage);
        }

        var startPage = new StartPage();
        var nav1 = new NavigationPage(startPage)
        {
            IconImageSource = "graph.png",
            Title = AppResources.Sales,
            BarBackgroundColor = Color.FromRgb(60, 51, 100)
        };
        this.Children.Add(nav1);

        var menuPage = new MenuPage();
        var nav2 = new NavigationPage(menuPage)
        {
            IconImageSource = "menu.png",
            Title = AppResources.Menu,
            BarBackgroundColor = Color.FromRgb(60, 51, 100)
        };
        this.Children.Add(nav2);

        // The settings root receives the other two root pages and this tab page, so it can reach
        // them.
        var backofficeSelectionPage = new BackofficeSelectionPage()
        {
            mMenuPage = menuPage,
            mStartPage = startPage,
            mParent = this
        };

        var nav3 = new NavigationPage(backofficeSelectionPage)
        {
            IconImageSource = "cog.png",
            Title = AppResources.Settings,
            BarBackgroundColor = Color.FromRgb(60, 51, 100)
        };
        this.Children.Add(nav3);

        // The indices follow the order the tabs were added: 2 is settings and 1 is menu. With zero
        // licensed modules the user lands on settings; otherwise on the menu.
        if (licenseSettings.Modules.Count == 0)
        {
            SelectedItem = 2;
            CurrentPage = Children[2];
        }
        else
        {
            SelectedItem = 1;
            CurrentPage = Children[1];
        }

        WeakReferenceMessenger.Default.Register<LicenseUpdatedMessage>(this, (r, m) =>
        {
            // The message may arrive off the UI thread, so tab changes are posted to the main
            // thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                SelectedItem = 1;
                CurrentPage = Children[1];
            });
        });
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        try
        {
            // CheckPermissions catches its own errors and returns false, so a failed check also
            // ends in the close-app branch.
            bool result = await CheckPermissions();

            if (!result)
            {
                await Toast.Make("Not all permissions were accepted. Application will close.").Show();
                Application.Current?.Quit();
            }
        }
        catch (Exception e)
        {
            await Toast.Make("Error while checking permissions: " + e.Message, ToastDuration.Short, 14).Show();
        }

        // The license is fetched only for this back office type; a status of "ERROR" shows its
        // message in an alert.
        if (licenseSettings.Settings.BackOfficeType == "SmartStore")
        {
            await licenseSettings.ExecuteGetLicenseSettings();

            if (licenseSettings.Settings.LicenseStatus == "ERROR")
            {
                await DisplayAlert(AppResources.NoLicenseLoaded, licenseSettings.Settings.LicenseMessage, "OK");
            }
        }
    }

    /// <summary>
    /// The three permissions are requested one after another, so prompts appear in sequence. The
    /// camera result is saved as the scanner setting whatever the overall outcome. The method
    /// returns true only when all three are granted or limited.
    /// </summary>
    async Task<bool> CheckPermissions()
    {
        try
        {
            PermissionStatus permissionStatusBluetooth = await CheckBluetoothPermissions();

            PermissionStatus permissionStatusCamera = await CheckPermissions<Permissions.Camera>();

            if (permissionStatusCamera != PermissionStatus.Granted)
            {
                mSettings.saveSetting("UseCameraScanner", "No");
            }
            else
            {
                mSettings.saveSetting("UseCameraScanner", "Yes");
            }

            PermissionStatus permissionStatusStorage = await CheckPermissions<Permissions.StorageWrite>();

            return IsGranted(permissionStatusCamera) &&
                   IsGranted(permissionStatusBluetooth) &&
                   IsGranted(permissionStatusStorage);
        }
        catch (Exception e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Toast.Make("Error while checking permissions: " + e.Message, ToastDuration.Short, 14).Show();
            });
        }

        return false;
    }

    async Task<PermissionStatus> CheckBluetoothPermissions()
    {
        PermissionStatus permissionStatusBluetooth = PermissionStatus.Granted; // For non-Android platforms

        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            // Android 12 and later use the Bluetooth permission; older versions need location
            // access to scan for Bluetooth devices.
            if (DeviceInfo.Version.Major >= 12)
            {
                permissionStatusBluetooth = await CheckPermissions<BLEPermission>();
            }
            else
            {
                permissionStatusBluetooth = await CheckPermissions<Permissions.LocationWhenInUse>();
            }
        }

        return permissionStatusBluetooth;
    }

    /// <summary>
    /// The user is prompted only when the status is not already granted. If a call throws, the last
    /// status obtained is returned. For example, if the check gives Denied and the request throws,
    /// Denied is returned; if the check itself throws, Unknown is returned.
    /// </summary>
    async Task<PermissionStatus> CheckPermissions<TPermission>() where TPermission : Permissions.BasePermission, new()
    {
        PermissionStatus status = PermissionStatus.Unknown;
        try
        {
            status = await Permissions.CheckStatusAsync<TPermission>();

            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<TPermission>();
            }
        }
        catch (Exception e)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await Toast.Make("Error while checking permissions: " + e.Message, ToastDuration.Short, 14).Show();
            });
        }

        return status;
    }

    static bool IsGranted(PermissionStatus status)
    {
        // A limited grant counts as enough to proceed.
        return status == PermissionStatus.Granted || status == PermissionStatus.Limited;
    }

    protected override async void OnCurrentPageChanged()
    {
        base.OnCurrentPageChanged();

        // Switching tabs returns the newly selected tab to its root page; the settings root then
        // goes on to the saved back office again, as a Back to it does not.
        if (((NavigationPage)CurrentPage).RootPage is BackofficeSelectionPage backofficePage)
        {
            backofficePage.transitToLoginPage = true;
        }
        // The cast relies on every child being a NavigationPage, as all three added in the
        // constructor are.
        await ((NavigationPage)CurrentPage).PopToRootAsync();
    }

    bool IsLocationServiceEnabled()
    {
        // Uses Android-only APIs to report whether the GPS location provider is enabled.
        var locationManager = (Android.Locations.LocationManager?)Android.App.Application.Context.GetSystemService(Android.Content.Context.LocationService);

        bool providerEnabled = locationManager!.IsProviderEnabled(Android.Locations.LocationManager.GpsProvider);
        return providerEnabled;
    }
}
