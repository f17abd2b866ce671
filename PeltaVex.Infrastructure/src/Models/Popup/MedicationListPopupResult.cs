namespace PeltaVex.Infrastructure.Models.Popup;

/// <summary>
/// Outcome of the medication list popup; the dialog service returns a fresh instance when the
/// popup closes without one.
/// </summary>
public class MedicationListPopupResult
{
}
