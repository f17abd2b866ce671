namespace PeltaVex.Core.Messages
{
    /// <summary>
    /// Carries no payload; receivers reload the operational plan.
    /// Sent through TallevioMessagingService.
    /// </summary>
    public class OperationalPlanChangedMessage
    {
        public OperationalPlanChangedMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }
}
