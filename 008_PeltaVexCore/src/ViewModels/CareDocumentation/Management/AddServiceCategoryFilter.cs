namespace PeltaVex.Core.ViewModels.CareDocumentation.Management;

public class AddServiceCategoryFilter
{
    /// <summary>
    /// Only Caption is set here; Key stays 0 until assigned.
    /// </summary>
    public AddServiceCategoryFilter(string caption)
    {
        Caption = caption;
    }

    public string Caption { get; set; }

    public int Key { get; set; }
}
