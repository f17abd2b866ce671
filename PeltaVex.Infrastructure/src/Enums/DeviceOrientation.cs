/*
 * Screen orientation states, with Undefined as the default value 0.
 */
namespace PeltaVex.Infrastructure.Enums
{
	public enum DeviceOrientation
	{
		Undefined,
		Landscape,
		Portrait
	}
}
