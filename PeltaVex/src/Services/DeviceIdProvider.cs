using banditoth.MAUI.DeviceId.Interfaces;

namespace PeltaVex.Services;

/// <summary>
/// The device's id as the server knows it: generated on the first start and kept in the app's
/// preferences.
/// </summary>
public class DeviceIdProvider : IDeviceIdProvider
{
    private const string DeviceIdKey = "device_id";

    public string GetDeviceId()
    {
        var deviceId = Preferences.Default.Get(DeviceIdKey, string.Empty);
        if (string.IsNullOrEmpty(deviceId))
        {
            deviceId = Guid.NewGuid().ToString("N");
            Preferences.Default.Set(DeviceIdKey, deviceId);
        }

        return deviceId;
    }
}
