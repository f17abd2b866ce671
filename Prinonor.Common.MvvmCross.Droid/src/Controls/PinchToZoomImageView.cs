/*
 * An image view that fits its bitmap centred inside its bounds, then lets one finger pan it and
 * two fingers pinch-zoom it by editing an image matrix. Loading goes through SetFixedBitmap, which
 * ignores the incoming bitmap in favour of reloading from ImageUrl (a "res:" drawable name, a
 * local file path, or a web address) and falls back to the passed bitmap.
 * SetFixedBitmapAndCenterFitIt computes the fit scale and bounds once the view size is known, and
 * OnSizeChanged re-runs it when the size arrives. Each gesture snapshots the matrix, rebuilds it
 * from that snapshot on every move, and EnsureBitmapTransformationsAreProper then pulls scale and
 * edges back into range.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;

using MvvmCross.Binding.Droid.Views;

using System;
using System.Net;

using Android.Views;
using Android.Widget;
using Android.Runtime;

namespace Prinonor.Common.MvvmCross.Droid.Controls
{
	[Register ("prinonor.common.mvvmcross.droid.controls.PinchToZoomImageView")]
	public class PinchToZoomImageView : MvxImageView
	{
		#region Constructors

		public PinchToZoomImageView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
			_context = context;
		}

		public PinchToZoomImageView (Context context)
			: base (context)
		{
			_context = context;
		}

		protected PinchToZoomImageView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		#endregion

		#region Events

		public event EventHandler LoadingFinished;

		#endregion

		#region Constants

		/// <summary>
		/// An ImageUrl such as "res:photo" is resolved as the drawable resource named "photo" in
		/// the app's package.
		/// </summary>
		private const string ResourcesIdsPrefix = "res:";
		/// <summary>
		/// Zoom limit relative to the fit scale: a fit scale of 0.5 allows zooming up to 2.0.
		/// </summary>
		private const int MaximalZoomFactor = 4;

		#endregion

		#region Private & Protected Fields

		private readonly Context _context;
		private TouchingModes _currentTouchingMode;
		private int _viewWidth;
		private int _viewHeight;
		private float _minimalScalingFactor;
		private float _maximalScalingFactor;

		/// <summary>
		/// Screen rectangle of the fitted bitmap; its width and height are the unzoomed size from
		/// which the zoomed size is derived.
		/// </summary>
		private RectF _initialBitmapBounds = new RectF ();
		/// <summary>
		/// _currentMatrix is what is shown; _previousMatrix is the snapshot from the start of the
		/// gesture, so each move applies the total offset or zoom once instead of adding up deltas.
		/// </summary>
		private readonly Matrix _currentMatrix = new Matrix ();
		private readonly Matrix _previousMatrix = new Matrix ();
		private PointF _currentMotionStartPoint = new PointF ();
		private PointF _currentMotionMiddlePoint = new PointF ();
		/// <summary>
		/// Finger distance when the second finger went down, the base of the zoom ratio; it starts
		/// at 1 so the first division is never by zero.
		/// </summary>
		private float _previousMotionLength = 1f;

		private enum TouchingModes
		{
			None,
			Drag,
			Zoom
		}

		#endregion

		#region Overriden Methods

		protected override void OnSizeChanged (int width, int height, int oldWidth, int oldHeight)
		{
			base.OnSizeChanged (width, height, oldWidth, oldHeight);

			// Matrix scale type is required for ImageMatrix to be used for drawing.
			SetScaleType (ScaleType.Matrix);
			_viewWidth = width;
			_viewHeight = height;

			var bitmapDrawable = Drawable as Android.Graphics.Drawables.BitmapDrawable;
			// Refitting needs a real size and a decoded bitmap; otherwise the view keeps its
			// current matrix.
			if (width > 0 && height > 0 && bitmapDrawable != null && bitmapDrawable.Bitmap != null)
				SetFixedBitmapAndCenterFitIt (bitmapDrawable.Bitmap);
		}

		public override void SetImageBitmap (Bitmap bitmap)
		{
			// Routes every bitmap through the reload-and-fit path instead of showing it directly.
			SetFixedBitmap (bitmap);
		}

		public override bool OnTouchEvent (MotionEvent e)
		{
			// Masking strips the pointer index bits, so a second finger's PointerDown or PointerUp
			// matches whichever finger it is.
			switch (e.Action & MotionEventActions.Mask)
			{
				case MotionEventActions.Down:
					_previousMatrix.Set (_currentMatrix);
					_currentMotionStartPoint.Set (e.GetX (), e.GetY ());
					_currentTouchingMode = TouchingModes.Drag;
					break;

				case MotionEventActions.PointerDown:
					// Zoom mode starts only if the fingers are more than 10 px apart; closer
					// fingers would give a tiny base and a huge zoom ratio.
					_previousMotionLength = GetMotionLength (e);
					if (_previousMotionLength > 10)
					{
						_previousMatrix.Set (_currentMatrix);
						CalculateMotionMiddlePoint (_currentMotionMiddlePoint, e);
						_currentTouchingMode = TouchingModes.Zoom;
					}
					break;

				case MotionEventActions.Up:
				case MotionEventActions.PointerUp:
					// Lifting any finger ends the gesture; a finger still down does not drag again
					// until a new Down.
					_currentTouchingMode = TouchingModes.None;
					EnsureBitmapTransformationsAreProper ();
					break;

				case MotionEventActions.Move:
					if (_currentTouchingMode == TouchingModes.Drag)
					{
						_currentMatrix.Set (_previousMatrix);
						float xTranslation = e.GetX () - _currentMotionStartPoint.X;
						float yTranslation = e.GetY () - _currentMotionStartPoint.Y;
						_currentMatrix.PostTranslate (xTranslation, yTranslation);
						EnsureBitmapTransformationsAreProper ();
					}
					else if (_currentTouchingMode == TouchingModes.Zoom)
					{
						float motionLength = GetMotionLength (e);
						if (motionLength > 10f)
						{
							// For example fingers 100 px apart at the start and 150 px now give
							// zoom 1.5 around the midpoint recorded at PointerDown.
							float zoom = motionLength / _previousMotionLength;
							_currentMatrix.Set (_previousMatrix);
							_currentMatrix.PostScale (zoom, zoom, _currentMotionMiddlePoint.X, _currentMotionMiddlePoint.Y);
							EnsureBitmapTransformationsAreProper ();
						}
					}

					break;
			}
			// Applied after every event so corrections from EnsureBitmapTransformationsAreProper
			// show at once.
			ImageMatrix = _currentMatrix;

			// Returning true claims the gesture, so the following Move and Up events keep arriving
			// here.
			return true;
		}

		#endregion

		#region Private Methods

		private void SetFixedBitmap (Bitmap originalBitmap)
		{
			try
			{
				// A null ImageUrl throws here and lands in the catch; GetImageBitmapFromUrl then
				// returns null and the passed bitmap is used.
				if (ImageUrl.StartsWith (ResourcesIdsPrefix))
				{
					int resId = Resources.GetIdentifier (ImageUrl.Substring (ResourcesIdsPrefix.Length, ImageUrl.Length - ResourcesIdsPrefix.Length), "drawable", _context.PackageName);

					using (Bitmap bitmap = BitmapFactory.DecodeResource (Resources, resId))
						SetFixedBitmapAndCenterFitIt (bitmap);
				}
				else
				{
					// A plain path is opened as a local file through a file URL stream; failure
					// falls through to the web download below.
					using (Bitmap bitmap = BitmapFactory.DecodeStream (new Java.IO.File (ImageUrl).ToURI ().ToURL ().OpenStream ()))
						SetFixedBitmapAndCenterFitIt (bitmap);
				}
			}
			catch
			{
				// Second attempt treats ImageUrl as a web address; a null result or any exception
				// shows the passed bitmap instead.
				try
				{
					using (Bitmap bitmap = GetImageBitmapFromUrl (ImageUrl))
					{
						if (bitmap != null)
							SetFixedBitmapAndCenterFitIt (bitmap);
						else
							SetFixedBitmapAndCenterFitIt (originalBitmap);
					}
				}
				catch
				{
					SetFixedBitmapAndCenterFitIt (originalBitmap);
				}
			}
		}

		private void SetFixedBitmapAndCenterFitIt (Bitmap bitmap)
		{
			// A null bitmap leaves the view and matrix unchanged and raises no LoadingFinished.
			if (bitmap == null)
				return;

			base.SetImageBitmap (bitmap);

			// Before layout the size is zero, so the bitmap is shown but fitting waits for
			// OnSizeChanged.
			if (_viewWidth == 0 || _viewHeight == 0)
				return;

			float bitmapAspectRatio = (float)bitmap.Width / bitmap.Height;
			float viewAspectRatio = (float)_viewWidth / _viewHeight;

			float initialX;
			float initialY;

			// Example: a 2000x1000 bitmap (ratio 2) in a 1000x1000 view (ratio 1) is wider, so the
			// scale is 0.5, initialX is 0 and initialY is (1000 - 500) / 2 = 250.
			if (bitmapAspectRatio > viewAspectRatio)
			{
				_minimalScalingFactor = 1f * _viewWidth / bitmap.Width;
				initialX = 0;
				initialY = (_viewHeight - _minimalScalingFactor * bitmap.Height) * 0.5f;
			}
			else
			{
				_minimalScalingFactor = 1f * _viewHeight / bitmap.Height;
				initialX = (_viewWidth - _minimalScalingFactor * bitmap.Width) * 0.5f;
				initialY = 0;
			}

			// The insets are symmetric, so these bounds are the fitted bitmap; in the example, (0,
			// 250, 1000, 750).
			_initialBitmapBounds.Set (initialX, initialY, _viewWidth - initialX, _viewHeight - initialY);
			_maximalScalingFactor = MaximalZoomFactor * _minimalScalingFactor;

			_currentMatrix.SetScale (_minimalScalingFactor, _minimalScalingFactor);
			_currentMatrix.PostTranslate (initialX, initialY);
			ImageMatrix = _currentMatrix;

			// Raised only after a full fit, not when the view size was still zero.
			if (LoadingFinished != null)
				LoadingFinished (this, null);
		}

		private void EnsureBitmapTransformationsAreProper ()
		{
			// Only the x scale is read because every scale applied here is uniform in x and y.
			var values = new float[9];
			_currentMatrix.GetValues (values);
			float xScale = values [(int)MatrixMatrixValues.MscaleX];
			float xTranslation = values [(int)MatrixMatrixValues.MtransX];
			float yTranslation = values [(int)MatrixMatrixValues.MtransY];

			float changeScaleBy = 1f;
			float changeXBy = 0f;
			float changeYBy = 0f;

			if (xScale < _minimalScalingFactor)
			{
				// Example: scale 0.25 against a minimum of 0.5 gives changeScaleBy 2, applied at
				// the end.
				changeScaleBy = _minimalScalingFactor / xScale;
			}
			else if (xScale > _maximalScalingFactor)
			{
				changeScaleBy = _maximalScalingFactor / xScale;
			}

			// How far the current zoom exceeds the fit: xScale 1.0 over a minimum of 0.5 gives 2,
			// turning a fitted width of 1000 into 2000.
			float relativeScale = xScale / _minimalScalingFactor;

			float scaledBitmapWidth = (_initialBitmapBounds.Right - _initialBitmapBounds.Left) * relativeScale;
			// A bitmap narrower than the view is centred: the current offset is cancelled and half
			// the spare width is added.
			if (scaledBitmapWidth < _viewWidth)
			{
				changeXBy = -xTranslation;
				changeXBy += 0.5f * (_viewWidth - scaledBitmapWidth);
			}
			else
			{
				// A bitmap wider than the view may not show a gap: a positive left edge is pulled
				// back to 0, and a right edge short of the view is pushed out to meet it.
				float left = xTranslation;
				float right = xTranslation + scaledBitmapWidth - _viewWidth;

				if (left > 0)
				{
					changeXBy = -left;
				}
				else if (right < 0)
				{
					changeXBy = -right;
				}
			}

			float scaledBitmapHeight = (_initialBitmapBounds.Bottom - _initialBitmapBounds.Top) * relativeScale;
			if (scaledBitmapHeight < _viewHeight)
			{
				changeYBy = -yTranslation;
				changeYBy += 0.5f * (_viewHeight - scaledBitmapHeight);
			}
			else
			{
				float top = yTranslation;
				float bottom = yTranslation + scaledBitmapHeight - _viewHeight;

				if (top > 0)
				{
					changeYBy = -top;
				}
				else if (bottom < 0)
				{
					changeYBy = -bottom;
				}
			}

			// The scale correction pivots on the last pinch midpoint; the edge shifts are then
			// applied on top.
			_currentMatrix.PostScale (changeScaleBy, changeScaleBy, _currentMotionMiddlePoint.X, _currentMotionMiddlePoint.Y);
			_currentMatrix.PostTranslate (changeXBy, changeYBy);
		}

		private static float GetMotionLength (MotionEvent e)
		{
			// Straight-line distance between pointers 0 and 1, so the event must carry at least
			// two pointers.
			float deltaX = e.GetX (0) - e.GetX (1);
			float deltaY = e.GetY (0) - e.GetY (1);
			return (float)Math.Sqrt (deltaX * deltaX + deltaY * deltaY);
		}

		private static void CalculateMotionMiddlePoint (PointF point, MotionEvent e)
		{
			float x = e.GetX (0) + e.GetX (1);
			float y = e.GetY (0) + e.GetY (1);
			point.Set (x / 2, y / 2);
		}

		public static Bitmap GetImageBitmapFromUrl (string url)
		{
			// Both an empty value and the literal text "null" count as no address.
			if (string.IsNullOrEmpty (url) || url.Equals ("null"))
				return null;

			Bitmap bitmap = null;
			using (WebClient webClient = new WebClient ())
			{
				// DownloadData blocks the calling thread until the download finishes; data that is
				// not an image decodes to null.
				byte[] bytes = webClient.DownloadData (url);
				if (bytes != null && bytes.Length > 0)
					bitmap = BitmapFactory.DecodeByteArray (bytes, 0, bytes.Length);
			}
			return bitmap;
		}

		#endregion
	}
}
