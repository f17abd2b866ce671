// Stand-in for Plainer.Maui's TimePickerView (the package is not served here), written from the
// app's use only: Controls/TallevioTimePickerField.cs derives TallevioTimePicker from it, reads
// and sets Time and raises OnPropertyChanged(nameof(Time)). It is the MAUI TimePicker, drawn
// without the platform's own underline or border (nothing to draw here), so it is the TimePicker
// itself: Time is TimePicker.Time (TimeSpan? on MAUI 10).
namespace Plainer.Maui.Controls
{
    public class TimePickerView : TimePicker
    {
    }
}
