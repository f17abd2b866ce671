/*
 * Shared constants: a license error code, a JSON content type, two request timeouts, SQLite open
 * flags and the accepted date-time formats.
 */
using SQLite;

namespace PeltaVex.Infrastructure.Helpers
{
    public static class BaseConstants
    {
        public const string LICENSE_EXCEEDED_ERROR_CODE = "license_exceeded";
        public const string REQUEST_TYPE_JSON = "application/json";
        public const int REQUEST_TIMEOUT_MILISECONDS = 20000;
        public const int REQUEST_TIMEOUT_FOR_DB_LOADING_MILISECONDS = 3600000;
        /// <summary>
        /// FullMutex opens connections in serialized mode, so several threads can share one
        /// connection.
        /// </summary>
        public const SQLiteOpenFlags SQLITE_FLAGS = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex;
        public static string[] DateTimeFormats = new[] { "M/d/yyyy h:mm:ss tt", "dd.MM.yyyy H:mm:ss", "dd.MM.yyyy HH:mm:ss", "MM/dd/yyyy H:mm:ss", "MM/dd/yyyy HH:mm:ss tt", "MM/dd/yyyy hh:mm:ss tt" };
    }


}
