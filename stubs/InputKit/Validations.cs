// Stand-in for InputKit.Maui's validations (the package is not served here), written from the
// app's calls only: LoginPage.xaml and ResetPasswordPopup.xaml put RequiredValidation,
// MinLengthValidation and RegexValidation (each with a Message) into a text field's Validations,
// and the app's own validations (PeltaVex.Controls.Validations) implement IValidation.
using System.Text.RegularExpressions;

namespace InputKit.Shared.Validations
{
    /// <summary>
    /// One rule a field's value must keep; Message is what the field shows when it is broken.
    /// </summary>
    public interface IValidation
    {
        string Message { get; }

        bool Validate(object value);
    }

    /// <summary>
    /// A value is there: not null, and for text not empty or white space only.
    /// </summary>
    public class RequiredValidation : IValidation
    {
        public string Message { get; set; } = "This field is required.";

        public bool Validate(object value) => value switch
        {
            null => false,
            string text => !string.IsNullOrWhiteSpace(text),
            _ => true,
        };
    }

    /// <summary>
    /// The text has at least MinLength characters (no text counts as empty).
    /// </summary>
    public class MinLengthValidation : IValidation
    {
        public string Message { get; set; } = "The text is too short.";

        public int MinLength { get; set; }

        public bool Validate(object value) => (value?.ToString() ?? string.Empty).Length >= MinLength;
    }

    /// <summary>
    /// The text matches Pattern (no text is matched as the empty string).
    /// </summary>
    public class RegexValidation : IValidation
    {
        public string Message { get; set; } = "The text is not valid.";

        public string Pattern { get; set; }

        public RegexOptions RegexOptions { get; set; } = RegexOptions.None;

        public bool Validate(object value) =>
            string.IsNullOrEmpty(Pattern) || Regex.IsMatch(value?.ToString() ?? string.Empty, Pattern, RegexOptions);
    }
}
