/*
 * Drives a screen that records one import and export entry for the current client, or shows a
 * stored one read-only. The entry holds amounts, type designations picked from two lists, comments
 * and current needs. InitializeAsync reads an ImportExportParameter: in Add mode it loads both
 * type lists and presets the date and time to the current minute, while otherwise ShowDetails
 * loads the entry by id and marks it read on first open. Changes to the date or time run a check
 * that pulls a future moment back to now while CanEdit is true. Done saves only in Add mode,
 * through the data manager, and then announces the list change.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Exceptions;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Parameters;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Core.ViewModels.CareDocumentation.Management;

/// <summary>
/// A fluid balance entry: a new one (Mode Add), or one shown read-only by its Id (Mode Details),
/// which marks it read.
/// </summary>
public partial class ImportExportViewModel : BaseDocumentationViewModel
{
    /// <summary>
    /// Set once in the constructor: the spinner service supplies both type lists in Add mode, the
    /// staff service the author of a new entry, and the import/export service the entry for
    /// details.
    /// </summary>
    private readonly ISpinnerDataProviderService _spinnerDataProviderService;
    private readonly IStaffDataProviderService _staffDataProviderService;
    private readonly IImportExportDataProviderService _importExportDataProviderService;

    /// <summary>
    /// Set to true only in the Add branch of InitializeAsync; while false the future-time check
    /// does nothing, so a stored time in details is shown as it is.
    /// </summary>
    [ObservableProperty]
    private bool _canEdit;

    [ObservableProperty]
    private DateTime _selectedStartDate = DateTime.Today;

    [ObservableProperty]
    private TimeSpan _selectedStartTime;

    [ObservableProperty]
    private DateTime _minSelectedDate = DateTime.MinValue;

    [ObservableProperty]
    private DateTime _maxSelectedDate = DateTime.MaxValue;

    /// <summary>
    /// Bound to the amounts, comments and needs while adding; ShowDetails replaces it with the
    /// loaded entry.
    /// </summary>
    [ObservableProperty]
    private ImportExport _currentImportExport = new();

    /// <summary>
    /// Placeholder with a blank designation until the user picks a type; Done reads only its
    /// Designation, sending null if the selection is null.
    /// </summary>
    [ObservableProperty]
    private SpinnerModel _selectedImportType = new SpinnerModel { Designation = "" };

    [ObservableProperty]
    private SpinnerModel _selectedExportType = new SpinnerModel { Designation = "" };

    [ObservableProperty]
    private ObservableCollection<SpinnerModel> _importTypeList = [];

    [ObservableProperty]
    private ObservableCollection<SpinnerModel> _exportTypeList = [];

    public ImportExportViewModel(
        ISpinnerDataProviderService spinnerDataProviderService,
        IStaffDataProviderService staffDataProviderService,
        IImportExportDataProviderService importExportDataProviderService,
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
    {
        _spinnerDataProviderService = spinnerDataProviderService;
        _staffDataProviderService = staffDataProviderService;
        _importExportDataProviderService = importExportDataProviderService;
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        // Without an ImportExportParameter, initialization ends here with no lists loaded and
        // CanEdit false.
        if (CurrentParameter is not ImportExportParameter parameter)
        {
            return;
        }

        // Any mode other than Add is handled as details.
        Mode = parameter.Mode;
        if (Mode == CareDocumentsViewMode.Add)
        {
            await UpdateLists();
            // Lowered to today only in Add mode; in details MaxSelectedDate keeps
            // DateTime.MaxValue.
            MaxSelectedDate = DateTime.Now.Date;
            // CanEdit is set before the date and time, so the checks run by these assignments are
            // active; the current minute is never later than now, so they change nothing.
            CanEdit = true;
            SelectedStartDate = DateTime.Now.Date;
            SelectedStartTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);
        }
        else
        {
            await ShowDetails(parameter.ImportExportId);
        }
    }

    private async Task UpdateLists()
    {
        ImportTypeList = CheckSpinnerList(await _spinnerDataProviderService.GetImportExportImporttypeList());
        ExportTypeList = CheckSpinnerList(await _spinnerDataProviderService.GetImportExportExporttypeList());
    }

    /// <summary>
    /// Shows the entry read-only; each type picker gets a one-entry list with the stored type.
    /// </summary>
    private async Task ShowDetails(int importExportId)
    {
        CurrentImportExport = await _importExportDataProviderService.GetImportExportById(importExportId);
        SelectedStartDate = CurrentImportExport.Date.Date;
        SelectedStartTime = CurrentImportExport.Date.TimeOfDay;
        ImportTypeList = [new SpinnerModel { Designation = CurrentImportExport.ImportType }];
        ExportTypeList = [new SpinnerModel { Designation = CurrentImportExport.ExportType }];
        SelectedImportType = ImportTypeList[0];
        SelectedExportType = ExportTypeList[0];

        // An entry already read is neither updated nor announced again, so only the first open
        // writes.
        if (CurrentImportExport.EntryHasBeenRead)
            return;

        CurrentImportExport.EntryHasBeenRead = true;
        await DataManager.UpdateImportExport(CurrentImportExport);
        // Sent only after the update has been awaited, so lists that reload see the read flag.
        TallevioMessagingService.Send(new ImportExportlistChangedMessage(this));
    }

    partial void OnSelectedStartDateChanged(DateTime value) => CheckFutureTime();

    partial void OnSelectedStartTimeChanged(TimeSpan value) => CheckFutureTime();

    /// <summary>
    /// Same rule as the fall time: a future time is clamped to the current minute, for example
    /// 18:45 entered at 14:07:33 becomes 14:07, and a toast is shown.
    /// </summary>
    private void CheckFutureTime()
    {
        var date = DateTime.Now;
        // Compared at minute precision: picking 14:07 at 14:07:50 gives 14:07:00, which is not
        // later than now and stays.
        if (CanEdit && GetSelectedDateTime() > date)
        {
            // Time is set before date; each assignment re-enters this method through its change
            // hook.
            SelectedStartTime = new TimeSpan(date.Hour, date.Minute, 0);
            SelectedStartDate = date.Date;
            DialogService.ShowToast(AppResources.toast_featureTime);
        }
    }

    /// <summary>
    /// Seconds and smaller units are dropped, so a selected time of 09:15:42 becomes 09:15:00 on
    /// the selected day.
    /// </summary>
    private DateTime GetSelectedDateTime() =>
        SelectedStartDate.Date.Add(new TimeSpan(SelectedStartTime.Hours, SelectedStartTime.Minutes, 0));

    /// <summary>
    /// Saves a new entry (Mode Add) and uploads it; in details mode it does nothing.
    /// </summary>
    [RelayCommand]
    private async Task Done()
    {
        if (Mode != CareDocumentsViewMode.Add)
        {
            return;
        }

        // Marked Local so the data manager gets the picked wall-clock time as local time rather
        // than with an unspecified kind.
        var time = DateTime.SpecifyKind(GetSelectedDateTime(), DateTimeKind.Local);
        try
        {
            await ShowDataSavingPopup();
            var currentStaff = await _staffDataProviderService.GetCurrentStaff();
            // Arguments are positional and must keep AddNewImportExport's parameter order; the
            // three empty strings fill its parameters between the comments and the current needs.
            var result = await DataManager.AddNewImportExport(
                CurrentClient,
                currentStaff,
                time,
                CurrentImportExport.Import,
                CurrentImportExport.Export,
                SelectedImportType?.Designation,
                SelectedExportType?.Designation,
                CurrentImportExport.ImportComment,
                CurrentImportExport.ExportComment,
                "",
                "",
                "",
                CurrentImportExport.CurrentNeeds);
            // The list change is announced before the sync result is handled, so it goes out
            // whatever the upload outcome.
            TallevioMessagingService.Send(new ImportExportlistChangedMessage(this));
            await HideCurrentPopup();
            await HandleSyncResult(result);
        }
        catch (UnauthorizedException)
        {
            // The saving popup was opened before the failing call, so it is closed before the base
            // class handles the unauthorized case.
            await HideCurrentPopup();
            await HandleUnauthorizedException();
        }
    }
}
