/*
 * A scroll view that pins a header, and the system tabs view if present, once a stopper view has
 * scrolled up to the bottom of the action bar. Attributes give the IDs of the content, header and
 * stopper views; after inflation the header, tabs and content are collected into _views. On each
 * scroll, once the stopper's top minus the scroll offset and action bar height reaches zero or
 * less, every collected view except the content is translated down by the overshoot so it stays in
 * place, and at offset zero all translations reset.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Prinonor.Common.MvvmCross.Droid.Controls
{
	[Register ("prinonor.common.mvvmcross.droid.controls.StopScroller")]
	public class StopScroller : ScrollView
	{
		/// <summary>
		/// Action bar height in pixels, or 0 when the theme defines none.
		/// </summary>
		private int _actionBarHeight;

		private int _scrollViewContentId;
		private int _scrollViewHeaderId;
		private int _scrollViewStopperId;
		private readonly List<View> _views = new List<View>();

		public StopScroller (Context context, IAttributeSet attrs, int defStyle)
			: base (context, attrs, defStyle)
		{
			GetActionBarHeight (context);
			ApplyAttributes (attrs);
		}

		public StopScroller (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
			GetActionBarHeight (context);
			ApplyAttributes (attrs);
		}

		public StopScroller (Context context)
			: base (context)
		{
			// Without attributes the three view IDs stay 0.
			GetActionBarHeight (context);
		}

		private void ApplyAttributes (IAttributeSet attrs)
		{
			TypedArray a = Context.ObtainStyledAttributes (attrs, Resource.Styleable.StopScroller);
			// Each ID is read only when set, so a missing attribute leaves 0.
			if (a.HasValue (Resource.Styleable.StopScroller_scrollViewContentId))
				_scrollViewContentId = a.GetResourceId (Resource.Styleable.StopScroller_scrollViewContentId, 0);

			if (a.HasValue (Resource.Styleable.StopScroller_scrollViewHeaderId))
				_scrollViewHeaderId = a.GetResourceId (Resource.Styleable.StopScroller_scrollViewHeaderId, 0);

			if (a.HasValue (Resource.Styleable.StopScroller_scrollViewStopperId))
				_scrollViewStopperId = a.GetResourceId (Resource.Styleable.StopScroller_scrollViewStopperId, 0);
		}

		private void GetActionBarHeight (Context context)
		{
			TypedValue tv = new TypedValue ();
			if (context.Theme.ResolveAttribute (Android.Resource.Attribute.ActionBarSize, tv, true))
			{
				// The theme's dimension is converted to whole pixels for this display.
				_actionBarHeight = TypedValue.ComplexToDimensionPixelSize (tv.Data, context.Resources.DisplayMetrics);
			}
			else
				_actionBarHeight = 0;
		}

		protected override void OnFinishInflate ()
		{
			base.OnFinishInflate ();

			InitViews ();
		}

		private void InitViews ()
		{
			// Any of these can be null; OnScrollChanged skips null entries.
			View scrollViewHeader = FindViewById (_scrollViewHeaderId);
			View actionbarOverlay = FindViewById (Android.Resource.Id.Tabs);
			View scrollViewContent = FindViewById (_scrollViewContentId);
			_views.Add (scrollViewHeader);

			if (actionbarOverlay != null)
			{
				_views.Add (actionbarOverlay);
			}

			_views.Add (scrollViewContent);
		}

		protected override void OnScrollChanged (int l, int t, int oldl, int oldt)
		{
			// The base handler is called only for positive offsets.
			if (t > 0)
				base.OnScrollChanged (l, t, oldl, oldt);

			View scrollViewContent = FindViewById (_scrollViewContentId);
			View stopper = FindViewById (_scrollViewStopperId);
			// Example: stopper top 600 and action bar 100 means pinning starts at t >= 500; at t =
			// 550 each pinned view gets TranslationY 50, cancelling the 50 px scrolled past.
			bool reachedTop = stopper != null && stopper.Top - (t + _actionBarHeight) <= 0;

			for (int i = 0; i < _views.Count; i++)
			{
				View viewToScroll = _views [i];

				if (viewToScroll != null)
				{
					if (reachedTop)
					{
						// The content is never translated, so it keeps scrolling normally under
						// the pinned views.
						if (viewToScroll != scrollViewContent)
						{
							viewToScroll.TranslationY = t - stopper.Top + _actionBarHeight;
						}
					}

					// At the top every collected view, content included, returns to its
					// untranslated position.
					if (t <= 0)
						viewToScroll.TranslationY = 0;
				}
			}
		}

		public void TabChanged ()
		{
			// Jumping to the top triggers OnScrollChanged with t = 0 when the position changes,
			// which clears the pinned translations.
			ScrollTo (0, 0);
		}
	}
}
