/*
 * Extends the MvvmCross list view so that optional header and footer layouts and an optional
 * selected-item background can be set from XML attributes. The constructor inflates the templates
 * through the current binding context and picks the adapter: a ListViewWithSelectableItemsAdapter
 * when a selected background is given, otherwise a plain MvxAdapter. Header and footer are
 * attached on the first attach to the window, before the adapter is assigned. Item clicks are
 * mapped from list positions, which count headers, to item positions before the command runs and
 * the selection is updated.
 */
using System.Collections;
using System.Windows.Input;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

namespace Prinonor.Common.MvvmCross.Droid.Controls.ListView
{
    [Register("prinonor.common.mvvmcross.droid.controls.listview.ListViewWithHeaderAndFooter")]
    public class ListViewWithHeaderAndFooter : MvxListView
    {
        private readonly IMvxAdapter _adapter;
        private readonly View _listHeaderView;
        private readonly View _listFooterView;
        private bool _headerAndFooterAdded;

        /// <summary>
        /// Hides the base property so bindings reach the adapter created in the constructor, which
        /// only becomes the list's Adapter on attach.
        /// </summary>
        [MvxSetToNullAfterBinding]
        public new IEnumerable ItemsSource
        {
            get { return _adapter.ItemsSource; }
            set { _adapter.ItemsSource = value; }
        }

        public int CurrentlySelectedItemPosition
        {
            set
            {
                // Accepts 0 through Count inclusive and ignores any other value.
                if (value < 0 || value > Count)
                    return;

                // Highlighting only takes effect with the selectable adapter, but the list scrolls
                // either way.
                SelectItem(value);
                SmoothScrollToPosition(value);
            }
        }

        public ListViewWithHeaderAndFooter(Context context, IAttributeSet attrs)
            : base(context, attrs, null)
        {
            var bindingContext = MvxAndroidBindingContextHelpers.Current();
            var itemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
            var listHeaderTemplateId = MvxAttributeHelpers.ReadAttributeValue(context, attrs,
                Resource.Styleable.ListViewWithHeaderAndFooter,
                Resource.Styleable.ListViewWithHeaderAndFooter_listHeaderTemplate);
            var listFooterTemplateId = MvxAttributeHelpers.ReadAttributeValue(context, attrs,
                Resource.Styleable.ListViewWithHeaderAndFooter,
                Resource.Styleable.ListViewWithHeaderAndFooter_listFooterTemplate);
            var selectedItemBackgroundId = MvxAttributeHelpers.ReadAttributeValue(context, attrs,
                Resource.Styleable.ListViewWithHeaderAndFooter,
                Resource.Styleable.ListViewWithHeaderAndFooter_selectedListItemBackground);

            // The item template is inflated here only so its root background can serve as the
            // unselected background; a zero id gives null, and so a null unselected background.
            var itemTemplateView = itemTemplateId > 0
                ? bindingContext.BindingInflate(itemTemplateId, this, false)
                : null;
            _listHeaderView = listHeaderTemplateId > 0
                ? bindingContext.BindingInflate(listHeaderTemplateId, this, false)
                : null;
            _listFooterView = listFooterTemplateId > 0
                ? bindingContext.BindingInflate(listFooterTemplateId, this, false)
                : null;
            var selectedItemBackground = selectedItemBackgroundId > 0
                ? ContextCompat.GetDrawable(context, selectedItemBackgroundId)
                : null;

            _adapter = selectedItemBackground != null
                ? new ListViewWithSelectableItemsAdapter(context, itemTemplateView?.Background, selectedItemBackground)
                : new MvxAdapter(context);

            _adapter.ItemTemplateId = itemTemplateId;
        }

        protected override void OnAttachedToWindow()
        {
            // Header and footer are added once, before the adapter is first set, then the adapter
            // is set again on each attach.
            base.OnAttachedToWindow();

            if (!_headerAndFooterAdded)
            {
                if (_listHeaderView != null)
                    AddHeaderView(_listHeaderView, null, false);
                if (_listFooterView != null)
                    AddFooterView(_listFooterView, null, false);
                _headerAndFooterAdded = true;
            }

            Adapter = _adapter;
        }

        protected override void ExecuteCommandOnItem(ICommand command, int position)
        {
            if (command == null)
                return;

            if (_adapter == null)
                return;

            // Example: with one header, a tap at list position 3 maps to item 2 of ItemsSource.
            var adjustedPosition = position - HeaderViewsCount;
            var context = _adapter.GetRawItem(adjustedPosition);
            if (context == null)
                return;

            // The selection is updated even when the command refuses to run.
            if (command.CanExecute(context))
            {
                command.Execute(context);
            }

            SelectItem(adjustedPosition);
        }

        /// <summary>
        /// Only the selectable adapter tracks a selection; with a plain MvxAdapter this does
        /// nothing.
        /// </summary>
        private void SelectItem(int position)
        {
            var listViewAdapter = _adapter as ListViewWithSelectableItemsAdapter;
            if (listViewAdapter != null)
            {
                listViewAdapter.CurrentlySelectedItemPosition = position;
            }
        }
    }
}
