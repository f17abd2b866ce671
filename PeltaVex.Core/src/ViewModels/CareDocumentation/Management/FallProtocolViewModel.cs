/*
 * Records a client's fall and shows a stored report. InitializeAsync loads nine picker lists from
 * the spinner service, then either fills every field from a stored report chosen by an int
 * parameter or starts an empty report dated now. Pickers hold SpinnerModel entries, but the report
 * keeps only their Designation text, so loading matches stored text back to list entries and
 * saving sends each entry's text. Comment setters cut text to FallProtocol.MaxCommentLength, and
 * the date and time handlers pull a future fall time back to the current minute while CanEdit is
 * true. SaveAsync only ever adds a new report, and both saving and first opening an unread report
 * send FallprotocollistChangedMessage on the default WeakReferenceMessenger.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Exceptions;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.ViewModels.CareDocumentation.Management;

/// <summary>
/// A fall report: added (no navigation parameter) or shown read-only in details (the report's Id
/// as parameter; opening it marks the report as read).
/// </summary>
public partial class FallProtocolViewModel : BaseDocumentationViewModel
{
        /// <summary>
        /// Reports are read by id through the fall protocol service, the spinner service supplies
        /// the picker lists, and the staff service supplies the current staff member passed to the
        /// data manager on save.
        /// </summary>
        private readonly IFallProtocolDataProviderService _fallProtocolDataProviderService;
        private readonly ISpinnerDataProviderService _spinnerDataProviderService;
        private readonly IStaffDataProviderService _staffDataProviderService;

        /// <summary>
        /// The report shown in details; null while adding.
        /// </summary>
        [ObservableProperty] private FallProtocol _currentFallProtocol;

        /// <summary>
        /// True while adding; details are read-only.
        /// </summary>
        [ObservableProperty] private bool _canEdit;

        /// <summary>
        /// The day and time of the fall.
        /// </summary>
        [ObservableProperty] private DateTime _selectedStartDate;
        /// <summary>
        /// The fall time is SelectedStartDate's date plus this time of day. Seconds are zero
        /// whenever the code sets it from the clock, but a stored report keeps its own seconds.
        /// </summary>
        [ObservableProperty] private TimeSpan _selectedStartTime;
        /// <summary>
        /// Taken once when the view model is built, so a page left open past midnight still caps
        /// the picker at the earlier day; CheckFallTime compares against the live clock instead.
        /// </summary>
        [ObservableProperty] private DateTime _maxSelectedDate = DateTime.Now.Date;

        /// <summary>
        /// These hand-written setters raise PropertyChanged on every assignment, even of the same
        /// entry, while SelectedSituationAfterFall uses SetProperty and stays silent for an equal
        /// value. After Prepare a selection can be null when no list entry has the stored
        /// Designation.
        /// </summary>
        public SpinnerModel SelectedFallsite
        {
            get => _selectedFallsite;
            set
            {
                _selectedFallsite = value;
                OnPropertyChanged();
            }
        }
        public SpinnerModel SelectedFallart
        {
            get => _selectedFallart;
            set
            {
                _selectedFallart = value;
                OnPropertyChanged();
            }
        }
        public SpinnerModel SelectedFallcause
        {
            get => _selectedFallcause;
            set
            {
                _selectedFallcause = value;
                OnPropertyChanged();
            }
        }
        public SpinnerModel SelectedInjurytype
        {
            get => _selectedInjurytype;
            set
            {
                _selectedInjurytype = value;
                OnPropertyChanged();
            }
        }
        public SpinnerModel SelectedFootwear
        {
            get => _selectedFootwear;
            set
            {
                _selectedFootwear = value;
                OnPropertyChanged();
            }
        }
        public SpinnerModel SelectedPrecautions
        {
            get => _selectedPrecautions;
            set
            {
                _selectedPrecautions = value;
                OnPropertyChanged();
            }
        }
        public SpinnerModel SelectedAid
        {
            get => _selectedAid;
            set
            {
                _selectedAid = value;
                OnPropertyChanged();
            }
        }
        public SpinnerModel SelectedInjurysite
        {
            get => _selectedInjurysite;
            set
            {
                _selectedInjurysite = value;
                OnPropertyChanged();
            }
        }

        public SpinnerModel SelectedSituationAfterFall { get => _selectedSituationAfterFall; set => SetProperty(ref _selectedSituationAfterFall, value); }
        /// <summary>
        /// Typed or loaded text passes through Cut before it is stored, so the bound field shows
        /// the shortened text; null passes through as null.
        /// </summary>
        public string FallsiteComment
        {
            get => _fallsiteComment;
            set
            {
                _fallsiteComment = Cut(value);
                OnPropertyChanged();
            }
        }
        public string FallartComment
        {
            get => _fallartComment;
            set
            {
                _fallartComment = Cut(value);
                OnPropertyChanged();
            }
        }
        public string FallcauseComment
        {
            get => _fallcauseComment;
            set
            {
                _fallcauseComment = Cut(value);
                OnPropertyChanged();
            }
        }
        public string InjurytypeComment
        {
            get => _injurytypeComment;
            set
            {
                _injurytypeComment = Cut(value);
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Cut the same way as the other comments, but through SetProperty, so an unchanged value
        /// raises no notice. In details it holds the report's Roll field.
        /// </summary>
        public string SituationAfterFallComment { get => _situationAfterFallComment; set => SetProperty(ref _situationAfterFallComment, Cut(value)); }
        public string FootwearComment
        {
            get => _footwearComment;
            set
            {
                _footwearComment = Cut(value);
                OnPropertyChanged();
            }
        }
        public string PrecautionsComment
        {
            get => _precautionsComment;
            set
            {
                _precautionsComment = Cut(value);
                OnPropertyChanged();
            }
        }
        public string AidComment
        {
            get => _aidComment;
            set
            {
                _aidComment = Cut(value);
                OnPropertyChanged();
            }
        }
        public string InjurysiteComment
        {
            get => _injurysiteComment;
            set
            {
                _injurysiteComment = Cut(value);
                OnPropertyChanged();
            }
        }
        public string RelativesComment
        {
            get => _relativesComment;
            set
            {
                _relativesComment = Cut(value);
                OnPropertyChanged();
            }
        }
        public string WitnessesComment
        {
            get => _witnessesComment;
            set
            {
                _witnessesComment = Cut(value);
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Filled from the report's RelativesInform number by Prepare and sent back as 1 or 0 by
        /// SaveAsync.
        /// </summary>
        public bool AreRelativesInformed
        {
            get => _areRelativesInformed;
            set
            {
                _areRelativesInformed = value;
                OnPropertyChanged();
            }
        }
        public bool IsWitnessesSelected
        {
            get => _isWitnessesSelected;
            set
            {
                _isWitnessesSelected = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// These lists raise no change notice, which is why InitializeAsync raises one notice for
        /// all bindings after filling them. SituationAfterFallList skips CheckSpinnerList and may
        /// be null or empty.
        /// </summary>
        public List<SpinnerModel> FallsiteList { get; set; }
        public List<SpinnerModel> FallartList { get; set; }
        public List<SpinnerModel> FallcauseList { get; set; }
        public List<SpinnerModel> InjurytypeList { get; set; }
        public List<SpinnerModel> SituationAfterFallList { get; set; }
        public List<SpinnerModel> FootwearList { get; set; }
        public List<SpinnerModel> PrecautionsList { get; set; }
        public List<SpinnerModel> AidList { get; set; }
        public List<SpinnerModel> InjurysiteList { get; set; }

        /// <summary>
        /// Every selection starts as a placeholder with an empty Designation rather than null.
        /// </summary>
        SpinnerModel _selectedFallsite = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedFallart = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedFallcause = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedInjurytype = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedFootwear = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedPrecautions = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedAid = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedInjurysite = new SpinnerModel { Designation = "" };
        SpinnerModel _selectedSituationAfterFall = new SpinnerModel { Designation = "" };
        /// <summary>
        /// Comments start as empty strings rather than null, so a new report sends "" for every
        /// comment field left untouched.
        /// </summary>
        string _fallsiteComment = "";
        string _fallartComment = "";
        string _fallcauseComment = "";
        string _injurytypeComment = "";
        string _situationAfterFallComment = "";
        string _footwearComment = "";
        string _precautionsComment = "";
        string _aidComment = "";
        string _injurysiteComment = "";
        string _relativesComment = "";
        string _witnessesComment = "";
        bool _areRelativesInformed;
        bool _isWitnessesSelected;

        /// <summary>
        /// Only the three screen-specific services are kept here; the data manager, client, dialog
        /// and navigation services go to the base.
        /// </summary>
        public FallProtocolViewModel(
            IFallProtocolDataProviderService fallProtocolDataProviderService,
            ISpinnerDataProviderService spinnerDataProviderService,
            IStaffDataProviderService staffDataProviderService,
            IDataManagerService dataManagerService,
            IClientDataProviderService clientDataProviderService,
            ITallevioDialogService dialogService,
            ITallevioNavigationService navigationService)
            : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
        {
            _fallProtocolDataProviderService = fallProtocolDataProviderService;
            _spinnerDataProviderService = spinnerDataProviderService;
            _staffDataProviderService = staffDataProviderService;
        }

        /// <summary>
        /// A comment is at most FallProtocol.MaxCommentLength characters; longer text is cut.
        /// </summary>
        private static string Cut(string value) =>
            value?.Length > FallProtocol.MaxCommentLength ? value[..FallProtocol.MaxCommentLength] : value;

        /// <summary>
        /// Lists are loaded before the fall time is set so the pickers have their items when the
        /// view binds; in details the report's values are shown instead.
        /// </summary>
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            await UpdateLists();
            // The lists are plain properties: one notice refreshes every binding, before any
            // selection is set (a picker whose list changes drops its selection).
            OnPropertyChanged(string.Empty);

            // An int parameter is taken as the report's id and opens details; any other parameter,
            // null included, starts a new report. CanEdit stays false in details, so the stored
            // fall time is shown as it is and never clamped.
            if (CurrentParameter is int fallprotocolId)
            {
                Mode = CareDocumentsViewMode.Details;
                await Prepare(fallprotocolId);
            }
            else
            {
                // Date and time are set while CanEdit is still false, so these assignments skip
                // the future-time check; they are rounded down to the minute and cannot lie ahead
                // of now anyway.
                Mode = CareDocumentsViewMode.Add;
                var now = DateTime.Now;
                SelectedStartDate = now.Date;
                SelectedStartTime = new TimeSpan(now.Hour, now.Minute, 0);
                CanEdit = true;
            }
        }

        /// <summary>
        /// Each list is replaced with a single blank entry when the provider returns null or
        /// nothing, so the pickers always have at least one item; SituationAfterFallList is not
        /// passed through CheckSpinnerList and keeps whatever the provider returned.
        /// </summary>
        async Task UpdateLists()
        {
            // The nine lists are fetched one after another, each call awaited before the next
            // starts.
            FallsiteList = await _spinnerDataProviderService.GetFallprotocolFallsiteList();
            FallartList = await _spinnerDataProviderService.GetFallprotocolFallartList();
            FallcauseList = await _spinnerDataProviderService.GetFallprotocolFallcauseList();
            InjurytypeList = await _spinnerDataProviderService.GetFallprotocolInjurytypeList();
            SituationAfterFallList = await _spinnerDataProviderService.GetFallprotocolSituationAfterList();
            FootwearList = await _spinnerDataProviderService.GetFallprotocolFootwearList();
            PrecautionsList = await _spinnerDataProviderService.GetFallprotocolPrecautionsList();
            AidList = await _spinnerDataProviderService.GetFallprotocolAidList();
            InjurysiteList = await _spinnerDataProviderService.GetFallprotocolInjurysiteList();

            FallsiteList = CheckSpinnerList(FallsiteList);
            FallartList = CheckSpinnerList(FallartList);
            FallcauseList = CheckSpinnerList(FallcauseList);
            InjurytypeList = CheckSpinnerList(InjurytypeList);
            FootwearList = CheckSpinnerList(FootwearList);
            PrecautionsList = CheckSpinnerList(PrecautionsList);
            AidList = CheckSpinnerList(AidList);
            InjurysiteList = CheckSpinnerList(InjurysiteList);
        }

        /// <summary>
        /// Returns the same list object when it has at least one entry; otherwise a new list with
        /// one entry of Id 0 and an empty Designation. For example, an empty list from the provider
        /// leaves the picker with one blank choice, whose text on save is "".
        /// </summary>
        List<SpinnerModel> CheckSpinnerList(List<SpinnerModel> list)
        {
            if (list == null || list.Count == 0)
            {
                list = new List<SpinnerModel>
                {
                    new SpinnerModel
                    {
                        Id = 0,
                        Designation = ""
                    }
                };
            }
            return list;
        }

        /// <summary>
        /// Loads the report and shows its answers: each stored text selects the list entry of the
        /// same Designation (none when the list no longer has it), and a 0/1 flag counts as set
        /// only when it equals 1.
        /// </summary>
        private async Task Prepare(int parameter)
        {
            CurrentFallProtocol = await _fallProtocolDataProviderService.GetFallprotocolById(parameter);

            // The stored fall time is split into its date and its time of day; this runs while
            // CanEdit is false, so a stored time is not clamped.
            SelectedStartDate = CurrentFallProtocol.FallTime.Date;
            SelectedStartTime = CurrentFallProtocol.FallTime.TimeOfDay;
            // Matching is exact string equality on Designation; with no match FirstOrDefault gives
            // null, which replaces the placeholder and leaves the picker without a choice.
            SelectedFallsite = FallsiteList.FirstOrDefault(s => s.Designation == CurrentFallProtocol.Fallsite);
            SelectedFallart = FallartList.FirstOrDefault(s => s.Designation == CurrentFallProtocol.Fallart);
            SelectedFallcause = FallcauseList.FirstOrDefault(s => s.Designation == CurrentFallProtocol.Fallcause);
            SelectedInjurytype = InjurytypeList.FirstOrDefault(s => s.Designation == CurrentFallProtocol.Injurytype);
            SelectedFootwear = FootwearList.FirstOrDefault(s => s.Designation == CurrentFallProtocol.Footwear);
            SelectedPrecautions = PrecautionsList.FirstOrDefault(s => s.Designation == CurrentFallProtocol.Precautions);
            SelectedAid = AidList.FirstOrDefault(s => s.Designation == CurrentFallProtocol.Aid);
            SelectedInjurysite = InjurysiteList.FirstOrDefault(s => s.Designation == CurrentFallProtocol.Injurysite);
            // This list was not normalized, so the null-conditional call covers a provider that
            // returned null; the stored Bedrail text selects the entry.
            SelectedSituationAfterFall = SituationAfterFallList?.FirstOrDefault(s => s.Designation == CurrentFallProtocol.Bedrail);
            FallsiteComment = CurrentFallProtocol.FallsiteComment;
            FallartComment = CurrentFallProtocol.FallartComment;
            FallcauseComment = CurrentFallProtocol.FallcauseComment;
            InjurytypeComment = CurrentFallProtocol.InjurytypeComment;
            // These go through the comment setters, so stored text longer than MaxCommentLength is
            // shortened on display.
            SituationAfterFallComment = CurrentFallProtocol.Roll;
            FootwearComment = CurrentFallProtocol.FootwearComment;
            PrecautionsComment = CurrentFallProtocol.PrecautionsComment;
            AidComment = CurrentFallProtocol.AidComment;
            InjurysiteComment = CurrentFallProtocol.InjurysiteComment;
            RelativesComment = CurrentFallProtocol.RelativesInformComment;
            WitnessesComment = CurrentFallProtocol.WitnessesComment;
            // Any stored value other than 1, such as 0 or 2, leaves the flag unset.
            AreRelativesInformed = CurrentFallProtocol.RelativesInform == 1;
            IsWitnessesSelected = CurrentFallProtocol.Witnesses == 1;

            // A report already marked read is not written again, and no list message is sent.
            if (CurrentFallProtocol.EntryHasBeenRead)
                return;

            // The read flag is set on the loaded object and stored through the data manager before
            // the change message goes out.
            CurrentFallProtocol.EntryHasBeenRead = true;
            await DataManager.UpdateFallProtocoll(CurrentFallProtocol);
            WeakReferenceMessenger.Default.Send(new FallprotocollistChangedMessage(this));
        }

        /// <summary>
        /// Both are the partial hooks generated for the observable date and time fields, so every
        /// picker change reruns the check.
        /// </summary>
        partial void OnSelectedStartDateChanged(DateTime value) => CheckFallTime();

        partial void OnSelectedStartTimeChanged(TimeSpan value) => CheckFallTime();

        /// <summary>
        /// A fall time later than now is clamped to the current minute with seconds dropped, and a
        /// toast is shown.
        /// </summary>
        private void CheckFallTime()
        {
            var date = DateTime.Now;
            // Example: at 14:37:52 a pick of 15:00 today gives 15:00 > 14:37:52, so the time
            // becomes 14:37 and the date today. These assignments fire the change hooks again and
            // rerun this check, which stops once the clamped values are not after now.
            if (CanEdit && SelectedStartDate.Date + SelectedStartTime > date)
            {
                SelectedStartTime = new TimeSpan(date.Hour, date.Minute, 0);
                SelectedStartDate = date.Date;
                // The toast task is not awaited, so the check returns without waiting for it.
                DialogService.ShowToast(AppResources.toast_featureTime);
            }
        }

        /// <summary>
        /// Flags are sent as 1 or 0 and selections as their Designation text. The report is
        /// stored, uploaded, and the list told; details are read-only, so there it does nothing.
        /// </summary>
        [RelayCommand]
        public async Task SaveAsync()
        {
            // In details CanEdit is false, so the command ends here and nothing is stored.
            if (!CanEdit)
                return;

            // A picker left untouched holds no entry and is sent as "".
            static string Text(SpinnerModel spinner) => spinner?.Designation ?? "";
            var relativesInformed = AreRelativesInformed ? 1 : 0;
            var witnessesSelected = IsWitnessesSelected ? 1 : 0;

            // Marks the wall-clock time as local without shifting it, so any later conversion
            // to UTC treats it as device time.
            var time = DateTime.SpecifyKind(SelectedStartDate.Date + SelectedStartTime, DateTimeKind.Local);
            try
            {
                // The saving popup shows before the staff lookup and the upload, so it covers both
                // awaits.
                await ShowDataSavingPopup();
                // The literal "" and 0 arguments fill parameters this screen has no input for.
                var result = await DataManager.AddNewFallprotocol(
                    CurrentClient,
                    await _staffDataProviderService.GetCurrentStaff(),
                    time,
                    Text(SelectedFallsite),
                    FallsiteComment,
                    Text(SelectedFallart),
                    FallartComment,
                    Text(SelectedFallcause),
                    FallcauseComment,
                    Text(SelectedInjurytype),
                    InjurytypeComment,
                    "",
                    Text(SelectedFootwear),
                    "",
                    "",
                    "",
                    "",
                    Text(SelectedSituationAfterFall),
                    SituationAfterFallComment,
                    Text(SelectedInjurysite),
                    InjurysiteComment,
                    0,
                    0,
                    FootwearComment,
                    Text(SelectedPrecautions),
                    PrecautionsComment,
                    Text(SelectedAid),
                    AidComment,
                    0,
                    0,
                    0,
                    0,
                    relativesInformed,
                    RelativesComment,
                    witnessesSelected,
                    WitnessesComment);
                await HideCurrentPopup();
                // The message is sent before HandleSyncResult sees the result, so it goes out
                // whether or not the sync succeeded.
                WeakReferenceMessenger.Default.Send(new FallprotocollistChangedMessage(this));
                // No follow-up action is passed, unlike an edit that returns to details.
                await HandleSyncResult(result);
            }
            catch (UnauthorizedException)
            {
                // Only UnauthorizedException is handled, by the base handler; any other exception
                // leaves the method after the finally block.
                await HandleUnauthorizedException();
            }
            finally
            {
                // Hiding runs a second time after a normal save and also removes the popup when an
                // exception left the try early.
                await HideCurrentPopup();
            }
        }

        /// <summary>
        /// Asks before closing: Yes closes the page without saving, No leaves it open with its
        /// input. OnBackAction calls this while adding, and the page can bind it as a command.
        /// </summary>
        [RelayCommand]
        public async Task CloseEditAsync()
        {
            if (await DialogService.DisplayConfirm(
                AppResources.back_popup_title,
                AppResources.back_popup_message,
                AppResources.dialog_yes,
                AppResources.dialog_no))
                await Close();
        }

        /// <summary>
        /// Back asks first while adding; read-only details close directly.
        /// </summary>
        public override Task OnBackAction(Action closeCanceledAction = null) => CanEdit ? CloseEditAsync() : Close();
}
