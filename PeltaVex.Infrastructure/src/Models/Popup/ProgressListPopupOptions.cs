namespace PeltaVex.Infrastructure.Models.Popup;

/// <summary>
/// Input of the progress list popup: the client's progress reports of one wound.
/// </summary>
public class ProgressListPopupOptions
{
    public int PatientId { get; set; }

    /// <summary>
    /// The wound's number, as the reports of a wound hold it (Progress.Point).
    /// </summary>
    public int WoundNumber { get; set; }
}
