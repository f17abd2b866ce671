/*
 * Edits one medication entry. Prepare copies the medication's fields into bindable string and bool
 * properties, and Initialize fills in the weekday labels from TextSource. SaveMedication writes
 * the edited values back onto the same stored medication and passes it to the process data service
 * for update. Dates travel as text in DateTimeFormat and are parsed with the invariant culture.
 * Prepare must run before OpenUrlCommand or SaveMedication, because both dereference the stored
 * medication.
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
    /// <summary>
    /// Edits one medication entry and uploads it; also opens the drug reference site for the drug.
    /// </summary>
    public class EditMedicationItemViewModel : BaseUploadableViewModel<Medication>
    {
        /// <summary>
        /// Prepare shows dates in this format and SaveMedication parses them back, so a saved entry
        /// keeps no seconds: a begin time of 9:07:45 is stored as 9:07:00 even when unedited.
        /// </summary>
        private const string DateTimeFormat = "dd.MM.yyyy HH:mm";

        /// <summary>
        /// Used only by SaveMedication to send the update.
        /// </summary>
        private readonly IProcessDataService _processDataService;
        /// <summary>
        /// The same creator is also handed to the base class; here it shows the back-press
        /// confirmation.
        /// </summary>
        private readonly IPopupCreator _popupCreator;
        
        #region ModelProperties
        private string _beginDate;
        public string BeginDate
        {
            get => _beginDate;
            set => SetProperty(ref _beginDate, value);
        }

        private string _stopDate;
        public string StopDate
        {
            get => _stopDate;
            set => SetProperty(ref _stopDate, value);
        }

        private string _drug;
        public string Drug
        {
            get => _drug;
            set => SetProperty(ref _drug, value);
        }
        
        private string _morning;
        public string Morning
        {
            get => _morning;
            set => SetProperty(ref _morning, value);
        }

        private string _noon;
        public string Noon
        {
            get => _noon;
            set => SetProperty(ref _noon, value);
        }

        private string _afternoon;
        public string Afternoon
        {
            get => _afternoon;
            set => SetProperty(ref _afternoon, value);
        }

        private string _night;
        public string Night
        {
            get => _night;
            set => SetProperty(ref _night, value);
        }

        /// <summary>
        /// Each weekday is a flag copied to and from the medication, paired with a label text
        /// filled in Initialize.
        /// </summary>
        private bool _monday;
        public bool Monday
        {
            get => _monday;
            set => SetProperty(ref _monday, value);
        }

        public string MondayText { get; set; }

        private bool _tuesday;
        public bool Tuesday
        {
            get => _tuesday;
            set => SetProperty(ref _tuesday, value);
        }

        public string TuesdayText { get; set; }

        private bool _wednesday;
        public bool Wednesday
        {
            get => _wednesday;
            set => SetProperty(ref _wednesday, value);
        }

        public string WednesdayText { get; set; }

        private bool _thursday;
        public bool Thursday
        {
            get => _thursday;
            set => SetProperty(ref _thursday, value);
        }

        public string ThursdayText { get; set; }

        private bool _friday;
        public bool Friday
        {
            get => _friday;
            set => SetProperty(ref _friday, value);
        }

        public string FridayText { get; set; }

        private bool _saturday;
        public bool Saturday
        {
            get => _saturday;
            set => SetProperty(ref _saturday, value);
        }

        public string SaturdayText { get; set; }

        private bool _sunday;
        public bool Sunday
        {
            get => _sunday;
            set => SetProperty(ref _sunday, value);
        }

        public string SundayText { get; set; }

        /// <summary>
        /// Copied in by Prepare and written back by SaveMedication, like Ext3.
        /// </summary>
        private string _ext1;
        public string Ext1
        {
            get => _ext1;
            set => SetProperty(ref _ext1, value);
        }

        /// <summary>
        /// Has no property and is neither loaded nor saved, so Ext2 on the medication is never
        /// changed by this view.
        /// </summary>
        private string _ext2;

        private string _ext3;
        public string Ext3
        {
            get => _ext3;
            set => SetProperty(ref _ext3, value);
        }

        #endregion
        #region ModelData
        /// <summary>
        /// Null until Prepare runs. SaveMedication writes the edits onto this object, and
        /// OpenUrlCommand reads its Ext4.
        /// </summary>
        private Medication _medication;
        #endregion
        public IMvxCommand OpenUrlCommand
        {
            get
            {
                // The getter builds a new command on every read, so each binding gets its own
                // instance.
                return new MvxCommand(async () =>
                {
                    // Ext4 set: an address holding "compendium" gets a search for the drug
                    // appended, any other address is opened as is.
                    if (!(_medication.Ext4 == "" || _medication.Ext4 == null))
                    {
                        const string compare = "compendium";
                        // Contains is case-sensitive, so an address holding "Compendium" takes the
                        // else branch. For Ext4 containing "compendium" and Drug "X", the opened
                        // address is Ext4 followed directly by "search?q=X", with no separator
                        // added.
                        if (_medication.Ext4.Contains(compare) && Drug != "")
                        {
                            // Drug is appended without URL encoding; null Drug gives an empty
                            // query.
                            await Browser.OpenAsync(_medication.Ext4 + "search?q=" + Drug);
                        }
                        else
                        {
                            // Reached when Ext4 lacks "compendium" or Drug is exactly empty.
                            await Browser.OpenAsync(_medication.Ext4);
                        }
                    }
                    else if (Drug != "")
                    {
                        // Without Ext4, the public compendium site is searched for the drug, or
                        // its start page opens when Drug is empty.
                        await Browser.OpenAsync("https://www.compendium.ch/search?q=" + Drug);
                    }
                    else
                    {
                        // Reached only when Ext4 is null or empty and Drug is exactly "". A null
                        // Drug goes to the branch above and gets an empty query instead.
                        await Browser.OpenAsync("https://www.compendium.ch");
                    }
                });
            }
        }
        /// <summary>
        /// The popup creator goes to the base class and is also kept here for the back-press
        /// dialog.
        /// </summary>
        public EditMedicationItemViewModel(IProcessDataService processDataService, IPopupCreator popupCreator, IDialogService dialogService,
        IProvideDataService provideDataService,
        ITallevioCrashlyticsService tallevioCrashlyticsService
        ) : base (popupCreator, provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _popupCreator = popupCreator;
        }

        public override void Prepare(Medication parameter)
        {
            // The base class receives the same medication before its fields are copied here.
            base.Prepare(parameter);

            _medication = parameter;

            // Displayed in the same format SaveMedication parses back.
            BeginDate = _medication.BeginDate.ToString(DateTimeFormat);
            // A stop date of DateTime.MaxValue appears as its last whole minute. Saving that
            // unchanged text gives a time just under MaxValue, not MaxValue itself.
            StopDate = _medication.StopDate.ToString(DateTimeFormat);
            Drug =  _medication.Drug;
            Morning = _medication.Morning;
            Noon = _medication.Noon;
            Afternoon = _medication.Afternoon;
            Night = _medication.Night;
            Monday = _medication.Monday;
            Tuesday = _medication.Tuesday;
            Wednesday = _medication.Wednesday;
            Thursday = _medication.Thursday;
            Friday = _medication.Friday;
            Saturday = _medication.Saturday;
            Sunday = _medication.Sunday;
            Ext1 = _medication.Ext1;
            Ext3 = _medication.Ext3;
        }
        
        public override async Task Initialize()
        {
            // The base class initializes first, before the weekday labels are looked up here.
            await base.Initialize();
            // Labels are plain properties without change notification, so they must be set before
            // the view binds.
            MondayText = TextSource.GetText("medication_monday");
            TuesdayText = TextSource.GetText("medication_tuesday");
            WednesdayText = TextSource.GetText("medication_wednesday");
            ThursdayText = TextSource.GetText("medication_thursday");
            FridayText = TextSource.GetText("medication_friday");
            SaturdayText = TextSource.GetText("medication_saturday");
            SundayText = TextSource.GetText("medication_sunday");
        }

        /// <summary>
        /// Only unauthorized and date-format errors are caught here; any other exception from
        /// parsing or the update reaches the caller.
        /// </summary>
        public async Task SaveMedication()
        {
            try
            {
                // An empty begin date is saved as now.
                _medication.BeginDate = !string.IsNullOrEmpty(BeginDate)? DateTime.ParseExact(BeginDate, DateTimeFormat, CultureInfo.InvariantCulture) : DateTime.Now;
                // An empty stop date is saved as DateTime.MaxValue, meaning no end date.
                _medication.StopDate = !string.IsNullOrEmpty(StopDate)? DateTime.ParseExact(StopDate, DateTimeFormat, CultureInfo.InvariantCulture): DateTime.MaxValue;
                // Reached only when both dates parse. If the begin date parses but the stop date
                // does not, the new begin date has already been written to the medication, while
                // every other field keeps its old value.
                _medication.Drug = Drug;
                _medication.Morning = Morning;
                _medication.Noon = Noon;
                _medication.Afternoon = Afternoon;
                _medication.Night = Night;
                _medication.Monday = Monday;
                _medication.Tuesday = Tuesday;
                _medication.Wednesday = Wednesday;
                _medication.Thursday = Thursday;
                _medication.Friday = Friday;
                _medication.Saturday = Saturday;
                _medication.Sunday = Sunday;
                _medication.Ext1 = Ext1;
                _medication.Ext3 = Ext3;
                //Update medication
                var result = await _processDataService.UpdateMedicationAsync(_medication);
                // The base class decides what the update result means for the view.
                HandleSyncResult(result);
            }
            catch (UnauthorizedException e)
            {
                // The base class handles the lost authorization; the exception itself is not used.
                HandleUnauthorizedException();
            }
            catch (FormatException)
            {
                // A date not in DateTimeFormat: nothing is uploaded and the view stays open.
            }
        }

        /// <summary>
        /// Yes closes the view without saving; No leaves it open.
        /// </summary>
        public void BackPressedDialog()
        {
            // The arguments are title, message, yes text and no text, then the yes action and the
            // no action.
            var popupOptions = new PopupOptions(TextSource.GetText("back_popup_title"), TextSource.GetText("back_popup_message"), TextSource.GetText("dialog_yes"), TextSource.GetText("dialog_no"), async () =>
            {
                await CloseView();
            }, () =>
            {
                // Choosing No dismisses the popup and leaves the view and its unsaved edits as
                // they are.
                return;
            });
            // Returns as soon as the popup is shown; CloseView runs later, only from the yes
            // callback.
            _popupCreator.ShowSimplePopup(popupOptions);
        }
    }
}
