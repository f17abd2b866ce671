/*
 * Shows a body-map image from an embedded resource, scaled to fit the canvas, with numbered
 * location labels drawn over it and the chosen number highlighted. The constructor stores the
 * selected number and hooks the paint handler. Each paint decodes the bitmap and computes one
 * uniform scale factor plus a centering offset. It then maps every label's image-space coordinates
 * through that scale and offset, so labels stay on their body spots at any canvas size. The back
 * button closes the popup through the popup service.
 */
using Mopups.Pages;
using Mopups.Services;
using PeltaVex.Infrastructure.Models;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using System.Reflection;

namespace PeltaVex.Popups;

public partial class LocalisationOverviewPopup : PopupPage
{
	/// <summary>
	/// Manifest resource name looked up in the App assembly, so it must match the embedded
	/// resource's name exactly.
	/// </summary>
	private const string IMAGE_RESOURCE_ID = "wunddokumap";

    /// <summary>
    /// Coordinates are pixels in the unscaled source bitmap, because painting multiplies them by
    /// the scale factor and adds the image origin; Label is the number drawn and compared against
    /// the selection.
    /// </summary>
    private List<WoundLocalisationLabel> _woundLocalisationLabels = new()
	{
		new() { Label = 01, XPos = 67, YPos = 28 },
		new() { Label = 02, XPos = 84, YPos = 28 },
		new() { Label = 03, XPos = 76, YPos = 79 },
		new() { Label = 04, XPos = 56, YPos = 100 },
		new() { Label = 05, XPos = 94, YPos = 100 },
		new() { Label = 06, XPos = 24, YPos = 123 },
		new() { Label = 07, XPos = 16, YPos = 190 },
		new() { Label = 08, XPos = 13, YPos = 255 },
		new() { Label = 09, XPos = 126, YPos = 123 },
		new() { Label = 10, XPos = 137, YPos = 190 },
		new() { Label = 11, XPos = 138, YPos = 255 },
		new() { Label = 12, XPos = 74, YPos = 161 },
		new() { Label = 13, XPos = 73, YPos = 219 },
		new() { Label = 14, XPos = 51, YPos = 280 },
		new() { Label = 15, XPos = 54, YPos = 370 },
		new() { Label = 16, XPos = 64, YPos = 450 },
		new() { Label = 17, XPos = 96, YPos = 280 },
		new() { Label = 18, XPos = 93, YPos = 370 },
		new() { Label = 19, XPos = 87, YPos = 450 },
		new() { Label = 20, XPos = 376, YPos = 28 },
		new() { Label = 21, XPos = 396, YPos = 28 },
		new() { Label = 22, XPos = 386, YPos = 74 },
		new() { Label = 23, XPos = 369, YPos = 100 },
		new() { Label = 24, XPos = 398, YPos = 100 },
		new() { Label = 25, XPos = 336, YPos = 123 },
		new() { Label = 26, XPos = 326, YPos = 190 },
		new() { Label = 27, XPos = 322, YPos = 254 },
		new() { Label = 28, XPos = 436, YPos = 123 },
		new() { Label = 29, XPos = 446, YPos = 190 },
		new() { Label = 30, XPos = 446, YPos = 254 },
		new() { Label = 31, XPos = 367, YPos = 190 },
		new() { Label = 32, XPos = 403, YPos = 190 },
		new() { Label = 33, XPos = 363, YPos = 243 },
		new() { Label = 34, XPos = 363, YPos = 281 },
		new() { Label = 35, XPos = 367, YPos = 343 },
		new() { Label = 36, XPos = 374, YPos = 450 },
		new() { Label = 37, XPos = 401, YPos = 243 },
		new() { Label = 38, XPos = 401, YPos = 281 },
		new() { Label = 39, XPos = 398, YPos = 343 },
		new() { Label = 40, XPos = 397, YPos = 450 },
		new() { Label = 41, XPos = 178, YPos = 166 },
		new() { Label = 42, XPos = 200, YPos = 219 },
		new() { Label = 43, XPos = 203, YPos = 279 },
		new() { Label = 44, XPos = 176, YPos = 342 },
		new() { Label = 45, XPos = 193, YPos = 398 },
		new() { Label = 46, XPos = 200, YPos = 452 },
		new() { Label = 47, XPos = 276, YPos = 166 },
		new() { Label = 48, XPos = 260, YPos = 219 },
		new() { Label = 49, XPos = 257, YPos = 279 },
		new() { Label = 50, XPos = 280, YPos = 343 },
		new() { Label = 51, XPos = 266, YPos = 398 },
		new() { Label = 52, XPos = 259, YPos = 452 },
		new() { Label = 53, XPos = 542, YPos = 55 },
		new() { Label = 54, XPos = 551, YPos = 147 },
		new() { Label = 55, XPos = 551, YPos = 215 },
		new() { Label = 56, XPos = 546, YPos = 302 },
		new() { Label = 57, XPos = 538, YPos = 392 },
		new() { Label = 58, XPos = 541, YPos = 458 },
		new() { Label = 59, XPos = 383, YPos = 215 },
		new() { Label = 60, XPos = 383, YPos = 135 },
	};

	/// <summary>
	/// A value that matches no Label leaves every label unhighlighted.
	/// </summary>
	private readonly int _selectedLocalisationNumber;

	private SKBitmap _bitmap;

	public LocalisationOverviewPopup(int selectedLocalisationNumber)
	{
		InitializeComponent();
		// Bindings declared in the XAML resolve against this popup itself.
		BindingContext = this;

		_selectedLocalisationNumber = selectedLocalisationNumber;

		canvasView.PaintSurface += Canvas_PaintSurface;
	}


    private void Canvas_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
    {
        SKImageInfo imageInfo = e.Info;
        SKCanvas canvas = e.Surface.Canvas;
        // Wipes the previous frame, since every paint redraws the whole image and all labels.
        canvas.Clear();

        using var stream = GetStreamFromFile(IMAGE_RESOURCE_ID);
        // Decoded again on every paint and replaces the previous bitmap; the stream is disposed
        // when the handler returns.
        _bitmap = SKBitmap.Decode(stream);

        float scaleX = (float)imageInfo.Width / _bitmap.Width;
        float scaleY = (float)imageInfo.Height / _bitmap.Height;
        // Taking the smaller ratio keeps the aspect ratio and fits the whole image, e.g. a
        // 1200x600 canvas and 600x480 bitmap give 2 and 1.25, so 1.25.
        float scaleFactor = Math.Min(scaleX, scaleY);

        // Calculate the position to center the image
        float imageWidth = _bitmap.Width * scaleFactor;
        float imageHeight = _bitmap.Height * scaleFactor;
        float imageX = (imageInfo.Width - imageWidth) / 2;
        // Continuing the example, the image is 750x600, so imageX is 225 and imageY is 0, centring
        // it horizontally.
        float imageY = (imageInfo.Height - imageHeight) / 2;

        var destinationRectangle = new SKRect(imageX, imageY, imageX + imageWidth, imageY + imageHeight);
        canvas.DrawBitmap(_bitmap, destinationRectangle);

        foreach (var label in _woundLocalisationLabels)
        {
            var textSelected = _selectedLocalisationNumber == label.Label;

            if (textSelected)
            {
                using var fillPaint = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = SKColors.Red,
                    IsAntialias = true,
                };
                // The radius is in canvas pixels and is not scaled; its centre is raised by 22/2 =
                // 11 because the text y below is a baseline, so the circle sits over the glyphs.
                var selectedCircleRadius = 22;
                canvas.DrawCircle(
                    imageX + (label.XPos * scaleFactor),
                    imageY + (label.YPos * scaleFactor) - selectedCircleRadius / 2,
                    selectedCircleRadius,
                    fillPaint);
            }

			// Font sizes are fixed canvas pixels and do not follow the scale factor.
			using var font = new SKFont { Size = textSelected ? 24 : 22 };
			using var paint = new SKPaint
			{
				IsAntialias = true,
				Color = textSelected ? SKColors.White : SKColors.Black
			};
            
			// With centre alignment x is the text's horizontal middle and y its baseline; label 12
			// at (74,161) lands at (317.5,201.25) in the example.
			canvas.DrawText(label.Label.ToString(), imageX + (label.XPos * scaleFactor), imageY + (label.YPos * scaleFactor), SKTextAlign.Center, font, paint);
		}
    }

    private static Stream GetStreamFromFile(string filename)
    {
        // Resources are read from the assembly that defines App.
        var assembly = typeof(App).GetTypeInfo().Assembly;
        return assembly.GetManifestResourceStream(filename);
    }

	protected override bool OnBackButtonPressed()
	{
		// The removal task is discarded, so the handler returns without waiting for the close
		// animation.
		_ = MopupService.Instance.RemovePageAsync(this, true);
		// Returning true marks the back press handled, so the default back navigation does not
		// also run.
		return true;
	}
}
