/*
 * Lets a user pick and check the start and end date and time of a service in a popup, then closes
 * the popup with a result object that holds the times, a duration string, a comment and a success
 * flag. Init must run first, because it stores the options that Done and CheckIsTimeChanged read
 * and seeds the selected values from InitResult. After ViewAppearing attaches the PropertyChanged
 * handler, each edit to the four selected date or time properties runs UpdateResult. UpdateResult
 * calls ValidateDate, which normalises those properties in place, then copies them into the result
 * and recomputes Duration. Done picks between a midnight confirmation, backdating prompts or
 * alerts, and a direct close, depending on the selected times, the options and a material-unit
 * rule.
 */
using System.ComponentModel;
using System.Text.RegularExpressions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Helpers;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Core.ViewModels.Popups;

public partial class ServiceTimespanPopupViewModel : BaseNavigationViewModel
{
    /// <summary>
    /// The hh specifier is the hours component of a TimeSpan, so whole days are not shown;
    /// UpdateDuration builds its string by hand so that days count as hours.
    /// </summary>
    private const string DURATION_FORMAT = @"hh\:mm";

    [ObservableProperty]
    private bool _canEdit;

    [ObservableProperty]
    private string _title = AppResources.adminserviceslist_title;

    [ObservableProperty]
    private DateTime _selectedStartDate;

    [ObservableProperty]
    private DateTime _selectedEndDate;

    [ObservableProperty]
    private TimeSpan _selectedStartTime;

    [ObservableProperty]
    private TimeSpan _selectedEndTime;

    [ObservableProperty]
    private DateTime _minimumDate = new(2020, 1, 1);

    /// <summary>
    /// Set from DateTime.Today once, when the view model is constructed.
    /// </summary>
    [ObservableProperty]
    private DateTime _maximumDate = DateTime.Today;

    [ObservableProperty]
    private DateTime _maximumEndDate = DateTime.Today;

    [ObservableProperty]
    private string _name = string.Empty;

    [ObservableProperty]
    private string _comment = string.Empty;

    [ObservableProperty]
    private string _duration = string.Empty;

    /// <summary>
    /// Copied from the options in Init; Done asks about a start date other than today only while
    /// this is true.
    /// </summary>
    private bool _shouldDateSetToNow = true;
    private bool _timeChanged;

    /// <summary>
    /// Filled by InitResult, refreshed by UpdateResult and handed to ClosePopup by both Cancel and
    /// ApplyResult.
    /// </summary>
    private ServiceTimespanPopupResult _result = new();
    /// <summary>
    /// Null until Init runs; Done and CheckIsTimeChanged read it without a check.
    /// </summary>
    private ServiceTimespanPopupOptions _options;

    const string TimeFormat = "HH:mm";

    readonly ISettingsService _settingsService;
    /// <summary>
    /// Re-entrancy guard: ValidateDate writes the selected properties, each of which raises
    /// PropertyChanged, and without this flag every such write would start another UpdateResult.
    /// </summary>
    bool _updateResultIsRunning = false;

    public ServiceTimespanPopupViewModel(
        ISettingsService settingsService,
        ITallevioDialogService tallevioDialogService,
        ITallevioNavigationService navigationService)
        : base(tallevioDialogService, navigationService)
    {
        _settingsService = settingsService;
        TrackBusyState = false;
    }

    public void Init(ServiceTimespanPopupOptions options)
    {
        _options = options;
        _shouldDateSetToNow = _options.ShouldDateSetToNow;

        // Runs before the assignments below, because they are read back from the result it builds.
        InitResult(options);

        Name = options.ServiceName;
        Comment = string.Empty;

        CanEdit = options.CanEdit;
        
        SelectedStartDate = _result.StartDate;
        SelectedStartTime = _result.StartTime.TimeOfDay;
        
        // The end date comes from the result, where InitResult may already have moved it one day
        // past the start.
        SelectedEndDate = _result.EndTime.Date;
        SelectedEndTime = _result.EndTime.TimeOfDay;

        Duration = _result.Duration;

        if (!string.IsNullOrEmpty(options.Title))
        {
            Title = options.Title;
        }
    }

    public override Task ViewAppearing()
    {
        PropertyChanged += ServiceTimespanPopupViewModel_PropertyChanged;
        
        return base.ViewAppearing();
    }

    /// <summary>
    /// The flag is set before the await and cleared after it, so property changes raised while
    /// UpdateResult runs return here without doing anything.
    /// </summary>
    async void ServiceTimespanPopupViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SelectedStartDate) ||
            e.PropertyName == nameof(SelectedStartTime) ||
            e.PropertyName == nameof(SelectedEndDate) ||
            e.PropertyName == nameof(SelectedEndTime))
        {
            if (!_updateResultIsRunning)
            {
                _updateResultIsRunning = true;
                await UpdateResult();
                _updateResultIsRunning = false;
            }
        }
    }

    [RelayCommand]
    void StartDateToToday()
    {
        // Only the date part counts, because ValidateDate reads this value through DateOnly.
        SelectedStartDate = DateTime.Now;
    }

    [RelayCommand]
    void EndDateToToday()
    {
        SelectedEndDate = DateTime.Now;
    }

    [RelayCommand]
    void StartTimeToNow()
    {
        // GetCurrentTime drops the seconds, so the picker gets a whole minute.
        SelectedStartTime = GetCurrentTime().TimeOfDay;
    }

    [RelayCommand]
    void EndTimeToNow()
    {
        SelectedEndTime = GetCurrentTime().TimeOfDay;
    }

    [RelayCommand]
    async Task Cancel()
    {
        _result.IsSuccess = false;

        await DialogService.ClosePopup(_result);
    }

    [RelayCommand]
    async Task Done()
    {
        var materialFlag = 0;
        bool hasMaterialUnitRule;

        try
        {
            var materialUnit = _options.MaterialUnit;

            // The regex passes if any one character is Z or a digit from 1 to 9; a flag of Z
            // counts as 1 hour, and a parse failure or exception turns the rule off.
            if (!string.IsNullOrEmpty(materialUnit) && MaterialUnitRegex().IsMatch(materialUnit))
            {
                hasMaterialUnitRule = true;
                var flag = MaterialUnitHelper.GetMaterialUnitFlag(materialUnit, 0);
                materialFlag = flag == "Z" ? 1 : Convert.ToInt32(flag);
            }
            else
            {
                hasMaterialUnitRule = false;
            }
        }
        catch (Exception)
        {
            hasMaterialUnitRule = false;
        }

        // Only hours and minutes are compared and the dates are ignored, so a start of 22:00 with
        // an end of 02:00 is taken as crossing midnight; if the user declines, the popup stays
        // open.
        if (IsEndTimeBeforeStartTime(SelectedStartTime, SelectedEndTime))
        {
            var midnightConfirmed = await DialogService.DisplayConfirm(
                AppResources.dialog_midnighttitle,
                AppResources.dialog_midnightmessage,
                AppResources.dialog_yes,
                AppResources.dialog_cancel
            );

            if (midnightConfirmed)
            {
                await _settingsService.SetChoosenDate(SelectedStartDate.AddDays(1));
                await ApplyResult(Comment);
            }
        }
        else if (SelectedStartDate.Date != DateTime.Today && _shouldDateSetToNow)
        {
            // With a material-unit rule, a start date other than today only shows an alert and the
            // popup stays open.
            if (hasMaterialUnitRule == true)
            {
                await DialogService.DisplaySimpleAlert(
                    AppResources.dialog_backdatedtitle,
                    AppResources.dialog_backdatedmessage,
                    AppResources.dialog_ok
                );
            }
            else
            {
                var result = await DialogService.DisplayConfirm(
                AppResources.dialog_title,
                AppResources.dialog_comparedatemessage,
                AppResources.dialog_ok,
                AppResources.dialog_no);

                if (result)
                {
                    // After assigning SelectedStartDate, validation is run and awaited here, and it
                    // can rewrite _result. The times are captured first so the popup closes
                    // only when they come out unchanged.
                    var startTimeBeforeChange = _result.StartTime.TimeOfDay;
                    var endTimeBeforeChange = _result.EndTime.TimeOfDay;

                    // The guard keeps the assignment below from starting a second UpdateResult
                    // through the handler; the explicit awaited call does the work instead.
                    _updateResultIsRunning = true;
                    SelectedStartDate = DateTime.Today.Date;
                    await UpdateResult();
                    _updateResultIsRunning = false;

                    if (startTimeBeforeChange == _result.StartTime.TimeOfDay && endTimeBeforeChange == _result.EndTime.TimeOfDay)
                    {
                        await ApplyResult(Comment);
                        await _settingsService.SetChoosenDate(SelectedStartDate.Date);
                    }
                }
                else
                {
                    await ApplyResult(Comment);
                }
            }
        }
        else
        {
            // Reached when the times do not cross midnight and either the start date is today or
            // the options turn off the date prompt.
            if (hasMaterialUnitRule == true && IsBackdated(SelectedEndTime, materialFlag))
            {
                await ShowBackdatedAllowedPopup(materialFlag);
            }
            else
            {
                // Builds four pipe-separated fields: "A|B|C" keeps "A|B" and becomes "A|B|0|" plus
                // the user comment, "text" becomes "0|text|0|" plus the comment, and null becomes
                // "0||0|" plus the comment.
                var delimeter = "|";

                var comment = _options.CommentText;

                if (comment != null)
                {
                    if (comment.Contains(delimeter))
                    {
                        var commentParts = comment.Split('|');
                        comment = commentParts[0] + delimeter + commentParts[1] + delimeter + "0" + delimeter + Comment;
                    }
                    else
                    {
                        comment = "0" + delimeter + comment + delimeter + "0" + delimeter + Comment;
                    }
                }
                else
                {
                    comment = "0" + delimeter + delimeter + "0" + delimeter + Comment;
                }

                await ApplyResult(comment);
            }
        }
    }

    async Task ApplyResult(string comment)
    {
        _result.Comment = comment;
        // Combines the date part of StartDate with the time of day of StartTime.
        _result.StartDate = new DateTime(DateOnly.FromDateTime(_result.StartDate), TimeOnly.FromDateTime(_result.StartTime));
        _result.IsSuccess = true;

        await DialogService.ClosePopup(_result);
    }

    void InitResult(ServiceTimespanPopupOptions dialogOptions)
    {
        var baseDate = dialogOptions.Date;
        var startTime = dialogOptions.StartTime;
        // Example: a start of 22:00 and an end of 02:00 on the same day moves the end to 02:00 the
        // next day, which gives a duration of "04:00".
        var endTime = (dialogOptions.StartTime.TimeOfDay > dialogOptions.EndTime.TimeOfDay) &&
            (dialogOptions.EndTime.Date <= dialogOptions.StartTime.Date)
            ? dialogOptions.EndTime.AddDays(1)
            : dialogOptions.EndTime;

        _result.StartDate = baseDate;
        _result.StartTime = startTime;
        _result.EndTime = endTime;
        _result.Duration = _result.EndTime.Subtract(_result.StartTime).ToString(DURATION_FORMAT);
    }

    async Task UpdateResult()
    {
        // Runs first so the result is built from the normalised selections and not from the raw
        // ones.
        await ValidateDate();

        _result.StartDate = SelectedStartDate;

        _result.StartTime = new DateTime(DateOnly.FromDateTime(SelectedStartDate), TimeOnly.FromTimeSpan(SelectedStartTime));
        _result.EndTime = new DateTime(DateOnly.FromDateTime(SelectedEndDate), TimeOnly.FromTimeSpan(SelectedEndTime));
        _result.IsTimeChanged = CheckIsTimeChanged();

        UpdateDuration();
    }

    void UpdateDuration()
    {
        var diff = _result.EndTime.Subtract(_result.StartTime);
        // Example: 1 day, 2 hours and 5 minutes gives "26:05"; hours get no leading zero, unlike
        // the hh\:mm format.
        Duration = $"{diff.Days * 24 + diff.Hours}:{diff.Minutes:00}";
        _result.Duration = Duration;
    }

    bool CheckIsTimeChanged()
    {
        // Compares against the untouched option times, tick for tick, not against the values
        // InitResult computed.
        return _result.EndTime.Subtract(_options.EndTime).Ticks != 0 || _result.StartTime.Subtract(_options.StartTime).Ticks != 0;
    }

    async Task ValidateDate()
    {
        var nowDate = DateOnly.FromDateTime(DateTime.Now);
        var now = DateTime.Now;

        var startDate = DateOnly.FromDateTime(SelectedStartDate);
        var startTime = TimeOnly.FromTimeSpan(SelectedStartTime);
        var endDate = DateOnly.FromDateTime(SelectedEndDate);

        if (startDate > endDate)
        {
            // An end date earlier than the start date is first pulled up to the start date.
            endDate = startDate;
        }

        var endTime = TimeOnly.FromTimeSpan(SelectedEndTime);

        var startDateTime = new DateTime(startDate, startTime);
        var endDateTime = new DateTime(endDate, endTime);

        var diffInDays = endDateTime.Subtract(startDateTime).TotalDays;
        // A span of more than a day or a negative span puts the end on the day after the start and
        // keeps the end time; endDate itself is left unchanged.
        if (diffInDays > 1 || diffInDays < 0)
        {
            endDateTime = new DateTime(startDate.AddDays(1), endTime);
        }

        // Example: start 5th at 09:00, end 6th at 10:00, now 08:00 moves the end back to the 5th
        // at 10:00.
        if (endDateTime.TimeOfDay > startDateTime.TimeOfDay && endDate > startDate && endDateTime.TimeOfDay > now.TimeOfDay)
        {
            endDateTime = new DateTime(startDate, endTime);
        }

        // Both ends are clamped to the current moment, and the date and time parts are re-read
        // from the clamped values.
        if (startDateTime > now || endDateTime > now)
        {
            startDateTime = new DateTime(Math.Min(startDateTime.Ticks, now.Ticks));
            endDateTime = new DateTime(Math.Min(endDateTime.Ticks, now.Ticks));

            await ShowFutureTimeSpanFailureToast();

            startDate = DateOnly.FromDateTime(startDateTime);
            startTime = TimeOnly.FromTimeSpan(startDateTime.TimeOfDay);

            endDate = DateOnly.FromDateTime(endDateTime);
            endTime = TimeOnly.FromTimeSpan(endDateTime.TimeOfDay);
        }

        // On today's date an end before the start collapses onto the start and gives a zero span;
        // on earlier dates the end moves to the next day, so yesterday 22:00 to 02:00 ends today
        // at 02:00.
        if (endTime < startTime)
        {
            if (startDate == nowDate)
            {
                endDate = startDate;
                endTime = startTime;
            }
            else
            {
                endDate = startDate.AddDays(1);
            }

            endDateTime = new DateTime(endDate, endTime);
            startDateTime = new DateTime(startDate, startTime);
        }
        else
        {
            var diff = endDateTime.Subtract(startDateTime);
            if (diff.TotalHours >= 24)
            {
                endDateTime = new DateTime(DateOnly.FromDateTime(startDateTime), endTime);
            }
        }

        // These writes raise PropertyChanged only when a value differs, and the running flag keeps
        // them from re-entering UpdateResult.
        SelectedStartDate = startDateTime;
        SelectedStartTime = startDateTime.TimeOfDay;

        SelectedEndDate = endDateTime;
        SelectedEndTime = endDateTime.TimeOfDay;
    }

    DateTime GetCurrentTime()
    {
        return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
    }

    bool IsBackdated(TimeSpan endTime, int backDatedHours)
    {
        var currentTimeTimeSpan = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);
        // Example: at 14:30 with 2 hours the threshold is 12:29, so an end of 12:29 or earlier
        // counts as backdated; at 01:00 the threshold is negative and no end time matches.
        var endTimeToTimeSpan = currentTimeTimeSpan.Add(new TimeSpan(-backDatedHours, -1, 0));

        return endTime <= endTimeToTimeSpan;
    }

    async Task ShowBackdatedAllowedPopup(int hours)
    {
        // The allowed hours go between the two resource texts.
        var message = $"{AppResources.dialog_backdatedmessage_part1} {hours} {AppResources.dialog_backdatedmessage_part2}";
        await DialogService.DisplaySimpleAlert(
            AppResources.dialog_backdatedtitle,
            message,
            AppResources.dialog_ok);
    }

    async Task ShowFutureTimeSpanFailureToast()
    {
        await DialogService.ShowToast(AppResources.dialog_nofutureserviceallowed);
    }

    static bool IsEndTimeBeforeStartTime(TimeSpan startTime, TimeSpan endTime)
    {
        // Seconds are ignored: an end of 10:15 after a start of 10:30 returns true, while equal
        // hours and minutes return false.
        return endTime.Hours < startTime.Hours || (endTime.Hours == startTime.Hours && endTime.Minutes < startTime.Minutes);
    }

    [GeneratedRegex(@"[Z123456789]")]
    private static partial Regex MaterialUnitRegex();
}
