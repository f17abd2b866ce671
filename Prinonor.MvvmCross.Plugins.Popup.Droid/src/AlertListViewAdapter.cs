/*
 * Supplies the rows of a popup alert list on Android from a caller-supplied list of items. When a
 * custom-view factory is given, each row comes from it. Otherwise each row is a new white
 * RelativeLayout holding a padded TextView, size 18, with the item's Text. Item ids are positions,
 * and Address gives typed access to the items because GetItem returns null.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Util;

namespace Prinonor.MvvmCross.Plugins.Popup.Droid
{
    public class AlertListViewAdapter<T> : BaseAdapter where T : IAlertListItem
    {
        Context _context;
        List<T> _address;
        Func<T, object> _getCustomView { get; set; }

        public AlertListViewAdapter(Context context, List<T> address, Func<T, object> getCustomView)
        {
            _context = context;
            _address = address;
            _getCustomView = getCustomView;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (_getCustomView != null)
            {
                // The factory's result is cast straight to View, so returning any other type
                // throws InvalidCastException.
                return (View)_getCustomView(_address[position]);
            }

            return GetSimpleView(position);
        }

        private View GetSimpleView(int position)
        {
            // This is the large main container
            var layout = new RelativeLayout(_context);
            layout.SetBackgroundColor(Color.White);

            var textView = new TextView(_context)
            {
                Text = _address[position].Text,
                TextSize = 18
            };
            textView.SetPadding(20, 20, 20, 20);

            layout.AddView(textView);
            return layout;
        }

        public override int Count
        {
            get { return _address.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// Reads the backing list directly, so an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public T Address(int index)
        {
            return _address[index];
        }
    }
}
