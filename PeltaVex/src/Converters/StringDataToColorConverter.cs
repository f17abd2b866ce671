using System.Globalization;

namespace PeltaVex.Converters;

/// <summary>
/// A colour given as text ("#RRGGBB", "#AARRGGBB" or a colour name), e.g. a catchphrase's colour;
/// null when there is none, so the binding's TargetNullValue applies.
/// </summary>
public class StringDataToColorConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is string text && !string.IsNullOrWhiteSpace(text) && Color.TryParse(text.Trim(), out var color) ? color : null;
}
