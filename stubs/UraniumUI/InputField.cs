// Stand-in for UraniumUI.Material's InputField, the base of its text, date, time and picker
// fields (the package is not served here), written from the app's calls only: XAML and code set
// Title, TitleColor, Icon, CornerRadius, BorderColor, AllowClear and FontAutoScalingEnabled (also
// through InputField.TitleProperty etc.), fill Validations and Attachments, and
// TallevioTimePickerField overrides Content (the editor view inside the field).
//
// A field is a vertical stack of MAUI controls: a Label with the title, a Border (BorderColor,
// CornerRadius) around a row of [icon Image][editor view][attachments][clear Button], and a red
// Label with the messages of the broken validations, shown once the field has been validated.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using InputKit.Shared.Controls;
using InputKit.Shared.Validations;
using Microsoft.Maui.Controls.Shapes;

namespace UraniumUI.Material.Controls
{
    public abstract class InputField : VerticalStackLayout, IValidatable
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            nameof(Title), typeof(string), typeof(InputField), null, propertyChanged: (b, _, _) => ((InputField)b).UpdateTitle());

        public static readonly BindableProperty TitleColorProperty = BindableProperty.Create(
            nameof(TitleColor), typeof(Color), typeof(InputField), Colors.Gray, propertyChanged: (b, _, _) => ((InputField)b).UpdateTitle());

        public static readonly BindableProperty IconProperty = BindableProperty.Create(
            nameof(Icon), typeof(ImageSource), typeof(InputField), null, propertyChanged: (b, _, _) => ((InputField)b).UpdateIcon());

        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(
            nameof(CornerRadius), typeof(double), typeof(InputField), 8d, propertyChanged: (b, _, _) => ((InputField)b).UpdateBorder());

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
            nameof(BorderColor), typeof(Color), typeof(InputField), Colors.Gray, propertyChanged: (b, _, _) => ((InputField)b).UpdateBorder());

        public static readonly BindableProperty AccentColorProperty = BindableProperty.Create(
            nameof(AccentColor), typeof(Color), typeof(InputField), null);

        public static readonly BindableProperty FontAutoScalingEnabledProperty = BindableProperty.Create(
            nameof(FontAutoScalingEnabled), typeof(bool), typeof(InputField), true, propertyChanged: (b, _, _) => ((InputField)b).UpdateFontScaling());

        public static readonly BindableProperty AllowClearProperty = BindableProperty.Create(
            nameof(AllowClear), typeof(bool), typeof(InputField), true, propertyChanged: (b, _, _) => ((InputField)b).UpdateClearButton());

        private readonly Label _titleLabel = new() { FontSize = 12, IsVisible = false };
        private readonly Image _iconImage = new() { WidthRequest = 24, HeightRequest = 24, VerticalOptions = LayoutOptions.Center, IsVisible = false };
        private readonly HorizontalStackLayout _attachmentsLayout = new() { Spacing = 2, VerticalOptions = LayoutOptions.Center };
        private readonly Button _clearButton = new() { Text = "✕", Padding = 0, VerticalOptions = LayoutOptions.Center, IsVisible = false };
        private readonly Grid _row = new() { ColumnSpacing = 4, Padding = new Thickness(8, 0) };
        private readonly Border _border = new() { StrokeThickness = 1, Padding = 0 };
        private readonly Label _validationLabel = new() { TextColor = Colors.Red, FontSize = 12, IsVisible = false };
        private View _content;
        private bool _validationShown;

        protected InputField()
        {
            Spacing = 2;
            _row.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            _row.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            _row.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            _row.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            _row.Add(_iconImage, 0);
            _row.Add(_attachmentsLayout, 2);
            _row.Add(_clearButton, 3);
            _border.Content = _row;
            _clearButton.Clicked += (_, _) => Clear();

            Children.Add(_titleLabel);
            Children.Add(_border);
            Children.Add(_validationLabel);

            var validations = new ObservableCollection<IValidation>();
            validations.CollectionChanged += OnValidationsChanged;
            Validations = validations;

            var attachments = new ObservableCollection<View>();
            attachments.CollectionChanged += OnAttachmentsChanged;
            Attachments = attachments;

            UpdateBorder();
            UpdateTitle();
        }

        /// <summary>
        /// The editor inside the field (an Entry, TimePicker, DatePicker or Picker). Fields read it
        /// once when they are built, so an override must return its view from the start.
        /// </summary>
        public virtual View Content
        {
            get => _content;
            set => _content = value;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public Color TitleColor
        {
            get => (Color)GetValue(TitleColorProperty);
            set => SetValue(TitleColorProperty, value);
        }

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        /// <summary>
        /// The colour of the border and title while the editor has the focus.
        /// </summary>
        public Color AccentColor
        {
            get => (Color)GetValue(AccentColorProperty);
            set => SetValue(AccentColorProperty, value);
        }

        public bool FontAutoScalingEnabled
        {
            get => (bool)GetValue(FontAutoScalingEnabledProperty);
            set => SetValue(FontAutoScalingEnabledProperty, value);
        }

        /// <summary>
        /// Shows a clear button while the field has a value.
        /// </summary>
        public bool AllowClear
        {
            get => (bool)GetValue(AllowClearProperty);
            set => SetValue(AllowClearProperty, value);
        }

        /// <summary>
        /// The rules the field's value must keep (checked by a form's submit, or by Validate).
        /// </summary>
        public IList<IValidation> Validations { get; }

        /// <summary>
        /// Views shown at the end of the field, e.g. <see cref="TextFieldPasswordShowHideAttachment"/>.
        /// </summary>
        public IList<View> Attachments { get; }

        /// <summary>
        /// The value the validations check.
        /// </summary>
        protected abstract object ValidationValue { get; }

        /// <summary>
        /// Whether the field has a value the clear button could remove.
        /// </summary>
        protected abstract bool HasValue { get; }

        public bool IsValid => Validations.All(v => v.Validate(ValidationValue));

        /// <summary>
        /// The messages of the validations the current value breaks.
        /// </summary>
        public IReadOnlyList<string> ValidationMessages =>
            Validations.Where(v => !v.Validate(ValidationValue)).Select(v => v.Message).ToList();

        /// <summary>
        /// Shows the messages of the broken validations under the field, and from then on keeps
        /// them current as the value changes.
        /// </summary>
        public void DisplayValidation()
        {
            _validationShown = true;
            UpdateValidationLabel();
        }

        /// <summary>
        /// Validates and shows the result; true when the value is valid.
        /// </summary>
        public bool Validate()
        {
            DisplayValidation();
            return IsValid;
        }

        /// <summary>
        /// Empties the field's value (the clear button).
        /// </summary>
        public abstract void Clear();

        /// <summary>
        /// Puts the field's editor into the field. Each field calls it from its constructor, once
        /// its editor (see <see cref="Content"/>) is there.
        /// </summary>
        protected void InitializeContent()
        {
            var content = Content;
            if (content == null)
            {
                return;
            }
            _row.Add(content, 1);
            content.Focused += (_, _) => UpdateBorder(focused: true);
            content.Unfocused += (_, _) => UpdateBorder();
            UpdateFontScaling();
        }

        /// <summary>
        /// Fields call this when their value changes.
        /// </summary>
        protected void OnValueChanged()
        {
            UpdateClearButton();
            if (_validationShown)
            {
                UpdateValidationLabel();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var validation in Validations.OfType<BindableObject>())
            {
                SetInheritedBindingContext(validation, BindingContext);
            }
        }

        private void OnValidationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var validation in e.NewItems?.OfType<BindableObject>() ?? [])
            {
                SetInheritedBindingContext(validation, BindingContext);
            }
            if (_validationShown)
            {
                UpdateValidationLabel();
            }
        }

        private void OnAttachmentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _attachmentsLayout.Children.Clear();
            foreach (var attachment in Attachments)
            {
                _attachmentsLayout.Children.Add(attachment);
            }
        }

        private void UpdateValidationLabel()
        {
            var messages = ValidationMessages;
            _validationLabel.Text = string.Join(Environment.NewLine, messages);
            _validationLabel.IsVisible = messages.Count > 0;
        }

        private void UpdateTitle()
        {
            _titleLabel.Text = Title;
            _titleLabel.TextColor = TitleColor;
            _titleLabel.IsVisible = !string.IsNullOrEmpty(Title);
        }

        private void UpdateIcon()
        {
            _iconImage.Source = Icon;
            _iconImage.IsVisible = Icon != null;
        }

        private void UpdateBorder(bool focused = false)
        {
            _border.Stroke = focused && AccentColor != null ? AccentColor : BorderColor;
            _border.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(CornerRadius) };
        }

        private void UpdateClearButton() => _clearButton.IsVisible = AllowClear && HasValue && IsEnabled;

        private void UpdateFontScaling()
        {
            _titleLabel.FontAutoScalingEnabled = FontAutoScalingEnabled;
            _validationLabel.FontAutoScalingEnabled = FontAutoScalingEnabled;
            switch (Content)
            {
                case InputView input:
                    input.FontAutoScalingEnabled = FontAutoScalingEnabled;
                    break;
                case TimePicker timePicker:
                    timePicker.FontAutoScalingEnabled = FontAutoScalingEnabled;
                    break;
                case DatePicker datePicker:
                    datePicker.FontAutoScalingEnabled = FontAutoScalingEnabled;
                    break;
                case Picker picker:
                    picker.FontAutoScalingEnabled = FontAutoScalingEnabled;
                    break;
            }
        }
    }
}
