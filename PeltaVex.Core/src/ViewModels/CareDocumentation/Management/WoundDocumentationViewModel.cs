/*
 * Backs a form that records, edits or shows one wound entry of the current patient, together with
 * the progress report whose photos belong to it. InitializeAsync loads the current staff member
 * and every choice list first. Then, by the mode in the navigation parameter, it either prepares
 * an empty form with a fresh progress report, or copies the passed entry into the form fields; in
 * details mode it also loads the stored report and marks the entry read. Done validates the form
 * and calls AddWounddocu, which builds a new entry, or SaveWoundDocu, which writes the form back
 * into the passed entry. Both then stamp the progress report with the entry's time, store entry
 * and report, register the attachments and upload. CheckSelectedTime keeps the chosen date and
 * time from running past the current minute whenever either picker changes.
 */
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Extensions;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.Models.Parameters;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Exceptions;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Popup;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Core.ViewModels.CareDocumentation.Management;

/// <summary>
/// A wound entry of the current patient with the progress report (photos) that goes with it:
/// Add records a new wound, Edit saves a new version of an entry (a copy opened from the list),
/// Details shows an entry read-only and marks it read.
/// </summary>
public partial class WoundDocumentationViewModel : BaseDocumentationViewModel
	{
		/// <summary>
		/// The format of HealingDate, written and parsed back with it.
		/// </summary>
		private const string DATE_TIME_FORMAT = "dd.MM.yyyy HH:mm";

		private readonly IAttachmentsService _attachmentsService;
		private readonly ISpinnerDataProviderService _spinnerDataProviderService;
		private readonly IProgressDataProviderService _progressDataProviderService;
		private readonly IStaffDataProviderService _staffDataProviderService;
		private readonly IExportDataService _exportDataService;
		/// <summary>
		/// Loaded at the start of InitializeAsync. When it is null, new entries and reports get
		/// StaffId 0 and null initials.
		/// </summary>
		private Staff _currentStaff;
		/// <summary>
		/// The entry passed in for Edit and Details, and the same object that
		/// CurrentWoundDocumentation holds. SetupWoundDocu writes the form into it in place and
		/// returns it.
		/// </summary>
		private WoundDocu _woundDocu;
		private WoundDocumentationParameter _editWoundDocuParameter;
		private WoundDocuEditMode _editMode;
		/// <summary>
		/// Re-entry guard for CheckSelectedTime. While it is set, that method returns at once.
		/// </summary>
		private bool _isCheckingTime;

	    /// <summary>
	    /// Pain and infection are saved as the numbers 1 or 0. IsUnterminierung, IsTasche and
	    /// recurrence are saved as the strings "1" or "0". FillFromWoundDocu reads each back with
	    /// the matching comparison.
	    /// </summary>
	    private bool _isPainSelected;
	    private bool _isInfectionSelected;
	    private bool _isUnterminierung;
	    private bool _isTasche;

		private bool _isRecurrence;
		private string _woundDuration;
		/// <summary>
		/// Free text expected in DATE_TIME_FORMAT. ValidateHealingDate checks it when saving, and
		/// GetHealingDate turns it into a DateTime only then.
		/// </summary>
		private string _healingDate;
		private string _originComment;
		private string _area;
		private string _areaUnit;
	    /// <summary>
	    /// Width and length are saved as the entry's WoundPosX and WoundPosY, in that order, and
	    /// read back from those two fields.
	    /// </summary>
	    private double _woundWidth;
		private double _woundLength;
		private string _depth;
		private string _ext3;
		private string _depthUnit;
		private string _nekrose;
		private string _granulationst;
		private string _others;
		private string _fistula;
		private string _woundbedComment;
		private string _woundEdgeComment;
		private string _bandageChangeInterval;

		/// <summary>
		/// Built in InitializeAsync with two items keyed 0 and 1. The chosen item's Key is what the
		/// entry's WoundType stores.
		/// </summary>
		private List<AddServiceCategoryFilter> _woundtypeItems;
		private AddServiceCategoryFilter _selectedWoundtype;

		/// <summary>
		/// Seeds CurrentProgress.Images in CreateNewProgress.
		/// </summary>
		private List<ImageDocument> _images = new List<ImageDocument>();
		/// <summary>
		/// These start as placeholders with an empty designation rather than null, so the form
		/// shows blank text and saving reads their default Id. The localisation placeholder's Nr is
		/// unset, which IsWoundDocuDataValid counts as no localisation chosen. FillFromWoundDocu
		/// replaces a placeholder only when the saved value is found in its list.
		/// </summary>
		private SpinnerModel _selectedOrigin = new SpinnerModel { Designation = "" };
		private SpinnerModel _selectedHealedStatus = new SpinnerModel { Designation = "" };
		private SpinnerModel _selectedLocalisation = new SpinnerModel { Designation = "" };

		/// <summary>
		/// Each picker below keeps its choice as designation text. That text, not an id, is what
		/// the entry stores and what FillFromWoundDocu puts back.
		/// </summary>
		private string _selectedClassificationDesignation = string.Empty;
		private string _selectedExsudationDesignation = string.Empty;
		private string _selectedWoundOdorDesignation = string.Empty;
		private string _selectedPeriwoundDesignation = string.Empty;
		private string _selectedWoundCleaningDesignation = string.Empty;
		private string _selectedSkinProtectionDesignation = string.Empty;
		private string _selectedWoundFillerDesignation = string.Empty;
		private string _selectedWoundAreaDesignation = string.Empty;
		private string _selectedWoundDressingDesignation = string.Empty;
		private string _selectedBandageDesignation = string.Empty;
		private string _selectedVacuumDesignation = string.Empty;
		private string _selectedNutritionalCounselingDesignation = string.Empty;
		private string _selectedWoundArtDesignation = string.Empty;
		private string _selectedWoundStadiumDesignation = string.Empty;
		private string _selectedExsudatDesignation = string.Empty;
		private string _selectedWoundEdgeDesignation = string.Empty;
		private string _selectedScaleDesignation = string.Empty;
		private string _selectedPainValueDesignation = string.Empty;
		private string _selectedExudateAmountDesignation = string.Empty;
		private string _selectedWoundMoisteningDesignation = string.Empty;
		private string _selectedEdgeProtectionDesignation = string.Empty;


		/// <summary>
		/// Filled by UpdateLists. After CheckSpinnerList each list holds at least one item, because
		/// a null or empty result is replaced by one blank item.
		/// </summary>
		[ObservableProperty] private List<SpinnerModel> _originList;
		[ObservableProperty] private List<SpinnerModel> _localisationList;
		[ObservableProperty] private List<SpinnerModel> _woundArtList;
		[ObservableProperty] private List<SpinnerModel> _stadiumList;
		[ObservableProperty] private List<SpinnerModel> _classificationList;
		[ObservableProperty] private List<SpinnerModel> _exsudationList;
		[ObservableProperty] private List<SpinnerModel> _exsudatList;
		[ObservableProperty] private List<SpinnerModel> _woundOdorList;
		[ObservableProperty] private List<SpinnerModel> _periwoundList;
		[ObservableProperty] private List<SpinnerModel> _woundEdgeList;
		[ObservableProperty] private List<SpinnerModel> _woundCleaningList;
		[ObservableProperty] private List<SpinnerModel> _skinProtectionList;
		[ObservableProperty] private List<SpinnerModel> _woundFillerList;
		[ObservableProperty] private List<SpinnerModel> _woundAreaList;
		[ObservableProperty] private List<SpinnerModel> _woundDressingList;
		[ObservableProperty] private List<SpinnerModel> _bandageList;
		[ObservableProperty] private List<SpinnerModel> _vacuumList;
		[ObservableProperty] private List<SpinnerModel> _nutritionalCounselingList;
		[ObservableProperty] private List<SpinnerModel> _healedStatusList;
		[ObservableProperty] private List<SpinnerModel> _scaleList;
		[ObservableProperty] private List<SpinnerModel> _painValueList;
		[ObservableProperty] private List<SpinnerModel> _exudateAmountList;
		[ObservableProperty] private List<SpinnerModel> _woundMoisteningList;

		/// <summary>
		/// Picker bounds set in InitializeAsync. The upper bound is today's date, so any later
		/// moment within today is left to CheckSelectedTime.
		/// </summary>
		[ObservableProperty] private DateTime _maxSelectedDate;
		[ObservableProperty] private DateTime _minSelectedDate;
		/// <summary>
		/// Every change to either of these two values runs CheckSelectedTime through the generated
		/// partial callbacks below.
		/// </summary>
		[ObservableProperty] private DateTime _selectedStartDate;
		[ObservableProperty] private TimeSpan _selectedStartTime;

		/// <summary>
		/// False in the details mode: the entry is shown, not changed.
		/// </summary>
		[ObservableProperty] private bool _canEdit;

		/// <summary>
		/// The entry shown or edited (Edit, Details); a new one is built from the form on saving.
		/// </summary>
		[ObservableProperty] private WoundDocu _currentWoundDocumentation;

	    /// <summary>
	    /// These four setters skip unchanged values themselves and raise PropertyChanged. The
	    /// string properties further down either go through SetProperty, which skips equal values,
	    /// or raise PropertyChanged on every assignment.
	    /// </summary>
	    public bool IsPainSelected
	    {
	        get => _isPainSelected;
	        set
	        {
	            if (value == _isPainSelected) { return; }
	            _isPainSelected = value;
	            OnPropertyChanged(nameof(IsPainSelected));
	        }
	    }

	    public bool IsInfectionSelected
	    {
	        get => _isInfectionSelected;
	        set
	        {
	            if (value == _isInfectionSelected) { return; }
	            _isInfectionSelected = value;
	            OnPropertyChanged(nameof(IsInfectionSelected));
	        }
	    }

	    public bool IsUnterminierung
	    {
	        get => _isUnterminierung;
	        set
	        {
	            if (value == _isUnterminierung) { return; }
	            _isUnterminierung = value;
	            OnPropertyChanged(nameof(IsUnterminierung));
	        }
	    }

	    public bool IsTasche
	    {
	        get => _isTasche;
	        set
	        {
	            if (value == _isTasche) { return; }
	            _isTasche = value;
	            OnPropertyChanged(nameof(IsTasche));
	        }
	    }

        /// <summary>
        /// The inequality check repeats what SetProperty already does, since SetProperty leaves an
        /// equal value alone and raises nothing.
        /// </summary>
        public bool IsRecurrence
		{
			get => _isRecurrence;
			set { if (value != _isRecurrence) SetProperty(ref _isRecurrence, value); }
		}

		public string WoundDuration
		{
			get => _woundDuration;
			set { if (value != _woundDuration) SetProperty(ref _woundDuration, value); }
		}

		/// <summary>
		/// Assigning does not parse the text. A value in the wrong format is caught only when Done
		/// validates, and it blocks saving.
		/// </summary>
		public string HealingDate
		{
			get => _healingDate;
			set => SetProperty(ref _healingDate, value);
		}

		/// <summary>
		/// Raises PropertyChanged on every assignment, even when the value is the same.
		/// </summary>
		public string OriginComment
		{
			get => _originComment;
			set {
				_originComment = value;
				OnPropertyChanged(nameof(OriginComment));
			}
		}

		public string Area
		{
			get => _area;
			set
			{
				_area = value;

				OnPropertyChanged(nameof(Area));
			}
		}

		/// <summary>
		/// Set to "mm" for a new entry in InitializeAsync; for Edit and Details it comes from the
		/// entry.
		/// </summary>
		public string AreaUnit
		{
			get => _areaUnit;
			set => SetProperty(ref _areaUnit, value);
		}

	    public double WoundWidth
	    {
	        get => _woundWidth;
	        set => SetProperty(ref _woundWidth, value);
	    }

		public double WoundLength
		{
			get => _woundLength;
			set => SetProperty(ref _woundLength, value);
		}

		public string Depth
		{
			get => _depth;
			set
			{
				_depth = value;

				OnPropertyChanged(nameof(Depth));
			}
		}

		public string Ext3
		{
			get => _ext3;
			set
			{
				_ext3 = value;

				OnPropertyChanged(nameof(Ext3));
			}
		}

		public string DepthUnit
		{
			get => _depthUnit;
			set
			{
				_depthUnit = value;

				OnPropertyChanged(nameof(DepthUnit));
			}
		}

		public string Nekrose
		{
			get => _nekrose;
			set
			{
				_nekrose = value;

				OnPropertyChanged(nameof(Nekrose));
			}
		}

		public string GranulationSt
		{
			get => _granulationst;
			set
			{
				_granulationst = value;

				OnPropertyChanged(nameof(GranulationSt));
			}
		}

		public string Others
		{
			get => _others;
			set
			{
				_others = value;

				OnPropertyChanged(nameof(Others));
			}
		}

		public string Fistula
		{
			get => _fistula;
			set => SetProperty(ref _fistula, value);
		}

		public string WoundbedComment
		{
			get => _woundbedComment;
			set => SetProperty(ref _woundbedComment, value);
		}

		public string WoundEdgeComment
		{
			get => _woundEdgeComment;
			set => SetProperty(ref _woundEdgeComment, value);
		}

		public string BandageChangeInterval
		{
			get => _bandageChangeInterval;
			set => SetProperty(ref _bandageChangeInterval, value);
		}

		/// <summary>
		/// Only its Id is saved, as the entry's Origin; a null selection saves 0.
		/// </summary>
		public SpinnerModel SelectedOrigin
		{
			get => _selectedOrigin;
			set
			{
				_selectedOrigin = value;

				OnPropertyChanged(nameof(SelectedOrigin));
			}
		}

		/// <summary>
		/// Only its designation is saved, as WoundHealing. A saved status is therefore found again
		/// by comparing that text with the items of HealedStatusList.
		/// </summary>
		public SpinnerModel SelectedHealedStatus
		{
			get => _selectedHealedStatus;
			set => SetProperty(ref _selectedHealedStatus, value);
		}

		/// <summary>
		/// Its Nr decides whether the form is valid and which spot the body map marks. Its Id is
		/// what the entry stores as Localisation.
		/// </summary>
		public SpinnerModel SelectedLocalisation
		{
			get => _selectedLocalisation;
			set
			{
				_selectedLocalisation = value;

				OnPropertyChanged(nameof(SelectedLocalisation));
			}
		}

		public string SelectedClassificationDesignation
		{
			get => _selectedClassificationDesignation;
			set => SetProperty(ref _selectedClassificationDesignation, value);
		}

		public string SelectedExsudationDesignation
		{
			get => _selectedExsudationDesignation;
			set => SetProperty(ref _selectedExsudationDesignation, value);
		}

		public string SelectedWoundOdorDesignation
		{
			get => _selectedWoundOdorDesignation;
			set => SetProperty(ref _selectedWoundOdorDesignation, value);
		}

		public string SelectedPeriwoundDesignation
		{
			get => _selectedPeriwoundDesignation;
			set => SetProperty(ref _selectedPeriwoundDesignation, value);
		}

		public string SelectedWoundCleaningDesignation
		{
			get => _selectedWoundCleaningDesignation;
			set => SetProperty(ref _selectedWoundCleaningDesignation, value);
		}

		public string SelectedSkinProtectionDesignation
		{
			get => _selectedSkinProtectionDesignation;
			set => SetProperty(ref _selectedSkinProtectionDesignation, value);
		}

		public string SelectedWoundFillerDesignation
		{
			get => _selectedWoundFillerDesignation;
			set => SetProperty(ref _selectedWoundFillerDesignation, value);
		}

		public string SelectedWoundAreaDesignation
		{
			get => _selectedWoundAreaDesignation;
			set => SetProperty(ref _selectedWoundAreaDesignation, value);
		}

		public string SelectedWoundDressingDesignation
		{
			get => _selectedWoundDressingDesignation;
			set => SetProperty(ref _selectedWoundDressingDesignation, value);
		}

		public string SelectedBandageDesignation
		{
			get => _selectedBandageDesignation;
			set => SetProperty(ref _selectedBandageDesignation, value);
		}

		public string SelectedVacuumDesignation
		{
			get => _selectedVacuumDesignation;
			set => SetProperty(ref _selectedVacuumDesignation, value);
		}

		public string SelectedNutritionalCounselingDesignation
		{
			get => _selectedNutritionalCounselingDesignation;
			set => SetProperty(ref _selectedNutritionalCounselingDesignation, value);
		}

		public string SelectedWoundArtDesignation
		{
			get => _selectedWoundArtDesignation;
			set => SetProperty(ref _selectedWoundArtDesignation, value);
		}

		public string SelectedWoundStadiumDesignation
		{
			get => _selectedWoundStadiumDesignation;
			set => SetProperty(ref _selectedWoundStadiumDesignation, value);
		}

		public string SelectedExsudatDesignation
		{
			get => _selectedExsudatDesignation;
			set => SetProperty(ref _selectedExsudatDesignation, value);
		}

		public string SelectedWoundEdgeDesignation
		{
			get => _selectedWoundEdgeDesignation;
			set => SetProperty(ref _selectedWoundEdgeDesignation, value);
		}

		public string SelectedScaleDesignation
		{
			get => _selectedScaleDesignation;
			set => SetProperty(ref _selectedScaleDesignation, value);
		}

		public string SelectedPainValueDesignation
		{
			get => _selectedPainValueDesignation;
			set => SetProperty(ref _selectedPainValueDesignation, value);
		}

		public string SelectedExudateAmountDesignation
		{
			get => _selectedExudateAmountDesignation;
			set => SetProperty(ref _selectedExudateAmountDesignation, value);
		}

		public string SelectedWoundMoisteningDesignation
		{
			get => _selectedWoundMoisteningDesignation;
			set => SetProperty(ref _selectedWoundMoisteningDesignation, value);
		}

		public string SelectedEdgeProtectionDesignation
		{
			get => _selectedEdgeProtectionDesignation;
			set => SetProperty(ref _selectedEdgeProtectionDesignation, value);
		}

		public List<AddServiceCategoryFilter> WoundtypeItems
		{
			get => _woundtypeItems;
			set
			{
				_woundtypeItems = value;

				OnPropertyChanged(nameof(WoundtypeItems));
			}
		}

		/// <summary>
		/// Null until the user chooses or FillFromWoundDocu fills it. Done refuses to save while it
		/// is null, which is why saving can read Key without a check.
		/// </summary>
		public AddServiceCategoryFilter SelectedWoundtype
		{
			get => _selectedWoundtype;
			set
			{
				_selectedWoundtype = value;

				OnPropertyChanged(nameof(SelectedWoundtype));
			}
		}


		/// <summary>
		/// The progress report saved with the entry. AddDocument, ShowAttachments and the
		/// attachment service all work on its Images list.
		/// </summary>
		[ObservableProperty] private Progress _currentProgress;

		/// <summary>
		/// Only stores the services; the base class receives the rest. All loading waits for
		/// InitializeAsync.
		/// </summary>
		public WoundDocumentationViewModel(
			IAttachmentsService attachmentsService,
			ISpinnerDataProviderService spinnerDataProviderService,
			IProgressDataProviderService progressDataProviderService,
			IStaffDataProviderService staffDataProviderService,
			IExportDataService exportDataService,
			IDataManagerService dataManagerService,
			IClientDataProviderService clientDataProviderService,
			ITallevioDialogService dialogService,
			ITallevioNavigationService navigationService)
			: base(dataManagerService, clientDataProviderService, dialogService, navigationService)
		{
			_attachmentsService = attachmentsService;
			_spinnerDataProviderService = spinnerDataProviderService;
			_progressDataProviderService = progressDataProviderService;
			_staffDataProviderService = staffDataProviderService;
			_exportDataService = exportDataService;
		}

		/// <summary>
		/// The order matters here. The choice lists must be loaded and WoundtypeItems built before
		/// FillFromWoundDocu runs, because it matches saved values against the lists and picks from
		/// WoundtypeItems by position.
		/// </summary>
		protected override async Task InitializeAsync()
		{
			await base.InitializeAsync();
			_currentStaff = await _staffDataProviderService.GetCurrentStaff();
			await UpdateLists();

		    // Both check boxes start cleared. In Edit and Details, FillFromWoundDocu sets them
		    // again from the entry.
		    IsPainSelected = false;
		    IsInfectionSelected = false;

			WoundtypeItems = new List<AddServiceCategoryFilter>
			{
				new AddServiceCategoryFilter(AppResources.wounddocu_woundtype_acute) { Key = 0 },
				new AddServiceCategoryFilter(AppResources.wounddocu_woundtype_chronic) { Key = 1 },
			};

			MinSelectedDate = new DateTime(1900, 1, 1);
			MaxSelectedDate = DateTime.Now.Date;

			// A missing parameter, or one of another type, falls back to a default
			// WoundDocumentationParameter, whose Mode then chooses the path below.
			var parameter = CurrentParameter as WoundDocumentationParameter ?? new WoundDocumentationParameter();
			Mode = parameter.Mode;
			// CanEdit is set before any date is assigned. In details mode CheckSelectedTime
			// therefore returns at once and leaves the entry's own date and time alone.
			CanEdit = Mode != CareDocumentsViewMode.Details;

			if (Mode == CareDocumentsViewMode.Add)
			{
				CurrentProgress = await CreateNewProgress();
				// The date is set before the time. At that point the time is still the earlier
				// value, and GetSelectedDateTime drops the seconds of the current time, so
				// CheckSelectedTime finds nothing later than now.
				SelectedStartDate = DateTime.Now.Date;
				SelectedStartTime = DateTime.Now.TimeOfDay;
				DepthUnit = "mm";
				AreaUnit = "mm";
				return;
			}

			// Edit and Details both start by copying the passed entry into the form.
			await FillFromWoundDocu(parameter);

			if (Mode == CareDocumentsViewMode.Details)
			{
				// The photos of the entry are those of its progress report.
				CurrentProgress = await _progressDataProviderService.GetProgress(parameter.ProgressId) ?? new Progress { Images = [] };
				// The image count is recomputed from the loaded photos; a report without an Images
				// list counts 0.
				CurrentProgress.ImageCount = CurrentProgress.Images?.Count ?? 0;

				// Only the first opening writes anything. The entry is stored with its read flag
				// set, and a WoundDoculistChangedMessage is sent.
				if (!_woundDocu.EntryHasBeenRead)
				{
					_woundDocu.EntryHasBeenRead = true;
					await DataManager.UpdateWounddocu(_woundDocu, true);
					TallevioMessagingService.Send(new WoundDoculistChangedMessage(this));
				}
			}
			else
			{
				// An edit starts with a new progress report from CreateNewProgress rather than the
				// stored one, so only photos added now go with the new version.
				CurrentProgress = await CreateNewProgress();
			}
		}

		/// <summary>
		/// Both pickers run the same check, so a future moment is caught whichever one moved.
		/// </summary>
		partial void OnSelectedStartDateChanged(DateTime value) => CheckSelectedTime();

		partial void OnSelectedStartTimeChanged(TimeSpan value) => CheckSelectedTime();

		/// <summary>
		/// The time can't be later than the local time; a later time is replaced by the current
		/// minute, with a toast.
		/// </summary>
		private void CheckSelectedTime()
		{
			// Example: at 10:15:40, choosing 11:00 today is later than now, so the date becomes
			// today, the time becomes 10:15:00 and a toast follows. Choosing 10:15 gives 10:15:00,
			// which is not later than now, so nothing changes. The check is skipped when the form
			// can't be edited.
			var currentTime = DateTime.Now;
			if (!CanEdit || _isCheckingTime || GetSelectedDateTime() <= currentTime)
				return;

			// The flag makes the two assignments below, whose change callbacks call this method
			// again, return early. It is cleared before the toast is shown.
			_isCheckingTime = true;
			SelectedStartDate = currentTime.Date;
			SelectedStartTime = new TimeSpan(currentTime.Hour, currentTime.Minute, 0);
			_isCheckingTime = false;
			DialogService.ShowToast(AppResources.toast_featureTime);
		}

		/// <summary>
		/// Seconds are dropped, so the entry's time is that of its minute.
		/// </summary>
		private DateTime GetSelectedDateTime() =>
			new(SelectedStartDate.Year, SelectedStartDate.Month, SelectedStartDate.Day,
				SelectedStartTime.Hours, SelectedStartTime.Minutes, 0, DateTimeKind.Local);

		/// <summary>
		/// Saves the entry: validation shows its own dialog and stops here when it fails.
		/// </summary>
		[RelayCommand]
		private async Task Done()
		{
			// Nothing is saved in details mode even if the command runs. Validation comes before
			// choosing between the add path and the save path.
			if (!CanEdit || !await IsWoundDocuDataValid()) return;

			if (Mode == CareDocumentsViewMode.Add)
				await AddWounddocu();
			else
				await SaveWoundDocu();
		}

		/// <summary>
		/// The checks run in a fixed order: localisation, then wound type, then healing date. Only
		/// the first failure gets an alert, and the result is false unless all three pass.
		/// </summary>
		private async Task<bool> IsWoundDocuDataValid()
		{
			var isValid = false;
			// Nr 0 (or no choice at all) is treated as "no localisation chosen".
			if ((SelectedLocalisation?.Nr ?? 0) == 0)
			{
				await DialogService.DisplaySimpleAlert(AppResources.dialog_woundlocalisationnotset, string.Empty, AppResources.dialog_ok);
			}
			else if (SelectedWoundtype == null)
			{
				await DialogService.DisplaySimpleAlert(AppResources.dialog_woundtypenotset, string.Empty, AppResources.dialog_ok);
			}
			else if (!ValidateHealingDate())
			{
				await DialogService.DisplaySimpleAlert(AppResources.dialog_woundhealingdatewrong, string.Empty, AppResources.dialog_ok);
			}
			else
			{
				isValid = true;
			}
			return isValid;
		}

		private bool ValidateHealingDate()
		{
			// An empty or null healing date is allowed. Otherwise the text must match
			// DATE_TIME_FORMAT exactly with invariant culture: a day written without the hour and
			// minute, or a one-digit day without its leading zero, fails.
			return string.IsNullOrEmpty(HealingDate) || DateTime.TryParseExact(HealingDate, DATE_TIME_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
		}

		/// <summary>
		/// A new wound: the entry gets its wound number, the progress report with the photos is
		/// stored with it, the photos are registered, then everything is uploaded.
		/// </summary>
		private async Task AddWounddocu()
		{
			// Read once, so the entry, the progress report and every photo get this same minute.
			var dateTime = GetSelectedDateTime();

            try
			{
				await ShowDataSavingPopup();
				// The entry is a fresh object built from the form. The progress report is
				// CurrentProgress itself, stamped by SetupProgress.
				var wounddocu = GetCurrentWoundDocu(dateTime);
				var progress = SetupProgress(dateTime);

				// Attachments are checked before anything is stored. If this call throws, no entry
				// or report has been written yet.
				await _attachmentsService.ValidateAttachments(progress);

				await DataManager.AddNewWounddocu(wounddocu, progress, false);
				// The new entry becomes CurrentWoundDocumentation only after it has been stored.
				CurrentWoundDocumentation = wounddocu;

				await UploadWithAttachments();
			}
			catch (UnauthorizedException)
			{
				await HideCurrentPopup();
				await HandleUnauthorizedException();
			}
		}

		/// <summary>
		/// An edited entry: saved with its progress report, then uploaded.
		/// </summary>
		private async Task SaveWoundDocu()
		{
			try
			{
				await ShowDataSavingPopup();
				var dateTime = GetSelectedDateTime();
				// SetupWoundDocu writes the form into the passed entry and returns that same
				// object; GetCurrentWoundDocu is not used on this path.
				WoundDocu woundDocu = SetupWoundDocu(dateTime);
				Progress progress = SetupProgress(dateTime);
				await _attachmentsService.ValidateAttachments(progress);
				await DataManager.UpdateWoundDocuAsync(woundDocu, progress, false);

				await UploadWithAttachments();
			}
			catch (UnauthorizedException)
			{
				await HideCurrentPopup();
				await HandleUnauthorizedException();
			}
		}

		/// <summary>
		/// Attachments are registered after the entry is stored and before the upload, which sends
		/// the entry, its report and the photo files; the list is told in every case.
		/// </summary>
		private async Task UploadWithAttachments()
		{
			// Receives CurrentProgress, the same object SetupProgress returned and the one just
			// stored with the entry.
			await _attachmentsService.SaveAttachments(CurrentProgress);
			var result = await _exportDataService.UploadAddedData();
			// The popup is hidden before the list is told and before the upload result is passed
			// to HandleSyncResult, on success and on failure alike.
			await HideCurrentPopup();

			TallevioMessagingService.Send(new WoundDoculistChangedMessage(this));
			await HandleSyncResult(result);
		}

		/// <summary>
		/// Yes closes the view and discards unsaved edits; No leaves the form open. The details
		/// close without asking.
		/// </summary>
		public override async Task OnBackAction(Action closeCanceledAction = null)
		{
			// Details close at once, since nothing can have changed. In the other modes the
			// confirm dialog decides, and Yes closes.
			if (!CanEdit || await DialogService.DisplayConfirm(AppResources.back_popup_title, AppResources.back_popup_message, AppResources.dialog_yes, AppResources.dialog_no))
			{
				await Close();
				return;
			}

			// Runs only when the user chooses No, so the caller can react to the cancelled close.
			closeCanceledAction?.Invoke();
		}

		/// <summary>
		/// Loads every choice list one after another, then runs each through CheckSpinnerList.
		/// HealedStatusList is not loaded; it is built here from resource texts.
		/// </summary>
		private async Task UpdateLists()
		{
			OriginList = await _spinnerDataProviderService.GetWounddocuOriginList();
			LocalisationList = await _spinnerDataProviderService.GetWounddocuLocalisationList();
			WoundArtList = await _spinnerDataProviderService.GetWounddocuWoundartList();
			StadiumList = await _spinnerDataProviderService.GetWounddocuStadiumList();
			ClassificationList = await _spinnerDataProviderService.GetWounddocuClassificationList();
			ExsudationList = await _spinnerDataProviderService.GetWounddocuExsudationList();
			ExsudatList = await _spinnerDataProviderService.GetWounddocuExsudatList();
			WoundOdorList = await _spinnerDataProviderService.GetWounddocuWoundodorList();
			PeriwoundList = await _spinnerDataProviderService.GetWounddocuPeriwoundList();
			WoundEdgeList = await _spinnerDataProviderService.GetWounddocuWoundedgeList();
			WoundCleaningList = await _spinnerDataProviderService.GetWounddocuWoundcleaningList();
			SkinProtectionList = await _spinnerDataProviderService.GetWounddocuSkinprotectionList();
			WoundFillerList = await _spinnerDataProviderService.GetWounddocuWoundfillerList();
			WoundAreaList = await _spinnerDataProviderService.GetWounddocuWoundareaList();
			WoundDressingList = await _spinnerDataProviderService.GetWounddocuWounddressingList();
			BandageList = await _spinnerDataProviderService.GetWounddocuBandageList();
			VacuumList = await _spinnerDataProviderService.GetWounddocuVacuumList();
			NutritionalCounselingList = await _spinnerDataProviderService.GetWounddocuNutritionalcounselingList();
			ScaleList = await _spinnerDataProviderService.GetScaleList();
			PainValueList = await _spinnerDataProviderService.GetPainValueList();
			ExudateAmountList = await _spinnerDataProviderService.GetExudateAmountList();
			WoundMoisteningList = await _spinnerDataProviderService.GetWoundMoisteningList();

			// A null or empty result becomes a list with one blank item. Only the localisation
			// list is also numbered and sorted.
			OriginList = CheckSpinnerList(OriginList);
			LocalisationList = CheckSpinnerList(LocalisationList, true);
			WoundArtList = CheckSpinnerList(WoundArtList);
			StadiumList = CheckSpinnerList(StadiumList);
			ClassificationList = CheckSpinnerList(ClassificationList);
			ExsudationList = CheckSpinnerList(ExsudationList);
			ExsudatList = CheckSpinnerList(ExsudatList);
			WoundOdorList = CheckSpinnerList(WoundOdorList);
			PeriwoundList = CheckSpinnerList(PeriwoundList);
			WoundEdgeList = CheckSpinnerList(WoundEdgeList);
			WoundCleaningList = CheckSpinnerList(WoundCleaningList);
			SkinProtectionList = CheckSpinnerList(SkinProtectionList);
			WoundFillerList = CheckSpinnerList(WoundFillerList);
			WoundAreaList = CheckSpinnerList(WoundAreaList);
			WoundDressingList = CheckSpinnerList(WoundDressingList);
			BandageList = CheckSpinnerList(BandageList);
			VacuumList = CheckSpinnerList(VacuumList);
			NutritionalCounselingList = CheckSpinnerList(NutritionalCounselingList);
			ScaleList = CheckSpinnerList(ScaleList);
			PainValueList = CheckSpinnerList(PainValueList);
			ExudateAmountList = CheckSpinnerList(ExudateAmountList);
			WoundMoisteningList = CheckSpinnerList(WoundMoisteningList);

			// These items carry only a designation, and the first one stands for no status. The
			// entry stores the chosen text, so renaming a resource text breaks the match for older
			// entries.
			HealedStatusList = new List<SpinnerModel>
			{
				new SpinnerModel()
				{
					Designation = AppResources.addwounddocu_healed_status_empty,
				},
				new SpinnerModel()
				{
					Designation = AppResources.addwounddocu_healed_status_healed,
				},
				new SpinnerModel()
				{
					Designation = AppResources.addwounddocu_healed_status_endoftreatment,
				}
			};
		}

		/// <summary>
		/// The gallery returns the paths it still keeps, and any image whose Path is not among them
		/// is removed; nothing is added here. Collecting them with ToList first is needed because
		/// removing from the list while enumerating it would throw. Example: three images and two
		/// returned paths leave two images and ImageCount 2.
		/// </summary>
		private void UpdateImagesWithUrls(List<string> urls)
		{
			foreach (var image in CurrentProgress.Images.Where(i => !urls.Contains(i.Path)).ToList())
			{
				CurrentProgress.Images.Remove(image);
			}
			CurrentProgress.ImageCount = CurrentProgress.Images.Count();
		}

		/// <summary>
		/// The body map, with the chosen localisation's number marked.
		/// </summary>
		[RelayCommand]
		private async Task ShowLocalisationOverview()
		{
			// Passes 0 when no localisation is chosen.
			await DialogService.ShowWoundLocalisationPopup(SelectedLocalisation?.Nr ?? 0);
		}

		/// <summary>
		/// A photo, a picture or a file for the progress report that goes with the entry.
		/// </summary>
		[RelayCommand]
		private async Task AddDocument()
		{
			// The action sheet shows and returns titles, so the choice is found again by its
			// title. Cancel gives a text that matches no item, and the method returns.
			var items = new List<AttachmentsMenuItem>
			{
				new(AppResources.selectfile_popup_addpicture, SelectFileItemType.Photo),
				new(AppResources.selectfile_popup_addphoto, SelectFileItemType.Camera),
				new(AppResources.selectfile_popup_addfile, SelectFileItemType.FileBrowser)
			};
			var choice = await DialogService.DisplayActionSheet(null, AppResources.dialog_cancel, null, items.Select(i => i.Tittle).ToArray());
			var item = items.FirstOrDefault(i => i.Tittle == choice);
			if (item == null)
				return;

            try
            {
                // A null result adds nothing.
                var attachment = await _attachmentsService.PickAttachmentAsync(item.Type);

                // An attachment whose name is already in the report is skipped, so picking the
                // same file twice keeps one copy. A new one is tagged with the current patient.
                if (attachment != null && !CurrentProgress.Images.Any(i => i.Name == attachment.Name))
                {
                    attachment.PatientId = CurrentPatientId;
                    // The count is kept in step by hand, and PropertyChanged for CurrentProgress
                    // is raised so bindings on the report refresh.
                    CurrentProgress.ImageCount++;
                    CurrentProgress.Images.Add(attachment);

                    OnPropertyChanged(nameof(CurrentProgress));
                }
            }
            catch (FileSizeException)
            {
                // A file over the size limit only shows a toast and leaves the report unchanged.
                await DialogService.ShowToast(AppResources.toast_attachment_size_is_too_big);
            }
		}

		[RelayCommand]
		private async Task ShowAttachments()
		{
			// The gallery works on paths. In preview mode it only shows them.
			var images = CurrentProgress.Images.Select(i => i.Path).ToList();
			var attachmentsInfo = new AttachmentsGalleryPopupOptions
			{
				Mode = CanEdit ? ProgressPhotosViewMode.Edit : ProgressPhotosViewMode.Preview,
				AttachmentUrls = images,
				PatientId = CurrentPatientId
			};
			var result = await DialogService.DisplayAttachmentsGalleryPopup(attachmentsInfo);

			// The gallery result is applied only when the form can be edited. In details mode the
			// loaded report is never changed.
			if (result != null && CanEdit)
			{
				UpdateImagesWithUrls(result.AttachmentUrls);
				OnPropertyChanged(nameof(CurrentProgress));
			}
		}

		/// <summary>
		/// Each new report carries the wound catch phrase and its id from the progress service, the
		/// current staff member's initials and id, and the _images list as its photos. It is marked
		/// new and has an empty Point.
		/// </summary>
		private async Task<Progress> CreateNewProgress()
		{
			var catchPhrase = AppResources.wounddocu_catch_phrase;
			var catchPhraseId = await _progressDataProviderService.GetCatchpraseId(catchPhrase);
			return new Progress
			{
				PatientId = CurrentPatientId,
				Point = "",
				Initials = _currentStaff?.Nickname,
				StaffId = _currentStaff?.Id ?? 0,
				Images = _images,
				ImageCount = _images.Count(),
				IsNew = true, 
				Ext1 = catchPhraseId,
				Catchphrase = catchPhrase
			};
		}

		/// <summary>
		/// Example for the localisation list: an item whose GetLocalisationNumber gives 12 gets Nr
		/// 12. An item that gives a negative number, with Id 7 and designation "Knee", gets Nr 7
		/// and is shown as "7-Knee". The list is then sorted by Nr.
		/// </summary>
		private List<SpinnerModel> CheckSpinnerList(
			List<SpinnerModel> list, 
			bool isLocalisationList = false)
		{
			// Guarantees at least one item to pick: a blank item with Id 0.
			if (list == null || !list.Any())
			{
				list = new List<SpinnerModel>
				{
					new SpinnerModel { Id = 0, Designation = "" },
				};
			}

			if (isLocalisationList)
			{
				foreach (var spinnerModel in list)
				{
					var localisationNumber = spinnerModel.GetLocalisationNumber();
					if (localisationNumber >= 0)
					{
						spinnerModel.Nr = localisationNumber;
					} else
					{
						spinnerModel.Nr = spinnerModel.Id;
						spinnerModel.Designation = $"{spinnerModel.Id}-{spinnerModel.Designation}";
					}
				}

				// Sorting returns a new list; the items themselves were already changed in place
				// above.
				list = list.OrderBy(s => s.Nr).ToList();
			}

			return list;
		}

		/// <summary>
		/// Builds a new entry from the form for AddWounddocu. SelectedWoundtype can't be null here,
		/// because validation ran first.
		/// </summary>
		private WoundDocu GetCurrentWoundDocu(DateTime dateTime)
		{
			// Fields the form has no input for get fixed values: empty Ext1, Ext2, DoctorInfo and
			// WoundOdorComment, and a default DateTo. The entry is marked new and already read,
			// and DateFrom, CurrentDate and StaffDate take the moment of saving, while Date takes
			// the chosen minute.
			return new WoundDocu
			{
				PatientId = CurrentPatientId,
				Date = dateTime,
				DateFrom = DateTime.Now,
				DateTo = default,
				WoundHealDate = GetHealingDate(),
				WoundHealing = SelectedHealedStatus?.Designation,
				Localisation = SelectedLocalisation?.Id ?? 0,
				WoundClassification = SelectedClassificationDesignation,
				WoundType = SelectedWoundtype.Key,
				Area = Area,
				AreaUnit = AreaUnit,
				Depth = Depth,
				DepthUnit = DepthUnit,
				IsUnterminierung = IsUnterminierung ? "1" : "0",
				IsTasche = IsTasche ? "1" : "0",
				NekroseSt = Nekrose,
				GranulationSt = GranulationSt,
				Infection = IsInfectionSelected ? 1 : 0,
				Exsudation = SelectedExsudationDesignation,
				WoundOdor = SelectedWoundOdorDesignation,
				WoundOdorComment = "",
				Periwound = SelectedPeriwoundDesignation,
				WoundCleaning = SelectedWoundCleaningDesignation,
				SkinProtection = SelectedSkinProtectionDesignation,
				WoundFiller = SelectedWoundFillerDesignation,
				WoundArea = SelectedWoundAreaDesignation,
				WoundDressing = SelectedWoundDressingDesignation,
				Bandage = SelectedBandageDesignation,
				Vacuum = SelectedVacuumDesignation,
				NutritionalCounseling = SelectedNutritionalCounselingDesignation,
				Others = Others,
				Ext1 = "",
				Ext2 = "",
				Ext3 = Ext3,
				CurrentDate = DateTime.Now,
				StaffDate = DateTime.Now,
				WoundArt = SelectedWoundArtDesignation,
				WoundStadium = SelectedWoundStadiumDesignation,
				Pain = IsPainSelected ? 1 : 0,
				Exsudat = SelectedExsudatDesignation,
				WoundEdge = SelectedWoundEdgeDesignation,
				Origin = SelectedOrigin?.Id ?? 0,
				OriginComment = OriginComment,
				DoctorInfo = "",
				StaffId = _currentStaff?.Id ?? 0,
				Initials = _currentStaff?.Nickname,
				IsNew = true,
				EntryHasBeenRead = true,
				Duration = WoundDuration,
				Recurrence = IsRecurrence ? "1" : "0",
				PainScale = SelectedScaleDesignation,
				PainValue = SelectedPainValueDesignation,
				PocketFistula = Fistula,
				WoundbedComment = WoundbedComment,
				ExsudateQuantity = SelectedExudateAmountDesignation,
				EdgeProtection = SelectedEdgeProtectionDesignation,
				Extension5 = WoundEdgeComment,
				WoundMoistening = SelectedWoundMoisteningDesignation,
				BandageChangeInterval = BandageChangeInterval,
				WoundPosX = WoundWidth,
                WoundPosY = WoundLength,
			};
		}

		/// <summary>
		/// When parsing fails, including for an empty text, TryParseExact leaves DateTime.MinValue,
		/// so an entry without a healing date stores that value.
		/// </summary>
		private DateTime GetHealingDate()
		{
			DateTime.TryParseExact(
				HealingDate, 
				DATE_TIME_FORMAT, 
				CultureInfo.InvariantCulture, 
				DateTimeStyles.None, out var result);
			return result;
		}

		/// <summary>
		/// Stamps the current report in place with the entry's time and the read flag, gives every
		/// photo that same time, and returns CurrentProgress itself.
		/// </summary>
		private Progress SetupProgress(DateTime dateTime)
		{
			CurrentProgress.Date = dateTime;
			CurrentProgress.EntryHasBeenRead = true;
			foreach (var image in CurrentProgress.Images)
			{
				image.Date = CurrentProgress.Date;
			}
			return CurrentProgress;
		}

        /// <summary>
        /// Fills the form from the entry of the parameter; the choice lists must be loaded before,
        /// because the saved values are matched against them.
        /// </summary>
        private async Task FillFromWoundDocu(WoundDocumentationParameter parameter)
        {
            _editWoundDocuParameter = parameter;
            var dateTime = DateTime.Now;

            _editMode = _editWoundDocuParameter.EditMode;
            // Item is used without a null check. Edit and Details therefore need a parameter that
            // carries an entry.
            _woundDocu = _editWoundDocuParameter.Item;
            CurrentWoundDocumentation = _woundDocu;

            Area = _woundDocu.Area;
            AreaUnit = _woundDocu.AreaUnit; 
            WoundWidth = _woundDocu.WoundPosX;
            WoundLength = _woundDocu.WoundPosY;
            Depth = _woundDocu.Depth;
            DepthUnit = _woundDocu.DepthUnit;
            Nekrose = _woundDocu.NekroseSt;
            GranulationSt = _woundDocu.GranulationSt;
            OriginComment = _woundDocu.OriginComment;
            Ext3 = _woundDocu.Ext3;
            Others = _woundDocu.Others;

            // An edit is a new version of the entry, so its date starts at the current time; the
            // details show the entry's own date.
            if (Mode == CareDocumentsViewMode.Details)
                dateTime = _woundDocu.Date;
            SelectedStartDate = dateTime.Date;
            SelectedStartTime = dateTime.TimeOfDay;

            // The stored origin id is looked up through the service, and the result is matched
            // against OriginList by Id. Without a match the placeholder stays selected.
            SpinnerModel origin = await _spinnerDataProviderService.GetWounddocuOriginById(_woundDocu.Origin);

            var selectedOrigin = OriginList.FirstOrDefault(el => el.Id == origin.Id);
            if (selectedOrigin != null)
                SelectedOrigin = selectedOrigin;
            
            // The localisation is matched the same way. Matching by Id selects the list item whose
            // Nr CheckSpinnerList has already set.
            SpinnerModel localisation = await _spinnerDataProviderService.GetWounddocuLocalisationById(_woundDocu.Localisation);
            
            var selectedLocalisation = LocalisationList.FirstOrDefault(el => el.Id == localisation.Id);
            if (selectedLocalisation != null)
                SelectedLocalisation = selectedLocalisation;
            
            // These designation texts are assigned as stored, without checking them against their
            // lists.
            SelectedWoundArtDesignation = _woundDocu.WoundArt;
            SelectedWoundStadiumDesignation = _woundDocu.WoundStadium;
            SelectedExsudationDesignation = _woundDocu.Exsudation;
            SelectedExsudatDesignation = _woundDocu.Exsudat;
            SelectedWoundOdorDesignation = _woundDocu.WoundOdor;
            SelectedPeriwoundDesignation = _woundDocu.Periwound;
            SelectedWoundEdgeDesignation = _woundDocu.WoundEdge;
            SelectedWoundCleaningDesignation = _woundDocu.WoundCleaning;
            SelectedSkinProtectionDesignation = _woundDocu.SkinProtection;
            SelectedWoundFillerDesignation = _woundDocu.WoundFiller;
            SelectedWoundAreaDesignation = _woundDocu.WoundArea;
            SelectedWoundDressingDesignation = _woundDocu.WoundDressing;
            SelectedBandageDesignation = _woundDocu.Bandage;
            SelectedVacuumDesignation = _woundDocu.Vacuum;
            SelectedNutritionalCounselingDesignation = _woundDocu.NutritionalCounseling;
            SelectedClassificationDesignation = _woundDocu.WoundClassification;
            // Always written in DATE_TIME_FORMAT, including DateTime.MinValue when no healing date
            // was saved, so that case shows a date rather than an empty field.
            HealingDate = _woundDocu.WoundHealDate.ToString(DATE_TIME_FORMAT);
            WoundDuration = _woundDocu.Duration;
            SelectedScaleDesignation =  _woundDocu.PainScale;
            SelectedPainValueDesignation = _woundDocu.PainValue;
            Fistula = _woundDocu.PocketFistula;
            WoundbedComment = _woundDocu.WoundbedComment;
            SelectedExudateAmountDesignation = _woundDocu.ExsudateQuantity;
            SelectedEdgeProtectionDesignation = _woundDocu.EdgeProtection;
            WoundEdgeComment = _woundDocu.Extension5;
            SelectedWoundMoisteningDesignation = _woundDocu.WoundMoistening;
            BandageChangeInterval = _woundDocu.BandageChangeInterval;

            // Matched by designation text. A null WoundHealing, or a text no item has, leaves the
            // placeholder selected.
            var healedStatus = HealedStatusList.FirstOrDefault(hs => hs.Designation.Equals(_woundDocu.WoundHealing));
            if (healedStatus != null)
                SelectedHealedStatus = healedStatus;

            IsPainSelected = _woundDocu.Pain == 1;
            IsRecurrence = _woundDocu.Recurrence == "1";
            IsInfectionSelected = _woundDocu.Infection == 1;
            IsUnterminierung = _woundDocu.IsUnterminierung == "1";
            IsTasche = _woundDocu.IsTasche == "1";
            // WoundType 0 picks the first item (key 0); any other value picks the last one (key
            // 1).
            SelectedWoundtype = _woundDocu.WoundType == 0 ? WoundtypeItems.First() : WoundtypeItems.Last();
        }


        /// <summary>
        /// Writes the form back into the passed entry for an edit. PatientId, StaffId, Initials,
        /// IsNew and EntryHasBeenRead are not set here and keep the values the entry came with.
        /// </summary>
        private WoundDocu SetupWoundDocu(DateTime dateTime)
        {
            _woundDocu.Date = dateTime;
            _woundDocu.Area = Area;
            _woundDocu.AreaUnit = AreaUnit;
            _woundDocu.Depth = Depth;
            _woundDocu.DepthUnit = DepthUnit;
            _woundDocu.NekroseSt = Nekrose;
            _woundDocu.GranulationSt = GranulationSt;
            _woundDocu.OriginComment = OriginComment;
            _woundDocu.Ext3 = Ext3;
            _woundDocu.Others = Others;
            _woundDocu.Origin = SelectedOrigin?.Id ?? 0;
            _woundDocu.Localisation = SelectedLocalisation?.Id ?? 0;
            _woundDocu.WoundArt = SelectedWoundArtDesignation;
            _woundDocu.WoundStadium = SelectedWoundStadiumDesignation;
            _woundDocu.Exsudation = SelectedExsudationDesignation;
            _woundDocu.Exsudat = SelectedExsudatDesignation;
            _woundDocu.WoundOdor = SelectedWoundOdorDesignation;
            _woundDocu.Periwound = SelectedPeriwoundDesignation;
            _woundDocu.WoundEdge = SelectedWoundEdgeDesignation;
            _woundDocu.WoundCleaning = SelectedWoundCleaningDesignation;
            _woundDocu.SkinProtection = SelectedSkinProtectionDesignation;
            _woundDocu.WoundFiller = SelectedWoundFillerDesignation;
            _woundDocu.WoundArea = SelectedWoundAreaDesignation;
            _woundDocu.WoundDressing = SelectedWoundDressingDesignation;
            _woundDocu.Bandage = SelectedBandageDesignation;
            _woundDocu.Vacuum = SelectedVacuumDesignation;
            _woundDocu.NutritionalCounseling = SelectedNutritionalCounselingDesignation;
            _woundDocu.WoundClassification = SelectedClassificationDesignation;
            _woundDocu.Vacuum = SelectedVacuumDesignation;
            _woundDocu.Pain = IsPainSelected ? 1 : 0;
            _woundDocu.Infection = IsInfectionSelected ? 1 : 0;
            _woundDocu.IsUnterminierung = IsUnterminierung ? "1" : "0";
            _woundDocu.IsTasche = IsTasche ? "1" : "0";
            _woundDocu.WoundType = SelectedWoundtype.Key;
            _woundDocu.Duration = WoundDuration;
            _woundDocu.Recurrence = IsRecurrence ? "1" : "0";
            _woundDocu.PainScale = SelectedScaleDesignation;
            _woundDocu.PainValue = SelectedPainValueDesignation;
            _woundDocu.PocketFistula = Fistula;
            _woundDocu.WoundbedComment = WoundbedComment;
            _woundDocu.ExsudateQuantity = SelectedExudateAmountDesignation;
            _woundDocu.EdgeProtection = SelectedEdgeProtectionDesignation;
            _woundDocu.Extension5 = WoundEdgeComment;
            _woundDocu.WoundMoistening = SelectedWoundMoisteningDesignation;
            _woundDocu.BandageChangeInterval = BandageChangeInterval;

            _woundDocu.WoundHealing = SelectedHealedStatus?.Designation;
            // An empty healing date becomes DateTime.MinValue, as in a new entry.
            _woundDocu.WoundHealDate = GetHealingDate();
            _woundDocu.WoundPosX = WoundWidth;
            _woundDocu.WoundPosY = WoundLength;
            return _woundDocu;
        }

	}
