/*
 * Holds one weekday choice: an optional day, its label, and a selection flag that notifies when
 * changed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace PeltaVex.Controls
{
    public partial class DayItem: ObservableObject
    {
        public DayOfWeek? Day { get; set; }
        public String DisplayText { get; set; }

        [ObservableProperty]
        bool isSelected;
    }
}
