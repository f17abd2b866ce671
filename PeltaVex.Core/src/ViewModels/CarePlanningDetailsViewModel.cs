/*
 * Shows one care planning entry chosen by its integer id, marks it read the first time it is
 * loaded and saves that change, and reloads it whenever a CarePlanningItemUpdatedMessage arrives.
 * Prepare stores the id before Initialize runs; Initialize then subscribes to the message, reads
 * CanEditItem once and runs the first Update. EditCarePlanning hands the loaded entry to the edit
 * page.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Plugin.Messenger;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;
using Prinonor.MvvmCross.Plugins.Popup;

namespace PeltaVex.Core.ViewModels
{
    public class CarePlanningDetailsViewModel : BaseViewModel<int>
    {
        private readonly IProcessDataService _processDataService;
        private readonly IPopupCreator _popupCreator;
        /// <summary>
        /// The field is static, so every instance of this view model shares one token, which is
        /// passed by reference to SubscribeSingle.
        /// </summary>
        private static MvxSubscriptionToken _mvxSubscription;
        private int itemId;
        private CarePlanning _carePlanning;
        private string _servicePlanning;

        public bool CanEditItem { get; private set; }

        public CarePlanningDetailsViewModel(IProcessDataService processDataService, IPopupCreator popupCreator, IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService) : base(provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _popupCreator = popupCreator;
        }

        public override void Prepare(int parameter)
        {
            base.Prepare(parameter);
            itemId = parameter;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            this.SubscribeSingle<CarePlanningItemUpdatedMessage>(message =>
            {
                Update();
            }, ref _mvxSubscription);

            CanEditItem = ProvideDataServiceInstance.CanEditCarePlanning();

            Update();
        }

        private void Update()
        {
            var planning = ProvideDataServiceInstance.CarePlanningByCarePlanningId(itemId);

            if (planning != null)
            {
                CarePlanning = planning;
                ServicePlanning = CarePlanning.ServicePlanning;

                // The entry is saved only on its first unread load. Later updates find
                // EntryHasBeenRead already set and skip both the save and the full property
                // refresh.
                if (!CarePlanning.EntryHasBeenRead)
                {
                    CarePlanning.EntryHasBeenRead = true;
                    _processDataService.UpdateCarePlanning(CarePlanning);

                    RaiseAllPropertiesChanged();
                }
            }
            else
            {
                // When no entry has this id, a localized error toast is shown, and CarePlanning
                // and ServicePlanning keep whatever values they held before.
                _popupCreator.ShowToast(new ToastOptions(TextSource.GetText("toast_unknownerror"), ToastOptions.ShowDuration.Short));
            }
        }
        public CarePlanning CarePlanning
        {
            get => _carePlanning;
            set
            {
                _carePlanning = value;
                RaisePropertyChanged(() => CarePlanning);
            }
        }

        public string ServicePlanning
        {
            get => _servicePlanning;
            private set => SetProperty(ref _servicePlanning, value);
        }

        /// <summary>
        /// Opens the entry currently shown in Regular edit mode; CarePlanning is still null if no
        /// Update has found an entry.
        /// </summary>
        public void EditCarePlanning()
        {
            NavigationService.Navigate<EditCarePlanningViewModel, EditCarePlanningParameter>(
                new EditCarePlanningParameter(CarePlanningEditMode.Regular, CarePlanning));
        }
    }
}
