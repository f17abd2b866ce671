// Stand-in for UraniumUI.Material's TextField, TimePickerField, DatePickerField and PickerField
// (the package is not served here), written from the app's calls only:
// - TextField (LoginPage.xaml, ResetPasswordPopup.xaml; base of the app's TallevioNumericTextField):
//   Text, TextColor, IsPassword, IsTextPredictionEnabled, SelectionHighlightColor, Keyboard.
// - TimePickerField (the timespan popups, the code-built editor pages; base of
//   TallevioTimePickerField): Time, TextColor.
// - DatePickerField (the code-built editor pages; base of TallevioDatePickerField): Date,
//   MinimumDate, MaximumDate, TextColor.
// - PickerField (the code-built editor pages): ItemsSource, SelectedItem, ItemDisplayBinding,
//   TextColor.
// Each is an InputField around the matching MAUI control, whose value is bound both ways to the
// field's.
using System.Collections;

namespace UraniumUI.Material.Controls
{
    /// <summary>
    /// Each field's constructor takes the editor from Content (a subclass's override may supply it;
    /// otherwise a new Entry, TimePicker, DatePicker or Picker is made) and binds it one-way to the
    /// field's colour, format, keyboard and other settings, with Title becoming the Entry's
    /// placeholder or the Picker's title. It then calls InitializeContent to place the editor in
    /// the field. Each value change runs OnValueChanged, which refreshes the clear button and any
    /// shown validation messages. ValidationValue and HasValue give the value to the validations
    /// and the clear button, and Clear sets it to empty or null. A date limit of null clears the
    /// DatePicker's own limit back to its default.
    /// </summary>
    public class TextField : InputField
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(TextField), null, BindingMode.TwoWay,
            propertyChanged: (b, _, _) => ((TextField)b).OnValueChanged());

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor), typeof(Color), typeof(TextField), null);

        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(
            nameof(IsPassword), typeof(bool), typeof(TextField), false);

        public static readonly BindableProperty IsTextPredictionEnabledProperty = BindableProperty.Create(
            nameof(IsTextPredictionEnabled), typeof(bool), typeof(TextField), true);

        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(
            nameof(Keyboard), typeof(Keyboard), typeof(TextField), Keyboard.Default);

        public static readonly BindableProperty SelectionHighlightColorProperty = BindableProperty.Create(
            nameof(SelectionHighlightColor), typeof(Color), typeof(TextField), null);

        public TextField()
        {
            Content ??= new Entry();
            if (Content is Entry entry)
            {
                entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
                entry.SetBinding(Entry.TextColorProperty, new Binding(nameof(TextColor), source: this));
                entry.SetBinding(Entry.IsPasswordProperty, new Binding(nameof(IsPassword), source: this));
                entry.SetBinding(InputView.IsTextPredictionEnabledProperty, new Binding(nameof(IsTextPredictionEnabled), source: this));
                entry.SetBinding(InputView.KeyboardProperty, new Binding(nameof(Keyboard), source: this));
                entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Title), source: this));
            }
            InitializeContent();
        }

        /// <summary>
        /// The Entry the text is typed into.
        /// </summary>
        public Entry EntryView => Content as Entry;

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

        public bool IsPassword
        {
            get => (bool)GetValue(IsPasswordProperty);
            set => SetValue(IsPasswordProperty, value);
        }

        public bool IsTextPredictionEnabled
        {
            get => (bool)GetValue(IsTextPredictionEnabledProperty);
            set => SetValue(IsTextPredictionEnabledProperty, value);
        }

        public Keyboard Keyboard
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

        public Color SelectionHighlightColor
        {
            get => (Color)GetValue(SelectionHighlightColorProperty);
            set => SetValue(SelectionHighlightColorProperty, value);
        }

        protected override object ValidationValue => Text;

        protected override bool HasValue => !string.IsNullOrEmpty(Text);

        public override void Clear() => Text = string.Empty;
    }

    public class TimePickerField : InputField
    {
        public static readonly BindableProperty TimeProperty = BindableProperty.Create(
            nameof(Time), typeof(TimeSpan?), typeof(TimePickerField), null, BindingMode.TwoWay,
            propertyChanged: (b, _, _) => ((TimePickerField)b).OnValueChanged());

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor), typeof(Color), typeof(TimePickerField), null);

        public static readonly BindableProperty FormatProperty = BindableProperty.Create(
            nameof(Format), typeof(string), typeof(TimePickerField), "t");

        public TimePickerField()
        {
            Content ??= new TimePicker();
            if (Content is TimePicker picker)
            {
                picker.SetBinding(TimePicker.TimeProperty, new Binding(nameof(Time), BindingMode.TwoWay, source: this));
                picker.SetBinding(TimePicker.TextColorProperty, new Binding(nameof(TextColor), source: this));
                picker.SetBinding(TimePicker.FormatProperty, new Binding(nameof(Format), source: this));
            }
            InitializeContent();
        }

        public TimeSpan? Time
        {
            get => (TimeSpan?)GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public string Format
        {
            get => (string)GetValue(FormatProperty);
            set => SetValue(FormatProperty, value);
        }

        protected override object ValidationValue => Time;

        protected override bool HasValue => Time != null;

        public override void Clear() => Time = null;
    }

    public class DatePickerField : InputField
    {
        public static readonly BindableProperty DateProperty = BindableProperty.Create(
            nameof(Date), typeof(DateTime?), typeof(DatePickerField), null, BindingMode.TwoWay,
            propertyChanged: (b, _, _) => ((DatePickerField)b).OnValueChanged());

        public static readonly BindableProperty MinimumDateProperty = BindableProperty.Create(
            nameof(MinimumDate), typeof(DateTime?), typeof(DatePickerField), null,
            propertyChanged: (b, _, n) => ((DatePickerField)b).SetPickerLimit(DatePicker.MinimumDateProperty, (DateTime?)n));

        public static readonly BindableProperty MaximumDateProperty = BindableProperty.Create(
            nameof(MaximumDate), typeof(DateTime?), typeof(DatePickerField), null,
            propertyChanged: (b, _, n) => ((DatePickerField)b).SetPickerLimit(DatePicker.MaximumDateProperty, (DateTime?)n));

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor), typeof(Color), typeof(DatePickerField), null);

        public static readonly BindableProperty FormatProperty = BindableProperty.Create(
            nameof(Format), typeof(string), typeof(DatePickerField), "d");

        public DatePickerField()
        {
            Content ??= new DatePicker();
            if (Content is DatePicker picker)
            {
                picker.SetBinding(DatePicker.DateProperty, new Binding(nameof(Date), BindingMode.TwoWay, source: this));
                picker.SetBinding(DatePicker.TextColorProperty, new Binding(nameof(TextColor), source: this));
                picker.SetBinding(DatePicker.FormatProperty, new Binding(nameof(Format), source: this));
            }
            InitializeContent();
        }

        public DateTime? Date
        {
            get => (DateTime?)GetValue(DateProperty);
            set => SetValue(DateProperty, value);
        }

        public DateTime? MinimumDate
        {
            get => (DateTime?)GetValue(MinimumDateProperty);
            set => SetValue(MinimumDateProperty, value);
        }

        public DateTime? MaximumDate
        {
            get => (DateTime?)GetValue(MaximumDateProperty);
            set => SetValue(MaximumDateProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public string Format
        {
            get => (string)GetValue(FormatProperty);
            set => SetValue(FormatProperty, value);
        }

        protected override object ValidationValue => Date;

        protected override bool HasValue => Date != null;

        public override void Clear() => Date = null;

        // A limit that is not given leaves the picker's own.
        private void SetPickerLimit(BindableProperty property, DateTime? value)
        {
            if (Content is not DatePicker picker)
            {
                return;
            }
            if (value == null)
            {
                picker.ClearValue(property);
            }
            else
            {
                picker.SetValue(property, value);
            }
        }
    }

    public class PickerField : InputField
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IList), typeof(PickerField), null);

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(PickerField), null, BindingMode.TwoWay,
            propertyChanged: (b, _, _) => ((PickerField)b).OnValueChanged());

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(PickerField), -1, BindingMode.TwoWay);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor), typeof(Color), typeof(PickerField), null);

        public PickerField()
        {
            Content ??= new Picker();
            if (Content is Picker picker)
            {
                picker.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(ItemsSource), source: this));
                picker.SetBinding(Picker.SelectedItemProperty, new Binding(nameof(SelectedItem), BindingMode.TwoWay, source: this));
                picker.SetBinding(Picker.SelectedIndexProperty, new Binding(nameof(SelectedIndex), BindingMode.TwoWay, source: this));
                picker.SetBinding(Picker.TextColorProperty, new Binding(nameof(TextColor), source: this));
                picker.SetBinding(Picker.TitleProperty, new Binding(nameof(Title), source: this));
            }
            InitializeContent();
        }

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        /// <summary>
        /// What each item shows (the item's text when null).
        /// </summary>
        public BindingBase ItemDisplayBinding
        {
            get => (Content as Picker)?.ItemDisplayBinding;
            set
            {
                if (Content is Picker picker)
                {
                    picker.ItemDisplayBinding = value;
                }
            }
        }

        protected override object ValidationValue => SelectedItem;

        protected override bool HasValue => SelectedItem != null;

        public override void Clear() => SelectedItem = null;
    }
}
