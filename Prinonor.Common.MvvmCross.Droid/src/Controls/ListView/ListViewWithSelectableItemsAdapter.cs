/*
 * Extends MvxAdapter to highlight one item: each row's first child gets the selected background
 * when its position equals the stored selection, otherwise the unselected one, and changing the
 * selection redraws every row.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using MvvmCross.Binding.Droid.Views;

namespace Prinonor.Common.MvvmCross.Droid.Controls.ListView
{
    public class ListViewWithSelectableItemsAdapter : MvxAdapter
    {
        /// <summary>
        /// Starts at 0, so the first item is highlighted until another position is set.
        /// </summary>
        private int _currentlySelectedItemPosition;
        private readonly Drawable _unselectedItemBackground;
        private readonly Drawable _selectedItemBackground;

        public int CurrentlySelectedItemPosition
        {
            set
            {
                _currentlySelectedItemPosition = value;
                NotifyDataSetChanged();
            }
        }

        public ListViewWithSelectableItemsAdapter(Context context, Drawable unselectedItemBackground,
            Drawable selectedItemBackground) : base(context)
        {
            _unselectedItemBackground = unselectedItemBackground;
            _selectedItemBackground = selectedItemBackground;
        }

        protected override View GetView(int position, View convertView, ViewGroup parent, int templateId)
        {
            var newView = base.GetView(position, convertView, parent, templateId);

            var viewGroup = newView as ViewGroup;
            // Rows that are not a ViewGroup, or that have no children, keep their background
            // untouched.
            if (viewGroup != null && viewGroup.ChildCount > 0)
            {
                viewGroup.GetChildAt(0).Background = _currentlySelectedItemPosition == position
                    ? _selectedItemBackground
                    : _unselectedItemBackground;
            }

            return newView;
        }
    }
}
