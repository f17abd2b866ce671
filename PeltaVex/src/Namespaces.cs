// Namespaces that the app's pages import but use nothing from; these classes only make them exist.
namespace PeltaVex.Pages.AdminMenu
{
    internal static class AdminMenuNamespace
    {
    }
}

namespace PeltaVex.Pages.ListPresetting
{
    internal static class ListPresettingNamespace
    {
    }
}

namespace PeltaVex.Modals
{
    internal static class ModalsNamespace
    {
    }
}

namespace PeltaVex.Models.Patients.CareDocumenation
{
    internal static class CareDocumenationNamespace
    {
    }
}
