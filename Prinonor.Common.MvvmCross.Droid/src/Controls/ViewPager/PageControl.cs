/*
 * Draws a row of dots as a page indicator for a BindableViewPager, one dot per page, with the
 * current page in the active color. On attach, the pager is found by an id from XML, searched
 * under the topmost parent view. Its CurrentPageIndexChanged event and every layout pass refresh
 * the page count and current index before a redraw. Dot size, spacing and colors come from XML
 * attributes with defaults.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Prinonor.Common.MvvmCross.Droid.Extensions;
using Java.Lang;
using Math = System.Math;

namespace Prinonor.Common.MvvmCross.Droid.Controls.ViewPager
{
    [Register("prinonor.common.mvvmcross.droid.controls.viewpager.PageControl")]
    public class PageControl : PageControl<BindableViewPagerAdapter>
    {
        public PageControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PageControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class PageControl<TViewPagerAdapter> : View where TViewPagerAdapter : BindableViewPagerAdapter
    {
        private const float DefaultDistanceBetweenDotsToDotWidthProportion = 2;
        private const float DefaultDotWidthToViewHeightProportion = 0.9f;
        private static readonly Color DefaultActiveDotColor = Color.DarkGray;
        private static readonly Color DefaultInactiveDotsColor = Color.White;

        private readonly int _viewPagerId;
        private BindableViewPager<TViewPagerAdapter> _viewPager;

        private int _numberOfPages;
        private int _currentPage;

        private readonly Color _activeDotColor;
        private readonly Color _inactiveDotsColor;

        private readonly float _distanceBetweenDotsToDotWidthProportion;
        private readonly float _dotWidthToViewHeightProportion;

        public PageControl(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            var typeArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.PageControl);
            _viewPagerId = typeArray.GetResourceId(Resource.Styleable.PageControl_correspondingViewPagerId, 0);
            _activeDotColor =
                typeArray.GetColor(Resource.Styleable.PageControl_activeDotColor,
                    DefaultActiveDotColor.ToArgb());
            _inactiveDotsColor =
                typeArray.GetColor(Resource.Styleable.PageControl_inactiveDotsColor,
                    DefaultInactiveDotsColor.ToArgb());
            _distanceBetweenDotsToDotWidthProportion =
                typeArray.GetFloat(Resource.Styleable.PageControl_distanceBetweenDotsToDotWidthProportion,
                    DefaultDistanceBetweenDotsToDotWidthProportion);
            _dotWidthToViewHeightProportion =
                typeArray.GetFloat(
                    Resource.Styleable.PageControl_dotWidthToViewHeightProportion,
                    DefaultDotWidthToViewHeightProportion);
            // Clamps the dot width to between 1% and 100% of the view height.
            _dotWidthToViewHeightProportion = Math.Max(0.01f, _dotWidthToViewHeightProportion);
            _dotWidthToViewHeightProportion = Math.Min(1, _dotWidthToViewHeightProportion);
        }

        public PageControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            var parentView = this.GetTopmostParentView();
            if (parentView == null)
                return;

            _viewPager = parentView.FindViewById<BindableViewPager<TViewPagerAdapter>>(_viewPagerId);

            if (_viewPager == null)
                return;

            // Subscribed on each attach and removed on detach, so the handler is registered at
            // most once.
            _viewPager.CurrentPageIndexChanged += ViewPagerCurrentPageIndexChanged;
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            // Refreshing on every layout picks up the pager's state even before it has raised any
            // event; this returns early while no pager was found.
            ViewPagerCurrentPageIndexChanged(_viewPager, EventArgs.Empty);
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            // Unsubscribing keeps the pager from calling into, and holding on to, a detached
            // indicator.
            if (_viewPager != null)
                _viewPager.CurrentPageIndexChanged -= ViewPagerCurrentPageIndexChanged;
        }

        private void ViewPagerCurrentPageIndexChanged(object sender, EventArgs e)
        {
            if (_viewPager == null)
                return;

            // The page count comes from the adapter; it is 0 when there is no adapter, and then
            // nothing is drawn.
            _numberOfPages = (_viewPager.Adapter as PagerAdapter)?.Count ?? 0;
            _currentPage = _viewPager.CurrentPageIndex;

            Invalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            // The paints are built on each draw from the colors read in the constructor.
            var activeDotPaint = new Paint
            {
                Color = _activeDotColor,
                AntiAlias = true
            };
            activeDotPaint.SetStyle(Paint.Style.Fill);

            var inactiveDotsPaint = new Paint
            {
                Color = _inactiveDotsColor,
                AntiAlias = true
            };
            inactiveDotsPaint.SetStyle(Paint.Style.Fill);

            // Dot width is the smaller of the height-based size and an even share of the width:
            // with width 300, height 20, four pages and the defaults, min(0.9*20, 300/5/3) = 18,
            // so the dots are 18 wide and 36 apart.
            var dotWidth = Math.Min(_dotWidthToViewHeightProportion*canvas.Height,
                ((float) canvas.Width/(_numberOfPages + 1))/(_distanceBetweenDotsToDotWidthProportion + 1));
            var distanceBetweenDots = _distanceBetweenDotsToDotWidthProportion*dotWidth;

            // The first center is shifted left by half the span of all centers so the row is
            // centered; continuing the example, 150 - 0.5*3*54 = 69, which gives centers at 69,
            // 123, 177 and 231.
            var xCenter = 0.5f*canvas.Width -
                          0.5f*(_numberOfPages - 1)*(distanceBetweenDots + dotWidth);
            var yCenter = 0.5f*canvas.Height;

            // A current index outside 0 to count - 1 leaves every dot inactive.
            for (var i = 0; i < _numberOfPages; i++)
            {
                canvas.DrawCircle(xCenter, yCenter, 0.5f*dotWidth,
                    i == _currentPage ? activeDotPaint : inactiveDotsPaint);
                xCenter += distanceBetweenDots + dotWidth;
            }
        }
    }
}
