/*
 * Classifies a path by its extension as one of the FileType members, with Default when nothing
 * matches.
 */
using System.Collections.Generic;
using System.IO;
using PeltaVex.Infrastructure.Enums;

namespace PeltaVex.Infrastructure.Extensions
{
	public static class StringExtensions
	{
		#region Public Methods

		public static bool IsImagePath(this string filePath)
		{
			// Image kinds counted as images; the document kinds are left out.
			var types = new List<FileType> {FileType.Png, FileType.Bmp, FileType.Webp, FileType.Jpg, FileType.Jpeg, FileType.Gif};
			var type = GetFileType(filePath);
			return types.Contains(type);
		}

		public static FileType GetFileType(this string filePath)
		{
			var type = FileType.Default;
			if (!string.IsNullOrEmpty(filePath) && Path.HasExtension(filePath))
			{
				var extension = Path.GetExtension(filePath);
				if (!string.IsNullOrEmpty(extension))
				{
					var fileType = FileType.Default;
					// Case-insensitive parse of the extension without its dot, e.g. "photo.JPG"
					// gives "JPG", which parses to Jpg.
					if (System.Enum.TryParse(extension.Replace(".", ""), true, out fileType)) type = fileType;
				}
			}

			return type;
		}

		#endregion
	}
}
