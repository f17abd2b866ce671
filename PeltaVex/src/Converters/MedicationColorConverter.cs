using System.Globalization;

namespace PeltaVex.Converters;

/// <summary>
/// The colour of a time of day ("Morning", "Noon", "Afternoon", "Night"), given as the value or as
/// the parameter.
/// </summary>
public class MedicationColorConverter : BaseValueConverter
{
    public Color MorningColor { get; set; }

    public Color NoonColor { get; set; }

    public Color AfternoonColor { get; set; }

    public Color NightColor { get; set; }

    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        (parameter as string ?? value as string) switch
        {
            "Morning" => MorningColor,
            "Noon" => NoonColor,
            "Afternoon" => AfternoonColor,
            "Night" => NightColor,
            _ => null,
        };
}
