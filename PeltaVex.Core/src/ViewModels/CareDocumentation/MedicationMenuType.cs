/*
 * The medication menu actions are edit, copy-then-stop and stop.
 */
namespace PeltaVex.Core.ViewModels.CareDocumentation;

public enum MedicationMenuType
{
    Edit,
    CopyAndStop,
    Stop
}
