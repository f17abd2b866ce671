using MvvmCross.Plugin.Messenger;

namespace PeltaVex.Core.Messages
{
    /// <summary>
    /// Carries no payload; receivers reload the operational plan.
    /// </summary>
    public class OperationalPlanChangedMessage : MvxMessage
    {
        public OperationalPlanChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}
