/*
 * Declares three overloads that open an ImageDocument, Document or TallevioAttachment in an
 * external app asynchronously.
 */
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Models;

namespace PeltaVex.Core.Interfaces;

public interface IOpenFilesService
{
    public Task OpenWithExternalApp(ImageDocument attachment);
    public Task OpenWithExternalApp(Document doc);
    public Task OpenWithExternalApp(TallevioAttachment tallevioAttachment);
}
