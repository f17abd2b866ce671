namespace PeltaVex.Infrastructure.Models.Popup;

/// <summary>
/// Input of the change-password popup: its texts, and what the new password is checked against
/// (the current password and the user's names).
/// </summary>
public class ResetPasswordPopupOptions
{
    public string Title { get; set; }
    public string Message { get; set; }
    public string LastPassword { get; set; }
    public string Firstname { get; set; }
    public string Lastname { get; set; }
}

/// <summary>
/// Outcome of the change-password popup; the dialog service returns a fresh instance when the
/// popup closes without one.
/// </summary>
public class ResetPasswordPopupResult
{
    /// <summary>
    /// False when the popup was cancelled.
    /// </summary>
    public bool IsSuccess { get; set; }
    public string NewPassword { get; set; }
}
