/*
 * Contract for keeping a Progress and its attachment parameters through paired set and get
 * methods, with Clean to reset them.
 */
using PeltaVex.Core.Models;

namespace PeltaVex.Core.Services
{
    public interface ICacheService
    {
        void SetProgress(Progress progress);

        Progress GetProgress();

        void SetAttachmentsParameters(ProgressAttachmentsParameters parameters);

        ProgressAttachmentsParameters GetAttachmentsParameters();

        void Clean();
    }
}
