/*
 * Upload contract in which GetUnsynchronizedData builds a map of string keys to lists, which
 * UploadUnsyncedData and UploadImageFiles then take as input. staffId defaults to 0.
 */
using System.Collections;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Models.Api;

namespace PeltaVex.Infrastructure.Interfaces
{
    public interface IExportDataService
    {
        Task<Dictionary<string, IList>> GetUnsynchronizedData(int staffId = 0, bool includeServices = true);
        Task<UploadRestFiles> UploadUnsyncedData(Dictionary<string, IList> unsyncedData, bool isInstantSync = false);
        Task<bool> UploadImageFiles(Dictionary<string, IList> unsyncedData, string timeStamp, bool isInstanSync = false);
        Task<SyncResult> UploadAddedData();

    }
}
