using MvvmCross.Plugin.Messenger;

namespace PeltaVex.Core.Messages
{
    /// <summary>
    /// Carries no payload; receivers reload the vital values list.
    /// </summary>
    public class VitalvalueslistChangedMessage : MvxMessage
    {
        public VitalvalueslistChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}
