/*
 * Declares vital value reads: all records for a client id, one record by id, and a count of new
 * entries for a client id.
 */
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PeltaVex.Core.Interfaces;
public interface IVitalValuesDataProviderService : IBaseDataProviderService, IBaseDataService
{
    Task<List<VitalValues>> GetVitalvalueListByClientId(int patientId);
    Task<VitalValues> GetVitalValuesById(int vitalvaluesId);
    Task<int> NewVitalValuesCount(int patientId);
}
