/*
 * Maps each Api value to a relative REST path built on one shared prefix. Files and FileUpload
 * share a path, ConfirmSync ends in "token=" so the caller appends the token, and unmapped values
 * throw NotImplementedException.
 */
using PeltaVex.Core.Enums;

namespace PeltaVex.Core.Helpers
{
    public static class ApiHelper
    {
        /// <summary>
        /// Routes sit in the query string of index.php, so sub-actions are appended with "&amp;"
        /// rather than as path segments.
        /// </summary>
        private const string API_BASE = "/index.php?PeltaVex/2_1/";

        public static string GetRestUrlSchema(Api api) =>
            api switch
            {
                Api.Sync => $"{API_BASE}sync",
                Api.SyncFull => $"{API_BASE}sync&full",
                Api.ConfirmSync => $"{API_BASE}sync&token=",
                Api.Auth => $"{API_BASE}auth",
                Api.AuthCheckUser => $"{API_BASE}auth&check_user",
                Api.Files or Api.FileUpload => $"{API_BASE}files",
                Api.ProgressPictures => $"{API_BASE}progressPictures",
                Api.SetPushToken => $"{API_BASE}auth&set_push_token",
                Api.SetNewPassword => $"{API_BASE}auth&set_new_password",
                Api.SetPush => $"{API_BASE}auth&set_push",
                Api.GetPush => $"{API_BASE}auth&get_push_all",
                Api.MarkByStaffId => $"{API_BASE}auth&mark_push_as_synced_by_staff_id",
                Api.MarkByMessageId => $"{API_BASE}auth&mark_push_as_synced_by_message_id",
                _ => throw new NotImplementedException(),
            };
    }
}
