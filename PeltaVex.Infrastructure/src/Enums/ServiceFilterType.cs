/*
 * Filter choices for a service list, with All as the default 0.
 */
namespace PeltaVex.Infrastructure.Enums
{
	public enum ServiceFilterType
	{
		All,
		Articles,
		Services
	}
}
