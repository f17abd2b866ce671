using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;
using System.Threading.Tasks;
using Prinonor.MvvmCross.Plugins.Popup;
using PeltaVex.Core.Messages;
using Prinonor.Mvvmcross.Plugins.Locale;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// Lists the client's fall reports in two groups, unread first and then read, and refreshes
    /// whenever a FallprotocollistChangedMessage arrives.
    /// </summary>
    public class FallProtocolListViewModel : BaseViewModel
    {
        private readonly IProcessDataService _processDataService;
        private readonly IPopupCreator _popupCreator;
        /// <summary>
        /// The token is static, so every instance of this view model shares a single subscription
        /// slot.
        /// </summary>
        private static MvxSubscriptionToken _mvxSubscription;
        private IEnumerable<IGrouping<string, FallProtocol>> _groupedFallProtocollList;
        private MvxCommand _openAddFallprotocolCommand;
        private MvxCommand<FallProtocol> _showFallProtocolDetailCommand;

        public FallProtocolListViewModel(
            IProcessDataService processDataService,
            IPopupCreator popupCreator,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _popupCreator = popupCreator;
        }

        public IEnumerable<IGrouping<string, FallProtocol>> GroupedFallProtocollList
        {
            get { return _groupedFallProtocollList; }
            set
            {
                _groupedFallProtocollList = value;
                RaisePropertyChanged(() => GroupedFallProtocollList);
            }
        }

        public List<FallProtocol> FallProtocolList { get; set; }

        public override async Task Initialize()
        {
            await base.Initialize();

            // The subscription is registered before the first load so that a change published
            // after this point still triggers a reload.
            SubscribeSingle<FallprotocollistChangedMessage>(message =>
            {
                UpdateList();

            }, ref _mvxSubscription);

            UpdateList();
        }

        private void UpdateList()
        {
            FallProtocolList = ProvideDataServiceInstance.GetFallprotocolListByClientId();

            foreach (var fallprotocol in FallProtocolList)
            {
                fallprotocol.Initials = ProvideDataServiceInstance.GetInitialsByStaffId(fallprotocol.StaffId);
                // Every item gets the same localized labels; the item template reads these label
                // texts from the model itself.
                fallprotocol.FallsiteText = TextSource.GetText("fallprotocol_fallsite");
                fallprotocol.FallartText = TextSource.GetText("fallprotocol_fallart");
                fallprotocol.FallcauseText = TextSource.GetText("fallprotocol_fallcause");
            }

            // Each GroupBy uses a constant key, so each query yields at most one group. An empty
            // side gives no group and therefore no header.
            var newItems = FallProtocolList.Where(item => item.EntryHasBeenRead == false).GroupBy(item => TextSource.GetText("careplanning_newitems"));
            var oldItems = FallProtocolList.Where(item => item.EntryHasBeenRead).GroupBy(item => TextSource.GetText("careplanning_olditems"));
            // Union keeps the new-items group ahead of the old-items group. ToList evaluates the
            // grouping once, so the bound list does not re-run the queries.
            GroupedFallProtocollList = newItems.Union(oldItems).ToList();
        }

        /// <summary>
        /// Marks every unread report as read, one update call per entry, while a load dialog is
        /// shown. The grouped list is not rebuilt here.
        /// </summary>
        public void UpdateAllValuesAsRead()
        {
            _popupCreator.ShowLoadDialog();
            // The query is lazy, but setting the flag only removes items the loop has already
            // reached, so every unread item is still visited.
            var _unreadList = FallProtocolList.Where(item => item.EntryHasBeenRead == false);
            foreach (var fallprotocol in _unreadList)
            {
                fallprotocol.EntryHasBeenRead = true;
                _processDataService.UpdateFallProtocoll(fallprotocol);
            }
            _popupCreator.HideLoadDialog();
        }

        public MvxCommand OpenAddFallprotocolCommand =>
        _openAddFallprotocolCommand ?? (_openAddFallprotocolCommand = new MvxCommand(DoOpenAddFallprotocol));

        private void DoOpenAddFallprotocol()
        {
            NavigationService.Navigate<AddFallprotocolViewModel>();
        }

        public ICommand ShowFallProtocolDetailCommand =>
        _showFallProtocolDetailCommand ?? (_showFallProtocolDetailCommand = new MvxCommand<FallProtocol>(DoShowFallProtocolDetail));

        private void DoShowFallProtocolDetail(FallProtocol fallprotocol)
        {
            NavigationService.Navigate<FallprotocolDetailsViewModel, int>(fallprotocol.Id);
        }
    }
}
