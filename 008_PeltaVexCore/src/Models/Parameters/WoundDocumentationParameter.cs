using PeltaVex.Infrastructure.Enums;

namespace PeltaVex.Core.Models.Parameters;

/// <summary>
/// Navigation payload of the wound documentation screen.
/// </summary>
public class WoundDocumentationParameter
{
    public CareDocumentsViewMode Mode { get; set; }
}
