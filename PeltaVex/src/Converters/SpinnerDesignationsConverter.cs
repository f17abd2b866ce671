using System.Globalization;
using PeltaVex.Core.Models.DataBase;

namespace PeltaVex.Converters;

/// <summary>
/// A pick list as its designations, for pickers whose choice is kept as the designation text
/// (the wound form's Selected…Designation properties).
/// </summary>
public class SpinnerDesignationsConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        (value as IEnumerable<SpinnerModel>)?.Select(s => s.Designation).ToList();
}
