namespace PeltaVex.Core.Models.Lookups;

// ClientOverviewPage (PeltaVex) imports this namespace but uses nothing from it; this class only makes it exist.
internal static class LookupsNamespace
{
}
