/*
 * Drives the app through the licence screen and the start-up licence check, asserting on screen
 * text, recorded dialogs, stored settings and Host.Errors. Each test first waits for the start-up
 * alert that no licence is loaded. Then it either types a key and validates it, or writes the
 * licence settings directly and opens the page. Those direct writes must come after the alert,
 * because the start-up check removes them; Restart and Logout run that check again, and it removes
 * them once more.
 */
using Android.App;
using BrimeRia.Example;
using CheckPoint;
using Newtonsoft.Json;

namespace BrimeRia.Tests;

/// <summary>
/// The SmartStore licence on the Settings tab. The licence service stand-in refuses every key, so
/// the tests behind the licence store what a validated licence would have stored.
/// </summary>
public class LicenseTests : AppTest
{
    /// <summary>
    /// Reads on the UI thread. Because the default is null, a missing setting comes back as null,
    /// and the tests use that to prove a licence was removed.
    /// </summary>
    static Task<string?> Setting(string key) => Ui(() => new SettingService().getSetting(key, null));

    /// <summary>
    /// Completes once any recorded dialog begins with the no-licence alert. Dialogs stay recorded
    /// until Host.ClearDialogs, so after a clear this waits for a new alert.
    /// </summary>
    static Task StartAlertShown() => Host.WaitUntil(() => Host.Dialogs.Any(d => d.StartsWith("[alert] No license loaded")));

    /// <summary>
    /// What LicenseSettings.saveLicenseParameters stores for a validated licence with these
    /// modules, written after the start's own check (which would remove it again).
    /// </summary>
    static async Task StoreValidatedLicense(params string[] modules)
    {
        // Waiting first keeps the start-up check from running after these writes and wiping them.
        await StartAlertShown();
        // Each module name becomes one configuration whose only parameter, Enabled, is "1".
        var configurations = modules.Select(m => new ModuleConfiguration
        {
            ModuleName = m,
            ModuleParameters = new List<ModuleParameter> { new() { ParameterName = "Enabled", ParameterValue = "1" } },
        });
        var settings = new Dictionary<string, string>
        {
            ["LicenseKey"] = "NORD-0001", ["LicensePassword"] = "secret", ["LicenseName"] = "Nordlys Sport",
            ["LicenseStatus"] = "OK", ["BackofficeType"] = "SmartStore", ["Shops"] = "[]",
            ["Modules"] = JsonConvert.SerializeObject(configurations),
        };
        // Every pair is saved on the UI thread with its own SettingService. The 0 only gives Ui a
        // value to return.
        await Ui(() => { foreach (var s in settings) new SettingService().saveSetting(s.Key, s.Value); return 0; });
    }

    [Fact]
    public async Task ValidatingAKeyShowsTheRefusalAndNoModules()
    {
        await StartAlertShown();
        await Tap("BrimeRia SmartStore");
        await Type("Licensekey", "NORD-0001");
        await Type("Licensepassword", "secret");
        await Tap("ValidateButton");
        // The label reads "Validating" while the request runs, so any other text means the answer
        // has arrived.
        await Host.WaitUntil(() => ((Label)Screen.Current.FindByName("ValidationMessage")).Text != "Validating");

        string screen = await ScreenText();
        Assert.Contains("UnknownLicense - The licence key 'NORD-0001' is not known", screen);
        Assert.DoesNotContain("Module name", screen);
        Assert.DoesNotContain("[Logout]", screen);
        Assert.Null(await Setting("Modules"));
        // A device id is stored as a parseable GUID even though validation was refused.
        Assert.True(Guid.TryParse(await Setting("DeviceID"), out _));   // the id the service was sent
        await Tap("Menu");
        Assert.Contains("Login to see menu", await ScreenText());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task StartWithAStoredKeyAlertsNoLicenseLoaded()
    {
        await StoreValidatedLicense("Inventory count");
        // Clearing here means Single below sees only the alert raised by the restart.
        Host.ClearDialogs();

        await Restart();
        await StartAlertShown();

        Assert.Contains("UnknownLicense - The licence key 'NORD-0001' is not known", Host.Dialogs.Single());
        Assert.Null(await Setting("Modules"));
    }

    [Fact]
    public async Task PageListsTheLicensedModulesAndKeepsThemOnReturnAndLabelPrintingAllowsPrinting()
    {
        await StoreValidatedLicense("Inventory count", "Label printing", "Goods received", "Unknown module");
        await Tap("BrimeRia SmartStore");

        // Only two of the four modules get rows. Label printing shows instead as PrintingAllowed
        // being "true", and the unknown module is not listed.
        var rows = new[] { "- Module name inventory count | Module description inventory count", "- Module name goods received | Module description goods received" };
        string page = await ScreenText();
        Assert.All(rows, row => Assert.Contains(row, page));
        Assert.Contains("Nordlys Sport", page);
        Assert.Equal("true", await Setting("PrintingAllowed"));

        await Tap("androidsettings");
        Assert.Contains("[Settings printer settings]\n", await ScreenText());
        await Do("back");
        page = await ScreenText();
        // Equality rather than Contains: after returning, the page holds exactly these two rows in
        // this order, so none was added twice.
        Assert.Equal(rows, page.Split('\n').Where(line => line.StartsWith("- ")));
    }

    [Fact]
    public async Task LogoutClearsTheStoredLicense()
    {
        await StoreValidatedLicense("Inventory count");
        await Tap("BrimeRia SmartStore");
        // Cleared so that StartAlertShown waits for the alert the logout causes, not the earlier
        // one.
        Host.ClearDialogs();

        await Tap("Logout");
        await StartAlertShown();   // the new TopTabPage checks again, and nothing passes

        Assert.Null(await Setting("Modules"));
        Assert.Null(await Setting("LicenseName"));
        await Tap("Menu");
        Assert.Contains("Login to see menu", await ScreenText());
    }
}
