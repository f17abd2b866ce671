/*
 * Android implementation of the shared dialog service. It builds AlertDialogs from layouts, time
 * and date pickers, and progress dialogs on the current top activity, which is resolved through
 * MvvmCross on every Show call, and returns results through callbacks, mostly as object lists read
 * by position. The timespan dialogs share instance state: the StartTime and EndTime properties,
 * whose setters recompute the duration text once a duration view is bound, the _timeChanged flag
 * that each dialog resets when it opens, and the view fields that the dialog opened last assigns.
 * Picker and "now" handlers check a candidate span with IsTimeFailure before assigning it. Confirm
 * buttons either build their lists inline or route through ServiceTimespanOkButtonAction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Prinonor.MvvmCross.Plugins.Localisation;
using Prinonor.MvvmCross.Plugins.Popup;
using Java.Util;
using MvvmCross;
using MvvmCross.Localization;
using MvvmCross.Platforms.Android;
using PeltaVex.Core.Models;
using PeltaVex.Core.Services;
using PeltaVex.Droid.InputFilters;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using DialogOptions = PeltaVex.Core.Models.DialogOptions;

namespace PeltaVex.Droid.Services
{
    /// <summary>
    /// An instance keeps the state of the dialog it opened last in its fields. Each Show method
    /// overwrites what the previous one set: the top activity, the alert dialog, the view
    /// references, the times and the changed flag.
    /// </summary>
    public class DialogService : IDialogService
    {
        /// <summary>
        /// The localised text lookup. Every label, hint, toast and popup text that does not come
        /// from DialogOptions is fetched by key through it while a dialog is being built.
        /// </summary>
        readonly EventedLanguageBinder _textSource;

        #region global variables

        /// <summary>
        /// Day, month and four-digit year separated by dots. This is the format of the date field
        /// in the service unit and timespan dialogs.
        /// </summary>
        private const string DateFormat = "dd.MM.yyyy";
        /// <summary>
        /// A TimeSpan custom format, so the colon has to be escaped. hh takes only the Hours
        /// component, from 0 to 23, so whole days are not shown; a span of 25 hours formats as
        /// 01:00.
        /// </summary>
        private const string DurationFormat = "hh\\:mm";
        /// <summary>
        /// The 24-hour format written by the picker handlers. The initial texts and the "now"
        /// buttons use ToShortTimeString instead, and that follows the device culture.
        /// </summary>
        private const string TimeFormat = "HH:mm";
        /// <summary>
        /// Resolved again on every Show call. Toasts and pickers raised later from handlers use
        /// whatever the most recent call stored here.
        /// </summary>
        private IMvxAndroidCurrentTopActivity _mvxTopActivity;
        /// <summary>
        /// Shared by ShowLoadDialog and ShowProgressDialog. HideDialog and UpdateProgressDialog act
        /// on whichever of the two was created last.
        /// </summary>
        private ProgressDialog _loadDialog;
        /// <summary>
        /// The dialog that the button and popup handlers dismiss. It is replaced by every Show
        /// call, so a handler always reaches the newest dialog.
        /// </summary>
        private AlertDialog _myAlertDialog;
        /// <summary>
        /// Views of the open dialog. The picker handlers and the "now" buttons write their texts,
        /// and _inputDuration is the view the StartTime and EndTime setters refresh.
        /// </summary>
        private TextView _inputDate, _inputStartTime, _inputEndTime, _inputDuration;
        /// <summary>
        /// Set to true when a picker or "now" button changes the start or end. Each dialog resets
        /// it to false when it opens and returns it as the last item of its list.
        /// </summary>
        private bool _timeChanged;
        private DateTime _startTime;
        private DateTime _endTime;
        private TimeSpan _duration;
        /// <summary>
        /// Kept as a field so the OK handler in ShowDatePickerDialog can read the picked date back
        /// from it.
        /// </summary>
        private DatePickerDialog _datePickerDialog;
        /// <summary>
        /// Set only by ShowServiceTimespanDialog, from MaterialUnit, and read in that dialog's
        /// confirm handler to choose the back-date notice.
        /// </summary>
        public bool backdated = false;

        public DateTime StartTime
        {
            get => _startTime;
            set
            {
                _startTime = value;
                // Before any dialog has bound a duration view, only the field changes. Once a view
                // is bound, every assignment to the property rewrites the duration text.
                if (_inputDuration != null)
                {
                    // When the end time of day lies before the start, the span is taken to cross
                    // midnight, so the end is moved one day on. Example: start 22:00, end 06:00
                    // same date gives 08:00.
                    if (StartTime > EndTime)
                    {
                        // Seconds are dropped here so the computed duration stays in whole
                        // minutes.
                        var plus1day = new DateTime(EndTime.Year, EndTime.Month, EndTime.Day, EndTime.Hour, EndTime.Minute, 0);
                        _duration = plus1day.AddDays(1).Subtract(StartTime);
                    }
                    else
                    {
                        // Otherwise this is the plain difference, dates included. An end on a
                        // later date therefore gives more than 24 hours, and the hh format keeps
                        // only the Hours component of that.
                        _duration = EndTime.Subtract(StartTime);
                    }

                    // This is written on each set, so the text always matches the latest pair of
                    // times, including the interim pair seen while a dialog assigns the start and
                    // then the end.
                    _inputDuration.Text = _duration.ToString(DurationFormat);
                }
            }
        }

        /// <summary>
        /// Mirrors the StartTime setter, so setting either end refreshes the duration with the same
        /// midnight rule.
        /// </summary>
        public DateTime EndTime
        {
            get => _endTime;
            set
            {
                _endTime = value;
                if (_inputDuration != null)
                {
                    // The comparison uses the full DateTime values, dates included. An end on an
                    // earlier date than the start also gets one day added to its own date.
                    if (StartTime > EndTime)
                    {
                        var plus1day = new DateTime(EndTime.Year, EndTime.Month, EndTime.Day, EndTime.Hour, EndTime.Minute, 0);
                        _duration = plus1day.AddDays(1).Subtract(StartTime);
                    }
                    else
                    {
                        _duration = EndTime.Subtract(StartTime);
                    }

                    _inputDuration.Text = _duration.ToString(DurationFormat);
                }
            }
        }

        /// <summary>
        /// Starts as the construction time. Each time ShowDatePickerDialog opens it is replaced by
        /// the data service's chosen date, and then by the date picked on OK.
        /// </summary>
        private DateTime _loginDateTime = DateTime.Now;

        #endregion

        public DialogService()
        {
            // Created once with fixed source names. Every dialog below reads its texts from this
            // single instance.
            _textSource = new EventedLanguageBinder("Prinonor", "Translations");
        }

        /// <summary>
        /// The dialog cannot be cancelled by back or an outside tap, so it stays until HideDialog
        /// runs. HideDialog reaches only the dialog created by the latest call here or in
        /// ShowProgressDialog.
        /// </summary>
        public void ShowLoadDialog(DialogOptions options)
        {
            _mvxTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();
            _loadDialog = new ProgressDialog(_mvxTopActivity.Activity);
            _loadDialog.SetTitle(options.Title);
            _loadDialog.SetMessage(options.Message);
            _loadDialog.SetCancelable(false);
            _loadDialog.Show();
        }

        public void HideDialog()
        {
            // Does nothing before any load dialog exists. The field is not cleared afterwards, so
            // a second call dismisses the same dialog again.
            if (_loadDialog != null)
                _loadDialog.Dismiss();
        }

        /// <summary>
        /// Both callbacks are invoked without a null check. The dialog is cancelable, so closing it
        /// with back or an outside tap calls neither of them.
        /// </summary>
        public void ShowSimpleDialog(DialogOptions options, Action accepted, Action declined)
        {
            _mvxTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();
            _myAlertDialog = new AlertDialog.Builder(_mvxTopActivity.Activity)
                .SetTitle(options.Title)
                .SetMessage(options.Message)
                .SetPositiveButton(options.OkText, (sender, args) =>
                {
                    accepted();
                })
                .SetNegativeButton(options.CancelText, (sender, args) =>
                {
                    declined();
                })
                .SetCancelable(true)
                .Show();
        }

        /// <summary>
        /// Only the OK button reports back. Dismissing with back or an outside tap does not call
        /// okAction.
        /// </summary>
        public void ShowSimpleOkDialog(DialogOptions options, Action okAction)
        {
            _mvxTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();
            _myAlertDialog = new AlertDialog.Builder(_mvxTopActivity.Activity)
                .SetTitle(options.Title)
                .SetMessage(options.Message)
                .SetPositiveButton(options.OkText, (sender, args) =>
                {
                    okAction();
                })
                .SetCancelable(true)
                .Show();
        }

        /// <summary>
        /// Service unit dialog. On success the list holds the end time, the count as an invariant
        /// string, the joined comment and the changed flag, in that order. Cancel returns the list
        /// as it stands, empty unless confirm had already filled it.
        /// </summary>
        public void ShowServiceUnitDialog(DialogOptions options, Action<List<object>> resultAction)
        {
            // The comment passed in by the caller. Confirm rebuilds it into the four-field form,
            // replacing this local value.
            var comment = options.CommentText;
            var separator = "|";

            _mvxTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();

            // Shared by confirm and cancel. Confirm appends the end time, the count, the comment
            // and the flag; cancel hands over whatever it holds.
            var outputList = new List<object>();
            // In this dialog the flag can only become true through OnDateSet, because the dialog
            // has no time pickers.
            _timeChanged = false;
            // SetCancelable(false) is followed by SetCancelable(true), and the later call wins.
            // Back or an outside tap therefore closes the dialog without running the negative
            // handler, and resultAction is not called.
            _myAlertDialog = new AlertDialog.Builder(_mvxTopActivity.Activity, PeltaVex.Droid.Resource.Style.AlertDialogCustomTheme)
                .SetCancelable(false)
                .SetView(Resource.Layout.dialog_service_unit)
                .SetPositiveButton(options.OkText, handler: null)
                .SetNegativeButton(options.CancelText, (sender, args) =>
                {
                    resultAction(outputList);
                })
                .SetCancelable(true)
                .Show();

            // Title and message go into the layout's own views, because the builder here has no
            // SetTitle or SetMessage. This works only after Show, once the view has been inflated.
            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_service_unit_title).Text = options.Title;
            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_service_unit_message).Text = options.Message;
            var inputCount = _myAlertDialog.FindViewById<EditText>(Resource.Id.dialog_service_unit_count);
            // The count is parsed with the invariant culture, so a comma decimal separator makes
            // the parse fail and shows the failure toast.
            inputCount.SetFilters(new IInputFilter[] { new CountDecimalInputFilter() });
            // Price prefills the count field. Otherwise the field starts empty, and an empty field
            // fails to parse on confirm.
            if (options.Price != null)
            {
                inputCount.Text = options.Price;
            }
            else
            {
                inputCount.Text = "";
            }

            var separatorBar = _myAlertDialog.FindViewById<LinearLayout>(Resource.Id.dialog_separator_bar);
            var separatorText = _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_separator_text);
            var selfApplicationCheckbox = _myAlertDialog.FindViewById<CheckBox>(Resource.Id.dialog_selfapplication);
            // Stored in the shared field so that OnDateSet can write the picked date into this
            // dialog's date view.
            _inputDate = _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_date);

            // Only the end time is used as this entry's date; seconds are dropped.
            EndTime = new DateTime(options.EndTime.Year, options.EndTime.Month, options.EndTime.Day, options.EndTime.Hour, options.EndTime.Minute, 0);
            // Shows the end's date in DateFormat, for example day, month and year joined by dots.
            _inputDate.Text = EndTime.ToString(DateFormat);
            // The handler is attached to this dialog's freshly inflated view, so handlers do not
            // pile up across calls.
            _inputDate.Click += (e, p) =>
            {
                // Starts on the end's date; Android's picker months are zero-based, hence the
                // minus one. MaxDate set to the current time in milliseconds blocks later dates.
                var inputDatePickerDialog = new DatePickerDialog(
                    _mvxTopActivity.Activity,
                    OnDateSet,
                    EndTime.Year,
                    EndTime.Month - 1,
                    EndTime.Day)
                {
                    DatePicker =
                    {
                        MaxDate = new Date().Time
                    }
                };
                // Cancelling the picker leaves the date and the times untouched.
                inputDatePickerDialog.SetCancelable(true);
                inputDatePickerDialog.Show();
            };

            // The typed text becomes the fourth field of the rebuilt comment.
            var inputComment = _myAlertDialog.FindViewById<EditText>(Resource.Id.dialog_service_unit_comment);
            inputComment.Text = "";

            // The self application controls are hidden unless the picker type is 11 or the entry
            // is billable.
            if (options.TimePickerType != 11 && options.Billable == false)
            {
                // Invisible keeps the space in the layout, unlike Gone. The hidden checkbox stays
                // unchecked, so it contributes 0 as the flag.
                separatorBar.Visibility = ViewStates.Invisible;
                separatorText.Visibility = ViewStates.Invisible;
                selfApplicationCheckbox.Visibility = ViewStates.Invisible;
            }

            // Buttons exist only once Show has run, so styling and the click handler come after
            // it.
            var buttonNegative = _myAlertDialog.GetButton((int)DialogButtonType.Negative);
            // Colours are applied to the buttons returned by GetButton, which return buttons only
            // once Show has run.
            buttonNegative.SetBackgroundColor(new Color(ContextCompat.GetColor(_mvxTopActivity.Activity.BaseContext, Resource.Color.colorAccent_blue)));
            buttonNegative.SetTextColor(new Color(ContextCompat.GetColor(_mvxTopActivity.Activity.BaseContext, Resource.Color.white)));
            var buttonPositive = _myAlertDialog.GetButton((int)DialogButtonType.Positive);
            buttonPositive.SetBackgroundColor(new Color(ContextCompat.GetColor(_mvxTopActivity.Activity.BaseContext, Resource.Color.colorAccent_blue)));
            buttonPositive.SetTextColor(new Color(ContextCompat.GetColor(_mvxTopActivity.Activity.BaseContext, Resource.Color.white)));
            // A positive button added with a null handler would close the dialog on every tap; the
            // custom click keeps it open so bad input can show a toast.
            buttonPositive.Click += (sender, args) =>
            {
                try
                {
                    // Empty or non-numeric text throws here and ends in the catch below, which
                    // shows the same failure toast as a non-positive count.
                    var doubleVal = double.Parse(inputCount.Text, CultureInfo.InvariantCulture);

                    // Zero or negative counts are refused with the failure toast, as is text that
                    // does not parse.
                    if (doubleVal > 0)
                    {
                        outputList.Add(EndTime);
                        // The count goes back as invariant text, so 2.50 typed becomes "2.5" and 3
                        // becomes "3".
                        outputList.Add(doubleVal.ToString(CultureInfo.InvariantCulture));

                        // The comment is built as four fields split by the bar: first field,
                        // original comment, self application flag 1 or 0, and the typed text. With
                        // no bar in the given comment the first field defaults to 0. Example:
                        // "abc" with the box ticked and "x" typed becomes "0|abc|1|x".
                        if (comment != null)
                        {
                            if (selfApplicationCheckbox.Checked)
                            {
                                if (comment.Contains(separator))
                                {
                                    // Only the first two parts are kept; any further fields in the
                                    // given comment are replaced.
                                    var parts = comment.Split('|');
                                    // Example: "7|abc|0|old" with the box ticked and "x" typed
                                    // becomes "7|abc|1|x".
                                    comment = parts[0] + separator + parts[1] + separator + "1" + separator + inputComment.Text;
                                }
                                else
                                {
                                    comment = "0" + separator + comment + separator + "1" + separator + inputComment.Text;
                                }
                            }
                            else
                            {
                                if (comment.Contains(separator))
                                {
                                    var parts = comment.Split('|');
                                    // Example: "5|abc|1|y" with the box unticked and "z" typed
                                    // becomes "5|abc|0|z".
                                    comment = parts[0] + separator + parts[1] + separator + "0" + separator + inputComment.Text;
                                }
                                else
                                {
                                    comment = "0" + separator + comment + separator + "0" + separator + inputComment.Text;
                                }
                            }
                        }
                        else
                        {
                            if (selfApplicationCheckbox.Checked)
                            {
                                // With no comment given, the second field stays empty. For
                                // example, ticked with "x" typed gives "0||1|x".
                                comment = "0" + separator + separator + "1" + separator + inputComment.Text;
                            }
                            else
                            {
                                comment = "0" + separator + separator + "0" + separator + inputComment.Text;
                            }
                        }
                        // The comment is the third item. Receivers read the list by position, as
                        // they do for the other items.
                        outputList.Add(comment);

                        // The fourth item. It is true only if the date picker changed the end
                        // time.
                        outputList.Add(_timeChanged);

                        // Items on another day than today ask whether to move them to today. Both
                        // answers return the list and close the dialog.
                        if (EndTime.Date != DateTime.Today)
                        {
                            // The service dialog stays open behind this popup until one of the
                            // popup's callbacks closes it.
                            var popupOptions = new PopupOptions(
                                                _textSource.GetText("dialog_title"),
                                                _textSource.GetText("dialog_comparedatemessage"),
                                                _textSource.GetText("dialog_ok"),
                                                _textSource.GetText("dialog_no"),
                                                () =>
                                                {
                                                    // Yes moves the entry to today while keeping its
                                                    // times of day.
                                                    var backdate = DateTime.Today;

                                                    // StartTime is moved as well, although this dialog's
                                                    // list does not carry it.
                                                    StartTime = new DateTime(backdate.Year, backdate.Month, backdate.Day, StartTime.Hour, StartTime.Minute, StartTime.Second);
                                                    EndTime = new DateTime(backdate.Year, backdate.Month, backdate.Day, EndTime.Hour, EndTime.Minute, EndTime.Second);
                                                    // The first item is replaced so the list carries the
                                                    // moved date.
                                                    outputList[0] = EndTime;
                                                    // ShowDatePickerDialog opens on this date the next
                                                    // time it is shown.
                                                    Mvx.Resolve<IProvideDataService>().ChoosenDate = EndTime.Date;

                                                    resultAction(outputList);
                                                    _myAlertDialog.Dismiss();
                                                },
                                                () =>
                                                {
                                                    // No keeps the original end date in the list.
                                                    resultAction(outputList);
                                                    _myAlertDialog.Dismiss();
                                                });
                            // The popup service is resolved at the moment of use, as the data
                            // service is above.
                            var service = Mvx.Resolve<IPopupCreator>();

                            service.ShowSimplePopup(popupOptions, false);
                        }
                        else
                        {
                            // An end already dated today needs no question, so the list is
                            // returned and the dialog is closed at once.
                            resultAction(outputList);
                            _myAlertDialog.Dismiss();
                        }
                    }
                    else
                    {
                        // Reached for a zero or negative count. Nothing is added to the list and
                        // the dialog stays open.
                        Toast.MakeText(_mvxTopActivity.Activity, options.FailureText, ToastLength.Short).Show();
                    }
                }
                catch (System.Exception e)
                {
                    // Parse failures and any exception raised further down the handler are logged
                    // at debug level and shown with the failure toast.
                    Log.Debug("Exception", e.ToString());
                    Toast.MakeText(_mvxTopActivity.Activity, options.FailureText, ToastLength.Short).Show();
                }
            };

            // Labels and hints are set after Show, because the views exist only once the layout
            // has been inflated.
            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_service_unit_count_hint).Text = _textSource.GetText("dialog_timespan_count");
            inputComment.Hint = _textSource.GetText("dialog_timespan_comment_hint");
            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_service_unit_date_hint).Text = _textSource.GetText("dialog_timespan_date");
            separatorText.Text = _textSource.GetText("dialog_selfApplication");
        }

        /// <summary>
        /// Planned timespan dialog. Cancel returns an empty list; confirm returns the list built by
        /// ServiceTimespanOkButtonAction.
        /// </summary>
        public void ShowPlannedServiceTimespanDialog(DialogOptions options, Action<List<object>> resultAction, bool shouldDateSetToNow = true)
        {
            _mvxTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();

            // Each dialog starts with the flag cleared, so the flag it returns reflects only edits
            // made in this dialog.
            _timeChanged = false;
            // As in the service unit dialog, the later SetCancelable(true) wins. Back closes the
            // dialog without a result, while the cancel button returns a fresh empty list.
            _myAlertDialog = new AlertDialog.Builder(_mvxTopActivity.Activity, PeltaVex.Droid.Resource.Style.AlertDialogCustomTheme)
                .SetCancelable(false)
                .SetView(Resource.Layout.dialog_service_timespan)
                .SetPositiveButton(options.OkText, handler: null)
                .SetNegativeButton(options.CancelText, (sender, args) =>
                {
                    resultAction(new List<object>());
                })
                .SetCancelable(true)
                .Show();

            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_title).Text = options.Title;
            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_message).Text = options.Message;
            var inputComment = _myAlertDialog.FindViewById<EditText>(Resource.Id.dialog_timespan_comment);
            inputComment.Text = "";
            // Used only when the span does not cross midnight. A crossing span returns the raw
            // typed text instead.
            var comment = options.CommentText;

            _inputStartTime = _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_start_time);
            _inputEndTime = _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_end_time);
            // Binding the duration view here is what makes the setters below write the duration
            // text.
            _inputDuration = _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_duration);

            // When StartTime is set, EndTime still holds the value of the previous dialog, so the
            // setter writes an interim duration. The EndTime line right after recomputes it from
            // the two new values.
            StartTime = new DateTime(options.StartTime.Year, options.StartTime.Month, options.StartTime.Day, options.StartTime.Hour, options.StartTime.Minute, 0);
            EndTime = new DateTime(options.EndTime.Year, options.EndTime.Month, options.EndTime.Day, options.EndTime.Hour, options.EndTime.Minute, 0);

            // ToShortTimeString follows the device culture. The picker handlers later rewrite
            // these texts in the 24-hour TimeFormat.
            _inputStartTime.Text = StartTime.ToShortTimeString();
            _inputEndTime.Text = EndTime.ToShortTimeString();

            _inputDate = _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_date);
            // The date field shows the start's date.
            _inputDate.Text = StartTime.ToString(DateFormat);
            _inputDate.Click += (e, p) =>
            {
                try
                {
                    // When MaterialUnit holds "1" the date cannot be changed. If reading
                    // MaterialUnit throws, the picker opens anyway.
                    if (!options.MaterialUnit.Contains("1"))
                    {
                        // The picker starts on the start's date, and MaxDate blocks future dates.
                        var inputDatePickerDialog = new DatePickerDialog(
                            _mvxTopActivity.Activity,
                            OnDateSet,
                            StartTime.Year,
                            StartTime.Month - 1,
                            StartTime.Day)
                        {
                            DatePicker =
                            {
                                MaxDate = new Date().Time
                            }
                        };
                        inputDatePickerDialog.SetCancelable(true);
                        inputDatePickerDialog.Show();
                    }
                }
                catch (Exception)
                {
                    // The same picker, opened from the catch, so a failing MaterialUnit check does
                    // not block the date.
                    var inputDatePickerDialog = new DatePickerDialog(
                        _mvxTopActivity.Activity,
                        OnDateSet,
                        StartTime.Year,
                        StartTime.Month - 1,
                        StartTime.Day)
                    {
                        DatePicker =
                        {
                            MaxDate = new Date().Time
                        }
                    };
                    inputDatePickerDialog.SetCancelable(true);
                    inputDatePickerDialog.Show();
                }

            };
            // The final argument selects the 24-hour picker view, and the picker opens on the
            // current start time.
            _inputStartTime.Click += (e, p) =>
            {
                var startTimePickerDialog = new TimePickerDialog(
                    _mvxTopActivity.Activity,
                    OnStartTimeSet,
                    StartTime.Hour,
                    StartTime.Minute,
                    true);
                startTimePickerDialog.SetCancelable(true);
                startTimePickerDialog.Show();
            };
            // OnEndTimeSet places the picked time on the start's date.
            _inputEndTime.Click += (e, p) =>
            {
                var endTimePickerDialog = new TimePickerDialog(
                    _mvxTopActivity.Activity,
                    OnEndTimeSet,
                    EndTime.Hour,
                    EndTime.Minute,
                    true);
                endTimePickerDialog.SetCancelable(true);
                endTimePickerDialog.Show();
            };

            // Sets the start to the current hour and minute on the end's date.
            var buttonStartTimeNow = _myAlertDialog.FindViewById<Button>(Resource.Id.dialog_timespan_start_button);
            buttonStartTimeNow.Click += (e, p) =>
            {
                // "Now" takes the current hour and minute on the end's date.
                var startTime = new DateTime(EndTime.Year, EndTime.Month, EndTime.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
                // The end is kept as it is, and the new start is checked against it.
                var endTime = EndTime;

                // IsTimeFailure shows its own toast, so the handler only returns and the start
                // stays as it was.
                if (IsTimeFailure(startTime, endTime))
                {
                    return;
                }

                // The changed flag is set only when the new value differs; it is never cleared
                // while the dialog is open.
                if (startTime.Subtract(StartTime).Ticks != 0)
                {
                    _timeChanged = true;
                }

                // The setter refreshes the duration; the start text is written separately because
                // the setter does not touch it.
                StartTime = startTime;
                _inputStartTime.Text = startTime.ToShortTimeString();
            };
            var buttonEndTimeNow = _myAlertDialog.FindViewById<Button>(Resource.Id.dialog_timespan_end_button);
            buttonEndTimeNow.Click += (e, p) =>
            {
                // Example: at 14:05, with the end at 16:00, the new end is 14:05 on the same date,
                // and the duration follows.
                var endTime = new DateTime(EndTime.Year, EndTime.Month, EndTime.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
                var startTime = StartTime;

                if (IsTimeFailure(startTime, endTime))
                {
                    return;
                }

                // Tapping "now" when the end already matches the current minute leaves the flag as
                // it was.
                if (endTime.Subtract(EndTime).Ticks != 0)
                {
                    _timeChanged = true;
                }

                EndTime = endTime;
                _inputEndTime.Text = endTime.ToShortTimeString();
            };
            var buttonNegative = _myAlertDialog.GetButton((int)DialogButtonType.Negative);
            buttonNegative.SetBackgroundColor(new Color(ContextCompat.GetColor(_mvxTopActivity.Activity.BaseContext, Resource.Color.colorAccent_blue)));
            buttonNegative.SetTextColor(new Color(ContextCompat.GetColor(_mvxTopActivity.Activity.BaseContext, Resource.Color.white)));
            var buttonPositive = _myAlertDialog.GetButton((int)DialogButtonType.Positive);
            buttonPositive.SetBackgroundColor(new Color(ContextCompat.GetColor(_mvxTopActivity.Activity.BaseContext, Resource.Color.colorAccent_blue)));
            buttonPositive.SetTextColor(new Color(ContextCompat.GetColor(_mvxTopActivity.Activity.BaseContext, Resource.Color.white)));
            // This is the only path that returns a filled list. It closes the dialog through
            // ServiceTimespanOkButtonAction.
            buttonPositive.Click += (sender, args) =>
            {
                if (string.IsNullOrEmpty(_inputStartTime.Text) || string.IsNullOrEmpty(_inputEndTime.Text))
                {
                    Toast.MakeText(_mvxTopActivity.Activity, options.FailureText, ToastLength.Short).Show();
                }
                else
                {
                    // A span crossing midnight passes the raw typed comment, not the four field
                    // form.
                    if (IsEndtimeBeforeStarttime(StartTime, EndTime))
                    {
                        // There is no midnight confirmation and no today check here.
                        // ServiceTimespanOkButtonAction moves the end onto the day after the
                        // start.
                        ServiceTimespanOkButtonAction(resultAction, inputComment.Text);
                    }
                    else
                    {
                        var separator = "|";
                        if (comment != null)
                        {
                            if (comment.Contains(separator))
                            {
                                var parts = comment.Split('|');
                                // The self-application field is always 0 in this dialog. For
                                // example, "3|job|1|a" with "b" typed becomes "3|job|0|b".
                                comment = parts[0] + separator + parts[1] + separator + "0" + separator + inputComment.Text;
                            }
                            else
                            {
                                comment = "0" + separator + comment + separator + "0" + separator + inputComment.Text;
                            }
                        }
                        else
                        {
                            // Example: no comment given and "late" typed gives "0||0|late".
                            comment = "0" + separator + separator + "0" + separator + inputComment.Text;
                        }

                        ServiceTimespanOkButtonAction(resultAction, comment);
                    }
                }
            };

            // As above, labels are set once the inflated views exist.
            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_start_time_hint).Text = _textSource.GetText("dialog_timespan_start");
            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_end_time_hint).Text = _textSource.GetText("dialog_timespan_end");
            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_duration_hint).Text = _textSource.GetText("dialog_timespan_duration");
            buttonStartTimeNow.Text = _textSource.GetText("dialog_timespan_now");
            buttonEndTimeNow.Text = _textSource.GetText("dialog_timespan_now");
            inputComment.Hint = _textSource.GetText("dialog_timespan_comment_hint");
            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_date_hint).Text = _textSource.GetText("dialog_timespan_date");
        }

        /// <summary>
        /// Service timespan dialog. A MaterialUnit holding "Z" marks entries that may not be
        /// back-dated; a missing MaterialUnit counts as not marked.
        /// </summary>
        public void ShowServiceTimespanDialog(DialogOptions options, Action<List<object>> resultAction, bool shouldDateSetToNow = true)
        {
            try
            {
                // Contains with a string argument is ordinal and case-sensitive, so only an
                // upper-case Z marks the entry.
                if (options.MaterialUnit.Contains("Z"))
                {
                    backdated = true;
                }
                else
                {
                    backdated = false;
                }
            }
            catch (System.Exception)
            {
                backdated = false;
            }
            _mvxTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();

            _timeChanged = false;
            _myAlertDialog = new AlertDialog.Builder(_mvxTopActivity.Activity, PeltaVex.Droid.Resource.Style.AlertDialogCustomTheme)
                .SetCancelable(false)
                .SetView(Resource.Layout.dialog_service_timespan)
                .SetPositiveButton(options.OkText, handler: null)
                .SetNegativeButton(options.CancelText, (sender, args) =>
                {
                    // The cancel button returns a fresh empty list. Back closes the dialog without
                    // calling resultAction.
                    resultAction(new List<object>());
                })
                .SetCancelable(true)
                .Show();

            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_title).Text = options.Title;
            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_message).Text = options.Message;
            var inputComment = _myAlertDialog.FindViewById<EditText>(Resource.Id.dialog_timespan_comment);
            inputComment.Text = "";
            var comment = options.CommentText;

            _inputStartTime = _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_start_time);
            _inputEndTime = _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_end_time);
            // The view is bound before the times are assigned, so the setters below fill the
            // duration text.
            _inputDuration = _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_duration);

            // As in the planned dialog, the interim duration from this line is replaced once
            // EndTime is set on the next line.
            StartTime = new DateTime(options.StartTime.Year, options.StartTime.Month, options.StartTime.Day, options.StartTime.Hour, options.StartTime.Minute, 0);
            EndTime = new DateTime(options.EndTime.Year, options.EndTime.Month, options.EndTime.Day, options.EndTime.Hour, options.EndTime.Minute, 0);

            _inputStartTime.Text = StartTime.ToShortTimeString();
            _inputEndTime.Text = EndTime.ToShortTimeString();

            _inputDate = _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_date);
            _inputDate.Text = StartTime.ToString(DateFormat);
            // Unlike the planned dialog, the date can always be changed here; OnDateSet then
            // checks the result.
            _inputDate.Click += (e, p) =>
            {
                var inputDatePickerDialog = new DatePickerDialog(
                    _mvxTopActivity.Activity,
                    OnDateSet,
                    StartTime.Year,
                    StartTime.Month - 1,
                    StartTime.Day)
                {
                    DatePicker =
                    {
                        MaxDate = new Date().Time
                    }
                };
                inputDatePickerDialog.SetCancelable(true);
                inputDatePickerDialog.Show();
            };
            _inputStartTime.Click += (e, p) =>
            {
                var startTimePickerDialog = new TimePickerDialog(_mvxTopActivity.Activity, OnStartTimeSet, StartTime.Hour, StartTime.Minute, true);
                startTimePickerDialog.SetCancelable(true);
                startTimePickerDialog.Show();
            };
            _inputEndTime.Click += (e, p) =>
            {
                var endTimePickerDialog = new TimePickerDialog(_mvxTopActivity.Activity, OnEndTimeSet, EndTime.Hour, EndTime.Minute, true);
                endTimePickerDialog.SetCancelable(true);
                endTimePickerDialog.Show();
            };

            // Same "now" logic as the planned dialog: the current hour and minute on the end's
            // date, checked before it is applied.
            var buttonStartTimeNow = _myAlertDialog.FindViewById<Button>(Resource.Id.dialog_timespan_start_button);
            buttonStartTimeNow.Click += (e, p) =>
            {
                var startTime = new DateTime(EndTime.Year, EndTime.Month, EndTime.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
                var endTime = EndTime;

                if (IsTimeFailure(startTime, endTime))
                {
                    return;
                }

                if (startTime.Subtract(StartTime).Ticks != 0)
                {
                    _timeChanged = true;
                }

                StartTime = startTime;
                _inputStartTime.Text = startTime.ToShortTimeString();
            };
            var buttonEndTimeNow = _myAlertDialog.FindViewById<Button>(Resource.Id.dialog_timespan_end_button);
            buttonEndTimeNow.Click += (e, p) =>
            {
                var endTime = new DateTime(EndTime.Year, EndTime.Month, EndTime.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
                var startTime = StartTime;

                if (IsTimeFailure(startTime, endTime))
                {
                    return;
                }

                if (endTime.Subtract(EndTime).Ticks != 0)
                {
                    _timeChanged = true;
                }

                EndTime = endTime;
                _inputEndTime.Text = endTime.ToShortTimeString();
            };
            var buttonNegative = _myAlertDialog.GetButton((int)DialogButtonType.Negative);
            buttonNegative.SetBackgroundColor(new Color(ContextCompat.GetColor(_mvxTopActivity.Activity.BaseContext, Resource.Color.colorAccent_blue)));
            buttonNegative.SetTextColor(new Color(ContextCompat.GetColor(_mvxTopActivity.Activity.BaseContext, Resource.Color.white)));
            var buttonPositive = _myAlertDialog.GetButton((int)DialogButtonType.Positive);
            buttonPositive.SetBackgroundColor(new Color(ContextCompat.GetColor(_mvxTopActivity.Activity.BaseContext, Resource.Color.colorAccent_blue)));
            buttonPositive.SetTextColor(new Color(ContextCompat.GetColor(_mvxTopActivity.Activity.BaseContext, Resource.Color.white)));
            // Every path either returns the list through ServiceTimespanOkButtonAction or leaves
            // the dialog open behind a popup or toast.
            buttonPositive.Click += (sender, args) =>
            {
                if (string.IsNullOrEmpty(_inputStartTime.Text) || string.IsNullOrEmpty(_inputEndTime.Text))
                {
                    Toast.MakeText(_mvxTopActivity.Activity, options.FailureText, ToastLength.Short).Show();
                    return;
                }
                else
                {
                    // A span crossing midnight asks for confirmation first; the chosen date is
                    // then set to the day after the start.
                    if (IsEndtimeBeforeStarttime(StartTime, EndTime))
                    {
                        // Shown only for a span whose end time of day lies before its start,
                        // whatever the dates are.
                        var popupOptions = new PopupOptions(
                                            _textSource.GetText("dialog_midnighttitle"),
                                            _textSource.GetText("dialog_midnightmessage"),
                                            _textSource.GetText("dialog_yes"),
                                            _textSource.GetText("dialog_cancel"),
                                            () =>
                                            {
                                                // AddDays keeps the start's time of day, so a start
                                                // at 22:00 sets the chosen date to 22:00 on the next
                                                // day, not to midnight.
                                                Mvx.Resolve<IProvideDataService>().ChoosenDate = StartTime.AddDays(1);
                                                // The raw typed text is passed, not the four-field
                                                // form. The end then moves onto the next day.
                                                ServiceTimespanOkButtonAction(resultAction, inputComment.Text);
                                            },
                                            () =>
                                            {
                                                // Cancel only closes the popup. The service dialog
                                                // stays open so the times can be edited.
                                                return;
                                            });
                        var service = Mvx.Resolve<IPopupCreator>();

                        service.ShowSimplePopup(popupOptions, false);
                        // The handler ends here while the popup waits, so none of the branches
                        // below run for a crossing span.
                        return;
                    }
                    else
                    {
                        // Entries dated before today either get the back-date notice or the offer
                        // to move to today. Setting shouldDateSetToNow to false skips this.
                        if (StartTime.Date != DateTime.Today && shouldDateSetToNow)
                        {
                            // A marked entry on another date never closes through this path: it
                            // can only be cancelled or moved to today's date first.
                            if (backdated == true)
                            {
                                var popupOptionsBackdate = new PopupOptions(
                                                    _textSource.GetText("dialog_backdatedtitle"),
                                                    _textSource.GetText("dialog_backdatedmessage"),
                                                    _textSource.GetText("dialog_ok"),
                                                    _textSource.GetText("dialog_cancel"),
                                                    () =>
                                                    {
                                                        // Both buttons of the back-date notice only close
                                                        // it; the entry stays open for correction.
                                                        return;
                                                    },
                                                    () =>
                                                    {
                                                        return;
                                                    }
                                                    );
                                var serviceBackdate = Mvx.Resolve<IPopupCreator>();

                                serviceBackdate.ShowSimplePopup(popupOptionsBackdate, false);
                            }
                            else
                            {
                                // An unmarked entry on another date offers to move to today. Both
                                // answers close the dialog with the raw typed comment.
                                var popupOptions = new PopupOptions(
                                                    _textSource.GetText("dialog_title"),
                                                    _textSource.GetText("dialog_comparedatemessage"),
                                                    _textSource.GetText("dialog_ok"),
                                                    _textSource.GetText("dialog_no"),
                                                    () =>
                                                    {
                                                        var backdate = DateTime.Today;

                                                        // Only the date changes. Seconds are already 0 from
                                                        // the initial setup and the pickers.
                                                        StartTime = new DateTime(backdate.Year, backdate.Month, backdate.Day, StartTime.Hour, StartTime.Minute, StartTime.Second);
                                                        EndTime = new DateTime(backdate.Year, backdate.Month, backdate.Day, EndTime.Hour, EndTime.Minute, EndTime.Second);
                                                        // Only the date part is stored, unlike the midnight
                                                        // branch above.
                                                        Mvx.Resolve<IProvideDataService>().ChoosenDate = StartTime.Date;
                                                        ServiceTimespanOkButtonAction(resultAction, inputComment.Text);
                                                    },
                                                    () =>
                                                    {
                                                        // No keeps the original date and still returns the
                                                        // entry.
                                                        ServiceTimespanOkButtonAction(resultAction, inputComment.Text);
                                                    });
                                var service = Mvx.Resolve<IPopupCreator>();

                                service.ShowSimplePopup(popupOptions, false);
                            }
                        }
                        else
                        {
                            // On today a marked entry is refused when its end is more than an hour
                            // and a minute ago.
                            if (backdated == true && IsBackdated(EndTime) == true)
                            {
                                // Example: at 14:30 a marked entry ending at 13:00 today is
                                // refused, while one ending at 13:30 passes.
                                var popupOptionsBackdate = new PopupOptions(
                                                    _textSource.GetText("dialog_backdatedtitle"),
                                                    _textSource.GetText("dialog_backdatedmessage"),
                                                    _textSource.GetText("dialog_ok"),
                                                    _textSource.GetText("dialog_cancel"),
                                                    () =>
                                                    {
                                                        return;
                                                    },
                                                    () =>
                                                    {
                                                        return;
                                                    }
                                                    );
                                var serviceBackdate = Mvx.Resolve<IPopupCreator>();

                                serviceBackdate.ShowSimplePopup(popupOptionsBackdate, false);
                            }
                            else
                            { 
                                // The usual four-field form, with the self-application flag always
                                // 0 in this dialog.
                                var separator = "|";
                                if (comment != null)
                                {
                                    if (comment.Contains(separator))
                                    {
                                        var parts = comment.Split('|');
                                        comment = parts[0] + separator + parts[1] + separator + "0" + separator + inputComment.Text;
                                    }
                                    else
                                    {
                                        comment = "0" + separator + comment + separator + "0" + separator + inputComment.Text;
                                    }
                                }
                                else
                                {
                                    comment = "0" + separator + separator + "0" + separator + inputComment.Text;
                                }

                                // This is the only branch that returns the four-field comment.
                                ServiceTimespanOkButtonAction(resultAction, comment);
                            }
                        }
                    }
                }
            };

            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_start_time_hint).Text = _textSource.GetText("dialog_timespan_start");
            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_end_time_hint).Text = _textSource.GetText("dialog_timespan_end");
            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_duration_hint).Text = _textSource.GetText("dialog_timespan_duration");
            buttonStartTimeNow.Text = _textSource.GetText("dialog_timespan_now");
            buttonEndTimeNow.Text = _textSource.GetText("dialog_timespan_now");
            inputComment.Hint = _textSource.GetText("dialog_timespan_comment_hint");
            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_date_hint).Text = _textSource.GetText("dialog_timespan_date");
        }

        /// <summary>
        /// True when the end lies at least one hour and one minute before the current time of day,
        /// read on the end's own date. Example: now 14:30, end 13:29 gives true, end 13:30 gives
        /// false.
        /// </summary>
        private Boolean IsBackdated(DateTime EndTime)
        {
            // The current time of day is placed on the end's own date, so only the times of day
            // take part in the comparison, not how many days ago the end lies.
            var time = new DateTime(EndTime.Year, EndTime.Month, EndTime.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
            // The threshold is one hour and one minute before now. An end exactly on the threshold
            // counts as back-dated.
            var backdateTIme = time.AddHours(-1).AddMinutes(-1);
            if (EndTime <= backdateTIme) { 
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Moves an end that lies before the start onto the next day, then returns start, end,
        /// comment, the duration text and the changed flag in that order, and closes the dialog.
        /// Receivers read the list by position, so the order must not change.
        /// </summary>
        private void ServiceTimespanOkButtonAction(Action<List<object>> resultAction, string comment)
        {
            // Example: start at 22:00 and end at 06:00 on day D. The end becomes 06:00 on D+1, and
            // the duration reads 08:00.
            if (IsEndtimeBeforeStarttime(StartTime, EndTime))
            {
                // Setting EndTime through the property also refreshes the duration text, which is
                // read right after.
                EndTime = new DateTime(StartTime.AddDays(1).Date.Year, StartTime.AddDays(1).Date.Month, StartTime.AddDays(1).Date.Day, EndTime.Hour, EndTime.Minute, 0);
            }

            // The list always has five items in this order.
            var outputList = new List<object>()
            {
                StartTime,
                EndTime,
                comment,
                _inputDuration.Text,
                _timeChanged
            };

            // The callback runs before the dialog is dismissed, so the caller receives the list
            // while the dialog is still showing.
            resultAction(outputList);
            _myAlertDialog.Dismiss();
        }

        /// <summary>
        /// The month from the picker is zero-based, hence the plus one. Both times keep their hour
        /// and minute and move to the chosen date.
        /// </summary>
        private void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // Example: the picker reports Month 2 for March, so March is built here. The times of
            // day come from the current end and start.
            var endTime = new DateTime(e.Year, e.Month + 1, e.DayOfMonth, EndTime.Hour, EndTime.Minute, 0);
            var startTime = new DateTime(e.Year, e.Month + 1, e.DayOfMonth, StartTime.Hour, StartTime.Minute, 0);

            // The candidate pair is checked first. On failure the date, the times and the flag
            // stay as they were.
            if (IsTimeFailure(startTime, endTime))
            {
                return;
            }

            // Either end in the future rejects the whole date change.
            if (DateTime.Now < endTime || DateTime.Now < startTime)
            {
                // Dates are capped at today by MaxDate, but a time later than now on today's date
                // is still caught here.
                ShowFutureTimeSpanFailureToast();
                return; // no point continuing if one is in the future
            }

            // An end before the start is only refused on today; on earlier dates it is read as
            // crossing midnight.
            if (startTime > endTime)
            {
                // For an earlier date the reversed pair is kept, and it is later handled as
                // crossing midnight.
                if (startTime.Date.Equals(DateTime.Today))
                {
                    ShowTimeSpanFailureToast();
                    return;
                }
            }

            // Choosing the date already shown leaves the flag as it was.
            if (endTime.Subtract(EndTime).Ticks != 0)
            {
                _timeChanged = true;
            }

            // EndTime is set before StartTime so the duration is computed against the new date on
            // both sides.
            EndTime = endTime;
            // The start is rebuilt on the end's new date. It equals the candidate startTime
            // computed above, because both share the picked date.
            StartTime = new DateTime(EndTime.Year, EndTime.Month, EndTime.Day, StartTime.Hour, StartTime.Minute, 0);
            // The date field shows the start's date, matching what the timespan dialogs show when
            // they open.
            _inputDate.Text = StartTime.ToString(DateFormat);
        }

        /// <summary>
        /// Keeps the current start date and only changes hour and minute; a future start is
        /// rejected before the span check.
        /// </summary>
        private void OnStartTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            // Example: with the start at 08:00 and 09:30 picked, the new start is 09:30 on the
            // same date.
            var startTime = new DateTime(StartTime.Year, StartTime.Month, StartTime.Day, e.HourOfDay, e.Minute, 0);
            if (DateTime.Now < startTime)
            {
                ShowFutureTimeSpanFailureToast();
                return;
            }

            // Checked against the current end, so a start after the end is refused when the start
            // is on today.
            if (IsTimeFailure(startTime, EndTime))
            {
                return;
            }

            if (startTime.Subtract(StartTime).Ticks != 0)
            {
                _timeChanged = true;
            }

            StartTime = startTime;
            // Written in 24-hour TimeFormat, whatever format the field was first filled with.
            _inputStartTime.Text = StartTime.ToString(TimeFormat);
        }

        private void OnEndTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            // The end takes the start's date, not its own, so a span set here always begins on one
            // date.
            var endTime = new DateTime(StartTime.Year, StartTime.Month, StartTime.Day, e.HourOfDay, e.Minute, 0);
            // A time later than now on the start's date is refused before the span check.
            if (DateTime.Now < endTime)
            {
                ShowFutureTimeSpanFailureToast();
                return;
            }

            // IsTimeFailure refuses an end before the start only when the start is today. On
            // earlier dates the reversed pair is kept as crossing midnight.
            if (IsTimeFailure(StartTime, endTime))
            {
                return;
            }

            if (endTime.Subtract(EndTime).Ticks != 0)
            {
                _timeChanged = true;
            }

            // The setter refreshes the duration, and the end text is written separately.
            EndTime = endTime;
            _inputEndTime.Text = EndTime.ToString(TimeFormat);
        }

        /// <summary>
        /// Both planning handlers place the time on the end's date.
        /// </summary>
        private void OnPlanningStartTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            // planning should always be today
            var startTime = new DateTime(EndTime.Year, EndTime.Month, EndTime.Day, e.HourOfDay, e.Minute, 0);

            // There is no separate future check here, so only IsTimeFailure's rules apply.
            if (IsTimeFailure(startTime, EndTime))
            {
                return;
            }

            if (startTime.Subtract(StartTime).Ticks != 0)
            {
                _timeChanged = true;
            }

            // The duration refreshes through the setter, and the text uses TimeFormat.
            StartTime = startTime;
            _inputStartTime.Text = StartTime.ToString(TimeFormat);
        }

        private void OnPlanningEndTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
        {
            // planning should be always today
            var endTime = new DateTime(EndTime.Year, EndTime.Month, EndTime.Day, e.HourOfDay, e.Minute, 0);
            // As with the start, only IsTimeFailure can refuse the new end.
            if (IsTimeFailure(StartTime, endTime))
            {
                return;
            }

            if (endTime.Subtract(EndTime).Ticks != 0)
            {
                _timeChanged = true;
            }

            // Written in 24-hour TimeFormat, like the other picker handlers.
            EndTime = endTime;
            _inputEndTime.Text = EndTime.ToString(TimeFormat);
        }

        /// <summary>
        /// Only the two buttons close this dialog, since it is not cancelable. The negative button
        /// has a null handler, so it just closes.
        /// </summary>
        public void ShowDeleteServiceDialog(DialogOptions options, AddedService deleteService, Action<AddedService> delete)
        {
            _mvxTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();

            _myAlertDialog = new AlertDialog.Builder(_mvxTopActivity.Activity, PeltaVex.Droid.Resource.Style.AlertDialogCustomTheme)
                .SetTitle(options.Title)
                .SetMessage(options.Message)
                .SetCancelable(false)
                .SetPositiveButton(options.OkText, (sender, args) =>
                {
                    // The service passed in goes back unchanged for the caller to delete.
                    delete(deleteService);

                })
                .SetNegativeButton(options.CancelText, handler: null)
                .Show();
        }

        /// <summary>
        /// Planning timespan dialog. Unlike the others it keeps seconds from the options and
        /// returns start, end, duration text and the changed flag, without a comment.
        /// </summary>
        public void ShowTimespanDialog(DialogOptions options, Action<List<object>> resultAction)
        {
            // The only dialog here without a date field. The planning handlers keep both times on
            // the end's date.
            _mvxTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();

            // Filled only by confirm. Confirm dismisses the dialog after filling it, so cancel
            // always returns it empty.
            var outputList = new List<object>();
            _timeChanged = false;
            // There is no later SetCancelable(true), so unlike the service dialogs only the two
            // buttons close this one.
            _myAlertDialog = new AlertDialog.Builder(
                _mvxTopActivity.Activity,
                PeltaVex.Droid.Resource.Style.AlertDialogCustomTheme)
                .SetCancelable(false)
                .SetView(Resource.Layout.dialog_timespan)
                .SetPositiveButton(options.OkText, handler: null)
                .SetNegativeButton(options.CancelText, (sender, args) =>
                {
                    // Cancel hands over the shared list, which is still empty at this point.
                    resultAction(outputList);
                })
                .Show();

            _inputStartTime = _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_start_time);
            _inputEndTime = _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_end_time);
            _inputDuration = _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_duration);

            // Times are taken as given, with seconds, unlike the service dialogs, which truncate
            // to minutes.
            StartTime = options.StartTime;
            EndTime = options.EndTime;
            // Set again because the property setters left the duration untouched if no duration
            // view existed yet.
            _duration = EndTime.Subtract(StartTime);

            _inputStartTime.Text = StartTime.ToShortTimeString();
            _inputEndTime.Text = EndTime.ToShortTimeString();
            // Overwrites the text the setters wrote, using the plain difference without the
            // midnight rule.
            _inputDuration.Text = _duration.ToString(DurationFormat);

            // The planning pickers open on the current times and place the result on the end's
            // date.
            _inputStartTime.Click += (e, p) =>
            {
                var startTimePickerDialog = new TimePickerDialog(_mvxTopActivity.Activity, OnPlanningStartTimeSet, StartTime.Hour, StartTime.Minute, true);
                startTimePickerDialog.SetCancelable(true);
                startTimePickerDialog.Show();
            };
            _inputEndTime.Click += (e, p) =>
            {
                var endTimePickerDialog = new TimePickerDialog(_mvxTopActivity.Activity, OnPlanningEndTimeSet, EndTime.Hour, EndTime.Minute, true);
                endTimePickerDialog.SetCancelable(true);
                endTimePickerDialog.Show();
            };

            var buttonStartTimeNow = _myAlertDialog.FindViewById<Button>(Resource.Id.dialog_timespan_start_button);
            // Same as in the other dialogs: the current hour and minute on the end's date, checked
            // against the end.
            buttonStartTimeNow.Click += (e, p) =>
            {
                var startTime = new DateTime(EndTime.Year, EndTime.Month, EndTime.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
                var endTime = EndTime;

                if (IsTimeFailure(startTime, endTime))
                {
                    return;
                }

                if (startTime.Subtract(StartTime).Ticks != 0)
                {
                    _timeChanged = true;
                }

                StartTime = startTime;
                _inputStartTime.Text = startTime.ToShortTimeString();
            };
            var buttonEndTimeNow = _myAlertDialog.FindViewById<Button>(Resource.Id.dialog_timespan_end_button);
            buttonEndTimeNow.Click += (e, p) =>
            {
                // This "now" button uses the start's date, unlike the other dialogs, which use the
                // end's date.
                var endTime = new DateTime(StartTime.Year, StartTime.Month, StartTime.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
                // The start stays as it is, and the new end is checked against it.
                var startTime = StartTime;
                if (IsTimeFailure(startTime, endTime))
                {
                    return;
                }

                if (endTime.Subtract(EndTime).Ticks != 0)
                {
                    _timeChanged = true;
                }

                EndTime = endTime;
                _inputEndTime.Text = endTime.ToShortTimeString();
            };
            var buttonNegative = _myAlertDialog.GetButton((int)DialogButtonType.Negative);
            buttonNegative.SetBackgroundColor(new Color(ContextCompat.GetColor(_mvxTopActivity.Activity.BaseContext, Resource.Color.colorAccent_blue)));
            buttonNegative.SetTextColor(new Color(ContextCompat.GetColor(_mvxTopActivity.Activity.BaseContext, Resource.Color.white)));
            var buttonPositive = _myAlertDialog.GetButton((int)DialogButtonType.Positive);
            buttonPositive.SetBackgroundColor(new Color(ContextCompat.GetColor(_mvxTopActivity.Activity.BaseContext, Resource.Color.colorAccent_blue)));
            buttonPositive.SetTextColor(new Color(ContextCompat.GetColor(_mvxTopActivity.Activity.BaseContext, Resource.Color.white)));
            // Confirm fills the list and closes the dialog. An empty time text shows the failure
            // toast instead.
            buttonPositive.Click += (sender, args) =>
            {
                if (string.IsNullOrEmpty(_inputStartTime.Text) || string.IsNullOrEmpty(_inputEndTime.Text))
                {
                    Toast.MakeText(_mvxTopActivity.Activity, options.FailureText, ToastLength.Short).Show();
                }
                else
                {
                    // Four items in this order: start, end, duration text, flag. There is no
                    // comment in this list.
                    outputList.Add(StartTime);
                    outputList.Add(EndTime);
                    outputList.Add(_inputDuration.Text);
                    outputList.Add(_timeChanged);

                    resultAction(outputList);
                    _myAlertDialog.Dismiss();
                }
            };

            // This layout has its own title view, filled from the text source and not from
            // options.Title.
            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_title).Text = _textSource.GetText("dialog_timespan_title");
            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_start_hint).Text = _textSource.GetText("dialog_timespan_start");
            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_end_hint).Text = _textSource.GetText("dialog_timespan_end");
            _myAlertDialog.FindViewById<TextView>(Resource.Id.dialog_timespan_duration_hint).Text = _textSource.GetText("dialog_timespan_duration");
            buttonStartTimeNow.Text = _textSource.GetText("dialog_timespan_now");
            buttonEndTimeNow.Text = _textSource.GetText("dialog_timespan_now");
        }

        private void ShowFutureTimeSpanFailureToast()
        {
            // Used by IsTimeFailure and by the picker handlers for spans that lie in the future.
            Toast.MakeText(_mvxTopActivity.Activity, _textSource.GetText("dialog_nofutureserviceallowed"), ToastLength.Short).Show();
        }

        /// <summary>
        /// Returns true and shows a toast when a span cannot be recorded. Only spans starting today
        /// are checked for lying wholly in the future or ending before they start; an earlier start
        /// passes unless its end, placed on the day after the start date, lies after now.
        /// </summary>
        private bool IsTimeFailure(DateTime startDateTime, DateTime endDateTime)
        {
            // Only the date decides which rule applies: spans starting today, or spans starting
            // earlier.
            var startDate = startDateTime.Date;
            // Now is read once, so every check in this call compares against the same instant.
            var now = DateTime.Now;

            // the time span lies on today
            if (startDate == now.Date)
            {
                // Both ends must be in the future to fail here; a span that starts in the past and
                // ends later today passes this check.
                if (startDateTime > now && endDateTime > now)
                {
                    ShowFutureTimeSpanFailureToast();
                    return true;
                }

                // Example: 09:00 to 08:00 today is refused, while the same pair on an earlier date
                // passes as crossing midnight.
                if (startDateTime > endDateTime)
                {
                    ShowTimeSpanFailureToast();
                    return true;
                }
            }

            // backdated time span that runs past midnight into the future
            if (startDate < now.Date && IsEndtimeBeforeStarttime(startDateTime, endDateTime) && new DateTime(startDateTime.Year, startDateTime.Month, startDateTime.Day, endDateTime.Hour, endDateTime.Minute, 0).AddDays(1) > now)
            {
                // Example: start yesterday at 23:00, end at 02:00, now 01:00. The end placed on
                // today at 02:00 lies after now, so the span is refused.
                ShowFutureTimeSpanFailureToast();
                return true;
            }

            // Every other combination passes, including a future start on a later date, since that
            // case is not checked here.
            return false;
        }

        /// <summary>
        /// Determines if the end time of day is before the start time of day, ignoring the dates
        /// </summary>
        /// <returns></returns>
        private static bool IsEndtimeBeforeStarttime(DateTime startTime, DateTime endTime)
        {
            // Only hours and minutes are compared; seconds and dates are ignored. Example: 10:30
            // to 09:45 is true, 10:30 to 10:15 is true, and equal times are false.
            if (endTime.Hour < startTime.Hour)
            {
                return true;
            }
            else if (endTime.Hour == startTime.Hour)
            {
                if (endTime.Minute < startTime.Minute)
                {
                    return true;
                }
            }

            return false;
        }

        private void ShowTimeSpanFailureToast()
        {
            Toast.MakeText(_mvxTopActivity.Activity, _textSource.GetText("toast_timespanfailure"), ToastLength.Short).Show();
        }

        /// <summary>
        /// First start setup. Cancel closes the current activity. Confirm returns company id then
        /// staff id and needs both non-empty.
        /// </summary>
        public void ShowFirstStartConfigurationDialog(DialogOptions options, Action<List<string>> resultAction)
        {
            _mvxTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();

            // Filled only on a valid confirm: the company id first, then the staff id.
            var inputList = new List<string>();

            // Not cancelable, so the user must either confirm or cancel. Cancel finishes the
            // activity that is on top at this moment.
            _myAlertDialog = new AlertDialog.Builder(_mvxTopActivity.Activity)
                .SetTitle(options.Title).SetMessage(options.Message)
                .SetCancelable(false).SetView(Resource.Layout.dialog_config)
                .SetPositiveButton(options.OkText, handler: null)
                .SetNegativeButton(options.CancelText, (sender, args) =>
                {
                    _mvxTopActivity.Activity.Finish();
                })
                .Show();

            var inputCompanyId = _myAlertDialog.FindViewById<EditText>(Resource.Id.dialog_config_company_id);
            var inputStaffId = _myAlertDialog.FindViewById<EditText>(Resource.Id.dialog_config_staff_id);

            inputStaffId.Hint = _textSource.GetText("login_userid_hint");
            inputCompanyId.Hint = _textSource.GetText("login_companyid_hint");

            // The custom click replaces the default close, so the dialog stays open while either
            // field is empty.
            var buttonPositive = _myAlertDialog.GetButton((int)DialogButtonType.Positive);
            buttonPositive.Click += (sender, args) =>
            {
                // Only emptiness is checked here. Whitespace or any other text is accepted as
                // typed.
                if (string.IsNullOrEmpty(inputCompanyId.Text) || string.IsNullOrEmpty(inputStaffId.Text))
                {
                    Toast.MakeText(_mvxTopActivity.Activity, options.FailureText, ToastLength.Short).Show();
                }
                else
                {
                    inputList.Add(inputCompanyId.Text);
                    inputList.Add(inputStaffId.Text);
                    // The callback runs before the dialog is dismissed.
                    resultAction(inputList);
                    _myAlertDialog.Dismiss();
                }
            };
        }

        /// <summary>
        /// Starts with the first item selected, so an empty list throws here. Cancel returns null.
        /// </summary>
        public void ShowProgressCategoryListDialog(DialogOptions options, string[] categoryList, Action<string> resultAction)
        {
            _mvxTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();
            // The first item is preselected, so OK without a tap returns it.
            var result = categoryList[0];
            _myAlertDialog = new AlertDialog.Builder(_mvxTopActivity.Activity).SetCancelable(false).SetTitle(options.Title)
                .SetSingleChoiceItems(categoryList, 0,
                    (sender, args) =>
                    {
                        // Each tap only records the choice. The callback runs when OK is pressed.
                        result = categoryList[args.Which];
                    })
                .SetPositiveButton(options.OkText, (sender, args) =>
                {
                    // Returns the item tapped last, or the first item if none was tapped.
                    resultAction(result);
                })
                .SetNegativeButton(options.CancelText, (sender, args) =>
                {
                    resultAction(null);
                })
                .Show();
        }

        public void ShowMultipleOptionsDialog(string title, string[] categoryList, Action<int> resultAction)
        {
            _mvxTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();
            // An empty list throws here too.
            var result = categoryList[0];
            // SetItems closes the dialog on a tap and reports the tapped item's index. Closing
            // with back or an outside tap reports nothing.
            _myAlertDialog = new AlertDialog.Builder(_mvxTopActivity.Activity).SetCancelable(true).SetTitle(title)
                .SetItems(
                    categoryList.Select(el => el.ToString()).ToArray(),
                    (sender, args) =>
                    {
                        resultAction?.Invoke(args.Which);
                    })
                .Show();
        }

        public void ShowProgressDialog(DialogOptions options)
        {
            _mvxTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();
            // A horizontal bar from 0 up to Max, updated through UpdateProgressDialog.
            _loadDialog = new ProgressDialog(_mvxTopActivity.Activity);
            _loadDialog.SetMessage(options.Message);
            _loadDialog.SetProgressStyle(ProgressDialogStyle.Horizontal);
            // Max starts at 100, so progress values can be given as percentages unless
            // UpdateProgressDialog changes the maximum.
            _loadDialog.Max = 100;

            _loadDialog.SetCancelable(false);
            _loadDialog.Show();
        }

        /// <summary>
        /// A maxProgress of zero keeps the current maximum. Only the message goes to the UI thread;
        /// max and progress are set on the calling thread.
        /// </summary>
        public void UpdateProgressDialog(int currentProgress, int maxProgress = 0, string message = "")
        {
            if (maxProgress != 0)
            {
                // Example: UpdateProgressDialog(30, 120) shows 30 of 120, and a later call
                // UpdateProgressDialog(60) keeps 120 as the maximum.
                _loadDialog.Max = maxProgress;
            }

            if (!string.IsNullOrEmpty(message))
            {
                // Posted to the activity stored by the last Show call, so the message appears on
                // that activity's UI thread.
                _mvxTopActivity.Activity.RunOnUiThread(() =>
                {
                    _loadDialog.SetMessage(message);
                });
            }

            // Values above Max are accepted by the call. The bar shows them as full.
            _loadDialog.Progress = currentProgress;
        }

        public void ShowDatePickerDialog(DialogOptions options, Action<DateTime> resultAction)
        {
            _mvxTopActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>();

            // Opens on the date stored in the data service; the picker month is zero-based.
            _loginDateTime = Mvx.Resolve<IProvideDataService>().ChoosenDate;
            // A null date handler, so the picked date is read in the OK handler below instead.
            _datePickerDialog = new DatePickerDialog(_mvxTopActivity.Activity, (EventHandler<DatePickerDialog.DateSetEventArgs>)null, _loginDateTime.Year, _loginDateTime.Month - 1, _loginDateTime.Day);
            // Replaces the picker's positive button with options.OkText. Cancelling the picker
            // does not call resultAction.
            _datePickerDialog.SetButton(options.OkText, (sender, args) =>
            {
                // Reads the date currently shown by the picker and keeps it in _loginDateTime.
                _loginDateTime = _datePickerDialog.DatePicker.DateTime;
                resultAction(_loginDateTime);
            });
            // Nothing updates the data service's chosen date here. Only the caller receives the
            // picked date.
            _datePickerDialog.Show();

        }
    }
}
