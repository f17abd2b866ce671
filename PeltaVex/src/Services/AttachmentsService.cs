/*
 * Turns a picked file, gallery photo or camera capture into an in-memory ImageDocument, and
 * manages the files those documents are read from and written to. PickAttachmentAsync routes to
 * one picker, and each picker hands its FileResult to LoadAttachmentAsync, which reads the bytes,
 * re-encodes images through PrepareImage and rejects results over the size limit. SaveAttachments
 * registers each image of a progress record as a progress picture and stores the returned id on
 * the image. CreateTemporaryFiles and ValidateAttachments move bytes between documents and files
 * in the cache directory, which ClearSystemCache removes entirely.
 */
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Provider;
using System.IO;
using Application = Android.App.Application;
using Path = System.IO.Path;
using PeltaVex.Core.Helpers;
using PeltaVex.Infrastructure.Extensions;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.Extensions;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;

namespace PeltaVex.Services
{
    public class AttachmentsService : IAttachmentsService
    {

        #region Private Variables
        /// <summary>
        /// Longest-side limit in pixels, passed to ImageHelper.GetResizedImageBytes when an image
        /// is prepared.
        /// </summary>
        private const int MAX_IMAGE_RESOLUTION_SIDE = 1920;
        /// <summary>
        /// Size limit in whole kilobytes, checked after image preparation; 10240 KB is 10 MB.
        /// </summary>
        private const int MAX_ATTACHMENT_SIZE_KB = 10240;

        private readonly IProgressImagesService _progressImagesService;
        private readonly ITallevioDialogService _tallevioDialogService;
        private readonly IDataManagerService _dataManagerService;
        #endregion

        #region Constructor
        public AttachmentsService(IDataManagerService dataManagerService, ITallevioDialogService tallevioDialogService, IProgressImagesService progressImagesService)
        {
            _dataManagerService = dataManagerService;
            _tallevioDialogService = tallevioDialogService;
            _progressImagesService = progressImagesService;
        }
        #endregion

        #region Public Methods


        /// <summary>
        /// Returns null for any type not handled below; picker failures other than a size rejection
        /// also come back as null, while FileSizeException reaches the caller.
        /// </summary>
        public async Task<ImageDocument> PickAttachmentAsync(Infrastructure.Enums.SelectFileItemType type)
        {
            switch (type)
            {
                case Infrastructure.Enums.SelectFileItemType.Photo:
                    return await PickPhotoAsync();

                case Infrastructure.Enums.SelectFileItemType.Camera:
                    return await TakePhotoAsync();

                case Infrastructure.Enums.SelectFileItemType.FileBrowser:
                    return await PickFileAsync();

                default:
                    return null;
            }
        }
        /// <summary>
        /// Returns false only when progress is null; otherwise true once the loop ends, so an empty
        /// Images list still yields true. A failing service call throws out of the loop, leaving
        /// earlier images already saved.
        /// </summary>
        public async Task<bool> SaveAttachments(Progress progress)
        {
            bool result = false;
            if (progress != null)
            {
                foreach (var image in progress.Images)
                {
                    // LastModified takes image.Date as read here, before the DeepConvertToUtc call
                    // below.
                    var progressPicture = new ProgressPicture()
                    {
                        
                        Name = image.GetAttachmentName(progress.StaffId,""),
                        Path = image.Path,
                        ClientId = image.PatientId,
                        ProgressId = image.ProgressId,
                        LastModified = image.Date,
                        IsNew = false,
                        IsDownloaded = true
                    };
                    image.DeepConvertToUtc(TimeZoneInfo.Local);

                    // The id of the new picture is written onto the image before the image update,
                    // so the stored document carries the link to its picture.
                    image.ProgressPictureId = await _progressImagesService.AddNewProgressPicture(progressPicture);
                    await _dataManagerService.UpdateImageDocument(image);
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// FileSizeException is rethrown so the caller can report an oversized file; any other
        /// failure is logged and turned into null. A null pick result reaches LoadAttachmentAsync,
        /// which returns null.
        /// </summary>
        async Task<ImageDocument> PickFileAsync()
        {
            try
            {
                var result = await FilePicker.PickAsync();
                return await LoadAttachmentAsync(result);
            }
            catch (Infrastructure.Exceptions.FileSizeException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Console.WriteLine("PickFileAsync Error: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Same error mapping as PickFileAsync, with separate log messages for an unsupported
        /// feature and missing permissions; neither case shows a dialog.
        /// </summary>
        async Task<ImageDocument> PickPhotoAsync()
        {
            try
            {
                var result =await MediaHelper.PickAndroidPhotoAsync(null);
                if (result != null)
                {
                    return await LoadAttachmentAsync(result);
                }

                return null;
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                Console.WriteLine("PickPhotoAsync Feature is not supported on the device: " + fnsEx.Message);
                return null;
            }
            catch (PermissionException pEx)
            {
                Console.WriteLine("PickPhotoAsync Permissions not granted: " + pEx.Message);
                return null;
            }
            catch (Infrastructure.Exceptions.FileSizeException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Console.WriteLine("PickPhotoAsync Error: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Unlike photo picking, a permission failure here also shows an alert before returning
        /// null.
        /// </summary>
        async Task<ImageDocument> TakePhotoAsync()
        {
            try
            {
                var result = await MediaPicker.CapturePhotoAsync();
                if (result != null)
                {
                    return await LoadAttachmentAsync(result);
                }

                return null;
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                Console.WriteLine("TakePhotoAsync Feature is not supported on the device: " + fnsEx.Message);
                return null;
            }
            catch (PermissionException pEx)
            {
                await ShowCameraPermissionErrorDialog();
                Console.WriteLine("TakePhotoAsync Permissions not granted: " + pEx.Message);
                return null;
            }
            catch (Infrastructure.Exceptions.FileSizeException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Console.WriteLine("TakePhotoAsync Error: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The whole file is read into memory first, and the size limit applies to the prepared
        /// bytes: a 12 MB photo that re-encodes to 3 MB passes, while a 12 MB file with a non-image
        /// path is rejected.
        /// </summary>
        async Task<ImageDocument> LoadAttachmentAsync(FileResult attachmentFile)
        {
            if (attachmentFile is null)
                return null;

            await using (var stream = await attachmentFile.OpenReadAsync())
            using (var memoryStream = new MemoryStream())
            {
                await stream.CopyToAsync(memoryStream);

                byte[] attachmentBytes = memoryStream.ToArray();

                stream.Close();
                memoryStream.Close();

                string filePath = attachmentFile.FullPath;
                // Only paths recognised as images are re-encoded; other files keep their original
                // bytes.
                if (attachmentFile.FullPath.IsImagePath())
                {
                    attachmentBytes = await PrepareImage(attachmentFile.FullPath, attachmentBytes);
                }

                // Integer division drops the remainder, so 10,486,783 bytes still counts as 10240
                // KB and passes; rejection starts at 10,486,784 bytes (10241 KB).
                if (attachmentBytes.Length / 1_024 > MAX_ATTACHMENT_SIZE_KB)
                {
                    throw new Infrastructure.Exceptions.FileSizeException();
                }

                // Path keeps the picked file's location, which for images now holds the prepared
                // bytes written by UpdateFileInCache.
                return new ImageDocument
                {
                    ImageBytes = attachmentBytes,
                    IsNew = true,
                    Date = new DateTime(),
                    Name = attachmentFile.FileName,
                    Path = filePath,
                };
            }
        }

        /// <summary>
        /// Orientation is read from the file at path before UpdateFileInCache replaces it. If
        /// GetNormalisedBitmap yields null, the original bytes are returned and the file is left
        /// untouched; otherwise the resized bytes both overwrite the file and become the result.
        /// </summary>
        async Task<byte[]> PrepareImage(string path, byte[] initialAttachmentBytes)
        {
            var orientation = ImageHelper.GetImageOrientation(path);
            Bitmap bitmap = await Android.Graphics.BitmapFactory.DecodeByteArrayAsync(initialAttachmentBytes, 0, initialAttachmentBytes.Length);
            bitmap = ImageHelper.GetNormalisedBitmap(bitmap, orientation);
            if (bitmap is null)
            {
                return initialAttachmentBytes;
            }
            var newImageBytes = await ImageHelper.GetResizedImageBytes(bitmap, MAX_IMAGE_RESOLUTION_SIDE);

            await UpdateFileInCache(path, newImageBytes);

            return newImageBytes;
        }

        /// <summary>
        /// The file is deleted first because OpenOrCreate does not truncate, so writing shorter
        /// bytes over an existing file would leave the old tail in place.
        /// </summary>
        async Task UpdateFileInCache(string path, byte[] attachmentBytes)
        {
            DeleteFile(path);
            using (FileStream writeStream = new FileStream(path, FileMode.OpenOrCreate))
            {
                await writeStream.WriteAsync(attachmentBytes, 0, attachmentBytes.Length);
            }

        }

        /// <summary>
        /// Returns true only when an existing file was deleted; a missing file or any exception
        /// gives false.
        /// </summary>
        public bool DeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }


        private async Task ShowCameraPermissionErrorDialog()
        {
            await _tallevioDialogService.DisplaySimpleAlert(AppResources.common_title, AppResources.permission_error_dialog_error_text, AppResources.permission_error_dialog_close);
        }

        /// <summary>
        /// Entries without a name or bytes are skipped and keep their current Path; the others get
        /// the full path of a freshly written cache file.
        /// </summary>
        public async Task CreateTemporaryFiles(List<ImageDocument> attachments)
        {
            foreach (var attachment in attachments)
            {
                if (!string.IsNullOrEmpty(attachment.Name) && attachment.ImageBytes is not null)
                    attachment.Path = await CreateTemporaryFile(attachment);
            }
        }

        /// <summary>
        /// Only the file-name part of Name is used, so folder/scan.jpg becomes scan.jpg in the
        /// cache directory, and attachments sharing a file name land on the same path, the later
        /// bytes replacing the earlier.
        /// </summary>
        public async Task<string> CreateTemporaryFile(ImageDocument attachment)
        {
            var fileName = Path.GetFileName(attachment.Name);
            return await CreateTemporaryFile(fileName, attachment.ImageBytes);
        }

        /// <summary>
        /// Any existing file is removed before the new one is written; failures are logged and
        /// rethrown to the caller.
        /// </summary>
        private async Task<string> CreateTemporaryFile(string filename, byte[] attachmentBytes)
        {
            var cacheDir = FileSystem.Current.CacheDirectory;
            var tempFile = Path.Combine(cacheDir, filename);
            try
            {
                if (File.Exists(tempFile))
                {
                    var fileInfo = new FileInfo(tempFile);
                    fileInfo.Delete();
                }
                await using (var filestream = new FileStream(tempFile, FileMode.Create))
                {
                    await filestream.WriteAsync(attachmentBytes, 0, attachmentBytes.Length);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }

            return tempFile;
        }

        /// <summary>
        /// Removes the cache directory and everything in it, including every file written by
        /// CreateTemporaryFile; failures are only logged.
        /// </summary>
        public void ClearSystemCache()
        {
            var cacheDir = FileSystem.Current.CacheDirectory;
            try
            {
                Directory.Delete(cacheDir, true);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Cant {nameof(ClearSystemCache)} with error:{ex.Message}");
            }

        }


        /// <summary>
        /// Reads the whole file; a missing or unreadable path throws rather than returning null.
        /// </summary>
        public async Task<byte[]?> GetAttachmentBytes(string path)
        {
            return await File.ReadAllBytesAsync(path);
        }

        /// <summary>
        /// Loads bytes only for images whose bytes are null or empty and whose GetPath value is
        /// non-empty; the others are left unchanged, and a read failure throws out of the loop.
        /// </summary>
        public async Task ValidateAttachments(Progress progress)
        {
            foreach (var image in progress.Images)
            {
                if (image.ImageBytes is null || !image.ImageBytes.Any())
                {
                    var path = image.GetPath();
                    if (!string.IsNullOrEmpty(path))
                    {
                        image.ImageBytes = await GetAttachmentBytes(path);
                    }
                }
            }
        }

        #endregion
    }
}
