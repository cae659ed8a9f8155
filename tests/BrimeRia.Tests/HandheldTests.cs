/*
 * Checks what every page of the handheld relies on: the keyboard scanner wedge and the settings
 * store. Key presses sent to the host are collected until Enter and only prefixed scans are
 * published as BarcodeScannedMessage. Settings saved through SettingService must survive a
 * restart, and the stored Dalvilia sign-in decides which tab the app starts on.
 */
using Android.App;
using BrimeRia.Example;
using CheckPoint;
using CommunityToolkit.Mvvm.Messaging;
using LorvoTixMaui.Utilities;

namespace BrimeRia.Tests;

/// <summary>
/// What the handheld gives every page: the scanner wedge in MainActivity and the settings store.
/// </summary>
public class HandheldTests : AppTest
{
    /// <summary>
    /// "9990704123410001" loses its 999 prefix, leaving the 13 digits "0704123410001"; the leading
    /// 0 is dropped, giving "704123410001".
    /// </summary>
    [Fact]
    public async Task ScannerWedgeSendsOnlyPrefixedScansAndEmptiesOnEnter()
    {
        var scans = new List<string>();
        var recipient = new object();
        // WeakReferenceMessenger holds the recipient weakly, so the GC.KeepAlive at the end keeps
        // it, and with it the handler, alive until the assertions are done.
        WeakReferenceMessenger.Default.Register<BarcodeScannedMessage>(recipient, (r, m) => scans.Add(m.Value));

        await Host.SendKeys("9990704123410001\n");   // 13 digits with a leading 0: the 0 goes
        await Host.SendKeys("12345\n");               // no prefix: dropped
        await Host.SendKeys("abc\n9997040000100273\n"); // the buffer starts again after each Enter
        await Host.SendKeys("999ABC-1\n");
        // Lets the messages be delivered before the list is read.
        await Host.Settle();

        // Only the three prefixed scans arrive, in order, and the prefix is stripped from each.
        Assert.Equal(new[] { "704123410001", "7040000100273", "ABC-1" }, scans);
        GC.KeepAlive(recipient);
    }

    [Fact]
    public async Task SettingsOutliveARestartAndMissingKeysGiveTheDefault()
    {
        // One string and one int setting are saved before the restart.
        await Ui(() => { new SettingService().saveSetting("showSalesAsTables", "1"); new SettingService().saveIntSetting("PreviousNumberOfTransfers", 3); return 0; });

        await Restart();

        var settings = new SettingService();
        Assert.Equal("1", await Ui(() => settings.getSetting("showSalesAsTables", "")));
        Assert.Equal(3, await Ui(() => settings.getIntSetting("PreviousNumberOfTransfers", 0)));
        Assert.Null(await Ui(() => settings.getSetting("NeverSaved", null)));
        // A missing key returns whatever default is passed, null included.
        Assert.Equal("x", await Ui(() => settings.getSetting("NeverSaved", "x")));
        await Ui(() => { settings.removeSetting("showSalesAsTables"); return 0; });
        // After removal the key reads as missing, so the default "" comes back.
        Assert.Equal("", await Ui(() => settings.getSetting("showSalesAsTables", "")));
    }

    [Fact]
    public async Task OpeningLanguageAndGoingBackChangesNothing()
    {
        await Tap("SettingsButton");
        await Tap("Language");
        await Do("back");
        // Just opening the language page must not store a language.
        Assert.Null(await Ui(() => new SettingService().getSetting("SelectedLanguage", null)));
        Assert.IsType<SettingsPage>(await Ui(() => Screen.Current));
    }

    [Fact]
    public async Task StartShowsTheThreeTabsOnSettingsWithoutALicenceAndOnTheMenuWithOne()
    {
        // With no licence the app starts with Settings selected.
        Assert.StartsWith("tabs: Sales | Menu | *Settings*", await ScreenText());

        // Saving the sign-in settings and restarting has the same effect as a licensed sign-in.
        await Ui(() => { foreach (var setting in DalviliaSignIn()) new SettingService().saveSetting(setting.Key, setting.Value); return 0; });
        await Restart();

        string screen = await ScreenText();
        Assert.StartsWith("tabs: Sales | *Menu* | Settings", screen);
        Assert.Contains("- Module name item scan", screen);
        Assert.Empty(Host.Errors);
    }
}
