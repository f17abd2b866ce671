/*
 * Contract for opening an image attachment or a document in an external app.
 */
using PeltaVex.Core.Models;

namespace PeltaVex.Core.Services
{
    public interface IOpenFilesService
    {
        void OpenWithExternalApp(Image attachment);

        void OpenWithExternalApp(Document doc);
    }
}
