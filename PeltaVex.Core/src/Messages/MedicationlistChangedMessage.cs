/*
 * MvvmCross messenger message with no data beyond the sender passed to MvxMessage.
 */
using MvvmCross.Plugin.Messenger;

namespace PeltaVex.Core.Messages
{
    public class MedicationlistChangedMessage : MvxMessage
    {
        public MedicationlistChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}
