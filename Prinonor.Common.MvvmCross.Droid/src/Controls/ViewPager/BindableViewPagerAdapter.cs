/*
 * Supplies ViewPager pages from a bindable ItemsSource, much as MvvmCross list adapters do. Each
 * page is created fresh in InstantiateItem: the item at that position is bound to an
 * MvxListItemView built from the template id, or shown as plain text in a simple list item when
 * the id is zero. The adapter subscribes weakly to collection-change notifications and reports
 * every change through NotifyDataSetChanged; with ReloadAllOnDataSetChange set, GetItemPosition
 * returns PositionNone so all pages are rebuilt. Page clicks run the ItemClicked command when it
 * can execute, and otherwise raise ItemClick.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Platform.Platform;
using MvvmCross.Platform.WeakSubscription;

namespace Prinonor.Common.MvvmCross.Droid.Controls.ViewPager
{
    public class BindableViewPagerAdapter : PagerAdapter
    {
        protected readonly IMvxAndroidBindingContext BindingContext;
        private readonly Context _context;
        private int _itemTemplateId;

        private IEnumerable _itemsSource;
        public EventHandler ItemClick;

        private IDisposable _subscription;
        public bool ReloadAllOnDataSetChange;

        public BindableViewPagerAdapter(Context context)
        {
            _context = context;
            BindingContext = MvxAndroidBindingContextHelpers.Current();
            // The constructor must run where a binding context is current, such as during layout
            // inflation; otherwise it throws.
            if (BindingContext == null)
                throw new MvxException(
                    "BindableViewPagerAdapter can only be used within a Context which supports IMvxAndroidBindingContext");

            ReloadAllOnDataSetChange = true;
        }

        /// <summary>
        /// Leaves BindingContext and the context null and ReloadAllOnDataSetChange false.
        /// </summary>
        public BindableViewPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public ICommand ItemClicked { get; set; }

        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                // A null source is ignored, so the old items stay; an equal source is also ignored
                // and keeps its existing subscription.
                if (value == null || (_itemsSource != null && _itemsSource.Equals(value)))
                    return;

                // The previous subscription is disposed before switching, so changes in the old
                // collection stop refreshing the pager.
                if (_subscription != null)
                {
                    _subscription.Dispose();
                    _subscription = null;
                }

                _itemsSource = value;

                if (!(_itemsSource is IList))
                    MvxBindingTrace.Trace(MvxTraceLevel.Warning,
                        "Binding to IEnumerable rather than IList - this can be inefficient, especially for large lists");

                var newObservable = _itemsSource as INotifyCollectionChanged;
                if (newObservable != null)
                    _subscription = newObservable.WeakSubscribe(OnItemsSourceCollectionChanged);
                NotifyDataSetChanged();
            }
        }

        public int ItemTemplateId
        {
            get { return _itemTemplateId; }
            set
            {
                if (_itemTemplateId == value)
                    return;
                _itemTemplateId = value;
                // Without items there is nothing to redraw, so only the id is stored.
                if (_itemsSource != null)
                    NotifyDataSetChanged();
            }
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged();
        }

        private void PageClicked(object sender, EventArgs e)
        {
            var listItem = sender as IMvxListItemView;
            // The command wins only when the sender is a bound list item and the command can
            // execute; in every other case the plain ItemClick handler gets the click.
            if (listItem != null && ItemClicked != null && ItemClicked.CanExecute(listItem.DataContext))
            {
                ItemClicked.Execute(listItem.DataContext);
            }
            else
            {
                ItemClick?.Invoke(sender, e);
            }
        }

        public int GetPosition(object item)
        {
            return _itemsSource.GetPosition(item);
        }

        public object GetRawItem(int position)
        {
            return _itemsSource.ElementAt(position);
        }

        protected virtual View GetView(int position, View convertView, int templateId)
        {
            if (_itemsSource == null)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Error, "GetView called when ItemsSource is null");
                return null;
            }

            var dataContext = GetRawItem(position);

            var itemView = GetBindableView(convertView, dataContext, templateId);
            itemView.Tag = new Java.Lang.Integer(position);

            return itemView;
        }

        protected virtual View CreateSimpleView(object dataContext)
        {
            var view = BindingContext.LayoutInflaterHolder.LayoutInflater.Inflate(
                global::Android.Resource.Layout.SimpleListItem1, null);
            BindSimpleView(view, dataContext);
            return view;
        }

        protected virtual void BindSimpleView(View convertView, object dataContext)
        {
            var textView = convertView as TextView;
            if (textView != null)
            {
                // A null item shows as empty text.
                textView.Text = (dataContext ?? "").ToString();
            }
        }

        protected virtual View GetSimpleView(View convertView, object dataContext)
        {
            if (convertView == null)
                convertView = CreateSimpleView(dataContext);
            else
                BindSimpleView(convertView, dataContext);

            return convertView;
        }

        protected virtual MvxListItemView CreateBindableView(object dataContext, int templateId)
        {
            return new MvxListItemView(_context, BindingContext.LayoutInflaterHolder, dataContext, templateId);
        }

        protected virtual void BindBindableView(object dataContext, IMvxListItemView view)
        {
            view.DataContext = dataContext;
        }

        protected virtual View GetBindableView(View convertView, object dataContext)
        {
            return GetBindableView(convertView, dataContext, ItemTemplateId);
        }

        protected virtual View GetBindableView(View convertView, object dataContext, int templateId)
        {
            if (templateId == 0)
            {
                return GetSimpleView(convertView, dataContext);
            }

            var itemView = convertView as MvxListItemView;
            // A recycled view built from a different template is discarded so the new item gets
            // the right layout.
            if (itemView != null && itemView.TemplateId != templateId)
                itemView = null;

            if (itemView == null)
            {
                itemView = CreateBindableView(dataContext, templateId);
            }
            else
            {
                BindBindableView(dataContext, itemView);
            }

            // Removing before adding keeps exactly one click handler on a reused view.
            itemView.Click -= PageClicked;
            itemView.Click += PageClicked;

            return itemView;
        }

        public override int Count
        {
            // Zero while ItemsSource is null.
            get { return _itemsSource?.Count() ?? 0; }
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            // Each page is built from a null convert view, so no view is reused; a template id of
            // zero or below falls back to 0, the simple text view.
            var view = GetView(position, null,
                ItemTemplateId > 0 ? ItemTemplateId : 0);
            container.AddView(view);
            return view;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object obj)
        {
            // Each page view belongs to the pager only from InstantiateItem until here, so it is
            // removed and disposed.
            var view = (View) obj;
            container.RemoveView(view);
            view.Dispose();
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object keyObject)
        {
            // InstantiateItem returns the page view itself as its key, so comparing identity is
            // enough.
            return view == keyObject;
        }

        public override int GetItemPosition(Java.Lang.Object obj)
        {
            // PositionNone tells the pager that every page is gone, so after each
            // NotifyDataSetChanged all pages are destroyed and instantiated again.
            if (ReloadAllOnDataSetChange)
                return PositionNone;

            return base.GetItemPosition(obj);
        }
    }
}
