/*
 * Modes for adding a progress entry, two of them tied to wound documentation.
 */
namespace PeltaVex.Infrastructure.Enums
{
	public enum AddProgressMode
	{
		New,
		NewForWounddocu,
		Wounddocu
	}
}
