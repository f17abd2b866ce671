/*
 * Shows a local notification, built either from a remote message or from explicit fields;
 * CancelAll returns a bool.
 */
using PeltaVex.Infrastructure.Models;

namespace PeltaVex.Infrastructure.Interfaces
{
    public interface ITallevioLocalNotificationsService
    {
        Task ShowNotification(TallevioRemoteMessage remoteMessage);
        Task ShowNotification(string title, string message, string description, int badgeNumber, string notificationId);
        bool CancelAll();
    }
}
