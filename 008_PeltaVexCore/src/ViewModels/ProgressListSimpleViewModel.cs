using Prinonor.MvvmCross.Plugins.Popup;
using MvvmCross.Commands;
using PeltaVex.Core.Models;
using PeltaVex.Core.Navigation.Data;
using PeltaVex.Core.Services;
using System.Collections.Generic;
using System.Linq;
using PeltaVex.Core.Enums;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// Lists the current client's progress notes that belong to one wound record, each with a
    /// command that opens its photos in preview mode.
    /// </summary>
    public class ProgressListSimpleViewModel : BaseViewModel<ProgresslistParameters>
    {
        private readonly IPopupCreator _popupCreator;
        private List<Progress> _progressList;

        public List<Progress> ProgressList
        {
            get => _progressList;
            set => SetProperty(ref _progressList, value);
        }

        public ProgressListSimpleViewModel(IPopupCreator popupCreator, IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService)
            : base(provideDataService, tallevioCrashlyticsService)
        {
            _popupCreator = popupCreator;
        }

        public override void Prepare(ProgresslistParameters parameter)
        {
            base.Prepare(parameter);
            UpdateList(parameter.WoundDocuId);
        }

        private void UpdateList(int woundDocuId)
        {
            _popupCreator.ShowLoadDialog();

            // Point is stored as text, so the wound record id is compared in its string form;
            // notes whose Point differs in format never match.
            var list = ProvideDataServiceInstance.GetProgressListForCurrentClient().Where(p => p.Point == woundDocuId.ToString()).ToList();

            var categoryText = TextSource.GetText("progress_category");
            var woundNumberTitle = TextSource.GetText("progress_woundnumber");
            foreach (var progress in list)
            {
                progress.CategoryText = categoryText;
                progress.WoundNumberTitle = woundNumberTitle;
                // Each command captures its own progress from the loop variable, so every row
                // opens the photos of its own note.
                progress.ShowPhotosClick = new MvxCommand(() => ShowPhotosClicked(progress));
            }

            ProgressList = list;

            _popupCreator.HideLoadDialog();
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
    }
}
