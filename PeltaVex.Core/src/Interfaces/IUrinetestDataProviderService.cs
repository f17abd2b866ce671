/*
 * Declares urine test reads: one record by id, all records for a client id, and a count of new
 * tests for a client id.
 */
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PeltaVex.Core.Interfaces;
public interface IUrinetestDataProviderService : IBaseDataProviderService, IBaseDataService
{
    Task<Urinetest> GetUrinetestById(int urinetestId);
    Task<List<Urinetest>> GetUrinetestListByClientId(int patientId);
    Task<int> NewUrineTestCount(int patientId);
}
