/*
 * One-method contract that hands a Document to an external app.
 */
using PeltaVex.Core.Models;

namespace PeltaVex.Core.Services
{
    public interface IOpenDocumentService
    {
        void OpenWithExternalApp(Document doc);
    }
}
