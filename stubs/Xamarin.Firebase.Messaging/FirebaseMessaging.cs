// Stand-in for Firebase Cloud Messaging's service base and message (the Xamarin.Firebase.Messaging
// binding is not served here), written from the app's needs: AppShell keeps
// PeltaVex.Platforms.Android.TallevioFirebaseMessagingService (the app's push service, which
// PeltaVex.Droid's TallevioFirebaseIIDService preceded: a new token is stored, a message is passed on), and
// that service overrides OnMessageReceived(RemoteMessage) with the message's Data and
// GetNotification(), and OnNewToken(string). Whoever plays the device builds a RemoteMessage and
// calls DeliverMessage / DeliverNewToken.
namespace Firebase.Messaging
{
    public class RemoteMessage
    {
        private readonly Notification _notification;

        public RemoteMessage(IDictionary<string, string> data, Notification notification = null, string messageId = null)
        {
            Data = data ?? new Dictionary<string, string>();
            _notification = notification;
            MessageId = messageId ?? Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// The message's key-value payload.
        /// </summary>
        public IDictionary<string, string> Data { get; }

        public string MessageId { get; }

        /// <summary>
        /// The notification part (title and text shown by the system), or null for a data-only message.
        /// </summary>
        public Notification GetNotification() => _notification;

        public class Notification
        {
            public Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }
    }

    /// <summary>
    /// Receives the push messages and registration tokens of the device.
    /// </summary>
    public class FirebaseMessagingService
    {
        /// <summary>
        /// A push message arrived.
        /// </summary>
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        /// <summary>
        /// The device got a new registration token.
        /// </summary>
        public virtual void OnNewToken(string token)
        {
        }

        /// <summary>
        /// Delivers a push message to the service (the device's part).
        /// </summary>
        public void DeliverMessage(RemoteMessage message) => OnMessageReceived(message);

        /// <summary>
        /// Gives the service a new registration token (the device's part).
        /// </summary>
        public void DeliverNewToken(string token) => OnNewToken(token);
    }
}
