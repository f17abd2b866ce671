using MvvmCross.Plugin.Messenger;

namespace PeltaVex.Core.Messages
{
    /// <summary>
    /// Carries no payload; subscribers only learn that something changed and must reload.
    /// </summary>
    public class AdditionalServicelistChangedMessage : MvxMessage
    {
        public AdditionalServicelistChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}
