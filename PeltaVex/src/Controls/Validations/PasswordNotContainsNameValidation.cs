/*
 * Fails when the entered password contains the trimmed first or last name, ignoring case; a null
 * value counts as empty. A null or blank name is skipped, so with no names set every password
 * passes.
 */
using InputKit.Shared.Validations;

namespace PeltaVex.Controls.Validations
{
    /// <summary>
    /// The new password contains neither the user's first name nor last name (ignoring case).
    /// </summary>
    public class PasswordNotContainsNameValidation : BindableObject, IValidation
    {
        public static readonly BindableProperty FirstnameProperty = BindableProperty.Create(
            nameof(Firstname), typeof(string), typeof(PasswordNotContainsNameValidation));

        public static readonly BindableProperty LastnameProperty = BindableProperty.Create(
            nameof(Lastname), typeof(string), typeof(PasswordNotContainsNameValidation));

        public string Firstname
        {
            get => (string)GetValue(FirstnameProperty);
            set => SetValue(FirstnameProperty, value);
        }

        public string Lastname
        {
            get => (string)GetValue(LastnameProperty);
            set => SetValue(LastnameProperty, value);
        }

        public string Message { get; set; }

        public bool Validate(object value)
        {
            var password = value as string ?? string.Empty;
            return !Contains(password, Firstname) && !Contains(password, Lastname);
        }

        /// <summary>
        /// Example: " Anna " is trimmed to "Anna", so "xANNA12" fails. Trimming touches only the
        /// ends, so "Anna Maria" is looked for as one whole string.
        /// </summary>
        private static bool Contains(string password, string name) =>
            !string.IsNullOrWhiteSpace(name) && password.Contains(name.Trim(), StringComparison.OrdinalIgnoreCase);
    }
}
