/*
 * A circular progress dial: a ring starting at the top, where a foreground arc covers the
 * TimerProgress fraction counter-clockwise, the rest is drawn in the background colour, and a
 * filled dot marks where the two meet. Colours come from styled attributes; setting TimerProgress
 * clamps it to 0..1 and requests a redraw. Progress and both colours go into a SavedState parcel,
 * so they come back when the view state is restored.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Widget;
using Prinonor.Common.MvvmCross.Droid.Extensions;
using Android.Runtime;

namespace Prinonor.Common.MvvmCross.Droid.Controls
{
	[Register ("prinonor.common.mvvmcross.droid.controls.TeaTimerFace")]
	public class TeaTimerFace : RelativeLayout
	{
		private float _timerProgress;
		private Color _foregroundColor;
		private Color _backgroundColor;

		public TeaTimerFace (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
			TypedArray attributes = context.ObtainStyledAttributes (attrs, Resource.Styleable.TeaTimerFace);
			// Missing attributes fall back to the static default colours.
			_foregroundColor = attributes.GetColor (Resource.Styleable.TeaTimerFace_foregroundColor, DefaultForegroundColor.ToArgb ());
			_backgroundColor = attributes.GetColor (Resource.Styleable.TeaTimerFace_backgroundColor, DefaultBackgroundColor.ToArgb ());

			attributes.Recycle ();
		}

		public static readonly Color DefaultForegroundColor = Color.Red;
		public static readonly Color DefaultBackgroundColor = Color.Blue;

		public float TimerProgress
		{
			get { return _timerProgress; }
			set
			{
				_timerProgress = value;
				// Out-of-range values are clamped, e.g. 1.3 becomes 1 and -0.2 becomes 0.
				if (_timerProgress < 0)
					_timerProgress = 0;
				if (_timerProgress > 1)
					_timerProgress = 1;

				Invalidate ();
			}
		}

		protected override void OnAttachedToWindow ()
		{
			base.OnAttachedToWindow ();

			// View groups need to have the following call to make sure the OnDraw method gets called
			SetWillNotDraw (false);
		}

		protected override IParcelable OnSaveInstanceState ()
		{
			return new SavedState (base.OnSaveInstanceState ())
			{
				TimerProgress = _timerProgress,
				ForegroundColor = _foregroundColor,
				BackgroundColor = _backgroundColor
			};
		}

		protected override void OnRestoreInstanceState (IParcelable state)
		{
			// The cast assumes the state came from OnSaveInstanceState; any other parcelable
			// throws here.
			SavedState ss = (SavedState)state;
			// The base view gets back its own part of the state before the dial's fields are
			// restored.
			base.OnRestoreInstanceState (ss.SuperState);

			_timerProgress = ss.TimerProgress;
			_foregroundColor = ss.ForegroundColor;
			_backgroundColor = ss.BackgroundColor;
			Invalidate ();
		}

		protected class SavedState : BaseSavedState
		{
			public float TimerProgress;
			public Color ForegroundColor;
			public Color BackgroundColor;

			public SavedState (IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
				: base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Must read in the same order WriteToParcel writes: base state, progress, foreground
			/// colour, background colour.
			/// </summary>
			public SavedState (Parcel source)
				: base (source)
			{
				TimerProgress = source.ReadFloat ();
				var foregroundColorRgb = (uint)source.ReadInt ();
				// The saved int is split into bytes, alpha in the top 8 bits down to blue in the
				// lowest; for example 0xFF0000FF gives alpha 255, red 0, green 0, blue 255.
				ForegroundColor = Color.Argb ((int)((foregroundColorRgb & 0xff000000) >> 24),
				                              (int)(foregroundColorRgb & 0xff0000) >> 16,
				                              (int)(foregroundColorRgb & 0xff00) >> 8,
				                              (int)(foregroundColorRgb & 0xff));

				var backgroundColorRgb = (uint)source.ReadInt ();
				BackgroundColor = Color.Argb ((int)((backgroundColorRgb & 0xff000000) >> 24),
				                              (int)(backgroundColorRgb & 0xff0000) >> 16,
				                              (int)(backgroundColorRgb & 0xff00) >> 8,
				                              (int)(backgroundColorRgb & 0xff));
			}

			public SavedState (IParcelable superState)
				: base (superState)
			{
			}

			/// <summary>
			/// The write order here sets the read order in the Parcel constructor above.
			/// </summary>
			public override void WriteToParcel (Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
			{
				base.WriteToParcel (dest, flags);

				dest.WriteFloat (TimerProgress);
				dest.WriteInt (ForegroundColor.ToArgb ());
				dest.WriteInt (BackgroundColor.ToArgb ());
			}

			/// <summary>
			/// Exported as the static CREATOR field that Android looks up to rebuild this state
			/// from a parcel.
			/// </summary>
			[Java.Interop.ExportField ("CREATOR")]
			public static SavedStateCreator Creator ()
			{
				return new SavedStateCreator ();
			}

			public class SavedStateCreator : Java.Lang.Object,IParcelableCreator
			{
				public Java.Lang.Object CreateFromParcel (Parcel source)
				{
					return new SavedState (source);
				}

				public Java.Lang.Object[] NewArray (int size)
				{
					var savedStateArray = new SavedState[size];
					return savedStateArray;
				}
			}
		}

		protected override void OnDraw (Canvas canvas)
		{
			// Used as the radius: 45% of the shorter side, e.g. a 400x300 canvas gives 135 px and
			// a 270 px square centred in it.
			float diameter = (canvas.Width < canvas.Height ? canvas.Width : canvas.Height) * 0.45f;
			float centerX = 0.5f * canvas.Width;
			float centerY = 0.5f * canvas.Height;

			RectF rectf = new RectF (centerX - diameter, centerY - diameter, centerX + diameter, centerY + diameter);

			Paint backgroundPaint = new Paint { Color = _backgroundColor, AntiAlias = true, StrokeWidth = 4f.FromDpToPx () };
			backgroundPaint.SetStyle (Paint.Style.Stroke);

			Paint foregroundPaint = new Paint { Color = _foregroundColor, AntiAlias = true, StrokeWidth = 4f.FromDpToPx () };
			foregroundPaint.SetStyle (Paint.Style.Stroke);

			Paint circlePaint = new Paint { Color = _foregroundColor, AntiAlias = true };
			circlePaint.SetStyle (Paint.Style.Fill);

			// Example: progress 0.25 gives 90 degrees; the dot sits at -180 degrees, directly left
			// of the centre at (centerX - radius, centerY).
			float angle = TimerProgress * 360;
			float x = (float)(centerX + diameter * Math.Cos ((-90 - angle) * Math.PI / 180));
			float y = (float)(centerY + diameter * Math.Sin ((-90 - angle) * Math.PI / 180));

			// Negative sweeps run counter-clockwise from -90 (the top); the background arc starts
			// where the foreground ends and covers the remaining 360 - angle degrees.
			canvas.DrawArc (rectf, -90, -angle, false, foregroundPaint);
			canvas.DrawArc (rectf, -90 - angle, -(360 - angle), false, backgroundPaint);
			canvas.DrawCircle (x, y, 10f.FromDpToPx (), circlePaint);
		}
	}
}
