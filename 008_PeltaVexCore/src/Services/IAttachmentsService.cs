using PeltaVex.Core.Enums;
using PeltaVex.Core.Models;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace PeltaVex.Core.Services
{
    /// <summary>
    /// Picks, stores and checks the files attached to progress notes.
    /// </summary>
    public interface IAttachmentsService
    {
        Task<Image> PickAttachmentAsync(SelectFileItemType type);

        /// <summary>
        /// Returns false when the attachments of the progress note could not be saved for that
        /// staff member.
        /// </summary>
        Task<bool> SaveAttachments(Progress progress, int staffId);

        void ClearSystemCache();

        /// <summary>
        /// Writes local copies of the given attachments so they can be opened or uploaded.
        /// </summary>
        void CreateTemporaryFiles(List<Image> attachments);

        Task<byte[]> GetAttachmentBytes(string path);

        Task ValidateAttachments(Progress progress);
    }
}
