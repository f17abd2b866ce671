using UraniumUI.Material.Controls;

namespace PeltaVex.Behaviors
{
    /// <summary>
    /// Keeps at most MaxDecimalDigits digits after the decimal separator of a number typed into a
    /// text field (or an entry); extra digits are dropped as they are typed.
    /// </summary>
    public class DecimalDigitsBehavior : Behavior<View>
    {
        public int MaxDecimalDigits { get; set; } = 2;

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.PropertyChanged += OnPropertyChanged;
        }

        protected override void OnDetachingFrom(View bindable)
        {
            bindable.PropertyChanged -= OnPropertyChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Text")
            {
                return;
            }

            switch (sender)
            {
                case TextField field when Trim(field.Text) is { } trimmed:
                    field.Text = trimmed;
                    break;
                case Entry entry when Trim(entry.Text) is { } trimmed:
                    entry.Text = trimmed;
                    break;
            }
        }

        /// <summary>
        /// The text cut to MaxDecimalDigits decimals, or null when it has no more than that.
        /// </summary>
        private string Trim(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            var separator = text.LastIndexOfAny(['.', ',']);
            if (separator < 0 || text.Length - separator - 1 <= MaxDecimalDigits)
            {
                return null;
            }

            return text[..(separator + 1 + MaxDecimalDigits)];
        }
    }
}
