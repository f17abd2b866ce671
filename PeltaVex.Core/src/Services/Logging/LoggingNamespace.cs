namespace PeltaVex.Core.Services.Logging;

// NetworkDataService imports this namespace but uses nothing from it; this class only makes it exist.
internal static class LoggingNamespace
{
}
