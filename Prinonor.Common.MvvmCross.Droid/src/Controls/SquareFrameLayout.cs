/*
 * A frame layout that forces itself square by measuring width and height with one exact size.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Runtime;

namespace Prinonor.Common.MvvmCross.Droid.Controls
{
	[Register ("prinonor.common.mvvmcross.droid.controls.SquareFrameLayout")]
	public class SquareFrameLayout : FrameLayout
	{
		#region Constructors

		public SquareFrameLayout (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		#endregion

		#region Overriden Methods

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			MeasureSpecMode widthMode = MeasureSpec.GetMode (widthMeasureSpec);
			int widthSize = MeasureSpec.GetSize (widthMeasureSpec);

			MeasureSpecMode heightMode = MeasureSpec.GetMode (heightMeasureSpec);
			int heightSize = MeasureSpec.GetSize (heightMeasureSpec);

			int squareDimension;

			// An exact width wins, then an exact height, else the smaller limit; for example
			// AtMost 400 wide and AtMost 300 high gives a 300 x 300 square.
			if (widthMode == MeasureSpecMode.Exactly && widthSize > 0)
				squareDimension = widthSize;
			else if (heightMode == MeasureSpecMode.Exactly && heightSize > 0)
				squareDimension = heightSize;
			else
				squareDimension = widthSize < heightSize ? widthSize : heightSize;

			int measureSpec = MeasureSpec.MakeMeasureSpec (squareDimension, MeasureSpecMode.Exactly);
			base.OnMeasure (measureSpec, measureSpec);
		}

		#endregion
	}
}
