/*
 * Message type that carries one string value; its class alone lets messenger recipients tell it
 * apart.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace LorvoTixMaui.Utilities
{
    public class LicenseUpdatedMessage :  ValueChangedMessage<string>
    {
        public LicenseUpdatedMessage(string value) : base(value)
        {
        }
    }
}
