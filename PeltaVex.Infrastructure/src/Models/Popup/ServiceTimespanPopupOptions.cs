namespace PeltaVex.Infrastructure.Models.Popup;

/// <summary>
/// Start and end of a service as proposed to the user; an empty Title keeps the popup's default
/// title.
/// </summary>
public class ServiceTimespanPopupOptions
{
    public string Title { get; set; }
    public string ServiceName { get; set; }
    public bool CanEdit { get; set; }
    public DateTime Date { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public string CommentText { get; set; }
    public string MaterialUnit { get; set; }
    /// <summary>
    /// While true, a start date other than today prompts to move it to today.
    /// </summary>
    public bool ShouldDateSetToNow { get; set; } = true;
}

/// <summary>
/// Shared result of the service and planned-service timespan popups; IsSuccess is false when the
/// user cancelled.
/// </summary>
public class ServiceTimespanPopupResult
{
    public bool IsSuccess { get; set; }
    public bool IsTimeChanged { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    /// <summary>
    /// Shown duration as hours and minutes, e.g. "26:05".
    /// </summary>
    public string Duration { get; set; }
    public string Comment { get; set; }
    public double Distance { get; set; }
}
