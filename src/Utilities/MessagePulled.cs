/*
 * One pulled message: a type name and its payload held as JSON text.
 */
namespace Utilities
{
    public class MessagePulled
    {
        public string messagetype { get; set; }
        public string messagejson { get; set; }
    }
}
