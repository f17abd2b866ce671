/*
 * Puts static helpers around the CommunityToolkit WeakReferenceMessenger default instance, and
 * defines typed messages for progress, popups, migration, push tokens, remote notifications and
 * plain strings. Each message class has a private constructor, so it can only be built through its
 * Create factory, which the Send helpers call. Recipients register one callback per message type.
 * The messenger holds recipients weakly, so registering does not keep them alive, and Unregister
 * removes them explicitly.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using PeltaVex.Infrastructure.Models;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Infrastructure.Services;

public static class TallevioMessagingService
{
    /// <summary>
    /// No dedicated helper sends this message, so callers pass
    /// OnDataLoadingProgressUpdatedMessage.Create(value) to the generic Send.
    /// </summary>
    public class OnDataLoadingProgressUpdatedMessage : ValueChangedMessage<int>
    {
        private OnDataLoadingProgressUpdatedMessage(int value) : base(value)
        {
        }
        
        public static OnDataLoadingProgressUpdatedMessage Create(int value)
        {
            return new OnDataLoadingProgressUpdatedMessage(value);
        }
    }
    
    public class ProgressPopupInfoMessage : ValueChangedMessage<ProgressPopupInfo>
    {
        private ProgressPopupInfoMessage(ProgressPopupInfo value) : base(value)
        {
        }
        
        public static ProgressPopupInfoMessage Create(ProgressPopupInfo value)
        {
            return new ProgressPopupInfoMessage(value);
        }
    }
    
    public class SyncRaiProgressInfoMessage : ValueChangedMessage<SyncRaiProgressInfo>
    {
        private SyncRaiProgressInfoMessage(SyncRaiProgressInfo value) : base(value)
        {
        }
        
        public static SyncRaiProgressInfoMessage Create(SyncRaiProgressInfo value)
        {
            return new SyncRaiProgressInfoMessage(value);
        }
    }

    public class MigrationInfoMessage : ValueChangedMessage<MigrationInfo>
    {
        private MigrationInfoMessage(MigrationInfo value) : base(value)
        {
        }

        public static MigrationInfoMessage Create(MigrationInfo value)
        {
            return new MigrationInfoMessage(value);
        }
    }
    
    public class PushTokenInfoMessage : ValueChangedMessage<PushTokenInfo>
    {
        private PushTokenInfoMessage(PushTokenInfo value) : base(value)
        {
        }

        public static PushTokenInfoMessage Create(PushTokenInfo value)
        {
            return new PushTokenInfoMessage(value);
        }
    }
    
    public class RemoteNotificationMessage : ValueChangedMessage<TallevioRemoteMessage>
    {
        private RemoteNotificationMessage(TallevioRemoteMessage value) : base(value)
        {
        }

        public static RemoteNotificationMessage Create(TallevioRemoteMessage value)
        {
            return new RemoteNotificationMessage(value);
        }
    }

    public class SendItemMessage : ValueChangedMessage<string>
    {
        private SendItemMessage(string value) : base(value)
        {
        }

        public static SendItemMessage Create(string message)
        {
            return new SendItemMessage(message);
        }
    }

    public static class StringMessages
    {
        public const string IncreaseProgressMessage = "IncreaseProgressMessage";
        public const string ValuesUpdatedAsReadMessage = "ValuesUpdatedAsReadMessage";
    }

    /// <summary>
    /// Registers only if the recipient has no handler for TMessage yet. A second call with a
    /// different callback is ignored, where a direct messenger Register would throw on the
    /// duplicate. A null callback still installs a handler that does nothing, and that handler
    /// blocks any later registration.
    /// </summary>
    public static void Register<TMessage>(object recipient, Action<TMessage> callback) where TMessage : class
    {
        if (!WeakReferenceMessenger.Default.IsRegistered<TMessage>(recipient))
            WeakReferenceMessenger.Default.Register<TMessage>(recipient, (r, m) => { callback?.Invoke(m); });
    }

    /// <summary>
    /// The messenger dispatches on the static type TMessage and delivers synchronously to each
    /// recipient registered for it. With no recipients, the call does nothing.
    /// </summary>
    public static void Send<TMessage>(TMessage message) where TMessage : class
    {
        WeakReferenceMessenger.Default.Send(message);
    }

    public static void SendString(string message)
    {
        Send(SendItemMessage.Create(message));
    }

    public static void SendProgressPopupMessage(ProgressPopupInfo info)
    {
        Send(ProgressPopupInfoMessage.Create(info));
    }
    
    public static void SendRemoteNotificationMessage(TallevioRemoteMessage tallevioRemoteMessage)
    {
        Send(RemoteNotificationMessage.Create(tallevioRemoteMessage));
    }

    public static void SendMigrationInfoMessage(MigrationInfo info)
    {
        Send(MigrationInfoMessage.Create(info));
    }
    
    public static void SendPushTokenInfoMessage(PushTokenInfo pushTokenInfo)
    {
        Send(PushTokenInfoMessage.Create(pushTokenInfo));
    }

    /// <summary>
    /// This goes through Register, so the guard against registering twice also applies to string
    /// messages.
    /// </summary>
    public static void RegisterOnStringMessages(object recipient, Action<SendItemMessage> callback)
    {
        Register(recipient, callback);
    }

    /// <summary>
    /// Checking first makes unregistering a recipient that never registered a plain no-op.
    /// </summary>
    public static void Unregister<TMessage>(object recipient) where TMessage : class
    {
        if (WeakReferenceMessenger.Default.IsRegistered<TMessage>(recipient))
            WeakReferenceMessenger.Default.Unregister<TMessage>(recipient);
    }

    /// <summary>
    /// This is the counterpart of RegisterOnStringMessages. It removes only the SendItemMessage
    /// handler and leaves any other registrations of the recipient in place.
    /// </summary>
    public static void UnregisterFromStringMessages(object recipient)
    {
        Unregister<SendItemMessage>(recipient);
    }

    public static void SendRaiProgressMessage(SyncRaiProgressInfo info)
    {
        Send(SyncRaiProgressInfoMessage.Create(info));
    }
}
