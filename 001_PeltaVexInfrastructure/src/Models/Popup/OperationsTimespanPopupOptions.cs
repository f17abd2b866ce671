namespace PeltaVex.Infrastructure.Models.Popup;

/// <summary>
/// Input of the operations timespan popup.
/// </summary>
public class OperationsTimespanPopupOptions
{
}

/// <summary>
/// Outcome of the operations timespan popup; the dialog service returns a fresh instance when the
/// popup closes without one.
/// </summary>
public class OperationsTimespanPopupResult
{
}
