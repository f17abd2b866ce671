using PeltaVex.Infrastructure.Enums;

namespace PeltaVex.Infrastructure.Models.Popup;

/// <summary>
/// The gallery hands the same options back when it closes; URLs missing from AttachmentUrls then
/// were removed by the user.
/// </summary>
public class AttachmentsGalleryPopupOptions
{
    public ProgressPhotosViewMode Mode { get; set; }
    public List<string> AttachmentUrls { get; set; } = new();
    public int PatientId { get; set; }
    /// <summary>The report whose server pictures preview mode offers to download.</summary>
    public int ProgressId { get; set; }
}
