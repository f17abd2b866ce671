#nullable enable
using Microsoft.Maui.Storage;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Enums;
using PeltaVex.Infrastructure.Exceptions;
using PeltaVex.Infrastructure.Extensions;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Api.Response;

namespace PeltaVex.Core.Services;

/// <summary>
/// The pictures attached to progress notes on the server: their list (progressPictures) kept in
/// the ProgressPicture table, and their download into ImageDocument rows. ProgressPicture.ProgressId
/// is the server id of the note (Progress.ServerId). Works on the database directly, not through
/// IDataManagerService, which itself depends on the upload services.
/// </summary>
public class ProgressImagesService(
    IDatabaseService databaseService,
    INetworkDataService networkDataService,
    ISettingsService settingsService,
    ITallevioCrashlyticsService tallevioCrashlyticsService)
    : BaseMobileDataService(settingsService, databaseService, tallevioCrashlyticsService), IProgressImagesService
{
    private readonly INetworkDataService _networkDataService = networkDataService;

    /// <summary>
    /// Server pictures are matched to stored rows by Path (the server's href), or by Name for a
    /// picture this device uploaded (its row was named after the uploaded file). New ones are
    /// inserted not downloaded; a stored one whose file changed on the server is to be downloaded
    /// again. Rows the server no longer lists are deleted, except the records of attachments not
    /// uploaded yet. A refused token throws <see cref="UnauthorizedException"/>; other failures
    /// leave the table as it is.
    /// </summary>
    public async Task DownloadProgressImagesListToDatabase()
    {
        ProgressPictureList response;
        try
        {
            response = await _networkDataService.GetPogressPicturesList();
        }
        catch (UnauthorizedAccessException e)
        {
            throw new UnauthorizedException(e.Message, e);
        }

        if (response == null || !response.IsSuccess || response.Pictures == null)
        {
            if (response?.ErrorType is TallevioError.Unauthorized or TallevioError.UnauthorizedException)
                throw new UnauthorizedException(response.ErrorMessage ?? "The server refused the access token.");
            Log?.LogMessage($"ProgressImagesService: picture list not loaded (error code {response?.ErrorCode}).");
            return;
        }

        var stored = await GetTableQuery<ProgressPicture>().ToListAsync();
        var byPath = stored.Where(p => !string.IsNullOrEmpty(p.Path)).GroupBy(p => p.Path).ToDictionary(g => g.Key, g => g.First());
        var byName = stored.Where(p => !string.IsNullOrEmpty(p.Name)).GroupBy(p => p.Name).ToDictionary(g => g.Key, g => g.First());
        var kept = new HashSet<int>();

        foreach (var rest in response.Pictures.Where(p => !string.IsNullOrEmpty(p.Href)))
        {
            var lastModified = DateTime.UnixEpoch.AddSeconds(rest.Last_Modified);
            if (byPath.TryGetValue(rest.Href, out var existing))
            {
                kept.Add(existing.Id);
                // Stored dates are UTC ticks; compared to the second.
                bool fileChanged = Math.Abs((existing.LastModified - lastModified).TotalSeconds) >= 1;
                if (!fileChanged && existing.Name == rest.Name && existing.ProgressId == rest.Progress_Id && existing.ClientId == rest.Client_Id)
                    continue;
                await ExecuteNonQueryAsync(
                    "UPDATE ProgressPicture SET Name = ?, ProgressId = ?, ClientId = ?, LastModified = ?, IsDownloaded = ? WHERE Id = ?",
                    rest.Name, rest.Progress_Id, rest.Client_Id, lastModified, !fileChanged && existing.IsDownloaded, existing.Id);
            }
            else if (byName.TryGetValue(rest.Name ?? "", out var own) && !kept.Contains(own.Id))
            {
                // A picture uploaded from here: it takes the server's path and note id and stays
                // downloaded, since its bytes are on the device.
                kept.Add(own.Id);
                await ExecuteNonQueryAsync(
                    "UPDATE ProgressPicture SET Path = ?, ProgressId = ?, ClientId = ?, LastModified = ?, IsNew = 0 WHERE Id = ?",
                    rest.Href, rest.Progress_Id, rest.Client_Id, lastModified, own.Id);
            }
            else
            {
                var picture = new ProgressPicture
                {
                    Name = rest.Name,
                    Path = rest.Href,
                    ProgressId = rest.Progress_Id,
                    ClientId = rest.Client_Id,
                    LastModified = lastModified,
                    IsDownloaded = false,
                    IsNew = false,
                };
                await AddItemAsync(picture);
                kept.Add(picture.Id);
                byPath[rest.Href] = picture;
            }
        }

        var pendingPictureIds = (await GetTableQuery<ImageDocument>().Where(x => x.IsNew).ToListAsync())
            .Select(x => x.ProgressPictureId).ToHashSet();
        var gone = stored.Where(p => !kept.Contains(p.Id) && !p.IsNew && !pendingPictureIds.Contains(p.Id)).Select(p => p.Id).ToList();
        if (gone.Count > 0)
            await DeleteAllIdsAsync<ProgressPicture>(gone);
    }

    /// <summary>
    /// The server pictures of a note that are not on the device yet: not downloaded and not among
    /// the names already attached. progressId is the note's local Id (or its server id); the
    /// pictures are those whose ProgressId is the note's ServerId. A note the server has not sent
    /// back yet has none.
    /// </summary>
    public async Task<List<ProgressPicture>> GetProgressPicturesListForProgress(int progressId, List<string>? exisitngAttachmentsNamesList = null)
    {
        var progress = await GetTableQuery<Progress>().FirstOrDefaultAsync(x => x.Id == progressId)
                       ?? await GetTableQuery<Progress>().FirstOrDefaultAsync(x => x.ServerId == progressId);
        if (progress?.ServerId is not int serverId)
            return new List<ProgressPicture>();

        var existingNames = new HashSet<string>(exisitngAttachmentsNamesList ?? new List<string>(), StringComparer.OrdinalIgnoreCase);
        var pictures = await GetTableQuery<ProgressPicture>().Where(x => x.ProgressId == serverId && !x.IsDownloaded).ToListAsync();
        var result = pictures.Where(p => p.Name == null || !existingNames.Contains(p.Name)).OrderBy(p => p.LastModified).ToList();
        foreach (var picture in result)
            picture.DeepConvertFromUtc(TimeZoneInfo.Local);
        return result;
    }

    /// <summary>
    /// Downloads the picture's file (server url without "/index.php" plus its Path, as for client
    /// documents) into a new ImageDocument linked to the picture and to the local note. With
    /// saveToStorage the bytes are also written under the cache directory and Path points there.
    /// Nothing is stored in the database. Returns null when the download failed; a refused token
    /// throws <see cref="UnauthorizedException"/>.
    /// </summary>
    public async Task<ImageDocument?> DownloadProgressPicture(ProgressPicture picture, bool saveToStorage = true)
    {
        if (picture == null || string.IsNullOrEmpty(picture.Path))
            return null;

        var serverUrl = await CurrentSettingsService.GetServerUrl();
        if (string.IsNullOrEmpty(serverUrl))
            return null;

        var address = serverUrl.Replace("/index.php", "");
        var response = await _networkDataService.DownloadDataFromServer(address, picture.Path);
        if (response == null || !response.IsSuccess || response.Data == null)
        {
            if (response?.ErrorType is TallevioError.Unauthorized or TallevioError.UnauthorizedException)
                throw new UnauthorizedException("The server refused the access token.");
            Log?.LogMessage($"ProgressImagesService: {picture.Path} not downloaded ({response?.ErrorType}).");
            return null;
        }

        var progress = await GetTableQuery<Progress>().FirstOrDefaultAsync(x => x.ServerId == picture.ProgressId);
        progress?.DeepConvertFromUtc(TimeZoneInfo.Local);

        var image = new ImageDocument
        {
            Name = picture.Name,
            ImageBytes = response.Data,
            ProgressId = progress?.Id ?? 0,
            PatientId = picture.ClientId != 0 ? picture.ClientId : progress?.PatientId ?? 0,
            Date = progress?.Date ?? picture.LastModified,
            IsNew = false,
            ProgressPictureId = picture.Id,
            ProgressPicture = picture,
        };

        if (saveToStorage)
            image.Path = await SaveToCache(picture.Name, response.Data);

        return image;
    }

    /// <summary>
    /// DownloadProgressPicture, then the ImageDocument is stored and the picture marked downloaded.
    /// The returned document carries its new Id and local dates.
    /// </summary>
    public async Task<ImageDocument?> DownloadAndSaveProgressPicture(ProgressPicture picture, bool saveToStorage = true)
    {
        var image = await DownloadProgressPicture(picture, saveToStorage);
        if (image == null)
            return null;

        // The picture object is not written with the document (the link is ProgressPictureId), and
        // the date conversion of the insert must not reach it.
        image.ProgressPicture = null;
        await AddItemAsync(image);
        image.DeepConvertFromUtc(TimeZoneInfo.Local);
        image.ProgressPicture = picture;

        await ExecuteNonQueryAsync("UPDATE ProgressPicture SET IsDownloaded = 1 WHERE Id = ?", picture.Id);
        picture.IsDownloaded = true;
        return image;
    }

    /// <summary>Stores the picture record and returns its new Id.</summary>
    public async Task<int> AddNewProgressPicture(ProgressPicture progressPicture)
    {
        await AddItemAsync(progressPicture);
        return progressPicture.Id;
    }

    /// <summary>
    /// Deletes the cached files of uploaded attachments whose bytes are kept in the database, and
    /// clears their Path. Files outside the app's cache directory (a picked photo in the gallery,
    /// say) are left alone.
    /// </summary>
    public async Task CleanSyncedAttachments()
    {
        var cacheDirectory = CacheDirectory();
        var synced = await GetTableQuery<ImageDocument>().Where(x => !x.IsNew && x.Path != null).ToListAsync();
        foreach (var image in synced)
        {
            if (image.ImageBytes is not { Length: > 0 } || !IsInside(image.Path, cacheDirectory))
                continue;
            try
            {
                if (File.Exists(image.Path))
                    File.Delete(image.Path);
                await ExecuteNonQueryAsync("UPDATE ImageDocument SET Path = NULL WHERE Id = ?", image.Id);
            }
            catch (Exception e)
            {
                Log?.LogException("ProgressImagesService.CleanSyncedAttachments", e);
            }
        }
    }

    /// <summary>
    /// Downloads and stores every server picture of the note not on the device yet. onDownloadStart
    /// runs before the first download and onDownloadFinish after the last (also on failure).
    /// Pictures that failed are left out of the result.
    /// </summary>
    public async Task<List<ImageDocument>> DownloadAllFiles(Progress progress, Action onDownloadStart, Action onDownloadFinish)
    {
        var result = new List<ImageDocument>();
        if (progress == null)
            return result;

        var attachedNames = progress.Images?.Select(i => i.Name).Where(n => !string.IsNullOrEmpty(n)).ToList();
        var pictures = await GetProgressPicturesListForProgress(progress.Id, attachedNames);
        if (pictures.Count == 0)
            return result;

        onDownloadStart?.Invoke();
        try
        {
            foreach (var picture in pictures)
            {
                var image = await DownloadAndSaveProgressPicture(picture);
                if (image != null)
                    result.Add(image);
            }
        }
        finally
        {
            onDownloadFinish?.Invoke();
        }

        return result;
    }

    private async Task DeleteAllIdsAsync<T>(IEnumerable<int> ids) where T : class, new()
    {
        foreach (var id in ids)
            await DeleteItemByKeyAsync<T>(id);
    }

    private static string CacheDirectory()
    {
        try
        {
            return FileSystem.CacheDirectory;
        }
        catch (Exception)
        {
            // No platform file system (plain .NET): the temp folder stands in for the cache.
            return Path.GetTempPath();
        }
    }

    private static bool IsInside(string path, string directory)
    {
        if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(directory))
            return false;
        var full = Path.GetFullPath(path);
        var root = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return full.StartsWith(root, StringComparison.Ordinal);
    }

    private static async Task<string> SaveToCache(string name, byte[] bytes)
    {
        var directory = CacheDirectory();
        Directory.CreateDirectory(directory);
        var fileName = Path.GetFileName(string.IsNullOrEmpty(name) ? Guid.NewGuid().ToString("N") : name);
        var path = Path.Combine(directory, fileName);
        await File.WriteAllBytesAsync(path, bytes);
        return path;
    }
}
