/*
 * Shows an image held as raw bytes in a popup. The bytes are stored at construction and then used
 * in two ways: as a stream-backed source when the page appears, and decoded and drawn onto a Skia
 * surface on each paint. The popup closes through the button, the back button, or any exception
 * while painting, which also shows an error toast.
 */
using System;
using System.IO;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Localization;
using SkiaSharp;
using PeltaVex.Infrastructure.Extensions;
using PeltaVex.Infrastructure.Helpers;
using SkiaSharp.Views.Maui;
using static PeltaVex.Infrastructure.Extensions.BitmapExtensions;

namespace PeltaVex.Popups;
public partial class SimpleImageViewerPopup : Mopups.Pages.PopupPage
{
    private readonly byte[] _imageData;

    public SimpleImageViewerPopup(byte[] imageData)
    {
        InitializeComponent();
        _imageData = imageData;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // The factory lambda opens a new MemoryStream over the same bytes each time the source is
        // read, so it can be read more than once; null data clears the source.
        ImageContainer.Source = _imageData == null ? null : ImageSource.FromStream(() => new MemoryStream(_imageData));
    }

    private async void Button_Clicked(object sender, EventArgs e) =>
        await ServiceHelper.GetService<ITallevioDialogService>().HideCurrentPopup(true);

    private async void ImageContainer_OnPaintSurface(object sender, SKPaintSurfaceEventArgs e)
    {
        try
        {
            if (_imageData != null)
            {
                // The bytes are decoded again on every paint, and the bitmap is disposed when the
                // block ends.
                using var imageBitmap = GetBitmap(_imageData);
                SKImageInfo info = e.Info;
                SKSurface surface = e.Surface;
                SKCanvas canvas = surface.Canvas;
                canvas.Clear();

                // The target rectangle is the full surface in pixels taken from e.Info, so the
                // bitmap is centred inside the whole canvas.
                var destination = new SKRect(0, 0, info.Width, info.Height);
                canvas.DrawBitmap(imageBitmap, destination, BitmapStretch.Center, BitmapAlignment.Center, BitmapAlignment.Center);
            }
        }
        catch (Exception)
        {
            // The popup is hidden before the toast is shown, so the message does not appear over
            // the failed viewer.
            await ServiceHelper.GetService<ITallevioDialogService>().HideCurrentPopup(true);
            await ServiceHelper.GetService<ITallevioDialogService>().ShowToast(AppResources.toast_error);
        }
    }

    public static SKBitmap GetBitmap(byte[] imageData)
    {
        using var stream = new MemoryStream(imageData);
        var managedStream = new SKManagedStream(stream);

        return SKBitmap.Decode(managedStream);
    }

    /// <summary>
    /// Handler for the back button to close the popup.
    /// </summary>
    /// <returns><c>true</c> if the back button should be intercepted; <c>false</c> to perform the default back button behavior.</returns>
    protected override bool OnBackButtonPressed()
    {
        // Removal is not awaited, and returning true stops the default back navigation.
        Mopups.Services.MopupService.Instance.RemovePageAsync(this, true);
        return true;
    }
}
