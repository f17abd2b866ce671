/*
 * Contract for asynchronously handling one incoming remote message.
 */
using PeltaVex.Infrastructure.Models;

namespace PeltaVex.Infrastructure.Interfaces
{
    public interface INotificationManagerService
    {
        Task OnReceiveNotification(TallevioRemoteMessage message);
    }
}
