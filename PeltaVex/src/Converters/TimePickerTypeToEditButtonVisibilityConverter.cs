using System.Globalization;
using PeltaVex.Infrastructure.Enums;

namespace PeltaVex.Converters;

/// <summary>
/// Shows the edit button of a timespan dialog in its Edit type only.
/// </summary>
public class TimePickerTypeToEditButtonVisibilityConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is TimespanDialogType.Edit;
}
