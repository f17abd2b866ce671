/*
 * A one-line text field that shows a date as day.month.year and opens a date dialog instead of
 * taking typed input. The constructor makes the control its own click and focus listener, reads
 * the start date and a no-future flag from the layout attributes, and turns off focusability.
 * ShowDatePicker first parses the current text back into the year, month and day fields, so the
 * dialog opens on the date already shown, and hands a CustomDatePicker built around this control
 * to the dialog as its listener. UpdateLabel writes a Calendar's date into the text.
 */
using System;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Text;
using Java.Util;
using Android.Runtime;

namespace Prinonor.Common.MvvmCross.Droid.Controls
{
	[Register ("prinonor.common.mvvmcross.droid.controls.EditTextDatePicker")]
	public class EditTextDatePicker : EditText, View.IOnClickListener, View.IOnFocusChangeListener
	{
		public EditTextDatePicker (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
			this.SetOnClickListener (this);
			this.OnFocusChangeListener = this;
			this.SetMaxLines (1);
			this.SetSingleLine (true);

			ProcessAttributeSet (attrs);
			// Set last, after the listeners are attached; with focus off the field never takes
			// typing, so its text changes only through SetText calls such as UpdateLabel.
			Focusable = false;
		}

		/// <summary>
		/// Start date for the dialog, with a zero-based month; with no attributes the dialog opens
		/// on 1 January 1980.
		/// </summary>
		private int _year = 1980;
		private int _month;
		private int _dayOfMonth = 1;
		private bool _noFuture;

		private void ProcessAttributeSet (IAttributeSet attrs)
		{
			// Attributes are read with a null namespace, so the layout must use the plain names
			// "nofuture", "now", "year", "month" and "day".
			_noFuture = attrs.GetAttributeBooleanValue (null, "nofuture", false);

			// "now" takes priority: when it is true, any year, month and day attributes are
			// ignored.
			if (attrs.GetAttributeBooleanValue (null, "now", false))
			{
				DateTime now = DateTime.Now;
				_year = now.Year;
				_month = now.Month - 1; //Calendar months are zero-indexed
				_dayOfMonth = now.Day;
				return;
			}

			// The month attribute is taken as zero-based as it stands; for example month="11"
			// opens the dialog on December.
			_year = attrs.GetAttributeIntValue (null, "year", 1980);
			_month = attrs.GetAttributeIntValue (null, "month", 0);
			_dayOfMonth = attrs.GetAttributeIntValue (null, "day", 1);
		}

		public void UpdateLabel (Calendar calendar)
		{
			// Fixed pattern and locale, e.g. 5 March 2020 becomes "05.03.2020", the exact form
			// ShowDatePicker splits on '.' later.
			SimpleDateFormat sdf = new SimpleDateFormat ("dd.MM.yyyy", Locale.Germany);
			SetText (sdf.Format (calendar.Time), BufferType.Normal);
		}

		private void ShowDatePicker ()
		{
			CustomDatePicker datePicker = new CustomDatePicker (this);

			// For example "05.03.2020" splits into day 5, month 2 (zero-based) and year 2020; text
			// that does not give exactly three integers leaves the previous field values in place.
			if (Text.Trim ().Length > 0)
			{
				int day, month, year;
				string[] dayMonthyear = Text.Split (new char[]{ '.' });
				if (dayMonthyear.Length == 3 && int.TryParse (dayMonthyear [0], out day) && int.TryParse (dayMonthyear [1], out month) && int.TryParse (dayMonthyear [2], out year))
				{
					_dayOfMonth = day;
					_month = month - 1; //Calendar months are zero-indexed
					_year = year;
				}
			}

			DatePickerDialog dialog = new DatePickerDialog (Context, datePicker, _year, _month, _dayOfMonth);
			if (_noFuture)
			{
				// MaxDate expects milliseconds since 1 January 1970, so the current time is
				// converted to that count.
				long msec = (long)(DateTime.Now - new DateTime (1970, 1, 1)).TotalMilliseconds;
				dialog.DatePicker.MaxDate = msec;
			}
			dialog.Show ();
		}

		#region IOnClickListener implementation

		public void OnClick (View v)
		{
			ShowDatePicker ();
		}

		#endregion

		#region IOnFocusChangeListener implementation

		public void OnFocusChange (View v, bool hasFocus)
		{
			// The soft keyboard is hidden on every focus change, gaining or losing.
			InputMethodManager imm = (InputMethodManager)Context.GetSystemService (Context.InputMethodService);
			imm.HideSoftInputFromWindow (WindowToken, HideSoftInputFlags.ImplicitOnly);

			if (hasFocus)
				ShowDatePicker ();
		}

		#endregion
	}
}
