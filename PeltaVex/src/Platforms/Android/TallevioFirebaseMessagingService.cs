using Firebase.Messaging;
using Microsoft.Extensions.DependencyInjection;
using PeltaVex.Core.Interfaces;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Models;
using PeltaVex.Infrastructure.Models.Popup;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Platforms.Android;

/// <summary>
/// The app's push service: a new registration token is stored in the settings and announced; a
/// push message is passed on to the app (AppShell shows a notice of new messages). A message is
/// visible unless its data says "visibility": "false".
/// </summary>
public class TallevioFirebaseMessagingService : FirebaseMessagingService
{
    private const string VisibilityKey = "visibility";

    public override void OnMessageReceived(RemoteMessage message)
    {
        base.OnMessageReceived(message);

        var hidden = message.Data.TryGetValue(VisibilityKey, out var visibility)
                     && (visibility == "0" || string.Equals(visibility, bool.FalseString, StringComparison.OrdinalIgnoreCase));
        TallevioMessagingService.SendRemoteNotificationMessage(new TallevioRemoteMessage { Visibility = !hidden });
    }

    public override async void OnNewToken(string token)
    {
        base.OnNewToken(token);

        var settingsService = ServiceHelper.Services?.GetService<ISettingsService>();
        if (settingsService != null)
        {
            await settingsService.SetPushToken(token);
        }

        TallevioMessagingService.SendPushTokenInfoMessage(new PushTokenInfo());
    }
}
