/*
 * Access levels. Write is 1 << 1 | 1 = 3, so its bits include Read (1).
 */
namespace PeltaVex.Infrastructure.Enums
{
	public enum PermissionLevel
	{
		HideOrDisable = 0,
		Read = 1,
		Write = 1 << 1 | 1,
		Unknown = -1
	}
}
