/*
 * Message type that carries no data; its constructor ignores the sender passed in.
 */
namespace PeltaVex.Core.Messages
{
    public class UrinetestlistChangedMessage
    {
        public UrinetestlistChangedMessage(object sender)
        {
        }
    }
}
