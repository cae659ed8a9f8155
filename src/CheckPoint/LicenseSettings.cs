/*
 * Manages the app's licence state. It validates a licence by key and password, by QR text, or
 * through validateDalvilia, saves the result as named entries through SettingService, and reloads
 * those entries into Settings, Modules and Stores. Each Execute method sets LicenseStatus to
 * "VALIDATING", calls a validator and stamps LicenseValidated. On success it writes the new
 * parameters with saveLicenseParameters and reloads them with FetchSettings; the key and QR paths
 * wipe the old parameters first. On failure it wipes and reloads. FetchSettings is the method that
 * copies stored values back into the in-memory objects.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CheckPoint
{
    public class LicenseSettings
    {
        /// <summary>
        /// Reads and writes named string entries; every persisted value in this class goes through
        /// it, and the second argument of getSetting is the default used when the key is absent.
        /// </summary>
        private SettingService mSettingsAdapter;
        /// <summary>
        /// In-memory view of the stored "Modules" JSON, rebuilt by FetchSettings; it stays null
        /// when the constructor is given settings.
        /// </summary>
        public IList<SubscriptionModule> Modules;
        /// <summary>
        /// Shops for the current licence: replaced by the result of validateDalvilia in the
        /// back-office path, serialized to "Shops" by saveLicenseParameters and read back by
        /// FetchSettings.
        /// </summary>
        public IList<Store> Stores;

        /// <summary>
        /// With no settings, starts from empty objects and loads everything stored; with settings,
        /// adopts them as given, reads nothing from storage and leaves Modules and Stores null.
        /// </summary>
        public LicenseSettings(Settings settings = null)
        {
            mSettingsAdapter = new SettingService();

            if (settings == null)
            {
                Settings = new Settings();
                Modules = new List<SubscriptionModule>();
                Stores = new List<Store>();

                // Fills Settings and, when their keys are stored, Modules and Stores.
                FetchSettings();

            }
            else
            {
                this.Settings = settings;
            }
        }

        /// <summary>
        /// Assigned only by the constructor; the methods here change its fields, not the reference.
        /// </summary>
        public Settings Settings { get; private set; }

        /// <summary>
        /// Validates the entered key and password with the licence service. The entered fields are
        /// saved first because removeParameters does not delete DisplayName, KeepAlive, LicenseKey,
        /// LicensePassword or SubUserName, so the FetchSettings in either branch puts them back
        /// into Settings.
        /// </summary>
        public async System.Threading.Tasks.Task ExecuteGetLicenseSettings()
        {
            Settings.LicenseStatus = "VALIDATING";

            mSettingsAdapter.saveSetting("DisplayName", Settings.DisplayName);
            // Stored as the text of bool.ToString(), "True" or "False", which FetchSettings turns
            // back into a bool with bool.Parse.
            mSettingsAdapter.saveSetting("KeepAlive", Settings.SendKeepAlive.ToString());
            mSettingsAdapter.saveSetting("LicenseKey", Settings.LicenseKey);
            mSettingsAdapter.saveSetting("LicensePassword", Settings.LicensePassword);
            mSettingsAdapter.saveSetting("SubUserName", Settings.SubUserName);

            var license = await validateLicenseKey(Settings.LicenseKey, Settings.LicensePassword);

            // Ticks count 100-nanosecond intervals and are kept as a decimal string; on success
            // saveLicenseParameters persists this value.
            Settings.LicenseValidated = DateTime.Now.Ticks.ToString();

            // NewLicense is treated like Validated; any other result code takes the error branch.
            if (license.ValidationResult.ResultCode == LicenseValidation.Validated || license.ValidationResult.ResultCode == LicenseValidation.NewLicense)
            {
                // Clearing the previous licence first means keys that removeParameters deletes and
                // the new licence lacks do not carry over.
                removeParameters();
                Settings.LicenseStatus = "OK";

                // saveLicenseParameters writes the licence and the current Settings; FetchSettings
                // then reads them back so Settings, Modules and Stores match storage.
                saveLicenseParameters(license);
                FetchSettings();

            }
            else
            {
                removeParameters();
                FetchSettings();
                Settings.LicenseStatus = "ERROR";
                Settings.LicenseMessage = license.ValidationResult.ResultCode.ToString() + " - " + license.ValidationResult.Message;
            }
        }


        /// <summary>
        /// Same flow as ExecuteGetLicenseSettings, but the licence comes from QR text and only
        /// DisplayName and KeepAlive are saved beforehand; LicenseKey, LicensePassword and
        /// SubUserName are not written before validation.
        /// </summary>
        public async System.Threading.Tasks.Task ExecuteGetLicenseSettingsFromQR(string licenseQR)
        {
            Settings.LicenseStatus = "VALIDATING";

            mSettingsAdapter.saveSetting("DisplayName", Settings.DisplayName);
            mSettingsAdapter.saveSetting("KeepAlive", Settings.SendKeepAlive.ToString());

            License license = await validateLicenseQR(licenseQR);
            Settings.LicenseValidated = DateTime.Now.Ticks.ToString();


            if (license.ValidationResult.ResultCode == LicenseValidation.Validated || license.ValidationResult.ResultCode == LicenseValidation.NewLicense)
            {
                Settings.LicenseStatus = "OK";
                removeParameters();

                saveLicenseParameters(license);
                FetchSettings();
            }
            else
            {
                Settings.LicenseStatus = "ERROR";
                Settings.LicenseMessage = license.ValidationResult.ResultCode.ToString() + " - " + license.ValidationResult.Message;

                removeParameters();
                FetchSettings();
            }
        }


        /// <summary>
        /// Validates against the Dalvilia back office with the stored login type, which defaults to
        /// "Masteruser". Sub-users that have shops assigned only keep those shops.
        /// </summary>
        public async System.Threading.Tasks.Task ExecuteGetLicenseSettingsFromDalvilia()
        {
            // Becomes true only for a sub-user whose record lists at least one shop; otherwise
            // every returned store is kept.
            bool filterShopsForUser = false;
            List<string> userShops = new List<string>();

            // Built here rather than returned by a service, so the shared success and error tail
            // below can treat this path like the others.
            License license = new License();
            license.ValidationResult = new ValidationResult();
            license.ModuleConfigurations = new List<ModuleConfiguration>();

            // Read from storage here, so a login type that was changed only in Settings is
            // replaced by the stored one.
            Settings.DalviliaLoginType = mSettingsAdapter.getSetting("DalviliaLoginType", "Masteruser");

            Settings.LicenseStatus = "VALIDATING";
            Settings.BackOfficeType = "Dalvilia";

            // A null result means the credentials were rejected; on success validateDalvilia has
            // also stored the entity-type map.
            Stores = await validateDalvilia(Settings.LicenseKey, Settings.SubUserName, Settings.LicensePassword, Settings.DalviliaLoginType);

            if (Stores != null)
            {
                if (Settings.DalviliaLoginType == "Subuser")
                {
                    UserClient cl = new UserClient(Settings.DalviliaLoginType, Settings.LicenseKey, Settings.SubUserName, Settings.LicensePassword);
                    Utilities.User u = await cl.getUser(Settings.SubUserName);
                    if (u != null)
                    {
                        // A null user or an empty shop list leaves the filter off.
                        if (u.shops != null && u.shops.Count > 0)
                        {
                            filterShopsForUser = true;
                            foreach (string shopId in u.shops)
                            {
                                userShops.Add(shopId);
                            }
                        }
                    }
                }

                if (filterShopsForUser)
                {
                    // Stored as "true" when filtering and removed otherwise, so an absent key
                    // means the full store list.
                    mSettingsAdapter.saveSetting("shopsFiltered", "true");

                    List<Store> l = new List<Store>();
                    // The outer loop runs over the user's shop ids, so the result follows the
                    // user's order. Ids with no matching store are dropped, and a repeated id adds
                    // its store twice. Example: shops [B, A, X] with stores [A, B] gives [B, A].
                    foreach (string shopId in userShops)
                    {
                        foreach (Store s in Stores)
                        {
                            if (s.id == shopId)
                            {
                                l.Add(s);
                            }
                        }
                    }

                    Stores = l;
                }
                else
                {
                    mSettingsAdapter.removeSetting("shopsFiltered");
                }

                // Reaching this point means the login returned a store list; the result is filled
                // in here.
                license.ValidationResult.ResultCode = LicenseValidation.Validated;
                license.ValidationResult.Message = "Dalvilia license validated";
                license.LicenseName = Settings.LicenseKey;

                // The master-user record supplies the currency and default price region; if it is
                // null, both keep their stored values.
                Utilities.MasteruserClient cli = new Utilities.MasteruserClient(Settings.LicenseKey, Settings.SubUserName, Settings.LicensePassword, Settings.DalviliaLoginType);
                Utilities.Masteruser m = await cli.getMasterUser();
                if (m != null)
                {
                    // removeParameters deletes both of these keys, so the key and QR paths clear
                    // them on every run.
                    mSettingsAdapter.saveSetting("Currency", m.currency);
                    mSettingsAdapter.saveSetting("DefaultPriceRegion", m.price_region_id);
                }

            }
            else
            {
                // Every null store result maps to this code and message.
                license.ValidationResult.ResultCode = LicenseValidation.UnknownLicense;
                license.ValidationResult.Message = "Username and password was not approved";
                license.LicenseName = Settings.LicenseKey;
            }

            Settings.LicenseValidated = DateTime.Now.Ticks.ToString();

            // On success the already filtered Stores is saved as "Shops" inside
            // saveLicenseParameters; unlike the key and QR paths, old parameters are not removed
            // first.
            if (license.ValidationResult.ResultCode == LicenseValidation.Validated || license.ValidationResult.ResultCode == LicenseValidation.NewLicense)
            {
                Settings.LicenseStatus = "OK";

                saveLicenseParameters(license);
                FetchSettings();

            }
            else
            {
                // Set after FetchSettings, as in ExecuteGetLicenseSettings, so the reload keeps them.
                removeParameters();
                FetchSettings();
                Settings.LicenseStatus = "ERROR";
                Settings.LicenseMessage = license.ValidationResult.ResultCode.ToString() + " - " + license.ValidationResult.Message;
            }
        }

        /// <summary>
        /// Builds the full Dalvilia module set for the stored ItemStoreNumber and saves it as a
        /// validated licence without contacting the licence service.
        /// </summary>
        public async System.Threading.Tasks.Task SetLicenseForDalvilia()
        {
            License license = new License();
            license.ValidationResult = new ValidationResult();
            license.ModuleConfigurations = new List<ModuleConfiguration>();

            license.ValidationResult.ResultCode = LicenseValidation.Validated;
            license.ValidationResult.Message = "Dalvilia license validated";
            license.LicenseName = Settings.LicenseKey;

            // Reuses the store number saved by an earlier saveLicenseParameters, or the default ""
            // when none is stored; the value is written back as ItemStoreNumber.
            var storeNumber = mSettingsAdapter.getSetting("ItemStoreNumber", "");

            await CreateDalviliaLicenseForStore(license, storeNumber);

            Settings.LicenseValidated = DateTime.Now.Ticks.ToString();
            // Set before saveLicenseParameters so that "OK" and the new timestamp are persisted
            // with the parameters.
            Settings.LicenseStatus = "OK";

            saveLicenseParameters(license);
            FetchSettings();
        }

        /// <summary>
        /// Builds a rejected-login result without contacting any service, copies its status and
        /// message into Settings, then wipes the stored parameters and reloads them.
        /// </summary>
        public void RemoveLicenseSettingsForDalvilia()
        {
            License license = new License();
            license.ValidationResult = new ValidationResult();
            license.ModuleConfigurations = new List<ModuleConfiguration>();

            license.ValidationResult.ResultCode = LicenseValidation.UnknownLicense;
            license.ValidationResult.Message = "Username and password was not approved";
            license.LicenseName = Settings.LicenseKey;

            Settings.LicenseValidated = DateTime.Now.Ticks.ToString();
            Settings.LicenseStatus = "ERROR";
            // Gives "UnknownLicense - Username and password was not approved".
            Settings.LicenseMessage = license.ValidationResult.ResultCode.ToString() + " - " + license.ValidationResult.Message;

            removeParameters();
            FetchSettings();
        }

        /// <summary>
        /// Fills the licence with a fixed configuration: one server-parameters module carrying the
        /// credentials and store number, thirteen modules each enabled by the same parameter
        /// object, and a ticket module only if the fetched configuration asks for one. It also
        /// writes a few display settings taken from that configuration.
        /// </summary>
        private async System.Threading.Tasks.Task CreateDalviliaLicenseForStore(License license, string storeNumber)
        {
            license.ApplicationName = "BrimeRia CTRL";
            // Needs a non-null LicenseKey; dashes become underscores, so "ab-12-cd" gives
            // "ab_12_cd".
            license.CustomerName = Settings.LicenseKey.Replace("-", "_");
            license.LogoURL = "https://s01.example/images/dalvilialogo.png";

            // Replaces any modules already on the licence.
            license.ModuleConfigurations = new List<ModuleConfiguration>();
            ModuleConfiguration module1 = new ModuleConfiguration();
            module1.ModuleName = "SmartStore server parameters";
            module1.ModuleParameters = new List<ModuleParameter>();

            ModuleParameter param1 = new ModuleParameter();
            param1.ParameterName = "UserName";
            param1.ParameterValue = Settings.LicenseKey;
            module1.ModuleParameters.Add(param1);

            ModuleParameter param2 = new ModuleParameter();
            param2.ParameterName = "SubUserName";
            param2.ParameterValue = Settings.SubUserName;
            module1.ModuleParameters.Add(param2);

            ModuleParameter param3 = new ModuleParameter();
            param3.ParameterName = "Password";
            param3.ParameterValue = Settings.LicensePassword;
            module1.ModuleParameters.Add(param3);

            ModuleParameter param4 = new ModuleParameter();
            param4.ParameterName = "ItemServerType";
            param4.ParameterValue = "Dalvilia";
            module1.ModuleParameters.Add(param4);

            ModuleParameter param6 = new ModuleParameter();
            param6.ParameterName = "ItemSourceType";
            param6.ParameterValue = "Dalvilia";
            module1.ModuleParameters.Add(param6);

            ModuleParameter param8 = new ModuleParameter();
            param8.ParameterName = "ServerAddress";

            // An exact, case-sensitive match of the DalviliaServer setting picks the first
            // address; any other or missing value picks the second.
            if (mSettingsAdapter.getSetting("DalviliaServer", "") == "PrismaPOS")
                param8.ParameterValue = "https://pos-nexgenprod.dalvilia.com";
            else
                param8.ParameterValue = "https://pos-etail.dalvilia.com";

            module1.ModuleParameters.Add(param8);

            ModuleParameter param9 = new ModuleParameter();
            param9.ParameterName = "StoreNumber";
            // Carries the number read by the caller; saveLicenseParameters writes it back as
            // ItemStoreNumber.
            param9.ParameterValue = storeNumber;
            module1.ModuleParameters.Add(param9);

            ModuleParameter param10 = new ModuleParameter();
            param10.ParameterName = "ShowCostPrice";
            // saveLicenseParameters copies this value into the ShowCostPrice setting.
            param10.ParameterValue = "true";
            module1.ModuleParameters.Add(param10);

            license.ModuleConfigurations.Add(module1);

            ModuleConfiguration module2 = new ModuleConfiguration();
            module2.ModuleName = "Item scan";
            module2.ModuleParameters = new List<ModuleParameter>();

            // This one instance is added to every enabled module below, so changing it after this
            // point would change all of them until the licence is serialized.
            ModuleParameter paramEnabled = new ModuleParameter();
            paramEnabled.ParameterName = "Enabled";
            paramEnabled.ParameterValue = "1";
            module2.ModuleParameters.Add(paramEnabled);

            license.ModuleConfigurations.Add(module2);

            ModuleConfiguration module3 = new ModuleConfiguration();
            module3.ModuleName = "Changes";
            module3.ModuleParameters = new List<ModuleParameter>();
            module3.ModuleParameters.Add(paramEnabled);
            license.ModuleConfigurations.Add(module3);

            ModuleConfiguration module4 = new ModuleConfiguration();
            module4.ModuleName = "Raffles";
            module4.ModuleParameters = new List<ModuleParameter>();
            module4.ModuleParameters.Add(paramEnabled);
            license.ModuleConfigurations.Add(module4);

            ModuleConfiguration module5 = new ModuleConfiguration();
            module5.ModuleName = "Ordering";
            module5.ModuleParameters = new List<ModuleParameter>();
            module5.ModuleParameters.Add(paramEnabled);
            license.ModuleConfigurations.Add(module5);

            ModuleConfiguration module6 = new ModuleConfiguration();
            module6.ModuleName = "Transfers";
            module6.ModuleParameters = new List<ModuleParameter>();
            module6.ModuleParameters.Add(paramEnabled);
            license.ModuleConfigurations.Add(module6);

            ModuleConfiguration module7 = new ModuleConfiguration();
            module7.ModuleName = "Inventory count";
            module7.ModuleParameters = new List<ModuleParameter>();
            module7.ModuleParameters.Add(paramEnabled);
            license.ModuleConfigurations.Add(module7);

            ModuleConfiguration module8 = new ModuleConfiguration();
            module8.ModuleName = "Receive purchase orders";
            module8.ModuleParameters = new List<ModuleParameter>();
            module8.ModuleParameters.Add(paramEnabled);
            license.ModuleConfigurations.Add(module8);

            ModuleConfiguration module9 = new ModuleConfiguration();
            module9.ModuleName = "Full count";
            module9.ModuleParameters = new List<ModuleParameter>();
            module9.ModuleParameters.Add(paramEnabled);
            license.ModuleConfigurations.Add(module9);

            ModuleConfiguration module10 = new ModuleConfiguration();
            module10.ModuleName = "Recommended count";
            module10.ModuleParameters = new List<ModuleParameter>();
            module10.ModuleParameters.Add(paramEnabled);
            license.ModuleConfigurations.Add(module10);

            ModuleConfiguration module11 = new ModuleConfiguration();
            module11.ModuleName = "Goods received";
            module11.ModuleParameters = new List<ModuleParameter>();
            module11.ModuleParameters.Add(paramEnabled);
            license.ModuleConfigurations.Add(module11);

            ModuleConfiguration module12 = new ModuleConfiguration();
            module12.ModuleName = "Stock adjustments";
            module12.ModuleParameters = new List<ModuleParameter>();
            module12.ModuleParameters.Add(paramEnabled);
            license.ModuleConfigurations.Add(module12);

            //kpi
            ModuleConfiguration module13 = new ModuleConfiguration();
            module13.ModuleName = "KPI figures";
            module13.ModuleParameters = new List<ModuleParameter>();
            module13.ModuleParameters.Add(paramEnabled);
            license.ModuleConfigurations.Add(module13);

            ModuleConfiguration module14 = new ModuleConfiguration();
            module14.ModuleName = "Markdown";
            module14.ModuleParameters = new List<ModuleParameter>();
            module14.ModuleParameters.Add(paramEnabled);
            license.ModuleConfigurations.Add(module14);

            Utilities.ConfigurationClient cl = new Utilities.ConfigurationClient();

            // Anything thrown while fetching or reading the configurations is caught and ignored,
            // so the licence keeps the modules built above, and only the settings written before
            // the exception remain.
            try
            {
                List<Utilities.Configuration> configs = await cl.GetConfigurations();

                // Each entry is checked against every key below in list order; a key that appears
                // twice is applied twice, and the later value wins.
                foreach (Utilities.Configuration c in configs)
                {
                    // Maps "true" to "1" and any other value to "0", the same mapping used for
                    // ShowProductImages below.
                    if (c.identifier == "mPOS.Setting.PrinterFeatures.Enabled")
                    {
                        if (c.value == "true")
                            mSettingsAdapter.saveSetting("ScanEachBarcode", "1");
                        else
                            mSettingsAdapter.saveSetting("ScanEachBarcode", "0");
                    }


                    // Added only when the value is exactly "true"; each such entry adds one more
                    // Ticket validation module.
                    if (c.identifier == "Shared.Setting.Ticket.Enabled" && c.value == "true")
                    {
                        ModuleConfiguration module15 = new ModuleConfiguration();
                        module15.ModuleName = "Ticket validation";
                        module15.ModuleParameters = new List<ModuleParameter>();
                        module15.ModuleParameters.Add(paramEnabled);
                        license.ModuleConfigurations.Add(module15);
                    }

                    // This key and LorvoTix.Product.ShowCostPrice.Enabled both write ShowCostPrice,
                    // so whichever comes later in the list decides.
                    if (c.identifier == "mPOS.Setting.CashPayment.Enabled")
                    {
                        if (c.value == "true")
                            mSettingsAdapter.saveSetting("ShowCostPrice", "true");
                        else
                            mSettingsAdapter.removeSetting("ShowCostPrice");
                    }

                    if (c.identifier == "LorvoTix.Product.ShowCostPrice.Enabled")
                    {
                        if (c.value == "true")
                            mSettingsAdapter.saveSetting("ShowCostPrice", "true");
                        else
                            mSettingsAdapter.removeSetting("ShowCostPrice");
                    }

                    if (c.identifier == "LorvoTix.Product.ShowProductImages.Enabled")
                    {
                        if (c.value == "true")
                            mSettingsAdapter.saveSetting("ShowProductImages", "1");
                        else
                            mSettingsAdapter.saveSetting("ShowProductImages", "0");
                    }
                }
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Identifies the device by the device ID from EnvironmentService and by the current
        /// DisplayName; the other two constructor arguments are passed as they stand. The returned
        /// licence is not checked here, so callers read its ValidationResult.
        /// </summary>
        public async System.Threading.Tasks.Task<License> validateLicenseKey(string licenseKey, string licensePassword)
        {
            EnvironmentService g = new EnvironmentService();
            string lviewName = Settings.DisplayName;

            LicenseRestClient Client = new LicenseRestClient(g.GetDeviceID(), lviewName, "7", "1.0");
            License l = await Client.ValidateLicense(licenseKey, licensePassword);

            return l;
        }

        /// <summary>
        /// Returns the shop list from the back-office login, or null when the login is rejected; on
        /// success it also saves an entity-type lookup as JSON under "EntityTypes".
        /// </summary>
        public async System.Threading.Tasks.Task<List<Store>> validateDalvilia(string licenseKey, string subUser, string licensePassword, string dalviliaLoginType)
        {
            DalviliaLicenseRestClient Client = new DalviliaLicenseRestClient(licenseKey, subUser, licensePassword, dalviliaLoginType);

            List<Store> l = await Client.ValidateDalvilia();

            if (l != null)
            {
                /* Get entity types from Dalvilia and save it to settings */
                List<EntityType> types = await Client.getEntityTypes();

                Dictionary<string, string> pType = new Dictionary<string, string>();
                foreach (EntityType t in types)
                {
                    // The key is the context and label joined by a dot, and a repeated key keeps
                    // the last id. Example: context "item", label "Size" and id "a1" give
                    // {"item.Size":"a1"}.
                    string key = t.context + "." + t.label;
                    pType[key] = t.id;
                }

                string json = JsonConvert.SerializeObject(pType);
                mSettingsAdapter.saveSetting("EntityTypes", json);
            }

            return l;
        }

        /// <summary>
        /// Same client setup as validateLicenseKey, but the QR text takes the place of key and
        /// password.
        /// </summary>
        public async System.Threading.Tasks.Task<License> validateLicenseQR(string licenseQR)
        {
            EnvironmentService g = new EnvironmentService();
            string lviewName = Settings.DisplayName;

            LicenseRestClient Client = new LicenseRestClient(g.GetDeviceID(), lviewName, "7", "1.0");
            License l = await Client.ValidateQRLicense(licenseQR);

            return l;
        }


        /// <summary>
        /// Persists licence fields, shops and modules, then copies server parameters into Item*
        /// settings.
        /// </summary>
        private void saveLicenseParameters(License license)
        {
            mSettingsAdapter.saveSetting("AppTitle", license.ApplicationName);
            mSettingsAdapter.saveSetting("LogoURL", license.LogoURL);
            mSettingsAdapter.saveSetting("LicenseName", license.LicenseName);
            mSettingsAdapter.saveSetting("CustomerName", license.CustomerName);

            // A null Stores leaves "Shops" as it is; an empty list is saved as "[]".
            if (Stores != null)
            {
                mSettingsAdapter.saveSetting("Shops", JsonConvert.SerializeObject(Stores));
            }

            if (license.ModuleConfigurations != null)
            {
                // Saved as ModuleConfiguration JSON, the same type that FetchSettings deserializes
                // before converting each entry to a SubscriptionModule.
                mSettingsAdapter.saveSetting("Modules", JsonConvert.SerializeObject(license.ModuleConfigurations));

                foreach (ModuleConfiguration mc in license.ModuleConfigurations)
                {
                    // Only the module named exactly "SmartStore server parameters" is mapped to
                    // Item* and display settings; parameter names not listed below are ignored.
                    if (mc.ModuleName == "SmartStore server parameters")
                    {
                        foreach (ModuleParameter p in mc.ModuleParameters)
                        {
                            // Reads BackofficeType from storage, which this method updates only at
                            // its end, so the value written here is the one stored before this
                            // call.
                            mSettingsAdapter.saveSetting("ItemSourceType", mSettingsAdapter.getSetting("BackofficeType", "SmartStore"));

                            if (p.ParameterName == "ServerAddress")
                            {
                                mSettingsAdapter.saveSetting("ItemServerAddress", p.ParameterValue);
                            }

                            if (p.ParameterName == "StoreNumber")
                            {
                                mSettingsAdapter.saveSetting("ItemStoreNumber", p.ParameterValue);
                            }

                            if (p.ParameterName == "UserName")
                            {
                                mSettingsAdapter.saveSetting("ItemUserName", p.ParameterValue);
                            }

                            if (p.ParameterName == "SubUserName")
                            {
                                mSettingsAdapter.saveSetting("ItemSubUserName", p.ParameterValue);
                            }

                            if (p.ParameterName == "Password")
                            {
                                mSettingsAdapter.saveSetting("ItemPassword", p.ParameterValue);
                            }

                            // ShowCostPrice, ScanEachBarcode and Currency can also be written
                            // elsewhere in this class; whichever write runs last is the one kept.
                            if (p.ParameterName == "ShowCostPrice")
                            {
                                mSettingsAdapter.saveSetting("ShowCostPrice", p.ParameterValue);
                            }

                            if (p.ParameterName == "Company")
                            {
                                mSettingsAdapter.saveSetting("ItemCompany", p.ParameterValue);
                            }

                            if (p.ParameterName == "RouterUser")
                            {
                                mSettingsAdapter.saveSetting("UserNameForRouter", p.ParameterValue);
                            }

                            if (p.ParameterName == "RouterPassword")
                            {
                                mSettingsAdapter.saveSetting("PasswordForRouter", p.ParameterValue);
                            }

                            if (p.ParameterName == "IsLocallyInstalled")
                            {
                                mSettingsAdapter.saveSetting("SmartStoreIsLocallyInstalled", p.ParameterValue);
                            }

                            if (p.ParameterName == "HideMinMaxButton")
                            {
                                mSettingsAdapter.saveSetting("HideMinMaxButton", p.ParameterValue);
                            }

                            if (p.ParameterName == "Currency")
                            {
                                mSettingsAdapter.saveSetting("Currency", p.ParameterValue);
                            }

                            if (p.ParameterName == "AddRowForEachItem")
                            {
                                mSettingsAdapter.saveSetting("AddRowForEachItem", p.ParameterValue);
                            }

                            if (p.ParameterName == "ScanEachBarcode")
                            {
                                mSettingsAdapter.saveSetting("ScanEachBarcode", p.ParameterValue);
                            }

                            if (p.ParameterName == "ShowLastChangedItemOnTop")
                            {
                                mSettingsAdapter.saveSetting("ShowLastChangedItemOnTop", p.ParameterValue);
                            }

                            if (p.ParameterName == "ReturnItemsWithDecimals")
                            {
                                // Only "1" stores the flag; any other value removes the key, so an
                                // absent key means off.
                                if (p.ParameterValue == "1")
                                    mSettingsAdapter.saveSetting("useFloatOnReturns", p.ParameterValue);
                                else
                                    mSettingsAdapter.removeSetting("useFloatOnReturns");
                            }

                            if (p.ParameterName == "DisableQRCodes")
                            {
                                if (p.ParameterValue == "1")
                                    mSettingsAdapter.saveSetting("disableQRCodes", p.ParameterValue);
                                else
                                    mSettingsAdapter.removeSetting("disableQRCodes");
                            }


                            if (p.ParameterName == "HideProductImages")
                            {
                                // Inverted mapping: HideProductImages "1" gives ShowProductImages
                                // "0", and any other value gives "1".
                                if (p.ParameterValue == "1")
                                    mSettingsAdapter.saveSetting("ShowProductImages", "0");
                                else
                                    mSettingsAdapter.saveSetting("ShowProductImages", "1");
                            }

                        }
                    }

                    // UseKPI is only ever set here; removeParameters and removeModules clear it.
                    if (mc.ModuleName == "KPI figures")
                    {
                        mSettingsAdapter.saveSetting("UseKPI", "true");
                    }
                    
                }
            }

            //Save Dalvilia settings
            mSettingsAdapter.saveSetting("DalviliaLoginType", Settings.DalviliaLoginType);
            mSettingsAdapter.saveSetting("LicenseKey", Settings.LicenseKey);
            mSettingsAdapter.saveSetting("SubUserName", Settings.SubUserName);
            mSettingsAdapter.saveSetting("LicensePassword", Settings.LicensePassword);

            // Persists the in-memory Settings, including the LicenseStatus and LicenseValidated
            // that callers set just before, so FetchSettings can read them back.
            mSettingsAdapter.saveSetting("LicenseKeyTextColor", Settings.LicenseKeyTextColor);
            mSettingsAdapter.saveSetting("LicenseValidated", Settings.LicenseValidated);
            mSettingsAdapter.saveSetting("LicenseStatus", Settings.LicenseStatus);
            mSettingsAdapter.saveSetting("LicenseMessage", Settings.LicenseMessage);
            mSettingsAdapter.saveSetting("LicenseKeyImage", Settings.LicenseKeyImage);
            mSettingsAdapter.saveSetting("BackofficeType", Settings.BackOfficeType);
        }


        /// <summary>
        /// Wipes every stored licence parameter, clears Modules and Stores and calls
        /// Settings.clearSettings, but does not call FetchSettings.
        /// </summary>
        public void deleteCurrentLicense()
        {
            removeParameters();
        }

        /// <summary>
        /// Narrower than deleteCurrentLicense: it drops only the module list, LicenseName and
        /// UseKPI, and server parameters, shops and credentials stay stored.
        /// </summary>
        public void resetLicense()
        {
            removeModules();
        }

        private void removeModules()
        {
            this.Modules.Clear();
            mSettingsAdapter.removeSetting("LicenseName");
            mSettingsAdapter.removeSetting("Modules");
            mSettingsAdapter.removeSetting("UseKPI");
        }

        /// <summary>
        /// Keeps DisplayName, KeepAlive, LicenseKey, LicensePassword, SubUserName and
        /// DalviliaLoginType in storage, so a following FetchSettings refills the login fields.
        /// </summary>
        private void removeParameters()
        {
            Settings.clearSettings();
            this.Modules.Clear();

            if (Stores != null)
            {
                // Clears the list in place, so every reference to this same list sees it empty.
                Stores.Clear();
            }

            mSettingsAdapter.removeSetting("AppTitle");
            mSettingsAdapter.removeSetting("LogoURL");
            mSettingsAdapter.removeSetting("LicenseName");
            mSettingsAdapter.removeSetting("BackofficeType");
            mSettingsAdapter.removeSetting("Modules");

            mSettingsAdapter.removeSetting("Shops");
            mSettingsAdapter.removeSetting("DefaultPriceRegion");
            mSettingsAdapter.removeSetting("ShopPriceRegion");

            mSettingsAdapter.removeSetting("ItemServerAddress");
            mSettingsAdapter.removeSetting("ItemServerType");
            mSettingsAdapter.removeSetting("ItemStoreNumber");
            mSettingsAdapter.removeSetting("ItemUserName");
            mSettingsAdapter.removeSetting("ItemSubUserName");
            mSettingsAdapter.removeSetting("ItemPassword");
            mSettingsAdapter.removeSetting("ShowCostPrice");
            mSettingsAdapter.removeSetting("ItemCompany");
            mSettingsAdapter.removeSetting("SmartStoreIsLocallyInstalled");
            mSettingsAdapter.removeSetting("UserNameForRouter");
            mSettingsAdapter.removeSetting("PasswordForRouter");
            mSettingsAdapter.removeSetting("Currency");
            mSettingsAdapter.removeSetting("AddRowForEachItem");
            mSettingsAdapter.removeSetting("ScanEachBarcode");
            mSettingsAdapter.removeSetting("useFloatOnReturns");
            mSettingsAdapter.removeSetting("disableQRCodes");

            mSettingsAdapter.removeSetting("UseKPI");

            mSettingsAdapter.removeSetting("LicenseName");
            mSettingsAdapter.removeSetting("LicenseKeyTextColor");
            mSettingsAdapter.removeSetting("LicenseValidated");
            mSettingsAdapter.removeSetting("LicenseStatus");
            mSettingsAdapter.removeSetting("LicenseMessage");
            mSettingsAdapter.removeSetting("LicenseKeyImage");
        }

        /// <summary>
        /// Copies stored values into Settings, using defaults for missing keys, then rebuilds
        /// Modules and Stores only when their JSON keys exist; when a key is missing, the current
        /// list is left as it is.
        /// </summary>
        private void FetchSettings()
        {
            Settings.DisplayName = mSettingsAdapter.getSetting("DisplayName", "");
            // bool.Parse accepts "True" or "False" in any case, matching what the Execute methods
            // save; any other stored text makes it throw FormatException.
            Settings.SendKeepAlive = bool.Parse(mSettingsAdapter.getSetting("KeepAlive", "false"));

            Settings.DalviliaLoginType = mSettingsAdapter.getSetting("DalviliaLoginType", "Masteruser");
            Settings.LicenseKey = mSettingsAdapter.getSetting("LicenseKey", "");
            Settings.SubUserName = mSettingsAdapter.getSetting("SubUserName", "");
            Settings.LicensePassword = mSettingsAdapter.getSetting("LicensePassword", "");
            Settings.LicenseKeyImage = mSettingsAdapter.getSetting("LicenseKeyImage", "validationUnknown.png");
            Settings.LicenseKeyTextColor = mSettingsAdapter.getSetting("LicenseKeyTextColor", "#000000");
            Settings.LicenseValidated = mSettingsAdapter.getSetting("LicenseValidated", "");
            Settings.LicenseStatus = mSettingsAdapter.getSetting("LicenseStatus", "");
            Settings.LicenseMessage = mSettingsAdapter.getSetting("LicenseMessage", "");
            Settings.LicenseName = mSettingsAdapter.getSetting("LicenseName", "");
            Settings.BackOfficeType = mSettingsAdapter.getSetting("BackofficeType", "SmartStore");

            //Modules
            var moduleValues = mSettingsAdapter.getSetting("Modules", null);
            if (moduleValues != null)
            {
                this.Modules.Clear();

                // Each stored ModuleConfiguration becomes a SubscriptionModule, whose parameters
                // mask values with password-like names when read.
                List<ModuleConfiguration> mc = JsonConvert.DeserializeObject<List<ModuleConfiguration>>(moduleValues);

                foreach (ModuleConfiguration c in mc)
                {
                    //Temp object for conversion from license module to subscription module
                    SubscriptionModule m = new SubscriptionModule();
                    m.ModuleName = c.ModuleName;
                    m.Description = c.Description;
                    foreach (ModuleParameter p in c.ModuleParameters)
                    {
                        SubscriptionModuleParameter pm = new SubscriptionModuleParameter();
                        pm.ParameterName = p.ParameterName;
                        pm.ParameterValue = p.ParameterValue;
                        pm.ParameterDescription = p.ParameterDescription;
                        m.Parameters.Add(pm);
                    }
                    this.Modules.Add(m);
                }
            }

            //Stores
            var storeValues = mSettingsAdapter.getSetting("Shops", null);
            if (storeValues != null)
            {
                this.Stores.Clear();
                // The old list is cleared and then replaced with a new object, so earlier
                // references to it see an empty list, not the loaded one.
                this.Stores = JsonConvert.DeserializeObject<List<Store>>(storeValues);
            }
        }
    }
}
