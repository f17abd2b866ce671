namespace PeltaVex.Infrastructure.Models;

/// <summary>
/// One choice of the service category switch; Caption is the text shown.
/// </summary>
public class ServiceCategoryFilter
{
    public string Caption { get; set; }
}
