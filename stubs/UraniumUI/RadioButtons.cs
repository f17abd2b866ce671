// Stand-in for UraniumUI.Material's RadioButtonGroupView and RadioButton (the package is not
// served here), written from the app's use only: AdminServicesPage.xaml and
// AddAdditionalServicesPage.xaml fill a RadioButtonGroupView (Orientation, SelectedIndex,
// SelectedItem, BindableLayout.ItemsSource/ItemTemplate) with RadioButtons (Text, TextColor,
// Color, CircleColor, LabelPosition, TextFontSize).
//
// A RadioButton is a ContentView around a MAUI RadioButton whose IsChecked is bound both ways to
// its own; the group keeps one of its buttons checked and reports it as SelectedIndex and
// SelectedItem (the button's Value, else its BindingContext: the item it was made for).
namespace UraniumUI.Material.Controls
{
    /// <summary>
    /// Which side of the circle the text is on.
    /// </summary>
    public enum LabelPosition
    {
        After,
        Before,
    }

    public class RadioButton : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(RadioButton), null);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor), typeof(Color), typeof(RadioButton), null);

        public static readonly BindableProperty TextFontSizeProperty = BindableProperty.Create(
            nameof(TextFontSize), typeof(double), typeof(RadioButton), 14d);

        /// <summary>
        /// Color is stored in this stub but bound to no part of ButtonView, which takes only Text,
        /// TextColor, TextFontSize, CircleColor and IsChecked, so the checked dot keeps the MAUI
        /// radio button's own colour; in UraniumUI, Color sets the colour of the checked dot.
        /// </summary>
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(
            nameof(Color), typeof(Color), typeof(RadioButton), null);

        public static readonly BindableProperty CircleColorProperty = BindableProperty.Create(
            nameof(CircleColor), typeof(Color), typeof(RadioButton), null);

        public static readonly BindableProperty LabelPositionProperty = BindableProperty.Create(
            nameof(LabelPosition), typeof(LabelPosition), typeof(RadioButton), LabelPosition.After,
            propertyChanged: (b, _, n) => ((RadioButton)b).ButtonView.FlowDirection =
                (LabelPosition)n == LabelPosition.Before ? FlowDirection.RightToLeft : FlowDirection.LeftToRight);

        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
            nameof(IsChecked), typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay,
            propertyChanged: (b, _, n) => ((RadioButton)b).CheckedChanged?.Invoke(b, new CheckedChangedEventArgs((bool)n)));

        public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            nameof(Value), typeof(object), typeof(RadioButton), null);

        public RadioButton()
        {
            ButtonView = new Microsoft.Maui.Controls.RadioButton();
            ButtonView.SetBinding(Microsoft.Maui.Controls.RadioButton.ContentProperty, new Binding(nameof(Text), source: this));
            ButtonView.SetBinding(Microsoft.Maui.Controls.RadioButton.TextColorProperty, new Binding(nameof(TextColor), source: this));
            ButtonView.SetBinding(Microsoft.Maui.Controls.RadioButton.FontSizeProperty, new Binding(nameof(TextFontSize), source: this));
            ButtonView.SetBinding(Microsoft.Maui.Controls.RadioButton.BorderColorProperty, new Binding(nameof(CircleColor), source: this));
            ButtonView.SetBinding(Microsoft.Maui.Controls.RadioButton.IsCheckedProperty, new Binding(nameof(IsChecked), BindingMode.TwoWay, source: this));
            Content = ButtonView;
        }

        /// <summary>
        /// The MAUI radio button that shows the circle and the text and is tapped.
        /// </summary>
        public Microsoft.Maui.Controls.RadioButton ButtonView { get; }

        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public double TextFontSize
        {
            get => (double)GetValue(TextFontSizeProperty);
            set => SetValue(TextFontSizeProperty, value);
        }

        /// <summary>
        /// The colour of the checked dot.
        /// </summary>
        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        /// <summary>
        /// The colour of the circle.
        /// </summary>
        public Color CircleColor
        {
            get => (Color)GetValue(CircleColorProperty);
            set => SetValue(CircleColorProperty, value);
        }

        public LabelPosition LabelPosition
        {
            get => (LabelPosition)GetValue(LabelPositionProperty);
            set => SetValue(LabelPositionProperty, value);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        /// <summary>
        /// What the group reports as SelectedItem when this button is checked (its BindingContext
        /// when not set).
        /// </summary>
        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        internal object SelectionValue => IsSet(ValueProperty) ? Value : BindingContext;
    }

    /// <summary>
    /// A stack of RadioButtons of which at most one is checked.
    /// </summary>
    public class RadioButtonGroupView : StackLayout
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(RadioButtonGroupView), -1, BindingMode.TwoWay,
            propertyChanged: (b, _, _) => ((RadioButtonGroupView)b).OnSelectedIndexChanged());

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(RadioButtonGroupView), null, BindingMode.TwoWay,
            propertyChanged: (b, _, _) => ((RadioButtonGroupView)b).OnSelectedItemChanged());

        private bool _updating;

        public RadioButtonGroupView()
        {
            ChildAdded += OnChildAdded;
            ChildRemoved += OnChildRemoved;
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// The group's radio buttons, in order.
        /// </summary>
        public IReadOnlyList<RadioButton> Buttons => Children.OfType<RadioButton>().ToList();

        private void OnChildAdded(object sender, ElementEventArgs e)
        {
            if (e.Element is not RadioButton button)
            {
                return;
            }
            button.CheckedChanged += OnButtonCheckedChanged;
            button.BindingContextChanged += OnButtonBindingContextChanged;
            if (button.IsChecked)
            {
                Select(button);
            }
            else
            {
                ApplySelection();
            }
        }

        private void OnChildRemoved(object sender, ElementEventArgs e)
        {
            if (e.Element is not RadioButton button)
            {
                return;
            }
            button.CheckedChanged -= OnButtonCheckedChanged;
            button.BindingContextChanged -= OnButtonBindingContextChanged;
        }

        private void OnButtonBindingContextChanged(object sender, EventArgs e) => ApplySelection();

        private void OnButtonCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            if (_updating || !e.Value)
            {
                return;
            }
            Select((RadioButton)sender);
        }

        // A checked button becomes the selection: the others are unchecked.
        private void Select(RadioButton selected)
        {
            _updating = true;
            try
            {
                foreach (var button in Buttons)
                {
                    if (button != selected)
                    {
                        button.IsChecked = false;
                    }
                }
                SelectedIndex = Buttons.ToList().IndexOf(selected);
                SelectedItem = selected.SelectionValue;
            }
            finally
            {
                _updating = false;
            }
            SelectedItemChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnSelectedIndexChanged()
        {
            if (_updating)
            {
                return;
            }
            var buttons = Buttons;
            var index = SelectedIndex;
            _updating = true;
            try
            {
                for (var i = 0; i < buttons.Count; i++)
                {
                    buttons[i].IsChecked = i == index;
                }
                if (index >= 0 && index < buttons.Count)
                {
                    SelectedItem = buttons[index].SelectionValue;
                }
            }
            finally
            {
                _updating = false;
            }
        }

        private void OnSelectedItemChanged()
        {
            if (_updating)
            {
                return;
            }
            ApplySelection(fromItem: true);
        }

        // Checks the button of SelectedItem (or, when no button has it, of SelectedIndex).
        private void ApplySelection(bool fromItem = false)
        {
            if (_updating)
            {
                return;
            }
            var buttons = Buttons;
            var index = -1;
            if (SelectedItem != null)
            {
                index = buttons.ToList().FindIndex(b => Equals(b.SelectionValue, SelectedItem));
            }
            if (index < 0 && !fromItem)
            {
                index = SelectedIndex;
            }
            if (index < 0 || index >= buttons.Count)
            {
                return;
            }
            _updating = true;
            try
            {
                for (var i = 0; i < buttons.Count; i++)
                {
                    buttons[i].IsChecked = i == index;
                }
                SelectedIndex = index;
                var value = buttons[index].SelectionValue;
                if (value != null && !Equals(value, SelectedItem))
                {
                    SelectedItem = value;
                }
            }
            finally
            {
                _updating = false;
            }
        }
    }
}
