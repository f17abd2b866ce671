using PeltaVex.Infrastructure.Enums;

namespace PeltaVex.Infrastructure.Models.Parameters;

/// <summary>
/// Navigation payload of the urine test screen; UrineTestId is read in Details mode only.
/// </summary>
public class UrineTestParameter
{
    public int UrineTestId { get; set; }
    public CareDocumentsViewMode Mode { get; set; }
}
