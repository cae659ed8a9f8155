namespace Utilities
{
    /// <summary>
    /// A store transfer as the transfer service keeps it: the whole count travels Base64-encoded
    /// in jsonMessage, the other fields route it.
    /// </summary>
    public class StoreTransferMessage
    {
        public string GUID { get; set; }
        public string sendingStore { get; set; }
        public string receivingStore { get; set; }
        public string masteruserID { get; set; }
        public string jsonMessage { get; set; }
        public int Status { get; set; }
    }

    /// <summary>
    /// A transfer request from a shop to the store that is asked to send the goods.
    /// </summary>
    public class TransferRequestMessage
    {
        public string GUID { get; set; }
        public string sendingStore { get; set; }
        public string requestingStore { get; set; }
        public string masteruserID { get; set; }
        public string jsonMessage { get; set; }
        public int Status { get; set; }
    }

    public enum TransferRequestStatus
    {
        New = 0,
        Sent = 1,
        Picking = 2,
        ReadyForPickup = 3,
        Closed = 4
    }

    public enum TransferStatus
    {
        New = 0,
        Accepted = 1
    }
}
