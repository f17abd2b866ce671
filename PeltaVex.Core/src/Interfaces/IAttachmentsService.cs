/*
 * Declares the contract for picking, saving, validating and reading image attachments; the members
 * here have no bodies, so implementations supply all behavior.
 */
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Enums;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace PeltaVex.Core.Interfaces
{
    public interface IAttachmentsService
    {
        Task<ImageDocument> PickAttachmentAsync(SelectFileItemType type);

        Task<bool> SaveAttachments(Progress progress);

        void ClearSystemCache();

        Task<string> CreateTemporaryFile(ImageDocument attachment);

        /// <summary>
        /// The nullable return type lets an implementation return null instead of a byte array.
        /// </summary>
        Task<byte[]?> GetAttachmentBytes(string path);

        Task ValidateAttachments(Progress progress);
    }
}
