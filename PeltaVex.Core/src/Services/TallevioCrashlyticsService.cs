using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Core.Services;

/// <summary>
/// Crash and event reporting. Firebase Crashlytics is not part of this build: reports go to the
/// app's log.
/// </summary>
public class TallevioCrashlyticsService : ITallevioCrashlyticsService
{
    public static TallevioCrashlyticsService Instance { get; } = new();

    private readonly ITallevioLoggingService _log = TallevioLoggingService.Instance;
    private bool _collectionEnabled = true;

    public void LogException(string message, Exception ex)
    {
        if (_collectionEnabled) _log.Error($"{message}: {ex}");
    }

    public void LogException(Exception ex) => LogException(ex.GetType().Name, ex);

    public void LogMessage(string message)
    {
        if (_collectionEnabled) _log.Info(message);
    }

    public void SendUnsentReports()
    {
        // Reports are written at once; none wait to be sent.
    }

    public void SetCollectionEnabled(bool isEnable) => _collectionEnabled = isEnable;

    public void SetCustomKey(string key, string value) => LogMessage($"{key} = {value}");

    public void SetCustomKey(string key, bool value) => SetCustomKey(key, value.ToString());

    public void SetUserId(string userId) => LogMessage($"user = {userId}");

    public void SetAnalyticsEnabled(bool isEnable) => LogMessage($"analytics = {isEnable}");
}
