using MvvmCross.Plugin.Messenger;

namespace PeltaVex.Core.Messages
{
    /// <summary>
    /// Carries no payload; receivers reload the import/export list.
    /// </summary>
    public class ImportExportlistChangedMessage : MvxMessage
    {
        public ImportExportlistChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}
