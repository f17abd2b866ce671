using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Core.ViewModels.Popups;

/// <summary>
/// The start and end time of an operation (OperationsTimespanPopup): two time pickers, "now" for
/// each, the duration between them.
/// </summary>
public partial class OperationsTimespanPopupViewModel : BaseNavigationViewModel
{
    [ObservableProperty]
    private TimeSpan _selectedStartTime;

    [ObservableProperty]
    private TimeSpan _selectedEndTime;

    [ObservableProperty]
    private string _duration = string.Empty;

    public OperationsTimespanPopupViewModel(ITallevioDialogService dialogService, ITallevioNavigationService navigationService)
        : base(dialogService, navigationService)
    {
        TrackBusyState = false;
    }

    public void Init(OperationsTimespanPopupOptions options)
    {
        SelectedStartTime = options.StartTime;
        SelectedEndTime = options.EndTime;
        UpdateDuration();
    }

    partial void OnSelectedStartTimeChanged(TimeSpan value) => UpdateDuration();

    partial void OnSelectedEndTimeChanged(TimeSpan value) => UpdateDuration();

    [RelayCommand]
    private void StartTimeToNow() => SelectedStartTime = Now();

    [RelayCommand]
    private void EndTimeToNow() => SelectedEndTime = Now();

    [RelayCommand]
    private Task Cancel() => DialogService.ClosePopup(new OperationsTimespanPopupResult
    {
        IsSuccess = false,
        StartTime = SelectedStartTime,
        EndTime = SelectedEndTime,
    });

    [RelayCommand]
    private Task Done() => DialogService.ClosePopup(new OperationsTimespanPopupResult
    {
        IsSuccess = true,
        StartTime = SelectedStartTime,
        EndTime = SelectedEndTime,
    });

    /// <summary>
    /// An end before the start runs over midnight, e.g. 22:00 to 06:00 gives "8:00".
    /// </summary>
    private void UpdateDuration()
    {
        var diff = SelectedEndTime - SelectedStartTime;
        if (diff < TimeSpan.Zero)
        {
            diff += TimeSpan.FromDays(1);
        }

        Duration = $"{diff.Days * 24 + diff.Hours}:{diff.Minutes:00}";
    }

    /// <summary>
    /// The time of day to the minute, as the pickers show it.
    /// </summary>
    private static TimeSpan Now() => new(DateTime.Now.Hour, DateTime.Now.Minute, 0);
}
