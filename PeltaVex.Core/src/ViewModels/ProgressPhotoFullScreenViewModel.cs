/*
 * Backs a full-screen photo viewer that takes an AttachmentsInfo on navigation and returns the
 * same object on close. Prepare stores the parameter and fills Images in one of two ways. When
 * deletion is not allowed, the images come from the data service by the note's id; otherwise each
 * path in ImagesUrls is read from disk. The current position lives in
 * CurrentAttachmentsInfo.CurrentImagePosition. Changing it raises a notification for
 * CurrentItemIndex, which the class's own handler turns into fresh counter and date text. Deleting
 * asks for confirmation, drops the path from ImagesUrls and reloads every file, then either closes
 * when no image is left or steps the position back.
 */
using Prinonor.MvvmCross.Plugins.Popup;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using PeltaVex.Core.Extensions;
using PeltaVex.Core.Models;
using PeltaVex.Core.Navigation.Data;
using PeltaVex.Core.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PeltaVex.Core.ViewModels
{
    public class ProgressPhotoFullScreenViewModel : BaseViewModel<AttachmentsInfo, AttachmentsInfo>
    {
        /// <summary>
        /// Starts visible and is flipped by UpdateBarVisibilityCommand.
        /// </summary>
        private bool _showImageBar = true;
        private string _counterValue;
        private string _imageDate;
        private readonly IPopupCreator _popupCreator;

        #region Properties
        public IMvxCommand CloseCommand { get; set; }
        public IMvxCommand DeleteCommand { get; set; }
        public IMvxCommand UpdateBarVisibilityCommand { get; set; }
        public MvxObservableCollection<Image> Images { get; set; } = new MvxObservableCollection<Image>();
        /// <summary>
        /// Receives the index of the deleted image before the position is stepped back.
        /// </summary>
        public Action<int> OnImageRemoved { get; set; }
        public string CounterValue
        {
            get => _counterValue;
            set => SetProperty(ref _counterValue, value);
        }
        public string ImageDate
        {
            get => _imageDate;
            set => SetProperty(ref _imageDate, value);
        }
        /// <summary>
        /// Reads through to CurrentAttachmentsInfo, so it can only be read after Prepare has set
        /// that object.
        /// </summary>
        public int CurrentItemIndex => CurrentAttachmentsInfo.CurrentImagePosition;
        public bool ShowImageBar
        {
            get => _showImageBar;
            set => SetProperty(ref _showImageBar, value);
        }
        public AttachmentsInfo CurrentAttachmentsInfo { get; set; }
        #endregion

        public ProgressPhotoFullScreenViewModel(IPopupCreator popupCreator, IProvideDataService provideDataService, ITallevioCrashlyticsService tallevioCrashlyticsService) : base(provideDataService, tallevioCrashlyticsService)
        {
            _popupCreator = popupCreator;

            // Closing returns the shared AttachmentsInfo, so the caller gets the edited ImagesUrls
            // and the last position.
            CloseCommand = new MvxCommand(async () => await Close(CurrentAttachmentsInfo));
            DeleteCommand = new MvxCommand(DeleteImage);
            UpdateBarVisibilityCommand = new MvxCommand(() => { ShowImageBar = !ShowImageBar; });
            // The view model listens to its own notifications to keep the titles in step with the
            // position.
            PropertyChanged += ProgressPhotoFullScreenViewModel_PropertyChanged;
        }

        /// <summary>
        /// As async void, Prepare may return to its caller at the first pending await, with Images
        /// filled and titles set later.
        /// </summary>
        public override async void Prepare(AttachmentsInfo parameter)
        {
            base.Prepare(parameter);

            CurrentAttachmentsInfo = parameter;

            // At this point Images may still be empty, so the titles refresh triggered here can do
            // nothing; the explicit UpdateTitles call at the end covers that.
            await RaisePropertyChanged(() => CurrentItemIndex);

            if (!CurrentAttachmentsInfo.AllowDelete)
            {
                // If the service returns no images, Images stays the initial empty collection.
                var allImages = ProvideDataServiceInstance.GetImagesforProgress(CurrentAttachmentsInfo.ProgressId);
                if (allImages.Any())
                {
                    Images = new MvxObservableCollection<Image>(allImages);
                }
            }
            else
            {
                await FillAttachments(CurrentAttachmentsInfo.ImagesUrls);
            }

            UpdateTitles();
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
        }

        /// <summary>
        /// The new collection is swapped in whole, so the view never sees a half-filled list. A
        /// file that fails to read throws and leaves Images as it was.
        /// </summary>
        private async Task FillAttachments(List<string> urls)
        {
            var tempImages = new MvxObservableCollection<Image>();
            foreach (var url in urls)
            {
                var bytes = await File.ReadAllBytesAsync(url);
                var image = new Image
                {
                    ImageBytes = bytes,
                    Path = url
                };
                tempImages.Add(image);
            }

            Images = tempImages;
            await RaisePropertyChanged(() => Images);
        }

        public void UpdateCurrentPosition(int position)
        {
            CurrentAttachmentsInfo.CurrentImagePosition = position;
            RaisePropertyChanged(() => CurrentItemIndex);
        }

        private void ProgressPhotoFullScreenViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CurrentItemIndex))
            {
                UpdateTitles();
            }
        }

        public void DeleteImage()
        {
            var popupOptions = new PopupOptions(TextSource.GetText("dialog_deleteimage_title"), TextSource.GetText("dialog_deleteimage_message"),
                TextSource.GetText("dialog_yes"), TextSource.GetText("dialog_no"), async () =>
                {
                    // The index counts only entries for which IsImage() is true. For example, with
                    // three image entries and CurrentItemIndex 2, the third image is the one
                    // taken.
                    var imageAttachments = Images.Where(i => i.IsImage()).ToList();
                    var attachment = imageAttachments.ElementAtOrDefault(CurrentItemIndex);

                    if (attachment != null)
                    {
                        await RemoveAttachment(attachment);
                        // The local snapshot shrinks along with the reload, so the empty check
                        // below matches what remains.
                        imageAttachments.Remove(attachment);
                    }

                    if (!imageAttachments.Any())
                    {
                        await Close(CurrentAttachmentsInfo);
                    }
                    else
                    {
                        OnImageRemoved?.Invoke(CurrentItemIndex);

                        // Example: deleting at position 2 of 3 moves to position 1, and the
                        // counter shows "2/2". At position 0 the position stays 0, and the image
                        // that slid into slot 0 is shown.
                        if (CurrentItemIndex > 0)
                        {
                            UpdateCurrentPosition(CurrentAttachmentsInfo.CurrentImagePosition - 1);
                        }

                        // Needed when the position did not change, because no change notification
                        // then refreshes the titles.
                        UpdateTitles();
                    }
                }, () => { });

            _popupCreator.ShowSimplePopup(popupOptions, false);
        }

        public async Task RemoveAttachment(Image attachment)
        {
            // A path is removed only for an image present in Images; Remove drops the first equal
            // path in ImagesUrls.
            if (Images.IndexOf(attachment) >= 0)
            {
                CurrentAttachmentsInfo.ImagesUrls.Remove(attachment.Path);
                await FillAttachments(CurrentAttachmentsInfo.ImagesUrls);
            }
        }

        public async Task CloseView()
        {
            await Close(CurrentAttachmentsInfo);
        }

        private void UpdateTitles()
        {
            // With no images, the counter and date keep their last values.
            if (Images.Count > 0)
            {
                var attachments = Images.Where(i => i.IsImage());
                var count = attachments.Count();

                // An index outside the image entries leaves both texts unchanged rather than
                // throwing in ElementAt.
                if (CurrentItemIndex >= 0 && CurrentItemIndex < count)
                {
                    CounterValue = $"{CurrentItemIndex + 1}/{count}";
                    ImageDate = attachments.ElementAt(CurrentItemIndex).Date.ToString();
                }
            }
        }
    }
}
