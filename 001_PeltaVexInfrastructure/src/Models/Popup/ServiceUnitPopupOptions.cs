namespace PeltaVex.Infrastructure.Models.Popup;

/// <summary>
/// Input of the service unit popup.
/// </summary>
public class ServiceUnitPopupOptions
{
}

/// <summary>
/// Outcome of the service unit popup; the dialog service returns a fresh instance when the popup
/// closes without one.
/// </summary>
public class ServiceUnitPopupResult
{
}
