/*
 * Reads and writes the app's settings as text values in local storage, each under its own
 * SettingsHelper key. The getters hand off to the typed reads of ILocalStorageService. Strings are
 * stored as given, while the private Set overloads turn numbers, dates and booleans into text in a
 * fixed, culture-independent form. UpdateSettings stores the fields of a login response in one
 * pass and sets the logged-in flag as its last write.
 */
using System.Globalization;
using PeltaVex.Core.Interfaces;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Api.Response;

namespace PeltaVex.Core.Services;

/// <summary>
/// The app's settings, kept in the device's local storage under the <see cref="SettingsHelper"/> keys.
/// </summary>
public class SettingsService(ILocalStorageService localStorageService) : ISettingsService
{
    /// <summary>
    /// Each write is awaited in turn, so the logged-in flag is written only after every other value
    /// has been stored; if an earlier write throws, this call does not set the flag.
    /// </summary>
    public async Task UpdateSettings(AuthResponse authResponse, string userIdstr, string password)
    {
        await SetAccessToken(authResponse.AccessToken);
        await SetApiVersion(authResponse.ApiVersion);
        await SetApiRevision(authResponse.ApiRevision);
        await SetName(authResponse.DisplayName);
        await SetInstantSync(authResponse.Instantsync);
        // A staff id that is not an integer is stored as 0, so "42" becomes 42 and "abc" becomes
        // 0.
        await SetStaffId(int.TryParse(userIdstr, out var staffId) ? staffId : 0);
        await SetPassword(password);
        await SetIsLoggedIn(true);
    }

    public Task<bool> GetIsLoggedIn() => localStorageService.GetBoolAsync(SettingsHelper.IsLoggedInKey);
    public Task<string> GetAccessToken() => localStorageService.GetValueAsync(SettingsHelper.AccessTokenKey);
    public Task<string> GetPushToken() => localStorageService.GetValueAsync(SettingsHelper.PushTokenKey);
    public Task<int> GetApiRevision() => localStorageService.GetIntAsync(SettingsHelper.ApiRevisionKey);
    public Task<int> GetApiVersion() => localStorageService.GetIntAsync(SettingsHelper.ApiVersionKey);

    /// <summary>
    /// Today until a day is chosen.
    /// </summary>
    public async Task<DateTime> GetChoosenDate()
    {
        var date = await localStorageService.GetDateAsync(SettingsHelper.ChoosenDateKey);
        // A default DateTime is taken to mean no day was chosen, so today at midnight is returned;
        // any other stored value is returned as it is.
        return date == default ? DateTime.Today : date;
    }

    public Task<int> GetCompanyId() => localStorageService.GetIntAsync(SettingsHelper.CompanyIdKey);
    public Task<bool> GetGapless() => localStorageService.GetBoolAsync(SettingsHelper.GaplessKey);
    public Task<bool> GetInitialized() => localStorageService.GetBoolAsync(SettingsHelper.InitializedKey);
    public Task<bool> GetInstantSync() => localStorageService.GetBoolAsync(SettingsHelper.InstantSyncKey);
    public Task<DateTime> GetLastSyncDate() => localStorageService.GetDateAsync(SettingsHelper.LastSyncDateKey);
    public Task<string> GetPassword() => localStorageService.GetValueAsync(SettingsHelper.PasswordKey);
    public Task<string> GetPermissions() => localStorageService.GetValueAsync(SettingsHelper.PermissionsKey);
    public Task<string> GetName() => localStorageService.GetValueAsync(SettingsHelper.NameKey);
    public Task<string> GetServerUrl() => localStorageService.GetValueAsync(SettingsHelper.ServerUrlKey);
    public Task<int> GetStaffId() => localStorageService.GetIntAsync(SettingsHelper.StaffIdKey);
    public Task<bool> GetIsProgressMandatoryForServicesBasedOnStaff() => localStorageService.GetBoolAsync(SettingsHelper.IsProgressMandatoryForServicesKey);
    public Task<bool> GetSamsungBatterySettingsPopupWasShown() => localStorageService.GetBoolAsync(SettingsHelper.SamsungBatterySettingsPopupWasShownKey);
    public Task<bool> GetForcedSyncRequired() => localStorageService.GetBoolAsync(SettingsHelper.ForcedSyncRequiredKey);

    /// <summary>
    /// Booleans go through the bool overload of Set, because bool does not implement IFormattable
    /// and so cannot use the other overload.
    /// </summary>
    public Task SetIsLoggedIn(bool isLoggedIn) => Set(SettingsHelper.IsLoggedInKey, isLoggedIn);
    /// <summary>
    /// Strings are passed to storage unchanged, with no formatting step.
    /// </summary>
    public Task SetAccessToken(string accessToken) => localStorageService.SetValueAsync(SettingsHelper.AccessTokenKey, accessToken);
    public Task SetPushToken(string pushToken) => localStorageService.SetValueAsync(SettingsHelper.PushTokenKey, pushToken);
    public Task SetApiRevision(int apiRevision) => Set(SettingsHelper.ApiRevisionKey, apiRevision);
    public Task SetApiVersion(int apiVersion) => Set(SettingsHelper.ApiVersionKey, apiVersion);
    /// <summary>
    /// Dates and ints box to IFormattable and use the overload that formats them in a
    /// culture-independent way.
    /// </summary>
    public Task SetChoosenDate(DateTime date) => Set(SettingsHelper.ChoosenDateKey, date);
    public Task SetCompanyId(int companyId) => Set(SettingsHelper.CompanyIdKey, companyId);
    public Task SetGapless(bool gapless) => Set(SettingsHelper.GaplessKey, gapless);
    public Task SetInitialized(bool initialized) => Set(SettingsHelper.InitializedKey, initialized);
    public Task SetInstantSync(bool instantSync) => Set(SettingsHelper.InstantSyncKey, instantSync);
    public Task SetLastSyncDate(DateTime date) => Set(SettingsHelper.LastSyncDateKey, date);
    public Task SetPassword(string password) => localStorageService.SetValueAsync(SettingsHelper.PasswordKey, password);
    public Task SetPermissions(string permissionsString) => localStorageService.SetValueAsync(SettingsHelper.PermissionsKey, permissionsString);
    public Task SetName(string userName) => localStorageService.SetValueAsync(SettingsHelper.NameKey, userName);
    public Task SetServerUrl(string url) => localStorageService.SetValueAsync(SettingsHelper.ServerUrlKey, url);
    public Task SetStaffId(int staffId) => Set(SettingsHelper.StaffIdKey, staffId);
    public Task SetForcedSyncRequired(bool forcedSyncRequired) => Set(SettingsHelper.ForcedSyncRequiredKey, forcedSyncRequired);
    public Task SetIsProgressMandatoryForServicesBasedOnStaff(bool isProgressMandatoryForServices) => Set(SettingsHelper.IsProgressMandatoryForServicesKey, isProgressMandatoryForServices);
    public Task SetSamsungBatterySettingsPopupWasShown(bool wasShown) => Set(SettingsHelper.SamsungBatterySettingsPopupWasShownKey, wasShown);

    /// <summary>
    /// Unlike the setters, this is synchronous and simply hands off to the local storage service.
    /// </summary>
    public void ClearStorage() => localStorageService.ClearStorage();

    /// <summary>
    /// A DateTime is written in the round-trip "O" format, which keeps its full precision and its
    /// Kind. Other values are formatted with the invariant culture, so the stored text does not
    /// depend on the device's locale.
    /// </summary>
    private Task Set(string key, IFormattable value) =>
        localStorageService.SetValueAsync(key, value is DateTime date ? date.ToString("O") : value.ToString(null, CultureInfo.InvariantCulture));

    /// <summary>
    /// bool.ToString() always yields "True" or "False", whatever the culture.
    /// </summary>
    private Task Set(string key, bool value) => localStorageService.SetValueAsync(key, value.ToString());
}
