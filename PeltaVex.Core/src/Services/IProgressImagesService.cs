/*
 * Contract for progress pictures: syncing their list into the database, listing them for a
 * progress by object or id, and adding new ones. Pictures are downloaded one at a time or all at
 * once as Image, optionally saved to storage, and the bulk download takes start and finish
 * callbacks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using PeltaVex.Core.Models;

namespace PeltaVex.Core.Services
{
    public interface IProgressImagesService
    {
        Task DownloadProgressImagesListToDatabase();

        Task<List<ProgressPicture>> GetProgressPicturesListForProgress(Progress progress);

        Task<List<ProgressPicture>> GetProgressPicturesListForProgress(int progressId);

        Task<Image> DownloadProgressPicture(ProgressPicture picture, bool saveToStorage = true);

        Task<Image> DownloadAndSaveProgressPicture(ProgressPicture picture,  bool saveToStorage = true);

        Task<int> AddNewProgressPicture(ProgressPicture progressPicture);

        Task<List<Image>> DownloadAllFiles(Progress progress, System.Action onDownloadStart, System.Action onDownloadFinish);
    }
}
