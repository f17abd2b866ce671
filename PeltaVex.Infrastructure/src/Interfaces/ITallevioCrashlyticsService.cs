/*
 * Error-reporting contract: log exceptions and messages, send unsent reports, switch collection
 * and analytics on or off, and tag reports with a user id and custom keys.
 */
namespace PeltaVex.Infrastructure.Interfaces
{
    public interface ITallevioCrashlyticsService
    {
        void LogException(string message, Exception ex);
        void LogException(Exception ex);
        void LogMessage(string message);
        void SendUnsentReports();

        void SetCollectionEnabled(bool isEnable);
        void SetCustomKey(string key, string value);
        void SetCustomKey(string key, bool value);
        void SetUserId(string userId);
        void SetAnalyticsEnabled(bool isEnable);
    }
}
