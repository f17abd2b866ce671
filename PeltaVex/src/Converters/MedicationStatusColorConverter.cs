using System.Globalization;
using PeltaVex.Core.Models.DataBase;

namespace PeltaVex.Converters;

/// <summary>
/// The status colour of a medication: NotInvolvedColor when it is not running today (not begun or
/// stopped), ReserveColor when it has no dose at a time of day (given when needed), NotDailyColor
/// when it is not given every weekday, else DefaultColor.
/// </summary>
public class MedicationStatusColorConverter : BaseValueConverter
{
    public Color NotInvolvedColor { get; set; }

    public Color ReserveColor { get; set; }

    public Color NotDailyColor { get; set; }

    public Color DefaultColor { get; set; }

    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not Medication medication)
        {
            return DefaultColor;
        }

        if (medication.IsInFuture || medication.StopDate?.Date < DateTime.Today)
        {
            return NotInvolvedColor;
        }

        if (IsReserve(medication))
        {
            return ReserveColor;
        }

        var everyDay = medication.Monday && medication.Tuesday && medication.Wednesday && medication.Thursday
                       && medication.Friday && medication.Saturday && medication.Sunday;
        return everyDay ? DefaultColor : NotDailyColor;
    }

    /// <summary>
    /// A medication without a dose at any time of day is given when needed.
    /// </summary>
    public static bool IsReserve(Medication medication) =>
        string.IsNullOrWhiteSpace(medication.Morning) && string.IsNullOrWhiteSpace(medication.Noon)
        && string.IsNullOrWhiteSpace(medication.Afternoon) && string.IsNullOrWhiteSpace(medication.Night);
}
