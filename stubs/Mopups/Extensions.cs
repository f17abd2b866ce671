// Stand-in for the Mopups package's set-up and helpers (the package is not served here): the app's
// MauiProgram calls builder.ConfigureMopups(), and ModalProgressPage names the namespace
// Mopups.Extensions. The popup pages are plain MAUI pages, so nothing needs registering.
using Mopups.Interfaces;
using Mopups.Pages;
using Mopups.Services;

namespace Mopups.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder)
        {
            builder.Services.AddSingleton<IPopupNavigation>(MopupService.Instance);
            return builder;
        }
    }
}

namespace Mopups.Extensions
{
    public static class NavigationExtensions
    {
        /// <summary>
        /// Shows the popup page above the current page (MopupService.Instance.PushAsync).
        /// </summary>
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true) =>
            MopupService.Instance.PushAsync(page, animate);

        /// <summary>
        /// Closes the popup page on top (MopupService.Instance.PopAsync).
        /// </summary>
        public static Task PopPopupAsync(this INavigation navigation, bool animate = true) =>
            MopupService.Instance.PopAsync(animate);
    }
}
