/*
 * Payload-free MvvmCross message whose only data is the sender passed to MvxMessage.
 */
using MvvmCross.Plugin.Messenger;

namespace PeltaVex.Core.Messages
{
    public class BiographyChangedMessage : MvxMessage
    {
        public BiographyChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}
