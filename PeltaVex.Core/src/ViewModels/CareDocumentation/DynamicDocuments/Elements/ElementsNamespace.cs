namespace PeltaVex.Core.ViewModels.CareDocumentation.DynamicDocuments.Elements;

// VitalValuesPage (PeltaVex) imports this namespace but uses nothing from it; this class only makes it exist.
internal static class ElementsNamespace
{
}
