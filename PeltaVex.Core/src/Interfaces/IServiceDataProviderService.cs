/*
 * Declares asynchronous Service access over IBaseDataProviderService: current and next operation
 * items, added services, additional and admin service lists, planning and operational plan lists,
 * material units, and lookups by id or kkpos.
 */
namespace PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;

public interface IServiceDataProviderService : IBaseDataProviderService
{
    /// <summary>
    /// Both this and the next method may return null rather than a Service.
    /// </summary>
    Task<Service?> CurrentOperationItem();
    Task<Service?> NextOperationItem();
    Task<AddedService> GetAddedServiceById(int id);
    Task<List<Service>> GetAdditionalServiceList(int key, string filter, bool filterByFunction);
    Task<List<Service>> GetAdditionalServiceListByClientId(int patientId);
    /// <summary>
    /// filterByFunction defaults to false here, whereas GetAdditionalServiceList requires it
    /// explicitly.
    /// </summary>
    Task<List<Service>> GetAdminServiceList(int key, string filter, bool filterByFunction = false);
    Task<bool> GetHasChildrenBykkpos(int kkpos);
    Task<AddedService?> GetLastDoneAndNewServiceOfTheDay();
    Task<string> GetMaterialUnit();
    Task<string> GetMaterialUnitByKkpos(int kkpos);
    Task<List<Service>> GetOperationalplanList();
    Task<Service?> GetPlanningById(int id);
    Task<Service?> GetServiceById(int id);
    Task<Service?> GetServiceByKkPos(int kkpos);
    Task<List<Service>> GetServicesDoneList();
    Task<List<Service>> PlanningListByClientId(int patientId);
}
