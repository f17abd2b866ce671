namespace PeltaVex.Infrastructure.Models.Popup;

/// <summary>
/// State for the progress popup; a value of 0 or less, or an empty message, leaves that part of
/// the popup unchanged.
/// </summary>
public class ProgressPopupInfo
{
    public int Value { get; set; }
    public int MaxValue { get; set; }
    public string Message { get; set; }
}
