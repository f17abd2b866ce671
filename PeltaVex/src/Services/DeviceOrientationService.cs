/*
 * Reports whether the display is rotated to portrait or landscape, and locks the activity passed
 * to Init to a requested orientation, remembering the previous request so it can be restored. Init
 * must run before SetOrientation or ResetOrientation, since both use that activity.
 */
using Android.Content.PM;
using Android.Content.Res;
using Android.Views;
using Microsoft.Maui.Controls;
using Android.App;
using Android.Runtime;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Services
{
    public class DeviceOrientationService : IDeviceOrientationService
    {
        /// <summary>
        /// Shared instance created when the type loads; Init still has to be called on it.
        /// </summary>
        public static IDeviceOrientationService Instance = new DeviceOrientationService();

        MauiAppCompatActivity _activity;
        ScreenOrientation _previousScreenOrientation;
        public DeviceOrientation GetOrientation()
        {
            IWindowManager window = Android.App.Application.Context.GetSystemService(Android.Content.Context.WindowService).JavaCast<IWindowManager>();

            // Rotation is measured from the display's natural orientation, so 0 and 180 count as
            // portrait and 90 or 270 as landscape.
            var isPortrait = (window.DefaultDisplay.Rotation == SurfaceOrientation.Rotation0
                   || window.DefaultDisplay.Rotation == SurfaceOrientation.Rotation180);

            if (!isPortrait)
            {
                return DeviceOrientation.Landscape;
            }
            return DeviceOrientation.Portrait;
        }



        public void Init(object activity)
        {
            this._activity = (MauiAppCompatActivity)activity;
        }

        public void SetOrientation(DeviceOrientation orientation)
        {
            // Saved on every call, so after two calls ResetOrientation restores the request set by
            // the first call, not the one in place before it.
            _previousScreenOrientation = _activity.RequestedOrientation;
            switch (orientation)
            {
                case DeviceOrientation.Landscape:
                    _activity.RequestedOrientation = ScreenOrientation.Landscape;
                    break;
                case DeviceOrientation.Portrait:
                default:
                    _activity.RequestedOrientation = ScreenOrientation.Portrait;
                    break;
            }
        }

        public void ResetOrientation()
        {
            _activity.RequestedOrientation = _previousScreenOrientation;
        }
    }
}
