/*
 * Builds a locale string from the Android default Java locale. GetLocaleRfc1766 takes the language
 * from GetLanguageTag, which throws when no language is set, and adds the country code when there
 * is one.
 */
using Java.Util;

namespace Prinonor.MvvmCross.Plugins.Locale.Droid
{
	public class Locale : ILocale
    {
		public string GetLocaleRfc1766()
        {
            var localeIdentifier = Java.Util.Locale.Default;


            var currentLocaleIdentifier = GetLanguageTag();
            var currentCountryCode = localeIdentifier.Country;

            // For example, language "en" and country "US" give "en-US", while an empty country
            // leaves just "en".
            if (!string.IsNullOrWhiteSpace(currentCountryCode))
                currentLocaleIdentifier += "-" + currentCountryCode;

            return currentLocaleIdentifier;
        }

        public string GetLanguageTag()
        {
            var currentLocaleLanguage = Java.Util.Locale.Default.Language;
            if (!string.IsNullOrWhiteSpace(currentLocaleLanguage))
                return currentLocaleLanguage;

            throw new System.Exception("Could not determine language.");
        }
    }
}
