/*
 * Whether a progress entry is needed, and whether a signature is needed.
 */
namespace PeltaVex.Infrastructure.Enums
{
	public enum ProgressRequirementType
	{
		NotRequired,
		Required,
		SignRequired
	}
}
