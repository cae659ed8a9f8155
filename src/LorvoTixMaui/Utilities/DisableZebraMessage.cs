/*
 * Message type holding a single string, passed unchanged to ValueChangedMessage so messenger
 * recipients can read it.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace LorvoTixMaui.Utilities
{
    public class DisableZebraMessage : ValueChangedMessage<string>
    {
        public DisableZebraMessage(string value) : base(value)
        {
        }
    }
}
