/*
 * Shows a progress entry's photos in one of two ways, chosen by the AllowDelete flag of the
 * AttachmentsInfo received in Prepare. Without delete rights, Initialize shows images already
 * stored for the progress entry and lists remote pictures that DownloadProgressPictureCommand
 * fetches one at a time into Images. With delete rights, Images is built by reading every file
 * path in ImagesUrls from disk, and deletions edit ImagesUrls and rebuild Images from it. The same
 * AttachmentsInfo is handed to the full-screen view, replaced by what that view returns, and
 * returned to the caller on close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prinonor.MvvmCross.Plugins.Popup;
using MvvmCross.Binding.Extensions;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using PeltaVex.Core.Enums;
using PeltaVex.Core.Extensions;
using PeltaVex.Core.Models;
using PeltaVex.Core.Navigation.Data;
using PeltaVex.Core.Services;
using PeltaVex.Core.Services.Exceptions;

namespace PeltaVex.Core.ViewModels
{
    public class ProgressPhotosViewModel : BaseViewModel<AttachmentsInfo, AttachmentsInfo>
    {
        #region Fields

        /// <summary>
        /// Set in Prepare, swapped for the full-screen view's result, and returned by CloseView;
        /// only Initialize checks it for null.
        /// </summary>
        private AttachmentsInfo _attachmentsInfo;
        private readonly IOpenFilesService _openProgressAttachmentService;
        private readonly IProgressImagesService _progressImagesService;
        private readonly IPopupCreator _popupCreator;
        private bool _allowDelete;
        /// <summary>
        /// Both collections are usually replaced whole rather than edited, so bindings get one
        /// property change per reload.
        /// </summary>
        private MvxObservableCollection<Image> _images = new MvxObservableCollection<Image>();
        private MvxObservableCollection<ProgressPicture> _progressPicturesToDownload = new MvxObservableCollection<ProgressPicture>();

        #endregion
        #region Properties

        public ICommand DownloadProgressPictureCommand { get; set; }
        public MvxObservableCollection<Image> Images
        {
            get => _images;
            set => SetProperty(ref _images, value);
        }

        public MvxObservableCollection<ProgressPicture> ProgressPicturesToDownload
        {
            get => _progressPicturesToDownload;
            set => SetProperty(ref _progressPicturesToDownload, value);
        }
        public bool AllowDelete
        {
            get => _allowDelete;
            set => SetProperty(ref _allowDelete, value);
        }

        #endregion
        #region Constructor

        public ProgressPhotosViewModel
        (
            IOpenFilesService openProgressAttachmentService,
            IProgressImagesService progressImagesService,
            IPopupCreator popupCreator,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService
        ) : base(provideDataService, tallevioCrashlyticsService)
        {
            _openProgressAttachmentService = openProgressAttachmentService;
            _progressImagesService = progressImagesService;
            _popupCreator = popupCreator;

            // The command parameter is the remote picture the user picked from
            // ProgressPicturesToDownload.
            DownloadProgressPictureCommand = new MvxCommand<ProgressPicture>(DownloadPicture);
        }

        #endregion
        #region Methods
        
        public override void Prepare(AttachmentsInfo info)
        {
            base.Prepare(info);

            // Kept for Initialize, which MvvmCross calls after Prepare.
            _attachmentsInfo = info;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // With no info, both collections keep their initial empty instances.
            if (_attachmentsInfo != null)
            {
                AllowDelete = _attachmentsInfo.AllowDelete;

                if (!AllowDelete)
                {
                    // The remote list is awaited, while stored images for the same progress id are
                    // fetched synchronously.
                    var progressPicturesToDownload = await _progressImagesService.GetProgressPicturesListForProgress(_attachmentsInfo.ProgressId);
                    var images = ProvideDataServiceInstance.GetImagesforProgress(_attachmentsInfo.ProgressId);                    

                    // When both sources are empty, the initial empty collections stay bound.
                    if (images.Any() || progressPicturesToDownload.Any())
                    {
                        Images = new MvxObservableCollection<Image>(images);

                        UpdateProgressPicturesToDownload(progressPicturesToDownload);
                    }
                }
                else
                {
                    // In delete mode nothing is offered for download, so the list is reset to
                    // empty.
                    UpdateProgressPicturesToDownload(new List<ProgressPicture>());
                    await FillAttachments(_attachmentsInfo.ImagesUrls);
                }                
            }
        }

        /// <summary>
        /// Reads each path's bytes in list order into a new collection and assigns it once; an
        /// empty list yields an empty Images, and a read that throws leaves Images as it was.
        /// </summary>
        private async Task FillAttachments(List<string> urls)
        {
            var tempImages = new MvxObservableCollection<Image>();

            foreach (var url in urls)
            {
                var bytes = await System.IO.File.ReadAllBytesAsync(url);
                
                tempImages.Add(new Image
                {
                    ImageBytes = bytes,
                    Path = url
                });
            }

            Images = tempImages;
        }

        public override async void ViewAppeared()
        {
            base.ViewAppeared();

            // this is necessary when you go to another page and come back, which in this case it could alter the Images collection
            if (_attachmentsInfo.Mode == ProgressPhotosViewMode.Edit)
            {
                await FillAttachments(_attachmentsInfo.ImagesUrls);
                await CloseIfEmpty();
            }
        }

        /// <summary>
        /// Shows a loading dialog, downloads and saves the picture, then moves it from the download
        /// list into Images; both handled exception types hide the dialog before showing their own
        /// popup.
        /// </summary>
        private async void DownloadPicture(ProgressPicture picture)
        {
            var popupOptions = new PopupOptions(TextSource.GetText("dialog_loadingtitle"), TextSource.GetText("dialog_loadingmessage"));
            _popupCreator.ShowLoadDialog(popupOptions);
            try
            {
                var image = await _progressImagesService.DownloadAndSaveProgressPicture(picture, true);

                ProgressPicturesToDownload.Remove(picture);
                // Property change is raised explicitly as well as the collection's own change
                // event.
                await RaisePropertyChanged(() => ProgressPicturesToDownload);

                Images.Add(image);
                await RaisePropertyChanged(() => Images);

                _popupCreator.HideLoadDialog();
            }
            catch (ProgressPictureLoadException)
            {
                _popupCreator.HideLoadDialog();
                popupOptions = new PopupOptions(TextSource.GetText("progressphotos_error_title"), TextSource.GetText("progressphotos_error_body"));

                _popupCreator.ShowSimplePopup(popupOptions);    
            }
            catch (UnauthorizedException)
            {
                _popupCreator.HideLoadDialog();
                HandleUnauthorizedException();
            }
        }

        /// <summary>
        /// Shows an error popup whose confirm action runs NavigateToLogin.
        /// </summary>
        protected void HandleUnauthorizedException()
        {
            _popupCreator.ShowSimplePopup(new PopupOptions(
                TextSource.GetText("toast_error"), 
                TextSource.GetText("dialog_reloginFailed"), 
                null, 
                null, 
                NavigateToLogin, 
                null));
        }
        
        private void NavigateToLogin()
        {
            // Shows the login view through ClearTopAndShowViewModel.
            ClearTopAndShowViewModel<LoginViewModel>();
        }

        private void UpdateProgressPicturesToDownload(List<ProgressPicture> picturesList)
        {
            ProgressPicturesToDownload = new MvxObservableCollection<ProgressPicture>(picturesList);
        }

        /// <summary>
        /// Asks for confirmation first; the position is read from Images only when the user
        /// confirms, and declining does nothing.
        /// </summary>
        public void DeleteImageRequest(int imagePosition)
        {
            PopupOptions popupOptions = new PopupOptions(TextSource.GetText("dialog_deleteimage_title"), TextSource.GetText("dialog_deleteimage_message"), TextSource.GetText("dialog_yes"), TextSource.GetText("dialog_no"),
                async () =>
                {
                    var selectedImage = Images[imagePosition];
                    RemoveAttachment(selectedImage);
                    await CloseIfEmpty();
                }, () => { });
            
            _popupCreator.ShowSimplePopup(popupOptions);
        }        

        /// <summary>
        /// A null attachment is ignored; otherwise the first path equal to it is taken out of
        /// ImagesUrls and Images is rebuilt from the remaining paths.
        /// </summary>
        public async void RemoveAttachment(Image attachment)
        {
            if (attachment == null)
            {
                return;
            }

            _attachmentsInfo.ImagesUrls.Remove(attachment.Path);

            await FillAttachments(_attachmentsInfo.ImagesUrls);
        }

        /// <summary>
        /// The full-screen view counts only image entries, so the tapped position is mapped to its
        /// index among them; with Images = [document, image A, image B], tapping position 2 gives
        /// index 1.
        /// </summary>
        public async void OpenAttachment(int attachmentPosition)
        {
            var attachment = Images[attachmentPosition];

            if (attachment.IsImage())
            {
                int index = Images.Where(i => i.IsImage()).GetPosition(attachment);
                await ShowFullScreenImage(index);
            }
            else
            {
                // Non-image attachments are passed to the external-app service instead.
                _openProgressAttachmentService.OpenWithExternalApp(attachment);
            }
        }

        /// <summary>
        /// Writes the start position into the shared info, waits for the full-screen view to close,
        /// and keeps the info it returns.
        /// </summary>
        public async Task ShowFullScreenImage(int imagePosition)
        {
            _attachmentsInfo.CurrentImagePosition = imagePosition;

            var info = await NavigationService.Navigate<ProgressPhotoFullScreenViewModel, AttachmentsInfo, AttachmentsInfo>(_attachmentsInfo);

            _attachmentsInfo = info;
        }

        public async Task CloseView()
        {
            await Close(_attachmentsInfo);
        }

        /// <summary>
        /// Closes only in Edit mode and only once ImagesUrls has no paths left.
        /// </summary>
        private async Task CloseIfEmpty()
        {
            if (_attachmentsInfo.Mode == ProgressPhotosViewMode.Edit && !_attachmentsInfo.ImagesUrls.Any())
            {
                await CloseView();
            }
        }
        
        #endregion Methods
    }
}
