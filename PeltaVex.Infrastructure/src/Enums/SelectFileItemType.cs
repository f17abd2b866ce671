/*
 * Kinds of items in a file picker, numbered 0 to 5 in declared order.
 */
namespace PeltaVex.Infrastructure.Enums
{
	public enum SelectFileItemType
	{
		AddPicture,
		AddPhoto,
		AddFile,
		Photo,
		Camera,
		FileBrowser
	}
}
