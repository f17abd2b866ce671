/*
 * Holds one status code constant, 3, named Archived, for comparing status values.
 */
namespace PeltaVex.Infrastructure.Helpers;

public static class CatchphraseStatus
{
	public const int Archived = 3;
}
