/*
 * Dialog kinds with explicit values 1, 2, 3 and 4; EndOfWorktime is 3.
 */
namespace PeltaVex.Infrastructure.Enums
{
	public enum TimespanDialogType
	{
		Normal = 1,
		StartOfWorktime = 1 << 1,
		EndOfWorktime = 3,
		Edit = 4
	}
}
