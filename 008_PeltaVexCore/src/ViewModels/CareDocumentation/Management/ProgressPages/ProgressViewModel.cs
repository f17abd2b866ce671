using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Prinonor.MvvmCross.Plugins.Popup;
using PeltaVex.Core.Enums;
using PeltaVex.Core.Models;
using PeltaVex.Core.Navigation.Data;
using PeltaVex.Core.Services;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Prinonor.MvvmCross.Plugins.Popup;
using PeltaVex.Core.Navigation.Data;
using PeltaVex.Core.Services;
using PeltaVex.Core.Services.Exceptions;
using Newtonsoft.Json;
using MvvmCross.Core;
using MvvmCross.Base;
using PeltaVex.Core.Interfaces;
using System.Drawing.Drawing2D;

namespace PeltaVex.Core.ViewModels
{
    public class AddProgressBrickViewModel : BaseUploadableViewModel<AddProgressInfo, AddProgressResult>
    {
        private const int MaxLength = 1024;

        private readonly IAttachmentsService _attachmentsService;
        private readonly IDialogService _dialogService;
        private readonly IProcessDataService _processDataService;
        private readonly ITallevioCrashlyticsService _tallevioCrashlyticsService;
        private readonly IPopupCreator _popupCreator;

        private AddProgressInfo _addProgressInfo;
        private Progress _currentProgress;
        private List<Catchphrase> _catchphraseList;
        private List<ProgressBricks> _progressBricksList;
        private string _date;

        public const string PROGRESS_ATTACHMENTS_KEY = "PROGRESS_ATTACHMENTS_KEY";

        // Data
        private List<Image> _images = new List<Image>();
        private string _newProgressText = "";

        // Commands
        public IMvxCommand AddToTextFieldCommand { get; private set; }
        public IMvxCommand ShowPhotosClick { get; private set; }

        // Properties
        public Progress CurrentProgress
        {
            get => _currentProgress;
            set { SetProperty(ref _currentProgress, value); }
        }

        public string NewProgressText
        {
            get => _newProgressText;
            set
            {
                _newProgressText = value;
                RaisePropertyChanged(() => NewProgressText);
            }
        }

        public List<Catchphrase> CatchphraseList
        {
            get => _catchphraseList;
            set
            {
                _catchphraseList = value;
                RaisePropertyChanged(() => CatchphraseList);
            }
        }

        public List<ProgressBricks> ProgressBricksList
        {
            get => _progressBricksList;
            set
            {
                _progressBricksList = value;
                RaisePropertyChanged(() => ProgressBricksList);
            }
        }

        public string Date
        {
            get => _date;
            set
            {
                // Values later than the current moment are clamped to the current minute with
                // seconds zeroed, so the stored text never names a future time; a toast tells the
                // user.
                var now = DateTime.Now;

                DateTime parsedValue;
                // TryParseExact explicitly detects "dd.MM.yyyy HH:mm" as UTC in Android
                var success = DateTime.TryParseExact(value, "dd.MM.yyyy HH:mm", null, DateTimeStyles.None, out parsedValue);

                // If the fixed "dd.MM.yyyy HH:mm" pattern does not match, fall back to
                // culture-dependent parsing, which throws on text it cannot read.
                if (!success)
                {
                    parsedValue = DateTime.Parse(value);
                }

                if (parsedValue > now)
                {
                    // Example: at 14:37:52, an entry of "01.01.2999 10:00" becomes "dd.MM.yyyy
                    // 14:37" for today.
                    parsedValue = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
                    _date = parsedValue.ToString("dd.MM.yyyy HH:mm");
                    _popupCreator.ShowToast(new ToastOptions(TextSource.GetText("toast_featureTime"), ToastOptions.ShowDuration.Medium));
                }
                else
                {
                    _date = value;
                }

                RaisePropertyChanged(() => Date);
            }
        }

        // Ctor
        public AddProgressBrickViewModel(
            IDialogService dialogService,
            IProcessDataService processDataService,
            IPopupCreator popupCreator,
            IAttachmentsService attachmentsService,
            IProvideDataService provideDataService,
            ITallevioCrashlyticsService tallevioCrashlyticsService) : base(popupCreator, provideDataService, tallevioCrashlyticsService)
        {
            _dialogService = dialogService;
            _processDataService = processDataService;
            _popupCreator = popupCreator;
            _attachmentsService = attachmentsService;
            _tallevioCrashlyticsService = tallevioCrashlyticsService;

            // Setup commands
            AddToTextFieldCommand = new MvxCommand<ProgressBricks>(item => DoAddToTextField(item.TextBrick));

            ShowPhotosClick = new MvxAsyncCommand(ShowProgressAttachmentsView);

        }

        public override void Prepare(AddProgressInfo addProgressInfo)
        {
            base.Prepare(addProgressInfo);
            _addProgressInfo = addProgressInfo;
            // Starts the picker at the current minute; this goes through the setter, so it is
            // formatted and checked like a user entry.
            Date = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
        }

        #region ViewModel
        // Lifecylce
        public override async Task Initialize()
        {
            await base.Initialize();
            UpdateData();
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);

            // Binary content is stripped so the bundle holds only attachment metadata such as
            // paths and names, keeping the saved state small.
            var attachments = GetCleanAttachments(CurrentProgress.Images);
            bundle.Data.Add(PROGRESS_ATTACHMENTS_KEY, JsonConvert.SerializeObject(attachments));
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);
            try
            {
                System.Console.WriteLine($"AddProgressBrickViewModel CurrentProgress is null: {CurrentProgress == null}");
                string json = null;
                // SafeGetData may yield null and the key is absent on a fresh start; in both cases
                // json stays null and _images keeps its empty list.
                state.SafeGetData()?.TryGetValue(PROGRESS_ATTACHMENTS_KEY, out json);
                if (json != null)
                {
                    // The restored list replaces _images before SetProgress runs, so attachments
                    // survive a process restart. A read failure is only logged, leaving the screen
                    // without them.
                    _images = JsonConvert.DeserializeObject<List<Image>>(json);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("AddProgressBrickViewModel ReloadFromBundle error: " + ex.Message);
            }
        }

        private List<Image> GetCleanAttachments(List<Image> images)
        {
            var attachments = new List<Image>();
            // Throws if images is null, so CurrentProgress must be set before state is saved.
            foreach (var image in images)
            {
                attachments.Add(image.GetImageWithoutBinary());
            }
            return attachments;
        }
        #endregion

        #region ViewModel methods

        private void UpdateData()
        {
            ProgressBricksList = ProvideDataServiceInstance.GetProgressBricksList();
            CatchphraseList = ProvideDataServiceInstance.GetCatchpraseList();
            SetProgress(_addProgressInfo.Mode, _addProgressInfo.WounddocuId);
        }

        private void SetProgress(AddProgressMode mode, int parrentWounddocuId = 0)
        {
            // Images gets the same list instance as _images, so later adds and removes on
            // CurrentProgress.Images also change _images.
            var attachmentNumber = _images != null ? _images.Count() : 0;
            CurrentProgress = new Progress()
            {
                PatientId = CurrentClient.PatientId,
                Point = "",
                Initials = ProvideDataServiceInstance.CurrentStaff.Nickname,
                StaffId = ProvideDataServiceInstance.CurrentStaff.Id,
                Images = _images,
                ImageCount = attachmentNumber,
                IsNew = true,
            };

            // A note created from a wound documentation is tied to it: Point holds the parent id
            // as text and the category is preset to the wound catchphrase.
            if (mode == AddProgressMode.NewForWounddocu)
            {
                var catchphrase = TextSource.GetText("wounddocu_catch_phrase");
                var ext1 = ProvideDataServiceInstance.GetCatchpraseId(catchphrase);
                CurrentProgress.Point = parrentWounddocuId.ToString();
                CurrentProgress.Ext1 = ext1;
                CurrentProgress.Catchphrase = catchphrase;
            }
        }

        private List<string> GetAttachmentsUrls()
        {
            return CurrentProgress.Images.Select(i => i.Path).ToList();
        }

        private async Task ShowProgressAttachmentsView()
        {
            var urls = GetAttachmentsUrls();
            var pharams = new AttachmentsInfo()
            {
                Mode = ProgressPhotosViewMode.Edit,
                ImagesUrls = urls,
            };
            var data = await NavigationService.Navigate<ProgressPhotosViewModel, AttachmentsInfo, AttachmentsInfo>(pharams);
            if (data != null)
            {
                UpdateImagesWithUrls(data.ImagesUrls);
            }
        }

        private void UpdateImagesWithUrls(List<string> urls)
        {
            // Only removals are applied here: images whose Path is missing from the returned list
            // are dropped. The list is copied first, because removing while enumerating the query
            // would throw.
            var toRemove = CurrentProgress.Images.Where(i => !urls.Contains(i.Path)).ToList();
            foreach (var image in toRemove)
            {
                CurrentProgress.Images.Remove(image);
            }
            // ImageCount is kept equal to the list size because it is stored separately from
            // Images.
            CurrentProgress.ImageCount = CurrentProgress.Images.Count();
        }

        private void DoAddToTextField(string text)
        {
            var oldTextValue = NewProgressText;
            // Each snippet is followed by ", ". Example: 1020 characters plus "Wund" plus ", "
            // gives 1026, cut to 1024, which drops the separator.
            var newTextValue = oldTextValue + text + ", ";
            if (newTextValue.Length > MaxLength)
            {
                newTextValue = newTextValue.Substring(0, MaxLength);
            }
            NewProgressText = newTextValue;
        }

        public void RefreshImageList()
        {
            if (CurrentProgress != null)
            {
                RaisePropertyChanged(() => CurrentProgress);
            }
        }

        #endregion

        #region Progress logic

        public void AddProgress()
        {
            // Counts text elements, not UTF-16 units, so an emoji or a letter with a combining
            // mark counts as one. Fewer than 10 blocks the save.
            var length = new StringInfo(NewProgressText).LengthInTextElements;
            Debug.WriteLine($"Length {length}");
            if (length < 10)
            {
                var dOpts = new DialogOptions()
                {
                    OkText = TextSource.GetText("dialog_ok"),
                    Title = TextSource.GetText("dialog_minimumlength"),
                };

                _dialogService.ShowSimpleOkDialog(dOpts, () => { });
                return;
            }

            TrySaveProgress();
        }

        private async void TrySaveProgress()
        {
            var archivedStatus = ((int) CatchphraseStatus.Archived).ToString();
            // Collects the designations of every catchphrase whose Ext1 is not the archived
            // status. If any exist, the user must choose one as the category before saving.
            var wrongCatchphrases = CatchphraseList.Where(c => c.Ext1 != archivedStatus)
                .Select(catchphrase => catchphrase.Designation).ToArray();
            if (wrongCatchphrases.Any())
            {
                var options = new DialogOptions()
                {
                    OkText = TextSource.GetText("dialog_ok"),
                    CancelText = TextSource.GetText("dialog_cancel"),
                    Title = TextSource.GetText("dialog_addprogresscategorytitle")
                }; 
                // The chosen designation, or null on cancel, arrives in DialogResultAction.
                _dialogService.ShowWoundProgressCategoryListDialog(options, wrongCatchphrases, DialogResultAction);
            }
            else
            {
                await SaveProgress();
            }
        }

        private async void DialogResultAction(string result)
        {
            // Null means the dialog was cancelled, and nothing is saved.
            if (result != null)
            {
                // Find returns null if no designation matches, and then reading Id throws.
                CurrentProgress.Ext1 = CatchphraseList.Find(catchphrase => catchphrase.Designation == result).Id;
                await SaveProgress();
            }
        }

        private async Task SaveProgress()
        {
            try
            {
                _tallevioCrashlyticsService.LogMessage($"SaveProgress");
                _tallevioCrashlyticsService.SetCustomKey("SaveProgress.CurrentProgress.isNull", CurrentProgress == null);
                _tallevioCrashlyticsService.SetCustomKey("SaveProgress.Date.isNull", Date == null);
                _tallevioCrashlyticsService.SetCustomKey("SaveProgress._processDataService.isNull", _processDataService == null);
                _tallevioCrashlyticsService.SetCustomKey("SaveProgress.ProvideDataServiceInstance.isNull", ProvideDataServiceInstance == null);
                
                // The return value is not checked; when parsing fails, result stays
                // DateTime.MinValue.
                DateTime.TryParseExact(Date, "dd.MM.yyyy HH:mm", null, DateTimeStyles.None, out var result);
                // The time is marked as local so it is not treated as UTC further on.
                result = DateTime.SpecifyKind(result, DateTimeKind.Local);
                CurrentProgress.Date = result;

                CurrentProgress.Text1 = NewProgressText;

                CurrentProgress.EntryHasBeenRead = true;

                // Every attachment takes the note's time so they are stored with the same date.
                foreach (var image in CurrentProgress.Images)
                {
                    image.Date = CurrentProgress.Date;
                }

                // Inside insert to DB
                await AddProgressToDb();
            }
            catch (Exception ex)
            {
                _tallevioCrashlyticsService.LogException("SaveProgress error", ex);
                _popupCreator.ShowToast(new ToastOptions(TextSource.GetText("toast_unknownerror")));
            }
        }

        private async Task AddProgressToDb()
        {
            bool isSuccess;
            try
            {
                // Validation runs before the insert, so an exception here stops the note from
                // being added.
                await _attachmentsService.ValidateAttachments(CurrentProgress);

                var result = await _processDataService.AddNewProgress(CurrentProgress);
                isSuccess = result == SyncResult.Success;

                // The system cache is cleared only after a successful sync; on other results the
                // cached files remain.
                if (isSuccess)
                {
                    _attachmentsService.ClearSystemCache();
                }

                // Attachments are saved whatever the sync result, so the local copy exists even
                // when the upload did not succeed.
                await _attachmentsService.SaveAttachments(CurrentProgress, ProvideDataServiceInstance.CurrentStaff.Id);

                HandleSyncResult(result, async () =>
                {
                    // isSuccess is captured here, so the caller learns whether the sync succeeded
                    // even though the view closes either way.
                    await CloseViewWithResult(new AddProgressResult { AddedSuccessfully = isSuccess });
                });
            }
            catch (UnauthorizedException)
            {
                HandleUnauthorizedException();
            }
        }

        public void BackPressedDialog()
        {
            var backOptions =
                new PopupOptions(TextSource.GetText("back_popup_title"),
                    TextSource.GetText("back_popup_message"), TextSource.GetText("dialog_yes"),
                    TextSource.GetText("dialog_no"),
                    async () =>
                    {
                        // Confirming leaves without saving and reports AddedSuccessfully = false.
                        await CloseViewWithResult(new AddProgressResult { AddedSuccessfully = false });
                    },
                    () => { });
            _popupCreator.ShowSimplePopup(backOptions);
        }

        #endregion

        #region Misc
        public void OpenMessenger()
        {
            InvokeOnMainThread(() => NavigationService.Navigate<MessengerViewModel>(), true);
        }
        #endregion

        public void ShowAddFileMenu(Func<PopupListItem, object> getCustomView)
        {
            var items = new List<PopupListItem>()
            {
                new PopupListItem() { Type = SelectFileItemType.AddPicture, Text = TextSource.GetText("selectfile_popup_addpicture") },
                new PopupListItem() { Type = SelectFileItemType.AddPhoto, Text = TextSource.GetText("selectfile_popup_addphoto") },
                new PopupListItem() { Type = SelectFileItemType.AddFile, Text = TextSource.GetText("selectfile_popup_addfile") }
            };
            _dialogService.ShowListPopup(items, OnMenuItemSelected, getCustomView);
        }

        private async void OnMenuItemSelected(PopupListItem item)
        {
            try
            {
                var attachment = await _attachmentsService.PickAttachmentAsync(item.Type);
                // An attachment whose Name matches one already attached is ignored, as is a
                // cancelled pick (null).
                if (attachment != null && !CurrentProgress.Images.Any(i => i.Name == attachment.Name))
                {
                    attachment.PatientId = this.CurrentClient.Id;
                    // The counter is raised together with the add so ImageCount matches
                    // Images.Count.
                    CurrentProgress.ImageCount++;
                    CurrentProgress.Images.Add(attachment);
                    await RaisePropertyChanged(() => CurrentProgress);
                }
            }
            catch (FileSizeException)
            {
                // Only FileSizeException is handled here, with a toast; other exceptions leave
                // this async void method unhandled.
                _popupCreator.ShowToast(new ToastOptions(TextSource.GetText("toast_attachment_size_is_too_big"), ToastOptions.ShowDuration.Medium));
            }
        }

        public async Task CloseViewWithResult(AddProgressResult result)
        {
            await Close(result);
        }
    }
}
