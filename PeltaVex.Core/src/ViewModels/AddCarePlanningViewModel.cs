/*
 * Holds the input for one new care-planning entry and sends it to the process data service.
 * Initialize must run first: it sets the date to now and selects the first care-planning service.
 * The Date setter keeps the stored text in DateTimeFormat and pulls any future time back to the
 * current minute, showing a toast when it does. SaveCarePlanning parses that text back, sends
 * every field with the current staff member and the selected service id, and passes the result to
 * HandleSyncResult. BackPressedDialog asks for confirmation before closing the view.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using PeltaVex.Core.Models;
using Prinonor.MvvmCross.Plugins.Popup;
using PeltaVex.Core.Services;
using PeltaVex.Core.Services.Exceptions;

namespace PeltaVex.Core.ViewModels
{
    public class AddCarePlanningViewModel : BaseUploadableViewModel
    {

        /// <summary>
        /// Day first and 24-hour time with no seconds; both the setter and SaveCarePlanning depend
        /// on this exact pattern.
        /// </summary>
        private const string DateTimeFormat = "dd.MM.yyyy HH:mm";


        private readonly IProcessDataService _processDataService;
        private readonly IPopupCreator _popupCreator;
        private readonly IDialogService _dialogService;

        private Client _currentClient;
        private string _date;
        private string _coreProblem1;
        private string _coreGoal;
        private string _servicePlanning;
        private string _interventionPlanning1;
        private string _missionPlan;
        private string _missionBy;
        private string _closingEvaluation;

        private RaiServiceCode _selectedServicePlanning;

        public AddCarePlanningViewModel(IProcessDataService processDataService, IPopupCreator popupCreator,
            IDialogService dialogService, IProvideDataService provideDataService, 
            ITallevioCrashlyticsService tallevioCrashlyticsService) : base(popupCreator, provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            // The popup creator also goes to the base class, but is kept here for the future-time
            // toast and the back confirmation popup.
            _popupCreator = popupCreator;
            _dialogService = dialogService;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Starts at the current minute, which the Date setter's future guard always accepts.
            _date = DateTime.Now.ToLocalTime().ToString(DateTimeFormat);

            // The list is stored before a selection is made, so the default selection is an item
            // that belongs to the list.
            ServicePlanningList = ProvideDataServiceInstance.GetCarePlanningServices();
            // Throws if no care planning services exist.
            SelectedServicePlanning = ServicePlanningList[0];
        }

        #region Properties
        public string Date
        {
            get => _date;
            set
            {
                var date = value;
                // Now is read once, so the future check and the clamped value use the same
                // instant.
                var now = DateTime.Now;

                // Falls back to culture-dependent parsing for input not in the fixed format; text
                // that parses neither way throws.
                if (!DateTime.TryParseExact(date, DateTimeFormat, null, DateTimeStyles.None, out var parsedDateTime))
                {
                    parsedDateTime = DateTime.Parse(date);
                    date = parsedDateTime.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
                }

                // beginning and ending of the date is important --> skip this area for future selection
                if (parsedDateTime > now)
                {
                    // Seconds are dropped to match the minute-precision format that
                    // SaveCarePlanning parses back.
                    parsedDateTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
                    // For example, a time later today chosen at 14:07:33 becomes 14:07 today.
                    date = parsedDateTime.ToString(DateTimeFormat);

                    _popupCreator.ShowToast(new ToastOptions(TextSource.GetText("toast_featureTime")));
                }

                // Stores the normalized text and raises change notification only when it differs
                // from the stored value.
                SetProperty(ref _date, date);
            }
        }

        public string CoreProblem1
        {
            get => _coreProblem1;
            set => SetProperty(ref _coreProblem1, value);
        }

        public string CoreGoal
        {
            get => _coreGoal;
            set => SetProperty(ref _coreGoal, value);
        }

        /// <summary>
        /// Always false, so the service picker stays editable.
        /// </summary>
        public bool ServicePlanningIsReadonly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Filled in Initialize; item zero becomes the default SelectedServicePlanning.
        /// </summary>
        public List<RaiServiceCode> ServicePlanningList { get; set; }
        /// <summary>
        /// Its Id is sent as text when saving.
        /// </summary>
        public RaiServiceCode SelectedServicePlanning
        {
            get => _selectedServicePlanning;
            set => SetProperty(ref _selectedServicePlanning, value);
        }
        public string ServicePlanning { get; }

        public string InterventionPlanning1
        {
            get => _interventionPlanning1;
            set => SetProperty(ref _interventionPlanning1, value);
        }

        public string MissionPlan
        {
            get => _missionPlan;
            set => SetProperty(ref _missionPlan, value);
        }

        public string MissionBy
        {
            get => _missionBy;
            set => SetProperty(ref _missionBy, value);
        }

        public string ClosingEvaluation
        {
            get => _closingEvaluation;
            set => SetProperty(ref _closingEvaluation, value);
        }
        #endregion

        #region Methods 
        /// <summary>
        /// Only UnauthorizedException is caught here. Any other failure, such as a parse or service
        /// error, reaches the caller.
        /// </summary>
        public async Task SaveCarePlanning()
        {
            try
            {
                // Date is parsed with the invariant culture, so it must stay in DateTimeFormat;
                // the setter ensures this when it clamps a future value or falls back to culture parsing.
                var result = await _processDataService.AddNewCarePlanning(CurrentClient, ProvideDataServiceInstance.CurrentStaff, DateTime.ParseExact(Date, DateTimeFormat, CultureInfo.InvariantCulture), CoreProblem1, CoreGoal, SelectedServicePlanning.Id.ToString(), InterventionPlanning1, MissionPlan, MissionBy, ClosingEvaluation);

                // The base class decides how the sync result is reported.
                HandleSyncResult(result);
            }
            catch (UnauthorizedException)
            {
                // The base class handles the unauthorized case.
                HandleUnauthorizedException();
            }
        }

        /// <summary>
        /// Choosing yes closes the view asynchronously. Choosing no runs the empty action and
        /// leaves the entered data as it is.
        /// </summary>
        public void BackPressedDialog()
        {
            var popupOptions = new PopupOptions(
                TextSource.GetText("back_popup_title"),
                TextSource.GetText("back_popup_message"),
                TextSource.GetText("dialog_yes"),
                TextSource.GetText("dialog_no"),
                async () => await CloseView(),
                () => { }
            );
            _popupCreator.ShowSimplePopup(popupOptions);
        }
        
        #endregion
    }
}
