using System.Globalization;
using PeltaVex.Infrastructure.Enums;

namespace PeltaVex.Converters;

/// <summary>
/// Shows the arrow of a documentation tile that opens a page: every documentation type does.
/// </summary>
public class ClientCareDocumentationTypeToArrowVisibilityConverter : BaseValueConverter
{
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is CareDocumentationType;
}
