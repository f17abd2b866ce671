/*
 * Declares wound documentation reads by id or by client id, and a count of new entries.
 * CopyWoundDocu takes an item, a staff id and a nickname and returns a WoundDocu.
 * SaveWoundDocuCopy takes a WoundDocu and returns one.
 */
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PeltaVex.Core.Interfaces;
public interface IWoundDocuDataProviderService : IBaseDataProviderService, IBaseDataService
{
    Task<WoundDocu> GetWoundDocuById(int woundDocuId);
    Task<List<WoundDocu>> GetWounddocuListByClientId(int patientId);
    Task<int> NewWounddocuCount(int patientId);
    Task<WoundDocu> CopyWoundDocu(WoundDocu item, int staffId, string nickname);
    Task<WoundDocu> SaveWoundDocuCopy(WoundDocu woundDocu);
}
