// Stand-in for the banditoth.MAUI.DeviceId package (not served here): the interface the app calls.
namespace banditoth.MAUI.DeviceId.Interfaces;

/// <summary>
/// Gives a stable identifier of this device.
/// </summary>
public interface IDeviceIdProvider
{
    string GetDeviceId();
}
