/*
 * A single-choice selector drawn as a row of equal-width buttons over a filled background with a
 * border. The constructor reads colours and an optional font asset path from styled attributes.
 * Setting SegmentCaptions rebuilds one indexed button per caption inside a horizontal layout and
 * hooks their clicks; attaching to the window stacks the background, border and button layouts as
 * children. A click sets SelectedSegmentIndex, which raises SelectedSegmentIndexChanged only when
 * the value changes, and then recolours the buttons so the selected one stands out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Prinonor.Common.MvvmCross.Droid.Controls
{
	[Register ("prinonor.common.mvvmcross.droid.controls.SegmentedControl")]
	public class SegmentedControl : FrameLayout
	{
		#region Constructors

		public SegmentedControl (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
			_context = context;

			// Created in the constructor so captions can be set before the control is attached; it
			// becomes a child only in OnAttachedToWindow.
			_buttonsLayout = new LinearLayout (_context){ Orientation = Android.Widget.Orientation.Horizontal };

			// C# field initializers run before the constructor body, so the Default colours are
			// already set when used as fallbacks here.
			TypedArray attributes = context.ObtainStyledAttributes (attrs, Resource.Styleable.SegmentedControl);
			_foregroundColor = attributes.GetColor (Resource.Styleable.SegmentedControl_foregroundColor, DefaultForegroundColor.ToArgb ());
			_backgroundColor = attributes.GetColor (Resource.Styleable.SegmentedControl_backgroundColor, DefaultBackgroundColor.ToArgb ());
			_borderColor = attributes.GetColor (Resource.Styleable.SegmentedControl_borderColor, DefaultBorderColor.ToArgb ());
			_selectedTextColor = attributes.GetColor (Resource.Styleable.SegmentedControl_selectedTextColor, DefaultSelectedTextColor.ToArgb ());
			_unselectedTextColor = attributes.GetColor (Resource.Styleable.SegmentedControl_unselectedTextColor, DefaultUnselectedTextColor.ToArgb ());
			// Null when the attribute is absent; the caption setter checks for that before loading
			// a typeface.
			_fontPath = attributes.GetString (Resource.Styleable.SegmentedControl_fontPath);

			attributes.Recycle ();
		}

		#endregion

		#region Events

		public event EventHandler SelectedSegmentIndexChanged;

		#endregion

		#region Fields

		private readonly Context _context;
		private readonly LinearLayout _buttonsLayout;
		private readonly Color _foregroundColor;
		private readonly Color _backgroundColor;
		private readonly Color _borderColor;
		private readonly Color _selectedTextColor;
		private readonly Color _unselectedTextColor;
		private readonly string _fontPath;
		private IList<Button> _segmentButtons;
		private IList<string> _segmentCaptions;
		/// <summary>
		/// Starts at 0, so the first segment is selected until a click or assignment changes it.
		/// </summary>
		private int _selectedSegmentIndex;
		public readonly Color DefaultForegroundColor = Color.LightGoldenrodYellow;
		public readonly Color DefaultBackgroundColor = Color.LightGray;
		public readonly Color DefaultBorderColor = Color.Gray;
		public readonly Color DefaultSelectedTextColor = Color.White;
		public readonly Color DefaultUnselectedTextColor = Color.DarkGray;

		#endregion

		#region Properties

		public int SelectedSegmentIndex
		{
			get { return _selectedSegmentIndex; }
			set
			{
				// Assigning the current value raises no event.
				if (_selectedSegmentIndex == value)
					return;

				_selectedSegmentIndex = value;

				if (SelectedSegmentIndexChanged != null)
					SelectedSegmentIndexChanged (this, EventArgs.Empty);
			}
		}

		public IList<string> SegmentCaptions
		{
			get { return _segmentCaptions; }
			set
			{
				_segmentCaptions = value;

				// Each button gets weight 1, so the row's width is split evenly among the
				// segments.
				LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams (
					                                         ViewGroup.LayoutParams.MatchParent,
					                                         ViewGroup.LayoutParams.WrapContent) { Weight = 1 };
				layoutParams.SetMargins (0, 0, 0, 0);
				// Handlers are removed while _segmentButtons still holds the old buttons, because
				// the list is replaced just below.
				UnregisterEventsForAllSegmentButtons ();
				_buttonsLayout.RemoveAllViews ();

				_segmentButtons = new List< Button > ();

				// An empty list leaves the row without buttons; a null list throws here.
				for (int i = 0; i < value.Count; i++)
				{
					// All buttons share this one LayoutParams instance.
					Button button = new ButtonWithIndex (_context, i){ LayoutParameters = layoutParams };
					button.SetPadding (0, 0, 0, 0);
					button.SetTextSize (ComplexUnitType.Dip, 16);
					if (!string.IsNullOrWhiteSpace (_fontPath))
						button.SetTypeface (Typeface.CreateFromAsset (Context.Assets, _fontPath), TypefaceStyle.Normal);
					button.Text = value [i];

					_buttonsLayout.AddView (button);
					_segmentButtons.Add (button);
				}

				// Buttons are not recoloured here; colours are applied by UpdateAllSegmentButtons
				// on the next attach or click.
				RegisterEventsForAllSegmentButtons ();
			}
		}

		#endregion

		#region ButtonWithIndex Inner Class

		/// <summary>
		/// Carries the button's position so the click handler knows the segment without searching
		/// the list.
		/// </summary>
		private class ButtonWithIndex : Button
		{
			#region Constructors

			public ButtonWithIndex (Context context, int index)
				: base (context)
			{
				Index = index;
			}

			#endregion

			#region Properties

			public int Index { get; private set; }

			#endregion
		}

		#endregion

		#region Overriden Methods

		protected override void OnAttachedToWindow ()
		{
			base.OnAttachedToWindow ();

			// The border is a 2 px stroked rectangle drawn as a layout background.
			LinearLayout borderLayout = new LinearLayout (_context);
			ShapeDrawable borderShape = new ShapeDrawable (new RectShape ());
			borderShape.Paint.Color = _borderColor;
			borderShape.Paint.SetStyle (Paint.Style.Stroke);
			borderShape.Paint.StrokeWidth = 2;
			borderLayout.SetBackgroundDrawable (borderShape);

			LinearLayout backgroundLayout = new LinearLayout (_context);
			backgroundLayout.SetBackgroundColor (_backgroundColor);

			// Clearing first keeps a repeated attach from stacking duplicate children; later
			// children draw on top, so the buttons sit over the border and background.
			RemoveAllViews ();
			AddView (backgroundLayout);
			AddView (borderLayout);
			AddView (_buttonsLayout);

			UpdateAllSegmentButtons ();
		}

		protected override void OnDetachedFromWindow ()
		{
			base.OnDetachedFromWindow ();

			// Detaching removes the click handlers from the current buttons.
			UnregisterEventsForAllSegmentButtons ();
		}

		#endregion

		#region Private Methods

		private void ButtonClicked (object sender, EventArgs e)
		{
			ButtonWithIndex button = sender as ButtonWithIndex;
			if (button == null)
				return;

			// The change event fires before the recolouring below.
			SelectedSegmentIndex = button.Index;
			UpdateAllSegmentButtons ();
		}

		private void UpdateAllSegmentButtons ()
		{
			// With no buttons or an index outside the list, nothing is recoloured.
			if (_segmentButtons == null || SelectedSegmentIndex < 0 || SelectedSegmentIndex >= _segmentButtons.Count)
				return;

			foreach (Button button in _segmentButtons)
			{
				button.SetBackgroundColor (Color.Transparent);
				button.SetTextColor (_unselectedTextColor);
			}

			_segmentButtons [SelectedSegmentIndex].SetBackgroundColor (_foregroundColor);
			_segmentButtons [SelectedSegmentIndex].SetTextColor (_selectedTextColor);
		}

		private void RegisterEventsForAllSegmentButtons ()
		{
			if (_segmentButtons == null || _segmentButtons.Count < 1)
				return;

			foreach (Button button in _segmentButtons)
			{
				button.Click += ButtonClicked;
			}
		}

		private void UnregisterEventsForAllSegmentButtons ()
		{
			if (_segmentButtons == null || _segmentButtons.Count < 1)
				return;

			foreach (Button button in _segmentButtons)
			{
				button.Click -= ButtonClicked;
			}
		}

		#endregion
	}
}
