/*
 * Tests printer setup and label printing against FakePrinter, a TCP listener on a loopback port
 * that records everything sent to it as UTF-8 text. PrintingTests points discovery at that port
 * through the ZEBRA_PRINTERS environment variable. It then picks the printer and checks the stored
 * printer settings and the commands Calibrate and Align send. LabelTests starts with the printer
 * already stored in settings, prints from the item and markdown screens, and inspects the received
 * label commands. Each test class holds its own FakePrinter as a field, so every test instance
 * listens on its own port.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Android.App;
using BrimeRia.Zebra;
using CheckPoint;

namespace BrimeRia.Tests;

/// <summary>
/// A Zebra printer on loopback: it keeps every byte the app sends it.
/// </summary>
public sealed class FakePrinter : IDisposable
{
    /// <summary>
    /// Port 0 lets the system pick a free port, and Port reads back the chosen one from the local
    /// endpoint.
    /// </summary>
    readonly TcpListener mListener = new(IPAddress.Loopback, 0);
    /// <summary>
    /// Shared by the accept loop and by Received, so every access takes its lock.
    /// </summary>
    readonly StringBuilder mReceived = new();

    public int Port => ((IPEndPoint)mListener.LocalEndpoint).Port;

    public FakePrinter()
    {
        mListener.Start();
        // Connections are served one at a time: each is read until the sender closes it, then the
        // next is accepted. Jobs therefore appear in Received in connection order.
        _ = Task.Run(async () =>
        {
            while (true)
            {
                using var client = await mListener.AcceptTcpClientAsync();
                var stream = client.GetStream();
                var buffer = new byte[4096];
                int n;
                while ((n = await stream.ReadAsync(buffer)) > 0)
                {
                    lock (mReceived) mReceived.Append(Encoding.UTF8.GetString(buffer, 0, n));
                }
            }
        });
    }

    public string Received { get { lock (mReceived) return mReceived.ToString(); } }

    /// <summary>
    /// Searches everything received so far, not only the newest job. Tests therefore wait on text
    /// that only the newest job contains, such as its own ^PQ count.
    /// </summary>
    public Task WaitFor(string text) => Host.WaitUntil(() => Received.Contains(text), TimeSpan.FromSeconds(15));

    public void Dispose() => mListener.Stop();
}

public class PrintingTests : AppTest
{
    readonly FakePrinter mPrinter = new();

    /// <summary>
    /// Printing is allowed from the start, the setting the licence tests show a Label printing
    /// module leads to.
    /// </summary>
    protected override Dictionary<string, string> StoredSettings => new() { ["PrintingAllowed"] = "true" };

    async Task OpenPrinterSetup()
    {
        // Set before tapping into the page, so the printer list it fills can include the loopback
        // printer at this test's port.
        Environment.SetEnvironmentVariable("ZEBRA_PRINTERS", "127.0.0.1:" + mPrinter.Port);
        await Tap("androidsettings");
        await Tap("Settings printer settings");
        await Host.WaitUntil(() => Example.Screen.Current is PrinterPage);
        // The list is filled asynchronously, so the test waits up to 15 seconds for at least one
        // entry.
        await Host.WaitUntil(() => ((PrinterPage)Example.Screen.Current).Printers.Count > 0, TimeSpan.FromSeconds(15));
    }

    [Fact]
    public async Task DiscoveryThatFindsNoPrinterSaysSo()
    {
        // With no address given, the list stays empty and NoPrintersLabel must become visible.
        Environment.SetEnvironmentVariable("ZEBRA_PRINTERS", null);
        await Tap("androidsettings");
        await Tap("Settings printer settings");
        await Host.WaitUntil(() => Example.Screen.Current is PrinterPage page && page.FindByName<Label>("NoPrintersLabel").IsVisible, TimeSpan.FromSeconds(15));
    }

    [Fact]
    public async Task PickingADiscoveredPrinterStoresItAndCalibrateAndAlignReachIt()
    {
        await OpenPrinterSetup();
        // The discovered printer is tapped by its name, the loopback address.
        await Tap("127.0.0.1");
        await Type("LabelFormatPicker", "Printer label format ZD 1 by 2");

        var settings = new SettingService();
        Assert.Equal("Network", await Ui(() => settings.getSetting("SelectedPrinterType", "")));
        Assert.Equal(mPrinter.Port.ToString(), await Ui(() => settings.getSetting("PrinterPort", "")));
        // The format is stored as the enum's integer value, not its name.
        Assert.Equal(((int)LabelType.ZD_1By2).ToString(), await Ui(() => settings.getSetting("SelectedLabelFormat", "")));

        await Tap("Calibrate");
        // After the reset command arrives, the language command is checked in the same received
        // text.
        await mPrinter.WaitFor("! U1 do \"device.reset\"");
        Assert.Contains("! U1 setvar \"device.languages\" \"zpl\"", mPrinter.Received);

        await Tap("Align");
        // Align's command is waited for separately, because Calibrate's output is already in
        // Received.
        await mPrinter.WaitFor("~JC^XA^JUS^XZ");
        Assert.Empty(Host.Errors);
    }
}

/// <summary>
/// Label jobs of a Dalvilia shop (nordlys, Oslo, location 101) to the chosen network printer.
/// </summary>
public class LabelTests : AppTest
{
    readonly FakePrinter mPrinter = new();

    protected override Dictionary<string, string> StoredSettings
    {
        get
        {
            // Starts from the signed-in settings and adds the network printer at this test's port.
            // The printer is stored both as SelectedPrinter JSON and as separate type, address and
            // port settings.
            var settings = DalviliaSignIn();
            settings["SelectedPrinter"] = "{\"type\":\"Network\",\"name\":\"127.0.0.1\",\"address\":\"127.0.0.1\",\"port\":\"" + mPrinter.Port + "\"}";
            settings["SelectedPrinterType"] = "Network";
            settings["PrinterAddress"] = "127.0.0.1";
            settings["PrinterPort"] = mPrinter.Port.ToString();
            settings["SelectedLabelFormat"] = ((int)LabelType.ZD_1By2).ToString();
            return settings;
        }
    }

    async Task PrintFromItemView(string kind, string count)
    {
        // Two answers are queued before the tap, label kind then count, for the prompts the print
        // button raises.
        Host.Answers.Enqueue(kind);
        Host.Answers.Enqueue(count);
        await Tap("PrintButton");
    }

    [Fact]
    public async Task PriceAndShelfLabelsFromTheItemReachThePrinterInEachLayout()
    {
        await Tap("Module name item scan");
        await Scan("7040000100273");
        await Host.WaitUntil(() => Example.Screen.Current is ItemViewPage page && page.mItem?.item?.ArticleName == "Kaffe 500 g", TimeSpan.FromSeconds(15));

        await PrintFromItemView("Select price labels", "2");      // LORVOTIX layout, the default
        await mPrinter.WaitFor("^PQ2");
        // Changing LabelLayout between jobs gives the second price label a different layout, which
        // is compared below.
        await Ui(() => { new SettingService().saveSetting("LabelLayout", "POS"); return 0; });
        await PrintFromItemView("Select price labels", "3");
        await mPrinter.WaitFor("^PQ3");
        await PrintFromItemView("Select shelf labels", "4");
        await mPrinter.WaitFor("^PQ4");

        // Three jobs split into four pieces: jobs[0] to jobs[2] each hold one label up to its ^PQ,
        // and the last piece is what followed the third ^PQ.
        string[] jobs = mPrinter.Received.Split("^PQ");
        Assert.All(jobs[..3], job => Assert.Contains("Kaffe 500 g", job));
        Assert.All(jobs[..3], job => Assert.Contains("^FD7040000100273", job));
        Assert.All(jobs[..3], job => Assert.Contains("129", job));
        // Compares each piece from ^XA^CI28 onward, dropping the leftover count digits at its
        // start; the two price layouts must differ.
        Assert.NotEqual(jobs[0][jobs[0].IndexOf("^XA^CI28")..], jobs[1][jobs[1].IndexOf("^XA^CI28")..]);
        // The label text must use the plain caret throughout, never the modifier circumflex.
        Assert.DoesNotContain("ˆ", mPrinter.Received);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task JewelleryLabelInEurosPrintsTheVariantInUtf8()
    {
        // Both settings are saved before the scan, so this label uses euros and the 12 by 55 mm
        // format.
        await Ui(() => { var s = new SettingService(); s.saveSetting("Currency", "EUR"); s.saveSetting("SelectedLabelFormat", ((int)LabelType.ZD_12By55mm).ToString()); return 0; });
        await Tap("Module name item scan");
        await Scan("7040000504170");
        await Host.WaitUntil(() => Example.Screen.Current is ItemViewPage page && page.mItem?.item?.ArticleName2 == "Rød", TimeSpan.FromSeconds(15));

        await PrintFromItemView("Select price labels", "1");
        await mPrinter.WaitFor("^XZ");
        string zpl = mPrinter.Received;
        Assert.Contains("^CI0,21,36^FD$199,00^FS", zpl);
        // Finds the last ^CI before the variant field and requires it to be ^CI28. The variant
        // therefore prints in UTF-8, while the price above uses its own ^CI0 setting.
        Assert.StartsWith("^CI28", zpl[zpl.LastIndexOf("^CI", zpl.IndexOf("^FDRød"))..]);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task MarkdownLabelCarriesTheNewPricePromotionAndQrCode()
    {
        // Without a printer type, the first print stops at the printer-not-selected dialog.
        // Restoring the type lets the second print reach the printer.
        await Ui(() => { new SettingService().removeSetting("SelectedPrinterType"); return 0; });
        await Tap("Module name markdown");
        await Scan("7040000100273");
        await Type("DiscountValue", "50");
        await Type("LabelCount", "2");
        await Tap("PrintButton");
        Assert.Contains(Host.Dialogs, d => d.Contains("Printer not selected title"));

        await Ui(() => { new SettingService().saveSetting("SelectedPrinterType", "Network"); return 0; });
        await Tap("PrintButton");
        // The first tap sent nothing, so the first ^XZ belongs to the second print.
        await mPrinter.WaitFor("^XZ");
        string zpl = mPrinter.Received;
        Assert.Contains("^FDMM,A969.7040000100273.1.5000^FS", zpl);
        Assert.Contains("^FD- 50", zpl);
        // 129 with 50 percent off gives 64.50. Either separator is accepted, so the check holds in
        // any culture.
        Assert.Matches("new price64[.,]50 NOK", zpl);
        Assert.Contains("129 NOK", zpl);
        Assert.Contains("^PQ2", zpl);
        Assert.Empty(Host.Errors);
    }
}
