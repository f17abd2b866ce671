using PeltaVex.Core.ViewModels;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Services;

/// <summary>
/// The app's navigation: Shell routes named after the view models (BaseNavigationService), and the
/// two roots of the shell, the login page and the main page. Built after the shell exists.
/// </summary>
public class TallevioNavigationService : BaseNavigationService, ITallevioNavigationService
{
    public TallevioNavigationService(ITallevioCrashlyticsService tallevioCrashlyticsService) : base(tallevioCrashlyticsService)
    {
    }

    /// <summary>
    /// Makes the main page the root; the back stack, the login page's included, is dropped.
    /// </summary>
    public Task ShowMainPage() => GlobalNavigateToAsync(nameof(MainViewModel));

    /// <summary>
    /// Makes the login page the root again, e.g. after a logout or a refused login.
    /// </summary>
    public Task ShowLoginPage() => GlobalNavigateToAsync(nameof(LoginViewModel));
}
