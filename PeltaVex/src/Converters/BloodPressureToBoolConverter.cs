using System.Globalization;

namespace PeltaVex.Converters;

/// <summary>
/// Shows a blood pressure when its systolic value is there (a number other than 0).
/// </summary>
public class BloodPressureToBoolConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        VitalValueColorConverter.TryParse(value, out var systolic) && systolic != 0;
}
