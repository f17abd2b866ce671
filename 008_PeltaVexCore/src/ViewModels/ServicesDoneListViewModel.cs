using System.Collections.Generic;
using System.Threading.Tasks;
using PeltaVex.Core.Converters;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// Shows the services done on the chosen day, each followed directly by its child codes, in one
    /// flat list.
    /// </summary>
    public class ServicesDoneListViewModel : BaseViewModel
    {
        #region Fields

        private readonly IProcessDataService _processDataService;
        private readonly IDialogService _dialogService;
        private readonly ServiceDoneWrapConverter _serviceConverter = new ServiceDoneWrapConverter();
        private readonly RaiServiceDoneWrapConverter _raiServiceConverter = new RaiServiceDoneWrapConverter();
        private string _date;
        private List<Service> _servicesDoneList;
        private List<ServiceDoneWithChildrenWrap> _servicesDoneWithChildrenList;

        #endregion
        #region Properties

        public string Date
        {
            get { return _date; }
            set
            {
                _date = value;
                RaisePropertyChanged(() => Date);
            }
        }

        public List<Service> ServicesDoneList
        {
            get { return _servicesDoneList; }
            set
            {
                _servicesDoneList = value;
                RaisePropertyChanged(() => ServicesDoneList);
            }
        }

        public List<ServiceDoneWithChildrenWrap> ServicesDoneWithChildrenList
        {
            get { return _servicesDoneWithChildrenList; }
            set
            {
                _servicesDoneWithChildrenList = value;
                RaisePropertyChanged(() => ServicesDoneWithChildrenList);
            }
        }

        #endregion
        #region Constructor

        public ServicesDoneListViewModel(
            IProcessDataService processDataService, 
            IDialogService dialogService,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService) : base(provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _dialogService = dialogService;
        }

        #endregion
        #region Methods

        public override async Task Initialize()
        {
            await base.Initialize();

            Date = ProvideDataServiceInstance.ChoosenDate.ToString(DatePattern);

            UpdateServiceDoneList();
        }
        
        /// <summary>
        /// Rebuilt from the data service on every call, so after a delete the list reflects storage
        /// rather than in-memory edits.
        /// </summary>
        private void UpdateServiceDoneList()
        {
            ServicesDoneWithChildrenList = new List<ServiceDoneWithChildrenWrap>();
            ServicesDoneList = ProvideDataServiceInstance.GetServicesDoneList();

            var countText = TextSource.GetText("dialog_counttext");
            var durationText = TextSource.GetText("dialog_timespan_duration");

            // The localised labels are fetched once and copied onto every item instead of looked
            // up per row.
            foreach (Service item in ServicesDoneList)
            {
                item.CountText = countText;
                item.DurationText = durationText;
                ServicesDoneWithChildrenList.Add(_serviceConverter.ConvertToWrapperClass(item, this));

                if (item.HasChildren)
                {
                    // Children are placed right after their parent, which keeps the flat list in
                    // parent-then-children order.
                    var childrenList = ProvideDataServiceInstance.GetServicesDoneChildrenList(item.Id, item.KkPos);

                    foreach (RaiServiceCode child in childrenList)
                    {
                        ServicesDoneWithChildrenList.Add(_raiServiceConverter.ConvertToWrapperClass(child, this));
                    }
                }
            }
        }

        public void DoDeleteService(ServiceWithChildren serviceWithChildren)
        {
            var serviceDone = (Service)serviceWithChildren;
            var deletedService = ProvideDataServiceInstance.GetAddedServiceById(serviceDone.Id);

            var options = new DialogOptions
            {
                Title = TextSource.GetText("dialog_deleteservice_title"),
                Message = TextSource.GetText("dialog_deleteservice_message") + "\n\n" + serviceDone.Name + "\n",
                OkText = TextSource.GetText("dialog_ok"),
                CancelText = TextSource.GetText("dialog_cancel")
            };

            _dialogService.ShowDeleteServiceDialog(options, deletedService, DeleteService);
        }

        /// <summary>
        /// Service types 1 and 2 are not removed: the planning entry is rewritten with not-done
        /// state and its duration recalculated. Every other type is deleted together with its added
        /// child codes.
        /// </summary>
        private void DeleteService(AddedService service)
        {
            if (service.ServiceType == 1 || service.ServiceType == 2)
            {
                // Formatted as hours and minutes; for example 08:15 to 09:45 gives "01:30". Days
                // in spans of 24 hours or more are not shown.
                service.LoggingShownDuration = service.EndTime.Subtract(service.StartTime).ToString(@"hh\:mm");
                service.LoggingCalculatedDuration = service.EndTime.Subtract(service.StartTime).ToString(@"hh\:mm");                

                _processDataService.UpdatePlanningById(service.Id, service.StartTime.Date, service.StartTime, service.EndTime, service.Comment, false, service.LoggingShownDuration, service.LoggingCalculatedDuration, service.ServiceType);
            }
            else
            {
                _processDataService.DeleteAddedService(service);

                if (service.HasChildren)
                {
                    var children = ProvideDataServiceInstance.GetServicesDoneChildrenList(service.Id, service.KkPosNr);

                    foreach (var child in children)
                    {
                        var addedRaiService = ProvideDataServiceInstance.GetAddedRaiServiceCodeById(child.Id);

                        // A child without an added record has nothing to delete and is skipped.
                        if (addedRaiService != null)
                        {
                            _processDataService.DeleteAddedRaiServiceCode(addedRaiService);
                        }
                    }
                }
            }
                        
            UpdateServiceDoneList();
        }

        #endregion
    }
}
