using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prinonor.MvvmCross.Plugins.Popup;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// Lists pain records, unread ones grouped first, and can mark all of them as read.
    /// </summary>
    public class PainProtocolListViewModel : BaseViewModel
    {
        readonly IProcessDataService _processDataService;
        private readonly IPopupCreator _popupCreator;

        /// <summary>
        /// Static token shared by all instances, so only one list-changed subscription stays
        /// active.
        /// </summary>
        private static MvxSubscriptionToken _mvxSubscription;

        /// <summary>
        /// Row wrapper that joins a record with the localized medication headers, so the view binds
        /// without looking up text per row.
        /// </summary>
        public class PainProtocolListItem
        {
            private readonly PainProtocol _protocol;

            public PainProtocolListItem(PainProtocol protocol, string medicationTextHeader, string medicationResTextHeader)
            {
                _protocol = protocol;
                MedicationTextHeader = medicationTextHeader;
                MedicationResHeader = medicationResTextHeader;
            }

            public int Id => _protocol.Id;
            public string DateToString => _protocol.DateToString;
            public string Initials => _protocol.Initials;
            public string MedicationTextHeader { get; }
            public string MedicationText => _protocol.MedicationText;
            public string MedicationResHeader { get; }
            public string MedicationRes => _protocol.MedicationRes;
        }

        private IEnumerable<IGrouping<string, PainProtocolListItem>> _groupedPainProtocollList;
        public IEnumerable<IGrouping<string, PainProtocolListItem>> GroupedPainProtocollList 
        {
            get => _groupedPainProtocollList;
            set
            {
                _groupedPainProtocollList = value;
                RaisePropertyChanged(() => GroupedPainProtocollList);
            }
        }
        public List<PainProtocol> PainprotocolList { get; set; }

        public PainProtocolListViewModel(
            IProcessDataService processDataService, 
            IPopupCreator popupCreator,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(provideDataService,tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _popupCreator = popupCreator;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            SubscribeSingle<PainprotocollistChangedMessage>(_ =>
            {
                UpdateList();
            }, ref _mvxSubscription);

            UpdateList();
        }

        void UpdateList()
        {
            // Initials are added to each loaded record here because the stored records hold only
            // the staff id.
            PainprotocolList = ProvideDataServiceInstance.GetPainprotocolListByClientId();
            foreach (var painprotocol in PainprotocolList)
            {
                painprotocol.Initials = ProvideDataServiceInstance.GetInitialsByStaffId(painprotocol.StaffId);
            }

            var medicationTextHeader = TextSource.GetText("addpainprotocol_medication");
            var medicationResTextHeader = TextSource.GetText("addpainprotocol_resmedication");

            // Unread records form the "new" group and read ones the "old" group; each side yields
            // at most one group, so an empty side adds none.
            GroupedPainProtocollList = PainprotocolList
                .Where(item => !item.EntryHasBeenRead)
                .Select(item => new PainProtocolListItem(item, medicationTextHeader, medicationResTextHeader))
                .GroupBy(_ => TextSource.GetText("careplanning_newitems"))
                .Union((PainprotocolList
                    .Where(item => item.EntryHasBeenRead)
                    .Select(item => new PainProtocolListItem(item, medicationTextHeader, medicationResTextHeader))
                    .GroupBy(_ => TextSource.GetText("careplanning_olditems"))))
                .ToList();
        }

        /// <summary>
        /// Marks every unread record as read one save at a time, with the load dialog shown
        /// meanwhile; the grouped list is not rebuilt here.
        /// </summary>
        public void UpdateAllValuesAsRead()
        {
            _popupCreator.ShowLoadDialog();

            // PainprotocolList is set by UpdateList, so this must run after Initialize has loaded
            // it.
            foreach (var painprotocol in PainprotocolList.Where(item => !item.EntryHasBeenRead))
            {
                painprotocol.EntryHasBeenRead = true;
                _processDataService.UpdatePainProtocoll(painprotocol);
            }

             _popupCreator.HideLoadDialog();
        }

        public ICommand OpenAddPainprotocolCommand
        {
            get { return _openAddPainprotocolCommand ?? (_openAddPainprotocolCommand = new MvxCommand(DoOpenAddPainprotocol)); }
        }

        MvxCommand _openAddPainprotocolCommand;

        void DoOpenAddPainprotocol()
        {
            NavigationService.Navigate<AddPainProtocolViewModel>();
        }

        public ICommand ShowPainprotocolDetailCommand
        {
            get { return _showPainprotocolDetailCommand ?? (_showPainprotocolDetailCommand = new MvxCommand<PainProtocolListItem>(DoShowPainprotocolDetail)); }
        }

        MvxCommand<PainProtocolListItem> _showPainprotocolDetailCommand;

        void DoShowPainprotocolDetail(PainProtocolListItem painprotocol)
        {
            NavigationService.Navigate<PainprotocolDetailsViewModel,int>(painprotocol.Id);
        }
    }
}
