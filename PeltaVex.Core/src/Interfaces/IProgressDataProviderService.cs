/*
 * Declares asynchronous progress access over IBaseMobileDataService: Catchphrase lookups, Progress
 * by id or patient, ProgressBricks, attached images and new-entry counts.
 */
namespace PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Interfaces;

public interface IProgressDataProviderService : IBaseMobileDataService
{
    Task<int> GetCatchpraseId(string designation);
    Task<List<Catchphrase>> GetCatchpraseList();
    /// <summary>
    /// Two image lookups exist: this one takes a whole Progress, the next takes only its id.
    /// </summary>
    Task<List<ImageDocument>> GetImagesforProgess(Progress progress);
    Task<List<ImageDocument>> GetImagesforProgress(int progressId);
    Task<Progress> GetProgress(int progressId);
	Task<List<ProgressBricks>> GetProgressBricksList();
	Task<List<Progress>> GetProgressListForCurrentClient(int patientId);
	Task<int> NewProgressCount(int patientId);
}
