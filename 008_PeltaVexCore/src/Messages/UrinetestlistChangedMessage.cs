using MvvmCross.Plugin.Messenger;

namespace PeltaVex.Core.Messages
{
    /// <summary>
    /// Sent to make the urine test list reload.
    /// </summary>
    public class UrinetestlistChangedMessage : MvxMessage
    {
        public UrinetestlistChangedMessage(object sender)
            :base(sender)
        {
        }
    }
}
