/*
 * Declares asynchronous getters and setters for app settings: login state, access and push tokens,
 * API revision and version, company and staff ids, server URL, password, permissions, sync dates
 * and several flags. Each of the nineteen getters has a matching setter, even where the getter is
 * declared later. UpdateSettings sets several values at once from an AuthResponse, a user id
 * string and a password, and ClearStorage is the only synchronous member.
 */
using PeltaVex.Infrastructure.Models.Api.Response;
using System;
using System.Security.AccessControl;
using System.Threading.Tasks;

namespace PeltaVex.Core.Interfaces;
public interface ISettingsService
{
    /// <summary>
    /// The user id arrives here as a string, while GetStaffId and SetStaffId use an int.
    /// </summary>
    Task UpdateSettings(AuthResponse authResponse, string userIdstr, string password);

    Task<bool> GetIsLoggedIn();
    Task<string> GetAccessToken();
    Task<string> GetPushToken();
    Task<int> GetApiRevision();
    Task<int> GetApiVersion();
    Task<DateTime> GetChoosenDate();
    Task<int> GetCompanyId();
    Task<bool> GetGapless();
    Task<bool> GetInitialized();
    Task<bool> GetInstantSync();
    Task<DateTime> GetLastSyncDate();
    Task<string> GetPassword();
    Task<string> GetPermissions();
    Task<string> GetName();
    Task<string> GetServerUrl();
    Task<int> GetStaffId();
    Task<bool> GetIsProgressMandatoryForServicesBasedOnStaff();

    Task<bool> GetSamsungBatterySettingsPopupWasShown();


    Task SetIsLoggedIn(bool isLoggedIn);
    Task SetAccessToken(string accessToken);
    Task SetPushToken(string pushToken);
    Task SetApiRevision(int apiRevision);
    Task SetApiVersion(int apiVersion);
    Task SetChoosenDate(DateTime date);
    Task SetCompanyId(int companyId);
    Task SetGapless(bool gapless);
    Task SetInitialized(bool initialized);
    Task SetInstantSync(bool instantSync);
    Task SetLastSyncDate(DateTime date);
    Task SetPassword(string password);
    /// <summary>
    /// Permissions are kept as one string, so callers must parse it themselves.
    /// </summary>
    Task SetPermissions(string permissionsString);
    Task SetName(string userName);
    Task SetServerUrl(string url);
    Task SetStaffId(int staffId);
    Task SetForcedSyncRequired(bool forcedSyncRequired);
    Task SetIsProgressMandatoryForServicesBasedOnStaff(bool isProgressMandatoryForServices);

    Task SetSamsungBatterySettingsPopupWasShown(bool wasShown);

    /// <summary>
    /// This getter pairs with SetForcedSyncRequired even though it is declared after the setters.
    /// </summary>
    Task<bool> GetForcedSyncRequired();
    /// <summary>
    /// Returns void rather than Task, so callers cannot await the clear.
    /// </summary>
    void ClearStorage();
}
