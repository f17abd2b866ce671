/*
 * Declares the progress picture workflow: load the picture list into the database, list pictures
 * per progress, download one or all, add new ones, and clean synced attachments.
 */
using PeltaVex.Core.Models.DataBase;

namespace PeltaVex.Core.Interfaces;

public interface IProgressImagesService
{
    Task DownloadProgressImagesListToDatabase();
    Task<List<ProgressPicture>> GetProgressPicturesListForProgress(int progressId, 
        List<string>? exisitngAttachmentsNamesList = null);
    Task<ImageDocument?> DownloadProgressPicture(ProgressPicture picture, bool saveToStorage = true);
    Task<ImageDocument?> DownloadAndSaveProgressPicture(ProgressPicture picture, bool saveToStorage = true);
    Task<int> AddNewProgressPicture(ProgressPicture progressPicture);

    Task CleanSyncedAttachments();

    /// <summary>
    /// Takes two Action callbacks, one for download start and one for finish, alongside the
    /// Progress whose files are fetched.
    /// </summary>
    Task<List<ImageDocument>> DownloadAllFiles(Progress progress, Action onDownloadStart, Action onDownloadFinish);
}
