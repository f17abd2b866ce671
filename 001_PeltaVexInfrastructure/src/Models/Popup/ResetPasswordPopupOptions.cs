namespace PeltaVex.Infrastructure.Models.Popup;

/// <summary>
/// Input of the change-password popup.
/// </summary>
public class ResetPasswordPopupOptions
{
}

/// <summary>
/// Outcome of the change-password popup; the dialog service returns a fresh instance when the
/// popup closes without one.
/// </summary>
public class ResetPasswordPopupResult
{
}
