/*
 * Builds a patient's progress entries by joining them with their catchphrase in raw SQL, then
 * attaches image documents and an image count to each entry and shifts times from UTC to local.
 * The image count adds the stored images to pictures listed for the entry's server id that are
 * neither downloaded nor among the stored image names. Other methods read images, text bricks and
 * catchphrases, and look up one entry by server id or local id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Extensions;
using PeltaVex.Infrastructure.Interfaces;

namespace PeltaVex.Core.Services.Data.Providers;

public class ProgressDataProviderService : BaseDataProviderService, IProgressDataProviderService
{
    public ProgressDataProviderService(ISettingsService settingsService,
        IDatabaseService databaseService,
        ITallevioCrashlyticsService tallevioCrashlyticsService) : base(settingsService, databaseService, tallevioCrashlyticsService)
    {
    }

    // Progressbyclientid
    public async Task<List<Progress>> GetProgressListForCurrentClient(int patientId)
    {
        var progressListForPatient = await GetProgressListForClientId(patientId);

        return progressListForPatient;
    }

    private async Task<List<Progress>> GetProgressListForClientId(int patientId)
    {
         // The comma join keeps only entries whose Ext1 matches a Catchphrase Id, and CpColor
         // becomes '1' when the catchphrase's Ext2 is an empty string.
         var sqlString = "SELECT Progress.*, Catchphrase.Designation AS 'Catchphrase', (case when Catchphrase.Ext2 = '' THEN '1'  ELSE Catchphrase.Ext2 END) AS 'CpColor' FROM Progress, Catchphrase WHERE Progress.PatientId = ? AND Progress.Ext1 == Catchphrase.Id ORDER BY Progress.Date DESC, Progress.Id DESC";

        var progressList = await ExecuteQueryAsync<Progress>(sqlString, new object[] { patientId, });

        // Both tables are loaded whole once and filtered in memory for each entry.
        var imagesTable = await GetAllWithChildrenAsync<ImageDocument>();
        var progressImages = await GetAllWithChildrenAsync<ProgressPicture>();

        foreach (var progress in progressList)
        {
            if (imagesTable != null)
            {
                progress.Images =
                    imagesTable.Where(x => x.ProgressId == progress.Id).ToList();
            }

            progress.ImageCount = await GetImageCountForProgress(progress, progressImages.ToList());
            progress.DeepConvertFromUtc(TimeZoneInfo.Local);
        }

        return progressList;
    }

    // New Progress
    public async Task<int> NewProgressCount(int patientId)
    {
        return await GetTableQuery<Progress>().Where(p => p.PatientId == patientId && !p.EntryHasBeenRead)
            .CountAsync();
    }

    public async Task<List<ImageDocument>> GetImagesforProgess(Progress progress)
    {
        return await GetImagesforProgress(progress.Id);
    }

    public async Task<List<ImageDocument>> GetImagesforProgress(int progressId)
    {
        var imageList = await GetAllWithChildrenAsync<ImageDocument>();
        return imageList.Where(x => x.ProgressId == progressId).ToList();
    }

    public async Task<Progress> GetProgress(int progressId)
    {
        var progressList = await GetAllWithChildrenAsync<Progress>();

        // A server id match wins over a local id match, so an id present in both columns returns
        // the entry whose ServerId equals it.
        return
            progressList.FirstOrDefault(x => x.ServerId == progressId) ??
            progressList.FirstOrDefault(x => x.Id == progressId);
    }

    private async Task<int> GetImageCountForProgress(Progress progress, List<ProgressPicture> progressPictures)
    {
        var imagesNames = progress.Images?.Select(i => i.Name) ?? new List<string>();

        // Pictures are matched by ServerId while images hang on the local Id; for example, images
        // A and B plus undownloaded pictures B and C give 2 + 1 = 3.
        var count = progressPictures.Count(x => x.ProgressId == progress.ServerId &&
                                                !x.IsDownloaded && !imagesNames.Contains(x.Name));

        return imagesNames.Count() + count;
    }

    public async Task<List<ProgressBricks>> GetProgressBricksList()
    {
        return await GetTableQuery<ProgressBricks>().OrderBy(x => x.TextBrick).ToListAsync();
    }

    // Catchphrases
    public async Task<List<Catchphrase>> GetCatchpraseList()
    {
        return await GetTableQuery<Catchphrase>().OrderBy(x => x.Designation).ToListAsync();
    }

    public async Task<int> GetCatchpraseId(string designation)
    {
        // Case-insensitive substring match, first hit in Designation order; "pain" would match
        // "Back Pain", and no match yields 0.
        return (await GetCatchpraseList()).FirstOrDefault(catchphrase => catchphrase.Designation.ToLower().Contains(designation.ToLower()))?.Id ?? 0;
    }
}
