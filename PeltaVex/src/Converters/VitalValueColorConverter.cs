using System.Globalization;

namespace PeltaVex.Converters;

/// <summary>
/// Base of the vital value colours: AlertColor for a measured value outside its normal range,
/// else DefaultColor; a value that is not a number is not judged.
/// </summary>
public abstract class VitalValueColorConverter : BaseValueConverter
{
    public Color AlertColor { get; set; }

    public Color DefaultColor { get; set; }

    protected abstract bool IsNormal(double value);

    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        TryParse(value, out var number) && !IsNormal(number) ? AlertColor : DefaultColor;

    /// <summary>
    /// Values are entered as text, with '.' or ','.
    /// </summary>
    internal static bool TryParse(object value, out double number)
    {
        number = 0;
        var text = System.Convert.ToString(value, CultureInfo.InvariantCulture)?.Replace(',', '.');
        return !string.IsNullOrWhiteSpace(text) && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
    }
}

/// <summary>
/// Pulse: 50 to 100 per minute.
/// </summary>
public class PulseColorConverter : VitalValueColorConverter
{
    protected override bool IsNormal(double value) => value is >= 50 and <= 100;
}

/// <summary>
/// Temperature: 36.0 to 37.9 °C.
/// </summary>
public class TemperatureColorConverter : VitalValueColorConverter
{
    protected override bool IsNormal(double value) => value is >= 36 and < 38;
}

/// <summary>
/// Blood sugar: 4 to 10 mmol/l.
/// </summary>
public class BloodsugarColorConverter : VitalValueColorConverter
{
    protected override bool IsNormal(double value) => value is >= 4 and <= 10;
}

/// <summary>
/// Blood pressure, values systolic and diastolic: AlertColor when either is outside 90–139 /
/// 60–89 mmHg.
/// </summary>
public class BloodPressureColorConverter : BaseMultiValueConverter
{
    public Color AlertColor { get; set; }

    public Color DefaultColor { get; set; }

    public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values == null || values.Length < 2)
        {
            return DefaultColor;
        }

        var systolicOut = VitalValueColorConverter.TryParse(values[0], out var systolic) && systolic is < 90 or >= 140;
        var diastolicOut = VitalValueColorConverter.TryParse(values[1], out var diastolic) && diastolic is < 60 or >= 90;
        return systolicOut || diastolicOut ? AlertColor : DefaultColor;
    }
}
