// The photo pick that AttachmentsService calls through its `using PeltaVex.Core.Helpers`: the
// platform's photo picker (on the device stand-in, the file its `file PATH` command names).
namespace PeltaVex.Core.Helpers;

public static class MediaHelper
{
    /// <summary>The picked photo, or null when the user cancels.</summary>
    public static Task<FileResult> PickAndroidPhotoAsync(MediaPickerOptions options) =>
        MediaPicker.Default.PickPhotoAsync(options);
}
