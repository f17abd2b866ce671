/*
 * File kinds; the member names are matched against file extensions ignoring case.
 */
namespace PeltaVex.Infrastructure.Enums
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
		Gif
	}
}
