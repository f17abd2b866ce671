/*
 * Gives view models shared state and lifecycle hooks. The MVVM toolkit generates observable busy,
 * ready and initialization flags, and a lock-free busy flag is provided for use across threads.
 * Shell query parameters arrive through ApplyQueryAttributes and go to InitializeParamAsync.
 * OnAppearing runs InitializeAsync once per instance and then ViewAppearing on every appearance.
 * Derived view models override these virtual hooks to do their own work.
 */
using System.Diagnostics;
using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;

using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Infrastructure.ViewModels;

public partial class BaseViewModel : ObservableObject, ITallevioViewModel, IQueryAttributable
{
    /// <summary>
    /// Holds 0 or 1. Interlocked.Read only accepts 64-bit values, so the flag is a long, and
    /// Convert.ToInt64 maps true to 1.
    /// </summary>
    private long _threadSafeBusyFlag = 0;
    public bool TreadSafeIsBusy
    {
        get => Interlocked.Read(ref _threadSafeBusyFlag) == 1;
        set => Interlocked.Exchange(ref _threadSafeBusyFlag, Convert.ToInt64(value));
    }

    [ObservableProperty]
    private bool _trackBusyState = true;
    
    [ObservableProperty] 
    private bool _ready = false;
    [ObservableProperty]
    private bool _isBusy = false;
    [ObservableProperty]
    private bool _isGlobalBusy = false;
    [ObservableProperty]
    private object _currentParameter;
    
    [ObservableProperty]
    private bool _isInitialized = false;
    [ObservableProperty]
    private bool _isViewInitialized = false;

    public BaseViewModel()
    {
    }

    /// <summary>
    /// Only the first value is used, matching the single-entry dictionary built for navigation;
    /// clearing the dictionary keeps Shell from applying the same parameters again.
    /// </summary>
    public async void ApplyQueryAttributes(IDictionary<string, object> query){
        if (query.Any())
        {
            object rootParams = query.Values.First();
            await InitializeParamAsync(rootParams);
        }
        query.Clear();
    }

    public async Task OnAppearing()
    {
        try
        {
            // The backing field is set before awaiting, so a second OnAppearing during
            // initialization skips it; writing the field directly raises no IsInitialized change
            // notification.
            if (!_isInitialized)
            {
                _isInitialized = true;
                await InitializeAsync();
            }
        }
        catch (Exception e)
        {
            Debugger.Break();
            Console.WriteLine(e);
            throw;
        }
        // A failure in initialization is rethrown above, so ViewAppearing runs only after
        // InitializeAsync has succeeded or was already done.
        try
        {
            await ViewAppearing();
        }
        catch (Exception e)
        {
            Debugger.Break();
            Console.WriteLine(e);
            throw;
        }
    }

    public virtual Task ViewAppearing() => Task.CompletedTask;
    
    public virtual Task ViewDisappearing() => Task.CompletedTask;
    
    protected virtual Task InitializeAsync() => Task.CompletedTask;
    
    protected virtual Task InitializeParamAsync(object navigationData)
    {
        // By default the parameter is stored through the generated property, which raises a change
        // notification.
        CurrentParameter = navigationData;
        return Task.CompletedTask;
    }
}
