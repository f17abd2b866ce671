/*
 * Enumerations for file kinds, image orientation, progress photo screen modes, file selection
 * choices and the modes for adding a progress entry.
 */
namespace PeltaVex.Core.Enums
{
    public enum FileType
    {
        Default,
        Docx,
        Doc,
        Pdf,
        Xls,
        Xlsx,
        Png,
        Bmp,
        Webp,
        Jpeg,
        Jpg,
        Gif,
    }

    /// <summary>
    /// Values 1 to 8 match the EXIF orientation tag numbering, and 0 stands for no known
    /// orientation.
    /// </summary>
    public enum ImageOrientation
    {
        Undefined = 0,
        Normal = 1,
        FlipHorizontal = 2,
        Rotate180 = 3,
        FlipVertical = 4,
        Transpose = 5,
        Rotate90 = 6,
        Transverse = 7,
        Rotate270 = 8
    }

    public enum ProgressPhotosViewMode
    {
        Preview,
        Edit,
    }

    public enum SelectFileItemType
    {
        AddPicture,
        AddPhoto,
        AddFile
    }

    public enum AddProgressMode
    {
        New,
        NewForWounddocu
    }

    public enum AddProgressViewMode
    {
        New,
        AddToWounddocu
    }
}
