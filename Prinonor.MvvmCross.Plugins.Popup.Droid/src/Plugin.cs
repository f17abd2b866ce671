/*
 * Registers IPopupCreator as a lazily built singleton when MvvmCross loads the plugin, building
 * PopupCreator with a logger resolved from the container.
 */
using MvvmCross;
using MvvmCross.Plugin;
using Microsoft.Extensions.Logging;

namespace Prinonor.MvvmCross.Plugins.Popup.Droid
{
    public class Plugin : IMvxPlugin
    {
        public void Load()
        {
            Mvx.IoCProvider.RegisterSingleton<IPopupCreator>(() =>
            {
                var logger = Mvx.IoCProvider.Resolve<ILogger<PopupCreator>>();
                return new PopupCreator(logger);
            });
        }
    }
}
