namespace PeltaVex.Core.ViewModels.CareDocumentation.DynamicDocuments.Elements;

// VitalValuesPage (007) imports this namespace but uses nothing from it; this class only makes it exist.
internal static class ElementsNamespace
{
}
