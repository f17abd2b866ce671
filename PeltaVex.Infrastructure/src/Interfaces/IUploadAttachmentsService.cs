/*
 * Uploads attachment files from a map of string keys to lists, tagged with a timestamp string, and
 * returns a bool.
 */
using System.Collections;
using PeltaVex.Infrastructure.Models.Api;

namespace PeltaVex.Infrastructure.Interfaces
{
    public interface IUploadAttachmentsService
    {
        Task<bool> UploadProgressAttachmentData(Dictionary<string, IList> unsyncedFiles, string timestamp, bool isInstantSync = false);
    }
}
