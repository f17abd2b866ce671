/*
 * Uploads the images found under the "progressImage" key of an unsynced-files map one at a time,
 * using the local SQLite database to check that each image is tied to a synced note first. Each
 * image is either skipped, relinked to a synced note of the same patient and date, or kept as
 * linked. It then gets a file name and has its bytes sent with the settings. A successful send
 * marks the image not new and saves it. The first failed send returns false at once, and the
 * images after it stay untouched.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.Common.Sqlite.Database;
using Prinonor.Common.Sqlite.Services;
using PeltaVex.Core.Models;
using Image = PeltaVex.Core.Models.Image;

namespace PeltaVex.Core.Services
{
    public class UploadImagesService : DatabaseAware, IUploadImagesService
    {
        private const string ProgressImageIdentifier = "progressImage";
        private const string StandardImageFileNameStart = "verlauf";
        private const string StandardImageFileNameEnd = ".jpg";

        private readonly SQLite.SQLiteConnection _sqliteConnection;

        private readonly INetworkDataService _networkDataService;
        private readonly IProvideDataService _provideDataService;

        public UploadImagesService(IDatabaseConnectionService connection, INetworkDataService networkDataService, IProvideDataService provideDataService) : base(connection)
        {
            // The cast throws unless MainConnection is a SQLiteAsyncConnectionExt; every read and
            // write below uses this synchronous connection.
            _sqliteConnection = ((SQLiteAsyncConnectionExt)MainConnection).SynchronousConnection;
            _networkDataService = networkDataService;
            _provideDataService = provideDataService;
        }

        public async Task<bool> UploadProgressImageData(Dictionary<string, IList> unsyncedFiles, string timestamp)
        {
            // Having no progress images counts as success, so the caller goes on.
            if (!unsyncedFiles.ContainsKey(ProgressImageIdentifier))
                return true;

            var urlData = _provideDataService.GetSettings();

            // A value under the key that is not a List<Image> is also treated as nothing to
            // upload.
            if (!(unsyncedFiles[ProgressImageIdentifier] is List<Image> unsyncedList))
                return true;

            foreach (var image in unsyncedList)
            {
                var progress = _sqliteConnection.Table<Progress>()
                    .Where(x => x.Id == image.ProgressId).FirstOrDefault();

                // The image belongs to its linked note only while that note still has the image's
                // date and patient.
                var isSameProgress = progress?.Date == image.Date && progress?.PatientId == image.PatientId;

                // Linked to its own note that is not synced yet; the image stays new and is retried
                // on a later run. Once the note is synced, the upload goes ahead without relinking.
                if (isSameProgress && progress.SyncDate == null)
                    continue;

                // An image with no date keeps its link as is. Otherwise it moves to the first
                // synced note with its patient and date, or waits for a later call. The new link
                // is saved before the send, so it survives a failed upload.
                if (!isSameProgress && image.Date != null)
                {
                    var correspondingProgress = _sqliteConnection.Table<Progress>()
                        .Where(x => x.SyncDate != null && x.PatientId == image.PatientId && x.Date == image.Date)
                        .FirstOrDefault();

                    if (correspondingProgress == null)
                        continue;

                    image.ProgressId = correspondingProgress.Id;
                    _sqliteConnection.Update(image);
                }

                // With timestamp "T", ProgressId 5, Id 12, PatientId 7 and StaffId 3, this gives
                // verlaufT5_12_7_3.jpg, with no separator between the timestamp and ProgressId.
                var dateString = StandardImageFileNameStart + timestamp + image.ProgressId + "_" +
                                               image.Id + "_" + image.PatientId + "_" + urlData.StaffId +
                                               StandardImageFileNameEnd;

                // Returning here leaves this image and the remaining ones marked new for the next
                // call.
                if (!await _networkDataService.UploadData(urlData, image.ImageBytes, dateString, false))
                    return false;

                image.IsNew = false;
                _sqliteConnection.Update(image);
            }

            return true;
        }
    }
}
