/*
 * Holds the status code 3, which marks an item as archived.
 */
namespace PeltaVex.Core.Enums
{
    public static class CatchphraseStatus
    {
        public const int Archived = 3;
    }
}
