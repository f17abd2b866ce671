/*
 * Client lookups: one client by id, which may be null, all clients, and a list filtered by last
 * name.
 */
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Interfaces;
/// <summary>
/// Client lookups.
/// </summary>
public interface IClientDataProviderService : IBaseDataProviderService
{
    Task<Client?> GetClientById(int id);
    Task<List<Client>> GetAllClients();
    Task<List<Client>> ClientMatchingLastnameList(string filter);
}
