// Stand-in for CommunityToolkit.Maui's drawing view (the package is not served here), written from
// the app's calls only: the signature pad (SignaturePadPopup.xaml binds Lines, LineColor,
// IsMultiLineModeEnabled) and its view model (IDrawingLine.Points, DrawingView.GetImageStream with
// ImageLineOptions.JustLines). The view is a MAUI GraphicsView that collects the touched points
// as lines and draws them; the image is rendered with SkiaSharp and encoded as PNG, since plain
// net10.0 has no platform image backend.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Views;
using SkiaSharp;

namespace CommunityToolkit.Maui.Core
{
    /// <summary>
    /// One stroke: the points in drawing order, in the coordinates of the view it was drawn on.
    /// </summary>
    public interface IDrawingLine
    {
        ObservableCollection<PointF> Points { get; set; }
        Color LineColor { get; set; }
        float LineWidth { get; set; }
    }

    /// <summary>
    /// What to export and at which size.
    /// </summary>
    public class ImageLineOptions
    {
        private ImageLineOptions(IEnumerable<IDrawingLine> lines, Size canvasSize, Paint background)
        {
            Lines = lines;
            CanvasSize = canvasSize;
            Background = background;
        }

        public IEnumerable<IDrawingLine> Lines { get; }

        /// <summary>
        /// The size of the image in pixels.
        /// </summary>
        public Size CanvasSize { get; }

        /// <summary>
        /// Fills the image before the lines are drawn; null leaves it transparent.
        /// </summary>
        public Paint Background { get; }

        /// <summary>
        /// An image of just the lines: their bounding box (widened by the stroke) is scaled to fit
        /// canvasSize, keeping its proportions, and centred.
        /// </summary>
        public static ImageLineOptions JustLines(IEnumerable<IDrawingLine> lines, Size canvasSize, Paint background = null) =>
            new(lines, canvasSize, background);
    }
}

namespace CommunityToolkit.Maui.Core.Views
{
    public class DrawingLine : IDrawingLine
    {
        public ObservableCollection<PointF> Points { get; set; } = [];
        public Color LineColor { get; set; } = Colors.Black;
        public float LineWidth { get; set; } = 5;
    }
}

namespace CommunityToolkit.Maui.Views
{
    /// <summary>
    /// A surface to draw on with a finger: each touch from down to up adds one line to Lines.
    /// Without multi-line mode a new touch first clears the lines drawn before.
    /// </summary>
    public class DrawingView : GraphicsView
    {
        public static readonly BindableProperty LinesProperty = BindableProperty.Create(
            nameof(Lines), typeof(ObservableCollection<IDrawingLine>), typeof(DrawingView),
            defaultBindingMode: BindingMode.TwoWay,
            defaultValueCreator: _ => new ObservableCollection<IDrawingLine>(),
            propertyChanged: OnLinesChanged);

        public static readonly BindableProperty LineColorProperty = BindableProperty.Create(
            nameof(LineColor), typeof(Color), typeof(DrawingView), Colors.Black);

        public static readonly BindableProperty LineWidthProperty = BindableProperty.Create(
            nameof(LineWidth), typeof(float), typeof(DrawingView), 5f);

        public static readonly BindableProperty IsMultiLineModeEnabledProperty = BindableProperty.Create(
            nameof(IsMultiLineModeEnabled), typeof(bool), typeof(DrawingView), false);

        private DrawingLine _currentLine;

        public DrawingView()
        {
            Drawable = new LinesDrawable(this);
            StartInteraction += OnStartInteraction;
            DragInteraction += OnDragInteraction;
            EndInteraction += OnEndInteraction;
            CancelInteraction += OnCancelInteraction;
            Lines.CollectionChanged += OnLinesCollectionChanged;
        }

        public ObservableCollection<IDrawingLine> Lines
        {
            get => (ObservableCollection<IDrawingLine>)GetValue(LinesProperty);
            set => SetValue(LinesProperty, value);
        }

        public Color LineColor
        {
            get => (Color)GetValue(LineColorProperty);
            set => SetValue(LineColorProperty, value);
        }

        public float LineWidth
        {
            get => (float)GetValue(LineWidthProperty);
            set => SetValue(LineWidthProperty, value);
        }

        public bool IsMultiLineModeEnabled
        {
            get => (bool)GetValue(IsMultiLineModeEnabledProperty);
            set => SetValue(IsMultiLineModeEnabledProperty, value);
        }

        /// <summary>
        /// Renders the lines as a PNG image (see <see cref="ImageLineOptions"/>). With no points
        /// to draw the stream is empty.
        /// </summary>
        public static Task<Stream> GetImageStream(ImageLineOptions options, CancellationToken token = default)
        {
            ArgumentNullException.ThrowIfNull(options);
            token.ThrowIfCancellationRequested();
            return Task.FromResult(LineImageRenderer.RenderPng(options));
        }

        private static void OnLinesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (DrawingView)bindable;
            if (oldValue is ObservableCollection<IDrawingLine> oldLines)
            {
                oldLines.CollectionChanged -= view.OnLinesCollectionChanged;
            }
            if (newValue is ObservableCollection<IDrawingLine> newLines)
            {
                newLines.CollectionChanged += view.OnLinesCollectionChanged;
            }
            view.Invalidate();
        }

        private void OnLinesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Invalidate();

        private void OnStartInteraction(object sender, TouchEventArgs e)
        {
            if (e.Touches.Length == 0 || Lines == null)
            {
                return;
            }

            if (!IsMultiLineModeEnabled)
            {
                Lines.Clear();
            }

            _currentLine = new DrawingLine { LineColor = LineColor, LineWidth = LineWidth };
            _currentLine.Points.Add(e.Touches[0]);
            Lines.Add(_currentLine);
        }

        private void OnDragInteraction(object sender, TouchEventArgs e)
        {
            if (_currentLine == null || e.Touches.Length == 0)
            {
                return;
            }

            _currentLine.Points.Add(e.Touches[0]);
            Invalidate();
        }

        private void OnEndInteraction(object sender, TouchEventArgs e)
        {
            if (_currentLine != null && e.Touches.Length > 0 && e.Touches[0] != _currentLine.Points[^1])
            {
                _currentLine.Points.Add(e.Touches[0]);
                Invalidate();
            }
            _currentLine = null;
        }

        private void OnCancelInteraction(object sender, EventArgs e) => _currentLine = null;

        private sealed class LinesDrawable(DrawingView view) : IDrawable
        {
            public void Draw(ICanvas canvas, RectF dirtyRect)
            {
                var lines = view.Lines;
                if (lines == null)
                {
                    return;
                }

                canvas.StrokeLineCap = LineCap.Round;
                canvas.StrokeLineJoin = LineJoin.Round;
                foreach (var line in lines)
                {
                    var points = line.Points;
                    if (points == null || points.Count == 0)
                    {
                        continue;
                    }

                    var color = line.LineColor ?? view.LineColor ?? Colors.Black;
                    if (points.Count == 1)
                    {
                        // A tap is a dot as wide as the line.
                        canvas.FillColor = color;
                        canvas.FillCircle(points[0], line.LineWidth / 2);
                        continue;
                    }

                    canvas.StrokeColor = color;
                    canvas.StrokeSize = line.LineWidth;
                    var path = new PathF(points[0]);
                    for (var i = 1; i < points.Count; i++)
                    {
                        path.LineTo(points[i]);
                    }
                    canvas.DrawPath(path);
                }
            }
        }
    }

    internal static class LineImageRenderer
    {
        public static Stream RenderPng(ImageLineOptions options)
        {
            var lines = (options.Lines ?? [])
                .Where(l => l?.Points != null && l.Points.Count > 0)
                .ToList();
            if (lines.Count == 0)
            {
                return new MemoryStream();
            }

            var minX = lines.Min(l => l.Points.Min(p => p.X));
            var minY = lines.Min(l => l.Points.Min(p => p.Y));
            var maxX = lines.Max(l => l.Points.Max(p => p.X));
            var maxY = lines.Max(l => l.Points.Max(p => p.Y));
            // The box is widened by half the widest stroke, so strokes on the edge are not cut.
            var pad = Math.Max(lines.Max(l => l.LineWidth) / 2, 0.5f);
            double boxWidth = maxX - minX + 2 * pad;
            double boxHeight = maxY - minY + 2 * pad;

            // A size below one pixel (e.g. the width of a straight vertical stroke) is taken from
            // the other side's scale.
            double width = options.CanvasSize.Width;
            double height = options.CanvasSize.Height;
            if (width < 1 && height < 1)
            {
                width = boxWidth;
                height = boxHeight;
            }
            else if (width < 1)
            {
                width = boxWidth * height / boxHeight;
            }
            else if (height < 1)
            {
                height = boxHeight * width / boxWidth;
            }

            var pixelWidth = Math.Max(1, (int)Math.Ceiling(width));
            var pixelHeight = Math.Max(1, (int)Math.Ceiling(height));
            var scale = (float)Math.Min(pixelWidth / boxWidth, pixelHeight / boxHeight);
            var offsetX = (float)((pixelWidth - boxWidth * scale) / 2);
            var offsetY = (float)((pixelHeight - boxHeight * scale) / 2);

            SKPoint ToImage(PointF p) => new(
                offsetX + (p.X - minX + pad) * scale,
                offsetY + (p.Y - minY + pad) * scale);

            using var surface = SKSurface.Create(new SKImageInfo(pixelWidth, pixelHeight, SKColorType.Rgba8888, SKAlphaType.Premul));
            var canvas = surface.Canvas;
            canvas.Clear(ToSkColor(BackgroundColor(options.Background)));

            foreach (var line in lines)
            {
                using var paint = new SKPaint
                {
                    IsAntialias = true,
                    Color = ToSkColor(line.LineColor ?? Colors.Black),
                    StrokeWidth = Math.Max(line.LineWidth * scale, 1),
                    StrokeCap = SKStrokeCap.Round,
                    StrokeJoin = SKStrokeJoin.Round,
                };

                if (line.Points.Count == 1)
                {
                    paint.Style = SKPaintStyle.Fill;
                    canvas.DrawCircle(ToImage(line.Points[0]), paint.StrokeWidth / 2, paint);
                    continue;
                }

                paint.Style = SKPaintStyle.Stroke;
                using var path = new SKPath();
                path.MoveTo(ToImage(line.Points[0]));
                for (var i = 1; i < line.Points.Count; i++)
                {
                    path.LineTo(ToImage(line.Points[i]));
                }
                canvas.DrawPath(path, paint);
            }

            canvas.Flush();
            using var image = surface.Snapshot();
            using var data = image.Encode(SKEncodedImageFormat.Png, 100);
            var stream = new MemoryStream();
            data.SaveTo(stream);
            stream.Position = 0;
            return stream;
        }

        private static Color BackgroundColor(Paint background) => background switch
        {
            null => Colors.Transparent,
            SolidPaint solid => solid.Color ?? Colors.Transparent,
            _ => background.BackgroundColor ?? background.ForegroundColor ?? Colors.Transparent,
        };

        private static SKColor ToSkColor(Color color) => new(
            (byte)Math.Round(color.Red * 255),
            (byte)Math.Round(color.Green * 255),
            (byte)Math.Round(color.Blue * 255),
            (byte)Math.Round(color.Alpha * 255));
    }
}
