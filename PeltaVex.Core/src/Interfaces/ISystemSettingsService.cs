/*
 * Declares two platform actions that open the system settings or battery settings.
 */
namespace PeltaVex.Core.Interfaces;

public interface ISystemSettingsService
{
    void OpenSettings();
    void OpenBatterySettings();
}
