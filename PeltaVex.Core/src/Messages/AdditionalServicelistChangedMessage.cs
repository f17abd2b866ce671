namespace PeltaVex.Core.Messages
{
    /// <summary>
    /// Carries no payload; subscribers only learn that something changed and must reload.
    /// Sent through TallevioMessagingService.
    /// </summary>
    public class AdditionalServicelistChangedMessage
    {
        public AdditionalServicelistChangedMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }
}
