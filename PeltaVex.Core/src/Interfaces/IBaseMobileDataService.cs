using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Interfaces;
/// <summary>
/// The signed-in staff member and the chosen day, on top of the shared data access contract.
/// </summary>
public interface IBaseMobileDataService : IBaseDataService
{
    Task<Staff?> GetCurrentStaff();
    Task<Staff?> GetStaffById(int staffId);
    Task<DateTime> GetChoosenDateForDataBase();
    Task<bool> GetGapless();
    Task SetChoosenDate(DateTime dateTime);
    Task<int> GetCurrentStaffId();
}
