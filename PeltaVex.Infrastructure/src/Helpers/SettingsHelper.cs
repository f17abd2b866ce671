/*
 * String keys for stored settings, where each constant's value is spelled the same as its name.
 * Because they are const, their values are copied into every assembly that uses them at build
 * time, so changing a string requires rebuilding those assemblies too. A changed string also
 * becomes a different key, so any value saved under the old string is no longer found under the
 * new one.
 */
namespace PeltaVex.Infrastructure.Helpers
{
    public static class SettingsHelper
    {
        public const string IsLoggedInKey = "IsLoggedInKey";
        public const string GaplessKey = "GaplessKey";
        public const string InitializedKey = "InitializedKey";
        public const string PushTokenKey = "PushTokenKey";
        public const string ApiVersionKey = "ApiVersionKey";
        public const string ApiRevisionKey = "ApiRevisionKey";
        public const string PasswordKey = "PasswordKey";
        public const string InstantSyncKey = "InstantSyncKey";
        public const string LastSyncDateKey = "LastSyncDateKey";
        public const string ChoosenDateKey = "ChoosenDateKey";
        public const string ForcedSyncRequiredKey = "ForcedSyncRequiredKey";
        public const string StaffIdKey = "StaffIdKey";
        public const string AccessTokenKey = "AccessTokenKey";
        public const string NameKey = "NameKey";
        public const string CompanyIdKey = "CompanyIdKey";
        public const string ServerUrlKey = "ServerUrlKey";
        public const string LastLoginDateKey = "LastLoginDateKey";
        /// <summary>
        /// Some names here mention units such as days or seconds, but these are still only key
        /// strings; whatever stores the value decides its unit.
        /// </summary>
        public const string LogRetainTimespanDays = "LogRetainTimespanDays";
        public const string NetworkTimeoutSeconds = "NetworkTimeoutSeconds";
        public const string StorageFullSync = "StorageFullSync";
        /// <summary>
        /// Look the key up through this constant rather than retyping it, because the exact
        /// characters in the string must match.
        /// </summary>
        public const string СlarificationСounter = "СlarificationСounter";
        public const string GeneralFirstStart = "GeneralFirstStart";
        public const string IsProgressMandatoryForServicesKey = "IsProgressMandatoryForServicesKey";
        public const string SamsungBatterySettingsPopupWasShownKey = "SamsungBatterySettingsPopupWasShownKey";
        public const string AbklaerungsIdCounterKey = "AbklaerungsIdCounterKey";
        public const string PermissionsKey = "PermissionsKey";
    }
}
