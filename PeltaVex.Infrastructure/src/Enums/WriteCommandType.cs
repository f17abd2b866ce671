/*
 * Whether a write inserts a new record or replaces an existing one.
 */
namespace PeltaVex.Infrastructure.Enums
{
	public enum WriteCommandType
	{
		Insert,
		Replace
	}
}
