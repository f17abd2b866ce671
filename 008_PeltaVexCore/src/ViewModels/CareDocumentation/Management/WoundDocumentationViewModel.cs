using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prinonor.MvvmCross.Plugins.Popup;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Core;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using PeltaVex.Core.Enums;
using PeltaVex.Core.Extensions;
using PeltaVex.Core.Models;
using PeltaVex.Core.Navigation.Data;
using PeltaVex.Core.Services;
using PeltaVex.Core.Services.Exceptions;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// View model for recording a new wound report for the current patient; it returns an
    /// AddWounddocuResult whose AddedSuccessfully flag tells the caller whether the sync succeeded.
    /// </summary>
    public class AddWounddocuViewModel : BaseUploadableViewModel<bool, AddWounddocuResult>
	{
		/// <summary>
		/// Shared by Date, HealingDate and the parsing in AddWounddocu, so a value written in one
		/// place must parse back in the others; changing it alone breaks that round trip.
		/// </summary>
		private const string DATE_TIME_FORMAT = "dd.MM.yyyy HH:mm";
		/// <summary>
		/// Bundle key for the attachment list saved in SaveStateToBundle and read back in
		/// ReloadFromBundle; both sides must use the same key.
		/// </summary>
		private const string PROGRESS_ATTACHMENTS_KEY = "PROGRESS_ATTACHMENTS_KEY";

		private readonly IAttachmentsService _attachmentsService;
		private readonly IProcessDataService _processDataService;
		private readonly IPopupCreator _popupCreator;
	    private readonly IDialogService _dialogService;
	    private MvxCommand _showLocalisationOverviewCommand;
	    private bool _isPainSelected;
	    private bool _isInfectionSelected;
	    private bool _isUnterminierung;
	    private bool _isTasche;

		private bool _isRecurrence;
		private string _woundDuration;
		private string _date;
		private string _healingDate;
		private string _originComment;
		private string _area;
		private string _areaUnit;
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

		private List<AddServiceCategoryFilter> _woundtypeItems;
		private AddServiceCategoryFilter _selectedWoundtype;
		private Progress _currentProgress;

		/// <summary>
		/// Seeds CurrentProgress.Images in CreateNewProgress, so attachments restored from the
		/// bundle before Initialize end up in the new progress.
		/// </summary>
		private List<Image> _images = new List<Image>();
		/// <summary>
		/// Starts with an empty designation rather than null, so GetCurrentWoundDocu can read Id
		/// and Designation before the user picks anything.
		/// </summary>
		private SpinnerModel _selectedOrigin = new SpinnerModel { Designation = "" };
		private SpinnerModel _selectedHealedStatus = new SpinnerModel { Designation = "" };
		/// <summary>
		/// Its Nr defaults to zero, which IsWoundDocuDataValid treats as "no localisation chosen",
		/// so the report cannot be saved until a real entry is picked.
		/// </summary>
		private SpinnerModel _selectedLocalisation = new SpinnerModel { Designation = "" };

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

		public List<SpinnerModel> OriginList { get; set; }
		public List<SpinnerModel> LocalisationList { get; set; }
		public List<SpinnerModel> WoundArtList { get; set; }
		public List<SpinnerModel> StadiumList { get; set; }
		public List<SpinnerModel> ClassificationList { get; set; }
		public List<SpinnerModel> ExsudationList { get; set; }
		public List<SpinnerModel> ExsudatList { get; set; }
		public List<SpinnerModel> WoundOdorList { get; set; }
		public List<SpinnerModel> PeriwoundList { get; set; }
		public List<SpinnerModel> WoundEdgeList { get; set; }
		public List<SpinnerModel> WoundCleaningList { get; set; }
		public List<SpinnerModel> SkinProtectionList { get; set; }
		public List<SpinnerModel> WoundFillerList { get; set; }
		public List<SpinnerModel> WoundAreaList { get; set; }
		public List<SpinnerModel> WoundDressingList { get; set; }
		public List<SpinnerModel> BandageList { get; set; }
		public List<SpinnerModel> VacuumList { get; set; }
		public List<SpinnerModel> NutritionalCounselingList { get; set; }
		public List<SpinnerModel> HealedStatusList { get; set; }
		public List<SpinnerModel> ScaleList { get; set; }
		public List<SpinnerModel> PainValueList { get; set; }
		public List<SpinnerModel> ExudateAmountList { get; set; }
		public List<SpinnerModel> WoundMoisteningList { get; set; }

		public ICommand ShowLocalisationOverviewCommand =>
			_showLocalisationOverviewCommand ?? (_showLocalisationOverviewCommand = new MvxCommand(DoShowLocalisationImage));

		public IMvxCommand ShowPhotosClick => new MvxAsyncCommand(ShowProgressAttachmentsView);
	    public bool IsPainSelected
	    {
	        get => _isPainSelected;
	        set
	        {
	            if (value == _isPainSelected) { return; }
	            _isPainSelected = value;
	            RaisePropertyChanged(() => IsPainSelected);
	        }
	    }

	    public bool IsInfectionSelected
	    {
	        get => _isInfectionSelected;
	        set
	        {
	            if (value == _isInfectionSelected) { return; }
	            _isInfectionSelected = value;
	            RaisePropertyChanged(() => IsInfectionSelected);
	        }
	    }

	    public bool IsUnterminierung
	    {
	        get => _isUnterminierung;
	        set
	        {
	            if (value == _isUnterminierung) { return; }
	            _isUnterminierung = value;
	            RaisePropertyChanged(() => IsUnterminierung);
	        }
	    }

	    public bool IsTasche
	    {
	        get => _isTasche;
	        set
	        {
	            if (value == _isTasche) { return; }
	            _isTasche = value;
	            RaisePropertyChanged(() => IsTasche);
	        }
	    }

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

		public string Date
		{
			get => _date;
			set
			{
				var currentTime = DateTime.Now;
				
                // Falls back to a culture-dependent DateTime.Parse when the text is not in
                // DATE_TIME_FORMAT; that call throws on null or unparseable text.
                if(!DateTime.TryParseExact(value, DATE_TIME_FORMAT, null, DateTimeStyles.None, out var selectedTime))
                    selectedTime = DateTime.Parse(value);

				// The time can't be later than the local time; a later time is replaced by the current minute
				if (selectedTime > currentTime)
				{
					// Seconds are dropped so the clamped value matches the minute precision of
					// DATE_TIME_FORMAT, e.g. 14:07:42 becomes 14:07.
					selectedTime = new DateTime(
						currentTime.Year, currentTime.Month, currentTime.Day, 
						currentTime.Hour, currentTime.Minute, 0);
					// The backing field is set directly rather than through the setter, which
					// would run the future check again.
					_date = selectedTime.ToString(DATE_TIME_FORMAT);
					_popupCreator.ShowToast(new ToastOptions(TextSource.GetText(LocaleTextKey.toast_featureTime)));
				}
				else
				{
					// The text is stored as given, so a value that only parsed through the
					// DateTime.Parse fallback is kept in its original format.
					_date = value;
				}
				
				RaisePropertyChanged(() => Date);
			}
		}

		public string HealingDate
		{
			get => _healingDate;
			set => SetProperty(ref _healingDate, value);
		}

		public string OriginComment
		{
			get => _originComment;
			set {
				_originComment = value;
				RaisePropertyChanged(() => OriginComment);
			}
		}

		public string Area
		{
			get => _area;
			set
			{
				_area = value;

				RaisePropertyChanged(() => Area);
			}
		}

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

				RaisePropertyChanged(() => Depth);
			}
		}

		public string Ext3
		{
			get => _ext3;
			set
			{
				_ext3 = value;

				RaisePropertyChanged(() => Ext3);
			}
		}

		public string DepthUnit
		{
			get => _depthUnit;
			set
			{
				_depthUnit = value;

				RaisePropertyChanged(() => DepthUnit);
			}
		}

		public string Nekrose
		{
			get => _nekrose;
			set
			{
				_nekrose = value;

				RaisePropertyChanged(() => Nekrose);
			}
		}

		public string GranulationSt
		{
			get => _granulationst;
			set
			{
				_granulationst = value;

				RaisePropertyChanged(() => GranulationSt);
			}
		}

		public string Others
		{
			get => _others;
			set
			{
				_others = value;

				RaisePropertyChanged(() => Others);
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

		public SpinnerModel SelectedOrigin
		{
			get => _selectedOrigin;
			set
			{
				_selectedOrigin = value;

				RaisePropertyChanged(() => SelectedOrigin);
			}
		}

		public SpinnerModel SelectedHealedStatus
		{
			get => _selectedHealedStatus;
			set => SetProperty(ref _selectedHealedStatus, value);
		}

		public SpinnerModel SelectedLocalisation
		{
			get => _selectedLocalisation;
			set
			{
				_selectedLocalisation = value;

				RaisePropertyChanged(() => SelectedLocalisation);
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

				RaisePropertyChanged(() => WoundtypeItems);
			}
		}

		public AddServiceCategoryFilter SelectedWoundtype
		{
			get => _selectedWoundtype;
			set
			{
				_selectedWoundtype = value;

				RaisePropertyChanged(() => SelectedWoundtype);
			}
		}

		public Progress CurrentProgress
		{
			get => _currentProgress;
			set => SetProperty(ref _currentProgress, value);
		}

		public AddWounddocuViewModel(
			IDialogService dialogService,
			IProcessDataService processDataService,
			IPopupCreator popupCreator,
			IAttachmentsService attachmentsService,
			IProvideDataService provideDataService,
			ITallevioCrashlyticsService tallevioCrashlyticsService) : base(popupCreator, provideDataService, tallevioCrashlyticsService)
		{
			_processDataService = processDataService;
			_dialogService = dialogService;
			_popupCreator = popupCreator;
			_attachmentsService = attachmentsService;
		}

		public override async Task Initialize()
		{
			await base.Initialize();
			UpdateLists();

			CurrentProgress = CreateNewProgress();
		    IsPainSelected = false;
		    IsInfectionSelected = false;

			WoundtypeItems = new List<AddServiceCategoryFilter>
			{
				new AddServiceCategoryFilter
				{
					Caption = TextSource.GetText(LocaleTextKey.wounddocu_woundtype_acute),
					Key = 0,
				},
				new AddServiceCategoryFilter
				{
					Caption = TextSource.GetText(LocaleTextKey.wounddocu_woundtype_chronic),
					Key = 1,
				},
			};

			// Set through the property so the future-time check runs; at this moment it always
			// passes because the value is the current minute.
			Date = DateTime.Now.ToString(DATE_TIME_FORMAT);
            // Default units for a new report; the user may change them before saving.
            DepthUnit = "mm";
            AreaUnit = "mm";
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);
            // Binary content is stripped before serialising, because bundle state is meant to stay
            // small.
            var cleanAttachments = GetCleanAttachments(CurrentProgress.Images);
            bundle.Data.Add(PROGRESS_ATTACHMENTS_KEY, JsonConvert.SerializeObject(cleanAttachments));
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            try
            {
                // Logs whether CurrentProgress exists yet, to trace the order in which restore and
                // Initialize run.
                Console.WriteLine($"{nameof(AddWounddocuViewModel)} {nameof(CurrentProgress)} is null: {CurrentProgress == null}");

                //see SaveStateToBundle
                string progressAttachmentsJson = null;
                // The null-conditional calls leave the JSON null when there is no state or no key,
                // and the null check below then skips restoring.
                state?.SafeGetData()?.TryGetValue(PROGRESS_ATTACHMENTS_KEY, out progressAttachmentsJson);

                if (progressAttachmentsJson != null)
                {
                    // This replaces only _images; it reaches the report only if CreateNewProgress
                    // runs afterwards, because an existing CurrentProgress keeps its own list.
                    _images = JsonConvert.DeserializeObject<List<Image>>(progressAttachmentsJson);
                }
            }
            catch (Exception e)
            {

                // Restore errors are logged and swallowed so the screen still opens, only without
                // the restored attachments.
                Console.WriteLine($"{nameof(AddWounddocuViewModel)} ReloadFromBundle error: " + e.Message);
            }
        }

        /// <summary>
        /// Entry point for saving: validation shows its own dialog and stops here when it fails.
        /// </summary>
        public void TryAddWounddocu()
		{
			if (!IsWoundDocuDataValid()) return;
			AddWounddocu();
		}

		/// <summary>
		/// Checks localisation, then wound type, then healing date, and shows only the first
		/// failing rule's dialog, so the user fixes one problem at a time.
		/// </summary>
		private bool IsWoundDocuDataValid()
		{
			var isValid = false;
			if (SelectedLocalisation.Nr == 0)
			{
				var dialogOptions = new DialogOptions
				{
					OkText = TextSource.GetText(LocaleTextKey.dialog_ok),
					Title = TextSource.GetText(LocaleTextKey.dialog_woundlocalisationnotset),
				};
				_dialogService.ShowSimpleOkDialog(dialogOptions, () => { });
			}
			else if (SelectedWoundtype == null)
			{
				var dialogOptions = new DialogOptions
				{
					OkText = TextSource.GetText(LocaleTextKey.dialog_ok),
					Title = TextSource.GetText(LocaleTextKey.dialog_woundtypenotset),
				};
				_dialogService.ShowSimpleOkDialog(dialogOptions, () => { });
			}
			else if (!ValidateHealingDate())
			{
				var dialogOptions = new DialogOptions
				{
					OkText = TextSource.GetText(LocaleTextKey.dialog_ok),
					Title = TextSource.GetText(LocaleTextKey.dialog_woundhealingdatewrong),
				};
				_dialogService.ShowSimpleOkDialog(dialogOptions, () => { });
			}
			else
			{
				isValid = true;
			}
			return isValid;
		}

		/// <summary>
		/// An empty healing date is allowed; a filled one must match DATE_TIME_FORMAT exactly in
		/// the invariant culture.
		/// </summary>
		private bool ValidateHealingDate()
		{
			return string.IsNullOrEmpty(HealingDate) || DateTime.TryParseExact(HealingDate, DATE_TIME_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out var nn);
		}

		/// <summary>
		/// async void because it is started from the view; only UnauthorizedException is caught, so
		/// any other exception is not handled inside this method.
		/// </summary>
		public async void AddWounddocu()
		{
			bool isSuccess;

			// The result of TryParseExact is ignored: if Date does not match the format, dateTime
			// stays DateTime.MinValue and that value is saved.
			DateTime.TryParseExact(Date, DATE_TIME_FORMAT, null, DateTimeStyles.None, out var dateTime);
			// Marks the parsed time as local, because the Date setter compares it against
			// DateTime.Now.
			dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Local);

            try
			{
				var wounddocu = GetCurrentWoundDocu(dateTime);
				var progress = SetupProgress(dateTime);

				// Validation runs before anything is stored, so bad attachments stop the save
				// before the report is sent.
				await _attachmentsService.ValidateAttachments(progress);

				var result = await _processDataService.AddNewWounddocu(wounddocu, progress);

				// Attachments are saved after AddNewWounddocu has been called, whatever the sync
				// result was.
				await _attachmentsService.SaveAttachments(CurrentProgress, ProvideDataServiceInstance.CurrentStaff.Id);

				isSuccess = result == SyncResult.Success;

				// The view closes through HandleSyncResult, and the result carries whether the
				// sync succeeded.
				HandleSyncResult(result, async () =>
				{
					await CloseViewWithResult(new AddWounddocuResult { AddedSuccessfully = isSuccess });
				});
			}
			catch (UnauthorizedException)
			{
				HandleUnauthorizedException();
			}
		}

		public void BackPressedDialog()
		{
			var popupOptions = new PopupOptions(
				TextSource.GetText(LocaleTextKey.back_popup_title),
				TextSource.GetText(LocaleTextKey.back_popup_message),
				TextSource.GetText(LocaleTextKey.dialog_yes),
				TextSource.GetText(LocaleTextKey.dialog_no),
				async () => { await CloseViewWithResult(new AddWounddocuResult { AddedSuccessfully = false }); }, 
				() => { });
			// Resolved through the IoC container, not the injected _popupCreator field.
			Mvx.IoCProvider.Resolve<IPopupCreator>().ShowSimplePopup(popupOptions);
		}

		public void ShowAddFileMenu(Func<PopupListItem, object> getCustomView)
		{
			var items = new List<PopupListItem>()
			{
				new PopupListItem
				{
					Type = SelectFileItemType.AddPicture,
					Text = TextSource.GetText(LocaleTextKey.selectfile_popup_addpicture)
				},
				new PopupListItem
				{
					Type = SelectFileItemType.AddPhoto,
					Text = TextSource.GetText(LocaleTextKey.selectfile_popup_addphoto)
				},
				new PopupListItem
				{
					Type = SelectFileItemType.AddFile,
					Text = TextSource.GetText(LocaleTextKey.selectfile_popup_addfile)
				}
			};

			// These options are built but not passed to ShowListPopup.
			var options = new PopupOptions(
				TextSource.GetText(LocaleTextKey.back_popup_title),
				TextSource.GetText(LocaleTextKey.back_popup_message));
			_dialogService.ShowListPopup(items, OnMenuItemSelected, getCustomView);
		}

		public async Task CloseViewWithResult(AddWounddocuResult result)
		{
			await Close(result);
		}

		/// <summary>
		/// Loads every option list from the data service and then normalises each one, so that no
		/// spinner is bound to a null or empty list.
		/// </summary>
		private void UpdateLists()
		{
			OriginList = ProvideDataServiceInstance.GetWounddocuOriginList();
			LocalisationList = ProvideDataServiceInstance.GetWounddocuLocalisationList();
			WoundArtList = ProvideDataServiceInstance.GetWounddocuWoundartList();
			StadiumList = ProvideDataServiceInstance.GetWounddocuStadiumList();
			ClassificationList = ProvideDataServiceInstance.GetWounddocuClassificationList();
			ExsudationList = ProvideDataServiceInstance.GetWounddocuExsudationList();
			ExsudatList = ProvideDataServiceInstance.GetWounddocuExsudatList();
			WoundOdorList = ProvideDataServiceInstance.GetWounddocuWoundodorList();
			PeriwoundList = ProvideDataServiceInstance.GetWounddocuPeriwoundList();
			WoundEdgeList = ProvideDataServiceInstance.GetWounddocuWoundedgeList();
			WoundCleaningList = ProvideDataServiceInstance.GetWounddocuWoundcleaningList();
			SkinProtectionList = ProvideDataServiceInstance.GetWounddocuSkinprotectionList();
			WoundFillerList = ProvideDataServiceInstance.GetWounddocuWoundfillerList();
			WoundAreaList = ProvideDataServiceInstance.GetWounddocuWoundareaList();
			WoundDressingList = ProvideDataServiceInstance.GetWounddocuWounddressingList();
			BandageList = ProvideDataServiceInstance.GetWounddocuBandageList();
			VacuumList = ProvideDataServiceInstance.GetWounddocuVacuumList();
			NutritionalCounselingList = ProvideDataServiceInstance.GetWounddocuNutritionalcounselingList();
			ScaleList = ProvideDataServiceInstance.GetScaleList();
			PainValueList = ProvideDataServiceInstance.GetPainValueList();
			ExudateAmountList = ProvideDataServiceInstance.GetExudateAmountList();
			WoundMoisteningList = ProvideDataServiceInstance.GetWoundMoisteningList();

			// The localisation list alone gets numbered and sorted; see CheckSpinnerList.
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

			// Built locally from localised text with no Id, so only the chosen Designation is
			// stored as WoundHealing.
			HealedStatusList = new List<SpinnerModel>
			{
				new SpinnerModel()
				{
					Designation = TextSource.GetText(LocaleTextKey.addwounddocu_healed_status_empty),
				},
				new SpinnerModel()
				{
					Designation = TextSource.GetText(LocaleTextKey.addwounddocu_healed_status_healed),
				},
				new SpinnerModel()
				{
					Designation = TextSource.GetText(LocaleTextKey.addwounddocu_healed_status_endoftreatment),
				}
			};
		}

		/// <summary>
		/// Drops every attachment whose path the photo screen no longer returns, then recounts; new
		/// paths in the list are not added.
		/// </summary>
		private void UpdateImagesWithUrls(List<string> urls)
		{
			// ToList takes a snapshot first, so removing items inside the loop does not change the
			// collection being enumerated.
			foreach (var image in CurrentProgress.Images.Where(i => !urls.Contains(i.Path)).ToList())
			{
				CurrentProgress.Images.Remove(image);
			}
			CurrentProgress.ImageCount = CurrentProgress.Images.Count();
		}

		private void DoShowLocalisationImage()
		{
			NavigationService.Navigate<LocalisationOverviewViewModel, string>(CurrentClient.Fullname);
		}

		private async void OnMenuItemSelected(PopupListItem item)
		{
            try
            {
                var attachment = await _attachmentsService.PickAttachmentAsync(item.Type);

                // An attachment whose name is already present is skipped without a message, so the
                // same file is not added twice.
                if (attachment != null && !CurrentProgress.Images.Any(i => i.Name == attachment.Name))
                {
                    // Tagged with the current client so each file is linked to the right patient
                    // when it is saved.
                    attachment.PatientId = ProvideDataServiceInstance.CurrentClient.Id;
                    CurrentProgress.ImageCount++;
                    CurrentProgress.Images.Add(attachment);

                    // Raised on CurrentProgress as a whole, because the images collection does not
                    // report its own changes here.
                    await RaisePropertyChanged(() => CurrentProgress);
                }
            }
            catch (FileSizeException)
            {
                _popupCreator.ShowToast(new ToastOptions(TextSource.GetText(LocaleTextKey.toast_attachment_size_is_too_big)));
            }
		}

		private async Task ShowProgressAttachmentsView()
		{
			var images = CurrentProgress.Images.Select(i => i.Path).ToList();
			var attachmentsInfo = new AttachmentsInfo
			{
				Mode = ProgressPhotosViewMode.Edit,
				ImagesUrls = images
			};
			var result = await NavigationService
				.Navigate<ProgressPhotosViewModel, AttachmentsInfo, AttachmentsInfo>(attachmentsInfo);

			if (result != null)
			{
				UpdateImagesWithUrls(result.ImagesUrls);
			}
		}

		/// <summary>
		/// Copies each image without its binary data for state saving; the originals in
		/// CurrentProgress are left as they are.
		/// </summary>
		private List<Image> GetCleanAttachments(List<Image> images)
		{
			List<Image> cleanAttachments = new List<Image>();
			foreach (var image in images)
			{
				cleanAttachments.Add(image.GetImageWithoutBinary());
			}
			return cleanAttachments;
		}

		/// <summary>
		/// Ext1 holds the id looked up for the localised catch phrase, so both Ext1 and Catchphrase
		/// follow the app language.
		/// </summary>
		private Progress CreateNewProgress()
		{
			var catchPhrase = TextSource.GetText(LocaleTextKey.wounddocu_catch_phrase);
			var catchPhraseId = ProvideDataServiceInstance.GetCatchpraseId(catchPhrase);
			return new Progress
			{
				PatientId = CurrentClient.PatientId,
				Point = "",
				Initials = ProvideDataServiceInstance.CurrentStaff.Nickname,
				StaffId = ProvideDataServiceInstance.CurrentStaff.Id,
				Images = _images,
				ImageCount = _images.Count(),
				IsNew = true, 
				Ext1 = catchPhraseId,
				Catchphrase = catchPhrase
			};
		}

		/// <summary>
		/// Ensures a list has at least one entry, namely a blank placeholder with Id 0. When
		/// isLocalisationList is true, each entry also gets its display number in Nr.
		/// </summary>
		private List<SpinnerModel> CheckSpinnerList(
			List<SpinnerModel> list, 
			bool isLocalisationList = false)
		{
			if (list == null || !list.Any())
			{
				list = new List<SpinnerModel>
				{
					new SpinnerModel { Id = 0, Designation = "" },
				};
			}

			// An entry whose designation gives no number (negative result) falls back to its Id
			// and is prefixed with it, e.g. Id 12 "Heel" becomes "12-Heel".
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

				// Sorted by Nr so that the entries appear in number order; the placeholder with Nr
				// 0 comes first.
				list = list.OrderBy(s => s.Nr).ToList();
			}

			return list;
		}

		/// <summary>
		/// Maps the form onto the report entity; boolean flags become "1"/"0" strings or 1/0
		/// numbers, depending on the field.
		/// </summary>
		private WoundDocu GetCurrentWoundDocu(DateTime dateTime)
		{
			return new WoundDocu
			{
				PatientId = CurrentClient.PatientId,
				Date = dateTime,
				DateFrom = DateTime.Now,
				DateTo = default,
				WoundHealDate = GetHealingDate(),
				WoundHealing = SelectedHealedStatus.Designation,
				Localisation = SelectedLocalisation.Id,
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
				Origin = SelectedOrigin.Id,
				OriginComment = OriginComment,
				DoctorInfo = "",
				StaffId = ProvideDataServiceInstance.CurrentStaff.Id,
				Initials = ProvideDataServiceInstance.CurrentStaff.Nickname,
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
		/// Returns DateTime.MinValue when HealingDate is empty or does not match the format.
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
		/// Copies the report time onto the progress and onto every attachment, so they all share
		/// one timestamp.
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
	}
}
