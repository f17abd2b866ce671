using MvvmCross.Plugin.Messenger;

namespace PeltaVex.Core.Messages
{
    /// <summary>
    /// Carries no payload; receivers reload the pain protocol list.
    /// </summary>
    public class PainprotocollistChangedMessage : MvxMessage
    {
        public PainprotocollistChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}
