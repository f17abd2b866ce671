/*
 * Keeps one Progress and one ProgressAttachmentsParameters in MonkeyCache's file-backed Barrel
 * under fixed keys. Each Set replaces the previous value for its key, and each Get reads whatever
 * was stored last.
 */
using MonkeyCache.FileStore;
using PeltaVex.Core.Models;
using System;

namespace PeltaVex.Core.Services
{
    public class CacheService : ICacheService
    {
        private const string PROGRESS_CACHE_KEY = "PROGRESS_CACHE_KEY";
        private const string PROGRESS_ATTACHMENTS_PARAMETERS_CACHE_KEY = "PROGRESS_ATTACHMENTS_PARAMETERS_CACHE_KEY";

        public void SetProgress(Progress progress)
        {
            // Each entry is written with a seven-day expiry, and adding under the same key
            // overwrites the earlier entry.
            Barrel.Current.Add(PROGRESS_CACHE_KEY, progress, TimeSpan.FromDays(7));
        }

        public Progress GetProgress()
        {
            return Barrel.Current.Get<Progress>(PROGRESS_CACHE_KEY);
        }

        public void SetAttachmentsParameters(ProgressAttachmentsParameters parameters)
        {
            Barrel.Current.Add(PROGRESS_ATTACHMENTS_PARAMETERS_CACHE_KEY, parameters, TimeSpan.FromDays(7));
        }

        public ProgressAttachmentsParameters GetAttachmentsParameters()
        {
            return Barrel.Current.Get<ProgressAttachmentsParameters>(PROGRESS_ATTACHMENTS_PARAMETERS_CACHE_KEY);
        }

        public void Clean()
        {
            // EmptyAll clears every entry in the shared Barrel.Current, not only the two keys this
            // class uses.
            Barrel.Current.EmptyAll();
        }
    }
}
