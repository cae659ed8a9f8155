// Stands in for the Zebra LinkOS SDK's connection types (namespace Zebra.Sdk.Comm): Connection,
// TcpConnection, BluetoothConnection and ConnectionException. TcpConnection really connects over
// TCP to the given host and port and writes and reads raw bytes, as a printer link does.
// BluetoothConnection can be made but its Open() throws ConnectionException: there is no Bluetooth
// here.
using System.Net.Sockets;

namespace Zebra.Sdk.Comm
{
    /// <summary>A link to a printer.</summary>
    public interface Connection
    {
        bool Connected { get; }

        void Open();

        void Close();

        void Write(byte[] data);

        /// <summary>
        /// Waits up to a short timeout for the printer to start answering, then reads until it
        /// pauses; returns the bytes read (empty when the printer said nothing).
        /// </summary>
        byte[] Read();
    }

    public class ConnectionException : Exception
    {
        public ConnectionException(string message)
            : base(message)
        {
        }

        public ConnectionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>A raw TCP link to a network printer (ZPL port 9100, or 6101).</summary>
    public class TcpConnection : Connection
    {
        private const int ConnectTimeoutMs = 5000;
        private const int MaxTimeoutForReadMs = 1000;
        private const int TimeToWaitForMoreDataMs = 200;

        private readonly string mAddress;
        private readonly int mPort;
        private TcpClient? mClient;
        private NetworkStream? mStream;

        public TcpConnection(string address, int port)
        {
            mAddress = address;
            mPort = port;
        }

        public bool Connected => mClient?.Connected == true && mStream is not null;

        public void Open()
        {
            if (Connected)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(mAddress))
            {
                throw new ConnectionException("No printer address given");
            }

            if (mPort <= 0 || mPort > 65535)
            {
                throw new ConnectionException("Invalid port " + mPort + " for " + mAddress);
            }

            TcpClient client = new() { NoDelay = true };
            try
            {
                if (!client.ConnectAsync(mAddress, mPort).Wait(ConnectTimeoutMs))
                {
                    throw new TimeoutException("Connection timed out");
                }

                mStream = client.GetStream();
                mClient = client;
            }
            catch (Exception e)
            {
                client.Dispose();
                Exception cause = e is AggregateException { InnerException: { } inner } ? inner : e;
                throw new ConnectionException("Could not connect to " + this + ": " + cause.Message, cause);
            }
        }

        public void Close()
        {
            TcpClient? client = mClient;
            mClient = null;
            mStream = null;
            if (client is null)
            {
                return;
            }

            try
            {
                client.Client.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }

            client.Dispose();
        }

        public void Write(byte[] data)
        {
            ArgumentNullException.ThrowIfNull(data);
            NetworkStream stream = mStream ?? throw new ConnectionException("The connection is not open");
            try
            {
                stream.Write(data, 0, data.Length);
                stream.Flush();
            }
            catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException)
            {
                throw new ConnectionException("Write to " + this + " failed: " + e.Message, e);
            }
        }

        public byte[] Read()
        {
            NetworkStream stream = mStream ?? throw new ConnectionException("The connection is not open");
            using MemoryStream received = new();
            byte[] buffer = new byte[4096];
            try
            {
                int wait = MaxTimeoutForReadMs;
                while (mClient!.Client.Poll(wait * 1000, SelectMode.SelectRead))
                {
                    int n = stream.Read(buffer, 0, buffer.Length);
                    if (n <= 0)
                    {
                        break; // the printer closed the link
                    }

                    received.Write(buffer, 0, n);
                    wait = TimeToWaitForMoreDataMs;
                }
            }
            catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException)
            {
                throw new ConnectionException("Read from " + this + " failed: " + e.Message, e);
            }

            return received.ToArray();
        }

        public override string ToString() => "TCP:" + mAddress + ":" + mPort;
    }

    /// <summary>A Bluetooth link by MAC address; cannot open here (no Bluetooth).</summary>
    public class BluetoothConnection : Connection
    {
        private readonly string mMacAddress;

        public BluetoothConnection(string macAddress)
        {
            mMacAddress = macAddress;
        }

        public bool Connected => false;

        public void Open() =>
            throw new ConnectionException("Could not connect to Bluetooth printer " + mMacAddress + ": no Bluetooth on this device");

        public void Close()
        {
        }

        public void Write(byte[] data) => throw new ConnectionException("The connection is not open");

        public byte[] Read() => throw new ConnectionException("The connection is not open");

        public override string ToString() => "BT:" + mMacAddress;
    }
}
