using PeltaVex.Infrastructure.Enums;

namespace PeltaVex.Infrastructure.Models.Parameters;

/// <summary>
/// Navigation payload of the fluid balance screen; ImportExportId is read in Details mode only.
/// </summary>
public class ImportExportParameter
{
    public int ImportExportId { get; set; }
    public CareDocumentsViewMode Mode { get; set; }
}
