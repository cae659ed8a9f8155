// Stands in for the Zebra LinkOS SDK's discovery types (namespace Zebra.Sdk.Printer.Discovery):
// DiscoveryHandler, DiscoveredPrinter, DiscoveredPrinterNetwork, NetworkDiscoverer and
// BluetoothDiscoverer. There is no network broadcast to listen to here:
// NetworkDiscoverer.FindPrinters reports, on a background thread, the printers listed in the
// environment variable ZEBRA_PRINTERS (`host:port;host:port`, port 9100 when left out), then
// calls DiscoveryFinished; a malformed entry ends discovery with DiscoveryError. Each printer's
// DiscoveryDataMap holds ADDRESS, PORT_NUMBER, SYSTEM_NAME (empty), PRODUCT_NAME (empty) and
// DNS_NAME. BluetoothDiscoverer.FindPrinters finds nothing (no Bluetooth) and just finishes.
using System.Globalization;

namespace Zebra.Sdk.Printer.Discovery
{
    public interface DiscoveryHandler
    {
        void FoundPrinter(DiscoveredPrinter printer);

        void DiscoveryFinished();

        void DiscoveryError(string message);
    }

    public abstract class DiscoveredPrinter
    {
        protected DiscoveredPrinter(string address, Dictionary<string, string> discoveryDataMap)
        {
            Address = address;
            DiscoveryDataMap = discoveryDataMap;
        }

        public string Address { get; }

        public Dictionary<string, string> DiscoveryDataMap { get; }

        public override string ToString() => Address;
    }

    public class DiscoveredPrinterNetwork : DiscoveredPrinter
    {
        public DiscoveredPrinterNetwork(string address, int port)
            : base(address, new Dictionary<string, string>
            {
                ["ADDRESS"] = address,
                ["PORT_NUMBER"] = port.ToString(CultureInfo.InvariantCulture),
                ["DNS_NAME"] = address,
                ["SYSTEM_NAME"] = "",
                ["PRODUCT_NAME"] = "",
            })
        {
        }
    }

    public static class NetworkDiscoverer
    {
        /// <summary>The environment variable listing the reachable printers.</summary>
        public const string PrintersVariable = "ZEBRA_PRINTERS";

        public static void FindPrinters(DiscoveryHandler handler)
        {
            ArgumentNullException.ThrowIfNull(handler);
            string list = Environment.GetEnvironmentVariable(PrintersVariable) ?? "";
            Task.Run(() => Report(list, handler));
        }

        private static void Report(string list, DiscoveryHandler handler)
        {
            List<DiscoveredPrinterNetwork> found = new();
            foreach (string raw in list.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                if (!TryParse(raw, out string host, out int port))
                {
                    handler.DiscoveryError("Invalid " + PrintersVariable + " entry '" + raw + "' (expected host:port)");
                    return;
                }

                found.Add(new DiscoveredPrinterNetwork(host, port));
            }

            foreach (DiscoveredPrinterNetwork printer in found)
            {
                handler.FoundPrinter(printer);
            }

            handler.DiscoveryFinished();
        }

        private static bool TryParse(string entry, out string host, out int port)
        {
            host = entry;
            port = 9100;
            int colon = entry.LastIndexOf(':');
            if (entry.StartsWith('['))
            {
                // [ipv6]:port or [ipv6]
                int close = entry.IndexOf(']');
                if (close < 0)
                {
                    return false;
                }

                host = entry[1..close];
                colon = close + 1 < entry.Length && entry[close + 1] == ':' ? close + 1 : -1;
                if (colon < 0 && close + 1 != entry.Length)
                {
                    return false;
                }
            }
            else if (colon >= 0)
            {
                host = entry[..colon];
            }

            if (colon >= 0 && !(int.TryParse(entry[(colon + 1)..], NumberStyles.None, CultureInfo.InvariantCulture, out port) && port is > 0 and <= 65535))
            {
                return false;
            }

            return host.Length > 0;
        }
    }

    public static class BluetoothDiscoverer
    {
        /// <summary>
        /// Finds no printers (no Bluetooth here) and reports DiscoveryFinished on a background
        /// thread. The context (Android's Context on a phone) is not used.
        /// </summary>
        public static void FindPrinters(object? context, DiscoveryHandler handler)
        {
            ArgumentNullException.ThrowIfNull(handler);
            Task.Run(handler.DiscoveryFinished);
        }
    }
}
