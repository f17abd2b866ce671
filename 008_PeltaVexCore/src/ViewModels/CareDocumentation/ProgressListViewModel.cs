using Prinonor.MvvmCross.Plugins.Popup;
using MvvmCross.Commands;
using MvvmCross.Plugin.Messenger;
using PeltaVex.Core.Enums;
using PeltaVex.Core.Messages;
using PeltaVex.Core.Models;
using PeltaVex.Core.Models.Wrapper;
using PeltaVex.Core.Navigation.Data;
using PeltaVex.Core.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// Lists all progress notes of the current client, with unread notes grouped first as new and
    /// read notes after them; showing the list marks the unread ones read.
    /// </summary>
    public class ProgresslistViewModel : BaseViewModel
    {
        #region Private Variablen

        /// <summary>
        /// The token is static, so it is shared by every instance of this view model and is handed
        /// to SubscribeSingle by reference.
        /// </summary>
        private static MvxSubscriptionToken _mvxSubscription;
        private readonly IProcessDataService _processDataService;
        private readonly IPopupCreator _popupCreator;

        private IEnumerable<IGrouping<string, ProgressWrapper>> _groupedProgressWrapperList;
        private List<Progress> _progressList;

        #endregion

        #region Properties

        public IEnumerable<IGrouping<string, ProgressWrapper>> GroupedProgressWrapperList
        {
            get => _groupedProgressWrapperList;
            set
            {
                _groupedProgressWrapperList = value;
                RaisePropertyChanged(() => GroupedProgressWrapperList);
            }
        }

        public List<Progress> ProgressList
        {
            get => _progressList;
            set
            {
                _progressList = value;
                RaisePropertyChanged(() => ProgressList);
            }
        }

        public ICommand OpenAddProgressCommand { get; }

        #endregion

        #region Constructors

        public ProgresslistViewModel(
            IProcessDataService processDataService,
            IPopupCreator popupCreator,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService
        )
            : base(provideDataService, tallevioCrashlyticsService)
        {
            _processDataService = processDataService;
            _popupCreator = popupCreator;

            OpenAddProgressCommand = new MvxCommand(DoOpenAddProgressView);
        }

        #endregion

        #region Lifecycle

        public override async Task Initialize()
        {
            await base.Initialize();
            // A ProgresslistChangedMessage rebuilds the whole list, which also marks any newly
            // arrived unread notes as read.
            SubscribeSingle<ProgresslistChangedMessage>(message => { UpdateList(); }, ref _mvxSubscription);
        }

        public override void Prepare()
        {
            base.Prepare();
            UpdateList();
        }

        #endregion

        #region Private Functions

        private void UpdateList()
        {
            ProgressList = ProvideDataServiceInstance.GetProgressListForCurrentClient();

            var woundDocuList = ProvideDataServiceInstance.GetWounddocuListByClientId();

            var categoryText = TextSource.GetText("progress_category");
            var woundNumberTitle = TextSource.GetText("progress_woundnumber");
            foreach (var progress in ProgressList)
            {
                progress.CategoryText = categoryText;
                progress.WoundNumberTitle = woundNumberTitle;

                if (progress.IsWoundBinded)
                {
                    // Bound notes keep the wound record id as text in Point; if no wound record
                    // matches, WoundNumber keeps whatever value it already had.
                    var woundDocu = woundDocuList.FirstOrDefault(w => w.Id.ToString() == progress.Point);
                    if (woundDocu != null)
                    {
                        progress.WoundNumber = woundDocu.WoundNr;
                    }
                }
            }

            // The grouping is built from EntryHasBeenRead before the loop below sets it, so notes
            // unread at this moment still appear under the new heading. ToList fixes the groups
            // now; a lazy query would be evaluated after the flags change and put every note among
            // the old items. If no notes are unread, only the old group exists.
            GroupedProgressWrapperList = ProgressList.Where(item => !item.EntryHasBeenRead)
                .Select(item => new ProgressWrapper(item, this)).GroupBy(item => TextSource.GetText("careplanning_newitems"))
                .Union(
                    ProgressList.Where(item => item.EntryHasBeenRead)
                        .Select(item => new ProgressWrapper(item, this)).GroupBy(item => TextSource.GetText("careplanning_olditems")))
                .ToList();

            // Every unread note is saved as read at once, whether or not the user scrolls to it.
            _popupCreator.ShowLoadDialog();
            foreach (var item in ProgressList.Where(progress => !progress.EntryHasBeenRead))
            {
                item.EntryHasBeenRead = true;
                _processDataService.UpdateProgress(item);
            }

            _popupCreator.HideLoadDialog();

            // Sent after the read flags are saved so that listeners see the updated state.
            FireMessage(new CarePlanningItemUpdatedMessage(this));
        }

        private async void DoOpenAddProgressView()
        {
            var parameter = new AddProgressInfo { Mode = AddProgressMode.New };
            await NavigationService.Navigate<AddProgressBrickViewModel, AddProgressInfo, AddProgressResult>(parameter);
        }

        public void ShowPhotosClicked(Progress progress)
        {
            var attachmentsInfo = new AttachmentsInfo
            {
                ProgressId = progress.Id,
                Mode = ProgressPhotosViewMode.Preview
            };

            NavigationService.Navigate<ProgressPhotosViewModel, AttachmentsInfo>(attachmentsInfo);
        }

        #endregion
    }
}
