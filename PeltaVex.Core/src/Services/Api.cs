/*
 * Names the remote operations the app calls, from sync and authentication to file transfers.
 */
namespace PeltaVex.Core.Services
{
    public enum Api
    {
        Sync,
        SyncFull,
        ConfirmSync,
        Auth,
        AuthCheckUser,
        Files,
        FileUpload,
        ProgressPictures
    }
}
