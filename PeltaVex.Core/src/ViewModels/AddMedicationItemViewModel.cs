/*
 * Collects a new medication entry from bound form fields (drug name, dose text for four times of
 * day, weekday flags, begin and stop date text, extra text fields) and sends it to the
 * data-processing service for the current client and staff member. Each editable property raises
 * change notification through SetProperty so two-way bindings stay in sync. Initialize loads the
 * weekday labels, and SaveMedication turns the date text into DateTime values before passing
 * everything to AddNewMedication and handing the result to the base class's sync handling. Back
 * navigation asks for confirmation in a popup before closing, and a command opens a drug search in
 * the browser.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Prinonor.MvvmCross.Plugins.Popup;
using MvvmCross.Commands;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;
using PeltaVex.Core.Services.Exceptions;
using Xamarin.Essentials;

namespace PeltaVex.Core.ViewModels
{
    public class AddMedicationItemViewModel : BaseUploadableViewModel
    {
        /// <summary>
        /// Day, month, four-digit year and 24-hour time, parsed with the invariant culture, so text
        /// in any other layout makes ParseExact throw a FormatException, which SaveMedication does
        /// not catch.
        /// </summary>
        private const string DateTimeFormat = "dd.MM.yyyy HH:mm";

        private readonly IProcessDataService _processDataService;
        private readonly IPopupCreator _popupCreator;

        /// <summary>
        /// Dates are held as the text the user entered and are only converted when saving.
        /// </summary>
        private string _beginDate;
        private string _stopDate;
        private string _drug;
        /// <summary>
        /// Dose values are kept as free text and passed on unchanged.
        /// </summary>
        private string _morning;
        private string _noon;
        private string _afternoon;
        private string _night;
        private bool _monday;
        private bool _tuesday;
        private bool _wednesday;
        private bool _thursday;
        private bool _friday;
        private bool _saturday;
        private bool _sunday;
        private string _ext1;
        private string _ext2;
        private string _ext3;
        private string _ext4;

        #region Public properties

        public string BeginDate {
            get => _beginDate;
            set => SetProperty(ref _beginDate, value);
        }

        public string StopDate {
            get => _stopDate;
            set => SetProperty(ref _stopDate, value);
        }

        public string Drug {
            get => _drug;
            set => SetProperty(ref _drug, value);
        }

        public string Morning {
            get => _morning;
            set => SetProperty(ref _morning, value);
        }

        public string Noon {
            get => _noon;
            set => SetProperty(ref _noon, value);
        }

        public string Afternoon {
            get => _afternoon;
            set => SetProperty(ref _afternoon, value);
        }

        public string Night {
            get => _night;
            set => SetProperty(ref _night, value);
        }

        public bool Monday { get => _monday; set => SetProperty(ref _monday, value); }
        public bool Tuesday { get => _tuesday; set => SetProperty(ref _tuesday, value); }
        public bool Wednesday { get => _wednesday; set => SetProperty(ref _wednesday, value); }
        public bool Thursday { get => _thursday; set => SetProperty(ref _thursday, value); }
        public bool Friday { get => _friday; set => SetProperty(ref _friday, value); }
        public bool Saturday { get => _saturday; set => SetProperty(ref _saturday, value); }
        public bool Sunday { get => _sunday; set => SetProperty(ref _sunday, value); }
        public string Ext1 { get => _ext1; set => SetProperty(ref _ext1, value); }

        public string Ext3 { get => _ext3; set => SetProperty(ref _ext3, value); }
        public string Ext4 { get => _ext4; set => SetProperty(ref _ext4, value); }

        /// <summary>
        /// Weekday labels are plain auto-properties with no change notification, so a binding that
        /// reads them before Initialize assigns them will not refresh.
        /// </summary>
        public string MondayText { get; set; }
        public string TuesdayText { get; set; }
        public string WednesdayText { get; set; }
        public string ThursdayText { get; set; }
        public string FridayText { get; set; }
        public string SaturdayText { get; set; }
        public string SundayText { get; set; }

        #endregion

        /// <summary>
        /// Only the data-processing service and the popup creator are stored here; the popup
        /// creator is also handed to the base together with the data and crash-reporting services.
        /// </summary>
        public AddMedicationItemViewModel(IProcessDataService processDataService,
                                          IPopupCreator popupCreator,
                                          IDialogService dialogService,
                                          IProvideDataService provideDataService,
                                          ITallevioCrashlyticsService tallevioCrashlyticsService) : base(popupCreator, provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _popupCreator = popupCreator;
        }

        public override async Task Initialize()
        {
            // Base initialization runs first, then each weekday label is looked up by its text
            // key.
            await base.Initialize();

            MondayText = TextSource.GetText("medication_monday");
            TuesdayText = TextSource.GetText("medication_tuesday");
            WednesdayText = TextSource.GetText("medication_wednesday");
            ThursdayText = TextSource.GetText("medication_thursday");
            FridayText = TextSource.GetText("medication_friday");
            SaturdayText = TextSource.GetText("medication_saturday");
            SundayText = TextSource.GetText("medication_sunday");
        }

        public async Task SaveMedication()
        {
            try
            {
                // An empty or null BeginDate is sent as the current local time, and an empty or
                // null StopDate as DateTime.MaxValue; non-empty values must match DateTimeFormat
                // exactly.
                var syncresult = await _processDataService.AddNewMedication(CurrentClient, ProvideDataServiceInstance.CurrentStaff,
                                                                      string.IsNullOrEmpty(BeginDate) ? DateTime.Now : DateTime.ParseExact(BeginDate, DateTimeFormat, CultureInfo.InvariantCulture),
                                                                      string.IsNullOrEmpty(StopDate) ? DateTime.MaxValue : DateTime.ParseExact(StopDate, DateTimeFormat, CultureInfo.InvariantCulture),
                                                                      Drug, Morning, Noon, Afternoon, Night,
                                                                      Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, Sunday, Ext1, Ext3, Ext4);
                // The sync result goes to the base handler, with null as its second argument.
                HandleSyncResult(syncresult, null);
            }
            catch (UnauthorizedException)
            {
                // Only UnauthorizedException is handled here; any other exception from the service
                // or from date parsing propagates to the caller.
                HandleUnauthorizedException();
            }
        }

        public void BackPressedDialog()
        {
            // Choosing yes closes the view asynchronously; choosing no runs an empty action, so
            // the form stays open with its entries intact.
            var options = new PopupOptions(TextSource.GetText("back_popup_title"), TextSource.GetText("back_popup_message"),
                                           TextSource.GetText("dialog_yes"), TextSource.GetText("dialog_no"), async () => { await CloseView(); }, () => { });

            _popupCreator.ShowSimplePopup(options, false);
        }

        /// <summary>
        /// The expression body builds a new command each time the property is read.
        /// </summary>
        public IMvxCommand OpenUrlCommand =>
            new MvxCommand(async () =>
            {
                // A null Drug also passes this check, and concatenating null yields the search
                // address with an empty query term; a non-empty name is appended without URL
                // encoding.
                if (Drug != "")
                {
                    await Browser.OpenAsync("https://www.compendium.ch/search?q=" + Drug);
                }
                else
                {
                    await Browser.OpenAsync("https://www.compendium.ch");
                }
            });
    }
}
