/*
 * Asks for the start time, count and comment of a service's units and returns them as a
 * ServiceUnitPopupResult. The picker edits only the time of day. OK rebuilds the full start time
 * on the original date and reports whether it moved.
 */
using CommunityToolkit.Maui.Views;
using PeltaVex.Core.Localization;
using PeltaVex.Infrastructure.Models.Popup;

namespace PeltaVex.Popups;

/// <summary>
/// The units of a service (an article): its time, the count and a comment; OK closes with them,
/// Cancel with IsSuccess false.
/// </summary>
public class ServiceUnitPopup : Popup<ServiceUnitPopupResult>
{
    public ServiceUnitPopup(ServiceUnitPopupOptions options)
    {
        // Only the time of day is edited; the date of StartTime is kept and added back on OK.
        var timePicker = new TimePicker { Time = options.StartTime.TimeOfDay, Format = "HH:mm" };
        var countEntry = new Entry { Placeholder = AppResources.dialog_counttext, Keyboard = Keyboard.Numeric };
        var commentEditor = new Editor { Placeholder = AppResources.add_commenthint, Text = options.CommentText };

        var cancelButton = new Button { Text = AppResources.dialog_cancel };
        cancelButton.Clicked += async (_, _) => await CloseAsync(new ServiceUnitPopupResult());
        var okButton = new Button { Text = AppResources.dialog_ok };
        okButton.Clicked += async (_, _) =>
        {
            // With a StartTime at 08:30 and 09:15 picked, this gives the same date at 09:15 and
            // IsTimeChanged true. A null picker time gives midnight of that date.
            var startTime = options.StartTime.Date.Add(timePicker.Time ?? TimeSpan.Zero);
            // Count is handed back as the raw entry text, unparsed, so it may be empty or null.
            await CloseAsync(new ServiceUnitPopupResult
            {
                IsSuccess = true,
                IsTimeChanged = startTime != options.StartTime,
                StartTime = startTime,
                Count = countEntry.Text,
                Comment = commentEditor.Text,
            });
        };

        Content = new VerticalStackLayout
        {
            Padding = 15,
            Spacing = 10,
            BackgroundColor = Colors.White,
            Children =
            {
                new Label { Text = string.IsNullOrEmpty(options.Title) ? AppResources.dialog_timespan_title : options.Title, FontAttributes = FontAttributes.Bold },
                new Label { Text = options.ServiceName },
                new Label { Text = AppResources.dialog_timespan_start },
                timePicker,
                countEntry,
                commentEditor,
                new HorizontalStackLayout { Spacing = 5, HorizontalOptions = LayoutOptions.End, Children = { cancelButton, okButton } },
            }
        };
    }
}
