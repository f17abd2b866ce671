namespace PeltaVex.Core.Models.Parameters.Navigation;

/// <summary>
/// Payload of the medication list popup (the dialog service's ShowMedicationListDialog).
/// </summary>
public class MedicationListParameter
{
}
