namespace PeltaVex.Infrastructure.Models.Popup;

/// <summary>
/// Start and end of a planned service; the popup answers with a ServiceTimespanPopupResult.
/// </summary>
public class PlannedServiceTimespanPopupOptions
{
    public string Title { get; set; }
    public string ServiceName { get; set; }
    public DateTime Date { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public string CommentText { get; set; }
    public string MaterialUnit { get; set; }
    public double Distance { get; set; }
}
