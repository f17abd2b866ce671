/*
 * Fills a settings-style table with one tapping cell per screen. Each cell runs a navigation
 * command of the view model. The table is built in OnViewModelSet, which the base page calls
 * whenever ViewModel is assigned.
 */
using PeltaVex.Core.ViewModels;
using PeltaVex.Pages.Base;

namespace PeltaVex.Pages;

/// <summary>
/// Admin screen that opens the app's screens directly: one cell per screen of the view model.
/// </summary>
public class AdminMenuUIPage : BaseTablePage
{
    public AdminMenuUIPage(AdminUIViewModel adminUIViewModel)
    {
        Title = "Admin UI";

        // This assignment sets the binding context and builds the table through OnViewModelSet. A
        // null view model would fail there when the commands are read.
        ViewModel = adminUIViewModel;
    }

    protected override Task OnViewModelSet()
    {
        var viewModel = (AdminUIViewModel)ViewModel;
        Table.Root = new TableRoot
        {
            new TableSection("Screens")
            {
                new TextCell { Text = "Main page", Command = viewModel.ShowMainPageCommand },
                new TextCell { Text = "Clients list", Command = viewModel.ShowClientsListPageCommand },
                new TextCell { Text = "Biography", Command = viewModel.ShowBiographyPageCommand },
                new TextCell { Text = "Add vital values", Command = viewModel.ShowAddVitalValuesPageCommand },
                new TextCell { Text = "Vital values details", Command = viewModel.ShowDetailsVitalValuesPageCommand },
                new TextCell { Text = "Wound documentation", Command = viewModel.ShowWoundDocumentationPageCommand },
            }
        };

        return Task.CompletedTask;
    }
}
