using PeltaVex.Infrastructure.Enums;

namespace PeltaVex.Infrastructure.Models.Parameters;

/// <summary>
/// Navigation payload of the progress entry screens; WounddocuNumber is used only for a progress
/// entry that belongs to a wound documentation.
/// </summary>
public class AddProgressInfo
{
    public AddProgressMode Mode { get; set; }
    /// <summary>
    /// Prefills the progress text when not empty.
    /// </summary>
    public string InitialText { get; set; }
    public bool IsSignatureRequired { get; set; }
    /// <summary>
    /// The first category whose designation contains one of these keywords is preselected; null
    /// or empty preselects the first category.
    /// </summary>
    public List<string> CategoryFilterKeywords { get; set; }
    public int WounddocuNumber { get; set; }
}
