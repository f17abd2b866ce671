/*
 * Single asynchronous contract that takes files grouped by string key plus a timestamp and reports
 * success as a bool.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PeltaVex.Core.Services
{
    public interface IUploadImagesService
    {
        Task<bool> UploadProgressImageData(Dictionary<string, IList> unsyncedFiles, string timestamp);
    }
}
