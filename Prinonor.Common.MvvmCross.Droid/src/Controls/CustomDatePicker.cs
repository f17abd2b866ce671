/*
 * Acts as a DatePickerDialog listener: each chosen date is written into one German-locale calendar
 * held by the instance, which is then passed to the EditTextDatePicker callback.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.Util;

namespace Prinonor.Common.MvvmCross.Droid.Controls
{
    internal class CustomDatePicker : Object, DatePickerDialog.IOnDateSetListener
    {
        private readonly EditTextDatePicker _callback;
        private readonly Calendar _calendar;

        public CustomDatePicker(EditTextDatePicker callback)
        {
            _callback = callback;
            _calendar = Calendar.GetInstance(Locale.Germany);
        }

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            _calendar.Set(CalendarField.Year, year);
            // The dialog and Calendar both count months from zero, so the value needs no
            // adjustment.
            _calendar.Set(CalendarField.Month, monthOfYear);
            _calendar.Set(CalendarField.DayOfMonth, dayOfMonth);
            _callback.UpdateLabel(_calendar);
        }
    }
}
