/*
 * MvvmCross messenger message with no data beyond the sender passed to MvxMessage.
 */
using MvvmCross.Plugin.Messenger;

namespace PeltaVex.Core.Messages
{
    public class CarePlanningItemUpdatedMessage : MvxMessage
    {
        public CarePlanningItemUpdatedMessage(object sender)
            : base(sender)
        {
        }
    }
}
