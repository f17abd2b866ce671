using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Prinonor.MvvmCross.Plugins.Popup;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using PeltaVex.Core.Enums;
using PeltaVex.Core.Enums.ProcessDataEnums;
using PeltaVex.Core.Exceptions;
using PeltaVex.Core.Extensions;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models;
using PeltaVex.Core.Navigation.Data;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// View model for one client's vital values list, split into an unread group followed by a read
    /// group.
    /// </summary>
    public class VitalvaluesListViewModel : BaseViewModel
    {
        private readonly IProcessDataService _processDataService;
        private readonly IPopupCreator _popupCreator;
        private IEnumerable<IGrouping<string, Vitalvalues>> _groupedVitalValuesWrapperList;
        /// <summary>
        /// Static, so one subscription token is shared by every instance; SubscribeSingle with this
        /// ref keeps a single live handler across re-preparations.
        /// </summary>
        private static MvxSubscriptionToken _mvxSubscription;
        private MvxCommand _openAddVitalvaluesCommand;
        private bool _valuesUpdating;

        public List<Vitalvalues> VitalvaluesList { get; set; }

        public IEnumerable<IGrouping<string, Vitalvalues>> GroupedVitalValuesWrapperList
        {
            get => _groupedVitalValuesWrapperList;
            set
            {
                _groupedVitalValuesWrapperList = value;
                RaisePropertyChanged(() => GroupedVitalValuesWrapperList);
            }
        }

        public ICommand OpenAddVitalvaluesCommand
        {
            get
            {
                _openAddVitalvaluesCommand = _openAddVitalvaluesCommand ?? new MvxCommand(DoOpenAddVitalvaluesView);
                return _openAddVitalvaluesCommand;
            }
        }

        /// <summary>
        /// A new command is built on each read of this property, unlike the cached add command
        /// above.
        /// </summary>
        public ICommand ShowVitalvaluesDetailCommand =>
            new MvvmCross.Commands.MvxCommand<Vitalvalues>((item) =>
               NavigationService.Navigate<VitalvaluesDetailsViewModel, int>(item.Id)
               );

        public VitalvaluesListViewModel(IProcessDataService processDataService, IPopupCreator popupCreator, IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService) : base(provideDataService: provideDataService, tallevioCrashlyticsService: tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _popupCreator = popupCreator;
        }

        public override void Prepare()
        {
            base.Prepare();

            // Any VitalvalueslistChangedMessage reloads the list so it reflects edits made on
            // other screens.
            this.SubscribeSingle<VitalvalueslistChangedMessage>(message =>
            {
                UpdateList();
            }, ref _mvxSubscription);

            UpdateList();
        }

        /// <summary>
        /// Reloads from the data service and replaces VitalvaluesList, so earlier item instances
        /// and their display texts are discarded each time.
        /// </summary>
        private void UpdateList()
        {
            VitalvaluesList = ProvideDataServiceInstance.GetVitalvalueListByClientId();
            //update texts
            var pulse = TextSource.GetText("vitalvalues_pulse");
            var temperature = TextSource.GetText("vitalvalues_temperature");
            var bloodpressure = TextSource.GetText("vitalvalues_bloodpressure");
            var weight = TextSource.GetText("vitalvalues_weight");
            var bloodsugar = TextSource.GetText("vitalvalues_bloodsugar");

            var pulseUnit = TextSource.GetText("addvitalvalues_pulse_unit");
            var temperatureUnit = TextSource.GetText("addvitalvalues_temperature_unit");
            var bloodpressureUnit = TextSource.GetText("addvitalvalues_bloodpressure_unit");
            var weightUnit = TextSource.GetText("addvitalvalues_weight_unit");
            var bloodsugarUnit = TextSource.GetText("addvitalvalues_bloodsugar_unit");

            foreach (var vitalvalue in VitalvaluesList)
            {
                vitalvalue.PulseText = pulse;
                vitalvalue.TemperatureText = temperature;
                vitalvalue.BloodpressureText = bloodpressure;
                vitalvalue.WeightText = weight;
                vitalvalue.BloodsugarText = bloodsugar;

                vitalvalue.PulseUnit = pulseUnit;
                vitalvalue.TemperatureUnit = temperatureUnit;
                vitalvalue.BloodpressureUnit = bloodpressureUnit;
                vitalvalue.WeightUnit = weightUnit;
                vitalvalue.BloodsugarUnit = bloodsugarUnit;

                // Initials are looked up per item by staff id, one call per entry.
                vitalvalue.Initials = ProvideDataServiceInstance.GetInitialsByStaffId(vitalvalue.StaffId);
            }

            // Each Where/GroupBy yields at most one group, keyed by the new-items or old-items
            // text; an empty side gives no group, so the result holds zero, one or two groups with
            // unread first.
            GroupedVitalValuesWrapperList = VitalvaluesList.Where(item => !item.EntryHasBeenRead)
                                                    .GroupBy(item => TextSource.GetText("careplanning_newitems")).Union(VitalvaluesList.Where(item => item.EntryHasBeenRead)
                                                    .GroupBy(item => TextSource.GetText("careplanning_olditems"))).ToList();

        }

        private void DoOpenAddVitalvaluesView()
        {
            NavigationService.Navigate<AddVitalvaluesViewModel>();
        }

        /// <summary>
        /// Marks every unread value as read and saves each one, with a load dialog shown meanwhile.
        /// </summary>
        public void UpdateAllValuesAsRead()
        {
            // The flag makes a second call a no-op while one is still running.
            if (!this._valuesUpdating)
            {
                this._valuesUpdating = true;
                _popupCreator.ShowLoadDialog();

                // Deferred query: items are filtered as the loop walks them, so each unread item
                // is visited once.
                var bulkList = VitalvaluesList.Where(item => !item.EntryHasBeenRead);
                foreach (var vitalvalue in bulkList)
                {
                    vitalvalue.EntryHasBeenRead = true;
                    // Each item is saved on its own; the in-memory flag is already set before the
                    // save runs.
                    _processDataService.UpdateVitalValues(vitalvalue);
                }

                _popupCreator.HideLoadDialog();
                this._valuesUpdating = false;
            }
        }
    }
}
