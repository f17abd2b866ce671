/*
 * Declares asynchronous RaiServiceCode lookups over IBaseDataProviderService: added codes by id,
 * additional service children filtered in several ways, care planning services, planning children,
 * services done, and a description lookup.
 */
namespace PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;

public interface IRaiServiceCodeDataProviderService : IBaseDataProviderService
{
    Task<AddedRaiServiceCode> GetAddedRaiServiceCodeById(int id);
    Task<List<RaiServiceCode>> GetAdditionalServiceChildrenList();
    Task<List<RaiServiceCode>> GetAdditionalServiceChildrenList(int itemKkPos);
    Task<List<RaiServiceCode>> GetAdditionalServiceChildrenListByClientId(int serviceId, int itemKkPos);
    Task<List<RaiServiceCode>> GetAdditionalServiceChildrenListWithoutRaiFunction(int itemKkPos);
    Task<List<RaiServiceCode>> GetCarePlanningServices();
    Task<List<RaiServiceCode>> GetPlanningChildrenListByPlanningId(int planningId);
    /// <summary>
    /// Takes a string despite the ById name and may return null.
    /// </summary>
    Task<RaiServiceCode?> GetServiceDescriptionById(string servicePlanningDescription);
    Task<List<RaiServiceCode>> GetServicesDoneChildrenList(int serviceId, int itemKkPos);
}
