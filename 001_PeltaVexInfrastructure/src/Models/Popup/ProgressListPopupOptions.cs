namespace PeltaVex.Infrastructure.Models.Popup;

/// <summary>
/// Input of the progress list popup.
/// </summary>
public class ProgressListPopupOptions
{
}
