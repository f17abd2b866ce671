// Stand-in for the Android platform bindings (Mono.Android): only the members that
// PeltaVex.Services.AttachmentsService and PeltaVex.Core.Helpers.ImageHelper call, plus the types its
// usings name. A Bitmap holds an SKBitmap; decoding, transforming, scaling and JPEG/PNG encoding are
// done by SkiaSharp, and ExifInterface reads the EXIF orientation through SkiaSharp's codec.
using SkiaSharp;

namespace Android.App
{
    /// <summary>Named by AttachmentsService's `using Application = Android.App.Application`.</summary>
    public class Application
    {
    }
}

namespace Android.Content
{
    internal static class ContentNamespace
    {
    }
}

namespace Android.Provider
{
    internal static class ProviderNamespace
    {
    }
}

namespace Android.Graphics
{
    public class Bitmap
    {
        internal Bitmap(SKBitmap skBitmap) => SkBitmap = skBitmap;

        internal SKBitmap SkBitmap { get; }

        public int Width => SkBitmap.Width;

        public int Height => SkBitmap.Height;

        public enum CompressFormat
        {
            Jpeg,
            Png
        }

        /// <summary>The part (x, y, width, height) of source, transformed by m.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var bounds = m.SkMatrix.MapRect(SKRect.Create(width, height));
            var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height));
            using var canvas = new SKCanvas(result);
            canvas.Translate(-bounds.Left, -bounds.Top);
            canvas.Concat(m.SkMatrix);
            using var paint = new SKPaint { IsAntialias = filter };
            canvas.DrawBitmap(source.SkBitmap, SKRect.Create(x, y, width, height), SKRect.Create(width, height), paint);
            return new Bitmap(result);
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
            new(src.SkBitmap.Resize(new SKImageInfo(dstWidth, dstHeight),
                filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear) : SKSamplingOptions.Default));

        public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream) =>
            Task.FromResult(SkBitmap.Encode(stream, format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, quality));
    }

    public static class BitmapFactory
    {
        /// <summary>null when the bytes are no image SkiaSharp can decode.</summary>
        public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length)
        {
            var skBitmap = SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length));
            return Task.FromResult(skBitmap is null ? null : new Bitmap(skBitmap));
        }
    }

    public class Matrix
    {
        internal SKMatrix SkMatrix { get; private set; } = SKMatrix.Identity;

        public void SetRotate(float degrees) => SkMatrix = SKMatrix.CreateRotationDegrees(degrees);

        public void SetScale(float sx, float sy) => SkMatrix = SKMatrix.CreateScale(sx, sy);

        public bool PostScale(float sx, float sy)
        {
            SkMatrix = SkMatrix.PostConcat(SKMatrix.CreateScale(sx, sy));
            return true;
        }
    }
}

namespace Android.Media
{
    public class ExifInterface
    {
        public const string TagOrientation = "Orientation";
        public const int OrientationNormal = 1;
        public const int OrientationFlipHorizontal = 2;
        public const int OrientationRotate180 = 3;
        public const int OrientationFlipVertical = 4;
        public const int OrientationTranspose = 5;
        public const int OrientationRotate90 = 6;
        public const int OrientationTransverse = 7;
        public const int OrientationRotate270 = 8;

        private readonly string _path;

        public ExifInterface(string path) => _path = path;

        /// <summary>Only the orientation tag is read (SkiaSharp's encoded origin has EXIF's values).</summary>
        public int GetAttributeInt(string tag, int defaultValue)
        {
            if (tag != TagOrientation)
                return defaultValue;
            using var codec = SKCodec.Create(_path);
            return codec is null ? defaultValue : (int)codec.EncodedOrigin;
        }
    }
}
