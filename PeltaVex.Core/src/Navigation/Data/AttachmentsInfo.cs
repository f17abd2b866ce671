/*
 * Bundles image URLs, a view mode, a progress id and a current image position. AllowDelete is
 * derived from the mode and is true only in Edit mode.
 */
using System.Collections.Generic;
using PeltaVex.Core.Enums;

namespace PeltaVex.Core.Navigation.Data {
    public class AttachmentsInfo {
        public List<string> ImagesUrls { get; set; } = new List<string>();
        public ProgressPhotosViewMode Mode { get; set; }
        public int ProgressId { get; set; } = 0;
        public bool AllowDelete => Mode == ProgressPhotosViewMode.Edit;

        /// <summary>
        /// Starts at -1, below any valid list index.
        /// </summary>
        public int CurrentImagePosition { get; set; } = -1;
    }
}
