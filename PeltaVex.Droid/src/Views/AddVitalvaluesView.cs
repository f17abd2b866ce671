/*
 * Shows a form for entering one client's vital values and keeps each numeric field to a fixed
 * pattern while the user types. OnCreate binds the action bar title and the date field to the view
 * model, then attaches one nested IInputFilter to each numeric field. Each filter appends the
 * inserted text to the field's current text and accepts the edit only when that candidate matches
 * its regular expression; any deletion clears the whole field. The pulse, blood pressure and blood
 * sugar filters also turn the field red when the parsed candidate lies outside a fixed range, and
 * black otherwise. Saving and leaving go through the view model, from the checkmark menu item, the
 * Home button or the back key.
 */
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Prinonor.Common.MvvmCross.Droid.Messages;
using MvvmCross.Binding.BindingContext;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services.Interfaces;
using PeltaVex.Core.ViewModels;
using PeltaVex.Droid.Helper;
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using static Android.App.DatePickerDialog;

namespace PeltaVex.Droid.Views
{
    /// <summary>
    /// Activity hosting the form; the base class receives the layout through LayoutResourceId and
    /// supplies the action bar whose title is bound below.
    /// </summary>
    [Activity(Theme = "@style/Theme.AppCompat", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AddVitalvaluesView : BaseViewWithActionBar<AddVitalvaluesViewModel>
    {

        /// <summary>
        /// Date field, made non-focusable in OnCreate so the soft keyboard cannot edit it directly;
        /// its text is bound to the view model's Date.
        /// </summary>
        EditText _datePickerText;

        protected override int LayoutResourceId => Resource.Layout.VitalvaluesAddPage;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _datePickerText = FindViewById<EditText>(Resource.Id.AddVitalvaluesPage_Date);
            _datePickerText.Focusable = false;

            // Hands the field, the localised done and cancel labels and this activity to the
            // shared picker helper; the labels come from ViewModel.TextSource, so the view model
            // must already be available at this point.
            DateTimePicker.ShowDateTimePicker(_datePickerText, ViewModel.TextSource.GetText("dialog_done"), ViewModel.TextSource.GetText("dialog_cancel"), this, false);


            // The title follows the current client's name and the date text follows Date; none of
            // these bindings take effect until Apply runs.
            var bindingSet = this.CreateBindingSet<AddVitalvaluesView, AddVitalvaluesViewModel>();
            bindingSet.Bind(this).For(p => p.ActionBarTitle).To(vm => vm.CurrentClient.FullnameWithComma);
            bindingSet.Bind(_datePickerText).To(vm => vm.Date);
            bindingSet.Apply();

            //Puls
            var _editTextPuls = FindViewById<EditText>(Resource.Id.AddVitalvaluesPage_Puls);
            // Each filter keeps a reference to the same EditText so it can clear or recolour it;
            // SetFilters replaces any filters the layout declared.
            _editTextPuls.SetFilters(new IInputFilter[] { new PulsFilter(_editTextPuls) });

            //Temperatur
            var _editTextTemp = FindViewById<EditText>(Resource.Id.AddVitalvaluesPage_BodyTemperature);
            _editTextTemp.SetFilters(new IInputFilter[] { new TemperaturFilter(_editTextTemp) });

            //Blutdruck Systole
            var _editTextBloodSys = FindViewById<EditText>(Resource.Id.AddVitalvaluesPage_Bloodpressure_Sys);
            _editTextBloodSys.SetFilters(new IInputFilter[] { new BlutdruckSysFilter(_editTextBloodSys) });

            //Blutdruck Diastole
            var _editTextBloodDia = FindViewById<EditText>(Resource.Id.AddVitalvaluesPage_Bloodpressure_Dia);
            _editTextBloodDia.SetFilters(new IInputFilter[] { new BlutdruckDiaFilter(_editTextBloodDia) });

            //Blutzucker
            var _editTextBloodSugar = FindViewById<EditText>(Resource.Id.AddVitalvaluesPage_BloodSugar);
            _editTextBloodSugar.SetFilters(new IInputFilter[] { new BlutzuckerFilter(_editTextBloodSugar) });

            //Gewicht
            var _editTextHeight = FindViewById<EditText>(Resource.Id.AddVitalvaluesPage_Weight);
            // _editTextHeight holds the field found by the Weight id and gets the weight filter,
            // while _editTextWeight below holds the Height field; go by the resource ids, not the
            // variable names.
            _editTextHeight.SetFilters(new IInputFilter[] { new GewichtFilter(_editTextHeight) });


            //Größe
            var _editTextWeight = FindViewById<EditText>(Resource.Id.AddVitalvaluesPage_Height);
            _editTextWeight.SetFilters(new IInputFilter[] { new GroesseFilter(_editTextWeight) });


        }

        public override void OnBackPressed()
        {
            // The base implementation is not called, so the back key alone does not finish the
            // activity; leaving is left to BackPressedDialog.
            ViewModel.BackPressedDialog();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Uses the checkmark menu with a localised add title, always shown as an action-bar
            // button rather than in the overflow.
            MenuInflater.Inflate(Resource.Menu.checkmark_menu, menu);
            var titleOption = menu.FindItem(Resource.Id.checkmarkMenu);
            titleOption.SetTitle(ViewModel.TextSource.GetText("addvitalvaluessettings_add"));
            titleOption.SetShowAsAction(ShowAsAction.Always);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            // The checkmark saves through the view model and Home takes the same path as the back
            // key; both return true to mark the item handled, anything else goes to the base
            // class.
            switch (item.ItemId)
            {
                case Resource.Id.checkmarkMenu:

                    ViewModel.AddVitalvalues();
                    return true;

                case Android.Resource.Id.Home:

                    ViewModel.BackPressedDialog();
                    return true;

            }

            return base.OnOptionsItemSelected(item);
        }

        #region filter

        /// <summary>
        /// Pulse field: one to three digits, no decimal point; red below 50 or above 100.
        /// </summary>
        class PulsFilter : Java.Lang.Object, IInputFilter
        {
            /// <summary>
            /// Scratch state that each FilterFormatted call overwrites; no value is carried from
            /// one call to the next.
            /// </summary>
            private int _data = 0;
            private string _textData = null;
            private bool _isParsable = false;
            private readonly string _regex = "^\\d{1,3}$";
            private readonly EditText _editText;

            public PulsFilter(EditText _editText)
            {
                this._editText = _editText;
            }
            public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                // The candidate is the current text with the inserted text appended at the end,
                // ignoring the dstart and dend positions. Example: field "7", typing "2" gives
                // "72".
                _textData = dest.ToString() + source.ToString();

                // An empty source with a non-empty dest is a deletion; instead of removing only
                // the affected characters, the whole field is emptied and the empty return drops
                // the replacement.
                if (string.IsNullOrEmpty(source.ToString()) && !string.IsNullOrEmpty(dest.ToString()))
                {
                    _editText.Text = "";
                    return new Java.Lang.String(string.Empty);
                }

                // Returning null keeps the inserted text unchanged, while the empty string
                // returned below rejects it. Example: "12" plus "3" gives "123", which matches and
                // turns red; "1234" fails ^\d{1,3}$ and the field stays "123".
                if (Regex.IsMatch(_textData.ToString(), _regex))
                {
                    _isParsable = int.TryParse(_textData.ToString(), out _data);
                    if (_isParsable)
                    {
                        // The colour is set from the candidate before Android applies the edit.
                        SetColorText(_editText, _data);
                    }
                    return null;
                }

                return new Java.Lang.String(string.Empty);
            }

            private void SetColorText(EditText editText, int data)
            {
                // Both bounds are exclusive, so 50 and 100 stay black; the single | evaluates both
                // sides but gives the same result as ||.
                if ((data < 50) | (data > 100))
                {
                    editText.SetTextColor(Android.Graphics.Color.Red);
                }
                else
                {
                    editText.SetTextColor(Android.Graphics.Color.Black);
                }
            }
        }

        /// <summary>
        /// Temperature field: one or two digits, optionally a dot and at most one digit after it;
        /// no colouring.
        /// </summary>
        class TemperaturFilter : Java.Lang.Object, IInputFilter
        {
            EditText editText;
            string textData;

            /// <summary>
            /// The middle alternative allows a trailing dot so "37." can be typed on the way to
            /// "37.5"; "37.55" and "375" are rejected.
            /// </summary>
            string regex = @"(^\d{1,2}$)|(^(\d{1,2})(\.{1})$)|(^(\d{1,2})(\.{1})(\d{1})$)";

            public TemperaturFilter(EditText _editText)
            {
                editText = _editText;
            }

            public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                textData = dest.ToString() + source.ToString();

                if (string.IsNullOrEmpty(source.ToString()) && !string.IsNullOrEmpty(dest.ToString()))
                {
                    editText.Text = "";
                    return new Java.Lang.String(string.Empty);
                }

                if (Regex.IsMatch(textData.ToString(), regex))
                {
                    return null;
                }

                return new Java.Lang.String(string.Empty);
            }
        }

        /// <summary>
        /// Systolic blood pressure: one to three digits with one optional decimal; red below 100 or
        /// above 160.
        /// </summary>
        class BlutdruckSysFilter : Java.Lang.Object, IInputFilter
        {
            private double data = 0;
            private string textData = null;
            private bool isParsable = false;
            private EditText editText;
            string regex = @"(^\d{1,3}$)|(^(\d{1,3})(\.{1})$)|(^(\d{1,3})(\.{1})(\d{1})$)";

            public BlutdruckSysFilter(EditText _editText)
            {
                editText = _editText;
            }

            public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                textData = dest.ToString() + source.ToString();

                if (string.IsNullOrEmpty(source.ToString()) && !string.IsNullOrEmpty(dest.ToString()))
                {
                    editText.Text = "";
                    return new Java.Lang.String(string.Empty);
                }

                if (Regex.IsMatch(textData.ToString(), regex))
                {
                    // Invariant culture makes the dot the decimal separator whatever the device
                    // locale, matching the dot the regex allows.
                    isParsable = double.TryParse(textData.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out data);

                    if (isParsable)
                    {
                        SetColorText(editText, data);
                    }
                    return null;
                }


                return new Java.Lang.String(string.Empty);
            }

            private void SetColorText(EditText editText, double data)
            {
                // Example: typing "125" gives candidates 1, 12 and 125, so the field is red until
                // the third digit lands in range.
                if ((data < 100) | (data > 160))
                {
                    editText.SetTextColor(Android.Graphics.Color.Red);
                }
                else
                {
                    editText.SetTextColor(Android.Graphics.Color.Black);
                }
            }
        }

        /// <summary>
        /// Diastolic blood pressure: same pattern and parsing as the systolic filter, with the
        /// range 50 to 100.
        /// </summary>
        class BlutdruckDiaFilter : Java.Lang.Object, IInputFilter
        {
            private double data = 0;
            private string textData = null;
            private bool isParsable = false;
            private EditText editText;
            string regex = @"(^\d{1,3}$)|(^(\d{1,3})(\.{1})$)|(^(\d{1,3})(\.{1})(\d{1})$)";
            public BlutdruckDiaFilter(EditText _editText)
            {
                editText = _editText;
            }

            public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                textData = dest.ToString() + source.ToString();

                if (string.IsNullOrEmpty(source.ToString()) && !string.IsNullOrEmpty(dest.ToString()))
                {
                    editText.Text = "";
                    return new Java.Lang.String(string.Empty);
                }

                if (Regex.IsMatch(textData.ToString(), regex))
                {
                    isParsable = double.TryParse(textData.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out data);
                    if (isParsable)
                    {
                        SetColorText(editText, data);
                    }
                    return null;
                }


                return new Java.Lang.String(string.Empty);
            }

            private void SetColorText(EditText editText, double data)
            {
                // Exclusive bounds: 50 and 100 stay black, 49.9 and 100.1 turn red.
                if ((data < 50) | (data > 100))
                {
                    editText.SetTextColor(Android.Graphics.Color.Red);
                }
                else
                {
                    editText.SetTextColor(Android.Graphics.Color.Black);
                }
            }
        }

        /// <summary>
        /// Blood sugar: one or two digits with one optional decimal; red below 4 or above 20.
        /// </summary>
        class BlutzuckerFilter : Java.Lang.Object, IInputFilter
        {
            private double data = 0;
            private string textData = null;
            private bool isParsable = false;
            private EditText editText;
            string regex = @"(^\d{1,2}$)|(^(\d{1,2})(\.{1})$)|(^(\d{1,2})(\.{1})(\d{1})$)";
            public BlutzuckerFilter(EditText _editText)
            {
                editText = _editText;
            }

            public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                textData = dest.ToString() + source.ToString();

                if (string.IsNullOrEmpty(source.ToString()) && !string.IsNullOrEmpty(dest.ToString()))
                {
                    editText.Text = "";
                    return new Java.Lang.String(string.Empty);
                }

                if (Regex.IsMatch(textData.ToString(), regex))
                {
                    isParsable = double.TryParse(textData.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out data);
                    if (isParsable)
                    {
                        SetColorText(editText, data);
                    }
                    return null;
                }


                return new Java.Lang.String(string.Empty);
            }

            private void SetColorText(EditText editText, double data)
            {
                // Example: "5.5" and "12.4" are black, "3" and "25" are red; three digits never
                // reach this point because the regex rejects them.
                if ((data < 4) | (data > 20))
                {
                    editText.SetTextColor(Android.Graphics.Color.Red);
                }
                else
                {
                    editText.SetTextColor(Android.Graphics.Color.Black);
                }
            }
        }

        /// <summary>
        /// Weight field: same pattern as the blood pressure filters, so up to 999.9; no colouring.
        /// </summary>
        class GewichtFilter : Java.Lang.Object, IInputFilter
        {
            EditText editText;
            string textData;
            string regex = @"(^\d{1,3}$)|(^(\d{1,3})(\.{1})$)|(^(\d{1,3})(\.{1})(\d{1})$)";
            public GewichtFilter(EditText _editText)
            {
                editText = _editText;
            }

            public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                textData = dest.ToString() + source.ToString();

                if (string.IsNullOrEmpty(source.ToString()) && !string.IsNullOrEmpty(dest.ToString()))
                {
                    editText.Text = "";
                    return new Java.Lang.String(string.Empty);
                }

                if (Regex.IsMatch(textData.ToString(), regex))
                {
                    return null;
                }
                return new Java.Lang.String(string.Empty);
            }
        }

        /// <summary>
        /// Height field: whole numbers of one to three digits, no decimal point accepted; no
        /// colouring.
        /// </summary>
        class GroesseFilter : Java.Lang.Object, IInputFilter
        {
            EditText editText;
            string textData;
            string regex = @"^\d{1,3}$";
            public GroesseFilter(EditText _editText)
            {
                editText = _editText;
            }

            public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                textData = dest.ToString() + source.ToString();

                if (string.IsNullOrEmpty(source.ToString()) && !string.IsNullOrEmpty(dest.ToString()))
                {
                    // As in every filter here, a deletion empties the field rather than removing
                    // one character.
                    editText.Text = "";
                    return new Java.Lang.String(string.Empty);
                }

                if (Regex.IsMatch(textData.ToString(), regex))
                {
                    return null;
                }
                return new Java.Lang.String(string.Empty);
            }
        }

        #endregion
    }

}
