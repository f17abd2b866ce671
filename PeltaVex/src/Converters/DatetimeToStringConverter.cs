using System.Globalization;
using PeltaVex.Infrastructure.Helpers;

namespace PeltaVex.Converters;

/// <summary>
/// A date and time as "dd.MM.yyyy HH:mm", or in the format given as the parameter; no date gives
/// an empty text.
/// </summary>
public class DatetimeToStringConverter : BaseValueConverter
{
    private const string DefaultFormat = DateHelper.TIME_PATTERN;

    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value switch
    {
        DateTime date => date.ToString(parameter as string ?? DefaultFormat, culture),
        DateTimeOffset date => date.ToString(parameter as string ?? DefaultFormat, culture),
        _ => string.Empty,
    };
}
