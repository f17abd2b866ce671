// Stand-in for InputKit.Maui's form view (the package is not served here), written from the app's
// calls only: LoginPage.xaml and ResetPasswordPopup.xaml lay their fields out in a FormView
// (Spacing, SubmitCommand) and mark the button that sends the form with FormView.IsSubmitButton.
// Submitting validates every field of the form and runs SubmitCommand only when all are valid;
// each invalid field shows the messages of its broken validations.
using System.Windows.Input;
using InputKit.Shared.Validations;

namespace InputKit.Shared.Controls
{
    /// <summary>
    /// A field a form can check: its value against its validations.
    /// </summary>
    public interface IValidatable
    {
        /// <summary>
        /// True when every validation of the field accepts its current value.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Shows the messages of the broken validations (or none when the field is valid).
        /// </summary>
        void DisplayValidation();
    }

    /// <summary>
    /// A vertical stack of fields and buttons. A button marked with <see cref="IsSubmitButtonProperty"/>
    /// submits the form when it is clicked (or tapped, for another view).
    /// </summary>
    public class FormView : StackLayout
    {
        public static readonly BindableProperty SubmitCommandProperty = BindableProperty.Create(
            nameof(SubmitCommand), typeof(ICommand), typeof(FormView));

        public static readonly BindableProperty SubmitCommandParameterProperty = BindableProperty.Create(
            nameof(SubmitCommandParameter), typeof(object), typeof(FormView));

        public static readonly BindableProperty IsSubmitButtonProperty = BindableProperty.CreateAttached(
            "IsSubmitButton", typeof(bool), typeof(FormView), false, propertyChanged: OnIsSubmitButtonChanged);

        private static readonly BindableProperty SubmitTapProperty = BindableProperty.CreateAttached(
            "SubmitTap", typeof(TapGestureRecognizer), typeof(FormView), null);

        public FormView()
        {
            Orientation = StackOrientation.Vertical;
        }

        public ICommand SubmitCommand
        {
            get => (ICommand)GetValue(SubmitCommandProperty);
            set => SetValue(SubmitCommandProperty, value);
        }

        public object SubmitCommandParameter
        {
            get => GetValue(SubmitCommandParameterProperty);
            set => SetValue(SubmitCommandParameterProperty, value);
        }

        public static bool GetIsSubmitButton(BindableObject view) => (bool)view.GetValue(IsSubmitButtonProperty);

        public static void SetIsSubmitButton(BindableObject view, bool value) => view.SetValue(IsSubmitButtonProperty, value);

        /// <summary>
        /// Raised after a submit whose fields were all valid, before SubmitCommand runs.
        /// </summary>
        public event EventHandler Submitted;

        /// <summary>
        /// True when every field of the form is valid (nothing is shown).
        /// </summary>
        public bool IsValidated => Fields().All(f => f.IsValid);

        /// <summary>
        /// The fields of the form: the validatable views inside it, in layout order.
        /// </summary>
        public IReadOnlyList<IValidatable> Fields()
        {
            var fields = new List<IValidatable>();
            Collect(this, fields);
            return fields;
        }

        /// <summary>
        /// Validates every field, showing each one's messages; when all are valid, runs
        /// SubmitCommand. Returns whether the form was valid.
        /// </summary>
        public bool Submit()
        {
            var fields = Fields();
            foreach (var field in fields)
            {
                field.DisplayValidation();
            }

            if (!fields.All(f => f.IsValid))
            {
                return false;
            }

            Submitted?.Invoke(this, EventArgs.Empty);
            var command = SubmitCommand;
            var parameter = SubmitCommandParameter;
            if (command?.CanExecute(parameter) == true)
            {
                command.Execute(parameter);
            }
            return true;
        }

        private static void Collect(IVisualTreeElement element, List<IValidatable> fields)
        {
            foreach (var child in element.GetVisualChildren())
            {
                if (child is IValidatable field)
                {
                    // A field's own parts are not fields of the form.
                    fields.Add(field);
                    continue;
                }
                if (child is VisualElement { IsVisible: false })
                {
                    continue;
                }
                Collect(child, fields);
            }
        }

        private static void OnIsSubmitButtonChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var isSubmit = (bool)newValue;
            if (bindable is Button button)
            {
                button.Clicked -= OnSubmitButtonClicked;
                if (isSubmit)
                {
                    button.Clicked += OnSubmitButtonClicked;
                }
                return;
            }

            if (bindable is View view)
            {
                if (view.GetValue(SubmitTapProperty) is TapGestureRecognizer oldTap)
                {
                    view.GestureRecognizers.Remove(oldTap);
                    view.ClearValue(SubmitTapProperty);
                }
                if (isSubmit)
                {
                    var tap = new TapGestureRecognizer { Command = new Command(() => SubmitFormOf(view)) };
                    view.GestureRecognizers.Add(tap);
                    view.SetValue(SubmitTapProperty, tap);
                }
            }
        }

        private static void OnSubmitButtonClicked(object sender, EventArgs e) => SubmitFormOf(sender as Element);

        private static void SubmitFormOf(Element element)
        {
            for (var parent = element?.Parent; parent != null; parent = parent.Parent)
            {
                if (parent is FormView form)
                {
                    form.Submit();
                    return;
                }
            }
        }
    }
}
