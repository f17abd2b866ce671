/*
 * Declares staff reads: the whole Staff table as a list, and an initials string found from an int
 * staff id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Interfaces;
public interface IStaffDataProviderService : IBaseMobileDataService, IBaseDataService
{
    Task<string> GetInitialsByStaffId(int id);
    Task<List<Staff>> GetStaffTable();
}
