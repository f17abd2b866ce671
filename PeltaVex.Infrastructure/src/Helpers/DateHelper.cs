/*
 * Parses date and time strings with fixed patterns under the invariant culture, and builds local
 * dates. The four public parse methods only choose a pattern and share one private parser. The two
 * new-API patterns are identical, so ConvertNewStringDate and ConvertNewTime behave the same.
 */
using System;
using System.Globalization;

namespace PeltaVex.Infrastructure.Helpers
{
    public static class DateHelper
    {
        public const string DATE_PATTERN = "dd.MM.yyyy";
        public const string DATE_PATTERN_NEW_API = "yyyy-MM-dd'T'HH:mm:sszzz";
        public const string TIME_PATTERN = "dd.MM.yyyy HH:mm";
        public const string TIME_PATTERN_NEW_API = "yyyy-MM-dd'T'HH:mm:sszzz";

        public static DateTime ConvertStringDate(string dateString)
        {
            return ConvertDateTime(dateString, DATE_PATTERN);
        }

        public static DateTime ConvertNewStringDate(string dateString)
        {
            return ConvertDateTime(dateString, DATE_PATTERN_NEW_API);
        }

        public static DateTime ConvertTime(string timeString)
        {
            return ConvertDateTime(timeString, TIME_PATTERN);
        }

        public static DateTime ConvertNewTime(string timeString)
        {
            return ConvertDateTime(timeString, TIME_PATTERN_NEW_API);
        }

        private static DateTime ConvertDateTime(string dateTimeString, string pattern)
        {
            // The TryParseExact result is not checked, so null, empty or mismatched input returns
            // DateTime.MinValue. AdjustToUniversal converts offsets: an input at 10:00 with offset
            // +02:00 comes back as 08:00 UTC.
            DateTime.TryParseExact(dateTimeString, pattern, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal ,out DateTime parsedOut);
            return parsedOut;
        }

        public static DateTime GetDateTime(int year, int month, int day)
        {
            // SpecifyKind only tags the midnight value as Local and shifts no time.
            return DateTime.SpecifyKind(new DateTime(year, month, day), DateTimeKind.Local);
        }
    }
}
