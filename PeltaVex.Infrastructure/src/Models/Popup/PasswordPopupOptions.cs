namespace PeltaVex.Infrastructure.Models.Popup;

/// <summary>
/// Texts of the password prompt; Placeholder becomes the title of the password field.
/// </summary>
public class PasswordPopupOptions
{
    public string Title { get; set; }
    public string Message { get; set; }
    public string Placeholder { get; set; }
}
