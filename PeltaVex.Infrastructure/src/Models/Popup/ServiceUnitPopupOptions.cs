namespace PeltaVex.Infrastructure.Models.Popup;

/// <summary>
/// Input of the service unit popup: a service counted in units (an article) at one time.
/// </summary>
public class ServiceUnitPopupOptions
{
    public string Title { get; set; }
    public string ServiceName { get; set; }
    public DateTime StartTime { get; set; }
    public string CommentText { get; set; }
}

/// <summary>
/// Outcome of the service unit popup; the dialog service returns a fresh instance when the popup
/// closes without one.
/// </summary>
public class ServiceUnitPopupResult
{
    /// <summary>
    /// False when the popup was cancelled.
    /// </summary>
    public bool IsSuccess { get; set; }
    public bool IsTimeChanged { get; set; }
    public DateTime StartTime { get; set; }
    /// <summary>
    /// The count as entered.
    /// </summary>
    public string Count { get; set; }
    public string Comment { get; set; }
}
