// Stand-in for MAUI's platform image (Microsoft.Maui.Graphics.Platform.PlatformImage), whose plain
// net10.0 build only hands back the bytes it was given (saving in another format throws): the
// members BaseProgressViewModel calls to turn the signature pad's PNG into JPEG (FromStream, then
// AsBytesAsync, i.e. SaveAsync), decoding and encoding with SkiaSharp as the Android one does with
// its Bitmap. Compiled into PeltaVex.Core (its csproj), where it takes the place of MAUI's type.
using SkiaSharp;

namespace Microsoft.Maui.Graphics.Platform;

internal sealed class PlatformImage : IImage
{
    private readonly SKBitmap _bitmap;

    private PlatformImage(SKBitmap bitmap) => _bitmap = bitmap;

    public float Width => _bitmap.Width;

    public float Height => _bitmap.Height;

    public static IImage FromStream(Stream stream, ImageFormat format = ImageFormat.Png) =>
        new PlatformImage(SKBitmap.Decode(stream) ?? throw new ArgumentException("no image SkiaSharp can decode", nameof(stream)));

    public void Save(Stream stream, ImageFormat format = ImageFormat.Png, float quality = 1) =>
        _bitmap.Encode(stream, format == ImageFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, (int)(quality * 100));

    public Task SaveAsync(Stream stream, ImageFormat format = ImageFormat.Png, float quality = 1)
    {
        Save(stream, format, quality);
        return Task.CompletedTask;
    }

    // Not called by the app.
    public IImage Downsize(float maxWidthOrHeight, bool disposeOriginal = false) => throw new NotSupportedException();

    public IImage Downsize(float maxWidth, float maxHeight, bool disposeOriginal = false) => throw new NotSupportedException();

    public IImage Resize(float width, float height, ResizeMode resizeMode = ResizeMode.Fit, bool disposeOriginal = false) => throw new NotSupportedException();

    public IImage ToPlatformImage() => this;

    public void Draw(ICanvas canvas, RectF dirtyRect) => throw new NotSupportedException();

    public void Dispose() => _bitmap.Dispose();
}
