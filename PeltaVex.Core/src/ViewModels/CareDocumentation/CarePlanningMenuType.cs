/*
 * The two care planning menu actions are copy-then-stop and stop-only.
 */
namespace PeltaVex.Core.ViewModels.CareDocumentation;

public enum CarePlanningMenuType
{
    CopyAndStop,
    Stop
}
