using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;
using Prinonor.MvvmCross.Plugins.Popup;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// Lists the client's urine tests, split into a new group and a read group.
    /// </summary>
    public class UrinetestListViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Static, so one subscription is kept across instances; SubscribeSingle receives it by
        /// ref.
        /// </summary>
        private static MvxSubscriptionToken _mvxSubscription;
        private readonly IProcessDataService _processDataService;
        private readonly IPopupCreator _popupCreator;
        private IEnumerable<IGrouping<string, Urinetest>> _groupedUrinetestList;

        private MvxCommand _openAddUrinetestCommand;
        private MvxCommand<Urinetest> _showUrinetestDetailCommand;
        
        #endregion
        #region Constructor

        public UrinetestListViewModel(
            IProcessDataService processDataService,
            IPopupCreator popupCreator,
            IProvideDataService provideDataService, 
            ITallevioCrashlyticsService tallevioCrashlyticsService) : base(provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _popupCreator = popupCreator;
        }

        #endregion
        #region Methods

        public override async Task Initialize()
        {
            await base.Initialize();

            this.SubscribeSingle<UrinetestlistChangedMessage>(message =>
            {
                UpdateList();
            },
            ref _mvxSubscription);

            UpdateList();
        }

        private void UpdateList()
        {
            UrineTestList = ProvideDataServiceInstance.GetUrinetestListByClientId();

            var lc = TextSource.GetText("urinetest_lc");
            var ph = TextSource.GetText("urinetest_ph");
            var protein = TextSource.GetText("urinetest_protein");

            // Labels and staff initials are set on every reload because the list is fetched again
            // each time.
            foreach (Urinetest urinetest in UrineTestList)
            {
                urinetest.LcText = lc;
                urinetest.PhText = ph;
                urinetest.ProteinText = protein;

                urinetest.Initials = ProvideDataServiceInstance.GetInitialsByStaffId(urinetest.StaffId);
            }

            // Unread tests come first. An empty side produces no group, so a header only appears
            // when it has entries.
            GroupedUrinetestList = UrineTestList
                .Where(item => !item.EntryHasBeenRead)
                .GroupBy(item => TextSource.GetText("careplanning_newitems"))
                .Union(
                    UrineTestList.Where(item => item.EntryHasBeenRead)
                    .GroupBy(item => TextSource.GetText("careplanning_olditems"))
                ).ToList();
        }

        /// <summary>
        /// The read flags are saved but the groups are not rebuilt here; the list changes only
        /// after a reload.
        /// </summary>
        public void UpdateAllValuesAsRead()
        {
            _popupCreator.ShowLoadDialog();
            
            foreach (Urinetest item in UrineTestList.Where(item => !item.EntryHasBeenRead))
            {
                item.EntryHasBeenRead = true;
                _processDataService.UpdateUrineTest(item);
            }

            _popupCreator.HideLoadDialog();
        }
        #endregion
        #region Properties
        public IEnumerable<IGrouping<string, Urinetest>> GroupedUrinetestList
        {
            get { return _groupedUrinetestList; }
            set
            {
                _groupedUrinetestList = value;
                RaisePropertyChanged(() => GroupedUrinetestList);
            }
        }

        public List<Urinetest> UrineTestList { get; set; }
        #endregion
        #region Commands

        public ICommand OpenAddUrinetestCommand
        {
            get
            {
                return _openAddUrinetestCommand = _openAddUrinetestCommand ??
                                                new MvxCommand(DoOpenAddUrinetestView);
            }
        }

        private void DoOpenAddUrinetestView()
        {
            NavigationService.Navigate<AddUrinetestViewModel>();
        }

        public ICommand ShowUrinetestDetailCommand
        {
            get
            {
                return _showUrinetestDetailCommand = _showUrinetestDetailCommand ??
                                                     new MvxCommand<Urinetest>(DoOpenUrinetestDetailView);
            }
        }

        private void DoOpenUrinetestDetailView(Urinetest obj)
        {
            NavigationService.Navigate<UrinetestDetailsViewModel, int>(obj.Id);
        }

        #endregion
    }
}
