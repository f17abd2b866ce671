/*
 * Builds stored file names for ImageDocument attachments and classifies them. Each method takes
 * Path as the source name and falls back to Name. The type checks prefer ProgressPicture.Name
 * whenever a ProgressPicture exists. GetAttachmentName calls IsImage to choose between a fixed
 * .jpg ending and the extension of the source file.
 */
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Extensions;

namespace PeltaVex.Core.Extensions
{
    public static class ImageDocumentExtensions
    {
        private const string StandardImageFileNameStart = "verlauf";
        private const string StandardImageFileNameEnd = ".jpg";

        public static string GetAttachmentName(this ImageDocument attachment, int staffId, string timestamp = "")
        {
            // A caller-supplied timestamp is used verbatim, so it has to carry its own separators.
            // The default is local time to the minute, wrapped in underscores.
            if (string.IsNullOrEmpty(timestamp))
            {
                timestamp = DateTime.Now.ToString("_yyyyMMddHHmm_");
            }

            string newFilename = $"{StandardImageFileNameStart}{timestamp}{attachment.ProgressId}_{attachment.Id}_{attachment.PatientId}_{staffId}";
            // Images always end in .jpg, whatever their real extension is.
            if (attachment.IsImage())
                newFilename += StandardImageFileNameEnd;
            else
            {
                string receivedFilename = attachment.Path;
                if (string.IsNullOrEmpty(receivedFilename))
                    receivedFilename = attachment.Name;

                // For non-images, Path or Name takes priority over ProgressPicture.Name here,
                // which is the reverse of the order IsImage uses. When no name is found, the
                // result gets no extension.
                if (!string.IsNullOrEmpty(receivedFilename))
                {
                    // FileInfo.Extension includes the leading dot and is empty when the name has
                    // none.
                    FileInfo fi = new FileInfo(receivedFilename);
                    newFilename += fi.Extension;
                }
                else if (attachment.ProgressPicture != null && !string.IsNullOrEmpty(attachment.ProgressPicture.Name))
                {
                    FileInfo fi = new FileInfo(attachment.ProgressPicture.Name);
                    newFilename += fi.Extension;
                }
            }
            return newFilename;
        }

        public static FileType GetAttachmentType(this ImageDocument attachment)
        {
            string receivedFilename = attachment.Path;
            if (string.IsNullOrEmpty(receivedFilename))
                receivedFilename = attachment.Name;

            // A present ProgressPicture wins even when its Name is empty, so that empty name goes
            // to GetFileType.
            return (attachment.ProgressPicture != null ? attachment.ProgressPicture.Name : receivedFilename).GetFileType();
        }

        public static bool IsImage(this ImageDocument attachment)
        {
            // With no usable name the attachment counts as an image, so GetAttachmentName appends
            // .jpg.
            bool result = true;
            string filename = attachment.Path;
            if (string.IsNullOrEmpty(filename))
                filename = attachment.Name;

            string receivedFilename = attachment.ProgressPicture != null ? attachment.ProgressPicture.Name : filename;
            if (!string.IsNullOrEmpty(receivedFilename))
            {
                result = receivedFilename.IsImagePath();
            }
            return result;
        }
    }
}
