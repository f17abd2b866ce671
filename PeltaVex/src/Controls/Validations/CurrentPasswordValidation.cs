/*
 * Passes only when the entered text equals CurrentPassword exactly, case included. A null text and
 * a null password both count as empty, so two empty values match.
 */
using InputKit.Shared.Validations;

namespace PeltaVex.Controls.Validations
{
    /// <summary>
    /// The text is the user's current password.
    /// </summary>
    public class CurrentPasswordValidation : BindableObject, IValidation
    {
        /// <summary>
        /// Bindable so the expected password can come from a binding.
        /// </summary>
        public static readonly BindableProperty CurrentPasswordProperty = BindableProperty.Create(
            nameof(CurrentPassword), typeof(string), typeof(CurrentPasswordValidation));

        public string CurrentPassword
        {
            get => (string)GetValue(CurrentPasswordProperty);
            set => SetValue(CurrentPasswordProperty, value);
        }

        public string Message { get; set; }

        public bool Validate(object value) => (value as string ?? string.Empty) == (CurrentPassword ?? string.Empty);
    }
}
