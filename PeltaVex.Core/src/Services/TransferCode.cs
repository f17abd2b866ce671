/*
 * Identifies the transfer code that marks a deletion.
 */
namespace PeltaVex.Core.Services
{
    public static class TransferCode
    {
        public const string Delete = "3";

        public static bool IsDelete(string codtr)
        {
            // Ordinal match; null gives false.
            return Delete.Equals(codtr);
        }
    }
}
