using PeltaVex.Core.Models.Common;
using PeltaVex.Core.Models.DataBase;

namespace PeltaVex.Core.Interfaces;

/// <summary>
/// Client documents: the server list is mirrored into the database, and a document's bytes are
/// downloaded on demand.
/// </summary>
public interface IDocumentService
{
    Task DownloadDocumentListToDatabase();
    Task<List<Document>> GetDocumentListByClientId(int clientId);
    Task<DownloadedDocument> DownloadDocumentToDatabase(int documentId, string filePath);
    Task<byte[]> LoadDocumentFromDatabase(int documentId);
}
