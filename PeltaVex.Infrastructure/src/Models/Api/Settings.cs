/*
 * Plain settings models. Settings has non-nullable dates and a Gapless flag. SettingsData has
 * nullable sync and chosen dates and an empty-string token default. UploadRestFiles holds an
 * upload outcome.
 */
using System;

namespace PeltaVex.Infrastructure.Models.Api
{
    public class Settings
    {
        public int CompanyId { get; set; }
        public int StaffId { get; set; }
        public string ServerUrl { get; set; }
        public bool Gapless { get; set; }
        public bool Initialized { get; set; }
        public string AccessToken { get; set; }
        public int ApiVersion { get; set; }
        public int ApiRevision { get; set; }
        public string Password { get; set; }
        public bool InstantSync { get; set; }
        /// <summary>
        /// Non-nullable, so an unset date reads as DateTime.MinValue, whereas SettingsData uses
        /// null for it.
        /// </summary>
        public DateTime LastSyncDate { get; set; }
        public DateTime ChoosenDate { get; set; }
    }


    public class SettingsData
    {
        public int CompanyId { get; set; }
        public int StaffId { get; set; }
        public string ServerUrl { get; set; }
        public bool Initialized { get; set; }
        /// <summary>
        /// Defaults to an empty string rather than null, unlike Settings.AccessToken.
        /// </summary>
        public string AccessToken { get; set; } = "";
        public string Password { get; set; }
        public bool InstantSync { get; set; }
        public int ApiVersion { get; set; }
        public int ApiRevision { get; set; }
        public DateTime? LastSyncDate { get; set; }
        public DateTime? ChoosenDate { get; set; }
    }

    public class UploadRestFiles
    {
        public bool SuccessfulUpload { get; set; }
        /// <summary>
        /// The upload timestamp is kept as a string, not as a DateTime.
        /// </summary>
        public string TimeStamp { get; set; }
        public string ErrorMessage { get; set; }
    }
}
