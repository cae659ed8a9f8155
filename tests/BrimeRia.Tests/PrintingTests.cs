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
    readonly TcpListener mListener = new(IPAddress.Loopback, 0);
    readonly StringBuilder mReceived = new();

    public int Port => ((IPEndPoint)mListener.LocalEndpoint).Port;

    public FakePrinter()
    {
        mListener.Start();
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

    public Task WaitFor(string text) => Host.WaitUntil(() => Received.Contains(text), TimeSpan.FromSeconds(15));

    public void Dispose() => mListener.Stop();
}

public class PrintingTests : AppTest
{
    readonly FakePrinter mPrinter = new();

    protected override Dictionary<string, string> StoredSettings => new() { ["PrintingAllowed"] = "true" };

    async Task OpenPrinterSetup()
    {
        Environment.SetEnvironmentVariable("ZEBRA_PRINTERS", "127.0.0.1:" + mPrinter.Port);
        await Tap("androidsettings");
        await Tap("Settings printer settings");
        await Host.WaitUntil(() => Example.Screen.Current is PrinterPage);
        await Host.WaitUntil(() => ((PrinterPage)Example.Screen.Current).Printers.Count > 0, TimeSpan.FromSeconds(15));
    }

    [Fact]
    public async Task PickingADiscoveredPrinterStoresItAndCalibrateAndAlignReachIt()
    {
        await OpenPrinterSetup();
        await Tap("127.0.0.1");
        await Type("LabelFormatPicker", "Printer label format ZD 1 by 2");

        var settings = new SettingService();
        Assert.Equal("Network", await Ui(() => settings.getSetting("SelectedPrinterType", "")));
        Assert.Equal(mPrinter.Port.ToString(), await Ui(() => settings.getSetting("PrinterPort", "")));
        Assert.Equal(((int)LabelType.ZD_1By2).ToString(), await Ui(() => settings.getSetting("SelectedLabelFormat", "")));

        await Tap("Calibrate");
        await mPrinter.WaitFor("! U1 do \"device.reset\"");
        Assert.Contains("! U1 setvar \"device.languages\" \"zpl\"", mPrinter.Received);

        await Tap("Align");
        await mPrinter.WaitFor("~JC^XA^JUS^XZ");
        Assert.Empty(Host.Errors);
    }
}
