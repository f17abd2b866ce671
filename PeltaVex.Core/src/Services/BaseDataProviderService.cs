using PeltaVex.Core.Interfaces;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Services;

/// <summary>
/// The base of the data providers: the staff member's edit rights, read from the stored
/// permission string, in which the character at each <see cref="PermissionPosition"/> is that
/// area's <see cref="PermissionLevel"/>.
/// </summary>
public class BaseDataProviderService(ISettingsService settingsService, IDatabaseService databaseService, ITallevioCrashlyticsService tallevioCrashlyticsService)
    : BaseMobileDataService(settingsService, databaseService, tallevioCrashlyticsService), IBaseDataProviderService
{
    public Task<bool> CanEditBiography() => CanEdit(PermissionPosition.Biography);

    public Task<bool> CanEditCarePlanning() => CanEdit(PermissionPosition.CarePlanning);

    public Task<bool> CanEditMedication() => CanEdit(PermissionPosition.Medication);

    private async Task<bool> CanEdit(PermissionPosition position)
    {
        var permissions = await CurrentSettingsService.GetPermissions();
        var index = (int)position;
        return permissions != null && index < permissions.Length &&
               int.TryParse(permissions[index].ToString(), out var level) &&
               (PermissionLevel)level == PermissionLevel.Write;
    }
}
