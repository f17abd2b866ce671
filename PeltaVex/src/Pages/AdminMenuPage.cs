using PeltaVex.Core.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;

using PeltaVex.Pages.Base;

namespace PeltaVex.Pages;


/// <summary>
/// Admin screen built as a table: one section showing the installed version and build, and a "Main"
/// section whose cells run the view model's export and server-url commands and open the admin API
/// and admin UI pages.
/// </summary>
public class AdminMenuPage : BaseTablePage
{
    public AdminMenuPage(AdminMenuViewModel menuViewModel)
    {
        Title = "Admin page";

        ViewModel = menuViewModel;
    }

    /// <summary>
    /// The table is rebuilt here rather than in the constructor because the cell commands come from
    /// ViewModel, which must already be set.
    /// </summary>
    protected override Task OnViewModelSet()
    {
        Table.Root = new TableRoot
        {
            new TableSection
            {
                new TextCell
                {
                    Text = $"Version: {VersionTracking.CurrentVersion}",
                    Detail = $"Build {VersionTracking.CurrentBuild}",
                }
            },
            new TableSection("Main")
            {
                new TextCell
                {
                    Text = "Export database",
                    Command = ((AdminMenuViewModel)ViewModel).ExportDatabaseCommand,
                },
                new TextCell
                {
                    Text = "View/Edit server url",
                    Command = ((AdminMenuViewModel)ViewModel).UpdateServerUrlCommand,
                },
                new TextCell
                {
                    Text = "Admin API",
                    Command = ((AdminMenuViewModel)ViewModel).ShowAdminApiPageCommand,
                },
                new TextCell
                {
                    Text = "Admin UI",
                    Command = ((AdminMenuViewModel)ViewModel).ShowAdminUIPageCommand,
                },
            }
        };

        return Task.CompletedTask;
    }
}
