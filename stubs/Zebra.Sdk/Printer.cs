// Stands in for the Zebra LinkOS SDK's printer types (namespace Zebra.Sdk.Printer): PrinterLanguage,
// ZebraPrinterFactory, ZebraPrinter and SGD. They do what the SDK does on the wire: SendCommand
// writes the command's UTF-8 bytes to the connection; SGD.SET writes `! U1 setvar "name" "value"`,
// SGD.GET writes `! U1 getvar "name"` and SGD.DO writes `! U1 do "name" "value"` (each ending
// CR LF); GET and DO then read the printer's reply (up to a short timeout) and return it without
// its quotes, or "" when the printer said nothing.
using System.Text;
using Zebra.Sdk.Comm;

namespace Zebra.Sdk.Printer
{
    /// <summary>The printer's command language (the app only uses ZPL).</summary>
    public enum PrinterLanguage
    {
        ZPL
    }

    /// <summary>A printer reached over a connection.</summary>
    public interface ZebraPrinter
    {
        void SendCommand(string command);
    }

    public static class ZebraPrinterFactory
    {
        public static ZebraPrinter GetInstance(PrinterLanguage language, Connection connection)
        {
            ArgumentNullException.ThrowIfNull(connection);
            return new LinkPrinter(language, connection);
        }

        private sealed class LinkPrinter(PrinterLanguage language, Connection connection) : ZebraPrinter
        {
            public PrinterLanguage Language { get; } = language;

            public void SendCommand(string command)
            {
                ArgumentNullException.ThrowIfNull(command);
                connection.Write(Encoding.UTF8.GetBytes(command));
            }
        }
    }

    /// <summary>Set-Get-Do commands.</summary>
    public static class SGD
    {
        public static void SET(string setting, string value, Connection connection)
        {
            Send(connection, "! U1 setvar \"" + setting + "\" \"" + value + "\"\r\n");
        }

        public static string GET(string setting, Connection connection)
        {
            Send(connection, "! U1 getvar \"" + setting + "\"\r\n");
            return Reply(connection);
        }

        public static string DO(string setting, string value, Connection connection)
        {
            Send(connection, "! U1 do \"" + setting + "\" \"" + value + "\"\r\n");
            return Reply(connection);
        }

        private static void Send(Connection connection, string command)
        {
            ArgumentNullException.ThrowIfNull(connection);
            connection.Write(Encoding.UTF8.GetBytes(command));
        }

        private static string Reply(Connection connection)
        {
            string reply = Encoding.UTF8.GetString(connection.Read()).Trim();
            if (reply.Length >= 2 && reply[0] == '"' && reply[^1] == '"')
            {
                reply = reply[1..^1];
            }

            return reply;
        }
    }
}
