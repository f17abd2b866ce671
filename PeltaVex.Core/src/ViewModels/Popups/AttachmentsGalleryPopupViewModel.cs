using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Core.ViewModels.Base;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Core.ViewModels.Popups;

/// <summary>
/// The attachments of an entry (AttachmentsGalleryPopup): one tile per image file, opened full
/// size on tap and, outside preview mode, removable. In preview mode the report's server pictures
/// not on the device are listed too; a tap downloads one and shows it. Done hands the options back
/// with the remaining files.
/// </summary>
public partial class AttachmentsGalleryPopupViewModel : BaseNavigationViewModel
{
    /// <summary>
    /// The tiles (sic: the page binds this name).
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<TallevioAttachment> _attatachments = [];

    [ObservableProperty]
    private TallevioAttachment _selectedAttachment;

    [ObservableProperty]
    private bool _allowDelete;

    /// <summary>
    /// Pictures of the report (options.ProgressId) that are on the server only.
    /// </summary>
    [ObservableProperty]
    private ObservableCollection<ProgressPicture> _progressPicturesToDownload = [];

    [ObservableProperty]
    private ProgressPicture _selectedProgressPicture;

    private readonly Dictionary<TallevioAttachment, string> _paths = new();
    private AttachmentsGalleryPopupOptions _options;
    private Action<AttachmentsGalleryPopupOptions> _onClosed;
    private readonly IProgressImagesService _progressImagesService;

    public AttachmentsGalleryPopupViewModel(ITallevioDialogService dialogService, ITallevioNavigationService navigationService,
        IProgressImagesService progressImagesService)
        : base(dialogService, navigationService)
    {
        TrackBusyState = false;
        _progressImagesService = progressImagesService;
    }

    public async Task Init(AttachmentsGalleryPopupOptions options, Action<AttachmentsGalleryPopupOptions> onClosed)
    {
        _options = options;
        _onClosed = onClosed;
        AllowDelete = options.Mode != ProgressPhotosViewMode.Preview;

        _paths.Clear();
        var attachments = new ObservableCollection<TallevioAttachment>();
        foreach (var path in options.AttachmentUrls ?? [])
        {
            var attachment = new TallevioAttachment
            {
                Title = Path.GetFileName(path),
                Image = File.Exists(path) ? ImageSource.FromFile(path) : null,
            };
            _paths[attachment] = path;
            attachments.Add(attachment);
        }

        Attatachments = attachments;
        if (options.Mode == ProgressPhotosViewMode.Preview)
        {
            var names = (options.AttachmentUrls ?? []).Select(Path.GetFileName).ToList();
            ProgressPicturesToDownload = new(await _progressImagesService.GetProgressPicturesListForProgress(options.ProgressId, names));
        }
    }

    [RelayCommand]
    private async Task OpenAttachment()
    {
        var attachment = SelectedAttachment;
        SelectedAttachment = null;
        if (attachment == null || !_paths.TryGetValue(attachment, out var path) || !File.Exists(path))
        {
            return;
        }

        await DialogService.DisplaySimpleImageViewerPopup(await File.ReadAllBytesAsync(path));
    }

    [RelayCommand]
    private void RemoveAttachment(TallevioAttachment attachment)
    {
        if (!AllowDelete || attachment == null || !_paths.Remove(attachment, out var path))
        {
            return;
        }

        Attatachments.Remove(attachment);
        _options.AttachmentUrls.Remove(path);
    }

    /// <summary>
    /// Downloads and stores the tapped server picture, moves it to the tiles and shows it; a failed
    /// download stays offered.
    /// </summary>
    [RelayCommand]
    private async Task DownloadPicture(ProgressPicture picture)
    {
        SelectedProgressPicture = null;
        if (picture == null)
            return;

        var image = await _progressImagesService.DownloadAndSaveProgressPicture(picture);
        if (image == null)
        {
            await DialogService.ShowUnknownErrorToast();
            return;
        }

        _options.AttachmentUrls.Add(image.Path);
        await Init(_options, _onClosed);
        await DialogService.DisplaySimpleImageViewerPopup(image.ImageBytes);
    }

    [RelayCommand]
    private async Task Done()
    {
        await DialogService.HideCurrentPopup();
        _onClosed?.Invoke(_options);
    }
}
