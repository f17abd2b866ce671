/*
 * Navigation states reported by navigate event args, with None as the default 0.
 */
namespace PeltaVex.Infrastructure.Enums
{
	public enum TallevioNavigationMode
	{
		None,
		Show,
		Closing,
		CLosed
	}
}
