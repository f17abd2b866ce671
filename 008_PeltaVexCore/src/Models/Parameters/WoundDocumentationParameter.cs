using PeltaVex.Core.Models;

namespace PeltaVex.Core.ViewModels
{
    /// <summary>
    /// Navigation payload for editing a wound record, carrying the mode, the item and a progress
    /// id.
    /// </summary>
    public class EditWoundDocuParameter
    {
        public WoundDocuEditMode EditMode { get; set; }
        public WoundDocu Item { get; set; }
        public int ProgressId { get; set; }
    }
}
