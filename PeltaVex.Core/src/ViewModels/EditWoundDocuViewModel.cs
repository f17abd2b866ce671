/*
 * Backs a form that edits one wound documentation entry together with the progress note and
 * picture attachments saved alongside it. Prepare fills the choice lists and then copies the entry
 * from the navigation parameter into bindable properties. Initialize then sets CurrentProgress,
 * either as a copy of an existing progress with its images or as a new empty one. The view edits
 * those properties and the attachment list through the photo view and the add-file menu.
 * TrySaveWoundDocu validates the form, writes every property back into _woundDocu, stamps
 * CurrentProgress and saves both, then the attachments. Prepare must run before Initialize and
 * both before saving, because saving reads _woundDocu and CurrentProgress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.MvvmCross.Plugins.Popup;
using MvvmCross.Commands;
using PeltaVex.Core.Enums;
using PeltaVex.Core.Extensions;
using PeltaVex.Core.Models;
using PeltaVex.Core.Navigation.Data;
using PeltaVex.Core.Services;
using MvvmCross;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Services.Exceptions;

namespace PeltaVex.Core.ViewModels
{
    public partial class EditWoundDocuViewModel : BaseUploadableViewModel<EditWoundDocuParameter>
    {
        /// <summary>
        /// Shared text form for the entry date and the healing date. Prepare formats with it, the
        /// Date setter parses with it first, and GetHealingDate and ValidateHealingDate parse
        /// HealingDate only in this form.
        /// </summary>
        private const string DATE_TIME_FORMAT = "dd.MM.yyyy HH:mm";

        private readonly IProcessDataService _processDataService;
        private readonly IPopupCreator _popupCreator;
        private readonly IProgressImagesService _progressImagesService;
        private readonly IAttachmentsService _attachmentsService;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// The entry being edited, taken from the parameter's Item in Prepare. SetupWoundDocu
        /// writes the form values back into this same object when saving.
        /// </summary>
        private WoundDocu _woundDocu;
        /// <summary>
        /// Kept from Prepare so that Initialize, which runs afterwards, can read ProgressId.
        /// </summary>
        private EditWoundDocuParameter _editWoundDocuParameter;

        /// <summary>
        /// Progress note saved with the entry. Initialize sets it, and the attachment handlers and
        /// SetupProgress change its Images and ImageCount in place.
        /// </summary>
        private Progress _currentProgress;

        private bool _isRecurrence;

        private string _woundDuration;
        private string _date;
        private string _healingDate;
        private string _area;
        private string _areaUnit;
        private double _woundWidth;
        private double _woundLength;
        private string _depth;
        private string _depthUnit;
        private string _nekrose;
        private string _granulationst;
        private string _originComment;
        private string _ext3;
        private string _others;

        private string _fistula;
        private string _woundbedComment;

        private string _woundEdgeComment;

        private string _bandageChangeInterval;

        private bool _isPainSelected;
        private bool _isInfectionSelected;
        private bool _isUnterminierung;
        private bool _isTasche;

        /// <summary>
        /// Backing list for WoundtypeItems, built in Prepare with exactly two entries: Key 0 and
        /// Key 1.
        /// </summary>
        private List<AddServiceCategoryFilter> _woundtypeItems;
        private AddServiceCategoryFilter _selectedWoundtype;

        private WoundDocuEditMode _editMode { get; set; }
        
        #region COMMANDS
        /// <summary>
        /// A new command object is built on every read of the property. Each one runs
        /// ShowProgressAttachmentsView.
        /// </summary>
        public IMvxCommand ShowPhotosClick => new MvxAsyncCommand(ShowProgressAttachmentsView);
        #endregion

        #region PROPERTIES

        public Progress CurrentProgress
        {
            get { return _currentProgress; }
            set { SetProperty(ref _currentProgress, value); }
        }
        
        public bool IsRecurrence
        {
            get { return _isRecurrence; }
            set
            {
                if (value != _isRecurrence) 
                    SetProperty(ref _isRecurrence, value);
            }
        }
        
        public string WoundDuration
        {
            get { return _woundDuration; }
            set
            {
                if (value != _woundDuration)
                    SetProperty(ref _woundDuration, value);
            }
        }

        /// <summary>
        /// Setter normalises the entry date. Text that cannot be parsed is dropped, and a time
        /// later than now is replaced by now.
        /// </summary>
        public string Date
        {
            get { return _date; }
            set
            {
                // The original text is kept in val, so a value accepted only by the culture
                // fallback is stored exactly as typed and not reformatted.
                var val = value;
                var now = DateTime.Now;

                // The typed date is tried in the fixed "dd.MM.yyyy HH:mm" form first. Only if that
                // fails does it fall back to DateTime.TryParse with the current culture. Text that
                // neither form accepts is not stored.
                if (DateTime.TryParseExact(val, EditWoundDocuViewModel.DATE_TIME_FORMAT, null, System.Globalization.DateTimeStyles.None, out var date) == false)
                {
                    if (DateTime.TryParse(val, out date) == false)
                        return;
                }

                // Future times are not allowed. For example, a value one hour ahead of now is
                // replaced by the current time with seconds set to 0, formatted in
                // DATE_TIME_FORMAT, and a long toast tells the user.
                if (date > now)
                {
                    date = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
                    val = date.ToString(EditWoundDocuViewModel.DATE_TIME_FORMAT);
                    _popupCreator.ShowToast(new ToastOptions(TextSource.GetText("toast_featureTime"), ToastOptions.ShowDuration.Long));
                }
                // Reached only for parseable text, so _date always holds something one of the two
                // parses accepts. Rejected input leaves the previous value and raises no change
                // notification.
                SetProperty(ref _date, val); 
            }
        }

        /// <summary>
        /// Free text with no checks on entry. ValidateHealingDate accepts it only when it is empty
        /// or matches DATE_TIME_FORMAT under the invariant culture, and GetHealingDate converts it.
        /// </summary>
        public string HealingDate
        {
            get { return _healingDate; }
            set { SetProperty(ref _healingDate, value); }
        }

        public string Area
        {
            get { return _area; }
            set { SetProperty(ref _area, value); }
        }

        public string AreaUnit
        {
            get { return _areaUnit; }
            set { SetProperty(ref _areaUnit, value); }
        }

        /// <summary>
        /// Kept as doubles. Prepare reads them from the entry's WoundPosX and WoundPosY, and
        /// SetupWoundDocu writes them back to the same two fields.
        /// </summary>
        public double WoundWidth
        {
            get { return _woundWidth; }
            set { SetProperty(ref _woundWidth, value); }
        }
        
        public double WoundLength
        {
            get { return _woundLength; }
            set { SetProperty(ref _woundLength, value); }
        }

        public string Depth
        {
            get { return _depth; }
            set { SetProperty(ref _depth, value); }
        }

        public string DepthUnit
        {
            get { return _depthUnit; }
            set { SetProperty(ref _depthUnit, value); }
        }
        public string Nekrose
        {
            get { return _nekrose; }
            set { SetProperty(ref _nekrose, value); }
        }
        public string GranulationSt
        {
            get { return _granulationst; }
            set { SetProperty(ref _granulationst, value); }
        }
        public string OriginComment
        {
            get { return _originComment; }
            set { SetProperty(ref _originComment, value); }
        }
        public string Ext3
        {
            get { return _ext3; }
            set { SetProperty(ref _ext3, value); }
        }
        public string Others
        {
            get { return _others; }
            set { SetProperty(ref _others, value); }
        }

        public string Fistula
        {
            get { return _fistula; }
            set { SetProperty(ref _fistula, value); }
        }
        public string WoundbedComment
        {
            get { return _woundbedComment; }
            set { SetProperty(ref _woundbedComment, value); }
        }

        public string WoundEdgeComment
        {
            get { return _woundEdgeComment; }
            set { SetProperty(ref _woundEdgeComment, value); }
        }

        public string BandageChangeInterval
        {
            get { return _bandageChangeInterval; }
            set { SetProperty(ref _bandageChangeInterval, value); }
        }

        /// <summary>
        /// The three SpinnerModel selections hold whole list entries, not text. Origin and
        /// localisation are saved by Id, and the healed status is saved by Designation.
        /// </summary>
        public SpinnerModel SelectedLocalisation
        {
            get { return _selectedLocalisation; }
            set { SetProperty(ref _selectedLocalisation, value); }
        }

        public SpinnerModel SelectedOrigin
        {
            get { return _selectedOrigin; }
            set { SetProperty(ref _selectedOrigin, value); }
        }

        public SpinnerModel SelectedHealedStatus
        {
            get { return _selectedHealedStatus; }
            set { SetProperty(ref _selectedHealedStatus, value); }
        }

        /// <summary>
        /// These Designation properties hold the chosen entry's text. Prepare copies them straight
        /// from the entry, and SetupWoundDocu copies them straight back, with no check against the
        /// matching lists.
        /// </summary>
        public string SelectedClassificationDesignation
        {
            get { return _selectedClassificationDesignation; }
            set { SetProperty(ref _selectedClassificationDesignation, value); }
        }
        public string SelectedExsudationDesignation
        {
            get { return _selectedExsudationDesignation; }
            set { SetProperty(ref _selectedExsudationDesignation, value); }
        }
        public string SelectedWoundOdorDesignation
        {
            get { return _selectedWoundOdorDesignation; }
            set { SetProperty(ref _selectedWoundOdorDesignation, value); }
        }
        public string SelectedPeriwoundDesignation
        {
            get { return _selectedPeriwoundDesignation; }
            set { SetProperty(ref _selectedPeriwoundDesignation, value); }
        }

        public string SelectedWoundCleaningDesignation
        {
            get { return _selectedWoundCleaningDesignation; }
            set { SetProperty(ref _selectedWoundCleaningDesignation, value); }
        }
        public string SelectedSkinProtectionDesignation
        {
            get { return _selectedSkinProtectionDesignation; }
            set { SetProperty(ref _selectedSkinProtectionDesignation, value); }
        }
        public string SelectedWoundFillerDesignation
        {
            get { return _selectedWoundFillerDesignation; }
            set { SetProperty(ref _selectedWoundFillerDesignation, value); }
        }
        public string SelectedWoundAreaDesignation
        {
            get { return _selectedWoundAreaDesignation; }
            set { SetProperty(ref _selectedWoundAreaDesignation, value); }
        }
        public string SelectedWoundDressingDesignation
        {
            get { return _selectedWoundDressingDesignation; }
            set { SetProperty(ref _selectedWoundDressingDesignation, value); }
        }
        public string SelectedBandageDesignation
        {
            get { return _selectedBandageDesignation; }
            set { SetProperty(ref _selectedBandageDesignation, value); }
        }
        public string SelectedVacuumDesignation
        {
            get { return _selectedVacuumDesignation; }
            set { SetProperty(ref _selectedVacuumDesignation, value); }
        }
        public string SelectedNutritionalCounselingDesignation
        {
            get { return _selectedNutritionalCounselingDesignation; }
            set { SetProperty(ref _selectedNutritionalCounselingDesignation, value); }
        }

        public string SelectedWoundArtDesignation
        {
            get { return _selectedWoundArtDesignation; }
            set { SetProperty(ref _selectedWoundArtDesignation, value); }
        }

        public string SelectedWoundStadiumDesignation
        {
            get { return _selectedWoundStadiumDesignation; }
            set { SetProperty(ref _selectedWoundStadiumDesignation, value); }
        }

        public string SelectedExsudatDesignation
        {
            get { return _selectedExsudatDesignation; }
            set { SetProperty(ref _selectedExsudatDesignation, value); }
        }

        public string SelectedScaleDesignation
        {
            get { return _selectedScaleDesignation; }
            set { SetProperty(ref _selectedScaleDesignation, value); }
        }

        public string SelectedPainValueDesignation
        {
            get { return _selectedPainValueDesignation; }
            set { SetProperty(ref _selectedPainValueDesignation, value); }
        }

        public string SelectedExudateAmountDesignation
        {
            get { return _selectedExudateAmountDesignation; }
            set { SetProperty(ref _selectedExudateAmountDesignation, value); }
        }

        public string SelectedWoundMoisteningDesignation
        {
            get { return _selectedWoundMoisteningDesignation; }
            set { SetProperty(ref _selectedWoundMoisteningDesignation, value); }
        }

        public string SelectedWoundEdgeDesignation
        {
            get { return _selectedWoundEdgeDesignation; }
            set { SetProperty(ref _selectedWoundEdgeDesignation, value); }
        }

        public string SelectedEdgeProtectionDesignation
        {
            get { return _selectedEdgeProtectionDesignation; }
            set { SetProperty(ref _selectedEdgeProtectionDesignation, value); }
        }

        /// <summary>
        /// Bound checkbox states. Prepare derives them from the entry's 1/0 or "1"/"0" fields, and
        /// SetupWoundDocu turns them back into those fields.
        /// </summary>
        public bool IsPainSelected
        {
            get => _isPainSelected;
            set { SetProperty(ref _isPainSelected, value); }
        }

        public bool IsInfectionSelected
        {
            get => _isInfectionSelected;
            set { SetProperty(ref _isInfectionSelected, value); }
        }
        public bool IsUnterminierung
        {
            get => _isUnterminierung;
            set { SetProperty(ref _isUnterminierung, value); }
        }
        public bool IsTasche
        {
            get => _isTasche;
            set { SetProperty(ref _isTasche, value); }
        }

        /// <summary>
        /// Filled by UpdateLists during Prepare and then only read. These setters raise no change
        /// notification.
        /// </summary>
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

        /// <summary>
        /// Unlike the other properties, this one assigns the field and always raises a change
        /// notification, even when the same list is set again.
        /// </summary>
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
            set { SetProperty(ref _selectedWoundtype, value); }
        }

        /// <summary>
        /// These selections start as placeholder models with an empty Designation. Prepare replaces
        /// each one only when a matching list entry is found, so otherwise the placeholder's Id, Nr
        /// and Designation are what validation and saving read.
        /// </summary>
        private SpinnerModel _selectedLocalisation = new SpinnerModel{ Designation = "" };
        private SpinnerModel _selectedOrigin = new SpinnerModel { Designation = "" };
        private SpinnerModel _selectedHealedStatus = new SpinnerModel{ Designation = "" };

        /// <summary>
        /// Start empty, and Prepare overwrites them with whatever the entry holds, which may be
        /// null.
        /// </summary>
        private string _selectedClassificationDesignation = String.Empty;
        private string _selectedExsudationDesignation = String.Empty;
        private string _selectedWoundOdorDesignation = String.Empty;
        private string _selectedPeriwoundDesignation = String.Empty;
        private string _selectedWoundCleaningDesignation = String.Empty;
        private string _selectedSkinProtectionDesignation = String.Empty;
        private string _selectedWoundFillerDesignation = String.Empty;
        private string _selectedWoundAreaDesignation = String.Empty;
        private string _selectedWoundDressingDesignation = String.Empty;
        private string _selectedBandageDesignation = String.Empty;
        private string _selectedVacuumDesignation = String.Empty;
        private string _selectedNutritionalCounselingDesignation = String.Empty;
        private string _selectedWoundArtDesignation = String.Empty;
        private string _selectedWoundStadiumDesignation = String.Empty;
        private string _selectedExsudatDesignation = String.Empty;
        private string _selectedScaleDesignation = String.Empty;
        private string _selectedPainValueDesignation = String.Empty;
        private string _selectedExudateAmountDesignation = String.Empty;
        private string _selectedWoundMoisteningDesignation = String.Empty;
        private string _selectedWoundEdgeDesignation = String.Empty;
        private string _selectedEdgeProtectionDesignation = String.Empty;

        #endregion

        #region CONSTRUCTOR / INIT / DEINIT
        /// <summary>
        /// popupCreator goes to the base class and is also kept here for toasts and popups. The
        /// other services are stored for loading, saving and attachments.
        /// </summary>
        public EditWoundDocuViewModel(
            IProgressImagesService progressImagesService,
            IAttachmentsService attachmentsService,
            IProcessDataService processDataService,
            IPopupCreator popupCreator, 
            IDialogService dialogService, 
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService) : base(popupCreator, provideDataService, tallevioCrashlyticsService)
        {
            _progressImagesService = progressImagesService;
            _processDataService = processDataService;
            _popupCreator = popupCreator;
            _dialogService = dialogService;
            _attachmentsService = attachmentsService;
        }

        /// <summary>
        /// MvvmCross calls this before Initialize. It stores the parameter, builds the lists, and
        /// then copies the entry into properties. The lists must exist first, because the origin,
        /// localisation and healed-status lookups search them.
        /// </summary>
        public override void Prepare(EditWoundDocuParameter parameter)
        {
            base.Prepare(parameter);
            _editWoundDocuParameter = parameter;
            var dateTime = DateTime.Now;
            // Must run before the selection lookups below, which search OriginList,
            // LocalisationList and HealedStatusList.
            UpdateLists();
            // Stamps the given time on CurrentProgress and notifies the view, but only when
            // CurrentProgress is already set. Otherwise nothing happens.
            CreateProgressData(dateTime);
            
            _editMode = _editWoundDocuParameter.EditMode;
            _woundDocu = _editWoundDocuParameter.Item;

            // Plain values are copied one to one. Each setter raises a change notification for the
            // view.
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

            // The entry date always starts as the current time and not the entry's own stored
            // Date. Setting it through the property sends it through the Date setter's parse and
            // future-time rules.
            Date = dateTime.ToString(DATE_TIME_FORMAT);

            // The stored origin Id is resolved through the data service, and the same Id is then
            // looked up in OriginList. The list's own instance is selected so that it matches an
            // item the spinner shows.
            SpinnerModel origin = ProvideDataServiceInstance.GetWounddocuOriginById(_woundDocu.Origin);

            // If no list entry has that Id, SelectedOrigin keeps the empty placeholder, and saving
            // will then store the placeholder's Id.
            var selectedOrigin = OriginList.FirstOrDefault(el => el.Id == origin.Id);
            if (selectedOrigin != null)
                SelectedOrigin = selectedOrigin;
            
            SpinnerModel localisation = ProvideDataServiceInstance.GetWounddocuLocalisationById(_woundDocu.Localisation);
            
            // The same Id matching as for origin. The selected item carries the Nr and prefixed
            // Designation that CheckSpinnerList assigned to the list's items.
            var selectedLocalisation = LocalisationList.FirstOrDefault(el => el.Id == localisation.Id);
            if (selectedLocalisation != null)
                SelectedLocalisation = selectedLocalisation;
            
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
            // The stored heal date is always formatted, so HealingDate is never empty after
            // Prepare. A default DateTime is shown in this form as well.
            HealingDate = _woundDocu.WoundHealDate.ToString(EditWoundDocuViewModel.DATE_TIME_FORMAT);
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

            // The stored WoundHealing text is matched by exact, case-sensitive Equals against the
            // three localized designations. If nothing matches, the placeholder with an empty
            // Designation stays selected. This line needs every Designation in HealedStatusList to
            // be non-null.
            var healedStatus = HealedStatusList.FirstOrDefault(hs => hs.Designation.Equals(_woundDocu.WoundHealing));
            if (healedStatus != null)
                SelectedHealedStatus = healedStatus;

            // Pain and Infection are stored as ints and the other three flags as strings. Only 1
            // or "1" reads as true, so any other value, for example 2, shows unchecked and is
            // saved back as 0 or "0".
            IsPainSelected = _woundDocu.Pain == 1;
            IsRecurrence = _woundDocu.Recurrence == "1";
            IsInfectionSelected = _woundDocu.Infection == 1;
            IsUnterminierung = _woundDocu.IsUnterminierung == "1";
            IsTasche = _woundDocu.IsTasche == "1";
            // Always two choices, so First() and Last() below pick Key 0 and Key 1.
            WoundtypeItems = new List<AddServiceCategoryFilter>
            {
                new AddServiceCategoryFilter { Caption = TextSource.GetText("wounddocu_woundtype_acute"), Key = 0 },
                new AddServiceCategoryFilter { Caption = TextSource.GetText("wounddocu_woundtype_chronic"), Key = 1}
            };


            // A stored 0 selects Key 0, and any other value selects Key 1. For example, a stored
            // WoundType of 2 shows the second item and is saved back as 1.
            SelectedWoundtype = _woundDocu.WoundType == 0 ? WoundtypeItems.First() : WoundtypeItems.Last();
        }

        /// <summary>
        /// Runs after Prepare and sets CurrentProgress. A positive ProgressId in the parameter
        /// starts from a copy of that progress. A missing parameter or an Id of 0 or below starts a
        /// new empty progress.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            if (_editWoundDocuParameter != null && _editWoundDocuParameter.ProgressId > 0)
            {
                CurrentProgress = await PrepareCopyOfProgress(_editWoundDocuParameter.ProgressId);
            }
            else
            { 
                CurrentProgress = CreateNewProgressData();
            }
        }
        #endregion

        /// <summary>
        /// Opens the photo view in edit mode with the paths of the current images and waits for it
        /// to return. A non-null result removes every image whose path the photo view no longer
        /// lists, then notifies the view.
        /// </summary>
        private async Task ShowProgressAttachmentsView()
        {
            // Only Path is passed, so images are matched by path in both directions. An image with
            // an empty Path cannot be told apart from others here.
            List<string> urls = CurrentProgress.Images.Select(i => i.Path).ToList();
            AttachmentsInfo info = new AttachmentsInfo
            {
                Mode = ProgressPhotosViewMode.Edit,
                ImagesUrls = urls
            };

            AttachmentsInfo incres = await NavigationService.Navigate<ProgressPhotosViewModel, AttachmentsInfo, AttachmentsInfo>(info);

            // A null result leaves the images untouched.
            if(incres != null)
            {
                UpdateImagesWithUrls(incres.ImagesUrls);
                await base.RaisePropertyChanged(() => CurrentProgress);
            }
        }

        /// <summary>
        /// Only removes images and never adds them. For example, with paths a, b and c and a
        /// returned list of a and c, image b is removed and ImageCount becomes 2.
        /// </summary>
        private void UpdateImagesWithUrls(List<string> urls)
        {
            // ToList() takes a snapshot first, because removing from Images while the Where query
            // is still enumerating it would throw an InvalidOperationException.
            foreach (var img in CurrentProgress.Images.Where(i => !urls.Contains(i.Path)).ToList() )
            {
                CurrentProgress.Images.Remove(img);
            }
            // ImageCount is kept equal to the list size by hand, because Progress does not derive
            // it from Images.
            CurrentProgress.ImageCount = CurrentProgress.Images.Count();
        }

        private void CreateProgressData(DateTime dateTime)
        {
            if (CurrentProgress != null)
            {
                CurrentProgress.Date = dateTime;
                RaisePropertyChanged(() => CurrentProgress);
            }
        }

        /// <summary>
        /// Builds a new, unsaved progress for the current patient from an existing one. It copies
        /// the stored and downloaded images as new images, writes temporary files for them, and
        /// copies the source's Ext1 and Catchphrase. Staff and initials come from the current
        /// staff, not from the source.
        /// </summary>
        private async Task<Progress> PrepareCopyOfProgress(int progressId)
        {
            Progress progressToCopy = ProvideDataServiceInstance.GetProgress(progressId);
            List<Image> attachments = ProvideDataServiceInstance.GetImagesforProgess(progressToCopy);
            List<Image> attachmentsCopy = new List<Image>();
            foreach (Image image in attachments)
            {
                // The image's own Name and Path are preferred. When either is null or empty, the
                // ProgressPicture value is used, and that may be null too.
                string name = !string.IsNullOrEmpty(image.Name) ? image.Name : image.ProgressPicture?.Name;
                string path = !string.IsNullOrEmpty(image.Path) ? image.Path : image.ProgressPicture?.Path;

                // Each copy belongs to the current patient, has no date yet, and is marked new.
                // Its date is set from the progress date in SetupProgress when saving.
                Image imageCopy = new Image
                {
                    ImageBytes = image.ImageBytes,
                    PatientId = CurrentClient.PatientId,
                    Date = null,
                    IsNew = true,
                    Name = name,
                    Path = path
                };
                attachmentsCopy.Add(imageCopy);
            }

            // Images returned by DownloadAttachments are appended after the stored ones. They get
            // a Name from ProgressPicture but no Path, so ProgressPicture must be set on each of
            // them.
            List<Image> downloadedAttachments = await DownloadAttachments(progressToCopy);

            foreach (Image image in downloadedAttachments)
            {
                Image imageCopy = new Image
                {
                    ImageBytes = image.ImageBytes,
                    PatientId = CurrentClient.PatientId,
                    Date = null,
                    IsNew = true,
                    Name = image.ProgressPicture.Name
                };
                attachmentsCopy.Add(imageCopy);
            }

            // Called once with the full list of copies, after both loops and before the progress
            // is built.
            _attachmentsService.CreateTemporaryFiles(attachmentsCopy);

            // Date is not set here. SaveWoundDocu sets it through SetupProgress. ImageCount starts
            // equal to the number of copies.
            Progress newprogress = new Progress
            {
                PatientId = CurrentClient.PatientId,
                Point = "",
                Initials = ProvideDataServiceInstance.CurrentStaff.Nickname,
                StaffId = ProvideDataServiceInstance.CurrentStaff.Id,
                Images = attachmentsCopy,
                IsNew = true,
                Ext1 = progressToCopy.Ext1,
                Catchphrase = progressToCopy.Catchphrase,
                ImageCount = attachmentsCopy.Count
            };

            return newprogress;
        }

        /// <summary>
        /// Starts an empty, unsaved progress for the current patient and staff, tagged with the
        /// localized wound documentation catchphrase and its Id.
        /// </summary>
        private Progress CreateNewProgressData()
        {
            // The catchphrase text comes from the localized strings and is then turned into an Id
            // by text lookup, so the Id depends on the current language's text.
            string catchphrase = TextSource.GetText("wounddocu_catch_phrase");
            int catchphraseId = ProvideDataServiceInstance.GetCatchpraseId(catchphrase);

            Progress progress = new Progress
            {
                PatientId = CurrentClient.PatientId,
                Point = "",
                Initials = ProvideDataServiceInstance.CurrentStaff.Nickname,
                StaffId = ProvideDataServiceInstance.CurrentStaff.Id,
                Images = new List<Image>(),
                ImageCount = 0,
                IsNew = true,
                Ext1 = catchphraseId,
                Catchphrase = catchphrase
            };

            return progress;
        }

        /// <summary>
        /// Loads every choice list from the data service and passes each one through
        /// CheckSpinnerList. It then builds the fixed healed-status list, which does not come from
        /// the service.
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

            // After this step no list is null or empty. An empty or missing list becomes a single
            // blank entry with Id 0. Only the localisation list is renumbered and sorted.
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

            // Three localized choices. The first is the empty status, and the order here is the
            // order the spinner shows.
            HealedStatusList = new List<SpinnerModel>
            {
                new SpinnerModel{ Designation = TextSource.GetText("addwounddocu_healed_status_empty") },
                new SpinnerModel{ Designation = TextSource.GetText("addwounddocu_healed_status_healed") },
                new SpinnerModel{ Designation = TextSource.GetText("addwounddocu_healed_status_endoftreatment") },
            };
        }

        /// <summary>
        /// Makes a list safe to bind. A null or empty list is replaced by one blank entry with Id
        /// 0. For the localisation list, it also sets every item's Nr and sorts by it.
        /// </summary>
        private List<SpinnerModel> CheckSpinnerList(List<SpinnerModel> list, bool isLocalisationList = false)
        {
            if (list == null || !list.Any())
            {
                list = new List<SpinnerModel>
                {
                    new SpinnerModel { Id = 0, Designation = "" }
                };
            }
            
            // Localisation items use the number from GetLocalisationNumber when it is 0 or more.
            // Otherwise they fall back to their Id and get the Id as a text prefix.
            if (isLocalisationList)
            {
                foreach (SpinnerModel item in list)
                {
                    int locNum = item.GetLocalisationNumber();
                    if (locNum >= 0)
                    {
                        item.Nr = locNum;
                    }
                    else
                    {
                        // For example, an item with Id 7 and Designation "Knee" whose localisation
                        // number is negative gets Nr 7 and the Designation "7-Knee".
                        item.Nr = item.Id;
                        item.Designation = $"{item.Id}-{item.Designation}";
                    }
                }
                // The items are changed in place. Sorting then returns a new list ordered by Nr,
                // and OrderBy keeps items with equal Nr in their original order.
                list = list.OrderBy(s => s.Nr).ToList();
            }

            return list;
        }

        /// <summary>
        /// Changes CurrentProgress in place and returns the same instance. Every image gets the
        /// progress date, so images saved together all carry the entry's date.
        /// </summary>
        private Progress SetupProgress(DateTime dateTime)
        {
            CurrentProgress.Date = dateTime;
            CurrentProgress.EntryHasBeenRead = true;
            foreach(var image in CurrentProgress.Images)
            {
                image.Date = CurrentProgress.Date;
            }
            return CurrentProgress;
        }

        /// <summary>
        /// Writes every form value back into _woundDocu and returns that same object. The given
        /// time becomes the entry Date, and the helpers below rebuild the numeric and "1"/"0" flags
        /// and the heal date.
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
            // Origin and localisation are stored by Id. If no match was found in Prepare, these
            // are the placeholder's Id values.
            _woundDocu.Origin = SelectedOrigin.Id;
            _woundDocu.Localisation = SelectedLocalisation.Id;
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
            // Flags are written back in the same encodings that Prepare read them from.
            _woundDocu.Pain = IsPainSelected ? 1 : 0;
            _woundDocu.Infection = IsInfectionSelected ? 1 : 0;
            _woundDocu.IsUnterminierung = IsUnterminierung ? "1" : "0";
            _woundDocu.IsTasche = IsTasche ? "1" : "0";
            // SelectedWoundtype must not be null here. IsWoundDocuDataValid checks this before
            // saving.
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

            // The selected healed status is stored by its localized Designation, and Prepare
            // matches it by that same text when the entry is opened.
            _woundDocu.WoundHealing = SelectedHealedStatus.Designation;
            // An empty HealingDate fails to parse, so the default DateTime is stored as the heal
            // date.
            _woundDocu.WoundHealDate = GetHealingDate();
            _woundDocu.WoundPosX = WoundWidth;
            _woundDocu.WoundPosY = WoundLength;
            return _woundDocu;
        }

        /// <summary>
        /// Parses HealingDate with the invariant culture in DATE_TIME_FORMAT only. When parsing
        /// fails, the out value is default(DateTime), and that value is returned without any error.
        /// </summary>
        private DateTime GetHealingDate()
        {
            DateTime.TryParseExact(HealingDate, DATE_TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture,
              System.Globalization.DateTimeStyles.None, out var healingDateFromString);

            return healingDateFromString;
        }

        /// <summary>
        /// Entry point for saving. It validates first, and saves only when every check passes.
        /// Nothing is returned, so callers see only the dialogs and the list-changed message.
        /// </summary>
        public async Task TrySaveWoundDocu()
        {
            if (IsWoundDocuDataValid())
            {
                await SaveWoundDocu();
            }
        }

        /// <summary>
        /// Checks run in a fixed order: localisation, then wound type, then healing date. Only the
        /// first failure shows its dialog. The OK callback does nothing, so the form stays open for
        /// correction.
        /// </summary>
        private bool IsWoundDocuDataValid()
        {
            bool success = false;

            // A localisation with Nr 0 counts as not chosen.
            if (SelectedLocalisation.Nr == 0)
            {
                var option = new DialogOptions
                {
                    OkText = TextSource.GetText("dialog_ok"),
                    Title = TextSource.GetText("dialog_woundlocalisationnotset")
                };
                _dialogService.ShowSimpleOkDialog(option, () => { /* Do nothing */ });
            }
            else if (SelectedWoundtype == null)
            {
                var option1 = new DialogOptions
                {
                    OkText = TextSource.GetText("dialog_ok"),
                    Title = TextSource.GetText("dialog_woundtypenotset")
                };
                _dialogService.ShowSimpleOkDialog(option1, () => { /* Do nothing */ });
            }
            else if (!ValidateHealingDate())
            {
                var option1 = new DialogOptions
                {
                    OkText = TextSource.GetText("dialog_ok"),
                    Title = TextSource.GetText("dialog_woundhealingdatewrong")
                };
                _dialogService.ShowSimpleOkDialog(option1, () => { /* Do nothing */ });
            }
            else
            {
                success = true;
            }
            
            return success;
        }

        /// <summary>
        /// An empty healing date is allowed. Otherwise it must match DATE_TIME_FORMAT exactly under
        /// the invariant culture, the same parse that GetHealingDate uses when saving.
        /// </summary>
        private bool ValidateHealingDate()
        {
            return string.IsNullOrEmpty(HealingDate) || DateTime.TryParseExact(HealingDate, DATE_TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out _);
        }

        /// <summary>
        /// Builds the entry and the progress with one shared timestamp, then saves them. The order
        /// is: store the progress locally with the entry, send the entry, then save the
        /// attachments.
        /// </summary>
        private async Task SaveWoundDocu()
        {
            try
            {
                // Date is read in DATE_TIME_FORMAT first, then with the same current-culture parse
                // the setter accepts. Only UnauthorizedException is handled in this method, so any
                // other exception reaches the caller.
                if (DateTime.TryParseExact(Date, DATE_TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime dateTime) == false)
                    dateTime = DateTime.Parse(Date);
                // Entry and progress get the same dateTime, so the progress and its images carry
                // the entry's time.
                WoundDocu woundDocu = SetupWoundDocu(dateTime);
                Progress progress = SetupProgress(dateTime);
                                
                // Called before the upload, so the progress is stored whatever
                // UpdateWoundDocuAsync returns.
                _processDataService.SaveProgressForWounddocu(woundDocu, progress);
                
                var result =  await _processDataService.UpdateWoundDocuAsync(woundDocu);
                
                // Runs whatever the sync result is, and uses the current staff Id.
                await _attachmentsService.SaveAttachments(CurrentProgress, ProvideDataServiceInstance.CurrentStaff.Id);

                // The result is handed to the base handling. Listeners are told the wound
                // documentation list changed only when the result is OK.
                this.HandleSyncResult(result);

                if (result == SyncResult.OK)
                {
                    FireMessage(new WoundDoculistChangedMessage(this));
                }
            }
            catch (UnauthorizedException)
            {
                // Only an unauthorized error from the calls above is caught here.
                HandleUnauthorizedException();
            }
        }

        /// <summary>
        /// Asks whether to leave. Yes closes the view without saving, and No keeps the form open
        /// with its edits.
        /// </summary>
        public void BackPressedDialog()
        {
            PopupOptions parms = new PopupOptions(TextSource.GetText("back_popup_title"),
                                              TextSource.GetText("back_popup_message"),
                                              TextSource.GetText("dialog_yes"),
                                              TextSource.GetText("dialog_no"),
                                              async delegate {
                                                  await CloseView();
                                              }, delegate {
                                                  // do nothing
                                              });
            _popupCreator.ShowSimplePopup(parms, false);
        }


        /// <summary>
        /// Offers three ways to add an attachment: picture, photo and file. The view supplies
        /// getCustomView to draw each item, and the chosen item is handled by OnMenuItemSelected.
        /// </summary>
        public void ShowAddFileMenu(Func<PopupListItem, object> getCustomView)
        {
            var listItems = new List<PopupListItem>
            {
                new PopupListItem { Type = SelectFileItemType.AddPicture, Text = TextSource.GetText("selectfile_popup_addpicture") },
                new PopupListItem { Type = SelectFileItemType.AddPhoto, Text = TextSource.GetText("selectfile_popup_addphoto") },
                new PopupListItem { Type = SelectFileItemType.AddFile, Text = TextSource.GetText("selectfile_popup_addfile") }
            };

            PopupOptions parms = new PopupOptions(TextSource.GetText("back_popup_title"),
                                              TextSource.GetText("back_popup_message"));

            _dialogService.ShowListPopup(listItems, OnMenuItemSelected, getCustomView);
        }

        /// <summary>
        /// Picks an attachment of the chosen type and adds it to CurrentProgress. A null result is
        /// ignored. An attachment whose Name matches an existing image is also ignored, so two
        /// files with the same name cannot both be added.
        /// </summary>
        private async void OnMenuItemSelected(PopupListItem item)
        {
            try
            {
                Image attachment = await _attachmentsService.PickAttachmentAsync(item.Type);
                if (attachment != null && !CurrentProgress.Images.Any(i => i.Name == attachment.Name))
                {
                    attachment.PatientId = ProvideDataServiceInstance.CurrentClient.Id;
                    // ImageCount is raised together with the Add so that it stays equal to
                    // Images.Count.
                    CurrentProgress.ImageCount += 1;
                    CurrentProgress.Images.Add(attachment);
                    await base.RaisePropertyChanged(() => CurrentProgress);
                }
            }
            catch (FileSizeException)
            {
                // A file that is too large is reported with a long toast, and nothing is added.
                _popupCreator.ShowToast(new ToastOptions(TextSource.GetText("toast_attachment_size_is_too_big"), ToastOptions.ShowDuration.Long));
            }
        }
        /// <summary>
        /// Shows a loading popup with the localized loading title and message.
        /// </summary>
        private void ShowLoadDialog()
        {
            PopupOptions parms = new PopupOptions(TextSource.GetText("dialog_loadingtitle"),
                                                TextSource.GetText("dialog_loadingmessage"));
            _popupCreator.ShowLoadDialog(parms);
        }
    }
}
