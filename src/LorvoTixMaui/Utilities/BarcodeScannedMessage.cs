/*
 * Message type that carries one string value; its class alone lets messenger recipients tell it
 * apart.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace LorvoTixMaui.Utilities
{
    public class BarcodeScannedMessage : ValueChangedMessage<string>
    {
        public BarcodeScannedMessage(string value) : base(value)
        {
        }
    }
}
