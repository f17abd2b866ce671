/*
 * Care planning queries for one client (id passed as patientId): the entry list, the count of new
 * entries, one entry by its id, and a copy of an entry.
 */
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Interfaces;
/// <summary>
/// Care planning entries for one client.
/// </summary>
public interface ICarePlanningDataProviderService : IBaseDataProviderService
{
    Task<List<CarePlanning>> CarePlanningListByClientId(int patientId);
    Task<int> NewCarePlanningCount(int patientId);
    Task<CarePlanning> CarePlanningByCarePlanningId(int id);
    Task<CarePlanning> CopyCarePlanning(CarePlanning item);
}
