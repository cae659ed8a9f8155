namespace CheckPoint
{
    /// <summary>
    /// The outcome of a send; a fresh one means success.
    /// </summary>
    public class SendResult
    {
        public bool result { get; set; } = true;
        public string message { get; set; }
    }

    /// <summary>
    /// The current stock of a Dalvilia product or variant in the shop's stock location.
    /// </summary>
    public class DalviliaCurrentStock
    {
        public string currentStock { get; set; }
        public string minStock { get; set; }
        public string Shelf { get; set; }
    }

    /// <summary>
    /// A product deleted on the back office since the time asked for.
    /// </summary>
    public class DeletedObject
    {
        public string id { get; set; }
    }
}
