/*
 * Attempts a Newtonsoft JSON deserialization and reports any exception as a failed parse.
 */
using Newtonsoft.Json;

namespace PeltaVex.Core.Extensions
{
    public static class StringExtensions
    {
        public static bool TryParseJson<T>(this string obj, out T result)
        {
            try
            {
                // JSON properties that have no matching member on T make the parse fail rather
                // than being ignored.
                var settings = new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Error };
                result = JsonConvert.DeserializeObject<T>(obj, settings);
                return true;
            }
            catch (Exception)
            {
                result = default(T);
                return false;
            }
        }
    }
}
