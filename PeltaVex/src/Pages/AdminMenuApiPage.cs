using PeltaVex.Core.ViewModels;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages;

/// <summary>
/// Admin screen for the server calls: one cell per call of the view model.
/// </summary>
public class AdminMenuApiPage : BaseTablePage
{
    public AdminMenuApiPage(AdminApiViewModel adminApiViewModel)
    {
        Title = "Admin API";

        ViewModel = adminApiViewModel;
    }

    protected override Task OnViewModelSet()
    {
        var viewModel = (AdminApiViewModel)ViewModel;
        Table.Root = new TableRoot
        {
            new TableSection("Info server")
            {
                new TextCell { Text = "Get backend", Command = viewModel.GetBackendCommand },
            }
        };

        return Task.CompletedTask;
    }
}
