namespace PeltaVex.Infrastructure.Models.Popup;

/// <summary>
/// Input of the operations timespan popup: the times it opens with.
/// </summary>
public class OperationsTimespanPopupOptions
{
    public TimeSpan StartTime { get; set; }
    public TimeSpan EndTime { get; set; }
}

/// <summary>
/// Outcome of the operations timespan popup; the dialog service returns a fresh instance when the
/// popup closes without one.
/// </summary>
public class OperationsTimespanPopupResult
{
    /// <summary>
    /// False when the popup was cancelled; the times are then those it opened with.
    /// </summary>
    public bool IsSuccess { get; set; }
    public TimeSpan StartTime { get; set; }
    public TimeSpan EndTime { get; set; }
}
