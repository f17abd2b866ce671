using System.Linq;
using MvvmCross.Logging;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// Edits the sub-items of one existing planned service, chosen by PlanningId.
    /// </summary>
    public class EditAdditionalServicesChildrenViewModel : AdditionalServicesChildrenViewModel<EditAdditionalServicesViewModelParam>
    {
        private int _planningId;
        private bool _isSelectionRequired;

        public EditAdditionalServicesChildrenViewModel(ISettingsService settingsService,
            IProcessDataService processDataService,
            IDialogService dialogService,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService) : base(settingsService, processDataService, dialogService, provideDataService, tallevioCrashlyticsService)
        {
        }

        public override void Prepare(EditAdditionalServicesViewModelParam parameter)
        {
            base.Prepare(parameter);

            // Editing keeps the planned times instead of resetting them to now.
            ShouldTimeDateSetToNow = false;

            //update parameter
            _planningId = parameter.PlanningId;


            //Build Data -------------------------------------

            //get current service from PlanningId
            SelectedService = ProvideDataServiceInstance.GetPlanningById(parameter.PlanningId);

            //get Unit of current Service
            var unit = ProvideDataServiceInstance.GetMaterialUnitByKkpos(this.SelectedService.KkPos);
            // The unit must be attached before GetMaterialUnitFlag is read below, which sets
            // whether a selection is required.
            SelectedService.MaterialUnit = unit;

            //set Flag for checkbox
            _isSelectionRequired = this.SelectedService.GetMaterialUnitFlag(2) == 1;

            //get the client object from the Id
            CurrentClient = ProvideDataServiceInstance.GetClientById(parameter.ClientId);

            //update List
            UpdateList();
        }

        /// <summary>
        /// Marks children already stored for this planning as selected, records them in
        /// AddedRaiServiceCodeList and fills MyAddAdditionalServiceChildrenList; with no available
        /// children both stay unchanged.
        /// </summary>
        private void UpdateList()
        {
            //get all existing planning - childs
            var childrenOfCurrentPlanning = ProvideDataServiceInstance.GetPlanningChildrenListByPlanningId(_planningId);

            //get current available childList
            AddAdditionalServiceChildrenList = Converter.ConvertToWrapperClass(ProvideDataServiceInstance.GetAdditionalServiceChildrenListWithoutRaiFunction(SelectedService.KkPos), this);

            //check for already selected children from database
            if (AddAdditionalServiceChildrenList.Any())
            {
                // Children stored for this planning but absent from the available list are
                // skipped, and Distinct keeps a repeated id from adding the same code twice.
                foreach (var service in childrenOfCurrentPlanning
                    .Select(item => AddAdditionalServiceChildrenList.Find(x => x.Item.Id == item.Id))
                    .Where(service => service != null)
                    .Distinct())
                {
                    service.Item.Selected = true;
                    // Id takes the child's RefServiceId and RefServiceId takes the planning id, so
                    // the stored link points back to this planning.
                    AddedRaiServiceCodeList.Add(new AddedRaiServiceCode() { Id = service.Item.RefServiceId, RefRaiId = service.Item.Id, RefServiceId = _planningId });
                }

                //sort list
                AddAdditionalServiceChildrenList = AddAdditionalServiceChildrenList.OrderByDescending(item => item.Item.Selected).ThenBy(item => item.Item.Id).ToList();

                //copy list values to another list.
                foreach (var child in AddAdditionalServiceChildrenList)
                {
                    // Items are added to MyAddAdditionalServiceChildrenList without clearing it
                    // first, so a repeated call would add them again.
                    MyAddAdditionalServiceChildrenList.Add(child);
                }
            }
        }

        public void OnBackButtonPressed()
        {
            // Back discards edits by writing back the stored values of the planning.
            CancelAddService();
        }

        /// <summary>
        /// async void: the caller cannot await the save or observe exceptions, and if the planning
        /// is missing nothing is saved and the view stays open.
        /// </summary>
        protected override async void AddService(System.DateTime start, System.DateTime end, string comment, bool timeChanged)
        {
            //get service
            var service = ProvideDataServiceInstance.GetOperationalplanList().Find(x => x.Id == _planningId);
            if (service == null)
            {
                return;
            }

            //setting kind on time for db.
            start = System.DateTime.SpecifyKind(start, System.DateTimeKind.Local);
            end = System.DateTime.SpecifyKind(end, System.DateTimeKind.Local);


            //update planning child
            ProcessDataService.UpdatePlanningChildrenListByPlanningId(_planningId, AddedRaiServiceCodeList);


            //update planning
            ProcessDataService.UpdatePlanningById(_planningId, start.Date, start, end, comment, !service.Done, service.LoggingShownDuration, service.LoggingCalculatedDuration, service.ServiceType);

            await Close();
        }

        /// <summary>
        /// Same save as AddService; count is not used here.
        /// </summary>
        protected override async void AddUnitService(System.DateTime start, System.DateTime end, string comment, bool timeChanged, string count)
        {
            //get service
            var service = ProvideDataServiceInstance.GetOperationalplanList().Find(x => x.Id == _planningId);
            if (service == null)
            {
                return;
            }

            //setting kind on time for db.
            start = System.DateTime.SpecifyKind(start, System.DateTimeKind.Local);
            end = System.DateTime.SpecifyKind(end, System.DateTimeKind.Local);


            //update planning child
            ProcessDataService.UpdatePlanningChildrenListByPlanningId(_planningId, AddedRaiServiceCodeList);


            //update planning
            ProcessDataService.UpdatePlanningById(_planningId, start.Date, start, end, comment, !service.Done, service.LoggingShownDuration, service.LoggingCalculatedDuration, service.ServiceType);

            await Close();
        }

        /// <summary>
        /// Rewrites the planning with its own stored values, so the only effect is that no edits
        /// are kept.
        /// </summary>
        protected override async void CancelAddService()
        {
            var service = ProvideDataServiceInstance.GetOperationalplanList().Find(x => x.Id == _planningId);
            if (service == null)
            {
                return;
            }

            ProcessDataService.UpdatePlanningById(_planningId, service.StartTime.Date, service.StartTime, service.EndTime,
                service.Comment, service.Done, service.LoggingShownDuration, service.LoggingCalculatedDuration, service.ServiceType);

            await Close();
        }

        /// <summary>
        /// When children exist and the unit flag requires it, at least one child must be selected
        /// before saving.
        /// </summary>
        public override void AddRaiService()
        {
            //validation
            if (MyAddAdditionalServiceChildrenList.Any() && _isSelectionRequired && !AddedRaiServiceCodeList.Any())
            {
                var d = new DialogOptions()
                {
                    OkText = TextSource.GetText("dialog_ok"),
                    Title = TextSource.GetText("addadditionalservices_selectedcheckboxrequired")
                };
                // The OK handler does nothing, so the view stays open for the user to pick a
                // child.
                DialogService.ShowSimpleOkDialog(d, () => { return; });
            }
            else
            {
                //Call base method to handle the rest.
                base.AddRaiService();
            }
        }
    }
}
