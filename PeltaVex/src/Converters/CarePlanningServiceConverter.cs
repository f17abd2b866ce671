using System.Globalization;

namespace PeltaVex.Converters;

/// <summary>
/// The services of a care planning, stored as one text separated by ';', one per line.
/// </summary>
public class CarePlanningServiceConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not string text)
        {
            return string.Empty;
        }

        return string.Join(Environment.NewLine, text
            .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
    }
}
