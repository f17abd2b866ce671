/*
 * Registers Locale as the ILocale implementation in the MvvmCross IoC container when the plugin
 * loads.
 */
using MvvmCross;
using MvvmCross.Plugin;

namespace Prinonor.MvvmCross.Plugins.Locale.Droid
{
	[MvxPlugin]
    public class Plugin : IMvxPlugin
    {
	    public void Load()
	    {
		    Mvx.IoCProvider.RegisterType<ILocale, Locale>();
	    }
    }
}
