/*
 * Refit interface that fetches the document list; callers pass the full Authorization header value
 * on each call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;
using PeltaVex.Core.Models;
namespace PeltaVex.Core.Services.Rest {
    public interface ITallevioContentApi {
        [Get("/peltavex/documents")]
        Task<List<Document>> GetDocumentList([Header("Authorization")] string accessToken);
    }
}
