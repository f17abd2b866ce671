using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.MvvmCross.Plugins.Popup;
using Microsoft.Extensions.Logging;
using MvvmCross.ViewModels;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;
using PeltaVex.Core.Services.Exceptions;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// Edits one care-planning entry and uploads it; its date may not lie in the future.
    /// </summary>
    public class EditCarePlanningViewModel : BaseUploadableViewModel<EditCarePlanningParameter>
    {
        private const string DateTimeFormat = "dd.MM.yyyy HH:mm";
 
        private readonly IProcessDataService _processDataService;
        private readonly IPopupCreator _popupCreator;
        
        #region ModelProperties
        private string _date;
        public string Date
        {
            get => _date;
            set
            {
                var dateValue = value;
                var date = DateTime.Now;
                DateTime dateParsed;
                // A value not in dd.MM.yyyy HH:mm falls back to a culture-dependent parse, which
                // throws on unparsable text.
                if (!DateTime.TryParseExact(dateValue, EditCarePlanningViewModel.DateTimeFormat, null, DateTimeStyles.None, out dateParsed))
                {
                    dateParsed = DateTime.Parse(dateValue);
                }

                // A future time is clamped to now truncated to the minute: 14:37:52 becomes 14:37
                // and a toast is shown.
                if(dateParsed > date)
                {
                    dateParsed = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0);
                    dateValue = dateParsed.ToString(EditCarePlanningViewModel.DateTimeFormat);
                    _popupCreator.ShowToast(new ToastOptions(TextSource.GetText("toast_featureTime"), ToastOptions.ShowDuration.Normal));
                }
                SetProperty(ref _date, dateValue);
            }
        }

        private string _coreProblem1;
        public string CoreProblem1
        {
            get => _coreProblem1;
            set => SetProperty(ref _coreProblem1, value);
        }

        private string _coreGoal;
        public string CoreGoal
        {
            get => _coreGoal;
            set => SetProperty(ref _coreGoal, value);
        }

        private string _servicePlanning;
        public string ServicePlanning
        {
            get => _servicePlanning;
            set => SetProperty(ref _servicePlanning, value);
        }

        /// <summary>
        /// Only the Regular mode makes the service field read-only; Copied mode may change it and
        /// saves the picked id.
        /// </summary>
        public bool ServicePlanningIsReadonly => _editMode == CarePlanningEditMode.Regular;

        public List<RaiServiceCode> ServicePlanningList { get; private set; }

        private RaiServiceCode _selectedServicePlanning;
        public RaiServiceCode SelectedServicePlanning 
        {
            get => _selectedServicePlanning;
            set => SetProperty(ref _selectedServicePlanning, value);
        }

        private string _interventionPlanning1;
        public string InterventionPlanning1
        {
            get => _interventionPlanning1;
            set => SetProperty(ref _interventionPlanning1, value);
        }

        private string _missionPlan;
        public string MissionPlan
        {
            get => _missionPlan;
            set => SetProperty(ref _missionPlan, value);
        }

        private string _missionBy;
        public string MissionBy
        {
            get => _missionBy;
            set => SetProperty(ref _missionBy, value);
        }

        private string _closingEvaluation;
        public string ClosingEvaluation
        {
            get => _closingEvaluation;
            set => SetProperty(ref _closingEvaluation, value);
        }
        
        #endregion
        #region ModelData

        private CarePlanning _carePlanning;
        private CarePlanningEditMode _editMode;
        #endregion
        public EditCarePlanningViewModel(IProcessDataService processDataService, IPopupCreator popupCreator, IDialogService dialogService,
        IProvideDataService provideDataService,
        ITallevioCrashlyticsService tallevioCrashlyticsService
        ) : base (popupCreator, provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _popupCreator = popupCreator;
        }

        public override void Prepare(EditCarePlanningParameter parameter)
        {
            base.Prepare(parameter);

            _editMode = parameter.EditMode;

            var item = parameter.Item;

            _carePlanning = item;

            // Date always starts at now; the item's stored date is not shown and is overwritten on
            // save.
            Date = DateTime.Now.ToString(DateTimeFormat);
            CoreProblem1 = item.CoreProblem1;
            CoreGoal = item.CoreGoal;
            ServicePlanning = item.ServicePlanning;
            InterventionPlanning1 = item.InterventionPlanning1;
            MissionPlan = item.MissionPlan;
            MissionBy = item.MissionBy;
            ClosingEvaluation = item.ClosingEvaluation;

            ServicePlanningList = ProvideDataServiceInstance.GetCarePlanningServices();

            // Set default item
            SelectedServicePlanning = ServicePlanningList[0];
            
            // item.ServicePlanning holds the service id; when it matches a list entry, the field
            // shows that entry's designation instead.
            var service = ProvideDataServiceInstance.GetServiceDescriptionById(item.ServicePlanning);
            if (service != null)
            {
                var match = ServicePlanningList.FirstOrDefault(el => el.Id == service.Id);
                if(match != null)
                {
                    SelectedServicePlanning = match;
                    ServicePlanning = match.Designation;
                }
            }
        }

        public async Task SaveCarePlanning()
        {
            try
            {
                // Parsed with InvariantCulture in the exact format the Date setter produces.
                _carePlanning.Date = DateTime.ParseExact(Date, DateTimeFormat, CultureInfo.InvariantCulture);
                _carePlanning.CoreProblem1 = CoreProblem1;
                _carePlanning.CoreGoal = CoreGoal;
                if (_editMode == CarePlanningEditMode.Copied)
                {
                    // Outside Copied mode the stored ServicePlanning id is kept, because the field
                    // may now hold the designation text.
                    _carePlanning.ServicePlanning = SelectedServicePlanning.Id.ToString();
                }
                _carePlanning.InterventionPlanning1 = InterventionPlanning1;
                _carePlanning.MissionPlan = MissionPlan;
                _carePlanning.MissionBy = MissionBy;
                _carePlanning.ClosingEvaluation = ClosingEvaluation;
                
                var result = await _processDataService.UpdateCarePlanningAsync(_carePlanning);
                HandleSyncResult(result);
            }
            catch (UnauthorizedException e)
            {
                HandleUnauthorizedException();
            }
        }
        public void BackPressedDialog()
        {
            // Yes closes the view without saving; No leaves it open.
            var popupOptions = new PopupOptions(TextSource.GetText("back_popup_title"), TextSource.GetText("back_popup_message"), TextSource.GetText("dialog_yes"), TextSource.GetText("dialog_no"), async () =>
            {
                await CloseView();
            }, () =>
            {
                return;
            });
            _popupCreator.ShowSimplePopup(popupOptions);
        }
    }
}
