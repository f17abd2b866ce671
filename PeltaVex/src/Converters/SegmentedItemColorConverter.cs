using System.Globalization;

namespace PeltaVex.Converters;

/// <summary>
/// The background of a segment: values are IsSelected, SelectedColor and UnselectedColor.
/// </summary>
public class SegmentedItemColorConverter : BaseMultiValueConverter
{
    public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values == null || values.Length < 3)
        {
            return Colors.Transparent;
        }

        return values[0] is true ? values[1] as Color ?? Colors.Transparent : values[2] as Color ?? Colors.Transparent;
    }
}
