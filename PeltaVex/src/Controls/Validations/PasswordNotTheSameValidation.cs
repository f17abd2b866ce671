/*
 * Validation that fails when the entered password equals LastPassword. LastPassword is a bindable
 * property, so the page can bind the previous password into it.
 */
using InputKit.Shared.Validations;

namespace PeltaVex.Controls.Validations
{
    /// <summary>
    /// The new password differs from the last one.
    /// </summary>
    public class PasswordNotTheSameValidation : BindableObject, IValidation
    {
        public static readonly BindableProperty LastPasswordProperty = BindableProperty.Create(
            nameof(LastPassword), typeof(string), typeof(PasswordNotTheSameValidation));

        public string LastPassword
        {
            get => (string)GetValue(LastPasswordProperty);
            set => SetValue(LastPasswordProperty, value);
        }

        public string Message { get; set; }

        /// <summary>
        /// A null or non-string entry and a null LastPassword both count as empty, so an empty
        /// entry against no last password fails.
        /// </summary>
        public bool Validate(object value) => (value as string ?? string.Empty) != (LastPassword ?? string.Empty);
    }
}
