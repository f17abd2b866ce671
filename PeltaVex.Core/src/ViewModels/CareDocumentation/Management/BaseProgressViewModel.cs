/*
 * A view model for the form that adds or edits a care progress report, run as InitializeAsync,
 * UpdateData, PreselectCategory, then SetProgress when the page's parameter is an AddProgressInfo.
 * UpdateData loads the text bricks and the catchphrase categories, builds a fresh Progress for the
 * current staff member and sets the date limits. AddDocument, ShowAttachments and OpenSignaturePad
 * all edit CurrentProgress.Images, and the signature is the image named
 * PROGRESS_SIGNATURE_FILE_NAME. Done checks the input and hands over to SaveProgress and
 * AddProgressToDb, which store the report locally, upload it and call OnAddProgressSuccess. While
 * the view is shown, a property-change handler pulls any future date or time back to now.
 */
#nullable enable
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Localization;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Models.Parameters;
using System.Collections.ObjectModel;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Core.Interfaces;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Exceptions;
using PeltaVex.Infrastructure.Models.Popup;
using PeltaVex.Core.Extensions;
using PeltaVex.Infrastructure.Helpers;

namespace PeltaVex.Core.ViewModels.CareDocumentation.Management;

public partial class BaseProgressViewModel : BaseDocumentationViewModel
{
    /// <summary>
    /// The signature pad finds and replaces the signature by this name, the gallery leaves it out,
    /// and IsSigned is true only while an image with this name is present.
    /// </summary>
    protected const string PROGRESS_SIGNATURE_FILE_NAME = "progress_signature.jpg";

    /// <summary>
    /// UpdateData sets this to true, and the future-time reset in the property handler runs only
    /// while it is true.
    /// </summary>
    [ObservableProperty] private bool _canEdit;
    /// <summary>
    /// Recomputed after each applied signature pad; Done refuses to save while IsSignatureRequired
    /// is true and this is false.
    /// </summary>
    [ObservableProperty] private bool _isSigned;
    [ObservableProperty] private DateTime _maxSelectedDate;
    /// <summary>
    /// Set to today only when date changes are blocked; with MaxSelectedDate also set to today,
    /// that leaves today as the only date.
    /// </summary>
    [ObservableProperty] private DateTime _minSelectedDate;
    /// <summary>
    /// Joined with SelectedTime to the minute when checking for future times and when saving, so
    /// seconds are dropped.
    /// </summary>
    [ObservableProperty] private DateTime _selectedDate;
    [ObservableProperty] private TimeSpan _selectedTime;
    [ObservableProperty] private ObservableCollection<ProgressBricks> _progressBricksList = null!;
    [ObservableProperty] private ObservableCollection<Catchphrase> _catchphraseList = null!;
    /// <summary>
    /// SetProgress replaces this on each UpdateData; the commands change it in place and then raise
    /// OnPropertyChanged(nameof(CurrentProgress)) themselves.
    /// </summary>
    [ObservableProperty] private Progress _currentProgress = null!;
    [ObservableProperty] private bool _canEditDate;
    /// <summary>
    /// On save, its ServerId (or its Id when that is null) is written into CurrentProgress.Ext1.
    /// </summary>
    [ObservableProperty] private Catchphrase? _selectedCatchphrase;
    [ObservableProperty] private bool _isSignatureRequired;

    /// <summary>
    /// Handed to each new Progress as its Images in SetProgress; it is never cleared here.
    /// </summary>
    protected readonly List<ImageDocument> Images;

    /// <summary>
    /// The action sheet shows these titles, and the answer is matched back to an entry by title.
    /// </summary>
    private readonly List<AttachmentsMenuItem> _attachmentsMenu;

    private readonly IExportDataService _exportDataService;
    protected readonly IProgressDataProviderService _progressDataProviderService;
    private readonly IStaffDataProviderService _staffDataProviderService;
    private readonly IServiceDataProviderService _serviceDataProviderService; 
    private readonly IAttachmentsService _currentAttachmentsService;
    /// <summary>
    /// UpdateData lowercases each Designation before looking it up, so an entry here matches only
    /// if it is written in lowercase.
    /// </summary>
    protected virtual List<string> CatchphraseListToExclude { get; set; } = null!;
    
    /// <summary>
    /// Keeps the most recently decoded signature image from ConvertImageSourceToBytesAsync.
    /// </summary>
    private Microsoft.Maui.Graphics.IImage? image;

    /// <summary>
    /// The longest report text the editors take.
    /// </summary>
    public int TextMaxLenght => 1024;

    /// <summary>
    /// Only stores the services and builds the three-entry attachment menu (camera, photo, file
    /// browser); no data is loaded until InitializeAsync.
    /// </summary>
    public BaseProgressViewModel(
        IDataManagerService dataManagerService,
        IClientDataProviderService clientDataProviderService,
        ITallevioDialogService dialogService,
        ITallevioNavigationService navigationService,
        IExportDataService exportDataService,
        IProgressDataProviderService progressDataProviderService,
        IStaffDataProviderService staffDataProviderService,
        IServiceDataProviderService serviceDataProviderService,
        IAttachmentsService attachmentsService)
        : base(dataManagerService, clientDataProviderService, dialogService, navigationService)
    {
        _exportDataService = exportDataService;
        _progressDataProviderService = progressDataProviderService;
        _staffDataProviderService = staffDataProviderService;
        _serviceDataProviderService = serviceDataProviderService;
        _currentAttachmentsService = attachmentsService;
        Images = new List<ImageDocument>();
        CatchphraseListToExclude = new List<string>();
        _attachmentsMenu = new List<AttachmentsMenuItem>
        {
            new(AppResources.selectfile_popup_addphoto, SelectFileItemType.Camera),
            new(AppResources.selectfile_popup_addpicture, SelectFileItemType.Photo),
            new(AppResources.selectfile_popup_addfile, SelectFileItemType.FileBrowser)
        };
    }

    /// <summary>
    /// Any other kind of parameter leaves the form without bricks, categories or a CurrentProgress.
    /// </summary>
    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        if (CurrentParameter is AddProgressInfo addProgressInfo)
        {
            await UpdateData(addProgressInfo).AnyContext();
        }
    }

    public override async Task ViewAppearing()
    {
        await base.ViewAppearing();
        // The handler is attached here and detached in ViewDisappearing, so the future-time check
        // runs only while the view is shown.
        PropertyChanged += BaseProgressViewModel_PropertyChanged;
    }

    public override async Task ViewDisappearing()
    {
        await base.ViewDisappearing();
        PropertyChanged -= BaseProgressViewModel_PropertyChanged;
    }
    
    /// <summary>
    /// For example, picking 23:30 today at 14:00 resets both values to now and shows a toast; past
    /// times are left as they are.
    /// </summary>
    private void BaseProgressViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SelectedDate) || e.PropertyName == nameof(SelectedTime))
        {
            var selectedDateTime = GetSelectedDateTime();
            // A future date or time is reset to now on the forms that add or edit a report.
            if (selectedDateTime > DateTime.Now && CanEdit)
            {
                // dont execute on property changed because of recursive loop
                PropertyChanged -= BaseProgressViewModel_PropertyChanged;
                // Each of these two assignments would call the handler again if it were still
                // attached.
                SelectedDate = DateTime.Now;
                SelectedTime = DateTime.Now.TimeOfDay;
                PropertyChanged += BaseProgressViewModel_PropertyChanged;
                DialogService.ShowToast(AppResources.toast_featureTime);

            }
        }
    }

    /// <summary>
    /// Builds a local time from the date part and the hours and minutes only; a SelectedTime of
    /// 9:05:40 gives 09:05:00.
    /// </summary>
    private DateTime GetSelectedDateTime()
    {
        return new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, SelectedTime.Hours,
            SelectedTime.Minutes, 0, DateTimeKind.Local);
    }

    /// <summary>
    /// The order matters: PreselectCategory needs CatchphraseList, SetProgress may override its
    /// selection, and InitialText needs the new CurrentProgress. Any failure is logged and shown as
    /// a toast, and IsBusy is cleared in finally.
    /// </summary>
    protected virtual async Task UpdateData(AddProgressInfo addProgressInfo)
    {
        IsBusy = true;
        
        try
        {
            IsSignatureRequired = addProgressInfo.IsSignatureRequired;
            CanEdit = true;
            SelectedDate = DateTime.Now;
            SelectedTime = DateTime.Now.TimeOfDay;

            var progressBricks = await _progressDataProviderService.GetProgressBricksList();
            ProgressBricksList = new ObservableCollection<ProgressBricks>(progressBricks);

            var catchphraseList = await _progressDataProviderService.GetCatchpraseList();
        
            // Ext1 is compared with the enum member's name as text.
            var archivedStatus = CatchphraseStatus.Archived.ToString();
        
            // Filter out catchphrases whose Ext1 is equal to "3"
            var filteredList = catchphraseList.Where(c => c.Ext1 != archivedStatus);
        
            if(CatchphraseListToExclude.Count > 0)
            {
                filteredList = filteredList.Where(catchphrase =>
                    !CatchphraseListToExclude.Contains(catchphrase.Designation.ToLower()));
            }

            CatchphraseList = new ObservableCollection<Catchphrase>(filteredList);

            // Must run after CatchphraseList is assigned.
            PreselectCategory(addProgressInfo);

            // Runs after the preselection so that wound documentation mode can replace the chosen
            // category.
            await SetProgress(addProgressInfo.Mode, addProgressInfo.WounddocuNumber);
        
            var materialUnit = await _serviceDataProviderService.GetMaterialUnit();
            // The helper's answer is inverted: when it blocks changes, the date picker is held to
            // today below.
            CanEditDate = !MaterialUnitHelper.BlockUserChangeDate(materialUnit);

            if (!CanEditDate)
            {
                MinSelectedDate = DateTime.Now.Date;
            }

            MaxSelectedDate = DateTime.Now.Date;

            // The initial text replaces Text1 only when it is not empty.
            if (!string.IsNullOrEmpty(addProgressInfo.InitialText))
            {
                CurrentProgress.Text1 = addProgressInfo.InitialText;
            }
        }
        catch (Exception ex)
        {
            CrashlyticsService?.LogException("BaseProgressViewModel.UpdateData error", ex);
            await DialogService?.ShowUnknownErrorToast();
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Takes the first catchphrase whose Designation contains any keyword, using a case-sensitive
    /// Contains. With keywords ["Wound"] and designations ["Care", "Wound care"], it picks "Wound
    /// care". If nothing matches, the selection is null rather than the first entry.
    /// </summary>
    private void PreselectCategory(AddProgressInfo addProgressInfo)
    {
        if (addProgressInfo.CategoryFilterKeywords is not null && addProgressInfo.CategoryFilterKeywords.Count != 0)
        {
            var filterKeywords = addProgressInfo.CategoryFilterKeywords;
            var matchedCatchphrase = CatchphraseList.FirstOrDefault(c =>
                filterKeywords.Any(keyword => c.Designation.Contains(keyword)));
            SelectedCatchphrase = matchedCatchphrase;
        }
        else
        {
            SelectedCatchphrase = CatchphraseList.FirstOrDefault();
        }
    }

    /// <summary>
    /// Builds a new, unsaved report for the current patient with an empty Point. In wound
    /// documentation mode it also fills Point, Ext1 and Catchphrase from the wound category and
    /// selects that category.
    /// </summary>
    private async Task SetProgress(AddProgressMode mode, int parrentWounddocuNumber = 0)
    {
        var imageCount = Images == null ? 0 : Images.Count;
        CurrentProgress = new Progress
        {
            PatientId = CurrentPatientId,
            Point = string.Empty,
            Images = Images,
            ImageCount = imageCount,
            IsNew = true
        };

        // If no staff member is returned, Initials and StaffId keep their defaults.
        var currentStaff = await _staffDataProviderService.GetCurrentStaff();
        if (currentStaff != null)
        {
            CurrentProgress.Initials = currentStaff.Nickname;
            CurrentProgress.StaffId = currentStaff.Id;
        }

        if (mode == AddProgressMode.Wounddocu)
        {
            var wounddocuCatchPhrase = AppResources.wounddocu_catch_phrase;
            var wounddocuCatchPhraseId = await _progressDataProviderService.GetCatchpraseId(wounddocuCatchPhrase);
            // The parent wound documentation number is stored as text, so 7 becomes "7".
            CurrentProgress.Point = parrentWounddocuNumber.ToString();
            CurrentProgress.Ext1 = wounddocuCatchPhraseId;
            CurrentProgress.Catchphrase = wounddocuCatchPhrase;
            // The picker shows the wound documentation category, which the save then keeps.
            SelectedCatchphrase = CatchphraseList.FirstOrDefault(c => c.Id == wounddocuCatchPhraseId);
        }
    }

    [RelayCommand]
    private async Task AddDocument()
    {
        // Cancelling, or any answer not in the menu, makes result null, and nothing happens.
        var actions = _attachmentsMenu.Select(m => m.Tittle).ToArray();

        var resultString = await DialogService.DisplayActionSheet(null, AppResources.dialog_cancel, null, actions);

        var result = _attachmentsMenu.FirstOrDefault(m => m.Tittle == resultString);

        if (result != null)
        {
            try
            {
                var attachment = await _currentAttachmentsService.PickAttachmentAsync(result.Type);

                // An attachment whose Name is already in the list is silently skipped; ImageCount
                // is increased with each Add so it stays equal to the number of attachments added
                // here.
                if (attachment != null && !CurrentProgress.Images.Any(i => i.Name == attachment.Name))
                {
                    attachment.PatientId = CurrentPatientId;
                    CurrentProgress.ImageCount++;
                    CurrentProgress.Images.Add(attachment);
                    OnPropertyChanged(nameof(CurrentProgress));
                }
            }
            catch (FileSizeException)
            {
                await DialogService.ShowToast(AppResources.toast_attachment_size_is_too_big);
            }
        }
    }

    /// <summary>
    /// Checks in order: busy, missing signature, and a Text1 of at least 10 characters ("Slept
    /// well" passes, "Ate well" does not). Only then does it save.
    /// </summary>
    [RelayCommand]
    private async Task Done()
    {
        try
        {
            if (IsBusy)
                return;

            if (IsSignatureRequired && !IsSigned)
            {
                await DialogService.ShowToast(AppResources.signature_required_message);
                return;
            }

            var progressText = CurrentProgress.Text1;
            if (string.IsNullOrEmpty(progressText) || progressText.Length < 10)
            {
                await DialogService.DisplaySimpleAlert(AppResources.clientdata_progress, AppResources.dialog_minimumlength, AppResources.dialog_ok);
                return;
            }

            await SaveProgress();
        }
        catch (Exception ex)
        {
            // Records which of the two objects was null, to help read crash logs from this catch.
            CrashlyticsService?.SetCustomKey("BaseProgressViewModel.Done.DialogService is null", DialogService == null);
            CrashlyticsService?.SetCustomKey("BaseProgressViewModel.Done.CurrentProgress is null", CurrentProgress == null);

            CrashlyticsService?.LogException("BaseProgressViewModel.Done error", ex);
            if (DialogService != null)
            {
                await DialogService.ShowUnknownErrorToast();
            }
        }
    }

    /// <summary>
    /// Passes the non-signature image paths to the gallery and removes the images whose paths did
    /// not come back.
    /// </summary>
    [RelayCommand]
    private async Task ShowAttachments(Progress progress)
    {
        var imageUrls = GetImageUrlsForAttachmentsGallery();

        var parameters= new AttachmentsGalleryPopupOptions 
        { 
            Mode = ProgressPhotosViewMode.ViewEdit, 
            AttachmentUrls = imageUrls.ToList(), 
            PatientId = CurrentPatientId 
        };

        var result = await DialogService.DisplayAttachmentsGalleryPopup(parameters);

        // A result with as many URLs or more changes nothing. With three paths sent and two
        // returned, the missing path's image is removed and ImageCount drops by one.
        if (result.AttachmentUrls.Count < imageUrls.Count)
        {
            var removedUrls = imageUrls.Except(result.AttachmentUrls);
            CurrentProgress.Images.RemoveAll(i => removedUrls.Contains(i.Path));
            CurrentProgress.ImageCount -= removedUrls.Count();
            OnPropertyChanged(nameof(CurrentProgress));
        }
    }

    private List<string> GetImageUrlsForAttachmentsGallery()
    {
        // Keeps the signature out of the gallery, so it can only be changed through the signature
        // pad.
        return CurrentProgress.Images.Where(i => i.Name != PROGRESS_SIGNATURE_FILE_NAME).Select(i => i.Path).ToList();
    }

    [RelayCommand]
    private void SelectProgressBrick(ProgressBricks progressBricks)
    {
        if (progressBricks != null && CurrentProgress != null)
        {
            // Appends the brick after a comma separator: "Slept well" plus "ate" gives "Slept
            // well, ate", and an empty Text1 gives just "ate".
            CurrentProgress.Text1 += (string.IsNullOrEmpty(CurrentProgress.Text1) ? progressBricks.TextBrick : $", {progressBricks.TextBrick}");
            OnPropertyChanged(nameof(CurrentProgress));
        }
    }

    [RelayCommand]
    private async Task OpenSignaturePad()
    {
        // There is at most one signature image, and it is found by its fixed name.
        var currentSignature = CurrentProgress.Images.FirstOrDefault(i => i.Name == PROGRESS_SIGNATURE_FILE_NAME);

        ImageSource? existingSignatureImage = null;

        if (currentSignature != null && currentSignature.ImageBytes != null)
        {
            var memory = new MemoryStream(currentSignature.ImageBytes);
            // The delegate returns the same MemoryStream on every call.
            existingSignatureImage = ImageSource.FromStream(() => memory);
        }

        var parameters = new SignaturePadPopupOptions 
        { 
            CurrentSignature = existingSignatureImage 
        };

        var result = await DialogService.DisplaySignaturePadPopup(parameters);

        // When the popup is not applied, the images and IsSigned stay unchanged.
        if (result.ShouldApply)
        {
            var signatureImage = result.SignatureImage;

            if (signatureImage != null)
            {
                // This can be null if conversion fails, and that null is still stored as the
                // signature's bytes.
                var imageData = await ConvertImageSourceToBytesAsync(signatureImage);

                if (currentSignature is not null)
                {
                    currentSignature.ImageBytes = imageData;
                    currentSignature.Date = DateTime.Now;
                }
                else
                {
                    var attachment = new ImageDocument
                    {
                        ImageBytes = imageData,
                        Date = DateTime.Now,
                        IsNew = true,
                        Name = PROGRESS_SIGNATURE_FILE_NAME,
                        PatientId = CurrentPatientId
                    };

                    // A new signature gets a temporary file so that it has a Path like the other
                    // attachments.
                    var filePath = await _currentAttachmentsService.CreateTemporaryFile(attachment);
                    attachment.Path = filePath;

                    CurrentProgress.Images.Add(attachment);
                }
            }
            else if (currentSignature != null)
            {
                CurrentProgress.Images.Remove(currentSignature);
            }

            OnPropertyChanged(nameof(CurrentProgress));
            IsSigned = CurrentProgress.Images.Any(i => i.Name == PROGRESS_SIGNATURE_FILE_NAME);
        }
    }

    /// <summary>
    /// Works only with a StreamImageSource; any other source, or a decode failure, is caught,
    /// written to the console, and gives null. The image is re-encoded as JPEG.
    /// </summary>
    private async Task<byte[]?> ConvertImageSourceToBytesAsync(ImageSource imageSource)
    {
        try
        {
            var stream = await ((StreamImageSource)imageSource).Stream(CancellationToken.None);
            using var memoryStream = stream;

            image = Microsoft.Maui.Graphics.Platform.PlatformImage.FromStream(memoryStream);
            return await image.AsBytesAsync(Microsoft.Maui.Graphics.ImageFormat.Jpeg);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            return null;
        }
    }

    private async Task SaveProgress()
    {
        try
        {
            // Same minute-precision local time as GetSelectedDateTime.
            var dateTime = new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, SelectedTime.Hours, SelectedTime.Minutes, 0);
            dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Local);

            CurrentProgress.Date = dateTime;
            CurrentProgress.EntryHasBeenRead = true;
            if (SelectedCatchphrase is not null)
            {
                // ServerId 42 with Id 5 stores 42; a null ServerId stores 5.
                CurrentProgress.Ext1 = SelectedCatchphrase.ServerId is not null ? SelectedCatchphrase.ServerId.Value : SelectedCatchphrase.Id;
            }
            foreach (var progressImage in CurrentProgress.Images)
            {
                 // Every attachment, the signature included, takes the report's date.
                 progressImage.Date = CurrentProgress.Date;
            }

            await AddProgressToDb();
        }
        catch (Exception e)
        {
            CrashlyticsService?.LogException("BaseProgressViewModel.SaveProgress error", e);
            await DialogService.ShowToast(AppResources.toast_unknownerror);
        }
    }

    /// <summary>
    /// Shows the saving popup, validates the new attachments, stores the report and its
    /// attachments, uploads, then hides the popup and reports the sync result.
    /// UnauthorizedException is handled here; other errors go back to SaveProgress.
    /// </summary>
    private async Task AddProgressToDb()
    {   
        try
        {
            await ShowDataSavingPopup();

            // Only the attachments added on this page are checked and stored; those of a report
            // opened from the list are stored already.
            var newAttachments = new Progress { StaffId = CurrentProgress.StaffId, Images = CurrentProgress.Images.Where(i => i.Id == 0).ToList() };
            await _currentAttachmentsService.ValidateAttachments(newAttachments);

            // An Id of 0 means the report has not been stored yet.
            if (CurrentProgress.Id == 0)
            {
                // For a new report, the report is added first and its attachments are saved after
                // it.
                await DataManager.AddNewProgress(CurrentProgress, false);

                await _currentAttachmentsService.SaveAttachments(newAttachments);
            }
            else
            {
                // An edited report keeps its id: its new attachments get their picture records
                // first and are inserted with the report's update.
                newAttachments.Images.ForEach(i => i.ProgressId = CurrentProgress.Id);
                await _currentAttachmentsService.SaveAttachments(newAttachments);
                CurrentProgress.IsChanged = true;
                await DataManager.UpdateProgressAsync(CurrentProgress);
            }

            // The upload result decides both the cache clearing and whether the success hook runs.
            var result = await _exportDataService.UploadAddedData();

            if (result == SyncResult.Success)
            {
                _currentAttachmentsService.ClearSystemCache();
            }

            await DialogService.HideCurrentPopup(true);
            await HandleSyncResult(result, null);

            if (result == SyncResult.Success)
            {
                await OnAddProgressSuccess();
            }
        }
        catch (UnauthorizedException)
        {
            await HandleUnauthorizedException();
        }
        finally
        {
            // Hides the popup even when validation or storing throws, so on success
            // HideCurrentPopup is called twice.
            await DialogService.HideCurrentPopup(true);
        }
    }

    /// <summary>
    /// Runs only after a successful upload; it does nothing unless a subclass overrides it.
    /// </summary>
    public virtual async Task OnAddProgressSuccess() { }
}
