using PeltaVex.Core.ViewModels.CareDocumentation.Management;

namespace PeltaVex.Core.ViewModels.CareDocumentation.Management.ProgressPages;

/// <summary>
/// The view model of a progress report. Placeholder until its screen is joined: the route and the page are
/// there, the screen's own members are not yet.
/// </summary>
public partial class ProgressViewModel : BaseProgressViewModel
{
}
