/*
 * Direction of a message: Theirs is 0 and Mine is 1.
 */
namespace PeltaVex.Infrastructure.Enums
{
	public enum MessageDirection
	{
		Theirs,
		Mine
	}
}
