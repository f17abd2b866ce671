/*
 * Keeps a local database table of documents in step with the server's document list and fetches
 * single document contents into it. DownloadDocumentListToDatabase matches server entries to
 * stored rows by path, updating matches, then deleting rows the server no longer lists, then
 * inserting the rest. DownloadDocumentToDatabase fills one row's bytes and download flag, which
 * LoadDocumentFromDatabase reads back. Server timestamps pass through UnixTimeStampToDateTime
 * before being stored.
 */
using System.Collections.Concurrent;
using PeltaVex.Core.Interfaces;
using PeltaVex.Core.Models.Common;
using PeltaVex.Core.Models.DataBase;
using PeltaVex.Infrastructure.Exceptions;
using PeltaVex.Infrastructure.Interfaces;
using PeltaVex.Infrastructure.Models.Api;
using PeltaVex.Infrastructure.Models.Api.Response;
using PeltaVex.Infrastructure.Services;

namespace PeltaVex.Core.Services;

public class DocumentService : BaseService, IDocumentService
{
    private readonly INetworkDataService _networkDataService;
    private readonly ISettingsService _settingsService;
    private readonly IDatabaseService _databaseService;
    private readonly ITallevioDialogService _tallevioDialogService;
    public DocumentService(ITallevioDialogService tallevioDialogService, IDatabaseService databaseService, ISettingsService settingsService, INetworkDataService networkDataService,ITallevioCrashlyticsService tallevioCrashlyticsService) : base(tallevioCrashlyticsService)
    {
        _tallevioDialogService = tallevioDialogService;
        _databaseService = databaseService;
        _settingsService = settingsService;
        _networkDataService = networkDataService;
    }

    public async Task DownloadDocumentListToDatabase()
    {
        try
        {
            // 1. Načtení dokumentů ze serveru
            var docRestList = await _networkDataService.GetDataDocumentList(false);

            // 2. Načtení starých dokumentů z databáze
            var oldDocList = await _databaseService.GetAllAsync<Document>();
            // ToDictionary throws on duplicate keys, so rows sharing a Path are grouped and only
            // the first of each becomes the match target; the other rows with that path are
            // neither updated nor deleted while the server still lists it.
            var oldDocDict = oldDocList
                   .GroupBy(d => d.Path)
                   .Select(g => g.First())
                   .ToDictionary(doc => doc.Path);

            // 3. Příprava seznamu nových dokumentů
            var newDocList = new ConcurrentBag<Document>();

            // 4. Paralelní zpracování dokumentů
            await Task.WhenAll(docRestList.Documents.Select(docRest =>
                Task.Run(async () =>
                {
                    // Each server entry runs as its own task. A stored row with the same path is
                    // edited in place and saved at once, while unmatched entries go to the
                    // ConcurrentBag, which accepts adds from many tasks, for one batch insert
                    // after deletions. Every refreshed row is reset to not downloaded, so its
                    // bytes must be fetched again.
                    if (oldDocDict.TryGetValue(docRest.Href, out var oldDoc))
                    {
                        // Aktualizace existujícího dokumentu
                        oldDoc.IsDownloaded = false;
                        oldDoc.Name = docRest.Name;
                        oldDoc.Size = docRest.Size;
                        oldDoc.LastModified = UnixTimeStampToDateTime(docRest.Last_Modified);
                        oldDoc.Path = docRest.Href;
                        oldDoc.ClientId = docRest.Client_Id;

                        await _databaseService.UpdateWithChildrenAsync(oldDoc);
                    }
                    else
                    {
                        // Přidání nového dokumentu
                        newDocList.Add(new Document
                        {
                            Name = docRest.Name,
                            Size = docRest.Size,
                            LastModified = UnixTimeStampToDateTime(docRest.Last_Modified),
                            Path = docRest.Href,
                            ClientId = docRest.Client_Id,
                            IsDownloaded = false
                        });
                    }
                })));

            // 5. Identifikace dokumentů k odstranění
            var hrefSet = new HashSet<string>(docRestList.Documents.Select(d => d.Href));
            // Example: stored paths a and b with server hrefs b and c deletes a, updates b and
            // inserts c.
            var docsToDelete = oldDocList.Where(doc => !hrefSet.Contains(doc.Path)).ToList();

            // 6. Odstranění starých dokumentů
            if (docsToDelete.Any())
            {
                var idsToDelete = docsToDelete.Select(d => d.Id);
                await _databaseService.DeleteAllIdsAsync<Document>(idsToDelete);
            }

            // 7. Vložení nových dokumentů
            if (newDocList.Any())
            {
                await _databaseService.InsertAllWithChildrenAsync(newDocList.ToList(), recursive: false);
            }
        }
        catch (UnauthorizedException ue)
        {
            throw new UnauthorizedException(ue.Message, ue);
        }
        catch (ArgumentNullException anu)
        {
            // A null argument during the sync is reported as a missing endpoint; any other failure
            // becomes DocumentListLoadException, and every wrapper keeps the caught exception as
            // its inner exception.
            throw new DocumentEndpointMisingException(anu.Message, anu);
        }
        catch (Exception e)
        {
            throw new DocumentListLoadException(e.Message, e);
        }
    }

    /// <summary>
    /// Builds new, not-yet-downloaded Document rows with the same field mapping as the insert
    /// branch of the sync.
    /// </summary>
    private List<Document> ConvertDocumentRestToDocumentList(List<DocumentRest> documents)
    {
        return documents.Select(documentRest => new Document
        {
            Name = documentRest.Name,
            Size = documentRest.Size,
            // Last_Modified => Unix Time Stamp
            LastModified = UnixTimeStampToDateTime(documentRest.Last_Modified),
            Path = documentRest.Href,
            ClientId = documentRest.Client_Id,
            IsDownloaded = false
        }).ToList();
    }
    /// <summary>
    /// Treats the value as seconds since midnight 1 January 1970 UTC, fractions included, converts
    /// that instant to the machine's local time, then adds two hours if the local result falls in
    /// daylight saving time and one hour otherwise.
    /// </summary>
    public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
    {
        var dateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
        dateTime = dateTime.AddSeconds(unixTimeStamp).ToLocalTime();
        dateTime = dateTime.IsDaylightSavingTime() == true ? dateTime.AddHours(2) : dateTime.AddHours(1);
        return dateTime;
    }

    public async Task<List<Document>> GetDocumentListByClientId(int clientId)
    {
        try
        {
            // Every document row is loaded and filtered by client in memory; any exception here or
            // below yields an empty list instead of propagating.
            var documents = (await _databaseService.GetAllWithChildrenAsync<Document>()).Where(x => x.ClientId == clientId).ToList();
            foreach (var item in documents)
            {
                // Each stored LastModified value passes through ToLocalTime before the list is
                // returned.
                item.LastModified = item.LastModified.ToLocalTime();

            }
            return documents;
        }
        catch (Exception)
        {

            return new List<Document>();
        }

    }
    public async Task<DownloadedDocument> DownloadDocumentToDatabase(int documentId, string filePath)
    {
        var downloadedDocument = new DownloadedDocument();
        var serverUrl = await _settingsService.GetServerUrl();
        // The download base is the configured server URL with "/index.php" removed, passed to the
        // network service together with filePath.
        var fullServerUrl = serverUrl.Replace("/index.php", "");
        var downloadDataResponse = await _networkDataService.DownloadDataFromServer(fullServerUrl, filePath, false);
        if (downloadDataResponse.IsSuccess)
        {
            var docList = await _databaseService.GetAllAsync<Document>();
            // The row is found by Id among all stored rows; if none matches, the result is
            // returned with IsSuccess and Document left unset even though the download worked.
            var doc = docList.Where(x => x.Id == documentId).FirstOrDefault();
            if (doc is not null)
            {
                doc.DocumentBytes = downloadDataResponse.Data;
                doc.IsDownloaded = true;
                await _databaseService.UpdateWithChildrenAsync(doc);
                downloadedDocument.IsSuccess = true;
                downloadedDocument.Document = doc;
            }
        }
        else
        {
            // On a failed download only the error type is copied and the database is left
            // untouched.
            downloadedDocument.ErrorType = downloadDataResponse.ErrorType;
        }
        return downloadedDocument;
    }

    public async Task<byte[]> LoadDocumentFromDatabase(int documentId)
    {
        var doc = await _databaseService.GetWithChildrenAsync<Document>(documentId);
        // Returns the bytes that DownloadDocumentToDatabase stored for this id.
        return doc.DocumentBytes;
    }



}
