/*
 * Builds a storage file name, a FileType and an is-image test for an Image attachment, taking its
 * Path, falling back to Name, or its ProgressPicture.Name. IsImage and GetAttachmentType use a
 * present ProgressPicture's name first. GetAttachmentName asks IsImage whether to end with the
 * fixed .jpg or with the source file's extension.
 */
using PeltaVex.Core.Enums;
using PeltaVex.Core.Models;
using System;
using System.IO;

namespace PeltaVex.Core.Extensions
{
    public static class ImageExtensions
    {
        private const string StandardImageFileNameStart = "verlauf";
        private const string StandardImageFileNameEnd = ".jpg";

        public static string GetAttachmentName(this Image attachment, int staffId, string timestamp = "")
        {
            if (String.IsNullOrEmpty(timestamp))
            {
                // DateTime.Now is local time; the format puts underscores around a
                // minute-precision stamp so that it separates the prefix from ProgressId.
                timestamp = DateTime.Now.ToString("_yyyyMMddHHmm_");
            }
            // Example: ProgressId 12, Id 7, PatientId 3, staffId 5 and timestamp "_T_" give
            // "verlauf_T_12_7_3_5". A timestamp passed in is inserted as it stands, so it must
            // bring its own underscores.
            var st = $"{StandardImageFileNameStart}{timestamp}{attachment.ProgressId}_{attachment.Id}_{attachment.PatientId}_{staffId}";
            // IsImage returns true when no name is found at all, so an attachment with no Path,
            // Name or picture name still gets .jpg.
            if (attachment.IsImage())
            {
                st += StandardImageFileNameEnd;
            }
            else
            {
                // Here Path and Name come before ProgressPicture.Name, the reverse of IsImage.
                // FileInfo.Extension includes the dot and is empty when the name has none, so the
                // result can end with no extension.
                var path = attachment.Path;
                if (string.IsNullOrEmpty(path))
                {
                    path = attachment.Name;
                }
                if (!string.IsNullOrEmpty(path))
                {
                    var fi = new System.IO.FileInfo(path);
                    st += fi.Extension;
                }
                else if (attachment.ProgressPicture != null && !string.IsNullOrEmpty(attachment.ProgressPicture.Name))
                {
                    var fi = new System.IO.FileInfo(attachment.ProgressPicture.Name);
                    st += fi.Extension;
                }
            }

            return st;
        }

        public static FileType GetAttachmentType(this PeltaVex.Core.Models.Image attachment)
        {
            string path = attachment.Path;
            if (String.IsNullOrEmpty(path))
            {
                path = attachment.Name;
            }
            FileType fileType = default(FileType);
            // A non-null ProgressPicture is used even when its Name is empty, and Path and Name
            // are then ignored.
            fileType = StringExtensions.GetFileType(attachment.ProgressPicture != null ? attachment.ProgressPicture.Name : path);
            return fileType;
        }

        public static bool IsImage(this PeltaVex.Core.Models.Image attachment)
        {
            bool result = true;
            string path = attachment.Path;
            if (String.IsNullOrEmpty(path))
            {
                path = attachment.Name;
            }
            var name = attachment.ProgressPicture != null ? attachment.ProgressPicture.Name : path;
            if (!String.IsNullOrEmpty(name))
            {
                result = StringExtensions.IsImagePath(name);
            }
            return result;
        }
    }
}
