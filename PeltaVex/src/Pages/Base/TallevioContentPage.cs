using PeltaVex.Core.Services;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.ViewModels;

namespace PeltaVex.Pages.Base;

/// <summary>
/// Base of the app's pages: holds the page's view model as its binding context and hands the
/// page's appearing and disappearing on to it (BaseViewModel runs InitializeAsync once, then
/// ViewAppearing each time).
/// </summary>
public class TallevioContentPage : ContentPage, ITallevioPage<BaseViewModel>
{
    public static readonly BindableProperty IsAuthenticationRequiredProperty = BindableProperty.Create(
        nameof(IsAuthenticationRequired), typeof(bool), typeof(TallevioContentPage), false);

    private BaseViewModel _viewModel;

    /// <summary>
    /// Marks a page that shows data of a logged-in user.
    /// </summary>
    public bool IsAuthenticationRequired
    {
        get => (bool)GetValue(IsAuthenticationRequiredProperty);
        set => SetValue(IsAuthenticationRequiredProperty, value);
    }

    /// <summary>
    /// The page's view model; setting it makes it the binding context.
    /// </summary>
    public BaseViewModel ViewModel
    {
        get => _viewModel;
        set
        {
            _viewModel = value;
            BindingContext = value;
            OnViewModelChanged();
        }
    }

    protected virtual void OnViewModelChanged()
    {
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (ViewModel == null)
        {
            return;
        }

        try
        {
            await ViewModel.OnAppearing();
        }
        catch (Exception e)
        {
            TallevioCrashlyticsService.Instance.LogException($"{GetType().Name}.OnAppearing", e);
        }
    }

    protected override async void OnDisappearing()
    {
        base.OnDisappearing();
        if (ViewModel == null)
        {
            return;
        }

        try
        {
            await ViewModel.ViewDisappearing();
        }
        catch (Exception e)
        {
            TallevioCrashlyticsService.Instance.LogException($"{GetType().Name}.OnDisappearing", e);
        }
    }
}
