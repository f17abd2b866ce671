using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Services;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.ViewModels;

namespace PeltaVex.Core.ViewModels.Base;

/// <summary>
/// Base of the view models that show dialogs and navigate: pages and popups alike. The page
/// lifecycle (parameter, InitializeAsync once, ViewAppearing each time) comes from the
/// infrastructure BaseViewModel.
/// </summary>
public partial class BaseNavigationViewModel : BaseViewModel
{
    protected ITallevioDialogService DialogService { get; }

    protected ITallevioNavigationService NavigationService { get; }

    /// <summary>
    /// The process-wide crash service, so it is there even for a view model built without the
    /// container.
    /// </summary>
    protected ITallevioCrashlyticsService CrashlyticsService { get; } = TallevioCrashlyticsService.Instance;

    public BaseNavigationViewModel(ITallevioDialogService dialogService, ITallevioNavigationService navigationService)
    {
        DialogService = dialogService;
        NavigationService = navigationService;
    }

    /// <summary>
    /// For view models that declare no constructor of their own: the services are taken from the
    /// app's container (ServiceHelper) when it is set, and stay null otherwise.
    /// </summary>
    protected BaseNavigationViewModel()
        : this(GetAppService<ITallevioDialogService>(), GetAppService<ITallevioNavigationService>())
    {
    }

    protected static T GetAppService<T>() where T : class =>
        ServiceHelper.Services?.GetService(typeof(T)) as T;
}
