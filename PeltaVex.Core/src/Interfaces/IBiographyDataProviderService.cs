/*
 * Gives the biography of one client, looked up by the client id passed as patientId.
 */
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Interfaces;
/// <summary>
/// A client's biography.
/// </summary>
public interface IBiographyDataProviderService : IBaseDataProviderService
{
    Task<Biography> GetBiographyByClientId(int patientId);
}
