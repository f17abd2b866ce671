/*
 * Each time the view appears, the current client's progress notes are loaded through the progress
 * data provider and published as a new collection. Each unread note is then written back through
 * the data manager with its read flag set. Adding a note and opening a tapped note both navigate
 * to ProgressViewModel, with either an AddProgressInfo in New mode or the tapped note as the
 * parameter. A note's images are fetched by its id and handed to the dialog service's gallery as a
 * list of paths.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Core.ViewModels.CareDocumentation.Management.ProgressPages;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Parameters;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Core.ViewModels.CareDocumentation;

    /// <summary>
    /// Lists all progress notes of the current client, newest first; showing the list marks the
    /// unread ones read. A tapped note opens to edit, a note's attachments open in the gallery.
    /// </summary>
    public partial class ProgressListViewModel : BaseDocumentationViewModel
    {
        #region Private Variablen

        /// <summary>
        /// Supplies both the client's note list and the images of a single note.
        /// </summary>
        private readonly IProgressDataProviderService _progressDataProviderService;

        #endregion

        #region Properties

        [ObservableProperty]
        private ObservableCollection<Progress> _progressList = [];

        [ObservableProperty]
        private Progress _selectedProgress;

        #endregion

        #region Constructors

        public ProgressListViewModel(
            IDataManagerService dataManagerService,
            IClientDataProviderService clientDataProviderService,
            IProgressDataProviderService progressDataProviderService,
            ITallevioDialogService dialogService,
            ITallevioNavigationService navigationService)
            : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
        {
            _progressDataProviderService = progressDataProviderService;
            CanAddItems = true;
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// The list is read again each time it shows, so a note added or changed on the report
        /// page is in it when the user comes back.
        /// </summary>
        public override async Task ViewAppearing()
        {
            await base.ViewAppearing();
            await UpdateList();
        }

        #endregion

        #region Private Functions

        private async Task UpdateList()
        {
            var progressList = await _progressDataProviderService.GetProgressListForCurrentClient(CurrentPatientId);

            // The collection is replaced before any read flags are written. It holds the same note
            // objects, so the flags set below also change the notes in it.
            ProgressList = new ObservableCollection<Progress>(progressList);

            // Each save is awaited in turn, and each flag is set in memory before its save. If a
            // save throws, the loop stops: that note is flagged in memory but not stored, and
            // later unread notes are not processed.
            foreach (var item in progressList.Where(progress => !progress.EntryHasBeenRead))
            {
                item.EntryHasBeenRead = true;
                await DataManager.UpdateProgress(item);
            }
        }

        [RelayCommand]
        private async Task OpenAddProgressView()
        {
            // No note is passed in this case; only the New mode goes to ProgressViewModel.
            var parameter = new AddProgressInfo { Mode = AddProgressMode.New };
            await NavigationService.NavigateToAsync<ProgressViewModel, AddProgressInfo>(parameter);
        }

        partial void OnSelectedProgressChanged(Progress value)
        {
            if (value == null)
                return;

            // Clearing the selection lets the same note be tapped again. This assignment runs the
            // change handler again with null, which returns at the guard above. The handler
            // returns void, so the navigation task is not awaited.
            SelectedProgress = null;
            NavigationService.NavigateToAsync<ProgressViewModel, Progress>(value);
        }

        [RelayCommand]
        private async Task ShowPhotos(Progress progress)
        {
            // Only the image paths reach the gallery, which opens in Preview mode for this note
            // and the current client.
            var images = await _progressDataProviderService.GetImagesforProgress(progress.Id);
            var attachmentsInfo = new AttachmentsGalleryPopupOptions
            {
                AttachmentUrls = images.Select(i => i.Path).ToList(),
                PatientId = CurrentPatientId,
                ProgressId = progress.Id,
                Mode = ProgressPhotosViewMode.Preview
            };

            await DialogService.DisplayAttachmentsGalleryPopup(attachmentsInfo);
        }

        #endregion
    }
