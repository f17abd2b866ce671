using System.Collections;
using System.Reflection;

namespace PeltaVex.Infrastructure.Extensions;

/// <summary>
/// Converts every DateTime and DateTime? property of an object in place, and those of the objects
/// and lists of objects it holds (a progress entry's images, for example).
/// </summary>
public static class DateTimeConversionExtensions
{
    public static void DeepConvertToUtc<T>(this T obj, TimeZoneInfo from) =>
        Convert(obj, value => value.Kind == DateTimeKind.Utc
            ? value
            : TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(value, DateTimeKind.Unspecified), from),
            new HashSet<object>(ReferenceEqualityComparer.Instance));

    public static void DeepConvertFromUtc<T>(this T obj, TimeZoneInfo to) =>
        Convert(obj, value => value.Kind == DateTimeKind.Local
            ? value
            : DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(value, DateTimeKind.Utc), to),
                to == TimeZoneInfo.Local ? DateTimeKind.Local : DateTimeKind.Unspecified),
            new HashSet<object>(ReferenceEqualityComparer.Instance));

    private static void Convert(object obj, Func<DateTime, DateTime> convert, HashSet<object> visited)
    {
        if (obj == null || obj is string || obj.GetType().IsValueType || !visited.Add(obj))
            return;

        if (obj is IEnumerable list)
        {
            foreach (var item in list)
                Convert(item, convert, visited);
            return;
        }

        foreach (var property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            if (!property.CanRead || property.GetIndexParameters().Length > 0)
                continue;

            var type = property.PropertyType;
            if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                // The first and last values a DateTime can hold are "no date" and stay as they are.
                if (!property.CanWrite || property.GetValue(obj) is not DateTime value ||
                    value == DateTime.MinValue || value == DateTime.MaxValue)
                    continue;
                property.SetValue(obj, convert(value));
            }
            else if (!type.IsValueType && type != typeof(string) && type != typeof(byte[]))
            {
                Convert(property.GetValue(obj), convert, visited);
            }
        }
    }
}
