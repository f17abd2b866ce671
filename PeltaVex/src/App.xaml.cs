/*
 * Sends every unhandled exception and each window lifecycle change to the crash logging service,
 * and builds the app's single window around the AppShell resolved from the service container. The
 * constructor subscribes to the global exception event once. CreateWindow builds the window and
 * its lifecycle logging on the first call, then returns that same window on later calls.
 */
using Microsoft.Extensions.DependencyInjection;
using Mopups.Services;
using PeltaVex.Core.Helpers;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Resources;
using PeltaVex.Core.Services;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Models;
using PeltaVex.Infrastructure.Services;
using PeltaVex.Pages;

namespace PeltaVex;

public partial class App : Application
{
    /// <summary>
    /// Cached on the first CreateWindow call, so the shell is resolved and the lifecycle handlers
    /// are attached only once.
    /// </summary>
    private Window? _originalWindow;

    public App()
    {
        InitializeComponent();

        GlobalExceptionHandler.UnhandledException += (sender, args) =>
        {
            // Only Exception objects are logged; any other thrown object passes through without a
            // log entry.
            if (args.ExceptionObject is Exception exception)
            {
                TallevioCrashlyticsService.Instance.LogException("UnhandledException", exception);
            }
        };
    }

    protected override Window CreateWindow(IActivationState? activationState)
    {
        if (_originalWindow != null)
        {
            return _originalWindow;
        }

        // GetRequiredService throws if AppShell is not registered in the container.
        var destination = ServiceHelper.Services.GetRequiredService<AppShell>();
        _originalWindow = new Window(destination);
        
        MapLifecycleEvents(_originalWindow);

        return _originalWindow;
    }

    /// <summary>
    /// Each handler logs a fixed event name and passes on no sender or event data.
    /// </summary>
    private void MapLifecycleEvents(Window window)
    {
        window.Created += (s, e) => TallevioCrashlyticsService.Instance.LogMessage(BaseAnalyticsEvents.LifecycleEvents.LIFECYCLE_EVENTS_CREATED);
        window.Activated += (s, e) => TallevioCrashlyticsService.Instance.LogMessage(BaseAnalyticsEvents.LifecycleEvents.LIFECYCLE_EVENTS_ACTIVATED);
        window.Deactivated += (s, e) => TallevioCrashlyticsService.Instance.LogMessage(BaseAnalyticsEvents.LifecycleEvents.LIFECYCLE_EVENTS_DEACTIVATED);
        window.Stopped += (s, e) => TallevioCrashlyticsService.Instance.LogMessage(BaseAnalyticsEvents.LifecycleEvents.LIFECYCLE_EVENTS_STOPPED);
        window.Resumed += (s, e) => TallevioCrashlyticsService.Instance.LogMessage(BaseAnalyticsEvents.LifecycleEvents.LIFECYCLE_EVENTS_RESUMED);
        window.Destroying += (s, e) => TallevioCrashlyticsService.Instance.LogMessage(BaseAnalyticsEvents.LifecycleEvents.LIFECYCLE_EVENTS_DESTROYING);
    }
}
