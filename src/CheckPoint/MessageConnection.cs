/*
 * Plain data holder for a device connection: ID, IP, timestamp as text and a listening flag.
 */
namespace CheckPoint
{
    internal class MessageConnection
    {
        public string DeviceID { get; set; }

        public string IP { get; set; }

        public string Timestamp { get; set; }

        public bool Listening { get; set; }
    }
}
