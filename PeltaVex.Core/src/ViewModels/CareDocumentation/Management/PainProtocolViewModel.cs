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
/// View model for the pain protocol screen: a timestamp that is never later than the current
/// minute and the answers on the protocol's scale items, added (no navigation parameter) or shown
/// read-only in details (the record's Id as parameter; opening it marks the record as read).
/// </summary>
public partial class PainProtocolViewModel : BaseDocumentationViewModel
{
        private readonly IPainProtocolDataProviderService _painProtocolDataProviderService;
        private readonly ISpinnerDataProviderService _spinnerDataProviderService;
        private readonly IStaffDataProviderService _staffDataProviderService;

        /// <summary>
        /// The record shown in details; null while adding.
        /// </summary>
        [ObservableProperty] private PainProtocol _painprotocol;

        /// <summary>
        /// True while adding; details are read-only.
        /// </summary>
        [ObservableProperty] private bool _canEdit;

        [ObservableProperty] private DateTime _selectedStartDate;
        [ObservableProperty] private TimeSpan _selectedStartTime;
        [ObservableProperty] private DateTime _minSelectedDate;
        [ObservableProperty] private DateTime _maxSelectedDate = DateTime.Now.Date;

        /// <summary>
        /// Variant1 asks items 1 to 3; Variant2, for an organisation whose lists for items 2 and 3
        /// are empty, asks item 1 only.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(Item2IsVisible), nameof(Item3IsVisible))]
        private PainProtocolViewType _viewType;

        [ObservableProperty] private List<SpinnerModel> _item1Source;
        [ObservableProperty] private List<SpinnerModel> _item2Source;
        [ObservableProperty] private List<SpinnerModel> _item3Source;

        public bool Item1IsVisible => true;
        public bool Item2IsVisible => ViewType == PainProtocolViewType.Variant1;
        public bool Item3IsVisible => ViewType == PainProtocolViewType.Variant1;

        public string Item1Title => AppResources.painprotocol_item1;
        public string Item2Title => AppResources.painprotocol_item2;
        public string Item3Title => AppResources.painprotocol_item3;

        public PainProtocolViewModel(
            IPainProtocolDataProviderService painProtocolDataProviderService,
            ISpinnerDataProviderService spinnerDataProviderService,
            IStaffDataProviderService staffDataProviderService,
            IDataManagerService dataManagerService,
            IClientDataProviderService clientDataProviderService,
            ITallevioDialogService dialogService,
            ITallevioNavigationService navigationService)
            : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
        {
            _painProtocolDataProviderService = painProtocolDataProviderService;
            _spinnerDataProviderService = spinnerDataProviderService;
            _staffDataProviderService = staffDataProviderService;
        }

        /// <summary>
        /// The lists are loaded before the time and the selections are set (a picker whose list
        /// changes drops its selection).
        /// </summary>
        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            await UpdateLists();

            if (CurrentParameter is int painprotocolId)
            {
                Mode = CareDocumentsViewMode.Details;
                await Prepare(painprotocolId);
            }
            else
            {
                Mode = CareDocumentsViewMode.Add;
                var now = DateTime.Now;
                SelectedStartDate = now.Date;
                SelectedStartTime = new TimeSpan(now.Hour, now.Minute, 0);
                CanEdit = true;
            }
        }

        /// <summary>
        /// Fills the answer lists that the pickers are bound to, and takes the view type from
        /// them.
        /// </summary>
        private async Task UpdateLists()
        {
            List<SpinnerModel> item1List = await _spinnerDataProviderService.GetPainprotocolItem1List();
            List<SpinnerModel> item2List = await _spinnerDataProviderService.GetPainprotocolItem2List();
            List<SpinnerModel> item3List = await _spinnerDataProviderService.GetPainprotocolItem3List();
            ViewType = item2List.Count == 0 && item3List.Count == 0 ? PainProtocolViewType.Variant2 : PainProtocolViewType.Variant1;
            Item1Source = CheckSpinnerList(item1List);
            Item2Source = CheckSpinnerList(item2List);
            Item3Source = CheckSpinnerList(item3List);
        }

        /// <summary>
        /// An empty or null list is replaced by a single blank entry with Id 0, so a picker always
        /// has at least one item to show and select. A non-empty list is returned as the same
        /// instance.
        /// </summary>
        private List<SpinnerModel> CheckSpinnerList(List<SpinnerModel> list)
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
        /// Every selection starts as a placeholder with a blank Designation and the default Id.
        /// </summary>
        private SpinnerModel _selectedItem1 = new SpinnerModel { Designation = "" };
        public SpinnerModel SelectedItem1
        {
            get
            {
                return _selectedItem1;
            }
            set
            {
                _selectedItem1 = value;
                OnPropertyChanged();
            }
        }

        private SpinnerModel _selectedItem2 = new SpinnerModel { Designation = "" };

        public SpinnerModel SelectedItem2
        {
            get
            {
                return _selectedItem2;
            }
            set
            {
                _selectedItem2 = value;
                OnPropertyChanged();
            }
        }

        private SpinnerModel _selectedItem3 = new SpinnerModel { Designation = "" };

        public SpinnerModel SelectedItem3
        {
            get
            {
                return _selectedItem3;
            }
            set
            {
                _selectedItem3 = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The parameter is the pain record id; each item field holds an id of its list, shown
        /// as that list's entry (none when the list no longer has it).
        /// </summary>
        private async Task Prepare(int parameter)
        {
            Painprotocol = await _painProtocolDataProviderService.GetPainProtocolById(parameter);

            SelectedStartDate = Painprotocol.Date.Date;
            SelectedStartTime = Painprotocol.Time.TimeOfDay;
            SelectedItem1 = Item1Source.FirstOrDefault(s => s.Id == Painprotocol.Item1);
            SelectedItem2 = Item2Source.FirstOrDefault(s => s.Id == Painprotocol.Item2);
            SelectedItem3 = Item3Source.FirstOrDefault(s => s.Id == Painprotocol.Item3);

            // Records that are already read are not written again, so opening a record many times
            // saves at most once.
            if (Painprotocol.EntryHasBeenRead)
                return;

            // Set on the loaded object before saving so both the view and the stored record show
            // it as read.
            Painprotocol.EntryHasBeenRead = true;
            await DataManager.UpdatePainProtocoll(Painprotocol);
            WeakReferenceMessenger.Default.Send(new PainprotocollistChangedMessage(this));
        }

        partial void OnSelectedStartDateChanged(DateTime value) => CheckTime();

        partial void OnSelectedStartTimeChanged(TimeSpan value) => CheckTime();

        /// <summary>
        /// A future time is replaced by the current time truncated to the minute, so 14:37:52
        /// becomes 14:37. The toast tells the user the picked time was rejected.
        /// </summary>
        private void CheckTime()
        {
            DateTime now = DateTime.Now;
            if (CanEdit && SelectedStartDate.Date + SelectedStartTime > now)
            {
                SelectedStartTime = new TimeSpan(now.Hour, now.Minute, 0);
                SelectedStartDate = now.Date;
                DialogService.ShowToast(AppResources.toast_featureTime);
            }
        }

        [RelayCommand]
        private Task Done() => AddPainprotocol();

        /// <summary>
        /// Stores and uploads the record and tells the list; details are read-only, so there it
        /// does nothing. Items the screen does not ask go as 0.
        /// </summary>
        public async Task AddPainprotocol()
        {
            if (!CanEdit)
                return;

            // SpecifyKind only tags the value as local time and does not shift it. This lets
            // serialization treat the wall-clock time the user picked as local.
            var date = DateTime.SpecifyKind(SelectedStartDate.Date + SelectedStartTime, DateTimeKind.Local);

            try
            {
                await ShowDataSavingPopup();
                // The arguments are positional, and several text slots are passed as empty
                // strings. Their order must match the AddNewPainprotocol signature exactly, since
                // swapping two string arguments would still compile.
                var syncResult = await DataManager.AddNewPainprotocol(
                    CurrentClient,
                    await _staffDataProviderService.GetCurrentStaff(),
                    date,
                    SelectedItem1?.Id ?? 0,
                    SelectedItem2?.Id ?? 0,
                    SelectedItem3?.Id ?? 0,
                    0,
                    0,
                    0,
                    0,
                    0,
                    0,
                    0,
                    0,
                    "",
                    "",
                    "",
                    "",
                    "",
                    "",
                    "",
                    "",
                    "",
                    ""
                   );

                await HideCurrentPopup();
                WeakReferenceMessenger.Default.Send(new PainprotocollistChangedMessage(this));
                // The outcome of the upload, success or otherwise, is handed to the base class
                // handling.
                await HandleSyncResult(syncResult, null);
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
        /// Asks for confirmation before leaving, so unsaved protocol input is not dropped by a
        /// single back press.
        /// </summary>
        public async Task BackPressedDialog()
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
        public override Task OnBackAction(Action closeCanceledAction = null) => CanEdit ? BackPressedDialog() : Close();
}
