/*
 * Navigation contract that moves by route string or by view model type, optionally passing one
 * typed parameter. It exposes a crash-reporting service, plus WillClose and DidClose events whose
 * args carry a navigation mode.
 */
using PeltaVex.Infrastructure.ViewModels;

namespace PeltaVex.Infrastructure.Interfaces
{
    public interface IBaseNavigationService
    {
        ITallevioCrashlyticsService CrashlyticsService { get; }
        event EventHandler<ITallevioNavigateEventArgs> WillClose;
        event EventHandler<ITallevioNavigateEventArgs> DidClose;

        Task GlobalNavigateToAsync(string route);
        Task NavigateToAsync(string route);
        Task NavigateToAsync<TViewModel>() where TViewModel : BaseViewModel;
        /// <summary>
        /// C# cannot infer only some type arguments, so callers must write both TViewModel and
        /// TParameter explicitly.
        /// </summary>
        Task NavigateToAsync<TViewModel, TParameter>(TParameter parameter) where TViewModel : BaseViewModel;
        Task RemoveLastFromBackStackAsync();
        Task RemoveTwoLastFromBackStackAsync();
    }
}
