using System.Globalization;
using PeltaVex.Infrastructure.Helpers;

namespace PeltaVex.Converters;

/// <summary>
/// The date of a colleague's last message: the time for today, else the day.
/// </summary>
public class MessengerDateValueConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value switch
    {
        DateTime date when date.Date == DateTime.Today => date.ToString("HH:mm", culture),
        DateTime date => date.ToString(DateHelper.DATE_PATTERN, culture),
        _ => string.Empty,
    };
}
