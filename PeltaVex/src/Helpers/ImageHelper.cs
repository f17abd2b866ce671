// The image helpers that AttachmentsService calls through its `using PeltaVex.Core.Helpers` (they
// work on Android bitmaps, so they live with the app): the EXIF orientation of a picked photo, the
// bitmap turned upright, and its JPEG bytes with the longer side at most a given size.
using Android.Graphics;
using Android.Media;

namespace PeltaVex.Core.Helpers;

public static class ImageHelper
{
    public static int GetImageOrientation(string path) =>
        new ExifInterface(path).GetAttributeInt(ExifInterface.TagOrientation, ExifInterface.OrientationNormal);

    public static Bitmap GetNormalisedBitmap(Bitmap bitmap, int orientation)
    {
        if (bitmap is null)
            return null;

        var matrix = new Matrix();
        switch (orientation)
        {
            case ExifInterface.OrientationFlipHorizontal:
                matrix.SetScale(-1, 1);
                break;
            case ExifInterface.OrientationRotate180:
                matrix.SetRotate(180);
                break;
            case ExifInterface.OrientationFlipVertical:
                matrix.SetRotate(180);
                matrix.PostScale(-1, 1);
                break;
            case ExifInterface.OrientationTranspose:
                matrix.SetRotate(90);
                matrix.PostScale(-1, 1);
                break;
            case ExifInterface.OrientationRotate90:
                matrix.SetRotate(90);
                break;
            case ExifInterface.OrientationTransverse:
                matrix.SetRotate(-90);
                matrix.PostScale(-1, 1);
                break;
            case ExifInterface.OrientationRotate270:
                matrix.SetRotate(-90);
                break;
            default:
                return bitmap;
        }
        return Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
    }

    public static async Task<byte[]> GetResizedImageBytes(Bitmap bitmap, int maxSide)
    {
        var longerSide = Math.Max(bitmap.Width, bitmap.Height);
        if (longerSide > maxSide)
        {
            var scale = (float)maxSide / longerSide;
            bitmap = Bitmap.CreateScaledBitmap(bitmap, (int)(bitmap.Width * scale), (int)(bitmap.Height * scale), true);
        }
        using var stream = new MemoryStream();
        await bitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, 90, stream);
        return stream.ToArray();
    }
}
