namespace PeltaVex.Core.Models.Parameters;

/// <summary>
/// Navigation payload of the medication screen: a new entry, or the entry MedicationId when
/// IsEditMode is set; CanEdit leaves the form read-only when false.
/// </summary>
public class MedicationParameter
{
    public int MedicationId { get; set; }
    public bool IsEditMode { get; set; }
    public bool CanEdit { get; set; }
}
