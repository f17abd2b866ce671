/*
 * Android activity, locked to portrait, for entering a new record whose time is picked through a
 * date-time picker. OnCreate makes the date field non-focusable, attaches the picker to it, then
 * binds the action bar title to the client's name and the field to Falltime. Hardware back and the
 * toolbar home arrow both go to the view model's back dialog, and the single menu action hands the
 * add step to the view model.
 */
using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.BindingContext;
using AndroidX.ViewPager2.Widget;
using PeltaVex.Core.ViewModels;
using PeltaVex.Core.Models;
using Microsoft.Extensions.Logging;

namespace PeltaVex.Droid.Views
{
    [Activity(Theme = "@style/Theme.AppCompat", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AddFallprotocolView : BaseViewWithActionBar<AddFallprotocolViewModel>
    {
        private EditText _datePickerText;

        /// <summary>
        /// The base method is not called, so the activity never closes on its own here; leaving
        /// depends on what BackPressedDialog does.
        /// </summary>
        public override void OnBackPressed()
        {
            ViewModel.BackPressedDialog();
        }
        protected override int LayoutResourceId => Resource.Layout.AddFallprotocolView;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _datePickerText = FindViewById<EditText>(Resource.Id.EditTextDate);
            // Stops the keyboard from opening on tap, so the picker is the way to fill the field.
            _datePickerText.Focusable = false;

            Helper.DateTimePicker.ShowDateTimePicker(_datePickerText, ViewModel.TextSource.GetText("dialog_done"), ViewModel.TextSource.GetText("dialog_cancel"), this, false);

            var set = this.CreateBindingSet<AddFallprotocolView, AddFallprotocolViewModel>();

            set.Bind(this)
                .For(p => p.ActionBarTitle)
                .To(vm => vm.CurrentClient.FullnameWithComma);

            set.Bind(_datePickerText).To(vm => vm.Falltime);

            // Bindings declared on the set take effect only once applied.
            set.Apply();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.minimal_top_menu, menu);

            var saveItem = menu.FindItem(Resource.Id.MenuItemContinue);
            saveItem.SetTitle(ViewModel.TextSource.GetText("addvitalvaluessettings_add"));
            // Keeps the add action visible in the action bar instead of moving it to the overflow
            // menu.
            saveItem.SetShowAsAction(ShowAsAction.Always);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The toolbar up arrow takes the same route as the hardware back button.
                case Android.Resource.Id.Home:
                    ViewModel.BackPressedDialog();
                    return true;

                case Resource.Id.MenuItemContinue:
                    ViewModel.AddFallprotocol();
                    return true;
            }

            // Any other item is left to the default handling.
            return base.OnOptionsItemSelected(item);
        }
    }
}
