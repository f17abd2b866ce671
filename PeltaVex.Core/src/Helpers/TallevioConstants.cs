/*
 * Holds app-wide constants: service type codes, notification channel ids, manufacturer names,
 * password rules, file names and URLs. The database paths join the file-name constants with MAUI's
 * app data and cache directories. The export and admin passwords are derived from the installed
 * app version, and the admin password also from the current year.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace PeltaVex.Core.Helpers;

public static class TallevioConstants
{
    #region Constants

    public class ServiceType
    {
        public const int PlannedNormalTime = 1;
        public const int PlannedChangedTime = 2;
        public const int AdditionalNormalTime = 3;
        public const int AdditionalChangedTime = 4;
    }
    #endregion

    #region Notifications

    public static readonly string CHANNEL_ID = "tallevio_channel_id";
    public static readonly int NOTIFICATION_ID = 100;
    public const string NOTIFICATION_CHANNEL_ID = "de.PeltaVex.general";
    public const string NOTIFICATION_CHANNEL_NAME = "General";
    #endregion

    #region Manufacturers
    public const string SAMSUNG_MANUFACTER_NAME = "samsung";
    public const string XIAOMI_MANUFACTER_NAME = "xiaomi";
    #endregion

    #region Passwords
    /// <summary>
    /// Requires at least one digit, one lowercase and one uppercase ASCII letter anywhere, with no
    /// length limit: "aB1" passes and "abc1" fails.
    /// </summary>
    public const string PASSWORD_VALIDATION_PATTERN = @"^(?=.*\d)(?=.*[a-z])(?=.*[A-Z]).*$";
    public const int DAYS_TO_NOTIFY_BEFORE_PASSWORD_EXPIRATION = 15;
    #endregion

    public static string DatabasePath => Path.Combine(FileSystem.Current.AppDataDirectory, DATABASE_FILENAME);
    /// <summary>
    /// The zip copy lives in the cache directory, which the system may clear, while the live
    /// database stays in app data.
    /// </summary>
    public static string ZipDatabasePath => Path.Combine(FileSystem.Current.CacheDirectory, ZIP_DATABASE_FILENAME);
    /// <summary>
    /// Dots are removed from the app version, so version 2.1.3 gives "PeltaVex_213".
    /// </summary>
    public static string ExportDbPassword => $"PeltaVex_{VersionTracking.CurrentVersion.Replace(".", "")}";
    /// <summary>
    /// For version 2.1.3 this gives "213_" followed by the four-digit current year, so the value
    /// changes every year.
    /// </summary>
    public static string AdminMenuPassword => $"{VersionTracking.CurrentVersion.Replace(".", "")}_{DateTime.Now.Year}";

    public const string STOP_MEDICATION_LABEL = "DELETE";

    public const string DRUG_DATABASE_URL = "https://www.compendium.ch";
    public const string NO_REANIMATION_STRING = "NO REA";
    public const string INFO_BACKEND_URL = "https://backend.vendor.example:13999";
    public const string DATABASE_FILENAME = "shcdb.db3";
    public const string ZIP_DATABASE_FILENAME = "shcdb.zip";
    // ReSharper disable once InconsistentNaming
    public const uint MainDatabaseSchemaVersion = 56;
    /// <summary>
    /// This is only a file name; the directory it is stored in is chosen elsewhere.
    /// </summary>
    public const string FirebaseTokenFile = "fbtoken.txt";
}
