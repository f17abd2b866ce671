namespace PeltaVex.Core.Messages
{
    /// <summary>
    /// Carries no payload; receivers reload the pain protocol list. Sent with WeakReferenceMessenger.Default.
    /// </summary>
    public class PainprotocollistChangedMessage
    {
        public PainprotocollistChangedMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }
}
