/*
 * CommunityToolkit ValueChangedMessage whose Value holds the sender object passed in, not any
 * changed data.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace PeltaVex.Core.Messages
{
    public class WoundDoculistChangedMessage : ValueChangedMessage<object>
    {
        public WoundDoculistChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}
