/*
 * Outcomes of a sync or save: success, no connection, no new data, or error.
 */
namespace PeltaVex.Core.Models
{
    public enum SyncResult
    {
        Success,
        NoInternetConnection,
        NoNewData,
        Error
    }
}
