/*
 * Swaps in a transparent inner picker whose ITimePicker.Time setter re-applies and announces a
 * value even when it matches the current one.
 */
using Microsoft.Maui;
using Plainer.Maui.Controls;
using UraniumUI.Material.Controls;

namespace PeltaVex.Controls;

public class TallevioTimePickerField : TimePickerField
{
	public override View Content { get; set; } = new TallevioTimePicker { VerticalOptions = LayoutOptions.Center, Margin = new Thickness(16, 0), Opacity = 0 };
}

internal class TallevioTimePicker : TimePickerView, ITimePicker
{
	TimeSpan? ITimePicker.Time
	{
		get => Time;
		set
		{
			// Nudging Time by one second first makes the next assignment a real change even for an
			// equal value.
			if (value == Time)
				Time += TimeSpan.FromSeconds(1);
			Time = value;
			OnPropertyChanged(nameof(Time));
		}
	}
}
