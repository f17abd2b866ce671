using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Prinonor.MvvmCross.Plugins.Popup;
using MvvmCross;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;
using PeltaVex.Core.Services.Exceptions;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// View model for the pain protocol entry screen: a timestamp that is never later than the
    /// current minute, eleven spinner answers, free-text medication fields, and a
    /// confirm-before-leave dialog.
    /// </summary>
    public class AddPainProtocolViewModel : BaseUploadableViewModel
    {
        private string _date;
        public string Date
        {
            get => _date;
            set
            {
                DateTime now = DateTime.Now;
                // The exact format is tried first because this is the format the property itself
                // writes. Anything else falls back to DateTime.Parse with the current culture,
                // which throws FormatException on text it cannot read, so the setter does not
                // swallow bad input.
                if (!DateTime.TryParseExact(value, "dd.MM.yyyy HH:mm", null, DateTimeStyles.None, out DateTime out_value))
                {
                    out_value = DateTime.Parse(value);                    
                }
                // A future time is replaced by the current time truncated to the minute, so
                // 14:37:52 becomes "14:37". The toast tells the user the picked time was rejected.
                if (out_value > now)
                {
                    out_value = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
                    _date = out_value.ToString("dd.MM.yyyy HH:mm");
                    _popupCreator.ShowToast(new ToastOptions(TextSource.GetText("toast_featureTime"), ToastOptions.ShowDuration.SHORT));
                }
                else _date = value;
                // This is raised in both branches, so a bound picker showing a future time is
                // reset to the clamped value.
                RaisePropertyChanged(() => Date);
            }
        }

        private readonly IProcessDataService _processDataService;
        private readonly IPopupCreator _popupCreator;

        public AddPainProtocolViewModel(IProcessDataService processDataService,
            IPopupCreator popupCreator,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(popupCreator, provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _popupCreator = popupCreator;
        }

        /// <summary>
        /// The lists are loaded before Date is set. The Date setter parses and may show a toast, so
        /// it runs only after the base initialization has finished.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            UpdateLists();
            // This goes through the setter rather than the field, so the initial value is checked
            // by the same parse and clamp as a user edit and the view is notified.
            Date = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
        }

        /// <summary>
        /// Fills the eleven answer lists that the spinners are bound to. The ItemNList properties
        /// raise no change notification, so the view only sees them if they are filled before it
        /// binds.
        /// </summary>
        private void UpdateLists()
        {
            List<SpinnerModel> item1List = ProvideDataServiceInstance.GetPainprotocolItem1List();
            List<SpinnerModel> item2List = ProvideDataServiceInstance.GetPainprotocolItem2List();
            List<SpinnerModel> item3List = ProvideDataServiceInstance.GetPainprotocolItem3List();
            List<SpinnerModel> item4List = ProvideDataServiceInstance.GetPainprotocolItem4List();
            List<SpinnerModel> item5List = ProvideDataServiceInstance.GetPainprotocolItem5List();
            List<SpinnerModel> item6List = ProvideDataServiceInstance.GetPainprotocolItem6List();
            List<SpinnerModel> item7List = ProvideDataServiceInstance.GetPainprotocolItem7List();
            List<SpinnerModel> item8List = ProvideDataServiceInstance.GetPainprotocolItem8List();
            List<SpinnerModel> item9List = ProvideDataServiceInstance.GetPainprotocolItem9List();
            List<SpinnerModel> item10List = ProvideDataServiceInstance.GetPainprotocolItem10List();
            List<SpinnerModel> item11List = ProvideDataServiceInstance.GetPainprotocolItem11List();
            Item1List = CheckSpinnerList(item1List);
            Item2List = CheckSpinnerList(item2List);
            Item3List = CheckSpinnerList(item3List);
            Item4List = CheckSpinnerList(item4List);
            Item5List = CheckSpinnerList(item5List);
            Item6List = CheckSpinnerList(item6List);
            Item7List = CheckSpinnerList(item7List);
            Item8List = CheckSpinnerList(item8List);
            Item9List = CheckSpinnerList(item9List);
            Item10List = CheckSpinnerList(item10List);
            Item11List = CheckSpinnerList(item11List);
        }

        /// <summary>
        /// An empty or null list is replaced by a single blank entry with Id 0, so a spinner always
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
        /// This keeps AddPainprotocol from dereferencing null if the user never touches a spinner.
        /// </summary>
        private SpinnerModel _selectedSelectedItem1 = new SpinnerModel { Designation = "" };
        public SpinnerModel SelectedItem1
        {
            get
            {
                return _selectedSelectedItem1;
            }
            set
            {
                _selectedSelectedItem1 = value;
                RaisePropertyChanged(() => SelectedItem1);
            }
        }

        private SpinnerModel _selectedSelectedItem2 = new SpinnerModel { Designation = "" };

        public SpinnerModel SelectedItem2
        {
            get
            {
                return _selectedSelectedItem2;
            }
            set
            {
                _selectedSelectedItem2 = value;
                RaisePropertyChanged(() => SelectedItem2);
            }
        }

        private SpinnerModel _selectedSelectedItem3 = new SpinnerModel { Designation = "" };

        public SpinnerModel SelectedItem3
        {
            get
            {
                return _selectedSelectedItem3;
            }
            set
            {
                _selectedSelectedItem3 = value;
                RaisePropertyChanged(() => SelectedItem3);
            }
        }

        private SpinnerModel _selectedSelectedItem4 = new SpinnerModel { Designation = "" };

        public SpinnerModel SelectedItem4
        {
            get
            {
                return _selectedSelectedItem4;
            }
            set
            {
                _selectedSelectedItem4 = value;
                RaisePropertyChanged(() => SelectedItem4);
            }
        }

        private SpinnerModel _selectedSelectedItem5 = new SpinnerModel { Designation = "" };

        public SpinnerModel SelectedItem5
        {
            get
            {
                return _selectedSelectedItem5;
            }
            set
            {
                _selectedSelectedItem5 = value;
                RaisePropertyChanged(() => SelectedItem5);
            }
        }

        private SpinnerModel _selectedSelectedItem6 = new SpinnerModel { Designation = "" };

        public SpinnerModel SelectedItem6
        {
            get
            {
                return _selectedSelectedItem6;
            }
            set
            {
                _selectedSelectedItem6 = value;
                RaisePropertyChanged(() => SelectedItem6);
            }
        }

        private SpinnerModel _selectedSelectedItem7 = new SpinnerModel { Designation = "" };

        public SpinnerModel SelectedItem7
        {
            get
            {
                return _selectedSelectedItem7;
            }
            set
            {
                _selectedSelectedItem7 = value;
                RaisePropertyChanged(() => SelectedItem7);
            }
        }

        private SpinnerModel _selectedSelectedItem8 = new SpinnerModel { Designation = "" };

        public SpinnerModel SelectedItem8
        {
            get
            {
                return _selectedSelectedItem8;
            }
            set
            {
                _selectedSelectedItem8 = value;
                RaisePropertyChanged(() => SelectedItem8);
            }
        }

        private SpinnerModel _selectedSelectedItem9 = new SpinnerModel { Designation = "" };

        public SpinnerModel SelectedItem9
        {
            get
            {
                return _selectedSelectedItem9;
            }
            set
            {
                _selectedSelectedItem9 = value;
                RaisePropertyChanged(() => SelectedItem9);
            }
        }

        private SpinnerModel _selectedSelectedItem10 = new SpinnerModel { Designation = "" };

        public SpinnerModel SelectedItem10
        {
            get
            {
                return _selectedSelectedItem10;
            }
            set
            {
                _selectedSelectedItem10 = value;
                RaisePropertyChanged(() => SelectedItem10);
            }
        }

        private SpinnerModel _selectedSelectedItem11 = new SpinnerModel { Designation = "" };

        public SpinnerModel SelectedItem11
        {
            get
            {
                return _selectedSelectedItem11;
            }
            set
            {
                _selectedSelectedItem11 = value;
                RaisePropertyChanged(() => SelectedItem11);
            }
        }

        private string _medication = "";

        public string Medication
        {
            get
            {
                return _medication;
            }
            set
            {
                _medication = value;
                RaisePropertyChanged(() => Medication);
            }
        }

        private string _medicationComment = "";

        public string MedicationComment
        {
            get
            {
                return _medicationComment;
            }
            set
            {
                _medicationComment = value;
                RaisePropertyChanged(() => MedicationComment);
            }
        }

        private string _resmedication = "";

        public string ResMedication
        {
            get
            {
                return _resmedication;
            }
            set
            {
                _resmedication = value;
                RaisePropertyChanged(() => ResMedication);
            }
        }

        private string _resmedicationComment = "";

        public string ResMedicationComment
        {
            get
            {
                return _resmedicationComment;
            }
            set
            {
                _resmedicationComment = value;
                RaisePropertyChanged(() => ResMedicationComment);
            }
        }

        private string _sideEffects = "";

        public string SideEffects
        {
            get
            {
                return _sideEffects;
            }
            set
            {
                _sideEffects = value;
                RaisePropertyChanged(() => SideEffects);
            }
        }

        public List<SpinnerModel> Item1List { get; set; }
        public List<SpinnerModel> Item2List { get; set; }
        public List<SpinnerModel> Item3List { get; set; }
        public List<SpinnerModel> Item4List { get; set; }
        public List<SpinnerModel> Item5List { get; set; }
        public List<SpinnerModel> Item6List { get; set; }
        public List<SpinnerModel> Item7List { get; set; }
        public List<SpinnerModel> Item8List { get; set; }
        public List<SpinnerModel> Item9List { get; set; }
        public List<SpinnerModel> Item10List { get; set; }
        public List<SpinnerModel> Item11List { get; set; }

        /// <summary>
        /// This is async void, so an exception other than UnauthorizedException reaches the
        /// synchronization context rather than a caller. Only the unauthorized case is handled
        /// here.
        /// </summary>
        public async void AddPainprotocol()
        {
            // The parse result is ignored. If Date holds a string that only the fallback parser
            // accepted, out_date becomes DateTime.MinValue.
            DateTime.TryParseExact(Date, "dd.MM.yyyy HH:mm",null, DateTimeStyles.None, out DateTime out_date);
            // SpecifyKind only tags the value as local time and does not shift it. This lets
            // serialization treat the wall-clock time the user picked as local.
            out_date = DateTime.SpecifyKind(out_date, DateTimeKind.Local);

            try
            {
                // The arguments are positional, and several text slots are passed as empty
                // strings. Their order must match the AddNewPainprotocol signature exactly, since
                // swapping two string arguments would still compile.
                var syncResult = await _processDataService.AddNewPainprotocol(
                    CurrentClient,
                    ProvideDataServiceInstance.CurrentStaff,
                    out_date,
                    SelectedItem1.Id,
                    SelectedItem2.Id,
                    SelectedItem3.Id,
                    SelectedItem4.Id,
                    SelectedItem5.Id,
                    SelectedItem6.Id,
                    SelectedItem7.Id,
                    SelectedItem8.Id,
                    SelectedItem9.Id,
                    SelectedItem10.Id,
                    SelectedItem11.Id,
                    "",
                    "",
                    MedicationComment,
                    ResMedication,
                    ResMedicationComment,
                    SideEffects,
                    "",
                    "",
                    "",
                    Medication
                   );

                // The outcome of the upload, success or otherwise, is handed to the base class
                // handling. No further work is done here.
                HandleSyncResult(syncResult, null);
            }
            catch (UnauthorizedException)
            {
                HandleUnauthorizedException();
            }
        }

        /// <summary>
        /// Asks for confirmation before leaving, so unsaved protocol input is not dropped by a
        /// single back press.
        /// </summary>
        public void BackPressedDialog()
        {
            var popupModel = new PopupOptions
            (
            title: TextSource.GetText("back_popup_title"),
            message: TextSource.GetText("back_popup_message"),
            positiveButtonText: TextSource.GetText("dialog_yes"),
            negativeButtonText: TextSource.GetText("dialog_no"),
            positiveEventHandler: new PopupOptions.PopupOptionButtonEventHandler(async () =>
            {
                await CloseView();                
            }),
            negativeEventHandler: new PopupOptions.PopupOptionButtonEventHandler(() =>
            {
                return;
            })
            );
            // The popup creator is resolved from the container here instead of using the injected
            // _popupCreator. The false argument is passed through to ShowSimplePopup unchanged.
            Mvx.IoCProvider.Resolve<IPopupCreator>().ShowSimplePopup(popupModel, false);
        }
    }
}
