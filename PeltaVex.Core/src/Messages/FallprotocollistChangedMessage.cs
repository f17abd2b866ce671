namespace PeltaVex.Core.Messages
{
    /// <summary>
    /// Carries no payload; receivers reload the fall protocol list. Sent with WeakReferenceMessenger.Default.
    /// </summary>
    public class FallprotocollistChangedMessage
    {
        public FallprotocollistChangedMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }
}
