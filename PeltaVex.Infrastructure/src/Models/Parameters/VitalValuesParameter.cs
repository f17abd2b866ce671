using PeltaVex.Infrastructure.Enums;

namespace PeltaVex.Infrastructure.Models.Parameters;

/// <summary>
/// Navigation payload of the vital values screen; VirtalValuesId is only needed outside Add mode.
/// </summary>
public class VitalValuesParameter
{
    public int PatientId { get; set; }
    public int VirtalValuesId { get; set; }
    public CareDocumentsViewMode Mode { get; set; }
}
