/*
 * Provides a ViewPager whose adapter is created from a type parameter and fed an ItemsSource and
 * item template through bindings, with a non-generic subclass using BindableViewPagerAdapter. The
 * constructor builds the adapter by reflection and reads the item template id from XML.
 * CurrentPageIndex is kept in step both ways: setting it moves the pager, and scrolling updates
 * it, each raising CurrentPageIndexChanged. The ItemClicked command is handed to the adapter while
 * the view is attached and cleared on detach.
 */
using System.Collections;
using System;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Platform.Droid.Platform;

namespace Prinonor.Common.MvvmCross.Droid.Controls.ViewPager
{
    [Register("prinonor.common.mvvmcross.droid.controls.viewpager.BindableViewPager")]
    public class BindableViewPager : BindableViewPager<BindableViewPagerAdapter>
    {
        public BindableViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected BindableViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    public class BindableViewPager<TAdapter> : Android.Support.V4.View.ViewPager where TAdapter : BindableViewPagerAdapter
    {
        public new TAdapter Adapter
        {
            get { return base.Adapter as TAdapter; }
            set
            {
                var oldAdapter = Adapter;
                if (oldAdapter == value) return;

                // When one adapter replaces another, the new one takes over the old one's template
                // and items, so swapping adapters keeps the pages.
                if (oldAdapter != null && value != null)
                {
                    value.ItemTemplateId = oldAdapter.ItemTemplateId;
                    value.ItemsSource = oldAdapter.ItemsSource;
                }

                base.Adapter = value;
            }
        }

        public event EventHandler CurrentPageIndexChanged;
        private int _currentPageIndex;

        public int CurrentPageIndex
        {
            get { return _currentPageIndex; }
            set
            {
                _currentPageIndex = value;
                SetCurrentItem(_currentPageIndex, CurrentPageIndexSmoothScroll);

                // The event is raised on every set, even when the value is unchanged.
                if (CurrentPageIndexChanged != null)
                {
                    CurrentPageIndexChanged(this, EventArgs.Empty);
                }
            }
        }

        public virtual IEnumerable ItemsSource
        {
            get { return Adapter.ItemsSource; }
            set
            {
                Adapter.ItemsSource = value;
                // Resets to the first page even when the adapter ignored the value as null or
                // already set.
                CurrentPageIndex = 0;
            }
        }

        public int ItemTemplateId
        {
            get { return Adapter.ItemTemplateId; }
            set { Adapter.ItemTemplateId = value; }
        }

        public ICommand ItemClicked { get; set; }

        public bool CurrentPageIndexSmoothScroll { get; set; } = true;

        public BindableViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // TAdapter needs a public constructor taking a Context, or Activator throws while the
            // view is inflated.
            var adapter = (TAdapter) Activator.CreateInstance(typeof(TAdapter), context);
            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            adapter.ItemTemplateId = itemTemplateId;
            Adapter = adapter;
        }

        protected BindableViewPager(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            var adapter = Adapter;
            if (adapter == null) return;

            // The command is copied here, so a binding that changes ItemClicked after attach only
            // reaches the adapter on the next attach.
            adapter.ItemClicked = ItemClicked;
        }

        protected override void OnDetachedFromWindow()
        {
            // Clearing it on detach drops the adapter's reference to the bound command.
            var adapter = Adapter;
            if (adapter != null)
                adapter.ItemClicked = null;

            base.OnDetachedFromWindow();
        }

        /// <summary>
        /// Tracks scrolling so the index follows the pager's current item, and raises the event only
        /// when the position actually changes.
        /// </summary>
        protected override void OnPageScrolled(int position, float offset, int offsetPixels)
        {
            base.OnPageScrolled(position, offset, offsetPixels);

            if (_currentPageIndex != CurrentItem)
            {
                _currentPageIndex = CurrentItem;

                if (CurrentPageIndexChanged != null)
                {
                    CurrentPageIndexChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
