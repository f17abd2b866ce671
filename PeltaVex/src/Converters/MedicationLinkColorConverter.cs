using System.Globalization;

namespace PeltaVex.Converters;

/// <summary>
/// The colour of a drug's name: LinkColorColor when it has a compendium URL (Ext4) to open, else
/// DefaultColor.
/// </summary>
public class MedicationLinkColorConverter : BaseValueConverter
{
    public Color DefaultColor { get; set; }

    public Color LinkColorColor { get; set; }

    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is string url && !string.IsNullOrWhiteSpace(url) ? LinkColorColor : DefaultColor;
}
