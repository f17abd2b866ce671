using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Core.ViewModels.Popups;

    /// <summary>
    /// Lists the current client's progress notes that belong to one wound record (ProgressListPopup),
    /// each with a command that opens its photos in preview mode.
    /// </summary>
    public partial class ProgressListSimpleViewModel : BaseNavigationViewModel
    {
        private readonly IProgressDataProviderService _progressDataProviderService;

        [ObservableProperty]
        private ObservableCollection<Progress> _progressList = [];

        public ProgressListSimpleViewModel(IProgressDataProviderService progressDataProviderService, ITallevioDialogService dialogService, ITallevioNavigationService navigationService)
            : base(dialogService, navigationService)
        {
            _progressDataProviderService = progressDataProviderService;
            TrackBusyState = false;
        }

        public Task Init(ProgressListPopupOptions options) => UpdateList(options.PatientId, options.WoundNumber);

        private async Task UpdateList(int patientId, int woundNumber)
        {
            // Point is stored as text, so the wound number is compared in its string form;
            // notes whose Point differs in format never match.
            var list = (await _progressDataProviderService.GetProgressListForCurrentClient(patientId)).Where(p => p.Point == woundNumber.ToString()).ToList();

            ProgressList = new ObservableCollection<Progress>(list);
        }

        [RelayCommand]
        private async Task ShowPhotos(Progress progress)
        {
            var images = await _progressDataProviderService.GetImagesforProgress(progress.Id);
            var attachmentsInfo = new AttachmentsGalleryPopupOptions
            {
                AttachmentUrls = images.Select(i => i.Path).ToList(),
                PatientId = progress.PatientId,
                ProgressId = progress.Id,
                Mode = ProgressPhotosViewMode.Preview
            };

            await DialogService.DisplayAttachmentsGalleryPopup(attachmentsInfo);
        }
    }
