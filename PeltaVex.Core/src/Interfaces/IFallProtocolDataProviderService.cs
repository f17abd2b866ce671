/*
 * Fall protocol queries for one client (id passed as patientId): the list, the count of new ones,
 * and one protocol by id, which may be null.
 */
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Interfaces;
/// <summary>
/// Fall protocols for one client.
/// </summary>
public interface IFallProtocolDataProviderService : IBaseDataProviderService
{
    Task<List<FallProtocol>> GetFallprotocolListByClientId(int patientId);
    Task<int> NewFallprotocolCount(int patientId);
    Task<FallProtocol?> GetFallprotocolById(int fallprotocolId);
}
