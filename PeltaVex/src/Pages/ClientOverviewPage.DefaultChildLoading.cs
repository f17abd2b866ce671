/*
 * Fills the client overview page from the default child held in shared state. The child's name and
 * picture are set at once. Then, on the main thread, service categories are fetched and cached in
 * StateManager if none are cached, counters are seeded from them and reloaded from state, and the
 * view model's OnPageLoaded runs, if it has one, while IsLoading is raised. Nothing loads when
 * there is no default child.
 */
using PeltaVex.Core.Models;
using PeltaVex.Infrastructure.Services.Api;
using PeltaVex.Infrastructure.State;
using PeltaVex.Pages.Base;
using System.Collections.ObjectModel;
using PeltaVex.Interfaces;

namespace PeltaVex.Pages;

public partial class ClientOverviewPage : TallevioContentPage
{
    public ClientOverviewPage()
    {
        InitializeComponent();
        // Runs after InitializeComponent because it writes to the page's named label and image.
        LoadClientOverview();
    }

    private void LoadClientOverview()
    {
        var defaultChild = StateManager.GetChild<UserChildInfo>();

        if (defaultChild != null)
        {
            ClientNameLabel.Text = $"{defaultChild.FirstName} {defaultChild.LastName}";
            // A null or empty ImageUrl falls back to the bundled placeholder; any other value must
            // parse as an absolute URI or the Uri constructor throws.
            ClientImage.Source = string.IsNullOrEmpty(defaultChild.ImageUrl)
                                 ? ImageSource.FromFile("person.png")
                                 : ImageSource.FromUri(new Uri(defaultChild.ImageUrl));

            ViewModel.ForDefaults = true;
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // An empty collection still counts as cached, so a fetch that returned nothing is
                // not repeated.
                if (StateManager.ServiceCategories == null)
                {
                    var service = new CategoryService();
                    var serviceCategories = await service.GetBySchoolAsync(defaultChild.SchoolId, defaultChild!.ProductInterest);
                    StateManager.ServiceCategories = serviceCategories?.ChildServicesCategories != null && serviceCategories?.ChildServicesCategories.Count > 0
                                       ? new ObservableCollection<ChildServicesCategory>(serviceCategories.ChildServicesCategories)
                                       : [];

                    var categories = StateManager.ServiceCategories;
                    if (categories != null && categories.Count > 0)
                    {
                        // Counters are initialized only when at least one category exists, but
                        // LoadCountersFromState runs every time.
                        CounterService.Initialize([.. categories]);
                    }
                }
                CounterService.LoadCountersFromState();

                ViewModel.IsLoading = true;
                var viewModel = ViewModel as dynamic;
                // Type.GetMethod by name finds only a public OnPageLoaded on the runtime type;
                // when it is absent, only IsLoading toggles.
                var onLoadedMethod = viewModel?.GetType().GetMethod("OnPageLoaded");
                if (onLoadedMethod != null)
                {
                    await ((dynamic)viewModel)!.OnPageLoaded();
                }
                ViewModel.IsLoading = false;
            });
        }
    }

    /// <summary>
    /// Awaits the side menu opening inside the click handler.
    /// </summary>
    private async void OnBurgerClicked(object sender, EventArgs e) =>
        await SideMenu.OpenAsync();
}
