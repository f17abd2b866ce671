/*
 * Gives derived services two observable loggers: one passed in through the constructor, and one
 * read from a shared static instance.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Infrastructure.Services;

public partial class BaseService(
    ITallevioCrashlyticsService tallevioCrashlyticsService) :
    ObservableObject
{
    [ObservableProperty]
    private ITallevioCrashlyticsService _log = tallevioCrashlyticsService;
    
    /// <summary>
    /// This logger is not injected; every instance reads the same static Instance.
    /// </summary>
    [ObservableProperty]
    private ITallevioLoggingService _simpleLog = TallevioLoggingService.Instance;

}
