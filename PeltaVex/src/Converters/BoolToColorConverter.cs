using System.Globalization;

namespace PeltaVex.Converters;

/// <summary>
/// The background of a selectable item (a weekday): Primary when selected, else White.
/// </summary>
public class BoolToColorConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is true ? AppColor("Primary", Colors.DeepSkyBlue) : AppColor("White", Colors.White);
}
