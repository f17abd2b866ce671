using MvvmCross.Plugin.Messenger;

namespace PeltaVex.Core.Messages
{
    /// <summary>
    /// Carries no payload; receivers reload the fall protocol list.
    /// </summary>
    public class FallprotocollistChangedMessage : MvxMessage
    {
        public FallprotocollistChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}
