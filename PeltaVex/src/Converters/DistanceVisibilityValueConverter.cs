using System.Globalization;

namespace PeltaVex.Converters;

/// <summary>
/// Shows the distance field of a service that has a distance: a number not below zero (a negative
/// distance marks a service without one).
/// </summary>
public class DistanceVisibilityValueConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value switch
    {
        double distance => !double.IsNaN(distance) && distance >= 0,
        null => false,
        _ => double.TryParse(System.Convert.ToString(value, culture), NumberStyles.Float, culture, out var parsed) && parsed >= 0,
    };
}
