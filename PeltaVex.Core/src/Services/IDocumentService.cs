/*
 * Contract for syncing document lists into the local database, querying them per client, and
 * downloading or loading one document's bytes by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using PeltaVex.Core.Models;

namespace PeltaVex.Core.Services
{
    public interface IDocumentService
    {
        Task DownloadDocumentListToDatabase();

        Task<List<Document>> GetDocumentListByClientId(int clientId);

        Task<Document> DownloadDocumentToDatabase(int documentId, string filePath);

        Task<byte[]> LoadDocumentFromDatabase(int documentId);
    }
}
