using CommunityToolkit.Mvvm.ComponentModel;

namespace PeltaVex.Controls
{
    /// <summary>
    /// One segment of a <see cref="TallevioSegmentedControl"/>: its id (the control's
    /// SelectedValue), text, optional icon and colours.
    /// </summary>
    public partial class SegmentedControlItem : ObservableObject
    {
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(HasIcon))]
        private string _icon;

        [ObservableProperty]
        private bool _isSelected;

        public string Id { get; set; }

        public string Text { get; set; }

        public bool HasIcon => !string.IsNullOrEmpty(Icon);

        public Color IconColor { get; set; } = Colors.Black;

        public Color SelectedColor { get; set; } = Colors.LightGray;

        public Color UnselectedColor { get; set; } = Colors.Transparent;
    }
}
