/*
 * Drives the vital values screen for the current client: pulse, temperature, blood pressure, blood
 * sugar, weight, height and four picker values, either entered as a new entry or shown read-only.
 * The Weight and Height setters copy their text into CurrentVitalValues and recompute Bmi whenever
 * both are filled. InitializeAsync picks the path from a VitalValuesParameter: Add loads the four
 * picker lists and presets the current minute, while Details loads one stored entry and its
 * designations. A change of date or time clamps a future moment while CanEdit is true, and Done
 * writes the entry through the data manager only in Add mode.
 */
using System.Collections.ObjectModel;
using System.Globalization;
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
/// View model for recording the client's vital values, including weight and height with a
/// body-mass index computed as either changes (Mode Add), and for showing one entry read-only
/// with its looked-up designations, marking it read on first open (Mode Details).
/// </summary>
public partial class VitalValuesViewModel : BaseDocumentationViewModel
{
    #region ViewModel Properties

    /// <summary>
    /// Set true only in the Add branch of InitializeAsync; it gates the future-time check.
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
    /// Holds the values bound to the form; Weight and Height write into it, and after ShowDetails
    /// replaces it the setters write into the loaded instance.
    /// </summary>
    [ObservableProperty]
    private VitalValues _currentVitalValues = new();

    /// <summary>
    /// Text parsed in invariant culture, with a dot as decimal separator; when Height is also
    /// filled, Bmi is recomputed, so weight 70 and height 175 give 70 / (1.75 × 1.75) = 22.857…,
    /// shown as "22.86".
    /// </summary>
    public string Weight
    {
        get => _weight;
        set
        {
            _weight = value;
            CurrentVitalValues.Weight = value;
            OnPropertyChanged();

            // Only the emptiness of the other value is checked here; text that does not parse
            // throws inside the try.
            if (!string.IsNullOrEmpty(Height))
            {
                try
                {
                    var weight = double.Parse(Weight, CultureInfo.InvariantCulture);
                    var height = double.Parse(Height, CultureInfo.InvariantCulture) / 100;
                    Bmi = Math.Round(weight / (height * height), 2).ToString("0.00", CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    // A failed parse is only logged to the console, so Bmi keeps its previous
                    // value rather than being cleared.
                    Console.WriteLine("Unable to calculate BMI: " + ex.Message);
                }
            }
        }
    }

    /// <summary>
    /// Height is taken as centimetres and divided by 100 for the formula; the setter mirrors
    /// Weight's with the roles swapped.
    /// </summary>
    public string Height
    {
        get => _height;
        set
        {
            _height = value;
            CurrentVitalValues.Height = value;
            OnPropertyChanged();

            if (!string.IsNullOrEmpty(Weight))
            {
                try
                {
                    var weight = double.Parse(Weight, CultureInfo.InvariantCulture);
                    var height = double.Parse(Height, CultureInfo.InvariantCulture) / 100;
                    Bmi = Math.Round(weight / (height * height), 2).ToString("0.00", CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Unable to calculate BMI: " + ex.Message);
                }
            }
        }
    }

    /// <summary>
    /// Null until Weight and Height have both been filled; it is only set by the two setters.
    /// </summary>
    [ObservableProperty]
    private string _bmi;

    /// <summary>
    /// Placeholders with a blank designation; Done sends each selection's Id, or 0 when the
    /// selection is null.
    /// </summary>
    [ObservableProperty]
    private SpinnerModel _selectedBowelMovement = new SpinnerModel() { Designation = "" };

    [ObservableProperty]
    private SpinnerModel _selectedVitalReserve1 = new SpinnerModel() { Designation = "" };

    [ObservableProperty]
    private SpinnerModel _selectedVitalReserve2 = new SpinnerModel() { Designation = "" };

    [ObservableProperty]
    private SpinnerModel _selectedVitalReserve3 = new SpinnerModel() { Designation = "" };

    /// <summary>
    /// Filled by UpdateLists in Add mode, or replaced by one-entry lists in ShowDetails.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<SpinnerModel> _bowelMovementList = [];

    [ObservableProperty]
    private ObservableCollection<SpinnerModel> _vitalReserve1List = [];

    [ObservableProperty]
    private ObservableCollection<SpinnerModel> _vitalReserve2List = [];

    [ObservableProperty]
    private ObservableCollection<SpinnerModel> _vitalReserve3List = [];
    #endregion

    #region ViewModel Variables

    /// <summary>
    /// Backing fields start empty, not null, so the other setter's emptiness check skips the BMI
    /// until both have values.
    /// </summary>
    private string _weight = "";

    private string _height = "";
    #endregion

    private readonly ISpinnerDataProviderService _spinnerDataProviderService;
    private readonly IStaffDataProviderService _staffDataProviderService;
    private readonly IVitalValuesDataProviderService _vitalValuesDataProviderService;

    public VitalValuesViewModel(
        ISpinnerDataProviderService spinnerDataProviderService,
        IStaffDataProviderService staffDataProviderService,
        IVitalValuesDataProviderService vitalValuesDataProviderService,
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
    {
        _spinnerDataProviderService = spinnerDataProviderService;
        _staffDataProviderService = staffDataProviderService;
        _vitalValuesDataProviderService = vitalValuesDataProviderService;
    }

    /// <summary>
    /// Lists are filled before the date is set to now, which is never in the future and so shows
    /// no toast.
    /// </summary>
    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        // Without a VitalValuesParameter, initialization ends here with empty lists and CanEdit
        // false.
        if (CurrentParameter is not VitalValuesParameter parameter)
        {
            return;
        }

        Mode = parameter.Mode;
        if (Mode == CareDocumentsViewMode.Add)
        {
            await UpdateLists();
            // Lowered to today only in Add mode; details keep DateTime.MaxValue.
            MaxSelectedDate = DateTime.Now.Date;
            CanEdit = true;
            SelectedStartDate = DateTime.Now.Date;
            SelectedStartTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 0);
        }
        else
        {
            // Details never load the full picker lists, only the designations of the stored ids.
            await ShowDetails(parameter.VirtalValuesId);
        }
    }

    /// <summary>
    /// gets the lists for the spinners from the spinner data provider; an empty list gets a
    /// default entry
    /// </summary>
    private async Task UpdateLists()
    {
        BowelMovementList = CheckSpinnerList(await _spinnerDataProviderService.GetBowelMovementVitalvalues());
        VitalReserve1List = CheckSpinnerList(await _spinnerDataProviderService.GetReserve1Vitalvalues());
        VitalReserve2List = CheckSpinnerList(await _spinnerDataProviderService.GetReserve2Vitalvalues());
        VitalReserve3List = CheckSpinnerList(await _spinnerDataProviderService.GetReserve3Vitalvalues());
    }

    /// <summary>
    /// Shows one entry by id: CanEdit stays false, and each picker gets a one-entry list with
    /// the stored designation.
    /// </summary>
    private async Task ShowDetails(int vitalValuesId)
    {
        CurrentVitalValues = await _vitalValuesDataProviderService.GetVitalValuesById(vitalValuesId);
        SelectedStartDate = CurrentVitalValues.Date.Date;
        SelectedStartTime = CurrentVitalValues.Date.TimeOfDay;
        // Weight is assigned before Height; on a fresh view model _height is still empty during
        // the first assignment, so the Height setter is the one that computes Bmi.
        Weight = CurrentVitalValues.Weight;
        Height = CurrentVitalValues.Height;

        // The ById lookups give an entry with an empty designation for an id that is not listed.
        BowelMovementList = [await _spinnerDataProviderService.GetBowelmovementVitalvalueById(CurrentVitalValues.BowelMovement)];
        VitalReserve1List = [await _spinnerDataProviderService.GetVitalReserve1VitalvalueById(CurrentVitalValues.VitalReserve1)];
        VitalReserve2List = [await _spinnerDataProviderService.GetVitalReserve2VitalvalueById(CurrentVitalValues.VitalReserve2)];
        VitalReserve3List = [await _spinnerDataProviderService.GetVitalReserve3VitalvalueById(CurrentVitalValues.VitalReserve3)];
        // Each selection points at the single entry of its list, so the picker shows the stored
        // designation.
        SelectedBowelMovement = BowelMovementList[0];
        SelectedVitalReserve1 = VitalReserve1List[0];
        SelectedVitalReserve2 = VitalReserve2List[0];
        SelectedVitalReserve3 = VitalReserve3List[0];

        // The update and the list message happen only on the first open, while the read flag is
        // still false.
        if (!CurrentVitalValues.EntryHasBeenRead)
        {
            CurrentVitalValues.EntryHasBeenRead = true;

            await DataManager.UpdateVitalValues(CurrentVitalValues);
            TallevioMessagingService.Send(new VitalvalueslistChangedMessage(this));
        }
    }

    partial void OnSelectedStartDateChanged(DateTime value) => CheckFutureTime();

    partial void OnSelectedStartTimeChanged(TimeSpan value) => CheckFutureTime();

    /// <summary>
    /// Times in the future are replaced by the current minute without seconds and a toast is
    /// shown; earlier times stay as given.
    /// </summary>
    private void CheckFutureTime()
    {
        var now = DateTime.Now;
        // Minute precision: 10:30 picked at 10:30:45 becomes 10:30:00 and is kept, while 10:31 at
        // that moment is replaced.
        if (CanEdit && GetSelectedDateTime() > now)
        {
            // Time goes first, then date; each assignment re-enters this method through its change
            // hook.
            SelectedStartTime = new TimeSpan(now.Hour, now.Minute, 0);
            SelectedStartDate = now.Date;
            DialogService.ShowToast(AppResources.toast_featureTime);
        }
    }

    /// <summary>
    /// Combines the chosen day with hours and minutes only; seconds from a stored TimeOfDay are
    /// dropped.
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

        // Local kind marks the picked time as local wall-clock time for the data manager.
        var date = DateTime.SpecifyKind(GetSelectedDateTime(), DateTimeKind.Local);

        try
        {
            await ShowDataSavingPopup();
            var currentStaff = await _staffDataProviderService.GetCurrentStaff();
            // Positional arguments must follow AddNewVitalValues' parameter order; Height is
            // sent as entered and Bmi is not sent.
            var syncResult = await DataManager.AddNewVitalValues(CurrentClient, currentStaff,
                    date, CurrentVitalValues.Pulse, CurrentVitalValues.PulseBem, CurrentVitalValues.Temperature, CurrentVitalValues.TemperatureBem,
                    CurrentVitalValues.BloodpressureSys, CurrentVitalValues.BloodpressureDia, CurrentVitalValues.BloodpressureBem,
                    CurrentVitalValues.Bloodsugar, CurrentVitalValues.BloodsugarBem, Weight, CurrentVitalValues.WeightBem, Height,
                    SelectedBowelMovement?.Id ?? 0, SelectedVitalReserve1?.Id ?? 0, SelectedVitalReserve2?.Id ?? 0, SelectedVitalReserve3?.Id ?? 0,
                    CurrentVitalValues.VitalReserveBem, string.Empty, string.Empty, string.Empty);
            // Sent before HideCurrentPopup and HandleSyncResult, so lists refresh whatever the
            // sync outcome.
            TallevioMessagingService.Send(new VitalvalueslistChangedMessage(this));
            await HideCurrentPopup();
            await HandleSyncResult(syncResult);
        }
        catch (UnauthorizedException)
        {
            // Closes the saving popup opened before the failed call, then lets the base class
            // handle the unauthorized case.
            await HideCurrentPopup();
            await HandleUnauthorizedException();
        }
    }
}
