/*
 * A popup view model that lets the user pick the start date, start time, end date and end time of
 * a planned service, keeps them consistent and not in the future, shows the duration, and closes
 * the popup with a ServiceTimespanPopupResult. Init seeds the fields from the options and reads
 * material unit flags as either a backdating window in hours or a minimum date in days. While the
 * view is shown, edits to the start date, start time or end time run UpdateResult, which clamps
 * the selection through ValidateDate, copies it into _result and recomputes the duration. Done
 * checks _result against now and the hour window, then builds the comment and closes; Cancel
 * closes with IsSuccess false. Init must run first, since the handler and Done read _options and
 * _result.
 */
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Base;
using PeltaVex.Infrastructure.Models.Popup;
using Microsoft.Maui;
using System.Text.RegularExpressions;

namespace PeltaVex.Core.ViewModels.Popups;

public partial class PlannedServiceTimespanPopupViewModel : BaseNavigationViewModel
{
    public PlannedServiceTimespanPopupViewModel(
        ISettingsService settingsService,
        ITallevioDialogService tallevioDialogService,
        ITallevioNavigationService navigationService
    ) : base(tallevioDialogService, navigationService)
    {
        _settingsService = settingsService;
        this.TrackBusyState = false;
    }

    [ObservableProperty]
    private string _title = AppResources.addadditionalservices_title;

    [ObservableProperty]
    private DateTime _selectedDate;

    [ObservableProperty]
    private DateTime _selectedEndDate;

    /// <summary>
    /// Lower bound for the date picker; Init moves it to now minus the work-area day count when
    /// that flag is positive.
    /// </summary>
    [ObservableProperty]
    private DateTime _minimumDate = new DateTime(1900, 1, 1);

    /// <summary>
    /// Fixed to today when the view model is built; InitResult caps the incoming start date at this
    /// value.
    /// </summary>
    [ObservableProperty]
    private DateTime _maximumDate = DateTime.Today;

    [ObservableProperty]
    private string _name = string.Empty;

    [ObservableProperty]
    private string _comment = string.Empty;

    [ObservableProperty]
    private TimeSpan _selectedStartTime;

    [ObservableProperty]
    private TimeSpan _selectedEndTime;

    [ObservableProperty]
    private string _duration = string.Empty;

    [ObservableProperty]
    private double _distance;

    private bool _timeChanged;

    /// <summary>
    /// One result object is mutated in place and handed to ClosePopup on both the Done and the
    /// Cancel paths.
    /// </summary>
    private ServiceTimespanPopupResult _result = new();
    /// <summary>
    /// The hh specifier shows only the hours part of a TimeSpan (0 to 23), so whole days are not
    /// part of this text.
    /// </summary>
    private const string DURATION_FORMAT = "hh\\:mm";
    private PlannedServiceTimespanPopupOptions _options;
    private const string TimeFormat = "HH:mm";
    private readonly ISettingsService _settingsService;
    /// <summary>
    /// Backdating window in hours; zero means ServiceTimeIsInConstraint performs no check.
    /// </summary>
    private int _constraintHours;

    /// <summary>
    /// Guards against re-entry, because ValidateDate assigns the Selected properties, which raise
    /// PropertyChanged again while UpdateResult is still running.
    /// </summary>
    private bool _updateResultIsRunning;

    [GeneratedRegex("[Z123456789]")]
    private static partial Regex MaterialUnitRegex();

    public void Init(PlannedServiceTimespanPopupOptions options)
    {
        _options = options;

        int materialSetting = 0;
        string materialUnitValue = options.MaterialUnit;
        // Flag 0 is a number whose meaning depends on flag 1, the work-area flag.
        string materialUnitMask = MaterialUnitHelper.GetMaterialUnitFlag(materialUnitValue, 0);
        string materialUnitWorkAreaMask = MaterialUnitHelper.GetMaterialUnitFlag(materialUnitValue, 1);

        // A work-area flag of 0 makes flag 0 the backdating window in hours; a positive one is a
        // day count for MinimumDate. If flag 1 is empty or not a number, neither limit is set.
        // Example: flag 1 of 3 gives MinimumDate = now minus 3 days.
        if (!string.IsNullOrEmpty(materialUnitWorkAreaMask) &&
            int.TryParse(materialUnitWorkAreaMask, out int workingAreaMask))
        {
            if (workingAreaMask == 0)
            {
                if (int.TryParse(materialUnitMask, out int mask))
                {
                    _constraintHours = mask;
                }
            }
            else if (workingAreaMask > 0)
            {
                materialSetting = workingAreaMask;
            }
        }

        if (materialSetting > 0)
        {
            MinimumDate = DateTime.Now.AddDays(-materialSetting);
        }

        // InitResult must run before the Selected properties are assigned below, since they are
        // read back from _result.
        InitResult(options);
        if (!string.IsNullOrEmpty(options.Title))
        {
            Title = options.Title;
        }

        Name = options.ServiceName;
        Comment = string.Empty;

        Distance = options.Distance;
        SelectedDate = _result.StartDate;
        SelectedStartTime = _result.StartTime.TimeOfDay;
        // The end date comes from _result, so an overnight span already has its end moved to the
        // next day here.
        SelectedEndDate = _result.EndTime.Date;
        SelectedEndTime = _result.EndTime.TimeOfDay;
        Duration = _result.Duration;
    }

    public override Task ViewAppearing()
    {
        // The handler is attached only while the view is shown, so assignments made in Init do not
        // trigger UpdateResult if Init runs before the view appears.
        PropertyChanged += PlannedServiceTimespanPopupViewModel_PropertyChanged;
        return base.ViewAppearing();
    }

    public override Task ViewDisappearing()
    {
        PropertyChanged -= PlannedServiceTimespanPopupViewModel_PropertyChanged;
        return base.ViewDisappearing();
    }

    private async void PlannedServiceTimespanPopupViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // SelectedEndDate is not in this list, so changing it alone does not run UpdateResult.
        if (e.PropertyName == nameof(SelectedDate) || e.PropertyName == nameof(SelectedStartTime) || e.PropertyName == nameof(SelectedEndTime))
        {
            if (_updateResultIsRunning)
            {
                return;
            }

            _updateResultIsRunning = true;
            await UpdateResult();
            _updateResultIsRunning = false;
        }
    }

    #region Commands

    [RelayCommand]
    private void DateToToday()
    {
        SelectedDate = DateTime.Now;
    }

    [RelayCommand]
    private void StartTimeToNow()
    {
        // GetCurrentTime drops the seconds, so the picker gets a whole minute.
        SelectedStartTime = GetCurrentTime().TimeOfDay;
    }

    [RelayCommand]
    private void EndTimeToNow()
    {
        SelectedEndTime = GetCurrentTime().TimeOfDay;
    }

    [RelayCommand]
    private async Task Cancel()
    {
        await this.DialogService.HideCurrentPopup(true);
        _result.IsSuccess = false;
        await this.DialogService.ClosePopup<ServiceTimespanPopupResult>(_result);
    }

    [RelayCommand]
    private async Task Done()
    {
        // Rejects the result if either its start or its end lies after the current moment.
        if (DateTime.Now < _result.StartTime || DateTime.Now < _result.EndTime)
        {
            await ShowFutureTimeSpanFailureToast();
            return;
        }

        if (!ServiceTimeIsInConstraint(_constraintHours, _result.EndTime, _result.StartTime))
        {
            await ShowBackdatedAllowedPopup(_constraintHours);
            return;
        }

        // A span whose end time of day is before its start time keeps the typed comment unchanged;
        // any other span gets a pipe-separated comment. Examples: existing "A|B|C" becomes
        // "A|B|0|text", "X" becomes "0|X|0|text", and null becomes "0||0|text".
        if (IsEndTimeBeforeStartTime(SelectedStartTime, SelectedEndTime))
        {
            await ApplyResult(Comment);
        }
        else
        {
            const string comentDivider = "|";
            var commentText = _options.CommentText;
            if (commentText != null)
            {
                if (commentText.Contains(comentDivider))
                {
                    // Contains guarantees at least two parts, so indexes 0 and 1 exist; any parts
                    // after the second are dropped.
                    var existingCommentParts = commentText.Split('|');
                    commentText = existingCommentParts[0] + comentDivider + existingCommentParts[1] + comentDivider + "0" + comentDivider + Comment;
                }
                else
                {
                    commentText = "0" + comentDivider + commentText + comentDivider + "0" + comentDivider + Comment;
                }
            }
            else
            {
                commentText = "0" + comentDivider + comentDivider + "0" + comentDivider + Comment;
            }

            await ApplyResult(commentText);
        }

        await this.DialogService.HideCurrentPopup(true);
    }

    #endregion

    /// <summary>
    /// Both start and end must lie fewer than constraintHours hours before now. Example: with 24, a
    /// start 30 hours ago fails. A value of zero or less always passes.
    /// </summary>
    private bool ServiceTimeIsInConstraint(int constraintHours, DateTime endDate, DateTime startDate)
    {
        var isInConstraint = true;
        var now = DateTime.Now;
        if (constraintHours > 0)
        {
            double dateHourDiff = (now - endDate).TotalHours;
            double startDateHourDiff = (now - startDate).TotalHours;
            isInConstraint = dateHourDiff < constraintHours && startDateHourDiff < constraintHours;
        }

        return isInConstraint;
    }

    /// <summary>
    /// Stores the comment and the current Distance, marks success and closes the popup with the
    /// shared result.
    /// </summary>
    private async Task ApplyResult(string comment)
    {
        _result.Comment = comment;
        _result.IsSuccess = true;
        _result.Distance = Distance;
        await this.DialogService.ClosePopup<ServiceTimespanPopupResult>(_result);
        await this.DialogService.HideCurrentPopup(true);
    }

    /// <summary>
    /// Caps the start date at MaximumDate. If the end time of day is earlier than the start on the
    /// same date, the end moves to the next day, e.g. 22:00 to 02:00 becomes an end of 02:00 the
    /// following day and a duration of 04:00.
    /// </summary>
    private void InitResult(PlannedServiceTimespanPopupOptions dialogOptions)
    {
        var startDate = dialogOptions.Date > MaximumDate ? MaximumDate : dialogOptions.Date;
        var startTime = dialogOptions.StartTime;

        DateTime endTime;
        if (dialogOptions.StartTime.TimeOfDay > dialogOptions.EndTime.TimeOfDay && dialogOptions.StartTime.Date == dialogOptions.EndTime.Date)
        {
            endTime = dialogOptions.EndTime.AddDays(1);
        }
        else
        {
            endTime = dialogOptions.EndTime;
        }

        _result.StartDate = startDate;
        _result.StartTime = startTime;
        _result.EndTime = endTime;
        _result.Duration = _result.EndTime.Subtract(_result.StartTime).ToString(DURATION_FORMAT);
    }

    /// <summary>
    ///  Update the result time properties based on the current values of SelectedDate, SelectedStartTime, and SelectedEndTime.
    /// </summary>
    private async Task UpdateResult()
    {
        // Validation runs first so that _result is built from the clamped values it writes back.
        await this.ValidateDate();

        _result.StartDate = SelectedDate;
        // The start combines the start date with the start time; the end uses its own date, so
        // overnight spans keep their next-day end.
        _result.StartTime = new DateTime(DateOnly.FromDateTime(SelectedDate), TimeOnly.FromTimeSpan(SelectedStartTime));
        _result.EndTime = new DateTime(DateOnly.FromDateTime(SelectedEndDate), TimeOnly.FromTimeSpan(SelectedEndTime));
        _result.IsTimeChanged = CheckIsTimeChanged();

        UpdateDuration();
    }

    private void UpdateDuration()
    {
        var duration = _result.EndTime.Subtract(_result.StartTime);
        // Days are folded into the hours, so 1 day, 2 hours and 5 minutes shows as "26:05".
        Duration = $"{(duration.Days * 24) + duration.Hours}:{duration.Minutes:00}";
        _result.Duration = Duration;
    }

    private bool CheckIsTimeChanged()
    {
        // Any tick difference from the original options, at either end, counts as a change.
        if (_result.EndTime.Subtract(_options.EndTime).Ticks != 0)
        {
            return true;
        }

        return _result.StartTime.Subtract(_options.StartTime).Ticks != 0;
    }

    private async Task ValidateDate()
    {
        var currentDate = DateOnly.FromDateTime(DateTime.Now);
        var currentTime = DateTime.Now;
        var startDate = DateOnly.FromDateTime(SelectedDate);
        var startTime = TimeOnly.FromTimeSpan(SelectedStartTime);
        var endDate = DateOnly.FromDateTime(SelectedEndDate);
        // The end date is never allowed before the start date.
        endDate = startDate > endDate ? startDate : endDate;
        var endTime = TimeOnly.FromTimeSpan(SelectedEndTime);

        var start = new DateTime(startDate, startTime);
        var end = new DateTime(endDate, endTime);

        // A span longer than one day or negative is reset to the day after the start with the same
        // end time. Example: 1st 08:00 to 4th 10:00 becomes 2nd 10:00.
        bool dataFailure = end.Subtract(start).TotalDays > 1 || end.Subtract(start).TotalDays < 0;

        if (dataFailure)
        {
            end = new DateTime(startDate.AddDays(1), endTime);
        }

        // If the end is later in the day than the start, falls on a later date, and its clock time
        // is past the current clock time, it is pulled back onto the start date.
        if (end.TimeOfDay > start.TimeOfDay && endDate > startDate && end.TimeOfDay > currentTime.TimeOfDay)
        {
            end = new DateTime(startDate, endTime);
        }

        // End date or start date is in the future
        if (start > currentTime || end > currentTime)
        {
            // Each bound is clamped to now separately, and the date and time parts are rebuilt
            // from the clamped values.
            start = new DateTime(Math.Min(start.Ticks, currentTime.Ticks));
            end = new DateTime(Math.Min(end.Ticks, currentTime.Ticks));

            startDate = DateOnly.FromDateTime(start);
            startTime = TimeOnly.FromTimeSpan(start.TimeOfDay);
            endDate = DateOnly.FromDateTime(end);
            endTime = TimeOnly.FromTimeSpan(end.TimeOfDay);
        }

        // Duration more or equal 24 h, when endtime >= starttime
        if (endTime >= startTime)
        {
            // When the end time is not earlier than the start time, a span of 24 hours or more
            // puts the end back on the start's date, e.g. 2nd 08:00 to 3rd 08:00 becomes a zero
            // span.
            var duration = end.Subtract(start);
            if (duration.TotalHours >= 24)
            {
                end = new DateTime(DateOnly.FromDateTime(start), endTime);
            }
        }
        else // endtime < starttime
        {
            // An overnight span starting today would end tomorrow, in the future, so the end
            // collapses onto the start; an earlier start gets its end on the next day.
            if (startDate == currentDate)
            {
                endDate = startDate;
                endTime = startTime;
            }
            else
            {
                endDate = startDate.AddDays(1);
            }

            end = new DateTime(endDate, endTime);
            start = new DateTime(startDate, startTime);
        }

        // Update the properties
        SelectedDate = start;
        SelectedStartTime = start.TimeOfDay;
        SelectedEndDate = end;
        SelectedEndTime = end.TimeOfDay;
    }

    /// <summary>
    /// Returns false, with a toast, when IsDateFailure reports a problem, when the end (start
    /// unchanged) or the start (start changed) is after now, or when the start is after the end on
    /// today's date; otherwise returns true.
    /// </summary>
    private async Task<bool> IsDateValid(DateTime startTime, DateTime endTime, bool isStartTimeChanged)
    {
        bool result;
        if (await IsDateFailure(startTime, endTime))
        {
            result = false;
        }
        else if (DateTime.Now < endTime && !isStartTimeChanged || DateTime.Now < startTime & isStartTimeChanged)
        {
            await ShowFutureTimeSpanFailureToast();
            result = false;
        }
        else
        {
            if (startTime > endTime)
            {
                if (startTime.Date.Equals(DateTime.Today))
                {
                    await ShowTimeSpanFailureToast();
                    result = false;
                    return result;
                }
            }

            result = true;
        }

        return result;
    }

    /// <summary>
    /// The current local time with the seconds set to zero.
    /// </summary>
    private DateTime GetCurrentTime()
    {
        return new DateTime(
            DateTime.Now.Year,
            DateTime.Now.Month,
            DateTime.Now.Day,
            DateTime.Now.Hour,
            DateTime.Now.Minute,
            0);
    }

    private DateTime GetInitialStartDate()
    {
        return SelectedDate;
    }

    private DateTime GetInitialEndDate()
    {
        // if startHour > endHour, next day
        return SelectedStartTime > SelectedEndTime ? SelectedDate.AddDays(1) : SelectedDate;
    }

    /// <summary>
    /// Builds the start on the given date from the selected hours and minutes, with zero seconds.
    /// </summary>
    private DateTime GetStartTime(DateTime initialStartDate)
    {
        return new DateTime(
            initialStartDate.Year,
            initialStartDate.Month,
            initialStartDate.Day,
            SelectedStartTime.Hours,
            SelectedStartTime.Minutes,
            0);
    }

    /// <summary>
    /// Builds the end on the given date from the selected hours and minutes, with zero seconds.
    /// </summary>
    private DateTime GetEndTime(DateTime initialEndDate)
    {
        return new DateTime(
            initialEndDate.Year,
            initialEndDate.Month,
            initialEndDate.Day,
            SelectedEndTime.Hours,
            SelectedEndTime.Minutes,
            0);
    }

    /// <summary>
    /// Compares clocks only: now minus the given hours and one more minute. Example: at 14:30 with
    /// 2 hours the limit is 12:29, and an end time at or before it is backdated.
    /// </summary>
    private bool IsBackdated(TimeSpan endTime, int backDatedHours)
    {
        var currentTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);
        var minimumTime = currentTime.Add(new TimeSpan(-backDatedHours, -1, 0));
        return endTime <= minimumTime;
    }

    /// <summary>
    /// For a start today, a span lying wholly in the future or ending before it starts is a
    /// failure. For an earlier start with an overnight span, the end is rebuilt on the start's date
    /// and checked against now. Each failure shows its toast before returning true.
    /// </summary>
    private async Task<bool> IsDateFailure(DateTime startDateTime, DateTime endDateTime)
    {
        var startDate = startDateTime.Date;
        var now = DateTime.Now;

        var startTime = startDateTime;
        var endTime = endDateTime;

        if (startDate == now.Date)
        {
            if (startTime > now && endTime > now)
            {
                await ShowFutureTimeSpanFailureToast();
                return true;
            }

            if (startTime > endTime)
            {
                await ShowTimeSpanFailureToast();
                return true;
            }
        }

        if (startDate < now.Date && IsEndTimeBeforeStartTime(startTime.TimeOfDay, endTime.TimeOfDay))
        {
            var nextEndDate = new DateTime(startDateTime.Year, startDateTime.Month, startDateTime.Day, endTime.Hour, endTime.Minute, 0);
            if (nextEndDate > now)
            {
                await ShowFutureTimeSpanFailureToast();
                return true;
            }
        }

        return false;
    }

    private async Task ShowBackdatedAllowedPopup(int hours)
    {
        // The hour count is placed between the two localized message parts.
        var message = $"{AppResources.dialog_backdatedmessage_part1} {hours} {AppResources.dialog_backdatedmessage_part2}";
        await this.DialogService.DisplaySimpleAlert(
            AppResources.dialog_backdatedtitle,
            message,
            AppResources.dialog_ok);
    }

    private async Task ShowFutureTimeSpanFailureToast()
    {
        await this.DialogService.ShowToast(AppResources.dialog_nofutureserviceallowed);
    }

    private async Task ShowTimeSpanFailureToast()
    {
        await this.DialogService.ShowToast(AppResources.toast_timespanfailure);
    }

    /// <summary>
    /// Only hours and minutes are compared, so seconds are ignored, and equal times return false.
    /// </summary>
    private static bool IsEndTimeBeforeStartTime(TimeSpan startTime, TimeSpan endTime)
    {
        return endTime.Hours < startTime.Hours || (endTime.Hours == startTime.Hours && endTime.Minutes < startTime.Minutes);
    }
}
