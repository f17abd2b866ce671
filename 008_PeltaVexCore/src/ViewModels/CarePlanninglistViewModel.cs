using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;
using Prinonor.MvvmCross.Plugins.Popup;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// Lists a client's care-planning entries, split into unread and read groups, and offers stop
    /// and copy-and-stop on a long tap.
    /// </summary>
    public class CarePlanninglistViewModel : BaseViewModel
    {
        /// <summary>
        /// Static token, shared by all instances of this list view model, and passed to
        /// SubscribeSingle.
        /// </summary>
        private static MvxSubscriptionToken _mvxSubscription;
        private readonly IProcessDataService _processDataService;
        private readonly IPopupCreator _popupCreator;
        private readonly IDialogService _dialogService;
        private IEnumerable<IGrouping<string, CarePlanning>> _groupedCarePlanningList;
        private List<CarePlanning> _carePlanningList;
        private bool canAddItems;

        public bool CanAddItems
        {
            get => canAddItems;
            private set => SetProperty(ref canAddItems, value);
        }

        public IEnumerable<IGrouping<string, CarePlanning>> GroupedCarePlanningList
        {
            get => _groupedCarePlanningList;
            set
            {
                _groupedCarePlanningList = value;
                RaisePropertyChanged(() => GroupedCarePlanningList);
            }
        }

        public List<CarePlanning> CarePlanningList
        {
            get => _carePlanningList;
            set
            {
                _carePlanningList = value;
                RaisePropertyChanged(() => CarePlanningList);
            }
        }

        public ICommand ShowCarePlanningDetailsCommand => new MvxCommand<CarePlanning>(item => NavigationService.Navigate<CarePlanningDetailsViewModel, int>(item.Id));
        public ICommand StopCarePlanningItemCommand { get; private set; }
        public ICommand OpenAddCarePlanningCommand { get; private set; }

        public CarePlanninglistViewModel(IProcessDataService processDataService, IPopupCreator popupCreator, IDialogService dialogService, IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService) : base(provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _popupCreator = popupCreator;
            _dialogService = dialogService;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            this.SubscribeSingle<CarePlanningListChangedMessage>(
                message => UpdateList(),
                ref _mvxSubscription);

            OpenAddCarePlanningCommand = new MvxCommand(OpenAddCarePlanningPage);
            // Long tap is enabled only when the user may add items. Since CanAddItems is refreshed
            // in UpdateList, the command's enabled state follows the last refresh.
            StopCarePlanningItemCommand = new MvxCommand<CarePlanning>(ItemLongTap, (item) => CanAddItems);

            UpdateList();
        }

        /// <summary>
        /// Marks every unread entry as read and persists each one. The grouped list is not rebuilt
        /// here, so the groups change only on the next UpdateList.
        /// </summary>
        public void UpdateAllValuesAsRead()
        {
            _popupCreator.ShowLoadDialog();
            foreach (var item in CarePlanningList.Where(item => !item.EntryHasBeenRead))
            {
                item.EntryHasBeenRead = true;
                _processDataService.UpdateCarePlanning(item);
            }

            _popupCreator.HideLoadDialog();
        }
        private void UpdateList()
        {
            CarePlanningList = ProvideDataServiceInstance.CarePlanningListByClientId();
            CanAddItems = ProvideDataServiceInstance.CanEditCarePlanning();

            // An entry counts as daily when its MissionPlan contains "g7" or "t7". The flag is set
            // only on the objects just loaded, and only ever to true.
            foreach (var carePlanningItem in CarePlanningList.Where(carePlanning => !string.IsNullOrWhiteSpace(carePlanning.MissionPlan) && (carePlanning.MissionPlan!.Contains("g7") || carePlanning.MissionPlan!.Contains("t7"))))
            {
                carePlanningItem.IsDaily = true;
            }

            // Unread entries go into one group and read ones into another, keyed by localised
            // titles. If one side is empty its group is simply missing, and an empty list gives no
            // groups at all.
            GroupedCarePlanningList = CarePlanningList
                .Where(item => !item.EntryHasBeenRead)
                .GroupBy(item => TextSource.GetText("careplanning_newitems"))
                .Union(CarePlanningList
                    .Where(item => item.EntryHasBeenRead)
                    .GroupBy(item => TextSource.GetText("careplanning_olditems")))
                .ToList();
        }

        private void OpenAddCarePlanningPage()
        {
            NavigationService.Navigate<AddCarePlanningViewModel>();
        }

        private void ItemLongTap(CarePlanning item)
        {
            // The button order must match the switch below: index 0 copies and stops, and index 1
            // only stops.
            string[] buttonsArray = { TextSource.GetText("medication_copyentry"), TextSource.GetText("medication_stopentry") };

            _dialogService.ShowMultipleOptionsDialog(string.Empty, buttonsArray, (i) =>
            {
                switch (i)
                {
                    case 0:
                        CopyAndStopCarePlanning(item);
                        break;
                    case 1:
                        StopCarePlanning(item);
                        break;
                }
            });
        }

        private void StopCarePlanning(CarePlanning item)
        {
            var options = new DialogOptions()
            {
                Title = string.Empty,
                Message = TextSource.GetText("careplanning_stopitem"),
                OkText = TextSource.GetText("dialog_yes"),
                CancelText = TextSource.GetText("dialog_no"),
            };

            // The entry is reloaded by id before the confirmation is shown. If it no longer
            // exists, no dialog appears at all.
            var itemToStop = ProvideDataServiceInstance.CarePlanningByCarePlanningId(item.Id);
            if (itemToStop != null)
            {
                _dialogService.ShowSimpleDialog(options, () => {
                    StopItem(itemToStop);
                }, () => { }, true);
            }
        }

        private void CopyAndStopCarePlanning(CarePlanning item)
        {
            var options = new DialogOptions()
            {
                Title = string.Empty,
                Message = TextSource.GetText("careplanning_stopitem"),
                OkText = TextSource.GetText("dialog_yes"),
                CancelText = TextSource.GetText("dialog_no"),
            };

            _dialogService.ShowSimpleDialog(options, () =>
            {
                // Here the entry is reloaded only after the user confirms. The copy is made before
                // the original is stopped, so the copy is taken from the entry while it is still
                // active.
                var itemToStop = ProvideDataServiceInstance.CarePlanningByCarePlanningId(item.Id);
                if (itemToStop != null)
                {
                    var copiedItem = _processDataService.CopyCarePlanning(itemToStop);
                    StopItem(itemToStop);

                    // The copy opens in edit mode marked as Copied, so the user can adjust it as a
                    // new entry.
                    NavigationService.Navigate<EditCarePlanningViewModel, EditCarePlanningParameter>(
                        new EditCarePlanningParameter(CarePlanningEditMode.Copied, copiedItem));
                }
            }, () => { }, true);
        }
        /// <summary>
        /// Stopping sets IsStopped and saves the entry, but it does not refresh this list itself.
        /// </summary>
        private void StopItem(CarePlanning item)
        {
            if (item != null)
            {
                item.IsStopped = true;
                _processDataService.UpdateCarePlanning(item);
            }
        }
    }
}
