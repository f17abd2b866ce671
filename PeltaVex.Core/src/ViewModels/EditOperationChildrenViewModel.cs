using System.Collections.ObjectModel;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Helpers;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Core.ViewModels;

    /// <summary>
    /// Edits the sub-items of one existing planned service, chosen by PlanningId.
    /// </summary>
    public partial class EditOperationChildrenViewModel : AddAdditionalServicesChildrenViewModel
    {
        private int _planningId;
        private bool _isSelectionRequired;

        public EditOperationChildrenViewModel(ISettingsService settingsService,
            IServiceDataProviderService serviceDataProvider,
            IRaiServiceCodeDataProviderService raiServiceCodeDataProvider,
            IDataManagerService dataManagerService,
            IClientDataProviderService clientDataProviderService,
            ITallevioDialogService dialogService,
            ITallevioNavigationService navigationService) : base(settingsService, serviceDataProvider, raiServiceCodeDataProvider, dataManagerService, clientDataProviderService, dialogService, navigationService)
        {
        }

        /// <summary>
        /// The planned service; the client (CurrentClient) is loaded from the parameter's ClientId.
        /// </summary>
        protected override async Task LoadServiceAsync()
        {
            // Editing keeps the planned times instead of resetting them to now.
            ShouldTimeDateSetToNow = false;

            //update parameter
            _planningId = Parameter.PlanningId;


            //Build Data -------------------------------------

            //get current service from PlanningId
            SelectedService = await ServiceDataProvider.GetPlanningById(Parameter.PlanningId);

            //get Unit of current Service
            var unit = await ServiceDataProvider.GetMaterialUnitByKkpos(this.SelectedService.KkPos);
            // The unit must be attached before GetMaterialUnitFlag is read below, which sets
            // whether a selection is required.
            SelectedService.MaterialUnit = unit;

            //set Flag for checkbox
            _isSelectionRequired = MaterialUnitHelper.GetMaterialUnitIntFlag(this.SelectedService.MaterialUnit, 2) == 1;

            //update List
            await UpdateList();
        }

        /// <summary>
        /// Marks children already stored for this planning as selected, records them in
        /// AddedRaiServiceCodeList and fills RaiServiceCodeList; with no available children both
        /// stay unchanged.
        /// </summary>
        private async Task UpdateList()
        {
            //get all existing planning - childs
            var childrenOfCurrentPlanning = await RaiServiceCodeDataProvider.GetPlanningChildrenListByPlanningId(_planningId);

            //get current available childList
            var addAdditionalServiceChildrenList = await RaiServiceCodeDataProvider.GetAdditionalServiceChildrenListWithoutRaiFunction(SelectedService.KkPos);

            //check for already selected children from database
            if (addAdditionalServiceChildrenList.Any())
            {
                // Children stored for this planning but absent from the available list are
                // skipped, and Distinct keeps a repeated id from adding the same code twice.
                foreach (var service in childrenOfCurrentPlanning
                    .Select(item => addAdditionalServiceChildrenList.Find(x => x.Id == item.Id))
                    .Where(service => service != null)
                    .Distinct())
                {
                    service.Selected = true;
                    // RefServiceId takes the planning id, so the stored link points back to this
                    // planning.
                    AddedRaiServiceCodeList.Add(new AddedRaiServiceCode() { RefRaiId = service.Id, RefServiceId = _planningId });
                }

                //sort list
                addAdditionalServiceChildrenList = addAdditionalServiceChildrenList.OrderByDescending(item => item.Selected).ThenBy(item => item.Id).ToList();

                //copy list values to the bound list.
                RaiServiceCodeList = new ObservableCollection<RaiServiceCode>(addAdditionalServiceChildrenList);
            }
        }

        /// <summary>
        /// Back discards edits by writing back the stored values of the planning.
        /// </summary>
        public override Task OnBackAction(Action closeCanceledAction = null) => CancelAddService();

        /// <summary>
        /// Nothing is saved if the planning is missing, and the view then stays open.
        /// </summary>
        protected override async Task AddService(System.DateTime start, System.DateTime end, string comment, bool timeChanged)
        {
            //get service
            var service = (await ServiceDataProvider.GetOperationalplanList()).Find(x => x.Id == _planningId);
            if (service == null)
            {
                return;
            }

            //setting kind on time for db.
            start = System.DateTime.SpecifyKind(start, System.DateTimeKind.Local);
            end = System.DateTime.SpecifyKind(end, System.DateTimeKind.Local);


            //update planning child
            await DataManager.UpdatePlanningChildrenListByPlanningId(_planningId, AddedRaiServiceCodeList);


            //update planning; the durations are those the dialog gave SelectedService (the stored
            //planning has none)
            await DataManager.UpdatePlanningById(_planningId, start.Date, start, end, comment, !service.Done, SelectedService.LoggingShownDuration, SelectedService.LoggingCalculatedDuration, service.ServiceType, service.Count);
            TallevioMessagingService.Send(new OperationalPlanChangedMessage(this));

            await Close();
        }

        /// <summary>
        /// Same save as AddService; count is not used here.
        /// </summary>
        protected override Task AddUnitService(System.DateTime start, System.DateTime end, string comment, bool timeChanged, string count) =>
            AddService(start, end, comment, timeChanged);

        /// <summary>
        /// Rewrites the planning with its own stored values, so the only effect is that no edits
        /// are kept.
        /// </summary>
        protected override async Task CancelAddService()
        {
            var service = (await ServiceDataProvider.GetOperationalplanList()).Find(x => x.Id == _planningId);
            if (service == null)
            {
                return;
            }

            await DataManager.UpdatePlanningById(_planningId, service.StartTime.Date, service.StartTime, service.EndTime,
                service.Comment, service.Done, service.LoggingShownDuration, service.LoggingCalculatedDuration, service.ServiceType, service.Count);
            TallevioMessagingService.Send(new OperationalPlanChangedMessage(this));

            await Close();
        }

        /// <summary>
        /// When children exist and the unit flag requires it, at least one child must be selected
        /// before saving.
        /// </summary>
        public override async Task AddRaiService()
        {
            //validation
            if (RaiServiceCodeList.Any() && _isSelectionRequired && !AddedRaiServiceCodeList.Any())
            {
                // The view stays open for the user to pick a child.
                await DialogService.DisplaySimpleAlert(AppResources.addadditionalservices_selectedcheckboxrequired, string.Empty, AppResources.dialog_ok);
            }
            else
            {
                //Call base method to handle the rest.
                await base.AddRaiService();
            }
        }
    }
