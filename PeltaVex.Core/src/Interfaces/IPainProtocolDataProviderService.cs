/*
 * Declares asynchronous pain protocol access over IBaseDataProviderService: fetch one by id, list
 * per patient id, and count new ones.
 */
namespace PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;

public interface IPainProtocolDataProviderService : IBaseDataProviderService
{
	Task<PainProtocol> GetPainProtocolById(int painprotocolId);
	Task<List<PainProtocol>> GetPainprotocolListByClientId(int patientId);
	Task<int> NewPainProtocolCount(int patientId);
}
