using Prinonor.MvvmCross.Plugins.Popup;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// Lists the client's medications grouped into unread and read. Editing actions are offered
    /// only when the data service allows medication editing.
    /// </summary>
    public class MedicationlistViewModel : BaseViewModel
    {
        private readonly IProcessDataService _processDataService;
        private readonly IPopupCreator _popupCreator;
        private readonly IDialogService _dialogService;
        /// <summary>
        /// Static token: all instances share one subscription slot.
        /// </summary>
        private static MvxSubscriptionToken _mvxSubscription;
        private IEnumerable<IGrouping<string, Medication>> _groupedMedicationWrapperList;

        public bool CanEditMedication { get; private set; }

        public IEnumerable<IGrouping<string, Medication>> GroupedMedicationWrapperList
        {
            get { return _groupedMedicationWrapperList; }
            set
            {
                _groupedMedicationWrapperList = value;
                RaisePropertyChanged(() => GroupedMedicationWrapperList);
            }
        }

        public List<Medication> MedicationList { get; set; }

        public ICommand ItemLongTapCommand { get; private set; }

        public ICommand CreateNewMedicationItemCommand { get; private set; }

        public ICommand OpenUrlCommand { get; private set; }

        public MedicationlistViewModel(
            IProcessDataService processDataService,
            IPopupCreator popupCreator,
            IDialogService dialogService,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _popupCreator = popupCreator;
            _dialogService = dialogService;
            ItemLongTapCommand = new MvxCommand<Medication>(ItemLongTap);
            CreateNewMedicationItemCommand = new MvxCommand(CreateNewMedicationItem);
            OpenUrlCommand = new MvxCommand<Medication>(OpenUrl);
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            SubscribeSingle<MedicationlistChangedMessage>(message =>
            {
                UpdateList();

            }, ref _mvxSubscription);

            // The edit permission is read once when the screen initializes. Long tap and creation
            // check this cached value.
            CanEditMedication = ProvideDataServiceInstance.CanEditMedication();

            UpdateList();
        }

        private void UpdateList()
        {
            MedicationList = ProvideDataServiceInstance.MedicationListByClientId();
            // Labels are fetched once per reload and then assigned to every item, rather than
            // looked up again for each item.
            var servingText = TextSource.GetText("medication_serving");
            var infoText = TextSource.GetText("medication_info");

            foreach (Medication item in MedicationList)
            {
                item.ServingText = servingText;
                item.InfoText = infoText;
            }

            var mondayText = TextSource.GetText("medication_monday");
            var tuesdayText = TextSource.GetText("medication_tuesday");
            var wednesdayText = TextSource.GetText("medication_wednesday");
            var thursdayText = TextSource.GetText("medication_thursday");
            var fridayText = TextSource.GetText("medication_friday");
            var saturdayText = TextSource.GetText("medication_saturday");
            var sundayText = TextSource.GetText("medication_sunday");

            foreach (Medication item in MedicationList)
            {
                item.MondayText = mondayText;
                item.TuesdayText = tuesdayText;
                item.WednesdayText = wednesdayText;
                item.ThursdayText = thursdayText;
                item.FridayText = fridayText;
                item.SaturdayText = saturdayText;
                item.SundayText = sundayText;
            }

            // Constant keys give at most one group per read state. The Union places unread before
            // read, and empty groups are omitted.
            var newItems = MedicationList.Where(item => item.EntryHasBeenRead == false).GroupBy(item => TextSource.GetText("careplanning_newitems"));
            var oldItems = MedicationList.Where(item => item.EntryHasBeenRead).GroupBy(item => TextSource.GetText("careplanning_olditems"));
            GroupedMedicationWrapperList = newItems.Union(oldItems).ToList();
        }

        /// <summary>
        /// Marks all unread medications as read and saves each one, behind a load dialog, without
        /// rebuilding the grouped list.
        /// </summary>
        public void UpdateAllValuesAsRead()
        {
            _popupCreator.ShowLoadDialog();
            var _unreadList = MedicationList.Where(item => item.EntryHasBeenRead == false);
            foreach (var medication in _unreadList)
            {
                medication.EntryHasBeenRead = true;
                _processDataService.UpdateMedication(medication);
            }
            _popupCreator.HideLoadDialog();
        }

        /// <summary>
        /// Long tap with editing allowed offers three options. The dialog's index maps 0 to edit, 1
        /// to copy then stop, and 2 to stop, so the order of the options array must match the
        /// switch.
        /// </summary>
        private void ItemLongTap(object item)
        {
            if (CanEditMedication)
            {
                var castedItem = item as Medication;
                if (castedItem != null)
                {
                    var multipleOptions = new string[] { TextSource.GetText("medication_modify"), TextSource.GetText("medication_copyentry"), TextSource.GetText("medication_stopentry") };
                    _dialogService.ShowMultipleOptionsDialog(string.Empty, multipleOptions, i => {
                        switch (i)
                        {
                            case 0:
                                NavigationService.Navigate<EditMedicationItemViewModel, Medication>(castedItem);
                                break;
                            case 1:
                                CopyAndStopMedication(castedItem, e => NavigationService.Navigate<EditMedicationItemViewModel, Medication>(e));
                                break;
                            case 2:
                                StopMedication(castedItem);
                                break;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Stops an entry after a yes/no confirmation by setting today's stop date, the changed
        /// flag and the "DELETE" marker, and then saving it.
        /// </summary>
        private void StopMedication(Medication item)
        {
            DialogOptions options = new DialogOptions()
            {
                Title = string.Empty,
                Message = TextSource.GetText("medication_stopentry_dialog"),
                OkText = TextSource.GetText("dialog_yes"),
                CancelText = TextSource.GetText("dialog_no")
            };

            _dialogService.ShowSimpleDialog(options, () =>
            {
                item.StopDate = DateTime.Now;
                item.IsChanged = true;
                item.Ext1 = "DELETE";
                _processDataService.UpdateMedication(item);
            }, () => { }, true);
        }

        /// <summary>
        /// After confirmation, copies the entry, stops the original and then passes the copy to
        /// onAccepted, which here opens the copy in the editor.
        /// </summary>
        private void CopyAndStopMedication(Medication item, Action<Medication> onAccepted)
        {
            DialogOptions options = new DialogOptions()
            {
                Title = string.Empty,
                Message = TextSource.GetText("medication_stopentry_dialog"),
                OkText = TextSource.GetText("dialog_yes"),
                CancelText = TextSource.GetText("dialog_no")
            };

            _dialogService.ShowSimpleDialog(options, () =>
            {
                // The copy is taken before the original's stop fields are set, so it does not
                // inherit the stop date or the "DELETE" marker.
                var retVal = _processDataService.CopyMedication(item);
                //Stop current
                item.StopDate = DateTime.Now;
                item.IsChanged = true;
                item.Ext1 = "DELETE";
                _processDataService.UpdateMedication(item);
                onAccepted(retVal);
            }, () => { }, true);
        }

        private void CreateNewMedicationItem()
        {
            if (CanEditMedication)
            {
                NavigationService.Navigate<AddMedicationItemViewModel>();
            }
        }

        /// <summary>
        /// Opens a drug search only when Ext4 holds an absolute http or https URL that contains
        /// "compendium" and the drug name is non-empty. Any other case does nothing.
        /// </summary>
        private void OpenUrl(Medication item)
        {
            if (
                item != null
                && Uri.TryCreate(item.Ext4, UriKind.Absolute, out Uri uriResult) 
                && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps)
                )
            {
                if (item != null)
                {
                    var drugName = item.Drug;
                    if (!string.IsNullOrEmpty(drugName))
                    {
                        // The " (RESERVE)" and " (RISERVA)" suffixes are removed from the drug
                        // name before it is used as the search term.
                        drugName = drugName.Replace(" (RESERVE)", "").Replace(" (RISERVA)", "");
                        string compendium = "compendium";
                        if (item.Ext4.Contains(compendium) && !string.IsNullOrEmpty(drugName))
                        {
                            // The search query is appended directly to Ext4, so Ext4 has to end in
                            // a path that accepts "search?q=". The drug name is inserted without
                            // URL encoding.
                            Browser.OpenAsync(item.Ext4 + "search?q=" + drugName);
                        }
                    }
                }
            }
        }
    }
}
