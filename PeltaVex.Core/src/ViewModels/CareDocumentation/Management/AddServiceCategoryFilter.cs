using PeltaVex.Infrastructure.Models;

namespace PeltaVex.Core.ViewModels.CareDocumentation.Management;

/// <summary>
/// A category of the service lists' switch; the pages' template reads its Caption as a ServiceCategoryFilter.
/// </summary>
public class AddServiceCategoryFilter : ServiceCategoryFilter
{
    /// <summary>
    /// Only Caption is set here; Key stays 0 until assigned.
    /// </summary>
    public AddServiceCategoryFilter(string caption)
    {
        Caption = caption;
    }

    public int Key { get; set; }
}
