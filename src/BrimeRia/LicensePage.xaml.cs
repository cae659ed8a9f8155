/*
 * Shows the license entry form, the validation result and the list of licensed modules.
 * loadSettings copies the values held by a LicenseSettings instance into the labels and entries,
 * then rebuilds Modules from the module list. It translates the known English module names from
 * the server into localized text. Validating writes the entered key and password into the
 * settings, awaits ExecuteGetLicenseSettings and reloads the view. When modules result, it
 * broadcasts LicenseUpdatedMessage through WeakReferenceMessenger. Logging out deletes the
 * license, reloads the view and rebuilds the root page.
 */
using BrimeRia.Resources.Strings;
using CheckPoint;
using System.Collections.ObjectModel;
using LorvoTixMaui.Utilities;
using CommunityToolkit.Mvvm.Messaging;

namespace BrimeRia;

public partial class LicensePage : ContentPage
{
    public BackofficeSelectionPage mBackofficePage;
    bool printAllowed = false;
    /// <summary>
    /// ObservableCollection raises change notifications on Clear and Add, so anything observing
    /// Modules updates as loadSettings rebuilds it.
    /// </summary>
    ObservableCollection<SubscriptionModule> modules = new ObservableCollection<SubscriptionModule>();
    public ObservableCollection<SubscriptionModule> Modules { get => modules; }

    SettingService mSettings = new SettingService();
    LicenseSettings licenseSettings = new LicenseSettings(null);

    public LicensePage()
    {
        InitializeComponent();

        // This status stays in place only until OnAppearing calls loadSettings, which overwrites
        // it with the stored license values.
        ValidationImage.Source = "validationUnknown.png";
        ValidationMessage.Text = AppResources.NotValidated;
    }



    protected override void OnAppearing()
    {
        base.OnAppearing();

        // loadSettings renames the modules in place, so a list read earlier no longer matches.
        licenseSettings = new LicenseSettings(null);
        loadSettings();

    }

    void loadSettings()
    {
        printAllowed = false;

        // The collection is cleared first so that repeated loads, on each appearance and after
        // each validation, don't duplicate entries.
        Modules.Clear();

        LicenseKeyLabel.Text = AppResources.LicenseKey;
        PasswordLabel.Text = AppResources.LicensePassword;
        ValidateButton.Text = AppResources.ValidateLicense;
        ValidationResultLabel.Text = AppResources.ValidationResult;

        LicenseNameLabel.Text = AppResources.LicenseName;

        Licensekey.Text = licenseSettings.Settings.LicenseKey;
        Licensekey.Placeholder = AppResources.LicenseKeyPlaceHolder;

        Licensepassword.Text = licenseSettings.Settings.LicensePassword;

        ValidationImage.Source = licenseSettings.Settings.LicenseKeyImage;

        LicenseName.Text = licenseSettings.Settings.LicenseName;
        ValidationMessage.Text = licenseSettings.Settings.LicenseMessage;

        ValidationResultFrame.IsVisible = true;

        // Clean up module names , they are returned by the server in english
        List<SubscriptionModule> unProcessedModules = (List<SubscriptionModule>)licenseSettings.Modules;
        // The logout button is shown only when at least one module came back, whether or not that
        // module is displayable.
        if (unProcessedModules.Count > 0)
        {
            LogoutButton.IsVisible = true;

            foreach (SubscriptionModule module in unProcessedModules)
            {
                // Matching is exact on the English server names. A name not listed here is not
                // shown. Each module object is renamed in place, which is why a repeated read of
                // the same list would no longer match these cases.
                switch (module.ModuleName)
                {
                    case "Inventory count":
                        {
                            module.ModuleName = AppResources.ModuleName_InventoryCount;
                            module.Description = AppResources.ModuleDescription_InventoryCount;
                            module.ImageURL = "module.png";
                            Modules.Add(module);
                            break;
                        }
                    case "Label printing":
                        {
                            // Label printing is not added to the visible list. Instead it persists
                            // a PrintingAllowed flag, and only the value "true" is written here.
                            mSettings.saveSetting("PrintingAllowed", "true");
                            break;
                        }
                    case "Goods received":
                        {
                            module.ModuleName = AppResources.ModuleName_GoodsReceived;
                            module.Description = AppResources.ModuleDescription_GoodsReceived;
                            module.ImageURL = "module.png";
                            Modules.Add(module);
                            break;
                        }
                    case "Item scan":
                        {
                            module.ModuleName = AppResources.ModuleName_ItemScan;
                            module.Description = AppResources.ModuleDescription_ItemScan;
                            module.ImageURL = "module.png";
                            Modules.Add(module);
                            break;
                        }
                    case "Stock adjustments":
                        {
                            module.ModuleName = AppResources.ModuleName_StockAdjustments;
                            module.Description = AppResources.ModuleDescription_StockAdjustments;
                            module.ImageURL = "module.png";
                            Modules.Add(module);
                            break;
                        }
                    case "Ordering":
                        {
                            module.ModuleName = AppResources.ModuleName_Ordering;
                            module.Description = AppResources.ModuleDescription_Ordering;
                            module.ImageURL = "module.png";
                            Modules.Add(module);
                            break;
                        }
                    case "Return":
                        {
                            module.ModuleName = AppResources.ModuleName_Returns;
                            module.Description = AppResources.ModuleDescription_Returns;
                            module.ImageURL = "module.png";
                            Modules.Add(module);
                            break;
                        }
                    case "Customer orders":
                        {
                            module.ModuleName = AppResources.ModuleName_CustomerOrders;
                            module.Description = AppResources.ModuleDescription_CustomerOrders;
                            module.ImageURL = "module.png";
                            Modules.Add(module);
                            break;
                        }
                    case "Store transfers":
                        {
                            module.ModuleName = AppResources.ModuleName_StoreTransfers;
                            module.Description = AppResources.ModuleDescription_StoreTransfers;
                            module.ImageURL = "module.png";
                            Modules.Add(module);
                            break;
                        }
                    case "Campaigns":
                        {
                            module.ModuleName = AppResources.ModuleName_Campaigns;
                            module.Description = AppResources.ModuleDescription_Campaigns;
                            module.ImageURL = "module.png";
                            Modules.Add(module);
                            break;
                        }
                }
            }
        }
        else
        {
            LogoutButton.IsVisible = false;
        }
    }

    /// <summary>
    /// The order matters: the entered values must be in the settings before the server call reads
    /// them, and the view is reloaded only after the call completes.
    /// </summary>
    async Task SaveSettings()
    {

        // Update settings with the text boxes
        licenseSettings.Settings.LicenseKey = Licensekey.Text;
        licenseSettings.Settings.LicensePassword = Licensepassword.Text;
        // The backoffice type is always set to the same fixed value, whatever was stored before.
        licenseSettings.Settings.BackOfficeType = "SmartStore";

        await licenseSettings.ExecuteGetLicenseSettings();

        loadSettings();

    }

    /// <summary>
    /// Because this is an async void event handler, any exception is caught here and written to the
    /// console instead of propagating.
    /// </summary>
    async void Button_Clicked(object sender, EventArgs e)
    {
        try
        {
            // Both fields must be non-empty. Otherwise the else branch shows a missing-fields
            // message and no server call is made.
            if (Licensekey.Text != "" && Licensepassword.Text != "")
            {
                // The entries and the button are disabled while validation is awaited, so a second
                // click cannot start an overlapping request or change the inputs mid-call.
                Licensekey.IsEnabled = false;
                Licensepassword.IsEnabled = false;
                ValidateButton.IsEnabled = false;

                ValidationImage.Source = "validating.png";
                ValidationMessage.Text = AppResources.Validating;

                await SaveSettings();

                // These lines run only when SaveSettings returns normally.
                Licensekey.IsEnabled = true;
                Licensepassword.IsEnabled = true;
                ValidateButton.IsEnabled = true;
                // The message is sent only when the reload produced at least one displayable
                // module, which excludes a license with only label printing.
                if (Modules.Count > 0)
                {
                    WeakReferenceMessenger.Default.Send(new LicenseUpdatedMessage("License Changed"));
                }
            }
            else
            {
                ValidationMessage.Text = AppResources.MissingLicenseFields;
                ValidationImage.Source = "validationUnknown.png";
            }
        }
        catch (Exception ex)
        {
            Console.Out.WriteLine(ex.Message);
        }
    }

    void LogoutButton_Pressed(System.Object sender, System.EventArgs e)
    {
        // The license is deleted before loadSettings runs, so the reload reads whatever
        // licenseSettings holds after the deletion.
        licenseSettings.deleteCurrentLicense();
        Modules.Clear();

        loadSettings();

        // Replacing the root page rebuilds the app's tabs for the logged-out state.
        Application.Current.MainPage = new TopTabPage();
    }

    async void SettingsButton_Clicked(System.Object sender, System.EventArgs e)
    {
        var settingsPage = new SettingsPage();
        await Navigation.PushAsync(settingsPage);
    }
}
