namespace PeltaVex.Core.ViewModels.CareDocumentation.DynamicDocuments;

// VitalValuesPage (007) imports this namespace but uses nothing from it; this class only makes it exist.
internal static class DynamicDocumentsNamespace
{
}
