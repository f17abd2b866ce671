using System.Globalization;
using PeltaVex.Core.Localization;
using PeltaVex.Infrastructure.Enums;

namespace PeltaVex.Converters;

/// <summary>
/// The title of a documentation tile of the client overview: values are the tile's
/// CareDocumentationType and the view model's UseAltDokuLabels (the progress reports are then
/// called by their category title).
/// </summary>
public class ClientCareDocumentationTypeToTextConverter : BaseMultiValueConverter
{
    // Titles that AppResources does not hold yet.
    private const string MedicationTitle = "Medication";
    private const string BiographyTitle = "Biography";

    public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values == null || values.Length == 0 || values[0] is not CareDocumentationType type)
        {
            return string.Empty;
        }

        var useAltLabels = values.Length > 1 && values[1] is true;
        return type switch
        {
            CareDocumentationType.ProgressReport => useAltLabels ? AppResources.progress_addtitle : AppResources.clientdata_progress,
            CareDocumentationType.Medication => MedicationTitle,
            CareDocumentationType.CarePlanning => AppResources.careplanning_title,
            CareDocumentationType.VitalValues => AppResources.vitalvalues_title,
            CareDocumentationType.WoundDocumentation => AppResources.wounddocu_title,
            CareDocumentationType.FallProtocol => AppResources.fallprotocol_title,
            CareDocumentationType.PainProtocol => AppResources.painprotocol_title,
            CareDocumentationType.UrineTest => AppResources.urinetest_title,
            CareDocumentationType.ImportExport => AppResources.importexport_title,
            CareDocumentationType.Biography => BiographyTitle,
            _ => type.ToString(),
        };
    }
}
