using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Enums;

namespace PeltaVex.Core.Models.Parameters;

/// <summary>
/// Navigation payload of the wound documentation screen: the mode (Add, Edit, Details), and for
/// Edit and Details the item and the id of the progress note whose photos go with it.
/// </summary>
public class WoundDocumentationParameter
{
    public CareDocumentsViewMode Mode { get; set; }
    public WoundDocuEditMode EditMode { get; set; }
    public WoundDocu Item { get; set; }
    public int ProgressId { get; set; }
}
