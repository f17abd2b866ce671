/*
 * Contract to read, set and reset screen orientation; Init accepts a platform object typed only as
 * object.
 */
using PeltaVex.Infrastructure.Enums;

namespace PeltaVex.Infrastructure.Interfaces
{
    public interface IDeviceOrientationService
    {
        DeviceOrientation GetOrientation();
        void Init(object activity);
        void ResetOrientation();
        void SetOrientation(DeviceOrientation orientation);
    }
}
