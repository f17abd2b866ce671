using System.Globalization;

namespace PeltaVex.Converters;

/// <summary>
/// True when the value is set: not null, blank, zero, false or empty.
/// </summary>
public class ValueToBoolConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => HasValue(value);
}
