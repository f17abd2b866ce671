/*
 * Whether a wound documentation is edited as is or as a copy.
 */
namespace PeltaVex.Infrastructure.Enums
{
	public enum WoundDocuEditMode
	{
		Regular,
		Copied
	}
}
