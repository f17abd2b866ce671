using System.Globalization;

namespace PeltaVex.Converters;

/// <summary>
/// True when the value is worth showing (not null, blank, zero, false or empty) and its text is not
/// <see cref="ExcludeValue"/>; binds IsVisible.
/// </summary>
public class VisibilityValueConverter : BaseValueConverter
{
    public string ExcludeValue { get; set; }

    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        HasValue(value) && (ExcludeValue == null || System.Convert.ToString(value, culture) != ExcludeValue);
}
