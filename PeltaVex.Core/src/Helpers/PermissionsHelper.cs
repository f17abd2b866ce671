/*
 * Requests Android runtime permissions through MAUI. The generic helper checks a permission and
 * asks the user only when it is not yet granted. IsStoragePermissionGranted combines the storage
 * read and write results, returning true for skipped manufacturers. CheckPermissions asks for
 * storage, camera and, from Android 13, notifications, and ignores the results.
 */
using Android.OS;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace PeltaVex.Core.Helpers
{
    public static class PermissionsHelper
    {
        /// <summary>
        /// List.Contains is case-sensitive, so only a Manufacturer string of exactly "Xiaomi" is
        /// skipped.
        /// </summary>
        private static readonly List<string> VendorsToSkipStoragePermissionValidation = new() { "Xiaomi" };

        public static async Task<PermissionStatus> CheckAndRequestPermissionAsync<TPermission>()
            where TPermission : BasePermission, new()
        {
            // The check and the request both run on the main thread, because MAUI permission
            // requests must be made there.
            var status = await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var permission = new TPermission();
                var status = await permission.CheckStatusAsync();

                if (status != PermissionStatus.Granted)
                {
                    status = await permission.RequestAsync();
                }

                return status;
            });

            return status;
        }

        /// <summary>
        /// From Android 6 on, read and write access to storage has to be requested, except for the skipped manufacturers
        /// </summary>
        public static async Task<bool> IsStoragePermissionGranted()
        {
            // Below Android 6 (API 23), storage is granted at install time, so true is returned;
            // skipped manufacturers also get true.
            if (!VendorsToSkipStoragePermissionValidation.Contains(DeviceInfo.Current.Manufacturer) &&
                OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.M))
            {
                var readStatus = await CheckAndRequestPermissionAsync<StorageRead>();
                var writeStatus = await CheckAndRequestPermissionAsync<StorageWrite>();

                // The call succeeds only if both read and write are granted; a denial of either
                // returns false.
                return readStatus == PermissionStatus.Granted && writeStatus == PermissionStatus.Granted;
            }

            return true;
        }

        public static async Task CheckPermissions()
        {
            if (OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.M))
            {
                await CheckAndRequestPermissionAsync<StorageWrite>();
                await CheckAndRequestPermissionAsync<StorageRead>();

                await CheckAndRequestPermissionAsync<Camera>();

                // Tiramisu is Android 13, the first version that needs the POST_NOTIFICATIONS
                // permission at runtime.
                if (OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.Tiramisu))
                {
                    await CheckAndRequestPermissionAsync<PostNotifications>();
                }
            }
        }
    }
}
