/*
 * Wraps the Zebra SDK's Bluetooth classes. One method builds a connection for a printer address,
 * and the other starts a discovery that reports the printers it finds to the caller's handler.
 */
using BluetoothConnection = global::Zebra.Sdk.Comm.BluetoothConnection;
using BluetoothDiscoverer = global::Zebra.Sdk.Printer.Discovery.BluetoothDiscoverer;
using Connection = global::Zebra.Sdk.Comm.Connection;
using DiscoveryHandler = global::Zebra.Sdk.Printer.Discovery.DiscoveryHandler;

namespace BrimeRia.Zebra
{
    /// <summary>
    /// Reaches the printers that pair over Bluetooth.
    /// </summary>
    public class ConnectionManager
    {
        public Connection GetBluetoothConnection(string address)
        {
            // The connection is only constructed here, and opening it is up to the caller.
            return new BluetoothConnection(address);
        }

        public void FindBluetoothPrinters(DiscoveryHandler handler)
        {
            // Uses the Android application context, so callers pass no activity.
            BluetoothDiscoverer.FindPrinters(Android.App.Application.Context, handler);
        }
    }
}
