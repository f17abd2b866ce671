/*
 * Marker class with no members; its constructor ignores the sender argument entirely.
 */
namespace PeltaVex.Core.Messages
{
    public class ImportExportlistChangedMessage
    {
        public ImportExportlistChangedMessage(object sender)
        {
        }
    }
}
