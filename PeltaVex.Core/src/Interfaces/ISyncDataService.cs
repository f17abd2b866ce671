using PeltaVex.Infrastructure.Enums;

namespace PeltaVex.Core.Interfaces;

/// <summary>
/// The synchronisation with the organisation's server: uploads what is new on the device, downloads
/// the server's data into the database, confirms the download and refreshes the client documents
/// list. The login runs it with a full sync, the refresh with an incremental one.
/// </summary>
public interface ISyncDataService
{
    /// <summary>
    /// fullSync asks the server for all data (sync&amp;full) and marks every imported row as read;
    /// otherwise only the changes since the last confirmed download are fetched. Progress goes out
    /// as TallevioMessagingService.ProgressPopupInfoMessage steps. Success or NoNewData when the
    /// data is in the database; NoInternetConnection, UnauthorizedError or Error otherwise.
    /// </summary>
    Task<SyncResult> SyncData(bool fullSync);

    /// <summary>
    /// The user's messages from the server (get_push_all) into the database; false when the server
    /// gave none.
    /// </summary>
    Task<bool> SyncMessages();
}
