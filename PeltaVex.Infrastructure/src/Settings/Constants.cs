// The namespaces that the base services import. No member of them is used yet; each holds the
// one type that lets its name stand.
namespace PeltaVex.Infrastructure.Settings
{
    public static class Constants
    {
    }
}

namespace PeltaVex.Infrastructure.Environments
{
    internal static class EnvironmentNames
    {
    }
}

namespace PeltaVex.Infrastructure.Localization
{
    internal static class LocalizationNames
    {
    }
}
