/*
 * Backs a screen that records a new urine test or shows a stored one. InitializeAsync reads the
 * navigation parameter. In Add mode it loads every option list and starts a fresh Urinetest; in
 * Details mode it loads the stored test, marks it read, and builds one-entry lists from its saved
 * values so the pickers can display them. While the view is visible, a PropertyChanged handler
 * pulls a future date or time back to now, but only while editing. Done copies the chosen date,
 * the current staff member and the picker values into the record, saves it through the data
 * manager and broadcasts a list-changed message.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Exceptions;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Parameters;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Core.ViewModels.CareDocumentation.Management;

public partial class UrineTestViewModel : BaseDocumentationViewModel
{
    #region Observable properties

    /// <summary>
    /// Upper bound for the date picker, set to today in Add mode; this class never sets it in
    /// Details mode.
    /// </summary>
    [ObservableProperty] private DateTime _maxSelectedDate;
    /// <summary>
    /// Lower bound for the date picker, set to today only when the material unit blocks date
    /// changes; otherwise this class leaves it at its default.
    /// </summary>
    [ObservableProperty] private DateTime _minSelectedDate;
    /// <summary>
    /// Date and time are held separately; GetSelectedDateTime uses only the date part of this value
    /// and the hours and minutes of SelectedStartTime.
    /// </summary>
    [ObservableProperty] private DateTime _selectedStartDate;
    [ObservableProperty] private TimeSpan _selectedStartTime;

    /// <summary>
    /// Set to true only in ConfigureForAddMode; it gates the future-time clamp and decides which
    /// path OnBackAction takes.
    /// </summary>
    [ObservableProperty] private bool _canEdit;
    /// <summary>
    /// False when MaterialUnitHelper reports that the user may not change the date; together with
    /// Min and Max it pins the picker to today.
    /// </summary>
    [ObservableProperty] private bool _canEditDate;

    #endregion

    #region UrineTest data

    /// <summary>
    /// Assigned during InitializeAsync; in Details mode it can stay null if the lookup returns
    /// nothing, which ConfigureForDetailsMode checks for.
    /// </summary>
    [ObservableProperty] private Urinetest _currentUrineTest = null!;
    private readonly IStaffDataProviderService _staffDataProviderService;
    private readonly IUrinetestDataProviderService _urineTestDataProviderService;
    private readonly IServiceDataProviderService _serviceDataProviderService;
    private readonly ISpinnerDataProviderService _spinnerDataProviderService;

    /// <summary>
    /// In Add mode each list holds the full options from the spinner service; in Details mode every
    /// list except ExpertList holds a single entry built from the stored record.
    /// </summary>
    [ObservableProperty] private ObservableCollection<SpinnerModel> _expertList = [];
    [ObservableProperty] private ObservableCollection<SpinnerModel> _lcList = [];
    [ObservableProperty] private ObservableCollection<SpinnerModel> _nitritList = [];
    [ObservableProperty] private ObservableCollection<SpinnerModel> _phList = [];
    [ObservableProperty] private ObservableCollection<SpinnerModel> _proteinList = [];
    [ObservableProperty] private ObservableCollection<SpinnerModel> _glucoseList = [];
    [ObservableProperty] private ObservableCollection<SpinnerModel> _ketoneList = [];
    [ObservableProperty] private ObservableCollection<SpinnerModel> _urobilinogenList = [];
    [ObservableProperty] private ObservableCollection<SpinnerModel> _bilirubinList = [];
    [ObservableProperty] private ObservableCollection<SpinnerModel> _bloodList = [];
    [ObservableProperty] private ObservableCollection<SpinnerModel> _hemoglobinList = [];

    /// <summary>
    /// AddUrineTest copies a selection into the record only when it is non-null, so an unpicked
    /// field keeps the value the new Urinetest was created with.
    /// </summary>
    [ObservableProperty] private SpinnerModel? _selectedExpert;
    [ObservableProperty] private SpinnerModel? _selectedLc;
    [ObservableProperty] private SpinnerModel? _selectedNitrit;
    [ObservableProperty] private SpinnerModel? _selectedPh;
    [ObservableProperty] private SpinnerModel? _selectedProtein;
    [ObservableProperty] private SpinnerModel? _selectedGlucose;
    [ObservableProperty] private SpinnerModel? _selectedKetone;
    [ObservableProperty] private SpinnerModel? _selectedUrobilinogen;
    [ObservableProperty] private SpinnerModel? _selectedBilirubin;
    [ObservableProperty] private SpinnerModel? _selectedBlood;
    [ObservableProperty] private SpinnerModel? _selectedHemoglobin;

    #endregion

    /// <summary>
    /// Keeps the four services this class uses itself and passes the rest to the base class.
    /// </summary>
    public UrineTestViewModel(
        ISpinnerDataProviderService spinnerDataProviderService,
        IStaffDataProviderService staffDataProviderService,
        IServiceDataProviderService serviceDataProviderService,
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        IUrinetestDataProviderService urinetestDataProviderService,
        ITallevioDialogService tallevioDialogService,
        ITallevioNavigationService navigationService) : base(dataManagerService, clientDataProviderService, tallevioDialogService,
        navigationService)
    {
        _spinnerDataProviderService = spinnerDataProviderService;
        _staffDataProviderService = staffDataProviderService;
        _urineTestDataProviderService = urinetestDataProviderService;
        _serviceDataProviderService = serviceDataProviderService;
    }

    #region Base overrides

    /// <summary>
    /// Detaching before attaching keeps the handler attached once, even if the view appears several
    /// times; a double subscription would clamp twice and show the toast twice.
    /// </summary>
    public override async Task ViewAppearing()
    {
        await base.ViewAppearing();
        PropertyChanged -= UrineTestViewModel_PropertyChanged;
        PropertyChanged += UrineTestViewModel_PropertyChanged;
    }

    public override async Task ViewDisappearing()
    {
        // Detached before the base call so that no date changes made during teardown trigger the
        // clamp or the toast.
        PropertyChanged -= UrineTestViewModel_PropertyChanged;
        await base.ViewDisappearing();
    }

    /// <summary>
    /// Rejects a future date or time while editing. For example, if the user picks 23:59 at 14:00
    /// today, both values are reset to the current moment and a toast is shown.
    /// </summary>
    private void UrineTestViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SelectedStartDate) || e.PropertyName == nameof(SelectedStartTime))
        {
            var now = DateTime.Now;
            if (GetSelectedDateTime() > now && CanEdit)
            {
                // The handler is detached during the reset because assigning SelectedStartDate and
                // SelectedStartTime raises PropertyChanged again and would re-enter this method.
                PropertyChanged -= UrineTestViewModel_PropertyChanged;
                // DateTime.Now carries a time of day here too, but GetSelectedDateTime reads only
                // its date part.
                SelectedStartDate = DateTime.Now;
                SelectedStartTime = DateTime.Now.TimeOfDay;
                PropertyChanged += UrineTestViewModel_PropertyChanged;

                DialogService.ShowToast(AppResources.toast_featureTime);
            }
        }
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        // Any other parameter type leaves the view model in its default state: no lists, no record
        // and CanEdit false.
        if (CurrentParameter is UrineTestParameter parameter)
        {
            Mode = parameter.Mode;

            if (Mode == CareDocumentsViewMode.Add)
            {
                var materialUnit = await _serviceDataProviderService.GetMaterialUnit();
                // The material unit decides whether the user may choose a test date other than
                // today.
                CanEditDate = !MaterialUnitHelper.BlockUserChangeDate(materialUnit);

                if (!CanEditDate)
                {
                    MinSelectedDate = DateTime.Now.Date;
                }

                // Always capped at today, so together with the clamp handler no future date can be
                // saved.
                MaxSelectedDate = DateTime.Now.Date;
                await ConfigureForAddMode();
            }
            else if (Mode == CareDocumentsViewMode.Details)
            {
                await ConfigureForDetailsMode(parameter.UrineTestId);
            }
        }
    }

    #endregion

    #region Add & Details mode

    private async Task ConfigureForAddMode()
    {
        // The option lists are loaded before the record exists and before CanEdit turns on.
        await UpdateAllLists();

        CanEdit = true;
        // The record starts as new and already read; PatientId comes from the base class's current
        // patient.
        CurrentUrineTest = new Urinetest
        {
            PatientId = CurrentPatientId,
            EntryHasBeenRead = true,
            IsNew = true
        };

        SelectedStartDate = DateTime.Now;
        SelectedStartTime = DateTime.Now.TimeOfDay;
    }

    /// <summary>
    /// Read-only view of a stored test; CanEdit stays false, so the stored date is shown unclamped
    /// even if it lies in the future.
    /// </summary>
    private async Task ConfigureForDetailsMode(int urineTestId)
    {
        CurrentUrineTest = await _urineTestDataProviderService.GetUrinetestById(urineTestId);

        if (CurrentUrineTest != null)
        {
            // The first time a test is opened, it is marked read, saved through the data manager,
            // and a message is sent so that listening urine-test lists can refresh.
            if (!CurrentUrineTest.EntryHasBeenRead)
            {
                CurrentUrineTest.EntryHasBeenRead = true;
                await DataManager.UpdateUrineTest(CurrentUrineTest);
                TallevioMessagingService.Send(new UrinetestlistChangedMessage(this));
            }

            SelectedStartDate = CurrentUrineTest.Testdate;
            SelectedStartTime = CurrentUrineTest.Testdate.TimeOfDay;

            var expertList = await _spinnerDataProviderService.GetUrinetestExpertList();

            // Only the expert list is loaded in full, because its selection is matched by ExpertId
            // and not by text.
            ExpertList = CheckSpinnerList(expertList);
            // Each stored value is wrapped as the only entry, with Id 0, so that its picker has an
            // item to select and display.
            LcList = new ObservableCollection<SpinnerModel>([new SpinnerModel
                { Designation = CurrentUrineTest.Lc, Id = 0 }]);
            NitritList = new ObservableCollection<SpinnerModel>([new SpinnerModel
                { Designation = CurrentUrineTest.Nitrit, Id = 0 }]);
            PhList = new ObservableCollection<SpinnerModel>([new SpinnerModel
                { Designation = CurrentUrineTest.Ph, Id = 0 }]);
            ProteinList = new ObservableCollection<SpinnerModel>([new SpinnerModel
                { Designation = CurrentUrineTest.Protein, Id = 0 }]);

            GlucoseList = new ObservableCollection<SpinnerModel>([new SpinnerModel
                { Designation = CurrentUrineTest.Glucose, Id = 0 }]);

            KetoneList = new ObservableCollection<SpinnerModel>([new SpinnerModel
                { Designation = CurrentUrineTest.Ketone, Id = 0 }]);

            UrobilinogenList = new ObservableCollection<SpinnerModel>([
                new SpinnerModel { Designation = CurrentUrineTest.Urobilinogen, Id = 0 }
            ]);

            BilirubinList = new ObservableCollection<SpinnerModel>([
                new SpinnerModel { Designation = CurrentUrineTest.Bilirubin, Id = 0 }
            ]);

            BloodList = new ObservableCollection<SpinnerModel>([new SpinnerModel
                { Designation = CurrentUrineTest.Blood, Id = 0 }]);

            HemoglobinList = new ObservableCollection<SpinnerModel>([
                new SpinnerModel { Designation = CurrentUrineTest.Hemoglobin, Id = 0 }
            ]);

            // If no loaded expert has the stored ExpertId, SelectedExpert stays null.
            SelectedExpert = ExpertList?.FirstOrDefault(e => e.Id == CurrentUrineTest.ExpertId);
            SelectedLc = LcList?.FirstOrDefault();
            SelectedNitrit = NitritList?.FirstOrDefault();
            SelectedPh = PhList?.FirstOrDefault();
            SelectedProtein = ProteinList?.FirstOrDefault();
            SelectedGlucose = GlucoseList?.FirstOrDefault();
            SelectedKetone = KetoneList?.FirstOrDefault();
            SelectedUrobilinogen = UrobilinogenList?.FirstOrDefault();
            SelectedBilirubin = BilirubinList?.FirstOrDefault();
            SelectedBlood = BloodList?.FirstOrDefault();
            SelectedHemoglobin = HemoglobinList?.FirstOrDefault();
        }
    }

    /// <summary>
    /// Fetches all eleven lists one after another and passes each through the base class's
    /// CheckSpinnerList before assigning it.
    /// </summary>
    private async Task UpdateAllLists()
    {
        var expertList = await _spinnerDataProviderService.GetUrinetestExpertList();
        var lcList = await _spinnerDataProviderService.GetUrinetestLcList();
        var nitritList = await _spinnerDataProviderService.GetUrinetestNitritList();
        var phList = await _spinnerDataProviderService.GetUrinetestPhList();
        var proteinList = await _spinnerDataProviderService.GetUrinetestProteinList();
        var glucoseList = await _spinnerDataProviderService.GetUrinetestGlucoseList();
        var ketoneList = await _spinnerDataProviderService.GetUrinetestKetoneList();
        var urobilinogenList = await _spinnerDataProviderService.GetUrinetestUrobilinogenList();
        var bilirubinList = await _spinnerDataProviderService.GetUrinetestBilirubinList();
        var bloodList = await _spinnerDataProviderService.GetUrinetestBloodList();
        var hemoglobinList = await _spinnerDataProviderService.GetUrinetestHemoglobinList();

        ExpertList = CheckSpinnerList(expertList);
        LcList = CheckSpinnerList(lcList);
        NitritList = CheckSpinnerList(nitritList);
        PhList = CheckSpinnerList(phList);
        ProteinList = CheckSpinnerList(proteinList);
        GlucoseList = CheckSpinnerList(glucoseList);
        KetoneList = CheckSpinnerList(ketoneList);
        UrobilinogenList = CheckSpinnerList(urobilinogenList);
        BilirubinList = CheckSpinnerList(bilirubinList);
        BloodList = CheckSpinnerList(bloodList);
        HemoglobinList = CheckSpinnerList(hemoglobinList);
    }

    #endregion

    #region Commands

    /// <summary>
    /// Acts only in Add mode; in Details mode the command does nothing.
    /// </summary>
    [RelayCommand]
    public async Task Done()
    {
        if (Mode == CareDocumentsViewMode.Add)
            await AddUrineTest();
    }

    public async Task AddUrineTest()
    {
        try
        {
            // The saving popup is hidden both before the result is handled and in finally, so it
            // also closes on the exception path.
            await ShowDataSavingPopup();

            // Stays NoOperation unless the Add branch runs, and that value is then passed to
            // HandleSyncResult.
            var result = SyncResult.NoOperation;

            if (Mode == CareDocumentsViewMode.Add)
            {
                // The seconds are dropped, so the saved time is whole minutes.
                CurrentUrineTest.Testdate = GetSelectedDateTime();

                var currentStaff = await _staffDataProviderService.GetCurrentStaff();
                // If no current staff member is found, StaffId and Initials keep whatever the
                // record already held.
                if (currentStaff != null)
                {
                    CurrentUrineTest.StaffId = currentStaff.Id;
                    CurrentUrineTest.Initials = currentStaff.Nickname;
                }

                if (SelectedExpert != null) CurrentUrineTest.ExpertId = SelectedExpert.Id;
                if (SelectedLc != null) CurrentUrineTest.Lc = SelectedLc.Designation;
                if (SelectedNitrit != null) CurrentUrineTest.Nitrit = SelectedNitrit.Designation;
                if (SelectedPh != null) CurrentUrineTest.Ph = SelectedPh.Designation;
                if (SelectedProtein != null) CurrentUrineTest.Protein = SelectedProtein.Designation;
                if (SelectedGlucose != null) CurrentUrineTest.Glucose = SelectedGlucose.Designation;
                if (SelectedKetone != null) CurrentUrineTest.Ketone = SelectedKetone.Designation;
                if (SelectedUrobilinogen != null) CurrentUrineTest.Urobilinogen = SelectedUrobilinogen.Designation;
                if (SelectedBilirubin != null) CurrentUrineTest.Bilirubin = SelectedBilirubin.Designation;
                if (SelectedBlood != null) CurrentUrineTest.Blood = SelectedBlood.Designation;
                if (SelectedHemoglobin != null) CurrentUrineTest.Hemoglobin = SelectedHemoglobin.Designation;

                result = await DataManager.AddNewUrinetest(CurrentUrineTest);
                // Sent whatever result AddNewUrinetest returns.
                TallevioMessagingService.Send(new UrinetestlistChangedMessage(this));
            }

            await HideCurrentPopup();
            await HandleSyncResult(result, null);
        }
        catch (UnauthorizedException)
        {
            await HandleUnauthorizedException();
        }
        finally
        {
            await HideCurrentPopup();
        }
    }

    /// <summary>
    /// Combines the picker date with the picker time as a Local DateTime. For example, a chosen
    /// time of 09:41:37.5 yields 09:41:00 on the selected day. Because the seconds are truncated, a
    /// value set to the current moment is never later than DateTime.Now.
    /// </summary>
    private DateTime GetSelectedDateTime()
    {
        return new DateTime(
            SelectedStartDate.Year,
            SelectedStartDate.Month,
            SelectedStartDate.Day,
            SelectedStartTime.Hours,
            SelectedStartTime.Minutes,
            0,
            DateTimeKind.Local);
    }

    /// <summary>
    /// An editable screen goes through the base class's back handling, called here with no
    /// argument; a read-only screen closes directly.
    /// </summary>
    public override async Task OnBackAction(Action? closeCanceledAction = null)
    {
        if (CanEdit)
        {
            await base.OnBackAction();
        }
        else
        {
            await Close();
        }
    }

    #endregion
}
