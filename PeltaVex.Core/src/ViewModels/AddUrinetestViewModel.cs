/*
 * A view model for recording a urine test. Initialize loads eleven spinner lists from the provide
 * data service and sets the date to now. The user then picks a value from each list and enters a
 * designation and a date. AddUrinetest turns the date text back into a DateTime and sends
 * everything to the process data service. The result goes to HandleSyncResult in the base class.
 * The Date setter keeps the stored text in "dd.MM.yyyy HH:mm" form and never lets it lie in the
 * future, so the parse in AddUrinetest reads the same format the setter writes.
 */
using Prinonor.MvvmCross.Plugins.Popup;
using MvvmCross;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;
using PeltaVex.Core.Services.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace PeltaVex.Core.ViewModels
{
    public class AddUrinetestViewModel : BaseUploadableViewModel
    {
        #region ViewModel Properties

        /// <summary>
        /// Each Selected* property stores the chosen spinner entry and raises change notification.
        /// AddUrinetest reads its Designation, or its Id for the expert.
        /// </summary>
        public SpinnerModel SelectedExpert
        {
            get => _selectedExpert;
            set { _selectedExpert = value; RaisePropertyChanged(() => SelectedExpert); }
        }

        public SpinnerModel SelectedLc
        {
            get => _selectedLc;
            set { _selectedLc = value; RaisePropertyChanged(() => SelectedLc); }
        }

        public SpinnerModel SelectedNitrit
        {
            get => _selectedNitrit;
            set { _selectedNitrit = value; RaisePropertyChanged(() => SelectedNitrit); }
        }

        public SpinnerModel SelectedPh
        {
            get => _selectedPh;
            set { _selectedPh = value; RaisePropertyChanged(() => SelectedPh); }
        }

        public SpinnerModel SelectedProtein
        {
            get => _selectedProtein;
            set { _selectedProtein = value; RaisePropertyChanged(() => SelectedProtein);}
        }

        public SpinnerModel SelectedGlucose
        {
            get => _selectedGlucose;
            set { _selectedGlucose = value; RaisePropertyChanged(() => SelectedGlucose); }
        }

        public SpinnerModel SelectedKetone
        {
            get => _selectedKetone;
            set { _selectedKetone = value; RaisePropertyChanged(() => SelectedKetone); }
        }

        public SpinnerModel SelectedUrobilinogen
        {
            get => _selectedUrobilinogen;
            set { _selectedUrobilinogen = value; RaisePropertyChanged(() => SelectedUrobilinogen); }
        }

        public SpinnerModel SelectedBilirubin
        {
            get => _selectedBilirubin;
            set { _selectedBilirubin = value; RaisePropertyChanged(() => SelectedBilirubin); }
        }

        public SpinnerModel SelectedBlood
        {
            get => _selectedBlood;
            set { _selectedBlood = value; RaisePropertyChanged(() => SelectedBlood); }
        }

        public SpinnerModel SelectedHemoglobin
        {
            get => _selectedHemoglobin;
            set { _selectedHemoglobin = value; RaisePropertyChanged(() => SelectedHemoglobin); }
        }

        public string Designation
        {
            get => _designation;
            set
            {
                _designation = value;
                RaisePropertyChanged(() => Designation);
            }
        }

        /// <summary>
        /// The setter normalises any incoming text before storing it, so the getter always returns
        /// the exact format or the initial empty string.
        /// </summary>
        public string Date
        {
            get => _date;
            set
            {
                var now = DateTime.Now;

                // The exact format is tried first. Any other text goes through DateTime.Parse with
                // the current culture, which throws if it cannot read the value.
                if (!DateTime.TryParseExact(value, "dd.MM.yyyy HH:mm", null, DateTimeStyles.None, out var inputTime))
                {
                    inputTime = DateTime.Parse(value);
                }

                // Example: a value one hour ahead of now is replaced by the current date and time
                // with seconds set to zero. A toast then tells the user why the entry changed.
                if (inputTime > now)
                {
                    inputTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
                    _date = inputTime.ToString("dd.MM.yyyy HH:mm");
                    _popupCreator.ShowToast(new ToastOptions(TextSource.GetText("toast_featureTime")));
                }
                else
                {
                    // The text is stored in the exact format, also when it came through the
                    // DateTime.Parse fallback in another format.
                    _date = inputTime.ToString("dd.MM.yyyy HH:mm");
                }

                RaisePropertyChanged(() => Date);
            }
        }

        /// <summary>
        /// These lists are plain auto-properties without change notification. UpdateLists fills
        /// them during Initialize, after CheckSpinnerList has guaranteed each one has at least one
        /// entry.
        /// </summary>
        public List<SpinnerModel> ExpertList { get; set; }

        public List<SpinnerModel> LcList { get; set; }

        public List<SpinnerModel> NitritList { get; set; }

        public List<SpinnerModel> PhList { get; set; }

        public List<SpinnerModel> ProteinList { get; set; }

        public List<SpinnerModel> GlucoseList { get; set; }

        public List<SpinnerModel> KetoneList { get; set; }

        public List<SpinnerModel> UrobilinogenList { get; set; }

        public List<SpinnerModel> BilirubinList { get; set; }

        public List<SpinnerModel> BloodList { get; set; }

        public List<SpinnerModel> HemoglobinList { get; set; }

        #endregion

        /// <summary>
        /// The popup creator is kept here as well as passed to the base, so the Date setter can
        /// show its toast directly.
        /// </summary>
        private readonly IProcessDataService _processDataService;
        private readonly IPopupCreator _popupCreator;

        #region ViewModel Variables

        /// <summary>
        /// Each selection starts as a placeholder with an empty Designation. AddUrinetest can then
        /// read every selection without a null check when the user never touched a spinner.
        /// </summary>
        private SpinnerModel _selectedExpert = new SpinnerModel() { Designation = "" };

        private SpinnerModel _selectedLc = new SpinnerModel() { Designation = "" };

        private SpinnerModel _selectedNitrit = new SpinnerModel() { Designation = "" };

        private SpinnerModel _selectedPh = new SpinnerModel() { Designation = "" };

        private SpinnerModel _selectedProtein = new SpinnerModel() { Designation = "" };

        private SpinnerModel _selectedGlucose = new SpinnerModel() { Designation = "" };

        private SpinnerModel _selectedKetone = new SpinnerModel() { Designation = "" };

        private SpinnerModel _selectedUrobilinogen = new SpinnerModel() { Designation = "" };

        private SpinnerModel _selectedBilirubin = new SpinnerModel() { Designation = "" };

        private SpinnerModel _selectedBlood = new SpinnerModel() { Designation = "" };

        private SpinnerModel _selectedHemoglobin = new SpinnerModel() { Designation = "" };

        private string _designation = "";

        private string _date = "";

        #endregion

        /// <summary>
        /// The popup creator, provide data service and crashlytics service go to the base class.
        /// Only the process data service and popup creator are kept locally.
        /// </summary>
        public AddUrinetestViewModel(IProcessDataService processDataService, IPopupCreator popupCreator, IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService) : base(popupCreator, provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _popupCreator = popupCreator;
        }

        /// <summary>
        /// The base initialisation runs first because UpdateLists reads ProvideDataServiceInstance.
        /// Date is assigned through its setter so it is normalised. Its text has no seconds, so it
        /// never parses later than the setter's own DateTime.Now and no toast appears.
        /// </summary>
        public override async Task Initialize()
        {
            await base.Initialize();
            UpdateLists();
            Date = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
        }

        /// <summary>
        /// get the lists for the spinners from provide data service
        /// </summary>
        private void UpdateLists()
        {
            // Each getter may return null or an empty list. The second pass below replaces those
            // results.
            ExpertList = ProvideDataServiceInstance.GetUrinetestExpertList();
            LcList = ProvideDataServiceInstance.GetUrinetestLcList();
            NitritList = ProvideDataServiceInstance.GetUrinetestNitritList();
            PhList = ProvideDataServiceInstance.GetUrinetestPhList();
            ProteinList = ProvideDataServiceInstance.GetUrinetestProteinList();
            GlucoseList = ProvideDataServiceInstance.GetUrinetestGlucoseList();
            KetoneList = ProvideDataServiceInstance.GetUrinetestKetoneList();
            UrobilinogenList = ProvideDataServiceInstance.GetUrinetestUrobilinogenList();
            BilirubinList = ProvideDataServiceInstance.GetUrinetestBilirubinList();
            BloodList = ProvideDataServiceInstance.GetUrinetestBloodList();
            HemoglobinList = ProvideDataServiceInstance.GetUrinetestHemoglobinList();

            // check if lists are empty and add default entry
            ExpertList = CheckSpinnerList(ExpertList);
            LcList = CheckSpinnerList(LcList);
            NitritList = CheckSpinnerList(NitritList);
            PhList = CheckSpinnerList(PhList);
            ProteinList = CheckSpinnerList(ProteinList);
            GlucoseList = CheckSpinnerList(GlucoseList);
            KetoneList = CheckSpinnerList(KetoneList);
            UrobilinogenList = CheckSpinnerList(UrobilinogenList);
            BilirubinList = CheckSpinnerList(BilirubinList);
            BloodList = CheckSpinnerList(BloodList);
            HemoglobinList = CheckSpinnerList(HemoglobinList);
        }

        /// <summary>
        /// Returns the same list instance when it has entries. A null or empty list becomes a new
        /// list holding one entry with Id 0 and an empty Designation, so a spinner never binds to
        /// nothing.
        /// </summary>
        private List<SpinnerModel> CheckSpinnerList(List<SpinnerModel> list)
        {
            if (list == null || list.Count == 0)
            {
                list = new List<SpinnerModel>
                {
                    new SpinnerModel() { Id = 0, Designation = "" }
                };
            }

            return list;
        }

        /// <summary>
        /// The method is async void, so callers cannot await it or observe its completion. Only
        /// UnauthorizedException is caught here.
        /// </summary>
        public async void AddUrinetest()
        {
            // The return value is ignored. If the text does not match, result keeps its default
            // DateTime value.
            DateTime.TryParseExact(Date, "dd.MM.yyyy HH:mm", null, DateTimeStyles.None, out var result);

            // The parsed value carries no kind, so it is marked Local to state that it is device
            // wall-clock time.
            result = DateTime.SpecifyKind(result, DateTimeKind.Local);

            try
            {
                // The expert is passed by Id while every other spinner is passed by Designation.
                // The free-text designation follows the hemoglobin value, and the last four string
                // arguments are always empty here.
                HandleSyncResult(await _processDataService.AddNewUrinetest(CurrentClient, ProvideDataServiceInstance.CurrentStaff,
                        result, SelectedExpert.Id, SelectedLc.Designation, SelectedNitrit.Designation, SelectedPh.Designation,
                        SelectedGlucose.Designation, SelectedKetone.Designation, SelectedProtein.Designation,
                        SelectedUrobilinogen.Designation, SelectedBilirubin.Designation, SelectedBlood.Designation,
                        SelectedHemoglobin.Designation, Designation, string.Empty, string.Empty, string.Empty, string.Empty));
            }
            catch (UnauthorizedException)
            {
                // This handling is provided by the base class.
                HandleUnauthorizedException();
            }

        }

        #region Back Button Dialog

        /// <summary>
        /// shows dialog if back button was pressed to ask if the user is shure he wants to close the view
        /// </summary>
        public void BackPressedDialog()
        {
            // The "yes" action awaits CloseView inside its lambda. The "no" action leaves the view
            // open.
            PopupOptions options = new PopupOptions(TextSource.GetText("back_popup_title"), TextSource.GetText("back_popup_message"),
                TextSource.GetText("dialog_yes"), TextSource.GetText("dialog_no"),
                async () =>
                {
                    await CloseView();
                },
                () =>
                {
                    // do nothing
                });
            // The popup creator is resolved from the MvvmCross IoC container at call time rather
            // than taken from the _popupCreator field.
            Mvx.IoCProvider.Resolve<IPopupCreator>().ShowSimplePopup(options);
        }

        #endregion
    }
}
