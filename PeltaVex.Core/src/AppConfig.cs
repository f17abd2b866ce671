/*
 * Holds app-wide constants: the database schema version, the token file name, the notification
 * channel and id, and the dialog and service type codes.
 */
namespace PeltaVex.Core
{
    public static class AppConfig
    {
        public const uint MainDatabaseSchemaVersion = 56;
        public const string FirebaseTokenFile = "fbtoken.txt";

        public static readonly string CHANNEL_ID = "tallevio_channel_id";
        public static readonly int NOTIFICATION_ID = 100;

        public enum TimespanDialogType
        {
            Normal = 1,
            StartOfWorktime = 2,
            EndOfWorktime = 3
        };

        /// <summary>
        /// Plain int codes rather than an enum, splitting time into planned or additional, each
        /// either normal or changed.
        /// </summary>
        public class ServiceType
        {
            public const int PlannedNormalTime = 1;
            public const int PlannedChangedTime = 2;
            public const int AdditionalNormalTime = 3;
            public const int AdditionalChangedTime = 4;
        }

        public class ExportDatabase
        {
            public const string ExportPassword = "1609";
        }
    }

}
