// Stand-in for SkiaSharp.Views.Maui's canvas view (the package is not served here), written from
// the app's calls only: LocalisationOverviewPopup.xaml holds an SKCanvasView (x:Name canvasView)
// whose PaintSurface handler draws the body map with SkiaSharp from e.Info and e.Surface.Canvas
// (SimpleImageViewerPopup has a handler of the same shape).
//
// SKCanvasView is a MAUI GraphicsView. Each paint makes an SKSurface of the view's size, raises
// PaintSurface on it and keeps the picture as Snapshot; when MAUI draws the view, the picture is
// handed to MAUI's canvas as an image where the platform can make one. InvalidateSurface() paints
// again at once (when the view has a size) and asks MAUI to redraw.
using Microsoft.Maui.Graphics.Platform;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace SkiaSharp.Views.Maui
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        /// <summary>
        /// The surface to draw on; its Canvas is cleared to transparent.
        /// </summary>
        public SKSurface Surface { get; }

        /// <summary>
        /// The surface's size (in pixels) and colour format.
        /// </summary>
        public SKImageInfo Info { get; }
    }
}

namespace SkiaSharp.Views.Maui.Controls
{
    public class SKCanvasView : GraphicsView
    {
        public SKCanvasView()
        {
            Drawable = new SkiaDrawable(this);
        }

        /// <summary>
        /// Raised to draw the view: draw on e.Surface.Canvas.
        /// </summary>
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// The size of the last painted surface, in pixels.
        /// </summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>
        /// The picture of the last paint (null before the first).
        /// </summary>
        public SKImage Snapshot { get; private set; }

        /// <summary>
        /// Paints the view again: at once when it has a size, and MAUI is asked to redraw it.
        /// </summary>
        public void InvalidateSurface()
        {
            if (Width > 0 && Height > 0)
            {
                Paint((int)Math.Ceiling(Width), (int)Math.Ceiling(Height));
            }
            Invalidate();
        }

        /// <summary>
        /// Paints a surface of the given size (raising PaintSurface) and returns its picture, which
        /// also becomes <see cref="Snapshot"/>.
        /// </summary>
        public SKImage Paint(int width, int height)
        {
            var info = new SKImageInfo(Math.Max(1, width), Math.Max(1, height), SKColorType.Rgba8888, SKAlphaType.Premul);
            using var surface = SKSurface.Create(info);
            surface.Canvas.Clear(SKColors.Transparent);
            OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
            surface.Canvas.Flush();
            var image = surface.Snapshot();
            Snapshot?.Dispose();
            Snapshot = image;
            CanvasSize = new SKSize(info.Width, info.Height);
            return image;
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);

        private sealed class SkiaDrawable(SKCanvasView view) : IDrawable
        {
            public void Draw(ICanvas canvas, RectF dirtyRect)
            {
                var image = view.Paint((int)Math.Ceiling(dirtyRect.Width), (int)Math.Ceiling(dirtyRect.Height));
                try
                {
                    using var data = image.Encode(SKEncodedImageFormat.Png, 100);
                    using var stream = data.AsStream();
                    var platformImage = PlatformImage.FromStream(stream);
                    canvas.DrawImage(platformImage, dirtyRect.X, dirtyRect.Y, dirtyRect.Width, dirtyRect.Height);
                }
                catch (Exception ex) when (ex is NotImplementedException or NotSupportedException or PlatformNotSupportedException)
                {
                    // No platform image here: the picture stays in Snapshot.
                }
            }
        }
    }
}
