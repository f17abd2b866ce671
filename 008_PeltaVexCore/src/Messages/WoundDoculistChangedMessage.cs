using MvvmCross.Plugin.Messenger;

namespace PeltaVex.Core.Messages
{
    /// <summary>
    /// Carries no payload; receivers reload the wound docu list.
    /// </summary>
    public class WoundDoculistChangedMessage : MvxMessage
    {
        public WoundDoculistChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}
