namespace PeltaVex.Core.Models.RestApi;

// ServiceDataProviderService imports this namespace but uses nothing from it; this class only makes it exist.
internal static class RestApiNamespace
{
}
