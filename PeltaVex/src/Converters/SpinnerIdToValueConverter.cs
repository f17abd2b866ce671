using System.Globalization;

namespace PeltaVex.Converters;

/// <summary>
/// A pick-list id for display: empty for 0 (nothing picked), else the id.
/// </summary>
public class SpinnerIdToValueConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is null or 0 ? string.Empty : System.Convert.ToString(value, culture);
}
