/*
 * Navigates through .NET MAUI Shell, using a view model's type name as the route and logging each
 * navigation to the crash-reporting service. The constructor subscribes to Shell.Current's
 * NavigatingFrom and NavigatedFrom events and re-raises them as WillClose and DidClose.
 * Shell.Current must therefore already exist when a derived service is created. Parameters travel
 * as a one-entry dictionary, and BaseViewModel.ApplyQueryAttributes reads them back by taking its
 * first value.
 */
using System.Diagnostics;
using PeltaVex.Infrastructure.EventArgs;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.ViewModels;

namespace PeltaVex.Infrastructure.Services;

public class BaseNavigationService : IBaseNavigationService
{
    public ITallevioCrashlyticsService CrashlyticsService { get; }

    public event EventHandler<ITallevioNavigateEventArgs>? WillClose;
    public event EventHandler<ITallevioNavigateEventArgs>? DidClose;

    protected BaseNavigationService(ITallevioCrashlyticsService tallevioCrashlyticsService)
    {
        CrashlyticsService = tallevioCrashlyticsService;
        SubscribeToShellEvents();
    }
    
    private void SubscribeToShellEvents()
    {
        Shell.Current.NavigatingFrom += Current_NavigatingFrom;
        Shell.Current.NavigatedFrom += Current_NavigatedFrom;
    }

    private void Current_NavigatedFrom(object sender, NavigatedFromEventArgs e)
    {
        // Reports the Closed mode through DidClose.
        DidClose?.Invoke(this, new TALLEVIONavigateEventArgs(Enums.TallevioNavigationMode.CLosed));
    }

    private void Current_NavigatingFrom(object sender, NavigatingFromEventArgs e)
    {
        WillClose?.Invoke(this, new TALLEVIONavigateEventArgs(Enums.TallevioNavigationMode.Closing));
    }

    /// <summary>
    /// The route is the class name, so a type named LoginViewModel navigates to "LoginViewModel",
    /// and a route must be registered under that name.
    /// </summary>
    public async Task NavigateToAsync<TViewModel>() where TViewModel : BaseViewModel
    {
        CrashlyticsService.LogMessage($"view_model_navigate to {typeof(TViewModel).Name}");
        var pageName = typeof(TViewModel).Name;
        await NavigateToAsync(pageName);
    }

    public async Task GlobalNavigateToAsync(string route)
    {
        CrashlyticsService.LogMessage($"global_navigate to {route}");

        // The // prefix makes the route absolute, replacing the navigation stack rather than
        // pushing onto it.
        await Shell.Current.GoToAsync($"//{route}");
    }

    public async Task NavigateToAsync(string route)
    {
        CrashlyticsService.LogMessage($"route_navigate to {route}");
        await Shell.Current.GoToAsync($"{route}");
    }

    public async Task NavigateToAsync<TViewModel, TParameter>(TParameter parameter) where TViewModel : BaseViewModel
    {
        CrashlyticsService.LogMessage($"navigate_with_parameter to {typeof(TViewModel).Name} with parameter {typeof(TParameter).Name}");
        try
        {
            var nav = CreateParameters(parameter);
            var pageName = typeof(TViewModel).Name;
            await Shell.Current.GoToAsync($"{pageName}", nav);
        }
        catch (Exception e)
        {
            // The exception is logged and rethrown, so callers still see the navigation failure.
            Debugger.Break();
            Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// The key is fixed; the receiving view model finds the value by position rather than by key.
    /// </summary>
    public static Dictionary<string, object> CreateParameters<TParameter>(TParameter param)
    {
        return new Dictionary<string, object>
        {
            { "TParameter", param }
        };
    }

    public async Task RemoveLastFromBackStackAsync()
    {
        // ".." pops one page off the stack; "../.." in the next method pops two.
        await Shell.Current.GoToAsync("..");
    }

    public async Task RemoveTwoLastFromBackStackAsync()
    {
        await Shell.Current.GoToAsync("../..");
    }
}
