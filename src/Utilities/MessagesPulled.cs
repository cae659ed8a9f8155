/*
 * Wraps the list of pulled messages found under a "messages" key.
 */
using System.Collections.Generic;

namespace Utilities
{
    public class MessagesPulled
    {
        public List<MessagePulled> messages { get; set; }
    }
}
