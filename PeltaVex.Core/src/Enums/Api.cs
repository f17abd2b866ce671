namespace PeltaVex.Core.Enums;

/// <summary>
/// Names the backend endpoints the app calls; Helpers/ApiHelper maps each value to its path.
/// </summary>
public enum Api
{
    Sync,
    SyncFull,
    /// <summary>
    /// NetworkDataService asks for FullSync while ApiHelper maps SyncFull; both names are one value,
    /// so a full sync goes to sync&amp;full.
    /// </summary>
    FullSync = SyncFull,
    ConfirmSync,
    Auth,
    AuthCheckUser,
    Files,
    FileUpload,
    ProgressPictures,
    SetPushToken,
    SetNewPassword,
    SetPush,
    GetPush,
    MarkByStaffId,
    MarkByMessageId
}
