/*
 * Asynchronously fetches backend information for a given company id.
 */
using PeltaVex.Infrastructure.Models.Api.Response;

namespace PeltaVex.Infrastructure.Interfaces
{
    public interface IInfoBackendApiService
    {
        Task<BackendInfoData> GetBackend(string companyId);
    }
}
