// Stand-in for UraniumUI.Material's TextFieldPasswordShowHideAttachment (the package is not
// served here), written from the app's use only: LoginPage.xaml puts one into the password
// TextField's Attachments. It is a Button at the end of the field that shows or hides the
// password: it flips the field's IsPassword.
namespace UraniumUI.Material.Controls
{
    public class TextFieldPasswordShowHideAttachment : Button
    {
        public const string ShowText = "Show";
        public const string HideText = "Hide";

        private TextField _field;

        public TextFieldPasswordShowHideAttachment()
        {
            Text = ShowText;
            Padding = new Thickness(4, 0);
            BackgroundColor = Colors.Transparent;
            TextColor = Colors.Gray;
            Clicked += (_, _) => Toggle();
        }

        /// <summary>
        /// Shows the password when it is hidden, and hides it when it is shown.
        /// </summary>
        public void Toggle()
        {
            if (FindField() is { } field)
            {
                field.IsPassword = !field.IsPassword;
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            var field = FindField();
            if (field == _field)
            {
                return;
            }
            if (_field != null)
            {
                _field.PropertyChanged -= OnFieldPropertyChanged;
            }
            _field = field;
            if (_field != null)
            {
                _field.PropertyChanged += OnFieldPropertyChanged;
            }
            UpdateText();
        }

        private void OnFieldPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TextField.IsPassword))
            {
                UpdateText();
            }
        }

        private void UpdateText() => Text = _field is { IsPassword: false } ? HideText : ShowText;

        private TextField FindField()
        {
            for (var parent = Parent; parent != null; parent = parent.Parent)
            {
                if (parent is TextField field)
                {
                    return field;
                }
            }
            return null;
        }
    }
}
