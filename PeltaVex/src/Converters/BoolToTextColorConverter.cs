using System.Globalization;

namespace PeltaVex.Converters;

/// <summary>
/// The text colour of a selectable item (a weekday): White when selected, else FontDark.
/// </summary>
public class BoolToTextColorConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is true ? AppColor("White", Colors.White) : AppColor("FontDark", Colors.Black);
}
