/*
 * Contract for requesting permissions and checking storage access.
 */
namespace PeltaVex.Core.Services
{
    public interface IPermissionService
    {
        void CheckPermissions();

        bool IsStoragePermissionGranted();
    }
}
