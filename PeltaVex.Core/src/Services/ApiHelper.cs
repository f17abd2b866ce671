/*
 * Builds server endpoint URLs by choosing a URL scheme from Settings.ApiVersion and, for version
 * 2, from ApiRevision, then adding a suffix for the requested Api value onto Settings.ServerUrl.
 * CreateUrl is the only public entry point. It sends versions 0 and 1 to the file-based scheme and
 * version 2 to one of two REST schemes, split on revision. The class holds no state, so each
 * result depends only on the two arguments. An unknown ApiVersion, or an Api value a scheme has no
 * case for, throws an exception instead of returning a fallback URL.
 */
using PeltaVex.Core.Models;
using System;

namespace PeltaVex.Core.Services
{
    public static class ApiHelper
    {
        /// <summary>
        /// Example: ApiVersion 2 with ApiRevision 0 and Api.Sync gives ServerUrl + "?sync", while
        /// ApiVersion 3 throws InvalidOperationException.
        /// </summary>
        public static string CreateUrl(Settings settings, Api api)
        {
            switch(settings.ApiVersion)
            {
                case 1:
                case 0:
                    return CreateFileBasedUrl(settings, api);
                case 2:
                    return CreateRestUrl(settings, api);
                default:
                    throw new InvalidOperationException("Unknown apiversion: " + settings.ApiVersion);
            }
        }

        private static string CreateFileBasedUrl(Settings settings, Api api)
        {
            // The version pair goes into the query path, e.g. ApiVersion 1 and ApiRevision 3 give
            // "?PeltaVex/1_3/". ServerUrl is used as is, so it must not already carry a query
            // string.
            var apiUrlBase = settings.ServerUrl
                    + $"?PeltaVex/{settings.ApiVersion}_{settings.ApiRevision}/";

            // This scheme has no Sync, SyncFull or ConfirmSync case, so asking for those under
            // version 0 or 1 throws NotImplementedException. Files and FileUpload get different
            // suffixes here, unlike in both REST schemes.
            switch (api)
            {
                case Api.Auth:
                    return apiUrlBase + "auth";
                case Api.AuthCheckUser:
                    return apiUrlBase + "auth&check_user";
                case Api.Files:
                    return apiUrlBase + "data&documents";
                case Api.FileUpload:
                    return apiUrlBase + "data";
                case Api.ProgressPictures:
                    return apiUrlBase + "progressPictures";
                default:
                    throw new NotImplementedException();
            }
        }

        private static string CreateRestUrl(Settings settings, Api api)
        {
            // Only revision 0 selects the schema without a version path; any other revision,
            // negative ones included, selects the versioned schema.
            if (settings.ApiRevision == 0)
            {
                return CreateRestUrlOldSchema(settings, api);
            }
            else
            {
                return CreateRestUrlNewSchema(settings, api);
            }
        }

        private static string CreateRestUrlOldSchema(Settings settings, Api api)
        {
            // This schema has no version segment, so each suffix begins its own query string, e.g.
            // ServerUrl + "?auth".
            var apiUrlBase = settings.ServerUrl;

            switch (api)
            {
                case Api.Sync:
                    return apiUrlBase + "?sync";
                case Api.SyncFull:
                    return apiUrlBase + "?sync&full";
                case Api.ConfirmSync:
                    // The URL ends at "token=" with no value, so anything appended to the result
                    // becomes that parameter's value.
                    return apiUrlBase + "?sync&token=";
                case Api.Auth:
                    return apiUrlBase + "?auth";
                case Api.AuthCheckUser:
                    return apiUrlBase + "?auth&check_user";
                case Api.Files:
                case Api.FileUpload:
                    return apiUrlBase + "?files";
                case Api.ProgressPictures:
                    return apiUrlBase + "?progressPictures";
                default:
                    throw new NotImplementedException();
            }
        }
        private static string CreateRestUrlNewSchema(Settings settings, Api api)
        {
            // Uses the same prefix as the file-based scheme, e.g. ApiRevision 4 with Api.Sync
            // gives ServerUrl + "?PeltaVex/2_4/sync".
            var apiUrlBase = settings.ServerUrl 
                + $"?PeltaVex/{settings.ApiVersion}_{settings.ApiRevision}/";

            switch (api)
            {
                case Api.Sync:
                    return apiUrlBase + "sync";
                case Api.SyncFull:
                    return apiUrlBase + "sync&full";
                case Api.ConfirmSync:
                    // As in the old schema, the URL ends at an empty token parameter, ready for a
                    // value to be appended.
                    return apiUrlBase + "sync&token=";
                case Api.Auth:
                    return apiUrlBase + "auth";
                case Api.AuthCheckUser:
                    return apiUrlBase + "auth&check_user";
                case Api.Files:
                case Api.FileUpload:
                    return apiUrlBase + "files";
                case Api.ProgressPictures:
                    return apiUrlBase + "progressPictures";
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
