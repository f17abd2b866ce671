namespace PeltaVex.Core.ViewModels.Form.SHOs;

// CarePlanningListPage (PeltaVex) imports this namespace but uses nothing from it; this class only makes it exist.
internal static class SHOsNamespace
{
}
