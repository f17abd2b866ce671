using SkiaSharp;

namespace PeltaVex.Infrastructure.Extensions;

/// <summary>
/// How a bitmap is fitted into a rectangle: Center keeps its size.
/// </summary>
public enum BitmapStretch
{
    Center
}

/// <summary>
/// Where a bitmap that does not fill its rectangle lies in it.
/// </summary>
public enum BitmapAlignment
{
    Start,
    Center,
    End
}

public static class BitmapExtensions
{
    /// <summary>
    /// Draws the bitmap into dest, stretched and aligned as given.
    /// </summary>
    public static void DrawBitmap(this SKCanvas canvas, SKBitmap bitmap, SKRect dest, BitmapStretch stretch,
        BitmapAlignment horizontal = BitmapAlignment.Center, BitmapAlignment vertical = BitmapAlignment.Center, SKPaint paint = null)
    {
        var x = Align(dest.Left, dest.Width, bitmap.Width, horizontal);
        var y = Align(dest.Top, dest.Height, bitmap.Height, vertical);
        canvas.DrawBitmap(bitmap, new SKRect(x, y, x + bitmap.Width, y + bitmap.Height), paint);
    }

    private static float Align(float start, float space, float size, BitmapAlignment alignment) => alignment switch
    {
        BitmapAlignment.Start => start,
        BitmapAlignment.End => start + space - size,
        _ => start + (space - size) / 2,
    };
}
