namespace PeltaVex.Core.ViewModels.Form.SHOs;

// CarePlanningListPage (007) imports this namespace but uses nothing from it; this class only makes it exist.
internal static class SHOsNamespace
{
}
