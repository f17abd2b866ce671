/*
 * Shows the app's Android dialogs on the current top activity: loading and progress bars,
 * confirmations, list popups, date pickers, and several forms for entering service times and
 * quantities. Choices come back to callers through callbacks, or through a task for the async
 * confirmation. The time forms share one set of fields: the StartDate and EndDate properties, the
 * bound TextViews, _timeChanged and _currentAlertDialog. Each form rebinds these fields when it
 * opens, so the picker handlers and "now" buttons always act on the form opened last. Results are
 * positional List<object> values whose order differs between forms, so callers must read them by
 * index. Every label and popup text is looked up by key in _textSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Widget;
using AndroidX.Core.Content;
using MvvmCross.Localization;
using MvvmCross.Platforms.Android;
using Prinonor.MvvmCross.Plugins.Localisation;
using Prinonor.MvvmCross.Plugins.Popup;
using Prinonor.MvvmCross.Plugins.Popup.Droid;
using MvvmCross;
using PeltaVex.Core.Services;
using PeltaVex.Core.Models;
using PeltaVex.Droid.InputFilters;
using Java.Util;
using PeltaVex.Core;
using System.Text.RegularExpressions;

namespace PeltaVex.Droid.Services.Dialogs
{
	public class DialogService : IDialogService
	{
		/// <summary>
		/// Cache behind TopActivity. The getter resolves the activity only when the cache is null,
		/// and the time forms overwrite it on every open. Pickers and toasts therefore use the
		/// activity captured when the form was shown.
		/// </summary>
		Activity _mvxTopActivity;
		Activity TopActivity
		{
			get
			{
				if (_mvxTopActivity == null)
				{
					_mvxTopActivity = GetCurrentActivity();
				}
				return _mvxTopActivity;
			}
			set
			{
				_mvxTopActivity = value;
			}
		}
		/// <summary>
		/// Starts at the construction time. ShowDatePickerDialog replaces it with the data
		/// service's ChoosenDate before use, and later with the picked date.
		/// </summary>
		DateTime _loginDateTime = DateTime.Now;
		readonly EventedLanguageBinder _textSource;
		/// <summary>
		/// Holds the alert shown most recently. Submit handlers and popup callbacks call Dismiss on
		/// whatever this field holds when they run, not on the dialog that created them.
		/// </summary>
		AlertDialog _currentAlertDialog;

		public DialogService()
		{
			// Text provider for every label, hint, toast and popup string; GetText looks each one
			// up by key.
			_textSource = new EventedLanguageBinder("Prinonor", "Translations");
		}

		/// <summary>
		/// Resolves the MvvmCross top-activity provider on every call and returns null when the
		/// provider is null. Most public methods stop early on null, but the time, service-unit and
		/// delete forms use the result without checking it.
		/// </summary>
		Activity GetCurrentActivity()
		{
			Activity topActivity = null;

			IMvxAndroidCurrentTopActivity mvxTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
			if (mvxTopActivity != null)
			{
				topActivity = mvxTopActivity.Activity;
			}

			return topActivity;
		}

		/// <summary>
		/// Shared by the loading and progress dialogs. Showing either one replaces the reference,
		/// so HideLoadingDialog and UpdateProgressDialog reach only the most recent one.
		/// </summary>
		ProgressDialog _loadingDialog;
		public void ShowLoadingDialog(DialogOptions options)
		{
			Activity topActivity = GetCurrentActivity();
			if (topActivity == null)
			{
				return;
			}

			_loadingDialog = new ProgressDialog(topActivity);
			_loadingDialog.SetTitle(options.Title);
			_loadingDialog.SetMessage(options.Message);
			_loadingDialog.SetCancelable(false);
			_loadingDialog.Show();
		}
		public void HideLoadingDialog()
		{
			// Does nothing if no dialog was ever shown. The reference is not cleared, so calling
			// this again calls Dismiss on the same dialog.
			_loadingDialog?.Dismiss();
		}

		public void ShowProgressDialog(DialogOptions options)
		{
			Activity topActivity = GetCurrentActivity();
			if (topActivity == null)
			{
				return;
			}

			_loadingDialog = new ProgressDialog(topActivity);
			_loadingDialog.SetMessage(options.Message);
			_loadingDialog.SetProgressStyle(ProgressDialogStyle.Horizontal);
			// Progress counts out of 100 unless UpdateProgressDialog later passes a non-zero
			// maxProgress.
			_loadingDialog.Max = 100;
			_loadingDialog.SetCancelable(false);
			_loadingDialog.Show();
		}
		/// <summary>
		/// A maxProgress of 0 keeps the current maximum, and an empty message keeps the old text.
		/// Only the message change goes through RunOnUiThread; Max and Progress are set on the
		/// calling thread. If no activity or no dialog exists, the call does nothing.
		/// </summary>
		public void UpdateProgressDialog(int currentProgress, int maxProgress = 0, string message = "")
		{
			Activity topActivity = GetCurrentActivity();
			if (topActivity == null || _loadingDialog == null)
			{
				return;
			}

			if (maxProgress != 0)
			{
				_loadingDialog.Max = maxProgress;
			}

			if (!string.IsNullOrEmpty(message))
			{
				topActivity.RunOnUiThread(() =>
				{
					_loadingDialog.SetMessage(message);
				});
			}
			_loadingDialog.Progress = currentProgress;
		}

		/// <summary>
		/// Turns the button callbacks into an awaitable bool: true for OK, false for Cancel. It
		/// returns false at once when there is no activity.
		/// </summary>
		public async Task<bool> ShowSimpleDialogAsync(DialogOptions options)
		{
			Activity topActivity = GetCurrentActivity();
			if (topActivity == null)
			{
				return false;
			}

			// The dialog is not cancelable, so only one of the two buttons can complete this
			// source. Back and outside taps cannot leave the awaited task pending.
			TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
			_currentAlertDialog = new AlertDialog.Builder(topActivity)
				.SetTitle(options.Title)
				.SetMessage(options.Message)
				.SetPositiveButton(options.OkText, (sender, args) =>
				{
					tcs?.SetResult(true);
				})
				.SetNegativeButton(options.CancelText, (sender, args) =>
				{
					tcs?.SetResult(false);
				})
				.SetCancelable(false)
				.Show();
			bool result = await tcs.Task;
			return result;
		}
		/// <summary>
		/// When cancelable is true, closing with back or an outside tap dismisses the dialog
		/// without calling either action.
		/// </summary>
		public void ShowSimpleDialog(DialogOptions options, Action accepted, Action declined, bool cancelable = true)
		{
			Activity topActivity = GetCurrentActivity();
			if (topActivity == null || topActivity == null)
			{
				return;
			}

			_currentAlertDialog = new AlertDialog.Builder(topActivity)
				.SetTitle(options.Title)
				.SetMessage(options.Message)
				.SetPositiveButton(options.OkText, (sender, args) =>
				{
					accepted?.Invoke();
				})
				.SetNegativeButton(options.CancelText, (sender, args) =>
				{
					declined?.Invoke();
				})
				.SetCancelable(cancelable)
				.Show();
		}

		/// <summary>
		/// Only the OK button runs okAction. The dialog is cancelable, so closing it with back
		/// skips the action.
		/// </summary>
		public void ShowSimpleOkDialog(DialogOptions options, Action okAction)
		{
			Activity topActivity = GetCurrentActivity();
			if (topActivity == null)
			{
				return;
			}

			_currentAlertDialog = new AlertDialog.Builder(topActivity)
				.SetTitle(options.Title)
				.SetMessage(options.Message)
				.SetPositiveButton(options.OkText, (sender, args) =>
				{
					okAction.Invoke();
				})
				.SetCancelable(true)
				.Show();
		}

		/// <summary>
		/// Builds and shows the popup inside RunOnUiThread, so callers on any thread can use it.
		/// Items are shown through AlertListViewAdapter, which is given the optional getCustomView;
		/// SetupListPopup wires the tap handling.
		/// </summary>
		public void ShowListPopup<T>(List<T> items, ReceiveAddressDelegate<T> callback, Func<T, object> getCustomView = null) where T : IAlertListItem, new()
		{
			Activity topActivity = GetCurrentActivity();
			if (topActivity == null)
			{
				return;
			}

			topActivity.RunOnUiThread(() =>
			{
				// Uses the same extended-width dialog style as the time forms.
				AlertDialog.Builder builder = new AlertDialog.Builder(topActivity, Resource.Style.Widget_AppCompat_Light_AlertDialog_Extend_Width);
				AlertDialog listAlertDialog = builder.Create();

				Android.Widget.IListAdapter listAdapter = new AlertListViewAdapter<T>(topActivity, items,
																													   getCustomView);

				SetupListPopup(topActivity, listAlertDialog, listAdapter, callback);

				listAlertDialog.Show();
			});
		}

		/// <summary>
		/// Places a ListView inside a FrameLayout and sets it as the dialog's view. A tap maps its
		/// position through adapter.Address to the callback and then closes the dialog.
		/// </summary>
		void SetupListPopup<T>(Context context, AlertDialog listAlertDialog, Android.Widget.IListAdapter listAdapter, ReceiveAddressDelegate<T> callback) where T : IAlertListItem, new()
		{
			ListView listView = new ListView(context);
			listView.Adapter = listAdapter;
			listView.ItemClick += (s, e) =>
			{
				// The adapter is read back from the tapped list. If it is not an
				// AlertListViewAdapter<T>, the callback is skipped, but the dialog is still
				// dismissed.
				AlertListViewAdapter<T> adapter = (s as ListView).Adapter as AlertListViewAdapter<T>;
				if (adapter != null)
				{
					callback(adapter.Address(e.Position));
				}

				listAlertDialog?.Dismiss();
			};

			FrameLayout parentLayout = new FrameLayout(context);
			FrameLayout.LayoutParams layoutParams = new FrameLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent);
			// SetMargins takes raw pixels, so these 25s are not scaled by density, unlike the view
			// spacing below.
			layoutParams.SetMargins(0, 25, 0, 25);
			listView.LayoutParameters = layoutParams;
			parentLayout.AddView(listView);

			// Scales the spacing from dp to pixels with truncation. At density 2.0 the spacing is
			// 38, 10, 28 and 10 px; at 1.5 it is 28, 7, 21 and 7 px.
			float dpf = context.Resources.DisplayMetrics.Density;
			int left = (int)(19 * dpf);
			int top = (int)(5 * dpf);
			int right = (int)(14 * dpf);
			int bottom = (int)(5 * dpf);
			listAlertDialog.SetView(parentLayout, left, top, right, bottom);
		}


		/// <summary>
		/// The setter recomputes _duration and writes it as hh:mm, but only while a duration view
		/// is bound. If the start is later than the end, the end, cut to whole minutes, moves one
		/// day forward. Example: start 22:00, end 06:00 on the same day gives 08:00. The "hh"
		/// format drops whole days, so a 25-hour span shows 01:00.
		/// </summary>
		DateTime _startDate;
		DateTime StartDate
		{
			get
			{
				return _startDate;
			}
			set
			{
				_startDate = value;

				// Reads EndDate as it is at this moment. When a form sets StartDate first, the
				// duration is briefly based on the previous end, until EndDate is assigned and the
				// duration is recomputed.
				if (_inputDuration != null)
				{
					if (StartDate > EndDate)
					{
						DateTime noSecondsEndDate = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, EndDate.Hour, EndDate.Minute, 0);
						_duration = noSecondsEndDate.AddDays(1).Subtract(StartDate);
					}
					else
					{
						_duration = EndDate.Subtract(StartDate);
					}
					_inputDuration.Text = _duration.ToString("hh\\:mm");
				}
			}
		}

		DateTime _endDate;
		/// <summary>
		/// Uses the same duration rule as StartDate. Both setters must keep that rule identical, or
		/// the shown duration will depend on which side changed last.
		/// </summary>
		DateTime EndDate
		{
			get
			{
				return _endDate;
			}
			set
			{
				_endDate = value;

				if (_inputDuration != null)
				{
					if (StartDate > EndDate)
					{
						DateTime noSecondsEndDate = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, EndDate.Hour, EndDate.Minute, 0);
						_duration = noSecondsEndDate.AddDays(1).Subtract(StartDate);
					}
					else
					{
						_duration = EndDate.Subtract(StartDate);
					}
					_inputDuration.Text = _duration.ToString("hh\\:mm");
				}
			}
		}
		/// <summary>
		/// DurationFormat escapes the colon because it is a TimeSpan custom format. TimeFormat is a
		/// 24-hour DateTime format, used when a picker writes a time back.
		/// </summary>
		const string DateFormat = "dd.MM.yyyy";
		const string DurationFormat = "hh\\:mm";
		const string TimeFormat = "HH:mm";
		/// <summary>
		/// Moves both start and end to the picked day and keeps their clock times. The checks run
		/// in order: IsTimeFailure first, then the future check, then the same-day order check.
		/// Only after all of them pass are the fields and the date label updated.
		/// </summary>
		void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
		{
			// The Android date picker counts months from zero. A picked March arrives as 2 and
			// becomes 3 here.
			DateTime newEndDate = new DateTime(e.Year, e.Month + 1, e.DayOfMonth, EndDate.Hour, EndDate.Minute, 0);
			DateTime newStartDate = new DateTime(e.Year, e.Month + 1, e.DayOfMonth, StartDate.Hour, StartDate.Minute, 0);
			if (IsTimeFailure(newStartDate, newEndDate))
			{
				return;
			}
			// Rejects the date if either time would lie after now. Example: picking today with an
			// end of 18:00 at 15:00.
			if (DateTime.Now < newEndDate || DateTime.Now < newStartDate)
			{
				ShowFutureTimeSpanFailureToast();
				return;
			}
			// A start later than the end is refused only when the start is today. On an earlier
			// day the same pair counts as a span that runs past midnight.
			if (newStartDate > newEndDate)
			{
				if (newStartDate.Date.Equals(DateTime.Today))
				{
					ShowTimeSpanFailureToast();
					return;
				}
			}
			// Only the end is compared, because start and end always share the picked day. A
			// change of day moves both.
			if (newEndDate.Subtract(EndDate).Ticks != 0)
			{
				_timeChanged = true;
			}
			EndDate = newEndDate;
			// The start is rebuilt on EndDate's day, which is the picked day. It is assigned after
			// EndDate so that the duration recomputes with both new values.
			StartDate = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, StartDate.Hour, StartDate.Minute, 0);

			_inputDate.Text = StartDate.ToString(DateFormat);
		}

		/// <summary>
		/// Keeps StartDate's day and takes the picked hour and minute. A future start is refused
		/// before IsTimeFailure runs, so the future toast comes first.
		/// </summary>
		void OnStartTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
		{
			DateTime newStartDate = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, e.HourOfDay, e.Minute, 0);

			if (DateTime.Now < newStartDate)
			{
				ShowFutureTimeSpanFailureToast();
				return;
			}

			if (IsTimeFailure(newStartDate, EndDate))
			{
				return;
			}

			if (newStartDate.Subtract(StartDate).Ticks != 0)
			{
				_timeChanged = true;
			}
			StartDate = newStartDate;
			_inputStartTime.Text = StartDate.ToString(TimeFormat);
		}

		/// <summary>
		/// Builds the new end on StartDate's day, not EndDate's. An end that was on the next day
		/// returns to the start's day.
		/// </summary>
		void OnEndTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
		{
			DateTime newEndDate = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, e.HourOfDay, e.Minute, 0);

			if (DateTime.Now < newEndDate)
			{
				ShowFutureTimeSpanFailureToast();
				return;
			}

			if (IsTimeFailure(StartDate, newEndDate))
			{
				return;
			}

			if (newEndDate.Subtract(EndDate).Ticks != 0)
			{
				_timeChanged = true;
			}
			EndDate = newEndDate;
			_inputEndTime.Text = EndDate.ToString(TimeFormat);
		}

		/// <summary>
		/// The planning variants place the time on EndDate's day and have no separate future check.
		/// IsTimeFailure still refuses a span on today whose start and end both lie after now.
		/// </summary>
		void OnPlanningStartTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
		{
			DateTime newStartDate = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, e.HourOfDay, e.Minute, 0);

			if (IsTimeFailure(newStartDate, EndDate))
			{
				return;
			}

			if (newStartDate.Subtract(StartDate).Ticks != 0)
			{
				_timeChanged = true;
			}
			StartDate = newStartDate;
			_inputStartTime.Text = StartDate.ToString(TimeFormat);
		}

		void OnPlanningEndTimeSet(object sender, TimePickerDialog.TimeSetEventArgs e)
		{
			DateTime newEndDate = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, e.HourOfDay, e.Minute, 0);

			if (IsTimeFailure(StartDate, newEndDate))
			{
				return;
			}

			if (newEndDate.Subtract(EndDate).Ticks != 0)
			{
				_timeChanged = true;
			}
			EndDate = newEndDate;
			_inputEndTime.Text = EndDate.ToString(TimeFormat);
		}



		#region Service Dialog

		/// <summary>
		/// Bound by whichever form opened last. The shared picker handlers write into these views.
		/// </summary>
		TextView _inputDate;
		TextView _inputStartTime;
		TextView _inputEndTime;
		TextView _inputDuration;
		/// <summary>
		/// Reset to false when each form opens. Any handler that actually moves a time sets it to
		/// true, and the value is returned as the last entry of the result.
		/// </summary>
		bool _timeChanged;
		TimeSpan _duration;
		/// <summary>
		/// Quantity form. A successful submit returns [EndDate, count as invariant string,
		/// four-field comment, _timeChanged]. The negative button passes the same list the submit
		/// handler fills, so that list is empty unless an earlier submit already added entries.
		/// </summary>
		public void ShowServiceUnitDialog(DialogOptions options, Action<List<object>> resultAction)
		{
			string comment = options.CommentText;
			// The comment is stored as four "|"-separated fields: a leading field, the original
			// comment, a self-application flag 0 or 1, and the newly typed text.
			string separator = "|";

			TopActivity = GetCurrentActivity();
			List<object> outputList = new List<object>();
			_timeChanged = false;
			// The later SetCancelable(true) overrides the earlier false, so this dialog can be
			// cancelled. The positive button gets a null handler because its Click handler is
			// attached after Show; that handler closes the dialog only on success.
			_currentAlertDialog = new AlertDialog.Builder(TopActivity, Resource.Style.Widget_AppCompat_Light_AlertDialog_Extend_Width)
				.SetCancelable(false)
				.SetView(Resource.Layout.ServiceUnitDialog)
				.SetPositiveButton(options.OkText, (EventHandler<DialogClickEventArgs>)null)
				.SetNegativeButton(options.CancelText, (sender, args) =>
				{
					resultAction.Invoke(outputList);
				})
				.SetCancelable(true)
				.Show();

			// FindViewById only finds these views after Show has inflated the layout. That is why
			// all lookups follow Show.
			_currentAlertDialog.FindViewById<TextView>(Resource.Id.service_unit_dialog_title).Text = options.Title;
			_currentAlertDialog.FindViewById<TextView>(Resource.Id.service_unit_dialog_message).Text = options.Message;
			EditText inputCount = _currentAlertDialog.FindViewById<EditText>(Resource.Id.service_unit_dialog_input_count);
			inputCount.SetFilters(new IInputFilter[] { new CountDecimalInputFilter() });
			// A Price from the caller fills the count field in advance; without one the field
			// starts empty.
			if (options.Price != null)
			{
				inputCount.Text = options.Price;
			}
			else
			{
				inputCount.Text = "";
			}

			LinearLayout selfApplicationLayout = _currentAlertDialog.FindViewById<LinearLayout>(Resource.Id.service_unit_dialog_self_layout);
			TextView selfApplicationText = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_self_text);
			CheckBox selfApplicationCheckbox = _currentAlertDialog.FindViewById<CheckBox>(Resource.Id.timespan_dialog_self_checkbox);
			_inputDate = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_input_date);

			// Seconds are cut so that picker comparisons work in whole minutes. The start equals
			// the end, so the duration stays at zero.
			EndDate = new DateTime(options.EndTime.Year, options.EndTime.Month, options.EndTime.Day, options.EndTime.Hour, options.EndTime.Minute, 0);
			StartDate = EndDate;

			_inputDate.Text = EndDate.ToString(DateFormat);
			_inputDate.Click += (a, e) =>
			{
				// The picker opens on EndDate and calls the shared OnDateSet. MaxDate set to now
				// blocks days in the future.
				DatePickerDialog dialog = new DatePickerDialog(TopActivity, OnDateSet, EndDate.Year, EndDate.Month - 1, EndDate.Day);
				dialog.DatePicker.MaxDate = new Date().Time;
				dialog.SetCancelable(true);
				dialog.Show();
			};


			EditText inputComment = _currentAlertDialog.FindViewById<EditText>(Resource.Id.service_unit_dialog_input_comment);
			inputComment.Text = "";

			// Unless TimePickerType is 11 or the options are billable, the self-application row is
			// hidden. Invisible keeps its space in the layout.
			if (options.TimePickerType != 11 && !options.Billable)
			{
				selfApplicationLayout.Visibility = Android.Views.ViewStates.Invisible;
				selfApplicationText.Visibility = Android.Views.ViewStates.Invisible;
				selfApplicationCheckbox.Visibility = Android.Views.ViewStates.Invisible;
			}

			// The button fetched as Negative is stored as okButton, and the one fetched as
			// Positive as cancelButton. Both get the same accent colours. The Positive one
			// receives the submit handler below.
			Button okButton = _currentAlertDialog.GetButton((int)DialogButtonType.Negative);
			okButton.SetBackgroundColor(new Color(ContextCompat.GetColor(TopActivity.BaseContext, Resource.Color.colorAccent)));
			okButton.SetTextColor(new Color(ContextCompat.GetColor(TopActivity.BaseContext, Resource.Color.white)));

			Button cancelButton = _currentAlertDialog.GetButton((int)DialogButtonType.Positive);
			cancelButton.SetBackgroundColor(new Color(ContextCompat.GetColor(TopActivity.BaseContext, Resource.Color.colorAccent)));
			cancelButton.SetTextColor(new Color(ContextCompat.GetColor(TopActivity.BaseContext, Resource.Color.white)));

			// An empty or unparsable count throws and ends in the catch. A count of zero or less
			// shows the same FailureText toast, and the dialog stays open in both cases.
			cancelButton.Click += (sender, args) =>
			{
				try
				{
					double count = double.Parse(inputCount.Text, System.Globalization.CultureInfo.InvariantCulture);
					if (count > 0)
					{
                        // Entry 0 is the end time; the date-move popup below may replace it.
                        outputList.Add(EndDate);
						outputList.Add(count.ToString(System.Globalization.CultureInfo.InvariantCulture));
						if (comment != null)
						{
							if (selfApplicationCheckbox.Checked)
							{
								// A comment containing "|" always splits into at least two parts.
								// The first two are kept and the last two replaced. Example:
								// "5|abc|0|y", checked, with "x" typed becomes "5|abc|1|x"; a
								// plain "abc" becomes "0|abc|1|x".
								if (comment.Contains(separator))
								{
									string[] oldComment = comment.Split('|');
									comment = oldComment[0] + separator + oldComment[1] + separator + "1" + separator + inputComment.Text;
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
									string[] oldComment = comment.Split('|');
									comment = oldComment[0] + separator + oldComment[1] + separator + "0" + separator + inputComment.Text;
								}
								else
								{
									comment = "0" + separator + comment + separator + "0" + separator + inputComment.Text;
								}
							}
						}
						else
						{
							// Without an existing comment, the second field stays empty. Example:
							// "0||1|x".
							if (selfApplicationCheckbox.Checked)
							{
								comment = "0" + separator + separator + "1" + separator + inputComment.Text;
							}
							else
							{
								comment = "0" + separator + separator + "0" + separator + inputComment.Text;
							}
						}

						outputList.Add(comment);
						// In this form, only OnDateSet can set the flag.
						outputList.Add(_timeChanged);

                        // For an end on another day, a popup offers to move the entry to today.
                        // Either answer reports the result and closes the dialog, except when
                        // "ok" would put the end in the future; only "ok" changes the date and
                        // ChoosenDate.
                        if (EndDate.Date != DateTime.Today)
                        {
                            PopupOptions popupOptions = new PopupOptions(
                                _textSource.GetText("dialog_title"),
                                _textSource.GetText("dialog_comparedatemessage"),
                                _textSource.GetText("dialog_ok"),
                                _textSource.GetText("dialog_no"),
                                () =>
                                {
                                    DateTime newDate = DateTime.Today;
                                    // Tests the end's clock time on today. If that lies in the
                                    // future, the list is cleared and the dialog stays open, so
                                    // the next submit builds the list from scratch.
                                    if (DateTime.Now < new DateTime(newDate.Year, newDate.Month, newDate.Day, EndDate.Hour, EndDate.Minute, EndDate.Second))
                                    {
                                        ShowFutureTimeSpanFailureToast();
                                        outputList.Clear();
                                        return;
                                    }
                                    // The start moves with the end, but only the end is returned,
                                    // through entry 0.
                                    StartDate = new DateTime(newDate.Year, newDate.Month, newDate.Day, StartDate.Hour, StartDate.Minute, StartDate.Second);
                                    EndDate = new DateTime(newDate.Year, newDate.Month, newDate.Day, EndDate.Hour, EndDate.Minute, EndDate.Second);
                                    outputList[0] = EndDate;

                                    // Also sets the shared data service's selected day to the new
                                    // date.
                                    Mvx.IoCProvider.Resolve<IProvideDataService>().ChoosenDate = EndDate.Date;
                                    resultAction.Invoke(outputList);
									_currentAlertDialog.Dismiss();

                                },
                                () =>
                                {
                                    resultAction.Invoke(outputList);
									_currentAlertDialog.Dismiss();
                                });
                            Mvx.IoCProvider.Resolve<IPopupCreator>().ShowSimplePopup(popupOptions, false);
                        }
                        else
                        {
                            resultAction.Invoke(outputList);
							_currentAlertDialog.Dismiss();
                        }
					}
					else
					{
						// Reached for a count of zero or less.
						Toast.MakeText(TopActivity, options.FailureText, ToastLength.Short).Show();
					}
				}
				catch (Exception ex)
				{
					// Any failure in the handler, including a parse error, is logged at debug
					// level and shown as the failure toast.
					global::Android.Util.Log.Debug("Exception", ex.ToString());
					Toast.MakeText(TopActivity, options.FailureText, ToastLength.Short).Show();
				}
			};

			// The labels are filled after the handlers are wired. This works because the views
			// already exist once Show has returned.
			TextView inputCountText = _currentAlertDialog.FindViewById<TextView>(Resource.Id.service_unit_dialog_input_count_text);
			inputCountText.Text = _textSource.GetText("dialog_timespan_count");
			inputComment.Hint = _textSource.GetText("dialog_timespan_comment_hint");

			TextView dateText = _currentAlertDialog.FindViewById<TextView>(Resource.Id.service_unit_dialog_input_date_text);
			dateText.Text = _textSource.GetText("dialog_timespan_date");

			selfApplicationText.Text = _textSource.GetText("dialog_selfApplication");
		}

		/// <summary>
		/// Time form with optional limits read from MaterialUnit. It submits through
		/// ServiceTimespanOkButtonAction, and Cancel returns a new empty list.
		/// </summary>
		public void ShowPlannedServiceTimespanDialog(DialogOptions options, Action<List<object>> resultAction, bool shouldDateSetToNow = true)
		{
			TopActivity = GetCurrentActivity();
			_timeChanged = false;
			_currentAlertDialog = new AlertDialog.Builder(TopActivity, Resource.Style.Widget_AppCompat_Light_AlertDialog_Extend_Width)
													.SetCancelable(false)
													.SetView(Resource.Layout.TimespanDialog)
													.SetPositiveButton(options.OkText, (EventHandler<DialogClickEventArgs>)null)
													.SetNegativeButton(options.CancelText, (sender, args) =>
													{
														resultAction.Invoke(new List<object>());
													})
													.SetCancelable(true)
													.Show();

			_currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_title).Text = options.Title;
			_currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_message).Text = options.Message;
			EditText inputComment = _currentAlertDialog.FindViewById<EditText>(Resource.Id.timespan_dialog_input_comment);
			inputComment.Text = "";
			String comment = options.CommentText;

			_inputStartTime = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_input_starttime);
			_inputEndTime = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_input_endtime);
			_inputDuration = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_input_duration);

			// StartDate is set before EndDate; the second assignment leaves the correct duration.
			StartDate = new DateTime(options.StartTime.Year, options.StartTime.Month, options.StartTime.Day, options.StartTime.Hour, options.StartTime.Minute, 0);
			EndDate = new DateTime(options.EndTime.Year, options.EndTime.Month, options.EndTime.Day, options.EndTime.Hour, options.EndTime.Minute, 0);

			// ToShortTimeString follows the current culture, while the pickers write back with the
			// fixed 24-hour TimeFormat.
			_inputStartTime.Text = StartDate.ToShortTimeString();
			_inputEndTime.Text = EndDate.ToShortTimeString();

			_inputDate = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_input_date);

			_inputDate.Text = StartDate.ToString(DateFormat);

			// Character 0 of MaterialUnit is the backdate flag and character 1 the constraint
			// flag. If the constraint digit is 0, the first digit gives an hour limit; if it is
			// above 0, it gives a day limit. Example: "40" gives 4 hours and "03" gives 3 days.
			// "Z0" gives no limit, because "Z" does not parse as a number.
			string materialUnit = options.MaterialUnit;
			string backDatedFlags = GetMaterialUnitFlag(materialUnit, 0);
			string constraintFlags = GetMaterialUnitFlag(materialUnit, 1);

			int constraintHours = 0, constraintDays = 0;
			if (!string.IsNullOrEmpty(constraintFlags))
			{
				int constraintValue;
				if (int.TryParse(constraintFlags, out constraintValue))
				{
					int intBackDatedFlags;
					if (constraintValue == 0 && int.TryParse(backDatedFlags, out intBackDatedFlags))
					{
						constraintHours = intBackDatedFlags;
					}
					else if (constraintValue > 0)
					{
						constraintDays = constraintValue;
					}
				}
			}

			_inputDate.Click += (a, e) =>
			{
				try
				{
					// Opens on StartDate. The picker month is zero-based, so one is subtracted.
					DatePickerDialog datePickerDialog = new DatePickerDialog(TopActivity, OnDateSet, StartDate.Year, StartDate.Month - 1, StartDate.Day);
					datePickerDialog.DatePicker.MaxDate = new Date().Time;

					if (constraintDays > 0)
					{
						// DatePicker.MinDate takes milliseconds since 1970. With constraintDays 3,
						// days earlier than three days before now cannot be picked.
						long constraintMillis = (long)(DateTime.Now.AddDays(-constraintDays) - new DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds;
						datePickerDialog.DatePicker.MinDate = constraintMillis;
					}

					datePickerDialog.SetCancelable(true);
					datePickerDialog.Show();
				}
				catch (Exception ex)
				{
					// Errors from building the picker only go to debug output; the tap then has no
					// visible effect.
					System.Diagnostics.Debug.WriteLine(ex);
				}
			};

			_inputStartTime.Click += (a, e) =>
			{
				TimePickerDialog dialog = new TimePickerDialog(TopActivity, OnStartTimeSet, StartDate.Hour, StartDate.Minute, true);
				dialog.SetCancelable(true);
				dialog.Show();
			};

			_inputEndTime.Click += (a, e) =>
			{
				TimePickerDialog dialog = new TimePickerDialog(TopActivity, OnEndTimeSet, EndDate.Hour, EndDate.Minute, true);
				dialog.SetCancelable(true);
				dialog.Show();
			};

			// "Now" sets the start to the current clock time on EndDate's day, subject to
			// IsTimeFailure.
			Button startButton = _currentAlertDialog.FindViewById<Button>(Resource.Id.timespan_dialog_start_button);
			startButton.Click += (a, e) =>
			{
				DateTime now = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);

				DateTime end = EndDate;

				if (IsTimeFailure(now, end))
				{
					return;
				}
				if (now.Subtract(StartDate).Ticks != 0)
				{
					_timeChanged = true;
				}
				StartDate = now;
				_inputStartTime.Text = now.ToShortTimeString();
			};

			Button endButton = _currentAlertDialog.FindViewById<Button>(Resource.Id.timespan_dialog_end_button);
			endButton.Click += (a, e) =>
			{
				DateTime now = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
				DateTime start = StartDate;

				if (IsTimeFailure(start, now))
				{
					return;
				}
				if (now.Subtract(EndDate).Ticks != 0)
				{
					_timeChanged = true;
				}
				EndDate = now;
				_inputEndTime.Text = now.ToShortTimeString();
			};

			Button okButton = _currentAlertDialog.GetButton((int)DialogButtonType.Negative);
			okButton.SetBackgroundColor(new Color(ContextCompat.GetColor(TopActivity.BaseContext, Resource.Color.colorAccent)));
			okButton.SetTextColor(new Color(ContextCompat.GetColor(TopActivity.BaseContext, Resource.Color.white)));

			Button cancelButton = _currentAlertDialog.GetButton((int)DialogButtonType.Positive);
			cancelButton.SetBackgroundColor(new Color(ContextCompat.GetColor(TopActivity.BaseContext, Resource.Color.colorAccent)));
			cancelButton.SetTextColor(new Color(ContextCompat.GetColor(TopActivity.BaseContext, Resource.Color.white)));
			// Checks run in order: missing text, a time in the future, the hour limit, and an end
			// clock before the start clock. Only after these is the four-field comment built.
			cancelButton.Click += (sender, args) =>
			{
				if (string.IsNullOrEmpty(_inputStartTime.Text) || string.IsNullOrEmpty(_inputEndTime.Text))
				{
					Toast.MakeText(TopActivity, options.FailureText, ToastLength.Short).Show();
					return;
				}

				if (DateTime.Now < StartDate || DateTime.Now < EndDate)
				{
					ShowFutureTimeSpanFailureToast();
					return;
				}

				// A limit of 0 hours passes every span; see ServiceTimeIsInConstraint.
				if (!ServiceTimeIsInConstraint(constraintHours, EndDate, StartDate))
				{
					ShowBackdatedAllowedPopup(constraintHours);
					return;
				}

				// A span past midnight submits the raw typed comment.
				// ServiceTimespanOkButtonAction then moves the end to the next day.
				if (IsEndtimeBeforeStarttime(StartDate, EndDate))
				{
					ServiceTimespanOkButtonAction(resultAction, inputComment.Text);
					return;
				}

				string separator = "|";
				// Uses the same four-field rule as the quantity form, with the self-application
				// flag always "0".
				if (comment != null)
				{
					if (comment.Contains(separator))
					{
						string[] oldComment = comment.Split('|');
						comment = oldComment[0] + separator + oldComment[1] + separator + "0" + separator + inputComment.Text;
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
				ServiceTimespanOkButtonAction(resultAction, comment);
			};

			TextView inputStartText = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_start_text);
			inputStartText.Text = _textSource.GetText("dialog_timespan_start");

			TextView inputEndText = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_end_text);
			inputEndText.Text = _textSource.GetText("dialog_timespan_end");

			TextView inputDurationText = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_duration_text);
			inputDurationText.Text = _textSource.GetText("dialog_timespan_duration");

			startButton.Text = _textSource.GetText("dialog_timespan_now");
			endButton.Text = _textSource.GetText("dialog_timespan_now");
			inputComment.Hint = _textSource.GetText("dialog_timespan_comment_hint");

			TextView dateText = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_date_text);
			dateText.Text = _textSource.GetText("dialog_timespan_date");
		}

		/// <summary>
		/// Span form with popups for spans past midnight, starts on another day, and backdating. It
		/// submits through ServiceTimespanOkButtonAction, and Cancel returns a new empty list.
		/// </summary>
		public void ShowServiceTimespanDialog(DialogOptions options, Action<List<object>> resultAction, bool shouldDateSetToNow = true)
		{
			int backdatedAllowedHours = 0;
			bool backdated = false;
			try
			{
				string materialUnit = options.MaterialUnit;
				// Counts as backdated if the text contains Z or any digit from 1 to 9 anywhere.
				// The hours still come from the first character. Example: "3X" gives 3 hours, "05"
				// gives backdated with 0 hours, and "Z" gives 1 hour.
				if (!string.IsNullOrEmpty(materialUnit) && Regex.IsMatch(materialUnit, "[Z123456789]"))
				{
					backdated = true;
					string backDatedFlag = GetMaterialUnitFlag(materialUnit, 0);
					// A first character that is neither "Z" nor a digit, as in "A5", makes Convert
					// throw. The catch then turns backdating off.
					backdatedAllowedHours = backDatedFlag == "Z" ? 1 : Convert.ToInt32(backDatedFlag);
				}
				else
				{
					backdated = false;
				}
			}
			catch (Exception e)
			{
				// A conversion failure does not block the form; it only drops the backdate limit.
				backdated = false;
			}

			TopActivity = GetCurrentActivity();
			_timeChanged = false;
			_currentAlertDialog = new AlertDialog.Builder(TopActivity, Resource.Style.Widget_AppCompat_Light_AlertDialog_Extend_Width)
				.SetCancelable(false)
				.SetView(Resource.Layout.TimespanDialog)
				.SetPositiveButton(options.OkText, (EventHandler<DialogClickEventArgs>)null)
				.SetNegativeButton(options.CancelText, (sender, args) =>
				{
					resultAction.Invoke(new List<object>());
				})
				.SetCancelable(true)
				.Show();

			_currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_title).Text = options.Title;
			_currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_message).Text = options.Message;
			EditText inputComment = _currentAlertDialog.FindViewById<EditText>(Resource.Id.timespan_dialog_input_comment);
			inputComment.Text = "";
			String comment = options.CommentText;

			_inputStartTime = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_input_starttime);
			_inputEndTime = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_input_endtime);
			_inputDuration = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_input_duration);

			StartDate = new DateTime(options.StartTime.Year, options.StartTime.Month, options.StartTime.Day, options.StartTime.Hour, options.StartTime.Minute, 0);
			EndDate = new DateTime(options.EndTime.Year, options.EndTime.Month, options.EndTime.Day, options.EndTime.Hour, options.EndTime.Minute, 0);

			_inputStartTime.Text = StartDate.ToShortTimeString();
			_inputEndTime.Text = EndDate.ToShortTimeString();

			_inputDate = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_input_date);

			_inputDate.Text = StartDate.ToString(DateFormat);
			// Unlike the planned form, this picker has no earliest day.
			_inputDate.Click += (a, e) =>
			{
				DatePickerDialog datePickerDialog = new DatePickerDialog(TopActivity, OnDateSet, StartDate.Year, StartDate.Month - 1, StartDate.Day);
				datePickerDialog.DatePicker.MaxDate = new Date().Time;
				datePickerDialog.SetCancelable(true);
				datePickerDialog.Show();
			};

			_inputStartTime.Click += (a, e) =>
			{
				TimePickerDialog dialog = new TimePickerDialog(TopActivity, OnStartTimeSet, StartDate.Hour, StartDate.Minute, true);
				dialog.SetCancelable(true);
				dialog.Show();
			};

			_inputEndTime.Click += (a, e) =>
			{
				TimePickerDialog dialog = new TimePickerDialog(TopActivity, OnEndTimeSet, EndDate.Hour, EndDate.Minute, true);
				dialog.SetCancelable(true);
				dialog.Show();
			};

			Button startButton = _currentAlertDialog.FindViewById<Button>(Resource.Id.timespan_dialog_start_button);
			startButton.Click += (a, e) =>
			{
				DateTime now = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);

				DateTime end = EndDate;

				if (IsTimeFailure(now, end))
				{
					return;
				}
				if (now.Subtract(StartDate).Ticks != 0)
				{
					_timeChanged = true;
				}
				StartDate = now;
				_inputStartTime.Text = now.ToShortTimeString();
			};

			Button endButton = _currentAlertDialog.FindViewById<Button>(Resource.Id.timespan_dialog_end_button);
			endButton.Click += (a, e) =>
			{
				DateTime now = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
				DateTime start = StartDate;

				if (IsTimeFailure(start, now))
				{
					return;
				}
				if (now.Subtract(EndDate).Ticks != 0)
				{
					_timeChanged = true;
				}
				EndDate = now;
				_inputEndTime.Text = now.ToShortTimeString();
			};

			Button okButton = _currentAlertDialog.GetButton((int)DialogButtonType.Negative);
			okButton.SetBackgroundColor(new Color(ContextCompat.GetColor(TopActivity.BaseContext, Resource.Color.colorAccent)));
			okButton.SetTextColor(new Color(ContextCompat.GetColor(TopActivity.BaseContext, Resource.Color.white)));

			Button cancelButton = _currentAlertDialog.GetButton((int)DialogButtonType.Positive);
			cancelButton.SetBackgroundColor(new Color(ContextCompat.GetColor(TopActivity.BaseContext, Resource.Color.colorAccent)));
			cancelButton.SetTextColor(new Color(ContextCompat.GetColor(TopActivity.BaseContext, Resource.Color.white)));
			// Checks run in order: missing text, a span past midnight, a start on another day, and
			// the backdate limit. Only a span that passes all of them reaches the four-field
			// comment.
			cancelButton.Click += (sender, args) =>
			{
				if (string.IsNullOrEmpty(_inputStartTime.Text) || string.IsNullOrEmpty(_inputEndTime.Text))
				{
					Toast.MakeText(TopActivity, options.FailureText, ToastLength.Short).Show();
					return;
				}

				// "Yes" sets the selected day to the start plus one day and submits the raw typed
				// comment. The other answer leaves the dialog open.
				if (IsEndtimeBeforeStarttime(StartDate, EndDate))
				{
					PopupOptions popupOptions = new PopupOptions(
																_textSource.GetText("dialog_midnighttitle"),
																_textSource.GetText("dialog_midnightmessage"),
																_textSource.GetText("dialog_yes"),
																_textSource.GetText("dialog_cancel"),
																() =>
																{
																	IProvideDataService dataService = Mvx.IoCProvider.Resolve<IProvideDataService>();
																	// AddDays keeps the start's clock time in the stored
																	// value, while the date-move path stores only the
																	// date.
																	dataService.ChoosenDate = StartDate.AddDays(1);
																	ServiceTimespanOkButtonAction(resultAction, inputComment.Text);
																},
																() =>
																{
																	//do nothing?
																});
					Mvx.IoCProvider.Resolve<IPopupCreator>().ShowSimplePopup(popupOptions, false);
					return;
				}
				// The single & still evaluates both sides; the result matches &&.
				if (StartDate.Date != DateTime.Today & shouldDateSetToNow)
				{
					// The popup's OK action is empty and the handler returns. With
					// shouldDateSetToNow true, a backdated unit whose start is not today cannot be
					// submitted until the date is changed.
					if (backdated)
					{
						//BackDated Service Dialog flag logic
						PopupOptions popupOptionsBackDated = new PopupOptions(
																_textSource.GetText("dialog_backdatedtitle"),
																_textSource.GetText("dialog_backdatedmessage"),
																_textSource.GetText("dialog_ok"),
																_textSource.GetText("dialog_cancel"),
																() =>
																{
																},
																() =>
																{
																	//Do nothing
																});
						Mvx.IoCProvider.Resolve<IPopupCreator>().ShowSimplePopup(popupOptionsBackDated, false);
						return;
					}

					// Otherwise the user may move both times to today. Both answers submit the
					// typed comment as it is, not the four-field form, unless "ok" would put the
					// span in the future.
					PopupOptions popupOptions = new PopupOptions(
																_textSource.GetText("dialog_title"),
																_textSource.GetText("dialog_comparedatemessage"),
																_textSource.GetText("dialog_ok"),
																_textSource.GetText("dialog_no"),
																() =>
																{
																	DateTime newDate = DateTime.Today;
																	// Both times are moved to today only if neither
																	// would then lie in the future; otherwise a toast
																	// shows and nothing is submitted.
																	if (DateTime.Now < new DateTime(newDate.Year, newDate.Month, newDate.Day, StartDate.Hour, StartDate.Minute, StartDate.Second)
																		|| DateTime.Now < new DateTime(newDate.Year, newDate.Month, newDate.Day, EndDate.Hour, EndDate.Minute, EndDate.Second))
																	{
																		ShowFutureTimeSpanFailureToast();
																		return;
																	}
																	StartDate = new DateTime(newDate.Year, newDate.Month, newDate.Day, StartDate.Hour, StartDate.Minute, StartDate.Second);
																	EndDate = new DateTime(newDate.Year, newDate.Month, newDate.Day, EndDate.Hour, EndDate.Minute, EndDate.Second);

																	IProvideDataService dataService = Mvx.IoCProvider.Resolve<IProvideDataService>();
																	// Only the date part is stored as the selected day.
																	dataService.ChoosenDate = StartDate.Date;

																	ServiceTimespanOkButtonAction(resultAction, inputComment.Text);
																},
																() =>
																{
																	// "No" submits the times unchanged, on their
																	// original day.
																	ServiceTimespanOkButtonAction(resultAction, inputComment.Text);
																});
					Mvx.IoCProvider.Resolve<IPopupCreator>().ShowSimplePopup(popupOptions, false);
					return;
				}

				//BackDated Service Dialog flag logic

				if (backdated && IsBackdated(EndDate, backdatedAllowedHours))
				{
					//BackDate Alert
					ShowBackdatedAllowedPopup(backdatedAllowedHours);
				}
				else
				{
					// Reached when backdating is off, or when the end lies within the allowed
					// hours.
					string separator = "|";
					if (comment != null)
					{
						if (comment.Contains(separator))
						{
							string[] oldComment = comment.Split('|');
							comment = oldComment[0] + separator + oldComment[1] + separator + "0" + separator + inputComment.Text;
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
					ServiceTimespanOkButtonAction(resultAction, comment);
				}
			};

			TextView inputStartText = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_start_text);
			inputStartText.Text = _textSource.GetText("dialog_timespan_start");

			TextView inputEndText = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_end_text);
			inputEndText.Text = _textSource.GetText("dialog_timespan_end");

			TextView inputDurationText = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_duration_text);
			inputDurationText.Text = _textSource.GetText("dialog_timespan_duration");

			startButton.Text = _textSource.GetText("dialog_timespan_now");
			endButton.Text = _textSource.GetText("dialog_timespan_now");
			inputComment.Hint = _textSource.GetText("dialog_timespan_comment_hint");

			TextView dateText = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_date_text);
			dateText.Text = _textSource.GetText("dialog_timespan_date");
		}

		/// <summary>
		/// Only the positive button calls delete. The negative button uses the default close, and
		/// back or outside taps are blocked.
		/// </summary>
		public void ShowDeleteServiceDialog(DialogOptions options, AddedService deleteService, Action<AddedService> delete)
		{
			TopActivity = GetCurrentActivity();
			_currentAlertDialog = new AlertDialog.Builder(TopActivity, Resource.Style.Widget_AppCompat_Light_AlertDialog_Extend_Width)
					.SetTitle(options.Title)
					.SetMessage(options.Message)
					.SetCancelable(false)
					.SetPositiveButton(options.OkText, (sender, args) =>
					{
						delete.Invoke(deleteService);
					})
					.SetNegativeButton(options.CancelText, (EventHandler<DialogClickEventArgs>)null)
					.Show();
		}

		/// <summary>
		/// Planning form. Submit returns [StartDate, EndDate, duration text, _timeChanged] with no
		/// comment. This order differs from the service forms, so callers must not share parsing.
		/// </summary>
		public void ShowTimespanDialog(DialogOptions options, Action<List<object>> resultAction)
		{
			TopActivity = GetCurrentActivity();
			List<object> outputList = new List<object>();
			_timeChanged = false;
			_currentAlertDialog = new AlertDialog.Builder(TopActivity, Resource.Style.Widget_AppCompat_Light_AlertDialog_Extend_Width)
				.SetCancelable(false)
				.SetView(Resource.Layout.PlanningTimespanDialog)
				.SetPositiveButton(options.OkText, (EventHandler<DialogClickEventArgs>)null)
				.SetNegativeButton(options.CancelText, (sender, args) =>
				{
					resultAction.Invoke(outputList);
				})
				.Show();

			_inputStartTime = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_input_starttime);
			_inputEndTime = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_input_endtime);
			_inputDuration = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_input_duration);

			// The times are used as given, seconds included; the service forms cut seconds.
			StartDate = options.StartTime;
			EndDate = options.EndTime;
			// Replaces the duration the setters computed with a plain subtraction, without the
			// next-day rule.
			_duration = EndDate.Subtract(StartDate);

			_inputStartTime.Text = StartDate.ToShortTimeString();
			_inputEndTime.Text = EndDate.ToShortTimeString();
			_inputDuration.Text = _duration.ToString(DurationFormat);

			// These pickers use the planning handlers, which do not check for times in the future.
			_inputStartTime.Click += (a, e) =>
			{
				TimePickerDialog dialog = new TimePickerDialog(TopActivity, OnPlanningStartTimeSet, StartDate.Hour, StartDate.Minute, true);
				dialog.SetCancelable(true);
				dialog.Show();
			};

			_inputEndTime.Click += (a, e) =>
			{
				TimePickerDialog dialog = new TimePickerDialog(TopActivity, OnPlanningEndTimeSet, EndDate.Hour, EndDate.Minute, true);
				dialog.SetCancelable(true);
				dialog.Show();
			};

			Button startButton = _currentAlertDialog.FindViewById<Button>(Resource.Id.timespan_dialog_start_button);
			startButton.Click += (a, e) =>
			{
				// The start "now" uses EndDate's day, while the end "now" below uses StartDate's
				// day.
				DateTime now = new DateTime(EndDate.Year, EndDate.Month, EndDate.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
				DateTime end = EndDate;

				if (IsTimeFailure(now, end))
				{
					return;
				}
				if (now.Subtract(StartDate).Ticks != 0)
				{
					_timeChanged = true;
				}
				StartDate = now;
				_inputStartTime.Text = now.ToShortTimeString();
			};

			Button endButton = _currentAlertDialog.FindViewById<Button>(Resource.Id.timespan_dialog_end_button);
			endButton.Click += (a, e) =>
			{
				DateTime now = new DateTime(StartDate.Year, StartDate.Month, StartDate.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
				DateTime start = StartDate;

				if (IsTimeFailure(start, now))
				{
					return;
				}
				if (now.Subtract(EndDate).Ticks != 0)
				{
					_timeChanged = true;
				}
				EndDate = now;
				_inputEndTime.Text = now.ToShortTimeString();
			};

			Button okButton = _currentAlertDialog.GetButton((int)DialogButtonType.Negative);
			okButton.SetBackgroundColor(new Color(ContextCompat.GetColor(TopActivity.BaseContext, Resource.Color.colorAccent)));
			okButton.SetTextColor(new Color(ContextCompat.GetColor(TopActivity.BaseContext, Resource.Color.white)));

			Button cancelButton = _currentAlertDialog.GetButton((int)DialogButtonType.Positive);
			cancelButton.SetBackgroundColor(new Color(ContextCompat.GetColor(TopActivity.BaseContext, Resource.Color.colorAccent)));
			cancelButton.SetTextColor(new Color(ContextCompat.GetColor(TopActivity.BaseContext, Resource.Color.white)));
			cancelButton.Click += (sender, args) =>
			{
				// Only empty time labels are refused. Otherwise the list is filled and the dialog
				// closes at once.
				if (string.IsNullOrEmpty(_inputStartTime.Text) || string.IsNullOrEmpty(_inputEndTime.Text))
				{
					Toast.MakeText(TopActivity, options.FailureText, ToastLength.Short).Show();
					return;
				}

				outputList.Add(StartDate);
				outputList.Add(EndDate);
				outputList.Add(_inputDuration.Text);
				outputList.Add(_timeChanged);
				resultAction.Invoke(outputList);
				_currentAlertDialog.Dismiss();
			};

			TextView titleText = _currentAlertDialog.FindViewById<TextView>(Resource.Id.planning_timespan_dialog_title);
			titleText.Text = _textSource.GetText("dialog_timespan_title");

			TextView inputStartText = _currentAlertDialog.FindViewById<TextView>(Resource.Id.planning_timespan_dialog_start_text);
			inputStartText.Text = _textSource.GetText("dialog_timespan_start");

			TextView inputEndText = _currentAlertDialog.FindViewById<TextView>(Resource.Id.planning_timespan_dialog_end_text);
			inputEndText.Text = _textSource.GetText("dialog_timespan_end");

			TextView inputDurationText = _currentAlertDialog.FindViewById<TextView>(Resource.Id.timespan_dialog_duration_text);
			inputDurationText.Text = _textSource.GetText("dialog_timespan_duration");

			startButton.Text = _textSource.GetText("dialog_timespan_now");
			endButton.Text = _textSource.GetText("dialog_timespan_now");
		}

		#endregion

		/// <summary>
		/// A limit of 0 or less means no limit. Otherwise both start and end must lie less than
		/// that many hours before now. Example: with a limit of 4, at 15:00 a start at 10:30 is 4.5
		/// hours back, so the span fails.
		/// </summary>
		bool ServiceTimeIsInConstraint(int constraintHours, DateTime endDate, DateTime startDate)
		{
			bool isInConstraint = true;
			DateTime now = DateTime.Now;

			if (constraintHours > 0)
			{
				double hoursSinceEnd = (now - endDate).TotalHours;
				double hoursSinceStart = (now - startDate).TotalHours;
				isInConstraint = hoursSinceEnd < constraintHours && hoursSinceStart < constraintHours;
			}

			return isInConstraint;
		}

		void ShowBackdatedAllowedPopup(int hours)
		{
			// Puts the hour count between two translated parts, separated by spaces.
			string popupMessage = string.Format("{0} {1} {2}", _textSource.GetText("dialog_backdatedmessage_part1"), hours, _textSource.GetText("dialog_backdatedmessage_part2"));

			PopupOptions popupOptionsBackDated = new PopupOptions(
																_textSource.GetText("dialog_backdatedtitle"),
																popupMessage,
																_textSource.GetText("dialog_ok"));
			Mvx.IoCProvider.Resolve<IPopupCreator>().ShowSimplePopup(popupOptionsBackDated, false);
		}

		/// <summary>
		/// Cutoff: the current clock time on EndTime's day, minus the allowed hours and one more
		/// minute. EndTime at or before the cutoff is backdated. Example: now 11:30 with 2 hours
		/// allowed gives 09:29, so an end at 09:00 is backdated and one at 09:30 is not. Only clock
		/// times are compared, so an end on yesterday at 23:00 with 1 hour allowed passes.
		/// </summary>
		bool IsBackdated(DateTime EndTime, int BackDatedHours)
		{
			DateTime currentDate = new DateTime(EndTime.Year, EndTime.Month, EndTime.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);
			DateTime epireDate = currentDate.AddHours(-BackDatedHours).AddMinutes(-1);
			if(EndTime <= epireDate)
			{
				return true;
			}
			return false;
		}

		#region Shared Timespan
		/// <summary>
		/// Called once validation is done. A span whose end clock is before its start clock gets
		/// its end moved to the day after the start. Example: 22:00 to 06:00 becomes 06:00 on the
		/// next day. Returns [StartDate, EndDate, comment, duration text, _timeChanged] and
		/// dismisses the current dialog.
		/// </summary>
		void ServiceTimespanOkButtonAction(Action<List<object>> resultAction, String comment)
		{
			if (IsEndtimeBeforeStarttime(StartDate, EndDate))
			{
				EndDate = new DateTime(StartDate.AddDays(1).Date.Year, StartDate.AddDays(1).Date.Month, StartDate.AddDays(1).Date.Day, EndDate.Hour, EndDate.Minute, 0);
			}
			List<object> outputList = new List<object>{ StartDate,
				EndDate,
				comment,
				_inputDuration.Text,
				_timeChanged};
			resultAction.Invoke(outputList);
			_currentAlertDialog.Dismiss();
		}

		void ShowFutureTimeSpanFailureToast()
		{

			Toast.MakeText(TopActivity, _textSource.GetText("dialog_nofutureserviceallowed"), ToastLength.Short).Show();
		}

		/// <summary>
		/// For a start on today, it refuses a span whose start and end both lie after now, then a
		/// start after the end. Each refusal shows its own toast and returns true. A start on a
		/// later day is not caught here; callers check future times themselves.
		/// </summary>
		bool IsTimeFailure(DateTime startDateTime, DateTime endDateTime)
		{
			DateTime startDate = startDateTime.Date;
			DateTime now = DateTime.Now;
			DateTime startTime = startDateTime;
			DateTime endTime = endDateTime;

			if (startDate == now.Date)
			{
				if (startTime > now && endTime > now)
				{
					ShowFutureTimeSpanFailureToast();
					return true;
				}
				if (startTime > endTime)
				{
					ShowTimeSpanFailureToast();
					return true;
				}
			}

			if (startDate < now.Date && IsEndtimeBeforeStarttime(startTime, endTime))
			{
				DateTime newEndTime = new DateTime(startDateTime.Year, startDateTime.Month, startDateTime.Day, endTime.Hour, endTime.Minute, 0);
				if (newEndTime > now)
				{
					ShowFutureTimeSpanFailureToast();
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Compares hour and minute only and ignores the dates. Example: end 06:00 against start
		/// 22:00 gives true; equal times give false.
		/// </summary>
		static bool IsEndtimeBeforeStarttime(DateTime startTime, DateTime endTime)
		{
			if (endTime.Hour < startTime.Hour)
			{
				return true;
			}
			else if (endTime.Hour == startTime.Hour && endTime.Minute < startTime.Minute)
			{
				return true;
			}
			return false;
		}

		void ShowTimeSpanFailureToast()
		{
			Toast.MakeText(TopActivity, _textSource.GetText("toast_timespanfailure"), ToastLength.Short).Show();
		}
		#endregion

		/// <summary>
		/// Cancel finishes the activity. OK returns [company id, staff id] and closes the dialog
		/// only when both fields are filled; otherwise it shows FailureText and stays open.
		/// </summary>
		public void ShowFirstStartConfigurationDialog(DialogOptions options, Action<List<string>> resultAction)
		{
			Activity topActivity = GetCurrentActivity();
			if (topActivity == null)
			{
				return;
			}

			_currentAlertDialog = new AlertDialog.Builder(topActivity)
				.SetTitle(options.Title)
				.SetMessage(options.Message)
				.SetCancelable(false)
				.SetView(Resource.Layout.FirstStartConfigurationDialog)
				.SetPositiveButton(options.OkText, (EventHandler<DialogClickEventArgs>)null)
				.SetNegativeButton(options.CancelText, (sender, args) =>
				{
					topActivity.Finish();
				})
				.Show();

			EditText inputCompanyId = _currentAlertDialog.FindViewById<EditText>(Resource.Id.firststart_dialog_input_companyid);
			inputCompanyId.Hint = _textSource.GetText("login_companyid_hint");

			EditText inputStaffId = _currentAlertDialog.FindViewById<EditText>(Resource.Id.firststart_dialog_input_staffid);
			inputStaffId.Hint = _textSource.GetText("login_userid_hint");

			Button ok = _currentAlertDialog.GetButton((int)DialogButtonType.Positive);
			ok.Click += (sender, args) =>
			{
				if (!string.IsNullOrEmpty(inputCompanyId.Text) && !string.IsNullOrEmpty(inputStaffId.Text))
				{
					resultAction?.Invoke(new List<string> { inputCompanyId.Text, inputStaffId.Text });
					_currentAlertDialog.Dismiss();
				}
				else
				{
					Toast.MakeText(topActivity, options.FailureText, ToastLength.Short).Show();
				}
			};
		}

		DatePickerDialog _datePickerDialog;
		/// <summary>
		/// Opens on the data service's selected day; the date-set callback is empty. A result is
		/// returned only through the button set with SetButton, which also stores the picked date
		/// for later.
		/// </summary>
		public void ShowDatePickerDialog(DialogOptions options, Action<DateTime> resultAction)
		{
			Activity topActivity = GetCurrentActivity();
			if (topActivity == null)
			{
				return;
			}

			_loginDateTime = Mvx.IoCProvider.Resolve<IProvideDataService>().ChoosenDate;

			_datePickerDialog = new DatePickerDialog(topActivity, (sender, e) =>
			{ }, _loginDateTime.Year, _loginDateTime.Month - 1, _loginDateTime.Day);
			_datePickerDialog.SetButton(options.OkText, (sender, args) =>
			{
				_loginDateTime = _datePickerDialog.DatePicker.DateTime;
				resultAction.Invoke(_loginDateTime);
			});

			_datePickerDialog.Show();
		}


		/// <summary>
		/// categoryList needs at least one entry, because the first entry is preselected and read
		/// as the default. OK returns the last selected entry, and Cancel returns null.
		/// </summary>
		public void ShowWoundProgressCategoryListDialog(DialogOptions options, string[] categoryList, Action<string> resultAction)
		{
			Activity topActivity = GetCurrentActivity();
			if (topActivity == null)
			{
				return;
			}

			string result = categoryList[0];
			_currentAlertDialog = new AlertDialog.Builder(topActivity)
				.SetCancelable(false)
				.SetTitle(options.Title)
				.SetSingleChoiceItems(categoryList, 0, (sender, args) =>
				{
					result = categoryList[args.Which];
				})
				.SetPositiveButton(options.OkText, (sender, args) =>
				{
					resultAction?.Invoke(result);
				})
				.SetNegativeButton(options.CancelText, (sender, args) =>
				{
					resultAction?.Invoke(null);
				})
				.Show();
		}

		/// <summary>
		/// A tap returns the item's index and closes the list. Because the dialog is cancelable,
		/// back dismisses it without a callback.
		/// </summary>
		public void ShowMultipleOptionsDialog(string title, string[] categoryList, Action<int> resultAction)
		{
			Activity topActivity = GetCurrentActivity();
			if (topActivity == null)
			{
				return;
			}

			_currentAlertDialog = new AlertDialog.Builder(topActivity)
				.SetCancelable(true)
				.SetTitle(title)
				.SetItems(categoryList.Select(el => el.ToString()).ToArray(), (sender, args) =>
				{
					resultAction?.Invoke(args.Which);
				})
				.Show();
		}

		/// <summary>
		/// Returns the character at the position as a string, or an empty string if the text is
		/// null or too short. Example: "40" at position 1 gives "0"; "4" at position 1 gives "".
		/// </summary>
		private string GetMaterialUnitFlag(string materialUnit, int position)
		{
			string result = string.Empty;

			if (!string.IsNullOrEmpty(materialUnit) && materialUnit.Length > position)
			{
				result = materialUnit[position].ToString();
			}

			return result;
		}
	}
}
