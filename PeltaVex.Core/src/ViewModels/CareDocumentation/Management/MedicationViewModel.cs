/*
 * Creates or edits one medication entry for the current patient. InitializeAsync reads a
 * MedicationParameter, sets the mode and edit flags, and then either builds a new Medication or
 * loads an existing one by id. It splits the begin and stop DateTime values into separate date and
 * time properties for the pickers. Done joins those properties back together through
 * GetSelectedBeginDate and GetSelectedStopDate, then updates or adds the entry through the data
 * manager, depending on IsEditMode. InitializeAsync must run with a MedicationParameter before
 * Done; otherwise CurrentMedication stays null and Done returns without saving.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Exceptions;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.Models.Parameters;
using PeltaVex.Core.ViewModels.Base;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Application = Microsoft.Maui.Controls.Application;
using Browser = Microsoft.Maui.ApplicationModel.Browser;
using Color = Microsoft.Maui.Graphics.Color;
using ColumnDefinition = Microsoft.Maui.Controls.ColumnDefinition;
using FontAttributes = Microsoft.Maui.Controls.FontAttributes;
using Grid = Microsoft.Maui.Controls.Grid;
using INavigation = Microsoft.Maui.Controls.INavigation;
using Label = Microsoft.Maui.Controls.Label;
using RowDefinition = Microsoft.Maui.Controls.RowDefinition;
using View = Microsoft.Maui.Controls.View;
using PeltaVex.Infrastructure.Models.Base;

#endregion

namespace PeltaVex.Core.ViewModels.CareDocumentation.Management;

public partial class MedicationViewModel:BaseDocumentationViewModel
{
    #region Observable Properties

    /// <summary>
    /// Minimum selected date
    /// </summary>
    [ObservableProperty]
    private DateTime _minSelectedDate;

    /// <summary>
    /// Maximum selected date
    /// </summary>
    [ObservableProperty]
    private DateTime _maxSelectedDate = DateTime.MaxValue; // Use MaxValue to handle infinity

    /// <summary>
    /// Maximum stop selected date
    /// </summary>
    [ObservableProperty]
    private DateTime _maxStopSelectedDate = DateTime.MaxValue; // Use MaxValue to handle infinity

    /// <summary>
    /// Selected start date
    /// </summary>
    [ObservableProperty]
    private DateTime _selectedStartDate;

    /// <summary>
    /// Selected start time
    /// </summary>
    [ObservableProperty]
    private TimeSpan _selectedStartTime;

    /// <summary>
    /// Selected stop date (nullable)
    /// </summary>
    [ObservableProperty]
    private DateTime? _selectedStopDate;

    /// <summary>
    /// Selected stop time (nullable)
    /// </summary>
    [ObservableProperty]
    private TimeSpan? _selectedStopTime;

    /// <summary>
    /// Flag to check if the configuration is editable
    /// </summary>
    [ObservableProperty]
    private bool _canEdit = true;

    /// <summary>
    /// Flag to check if the date is editable
    /// </summary>
    [ObservableProperty]
    private bool _canEditDate;

    /// <summary>
    /// Flag to check if the view is in edit mode
    /// </summary>
    [ObservableProperty]
    private bool _isEditMode;

    /// <summary>
    /// Current medication
    /// </summary>
    [ObservableProperty]
    private Medication _currentMedication;

    #endregion

    #region Private Fields

    /// <summary>
    /// Loads the existing medication by id when the view opens in edit mode.
    /// </summary>
    private readonly IMedicationDataProviderService _medicationDataProviderService;
    /// <summary>
    /// Supplies the material unit whose setting decides CanEditDate.
    /// </summary>
    private readonly IServiceDataProviderService _serviceDataProviderService;  
    #endregion

    #region Constructor

    /// <summary>
    /// Creates a new instance of <see cref="MedicationViewModel"/>.
    /// </summary>
    /// <param name="serviceDataProviderService">Service for retrieving service data, such as material units.</param>
    /// <param name="dataManagerService">Service for managing data synchronization.</param>
    /// <param name="clientDataProviderService">Service for accessing client-related data.</param>
    /// <param name="medicationDataProviderService">Service for accessing medication-related data.</param>
    /// <param name="tallevioDialogService">Service for displaying dialogs within the application.</param>
    /// <param name="navigationService">Service for handling navigation within the application.</param>
    public MedicationViewModel(
        IServiceDataProviderService serviceDataProviderService,
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        IMedicationDataProviderService medicationDataProviderService,
        ITallevioDialogService tallevioDialogService,
        Infrastructure.Interfaces.ITallevioNavigationService navigationService
        ) : base(dataManagerService, clientDataProviderService, tallevioDialogService, navigationService)
    {
        _medicationDataProviderService = medicationDataProviderService;
        _serviceDataProviderService = serviceDataProviderService;
    }

    #endregion

    #region Overridable Methods

    /// <summary>
    /// Async initialization - called by BaseViewModel.Initialize()
    /// </summary>
    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        // Handle navigation parameter
        if (CurrentParameter is MedicationParameter medicationParameter)
        {
            // Without a MedicationParameter none of this block runs, so no medication is created
            // or loaded.
            IsEditMode = medicationParameter.IsEditMode;
            CanEdit = medicationParameter.CanEdit;

            var materialUnit = await _serviceDataProviderService.GetMaterialUnit();
            // Users may change dates only when the helper reports that the material unit does not
            // block it.
            CanEditDate = !MaterialUnitHelper.BlockUserChangeDate(materialUnit);

            if (!medicationParameter.IsEditMode)
            {
                // NEW MODE
                CurrentMedication = new Medication
                {
                    PatientId = CurrentPatientId,
                    EntryHasBeenRead = true,
                    IsNew = true
                };
                
                // A new entry defaults to the current local date and time of day.
                // GetSelectedBeginDate later drops the seconds and fractions from that time.
                SelectedStartDate = DateTime.Now.Date;
                SelectedStartTime = DateTime.Now.TimeOfDay;
            }
            else
            {
                // EDIT MODE
                CurrentMedication = await _medicationDataProviderService.GetMedicationById(medicationParameter.MedicationId);
                
                if (CurrentMedication != null)
                {
                    // CaseId is filled with the loaded medication's own Id in text form.
                    CurrentMedication.CaseId = CurrentMedication.Id.ToString();
                    // The stored begin value is split into a midnight date and a time of day,
                    // which Done recombines.
                    SelectedStartDate = CurrentMedication.BeginDate.Date;
                    SelectedStartTime = CurrentMedication.BeginDate.TimeOfDay;

                    // When no stop value is stored, SelectedStopDate and SelectedStopTime stay
                    // null, and saving then writes DateTime.MaxValue as the stop.
                    if (CurrentMedication.StopDate.HasValue)
                    {
                        // Small delay for stop date initialization
                        await Task.Delay(200);
                        
                        var stopDate = CurrentMedication.StopDate.Value;
                        SelectedStopDate = stopDate.Date;
                        SelectedStopTime = stopDate.TimeOfDay;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Both lifecycle overrides only forward to the base class.
    /// </summary>
    public override async Task ViewAppearing()
    {
        await base.ViewAppearing();
    }

    public override async Task ViewDisappearing()
    {
        await base.ViewDisappearing();
    }

    #endregion
    #region Private Methods

    /// <summary>
    /// Handles the property change event.
    /// </summary>
    private async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }
    #endregion
    /// <summary>
    /// Opens the system browser. It searches for the drug name when one is entered; for a missing
    /// medication or an empty name it opens the start page instead.
    /// </summary>
    [RelayCommand]
    private async Task FindDrug()
    {
        if (!string.IsNullOrEmpty(CurrentMedication?.Drug))
        {
            await Browser.OpenAsync(("https://www.compendium.ch/search?q=" + CurrentMedication.Drug));
        }
        else
        {
            await Browser.OpenAsync(("https://www.compendium.ch"));
        }
    }
    [RelayCommand]
    private async Task Done()
    {
        // Saving needs a loaded or newly created medication; with none, the command quietly does
        // nothing.
        if (CurrentMedication == null)
        {
            return;
        }

        try
        {
            // The saving popup appears before the picker values are copied into the medication, so
            // the whole save happens behind it.
            await ShowDataSavingPopup();
            CurrentMedication.BeginDate = GetSelectedBeginDate();
            CurrentMedication.StopDate = GetSelectedStopDate();
            // IsEditMode, taken from the navigation parameter, decides whether the existing record
            // is updated or a new one is added.
            var syncResult = IsEditMode 
                ? await DataManager.UpdateMedicationAsync(CurrentMedication) 
                : await DataManager.AddNewMedication(CurrentMedication);
            await HideCurrentPopup();
            // The sync result is handled only after the saving popup is hidden.
            await HandleSyncResult(syncResult);
        }
        catch (UnauthorizedException _)
        {
            // An unauthorized response is handed to the base handler instead of the sync-result
            // path.
            await HandleUnauthorizedException();
        }
        finally
        {
            // The popup is also hidden when any other exception occurs; those exceptions still
            // propagate out of the command.
            await HideCurrentPopup();
        }
    }

    /// <summary>
    /// Builds the begin value from the picked day plus whole hours and minutes. For example, a
    /// start time of 09:41:27 becomes 09:41:00 on the chosen day, marked as local time.
    /// </summary>
    private DateTime GetSelectedBeginDate()
    {
        var dateTime = new DateTime(SelectedStartDate.Year, SelectedStartDate.Month, SelectedStartDate.Day,
            SelectedStartTime.Hours, SelectedStartTime.Minutes, 0);
            
        return DateTime.SpecifyKind(dateTime, DateTimeKind.Local);
    }

    /// <summary>
    /// Produces the stop value, using DateTime.MaxValue when no stop date was picked to mean the
    /// medication has no end.
    /// </summary>
    private DateTime GetSelectedStopDate()
    {
        var returnDate = DateTime.MaxValue;

        if (SelectedStopDate.HasValue)
        {
            // Keeps only the calendar day of the picked stop date, starting at midnight.
            DateTime dateTime = new DateTime(SelectedStopDate.Value.Year, SelectedStopDate.Value.Month, SelectedStopDate.Value.Day);

            // The stop time is added only when it is set and positive. A stop time of 14:30 gives
            // 14:30 on the stop day, while a null or zero time leaves it at midnight.
            if (SelectedStopTime.HasValue && SelectedStopTime > TimeSpan.Zero)
            {
                dateTime = dateTime.AddTicks(SelectedStopTime.Value.Ticks);
            }

            // The result is marked as local time, matching the begin value, so both are saved with
            // the same kind.
            returnDate = DateTime.SpecifyKind(dateTime, DateTimeKind.Local);
        }

        return returnDate;
    }
}
