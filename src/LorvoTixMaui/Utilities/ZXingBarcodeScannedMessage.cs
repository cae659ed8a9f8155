/*
 * Message type holding one string value; recipients registered for this exact class receive it
 * through the toolkit messenger.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace LorvoTixMaui.Utilities
{
    public class ZXingBarcodeScannedMessage : ValueChangedMessage<string>
    {
        public ZXingBarcodeScannedMessage(string value) : base(value)
        {
        }
    }
}
